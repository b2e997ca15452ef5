/// <summary>
/// Daily monster reward kinds; the popup picks an icon for each kind.
/// </summary>
public enum DailyMonsterRewardType
{
    DIAMONDS,
    ENERGY,
    CHEST,
    ORB,
}
