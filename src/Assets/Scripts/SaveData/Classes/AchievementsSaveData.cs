using System.Collections.Generic;

/// <summary>
/// Achievements save data.
/// </summary>
public class AchievementsSaveData
{
    public Dictionary<string, int> Achievements;
    public int Tournaments;
    public int WatcherAchievementLevel;
}
