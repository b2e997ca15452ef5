/*
 * Tracks one multi-level achievement: its level indexes into the data's targets, rewards and
 * platform ids. AssignStatisticProgress subscribes to a statistic's updates, and each update
 * re-runs CheckTarget. CheckTarget raises OnTargetReached once when the current target is met and
 * re-arms when it is not. IncreaseLevel and SetLevel both clear that latch and check again, so
 * progress that already passes the new target fires the event straight away.
 */
using System;

public class Achievement
{
    protected AchievementData data;
    protected StatisticProgress statisticProgress;

    /// <summary>
    /// Latch that makes OnTargetReached fire once per crossing; it is cleared whenever progress
    /// falls short of the target again or the level changes.
    /// </summary>
    protected bool isTargetReached;
    protected int currentLevel;

    public Achievement(AchievementData data)
    {
        this.data = data;
    }

    public event Action<Achievement> OnTargetReached;

    public int CurrentLevel { get { return currentLevel; } }
    /// <summary>
    /// A level equal to targets.Length means every target has been claimed; levels beyond that also
    /// report false.
    /// </summary>
    public bool HasNextLevel { get { return currentLevel < data.targets.Length; } }

    public string Name { get { return data.Name; } }
    public string DescriptionFormat { get { return data.DescriptionFormat; } }
    public string ShortKey { get { return data.shortKey; } }

    public double CurrentProgress { get { return statisticProgress.GetProgress(); } }
    /// <summary>
    /// The index is clamped, so reading this past the last level returns the final target instead
    /// of indexing beyond the array.
    /// </summary>
    public double NextTarget { get { return data.targets[Math.Min(currentLevel, data.targets.Length - 1)]; } }
    public double PreviousTarget { get { return currentLevel > 0 ? data.targets[currentLevel - 1] : 0; } }
    public int NextReward { get { return HasNextLevel ? (int)data.obscuredRewards[currentLevel] : 0; } }

    // progress towards the next level; nothing is left to claim after the last one
    public float ProgressPercentage
    {
        get
        {
            if (!HasNextLevel)
                return 0f;

            // Example: progress 25 toward target 50 gives 0.5, while progress 80 is capped at 1.
            return Convert.ToSingle(Math.Min(CurrentProgress / NextTarget, 1));
        }
    }

    public void AssignStatisticProgress(StatisticProgress statisticProgress)
    {
        // The old source is unsubscribed first, so a reassigned achievement never reacts to two
        // statistics; passing null detaches it completely.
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

    private void CheckTarget()
    {
        bool reached = false;

        if (HasNextLevel)
        {
            // Greater targets are met at or above the value and Lower targets at or below it; any
            // other type never counts as reached.
            if (data.achievementProgressType == AchievementProgressType.Greater)
                reached = CurrentProgress >= NextTarget;
            else if (data.achievementProgressType == AchievementProgressType.Lower)
                reached = CurrentProgress <= NextTarget;
        }

        if (reached && !isTargetReached)
        {
            isTargetReached = true;
            if (OnTargetReached != null)
            {
                OnTargetReached(this);
            }
        }
        else if (!reached)
        {
            isTargetReached = false;
        }
    }

    // level is 1 for the first target
    public string GetSocialAchievementId(int level)
    {
        // Every platform other than iOS uses the Google Play ids.
        string[] ids = GameSystem.m_currPlatform == GameSystem.PLATFORM.iOS ? data.gameCenterId : data.googlePlayId;

        // A missing id list or an out-of-range level yields an empty string instead of throwing.
        if (ids == null || level < 1 || level > ids.Length)
            return string.Empty;

        return ids[level - 1];
    }

    public void IncreaseLevel()
    {
        currentLevel++;
        isTargetReached = false;
        // Example with targets {10, 50} and progress 60: level 0 fires; after IncreaseLevel the
        // latch is clear and 60 >= 50 fires again; at level 2 HasNextLevel is false, so nothing
        // fires.
        CheckTarget();
    }

    public void SetLevel(int level)
    {
        currentLevel = level;
        isTargetReached = false;
        CheckTarget();
    }
}
