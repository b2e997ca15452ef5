/*
 * Pop-up that shows the player's stage against the stage required for the pre-register gift and
 * swaps the progress panel for a claim button once GiftManager reports the gift ready. Open
 * subscribes UpdateProgress to PlayerManager's m_isProgress so the view refreshes as the player
 * advances. The handler is removed on Close or as soon as the gift is ready.
 */
using UnityEngine;
using Spine.Unity;

public class PreRegisterPopUp : PopUpBase
{
    public tk2dUILayout m_mainLayout;

    public tk2dTextMesh m_stageProgressTxt;
    public SkeletonAnimation m_girlSpine;
    public ButtonBase m_claimButton;

    public GameObject m_progressPanel;

    public override void Init()
    {
        StageManagerUI.AdjustLayout(m_mainLayout);
        m_claimButton.Init();

        gameObject.SetActive(false);
    }
    public override void Open()
    {
        gameObject.SetActive(true);
        ManagerBase<PlayerManager>.Instance.m_isProgress += UpdateProgress;
        UpdateProgress();
    }
    public override void Focus()
    {
    }
    public override bool Close()
    {
        ManagerBase<PlayerManager>.Instance.m_isProgress -= UpdateProgress;
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE, 0);
        gameObject.SetActive(false);
        return true;
    }
    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    void UpdateProgress()
    {
        // Once ready, the handler unsubscribes itself, so later progress no longer updates the
        // text.
        if (ManagerBase<GiftManager>.Instance.IsPreRegisterReady)
        {
            ManagerBase<PlayerManager>.Instance.m_isProgress -= UpdateProgress;
            m_claimButton.gameObject.SetActive(true);
            m_progressPanel.SetActive(false);
        }
        else
        {
            m_claimButton.gameObject.SetActive(false);
            m_progressPanel.SetActive(true);
        }


        // Shown as the stage over the requirement, for example 12/30.
        m_stageProgressTxt.text = ManagerBase<PlayerManager>.Instance.Stage + "/" + FormulaSettings.Instance.m_gameVars.m_preRegisterStageRequirement;
    }
    public void OnClickClaim()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
