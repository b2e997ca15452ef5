/*
 * Describes a single-target mission as an editor-created asset. It holds one mission statistic,
 * one target, one obscured reward and one id per platform. Name and DescriptionFormat use the same
 * "achievement_" key scheme and sheet as AchievementData, so a mission and an achievement that
 * share a shortKey show the same text.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
[CreateAssetMenu(fileName = "MissionData", menuName = "New Mission", order = 1)]
public class MissionData : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "Achievements";

    public string shortKey;
    public AchievementProgressType achievementProgressType;

    // Tied to statistic
    public StatisticsManager.MissionStatisticType missionStatistic;
    public double target;
    public ObscuredInt obscuredRewards;

    public string gameCenterId;
    public string googlePlayId;

    public string Name
    {
        get
        {
            var localizationKey = string.Format("achievement_{0}_{1}", shortKey, "name");
            return Language.Get(localizationKey, LOCALIZATION_SHEET_NAME);
        }
    }

    public string DescriptionFormat
    {
        get
        {
            var localizationKey = string.Format("achievement_{0}_{1}", shortKey, "desc");
            return Language.Get(localizationKey, LOCALIZATION_SHEET_NAME);
        }
    }
}
