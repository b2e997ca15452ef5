/*
 * Shows the relics a prestige would earn and lets the player start a normal or gem-paid super
 * prestige. The earnings come from queen levels, distance and a mutation bonus, next to the total
 * relic gain and a mission-reward progress bar. Open subscribes PopulateInfo and UpdateGem to
 * PlayerManager events and draws once, and Close removes both handlers, so the popup refreshes
 * only while it is shown. Init must run before the first PopulateInfo, because it caches the bar's
 * full width. Both buttons go through Prestige, which resets the bar state and then hands off to
 * the stage and prestige managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PrestigeDetailUI : PopUpBase
{
	public tk2dTextMesh		m_titleTxt;
	public tk2dTextMesh		m_descriptionTxt;
	public tk2dTextMesh		m_titleQueenEarnTxt;
	public tk2dTextMesh		m_titleDistanceEarnTxt;
	public tk2dTextMesh		m_titleMutationEarnTxt;
	public tk2dTextMesh		m_queenEarnTxt;
	public tk2dTextMesh		m_distanceEarnTxt;
	public tk2dTextMesh		m_mutationEarnTxt;
	public IconText			m_totalEarnedTxt;

	public IconText			m_superPrestigeDescTxt;
	public IconText			m_gemText;
	public ButtonBase		m_prestigeButton;
	public bool				m_onClickPrestigeBtn;
	public bool				m_onClickSuperPrestigeBtn;

	[Header("Mission Reward")]
	public GameObject			m_missionInfoPanel;
	public GameObject			m_lockedMissionPanel;
	public tk2dTextMesh			m_lockedMissionTxt;
	public tk2dSpriteData[]		m_progressBarSprites;
	public IconText				m_prestigeRewardRelicTxt;
	public tk2dTextMesh			m_prestigeRewardStageTxt;
	public tk2dSlicedSprite		m_prestigeRewardProgressBar;
	/// <summary>
	/// Full bar width read once in Init; every later width is this value times a 0..1 progress
	/// fraction.
	/// </summary>
	private float				m_prestigeRewardBarMaxX;
	/// <summary>
	/// Ensures the "complete" bar sprite is set only once per cycle; Prestige clears it together
	/// with restoring the normal sprite.
	/// </summary>
	private bool 				m_displayAsComplete;

	public override void Init()
	{
		m_prestigeButton.Init();

		m_titleQueenEarnTxt.text = Language.Get("ui_popup_prestige_queen", "Game");
		m_titleDistanceEarnTxt.text = Language.Get("ui_popup_prestige_distance", "Game");
		m_titleMutationEarnTxt.text = Language.Get("ui_popup_prestige_mutation", "Game");

		m_superPrestigeDescTxt.SetText (ManagerBase<PrestigeManager>.Instance.prestigeSettings.superPrestigeCost + " " + Language.Get("ui_popup_prestige_premiumprestige_extrainfo", "Game"));
		
		// Read here before UpdateMissionRewardInfo ever calls SetDimensionX; reading it later
		// would return an already shrunken width.
		m_prestigeRewardBarMaxX = m_prestigeRewardProgressBar.dimensions.x;

		m_lockedMissionTxt.text = string.Format(Language.Get("ui_textformat_unlockbyworld", "Game"), 2);
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive (true);
		// Each Open needs a matching Close, since a second += without -= would register the
		// handler twice.
		ManagerBase<PlayerManager>.Instance.m_isProgressStage+= PopulateInfo;
		ManagerBase<PlayerManager>.Instance.m_gemObtained+= UpdateGem;
		// The events fire only on later changes, so the current values are drawn here directly.
		PopulateInfo();
		UpdateGem();
	}

	public override void Focus()
	{
		
	}

	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		ManagerBase<PlayerManager>.Instance.m_isProgressStage-= PopulateInfo;
		ManagerBase<PlayerManager>.Instance.m_gemObtained-= UpdateGem;
		gameObject.SetActive (false);
		return true;
	}

	private void UpdateGem()
	{
		m_gemText.SetText (ManagerBase<PlayerManager>.Instance.m_displayGem.ToString ());
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp ();
	}


	public void PopulateInfo()
	{
		int progress = (int) ManagerBase<PlayerManager>.Instance.m_progress;

		int numOfTotalQueenLevel = CalculationSystem.CalculateRelicsForTotalQueenLevels (ManagerBase<CreatureManager>.Instance.GetAutoCreatureTotalLevels());
		int numOfDistance = CalculationSystem.CalculateRelicsForProgress (progress);
		// The mutation bonus is based on the sum of the other two relic sources plus the artifact
		// count, so it must be computed after them.
		int numOfArtifactEvolves = CalculationSystem.CalculateRelicsForMutationBonus (numOfTotalQueenLevel + numOfDistance, ManagerBase<ArtifactManager>.Instance.ArtifactsCount);

		// total relics from prestige building
		int numOfPrestigeRelics = ManagerBase<PrestigeManager>.Instance.GetTotalRelicGain ();

		// relics from prestige rewards
		int prestigeRewardRelic = CalculationSystem.GetPrestigeRewardRelic((int) ManagerBase<PlayerManager>.Instance.m_prestigeRewardLevel);

		m_descriptionTxt.text = Language.Get ("ui_popup_prestige_desc", "Game");
		m_queenEarnTxt.SetText (numOfTotalQueenLevel.ToString(), true);
		m_distanceEarnTxt.SetText (numOfDistance.ToString(), true);
		m_mutationEarnTxt.SetText (numOfArtifactEvolves.ToString(), true);

		if (ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusExtraAeroliteAfterLightUp > 0)
		{
			// Example: a bonus of 25 gives multi 125, so the total reads like "40 (x125%)" with
			// the suffix in the buff colour.
			int multi = ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusExtraAeroliteAfterLightUp + 100;
			string boostValueStr = FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue) + " (x" + multi+ "%)";
			m_totalEarnedTxt.SetText (numOfPrestigeRelics.ToString() + boostValueStr, displayAone: false);
		}
		else
		{
			m_totalEarnedTxt.SetText (numOfPrestigeRelics.ToString(), displayAone: false);
		}
			
		// The title mesh is optional; without it the world number is simply not shown.
		if (m_titleTxt != null) {
			m_titleTxt.SetText (string.Format (Language.Get ("ui_textformat_world", "Game"), ManagerBase<PlayerManager>.Instance.WorldLevel));
		}

		m_prestigeRewardRelicTxt.SetText (prestigeRewardRelic.ToString(), displayAone: false);

		UpdateMissionRewardInfo ();
	}

	

	public void OnClickPrestige()
	{
		// Prestige requests are ignored while the player is in a charge attack.
		if (ManagerBase<PlayerManager>.Instance.m_player.IsPerformingChargeAttack)
			return;

		// The flag is true only for the duration of the synchronous Prestige call, so code it
		// reaches can tell which button started it.
		m_onClickPrestigeBtn = true;

		Prestige (PRESTIGE_TYPE.NormalPrestige);

		m_onClickPrestigeBtn = false;
	}

	public void OnClickSuperPrestige()
	{
		if (ManagerBase<PlayerManager>.Instance.m_player.IsPerformingChargeAttack)
			return;

		int gemRequired = ManagerBase<PrestigeManager>.Instance.prestigeSettings.superPrestigeCost;

		// Example: cost 50 with 30 gems shows the not-enough popup asking for 20 more and stops
		// before anything is spent.
		if ((int) ManagerBase<PlayerManager>.Instance.m_gem < gemRequired)
		{
			int moreGemNeeded = gemRequired - (int) ManagerBase<PlayerManager>.Instance.m_gem;
			ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp (moreGemNeeded, StageManagerUI.POP_STYLE.Stack);
			return;
		}

		// Gems are deducted, as a negative amount, before the prestige starts.
		ManagerBase<PlayerManager>.Instance.AddGems (gemRequired * -1, true);

		ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.Diamond, gemRequired, "LightUp", "SuperPrestige");

		m_onClickSuperPrestigeBtn = true;

		Prestige (PRESTIGE_TYPE.SuperPrestige);

		m_onClickSuperPrestigeBtn = false;
	}

	private void Prestige(PRESTIGE_TYPE type)
	{		
		m_displayAsComplete = false;

		// Sprite 0 is the in-progress bar; resetting it with m_displayAsComplete lets the next
		// completion swap to sprite 1 again.
		m_prestigeRewardProgressBar.SetSprite (m_progressBarSprites [0].SpriteName);

		// Popups are closed first, then the environment is prepared, and only then is the prestige
		// itself started.
		ManagerBase<StageManagerUI>.Instance.CloseAllPopUp ();
		ManagerBase<StageManager>.Instance.InitPrestigeEnvironment();
		ManagerBase<PrestigeManager>.Instance.InitiatePrestige (type);

		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LIGHTUP_START);

	}
		
	private void UpdateMissionRewardInfo()
	{
		//update Prestige Reward
		m_lockedMissionPanel.SetActive (false);
		// The locked panel is always hidden here, so the mission info is shown at every refresh.
		m_missionInfoPanel.SetActive (true);

		int worldLv = CalculationSystem.GetLevelFromProgress ((int) ManagerBase<PlayerManager>.Instance.m_progress);
		int prestigeStageReq = CalculationSystem.GetPrestigeRewardStage((int) ManagerBase<PlayerManager>.Instance.m_prestigeRewardLevel);

		// Example: world 3 of a required 5 gives 0.6, a bar at 60% width and the text "3/5"; world
		// 7 clamps to 1.0 and shows "5/5".
		float currentProgress = (float) worldLv / (float) prestigeStageReq;

		currentProgress = Mathf.Clamp01 (currentProgress);

		// Capping worldLv keeps the text from exceeding the requirement; the sprite swap runs only
		// on the first refresh that reaches it.
		if (worldLv >= prestigeStageReq) {
			worldLv = prestigeStageReq;

			if (!m_displayAsComplete) {
				m_displayAsComplete = true;
				m_prestigeRewardProgressBar.SetSprite (m_progressBarSprites [1].SpriteName);
			}
		}

		m_prestigeRewardProgressBar.SetDimensionX (m_prestigeRewardBarMaxX * currentProgress);
		m_prestigeRewardStageTxt.text = worldLv + "/" + prestigeStageReq;
	}
}
