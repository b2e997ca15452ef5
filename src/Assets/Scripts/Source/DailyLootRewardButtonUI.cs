/// <summary>
/// Button that shows or hides its object and, when tapped, stacks the daily loot reward pop-up.
/// </summary>
public class DailyLootRewardButtonUI : ButtonBase
{
    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
    }

    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayDailyLootRewardUI(StageManagerUI.POP_STYLE.Stack);
    }
}
