/*
 * Serializable settings entry for one daily reward's type, amount and analytics ad location.
 */
using System;

[Serializable]
public class DailyMonsterReward
{
	public int rewardAmount;

	public DailyMonsterRewardType rewardType;

	public AnalyticsAdsLocation analyticsAdsType;
}
