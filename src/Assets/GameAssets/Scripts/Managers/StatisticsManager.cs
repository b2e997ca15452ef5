/*
 * Owns three enum-keyed statistic systems: all-time, current-session and mission counters. It
 * creates them on init, sets up each one's progress type, and registers itself with SaveSystem
 * under "STATISTICS_KEY". Game code reports values through the UpdateStatistic overloads. Missions
 * and achievements subscribe to the StatisticProgress objects returned by GetStatisticProgress.
 * Only the all-time and mission systems are saved and loaded.
 */
using UnityEngine;

public class StatisticsManager : ManagerBase<StatisticsManager>, ISaveGameDataHandler
{

    #region Enums

    /// <summary>
    /// InitStatisticsFromEnum registers each member here as Cumulative. InitStatisticData then
    /// switches the listed "Highest" and runes entries to Highest.
    /// </summary>
    public enum AllTimeStatisticsType
    {
        AccumulatedStarDust,
        AccumulatedClicks,
        AccumulatedMonsterKills,
        AccumulatedBossKills,
        AccumulatedCriticals,
        HighestDistanceReached,

        AccumulatedPrestiges,
        AccumulatedGoldenMonstersKilled,
        AccumulatedPlayTime,
        AccumulatedRelicsCollected,
        AccumulatedPheonixActivated,
        CurrentRunesOwned,
        HighestAmethystEvolutions,
        HighestEmeraldEvolutions,
        HighestGarnetEvolutions,
        AccumulatedQueenSkillsLearned,
        AccumulatedGoldenRayBought,
        AccumulatedTemporalFluxBought,
        AccumulatedKillerCrabBought,
        AccumulatedTapperCrabBought,
        HighestAmethystEvolutionTier,
        HighestEmeraldEvolutionTier,
        HighestGarnetEvolutionTier,
        AccumulatedQueenDiggingRewardCollected,
        AccumulatedAdsCompleted,
        AccumulatedSkillPointsCollected,
        AccumulatedTournamentsJoined,
        AccumulatedAerolite,
        AccumulatedPassiveSkillsLearned,
        AccumulatedChargeTimes,
        AccumulatedStaffs,
		AccumulatedOrbs,
        AccumulatedChestOpened
    }

    /// <summary>
    /// Registered by hand as Highest and left out of the save data.
    /// </summary>
    public enum CurrentSessionStatisticsType
    {
        TimeSinceLastPrestige
    }

    public enum MissionStatisticType
    {
        /// <summary>
        /// Registered as Cumulative. It can be reset alone through ResetRepeatableStatistics,
        /// without touching the all-time ads count.
        /// </summary>
        AccumulatedAdsCompleted = 1
    }

    #endregion Enums

    StatisticsSystem<AllTimeStatisticsType> allTimeStatistics;
    StatisticsSystem<CurrentSessionStatisticsType> currentSessionStatistics;
    StatisticsSystem<MissionStatisticType> missionStatistics;

    protected override void InitManager()
    {
        // The systems must exist before the play-time update below, because UpdateStatistic reads
        // allTimeStatistics.
        InitStatisticData();
        RegisterSaveKey();
        // Seconds between the last save time and now are added to play time; for example,
        // Time.time 120 and a last save at 100 add 20.
        double offlineTime = (Time.time - SaveSystem.m_lastSaveTime);
        UpdateStatistic(AllTimeStatisticsType.AccumulatedPlayTime, offlineTime);
    }

    protected override void StartManager()
    {
    }

    void InitStatisticData()
    {
        allTimeStatistics = new StatisticsSystem<AllTimeStatisticsType>();
        allTimeStatistics.InitStatisticsFromEnum();
        // These entries were created as Cumulative by InitStatisticsFromEnum. They are switched so
        // that they keep the highest value reported rather than a running sum.
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestDistanceReached).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.CurrentRunesOwned).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestAmethystEvolutions).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestEmeraldEvolutions).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestGarnetEvolutions).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestAmethystEvolutionTier).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestEmeraldEvolutionTier).ChangeProgressType(StatisticProgressType.Highest);
        allTimeStatistics.GetStatisticProgress(AllTimeStatisticsType.HighestGarnetEvolutionTier).ChangeProgressType(StatisticProgressType.Highest);

        currentSessionStatistics = new StatisticsSystem<CurrentSessionStatisticsType>();
        currentSessionStatistics.AddStatisticProgress(CurrentSessionStatisticsType.TimeSinceLastPrestige, StatisticProgressType.Highest);

        missionStatistics = new StatisticsSystem<MissionStatisticType>();
        missionStatistics.AddStatisticProgress(MissionStatisticType.AccumulatedAdsCompleted, StatisticProgressType.Cumulative);
    }

    public void RegisterSaveKey()
    {
        SaveSystem.RegisterSaveKey("STATISTICS_KEY", this);
    }

    ///////////////
    /// Updates ///
    //////////////

    public bool UpdateStatistic(AllTimeStatisticsType type, double progress)
    {
        // Returns the entry's own UpdateProgress result, or false if the key is not registered.
        return allTimeStatistics.UpdateProgress(type, progress);
    }

    public bool UpdateStatistic(MissionStatisticType type, double progress)
    {
        return missionStatistics.UpdateProgress(type, progress);
    }

    public bool UpdateStatistic(CurrentSessionStatisticsType type, double progress)
    {
        return currentSessionStatistics.UpdateProgress(type, progress);
    }

    //////////////
    /// Getters //
    //////////////

    public double GetStatistic(AllTimeStatisticsType type)
    {
        // Returns 0 for a key that is not registered.
        return allTimeStatistics.GetProgress(type);
    }

    public double GetStatistic(CurrentSessionStatisticsType type)
    {
        return currentSessionStatistics.GetProgress(type);
    }

    public StatisticProgress GetStatisticProgress(AllTimeStatisticsType type)
    {
        // Returns the live object that Mission subscribes to, so updates made here reach
        // listeners; null if the key is not registered.
        return allTimeStatistics.GetStatisticProgress(type);
    }

    public StatisticProgress GetStatisticProgress(MissionStatisticType type)
    {
        return missionStatistics.GetStatisticProgress(type);
    }

    ////////////
    /// Reset //
    ////////////

    public void ResetCurrentSessionStatistics()
    {
        // Resets each session entry's value but keeps the entries and their progress types.
        currentSessionStatistics.ResetSystem();
    }

    public void ResetRepeatableStatistics(MissionStatisticType type)
    {
        // Resets only the mission counter; the all-time AccumulatedAdsCompleted goes on growing.
        missionStatistics.ResetProgress(type);
    }

    public void LoadDefaultData()
    {

    }

    //=================//
    // Save Game About //
    //=================//
    public string GetSaveGameData()
    {
        // Each field is itself a JSON string from ExportStatistics, so the save nests JSON inside
        // JSON. Session statistics are not included.
        return Newtonsoft.Json.JsonConvert.SerializeObject(new StatisticsSaveData()
        {
            AllTimeData = allTimeStatistics.ExportStatistics(),
            RepeatableData = missionStatistics.ExportStatistics()
        });
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        StatisticsSaveData data = Newtonsoft.Json.JsonConvert.DeserializeObject<StatisticsSaveData>(dataString);

        // Imported values are set directly, and registered keys missing from the save keep their
        // current values.
        allTimeStatistics.ImportStatistics(data.AllTimeData);
        // For saves older than version 6, the mission counter starts from the all-time ads count;
        // a version 5 save with 12 ads gives a mission counter of 12.
        if (versionNumber < 6)
        {
            missionStatistics.SetProgress(MissionStatisticType.AccumulatedAdsCompleted, allTimeStatistics.GetProgress(AllTimeStatisticsType.AccumulatedAdsCompleted));
        }
        // Saves without RepeatableData leave the mission counter as seeded above or untouched.
        // When it is present, it overrides the seeded value.
        if (data.RepeatableData != null)
        {
            missionStatistics.ImportStatistics(data.RepeatableData);
        }
    }
}
