/*
 * Tracks one mission against a live StatisticProgress. AssignStatisticProgress subscribes to that
 * progress's update event, and each update runs CheckTarget. CheckTarget compares the value with
 * the single MissionData target, using Greater or Lower, and raises OnTargetReached only when the
 * target changes from unmet to met. A progress must be assigned before CurrentProgress,
 * ProgressPercentage, the level setters or Reset are used, since they read it without a null
 * check.
 */
using UnityEngine;
using System;

public class Mission
{
    protected MissionData data;
    protected AchievementProgressType type;
    protected StatisticProgress statisticProgress;

    protected bool isTargetReached;
    protected int currentLevel;

    public Mission(MissionData data)
    {
        this.data = data;
        type = data.achievementProgressType;
    }

    public event Action<Mission> OnTargetReached;

    public bool IsTargetReached { get { return isTargetReached; } }
    public int CurrentLevel { get { return currentLevel; } }

    public string Name { get { return data.Name; } }
    public string DescriptionFormat { get { return data.DescriptionFormat; } }
    public string ShortKey { get { return data.shortKey; } }

    /// <summary>
    /// Returns progress divided by target, capped at 1: 5 of 20 gives 0.25, and 30 of 20 gives 1.
    /// </summary>
    public float ProgressPercentage { get { return Convert.ToSingle(Math.Min(CurrentProgress / Target, 1)); } }
    public double CurrentProgress { get { return statisticProgress.GetProgress(); } }
    public double Target { get { return data.target; } }

    /// <summary>
    /// Unsubscribing the old progress first stops a replaced progress from still driving this
    /// mission; passing null simply detaches it.
    /// </summary>
    public void AssignStatisticProgress(StatisticProgress statisticProgress)
    {
        if (this.statisticProgress != null)
        {
            this.statisticProgress.OnProgressUpdated -= StatisticProgressUpdatedHandler;
        }

        this.statisticProgress = statisticProgress;

        if (this.statisticProgress != null)
        {
            this.statisticProgress.OnProgressUpdated += StatisticProgressUpdatedHandler;
        }
    }

    private void StatisticProgressUpdatedHandler()
    {
        CheckTarget();
    }

    /// <summary>
    /// isTargetReached stops OnTargetReached from firing again while the target stays met. A type
    /// other than Greater or Lower is never checked.
    /// </summary>
    private void CheckTarget()
    {
        if (type == AchievementProgressType.Greater)
        {
            if (statisticProgress.GetProgress() >= Target)
            {
                if (!isTargetReached)
                {
                    isTargetReached = true;
                    if (OnTargetReached != null)
                    {
                        OnTargetReached(this);
                    }
                }

            }
            else
            {
                // Clearing the flag when progress drops back below the target lets a later rise
                // fire the event again.
                isTargetReached = false;
            }
        }
        else if (type == AchievementProgressType.Lower)
        {
            if (statisticProgress.GetProgress() <= Target)
            {
                if (!isTargetReached)
                {
                    isTargetReached = true;
                    if (OnTargetReached != null)
                    {
                        OnTargetReached(this);
                    }
                }
            }
            else
            {
                isTargetReached = false;
            }
        }
    }

    public void IncreaseLevel()
    {
        currentLevel++;
        // Clearing the flag before the check means a target that is already met fires
        // OnTargetReached again straight away. The level does not change the target used.
        isTargetReached = false;
        CheckTarget();
    }

    public void SetLevel(int level)
    {
        currentLevel = level;
        isTargetReached = false;
        CheckTarget();
    }

    public void Reset()
    {
        // Unlike the level setters, Reset does not call CheckTarget, so no event is raised here.
        statisticProgress.ResetProgress();
        isTargetReached = false;
        currentLevel = 0;
    }

    public int GetReward()
    {
        // ObscuredInt converts implicitly to int.
        return data.obscuredRewards;
    }
}
