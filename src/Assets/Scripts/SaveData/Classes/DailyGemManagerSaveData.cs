/*
 * Stores the claimed daily gem day, its cooldown end time and a shown flag.
 */
using System;

public class DailyGemManagerSaveData
{
	public int m_claimedDay;
    public DateTime m_cdOutTime;
    public bool m_shownDailyGemToPlayer;
}
