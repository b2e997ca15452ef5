using System;

public class DailyMonsterSaveData
{
    public int m_curProgress; // For Daily Monster
    public int m_rewardProgress; // Player Reward Unlocked
    public DateTime m_nextDailyMonsterTime;
    public bool m_haveUnclaimedReward;
    public bool m_isDailyMonsterActive;
}
