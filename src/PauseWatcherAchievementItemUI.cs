/*
 * One achievement row in the pause menu. It shows a Mission's name, description, reward and
 * progress, and lets the player claim a staff reward once progress reaches 1. AssignAchievement
 * binds a mission and subscribes to its target-reached event. From then on, UpdateProgress
 * switches the bar, texts, claim sprite and reminder between the in-progress and claimable states.
 */
using UnityEngine;
using System.Collections;

public class PauseWatcherAchievementItemUI : MonoBehaviour {

    public tk2dTextMesh	            titleText;
    public tk2dTextMesh	            descriptionText;
    public tk2dTextMesh             progressBarText;
    public IconText                 rewardText;
    public tk2dTextMesh             rewardStatusText;
    public tk2dUIProgressBar     	progressBar;
    public Transform                claimButtonTransform;
    public GameObject	            incompleteGroup;

    private Mission                 currentMission;
    /// <summary>
    /// Guards Init so its one-time reminder reset runs once, whichever of Awake or the public
    /// methods calls it first.
    /// </summary>
    private bool                    isInit = false;

    public tk2dSlicedSprite     claimButtonSprite;
    public tk2dSpriteData       claimableSprite;
    public tk2dSpriteData       unclaimableSprite;

    public ReminderUIScript reminder;

    public Mission CurrentMission {
        get { return currentMission; }
    }

    void Awake() {
        Init();
    }

    public void Init() {
        if (isInit) {
            return;
        }
        isInit = true;

        reminder.DeactivateReminder();
    }

    public void OnClaimButtonClick() {
        Init();

        // Claiming works only for a bound mission at or above full progress. It shows a new staff
        // reward, resets the mission, refreshes the row and the reminder state, and saves.
        if (currentMission != null && currentMission.ProgressPercentage >= 1) {
            StageManagerUI.Instance.DisplayStaffRewardUI(StaffManager.Instance.GetNewStaff(), StageManagerUI.POP_STYLE.Stack);
            currentMission.Reset();
            UpdateDisplayInfo();
            UpdateProgress();

            StageManagerUI.Instance.m_achievementUI.CheckForReminder();
            
            SaveSystem.SaveGame(false);
        }
    }

    public void AssignAchievement(Mission mission)
    {
        Init();

        currentMission = mission;
        // From here on the row reacts to this mission reaching its target by refreshing its
        // progress and the achievement list's reminder.
        currentMission.OnTargetReached += AchievementTargetReachedHandler;

        UpdateDisplayInfo();
        UpdateProgress();
    }

    void AchievementTargetReachedHandler(Mission mission)
    {
        Init();
        
        UpdateProgress();

        StageManagerUI.Instance.m_achievementUI.CheckForReminder();
    }

    public void UpdateDisplayInfo()
    {
        if (currentMission != null) {
            UpdateNameText(currentMission.Name);
            UpdateDescriptionText(string.Format(currentMission.DescriptionFormat, NumberUtils.ToGameDisplayString(currentMission.Target)));
            UpdateRewardText(currentMission.GetReward());

            incompleteGroup.SetActive(true);
        }
    }

    public void UpdateProgress()
    {
        Init();
        if (currentMission != null) {
            float progress = currentMission.ProgressPercentage;

            // Below 1 the row shows current / target. At or above 1 the bar is pinned to 1 and
            // both numbers show the target, so progress 120 of target 100 shows the target twice
            // rather than 120.
            if (progress < 1) {
                reminder.DeactivateReminder();

                UpdateProgressBar(currentMission.ProgressPercentage);
                claimButtonSprite.SetSprite(unclaimableSprite);
                UpdateProgressBarText(string.Format("{0} / {1}", NumberUtils.ToGameDisplayString(currentMission.CurrentProgress), NumberUtils.ToGameDisplayString(currentMission.Target)));
            } else {
                reminder.ActivateReminder();

                UpdateProgressBar (1);
                claimButtonSprite.SetSprite(claimableSprite);
                UpdateProgressBarText(string.Format("{0} / {1}", NumberUtils.ToGameDisplayString(currentMission.Target), NumberUtils.ToGameDisplayString(currentMission.Target)));
                // The claim label is written only in the claimable state.
                rewardStatusText.SetText(Language.Get("ui_popup_achievements_claim"));
            }
        }
    }

    public void UpdateNameText(string name)
    {
        titleText.SetText(name);
    }

    public void UpdateDescriptionText(string description)
    {
        descriptionText.SetText(description);
    }

    public void UpdateProgressBar(float value)
    {
        progressBar.Value = value;
    }

    public void UpdateProgressBarText(string progressText)
    {
        progressBarText.SetText(progressText);
    }

    public void UpdateRewardText(int reward)
    {
        // Reward count with a leading x, e.g. 3 shows as x3.
        rewardText.SetText("x" + reward.ToString());
    }
}
