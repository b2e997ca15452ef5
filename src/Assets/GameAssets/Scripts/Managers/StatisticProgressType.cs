/// <summary>
/// Lists four statistic progress kinds; it holds names only, no behaviour.
/// </summary>
public enum StatisticProgressType
{
    Cumulative,
    Highest,
    Lowest,
    Record
}
