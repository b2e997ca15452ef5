/*
 * Runs the avatar mission popup and, on opening, picks the reward panel or the wait panel from the
 * current mission's state. Open subscribes to the mission manager's new-mission event and to the
 * player manager's gem event, and Close unsubscribes both, so each Open must be matched by a
 * Close. If a new mission arrives while the popup is open, the reward panel is shown for it. Each
 * gem change refreshes the gem counter with a punch animation.
 */
using DG.Tweening;
using UnityEngine;

public class AvatarMissionPopUp : PopUpBase
{
    public AvatarMissionRewardPanel m_rewardPanel;
    public AvatarMissionWaitPanel m_waitPanel;

    public DressMission m_currMission;
    public IconText m_playerGemTxt;
    private bool m_isGemObtainTxtAnimating;

    public override void Init()
    {
        m_rewardPanel.Init();
        m_waitPanel.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        DressMission changed = ManagerBase<AvatarMissionManager>.Instance.m_currMission;
        m_currMission = changed;

        // Both panels are hidden first, so a state other than Progressing, Complete or Wait leaves
        // both of them hidden.
        m_rewardPanel.gameObject.SetActive(false);
        m_waitPanel.gameObject.SetActive(false);
        ManagerBase<AvatarMissionManager>.Instance.m_onNewMissionUI += NewMissionIsReadyWhileUIActive;
        if (m_currMission.MissionState == DressMission.MISSION_STATE.Progressing || m_currMission.MissionState == DressMission.MISSION_STATE.Complete)
        {
            m_rewardPanel.Open();
        }
        else if (m_currMission.MissionState == DressMission.MISSION_STATE.Wait)
        {
            m_waitPanel.Open();
        }

        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;

        UpdatePlayerGemAvailable();
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;
        ManagerBase<AvatarMissionManager>.Instance.m_onNewMissionUI -= NewMissionIsReadyWhileUIActive;
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    private void NewMissionIsReadyWhileUIActive()
    {
        Debug.Log("call reset mission!?");
        // Always reopens the reward panel for the new mission after ResetMission, whatever that
        // mission's state is.
        m_rewardPanel.gameObject.SetActive(false);
        m_waitPanel.gameObject.SetActive(false);
        DressMission changed = ManagerBase<AvatarMissionManager>.Instance.m_currMission;
        m_currMission = changed;
        m_rewardPanel.ResetMission();
        m_rewardPanel.Open();
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    private void UpdateGemUsed()
    {
        UpdatePlayerGemAvailable(true);
    }

    public void UpdatePlayerGemAvailable(bool animate = false)
    {
        // The flag blocks a second punch while one is running, so rapid gem events don't stack
        // scale tweens; the text is updated either way.
        if (animate && !m_isGemObtainTxtAnimating)
        {
            m_playerGemTxt.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1), 0.3f, 0, 1.0f).OnComplete(() => { m_isGemObtainTxtAnimating = false; });
            m_isGemObtainTxtAnimating = true;
        }

        m_playerGemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
    }
}
