/*
 * Stores two chest cooldown end times and an ad-watch count, which starts at 7.
 */
using System;

public class ChestManagerSaveData
{
    public DateTime m_dailyChestOutTime;
    public DateTime m_watchAdOutTime;
    public int m_watchAdCount = 7;
}
