// Ad placements reported to analytics when an ad offer is shown or clicked (None is not reported)
public enum AnalyticsAdsLocation
{
    /// <summary>
    /// None is 0, the default value of any unset field of this type.
    /// </summary>
    None,
    PhoenixLargeStardust,
    PhoenixLargeDiamond,
    SparklingUmbra,
    SoulLantern,
    LumiIdleStardust,
    DailyLumiBottle
}
