/*
 * Shows the constellation collection popup. It lists the owned artifact count, fades a sprite in
 * as more artifacts are collected, and shows four global bonus values read from
 * GlobalStatsManager. Init hides the popup and its info overlay, and Open or Focus refresh
 * everything from the managers. DisplayInfo fills the overlay for one artifact, and Close hides it
 * again. HintAtConnection is a coroutine that points a tutorial arrow at the first activated link.
 */
using UnityEngine;
using System.Collections;

public class ConstellationUI : PopUpBase
{
	public enum ConstellationBuffType 
	{ 
		ALL_FLARE, 
		FPS, 
		CHARGE, 
		BURST 
	}

	[SerializeField]
	private float _xGap;

	[SerializeField]
	private float _yGap;

	public Transform panelTransform;

	public GameObject infoOverlay;

	public SpriteRenderer feySprite;

	[Header("Text Components")]
	public tk2dTextMesh relicsOwnedText;


	[Header("Info Overlay")]
	public tk2dSprite artifactIcon;

	public tk2dTextMesh titleText;

	public tk2dTextMesh[] statText;

    
    [Space]
    private Color constellationCollectionUITextColor;

	[Header("AllCritFlare UI")]
	public tk2dTextMesh allCritFlareValueText;

	[Header("AllGold UI")]
	public tk2dTextMesh allGoldValueText;

	[Header("AllCharge UI")]
	public tk2dTextMesh allChargeValueText;

	[Header("AllRelic UI")]
	public tk2dTextMesh allRelicValueText;

	public override void Init()
	{
        // This colour is turned into an inline tk2d colour code in front of the collected count.
        constellationCollectionUITextColor = new Color(0.1686f, 1f, 0.6392f);
		// The popup and overlay stay hidden until Open is called.
		gameObject.SetActive(false);
		infoOverlay.SetActive(false);

		RefreshPanelUI();
	}

	#region PopUpBase implementation
	public override void Open()
	{	
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		gameObject.SetActive(true);
		RefreshPanelUI();
	}

	public override void Focus()
	{
		RefreshPanelUI();
	}

	public override bool Close()
	{
		CloseInfoOverlay();
        ManagerBase<AudioManager>.Instance.PlaySFX(  AudioDefination.ICON_CLOSE);
        
        gameObject.SetActive(false);
		return true;
	}
	#endregion


	public void RefreshPanelUI()
	{
		AdjustFeyOpacity();

		relicsOwnedText.text = "Collected: " + constellationCollectionUITextColor.ToTk2dTextColorCode() + ManagerBase<ArtifactManager>.Instance.ArtifactsCount;
		RefreshStats();
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
		
	public void DisplayInfo(Artifact data)
	{
		infoOverlay.SetActive(true);

		artifactIcon.SetSprite(data.IconSpriteName);
        titleText.text = data.m_data.Name;

        // Each stat is written into the matching statText entry, so statText needs at least as
        // many entries as there are stats. Entries beyond that keep their earlier text.
        Stat[] stats = data.GetStats(true);
        for (int i = 0; i < stats.Length; ++i)
        {
            statText[i].text = stats[i].GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), Color.white);
        }
	}

	public void CloseInfoOverlay()
	{
		if (infoOverlay.activeSelf)
		{
			infoOverlay.SetActive(false);
		}
	}

	private void AdjustFeyOpacity()
	{
		float maxArtifact = ManagerBase<ArtifactManager>.Instance.TotalArtifactsCount;
		float ownedArtifacts = ManagerBase<ArtifactManager>.Instance.ArtifactsCount;
		// The owned fraction maps opacity from 0.4 to 1. For example, 5 of 10 artifacts gives 0.4
		// + 0.6 × 0.5 = 0.7.
		feySprite.SetAlpha(Mathf.Lerp(0.4f,1,ownedArtifacts/maxArtifact));
	}

	private void RefreshStats()
	{
		// Each bonus is shown with a "+ " prefix and a "%" suffix, so a value of 15 reads "+ 15%".
		allCritFlareValueText.text = "+ " + ManagerBase<GlobalStatsManager>.Instance.m_constellationCriticalDamageIncrease + "%";
		allGoldValueText.text = "+ " + ManagerBase<GlobalStatsManager>.Instance.m_constellationGoldDropIncrease + "%";
		allChargeValueText.text = "+ " + ManagerBase<GlobalStatsManager>.Instance.m_constellationChargeDamageIncrease + "%";
		allRelicValueText.text = "+ " + ManagerBase<GlobalStatsManager>.Instance.m_constellationRelicGainIncrease + "%";
	}
	
	public IEnumerator HintAtConnection()
	{	
		// If no link is activated, the target stays at the world origin.
		var target = Vector3.zero;
		for(int i = 0; i < ManagerBase<ArtifactManager>.Instance.m_linkData.artifactLinkList.Count; i++)
		{
			if(ManagerBase<ArtifactManager>.Instance.m_linkData.artifactLinkList[i].LinkActivated)
			{
				target = ManagerBase<ArtifactManager>.Instance.m_linkData.artifactLinkList[i].m_line.transform.position;
				break;
			}
		}

		var pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
		pointer.Point(target, true, TutorialPointer.SPRITE_TYPE.Arrow);
		// The pointer stays visible until the tutorial popup's item is clicked.
		yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);
		pointer.Deactivate();
	}
}
