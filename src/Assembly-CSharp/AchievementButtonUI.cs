/// <summary>
/// Button whose click asks the stage UI manager to display the achievement screen in stack pop
/// style.
/// </summary>
public class AchievementButtonUI : ButtonBase
{
    public ReminderUIScript m_reminder;

    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayAchievementUI(StageManagerUI.POP_STYLE.Stack);
    }
}
