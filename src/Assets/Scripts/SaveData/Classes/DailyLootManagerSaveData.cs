/*
 * Saves daily loot state: the next claim time, and a free loot entry with an availability flag. It
 * also keeps a list of loot entries, each with an id, an item type and a claimed flag.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Daily loot save data.
/// </summary>
public class DailyLootManagerSaveData
{
    public DateTime m_nextDailyClaimTime;

    public bool m_freeLootAvailable;
    public DailyLootSaveData m_freeDailyLoot;

    public List<DailyLootSaveData> m_dailyLootSaveList = new List<DailyLootSaveData>();
}

public class DailyLootSaveData
{
    public int m_id;
    public DailyLoot.ITEM_TYPE m_itemType;
    public bool m_claimed;
}
