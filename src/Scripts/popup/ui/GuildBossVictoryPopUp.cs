/*
 * Claiming sets m_claimed and hides the button, so a second click does nothing. The chest then
 * opens either at once in the tutorial or when the guild manager's claim calls back. OpenChest
 * asks the stage UI for the chest reward UI with the boss rewards, saves, and starts a coroutine
 * that keeps m_isChestRewardAnimating true until the chest UI's own flag drops. When focus returns
 * after a claim, this popup closes itself. The two public coroutines let the tutorial wait on the
 * claim button and on the chest overlay click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// the guild boss fell while the player fought it: the chest is claimed here and opens in the chest reward UI
public class GuildBossVictoryPopUp : PopUpBase
{
    public ButtonBase m_claimButton;

    /// <summary>
    /// Public mirror of the chest UI's animation flag, set in OpenChest and cleared by
    /// WaitForChestRoutine.
    /// </summary>
    [HideInInspector]
    public bool m_isChestRewardAnimating;

    private bool m_claimed;

    public override void Init()
    {
        m_claimButton.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        // Both flags are reset on every opening, so each new victory can be claimed once.
        m_claimed = false;
        m_isChestRewardAnimating = false;
        m_claimButton.gameObject.SetActive(true);
    }

    // back from the chest reward UI: the reward is taken, this closes too
    public override void Focus()
    {
        if (m_claimed)
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    public void OnClickClaim()
    {
        if (m_claimed)
        {
            return;
        }

        m_claimed = true;
        m_claimButton.gameObject.SetActive(false);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);

        // the tutorial's fight never reached the server
        if (!ManagerBase<TutorialManager>.Instance.IsGuildFuncResumable)
        {
            OpenChest();
        }
        else
        {
            ManagerBase<GuildManager>.Instance.ClaimGuildBossReward(OpenChest);
        }
    }

    private void OpenChest()
    {
        List<MaterialRewardObj> rewards = ManagerBase<GuildBossManager>.Instance.GetGuildBossRewards();
        m_isChestRewardAnimating = true;
        ManagerBase<StageManagerUI>.Instance.DisplayGuildChestRewardUI(rewards, StageManagerUI.POP_STYLE.Stack);
        StartCoroutine(WaitForChestRoutine());
        SaveSystem.SaveGame(true);
    }

    private IEnumerator WaitForChestRoutine()
    {
        // The chest UI's flag is checked once per frame.
        while (ManagerBase<StageManagerUI>.Instance.m_guildChestRewardUI.m_isChestRewardAnimating)
        {
            yield return null;
        }
        m_isChestRewardAnimating = false;
    }

    public IEnumerator WaitForClickClaim()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        Vector3 oldPos = m_claimButton.transform.position;
        // The button is moved to the tutorial's highlight position and put back after the click.
        m_claimButton.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point(m_claimButton.transform.position, true, true);
        yield return new WaitForClick(m_claimButton.m_tk2dUIItem);
        m_claimButton.transform.position = oldPos;
        pointer.Deactivate();
    }

    public IEnumerator WaitForClickOverlay()
    {
        yield return new WaitForClick(ManagerBase<StageManagerUI>.Instance.m_guildChestRewardUI.m_overlayUIItem);
    }
}
