/*
 * Builds the pause menu's achievement list once and refreshes it each time the popup is shown.
 * Init fills one row per achievement from AchievementsManager. It reuses the sample row as the
 * first row, clones it for the rest and stacks them downward by m_yGap. It then sizes the scroll
 * area, updates the button reminder and hides the popup. Open plays a sound, shows the popup and
 * calls Focus, which refreshes every row and the watcher row. CheckForReminder turns on the
 * achievement button's reminder when any achievement, the watcher included, reaches full progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementUI : PopUpBase
{
    public Transform m_contentTransform;
    public tk2dUIScrollableArea m_scrollableArea;
    public PauseAchievementItemUI m_achievementItemSample;
    public PauseWatcherAchievementItemUI m_watcherAchievementItemUI;
    public float m_yGap;

    private List<PauseAchievementItemUI> m_achievementItemList = new List<PauseAchievementItemUI>();

    public override void Init()
    {
        List<Achievement> achievementList = ManagerBase<AchievementsManager>.Instance.AchievementList;

        m_watcherAchievementItemUI.AssignAchievement(ManagerBase<AchievementsManager>.Instance.watcherAchievement);

        for (int i = 0; i < achievementList.Count; i++)
        {
            // The sample itself serves as row 0, so with an empty achievement list it is never
            // assigned an achievement.
            PauseAchievementItemUI itemUI = m_achievementItemSample;
            if (i > 0)
            {
                itemUI = Instantiate(m_achievementItemSample);
                itemUI.transform.SetParent(m_contentTransform);
                itemUI.transform.localScale = Vector3.one;
                // The position is set in world space after parenting; with m_yGap 1.5, row 3 lands
                // 4.5 units below the sample.
                itemUI.transform.position = m_achievementItemSample.transform.position + Vector3.down * (m_yGap * i);
            }

            itemUI.AssignAchievement(achievementList[i]);
            m_achievementItemList.Add(itemUI);
        }

        // The content length is measured only after every row exists, so scrolling reaches the
        // last one.
        m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();

        CheckForReminder();
        // The popup stays hidden until Open is called.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        // Focus runs on each open, so the rows show current progress rather than the progress at
        // Init time.
        Focus();
    }

    public override void Focus()
    {
        for (int i = 0; i < m_achievementItemList.Count; i++)
        {
            m_achievementItemList[i].UpdateDisplayInfo();
            m_achievementItemList[i].UpdateProgress();
        }

        m_watcherAchievementItemUI.UpdateProgress();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    // the achievement button shows a reminder while a reward waits to be claimed
    public void CheckForReminder()
    {
        // The watcher achievement is checked first, and the loop's !claimable condition stops at
        // the first claimable achievement.
        bool claimable = ManagerBase<AchievementsManager>.Instance.watcherAchievement.ProgressPercentage >= 1;

        List<Achievement> achievementList = ManagerBase<AchievementsManager>.Instance.AchievementList;
        for (int i = 0; i < achievementList.Count && !claimable; i++)
        {
            claimable = achievementList[i].ProgressPercentage >= 1;
        }

        ReminderUIScript reminder = ManagerBase<StageManagerUI>.Instance.m_achievementBtnUI.m_reminder;
        if (claimable)
            reminder.ActivateReminder();
        else
            reminder.DeactivateReminder();
    }
}
