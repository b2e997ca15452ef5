/// <summary>
/// Settings button that opens the pause menu on click and clears its reminder badge unless
/// GiftManager reports a gift available; Init starts with the badge off.
/// </summary>
public class SettingsBtnUI : ButtonBase 
{
	public ReminderUIScript m_reminder;

	public override void Init()
	{
		base.Init();

		m_reminder.DeactivateReminder();
	}

	public void ActivateReminder()
	{
		m_reminder.ActivateReminder();
	}

	public void DeactivateReminder()
	{
		m_reminder.DeactivateReminder();
	}

	public void OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayPauseMenuPopUp();

		if( ManagerBase<GiftManager>.Instance.GiftAvailable )
		{
			return;
		}

		m_reminder.DeactivateReminder();
	}
}
