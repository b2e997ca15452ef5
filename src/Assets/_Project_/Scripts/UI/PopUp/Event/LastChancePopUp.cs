/*
 * Yes/no pop-up that starts hidden after Init and shows or hides its own GameObject; the yes
 * button asks StageManagerUI to close the pop-up, then runs the action stored by SetCallback.
 */
using UnityEngine;

public class LastChancePopUp : PopUpBase             
{
    public ButtonBase m_yesBtn;
    public ButtonBase m_noBtn;

    private Callback m_onClickClose;

	public override void Init()
	{
        m_yesBtn.Init();
        m_noBtn.Init();

        this.gameObject.SetActive(false);
	}

    public void SetCallback(Callback callback)
    {
        m_onClickClose = callback;
    }

	public override void Open()
	{
        this.gameObject.SetActive(true);
	}

    public override void Focus()
    {
    }

    public override bool Close()
    {
        this.gameObject.SetActive(false);
        return true;
    }

    // Close
    public void OnClickYes()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        // The stored action is cleared after it runs, so one SetCallback yields at most one call;
        // the no button leaves it stored for a later yes.
        if(m_onClickClose != null)
        {
            m_onClickClose();
            m_onClickClose = null;
        }
    }

    public void OnClickNo()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
