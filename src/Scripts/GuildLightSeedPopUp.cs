/*
 * Shows the player's light seed pool and generation with a fill bar, and collects the pool. While
 * the popup is open, it redraws on the guild manager's member info update event: Open subscribes
 * and Close unsubscribes. Collecting takes one of two paths. In the tutorial the pool is moved
 * into the player's light seeds locally and saved; otherwise the manager claims it and calls back
 * with the amount. Both paths end in OnCollected, which closes the popup and has the stage UI
 * spawn the gained seeds. HighlightCollectButton is a tutorial coroutine that raises the button
 * and waits for its click.
 */
using System.Collections;
using UnityEngine;

public class GuildLightSeedPopUp : PopUpBase
{
    public tk2dTextMesh m_poolTxt;
    public tk2dTextMesh m_generationTxt;
    public tk2dSlicedSprite m_poolFillSprite;
    public ButtonBase m_collectButton;

    private float m_maxFillSpriteX = 1f;

    public override void Init()
    {
        m_collectButton.Init();
        // The fill sprite's width at Init counts as the full-pool width, and PopulateInfo scales
        // it by the pool ratio.
        m_maxFillSpriteX = m_poolFillSprite.dimensions.x;

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        ManagerBase<GuildManager>.Instance.m_onUpdateMemberInfoUI += PopulateInfo;

        gameObject.SetActive(true);

        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ManagerBase<GuildManager>.Instance.m_onUpdateMemberInfoUI -= PopulateInfo;

        gameObject.SetActive(false);
        return true;
    }

    private void PopulateInfo()
    {
        GuildMember member = ManagerBase<GuildManager>.Instance.MyMember;
        m_poolTxt.text = member.LightSeedPoolTxtFormat;
        m_generationTxt.text = member.LightSeedTxtFormat;
        // The ratio is clamped to the range 0 to 1. A ratio of 1.3 draws the full m_maxFillSpriteX
        // width, and a ratio of -0.2 draws zero width; the height is kept.
        m_poolFillSprite.dimensions = new Vector2(Mathf.Clamp01(member.LightSeedPoolRatio) * m_maxFillSpriteX, m_poolFillSprite.dimensions.y);
    }

    public void OnClickCollect()
    {
        GuildMember member = ManagerBase<GuildManager>.Instance.MyMember;
        if (member.m_lightSeedPool <= 0)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);

        // during the guild tutorial the pool is shown and collected here, without the server
        if (!ManagerBase<TutorialManager>.Instance.IsGuildFuncResumable)
        {
            // The amount is read before the pool is zeroed, then added to the player's light seeds
            // and saved.
            int amount = member.m_lightSeedPool;
            member.m_lightSeedPool = 0;
            ManagerBase<GuildManager>.Instance.AddLightSeed(amount, false);
            OnCollected(amount);
            SaveSystem.SaveGame(true);
            return;
        }

        ManagerBase<GuildManager>.Instance.ClaimLightSeed(false, OnCollected);
    }

    private void OnCollected(int lightSeedGained)
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        ManagerBase<StageManagerUI>.Instance.SpawnLightSeedFromPool(lightSeedGained);
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public IEnumerator HighlightCollectButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        Vector3 oldPos = m_collectButton.transform.position;
        m_collectButton.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point(m_collectButton.transform.position, true, true);
        yield return new WaitForClick(m_collectButton.m_tk2dUIItem);
        m_collectButton.transform.position = oldPos;
        pointer.Deactivate();
    }
}
