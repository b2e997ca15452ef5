/// <summary>
/// Direction of an achievement target: Greater is met at or above it, Lower at or below it.
/// </summary>
public enum AchievementProgressType
{
    Greater,
    Lower
}
