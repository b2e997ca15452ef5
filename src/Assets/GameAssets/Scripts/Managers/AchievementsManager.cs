/*
 * Builds one Achievement per configured AchievementData, plus a watcher Mission, and links each to
 * its statistic from StatisticsManager. Levels are saved under one key as JSON, mapping each
 * achievement's ShortKey to its level, with the watcher's level in a field of its own. When the
 * player is logged in, StartManager reports the held levels to the platform.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class AchievementsManager : ManagerBase<AchievementsManager>, ISaveGameDataHandler
{
    public AchievementData[] m_achievementDatas;
    public MissionData m_watcherMissionData;

    public List<Achievement> AchievementList = new List<Achievement>();
    public Mission watcherAchievement;

    protected override void InitManager()
    {
        // Reading Instance initialises StatisticsManager on demand if its own Awake has not run
        // yet.
        StatisticsManager statisticsManager = ManagerBase<StatisticsManager>.Instance;

        for (int i = 0; i < m_achievementDatas.Length; i++)
        {
            Achievement achievement = new Achievement(m_achievementDatas[i]);
            achievement.AssignStatisticProgress(statisticsManager.GetStatisticProgress(m_achievementDatas[i].trackingStatistic));
            AchievementList.Add(achievement);
        }

        watcherAchievement = new Mission(m_watcherMissionData);
        watcherAchievement.AssignStatisticProgress(statisticsManager.GetStatisticProgress(m_watcherMissionData.missionStatistic));

        SaveSystem.RegisterSaveKey("ACHIEVEMENT_KEY", this);
    }

    // the platform keeps the levels already claimed (a new install or a cloud load reports them again)
    protected override void StartManager()
    {
        if (!GameAgent.Instance.isLogined())
            return;

        for (int i = 0; i < AchievementList.Count; i++)
        {
            // Levels 1 through CurrentLevel are each reported at 100%; an achievement at level 0
            // reports nothing.
            for (int level = 1; level <= AchievementList[i].CurrentLevel; level++)
            {
                GameAgent.Instance.reportAchievement(AchievementList[i].GetSocialAchievementId(level), 1.0f);
            }
        }
    }

    public void LoadDefaultData()
    {
        for (int i = 0; i < AchievementList.Count; i++)
        {
            // SetLevel also re-checks the target, so a reset can raise OnTargetReached at once if
            // the statistic already meets the first target.
            AchievementList[i].SetLevel(0);
        }

        watcherAchievement.SetLevel(0);
    }

    public string GetSaveGameData()
    {
        AchievementsSaveData saveData = new AchievementsSaveData();
        saveData.Achievements = new Dictionary<string, int>();

        for (int i = 0; i < AchievementList.Count; i++)
        {
            // Achievements that share a ShortKey overwrite one another here, and the last one in
            // the list wins.
            saveData.Achievements[AchievementList[i].ShortKey] = AchievementList[i].CurrentLevel;
        }

        saveData.WatcherAchievementLevel = watcherAchievement.CurrentLevel;

        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        AchievementsSaveData saveData = JsonConvert.DeserializeObject<AchievementsSaveData>(dataString);

        for (int i = 0; i < AchievementList.Count; i++)
        {
            int level = 0;
            if (saveData.Achievements != null)
            {
                // When the key is missing, TryGetValue leaves level at 0, so an achievement absent
                // from the save starts at level 0; saved keys with no matching achievement are
                // ignored.
                saveData.Achievements.TryGetValue(AchievementList[i].ShortKey, out level);
            }

            AchievementList[i].SetLevel(level);
        }

        watcherAchievement.SetLevel(saveData.WatcherAchievementLevel);
    }
}
