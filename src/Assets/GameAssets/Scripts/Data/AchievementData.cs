/*
 * Describes one achievement as an editor-created asset. It names an all-time statistic to track,
 * and holds arrays of targets, obscured rewards and Game Center and Google Play ids. Its display
 * name and description are read from the "Achievements" localization sheet using keys built from
 * shortKey.
 */
using UnityEngine; 
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
[CreateAssetMenu (fileName = "AchievementData", menuName = "New Achievement", order = 1)]
public class AchievementData : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "Achievements";

    public string shortKey; 
    public AchievementProgressType achievementProgressType;
    
    // Statistic
    public StatisticsManager.AllTimeStatisticsType trackingStatistic;
    public double[] targets;
    public ObscuredInt[] obscuredRewards;

    public string[] gameCenterId;
    public string[] googlePlayId;

    public string Name
    {
        get
        {
            // The key takes the form "achievement_<shortKey>_name", so a shortKey of "kills" looks
            // up "achievement_kills_name"; DescriptionFormat below does the same with "desc".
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
