/// <summary>
/// Statistics save data.
/// </summary>
public class StatisticsSaveData 
{
    public string AllTimeData;
    public string RepeatableData;
}
