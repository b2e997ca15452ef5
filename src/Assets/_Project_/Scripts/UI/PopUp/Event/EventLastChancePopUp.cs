/*
 * A confirm pop-up for leaving an event. Yes quits the event, closes this and the pop-up below it,
 * then runs an optional one-time callback; No only closes this pop-up.
 */
using System;

public class EventLastChancePopUp : PopUpBase
{
    public ButtonBase m_yesBtn;
    public ButtonBase m_noBtn;

    private EventMission m_eventMission;
    private Action m_onClickYes;

    public override void Init()
    {
        m_yesBtn.Init();
        m_noBtn.Init();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// This also clears any earlier Yes callback, so SetYesButtonCallback has to come after
    /// SetEvent.
    /// </summary>
    public void SetEvent(EventMission mission)
    {
        m_eventMission = mission;
        m_onClickYes = null;
    }

    public void SetYesButtonCallback(Action callback)
    {
        m_onClickYes = callback;
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MINI_POPUP);
        gameObject.SetActive(true);
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }

    // Leave the event for good: hide its buttons, then close this pop up and the event pop up below it
    public void OnClickYes()
    {
        m_eventMission.QuitEvent();

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        // The second close happens only if some pop-up is still open after this one closes.
        if (ManagerBase<StageManagerUI>.Instance.GetCurrentPopUp() != null)
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }

        // The callback runs after the pop-ups close and is cleared, so it fires only once.
        if (m_onClickYes != null)
        {
            m_onClickYes();
            m_onClickYes = null;
        }
    }

    public void OnClickNo()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
