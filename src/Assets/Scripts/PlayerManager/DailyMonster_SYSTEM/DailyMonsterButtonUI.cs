/*
 * A button that opens the daily monster popup. UpdateDailyMonsterButtonUI shows or hides the
 * button through StageManagerUI and sets or clears its reminder mark.
 */
using UnityEngine;

public class DailyMonsterButtonUI : ButtonBase
{
    public ReminderUIScript m_reminder;

    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
    }

    public void UpdateDailyMonsterButtonUI(bool buttonActive, bool markButton)
    {
        ManagerBase<StageManagerUI>.Instance.DisplayDailyMonsterButton(buttonActive);

        if (markButton)
        {
            m_reminder.ActivateReminder();
        }
        else
        {
            m_reminder.DeactivateReminder();
        }
    }

    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayDailyMonsterUI(StageManagerUI.POP_STYLE.Stack);
    }
}
