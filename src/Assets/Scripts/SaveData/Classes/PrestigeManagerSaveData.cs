using System;
using System.Collections.Generic;

/// <summary>
/// Prestige manager save data.
/// </summary>
public class PrestigeManagerSaveData
{
    public int m_firstRerollCounter;
    public int m_secondRerollCounter;
    public int m_thirdRerollCounter;
    public int m_extraRerollCounter;
    public bool m_secondSlotUnlocked;
    public bool m_thirdSlotUnlocked;
    public bool m_isPrestiging;
    public int m_totalRelicAmount;
    public bool m_unlockedExtraPrestige; //obsolete
    public int m_prestigeProgress; //For X progress does 20% more damage **Obsolete as of v1.7.0**
    public int m_prestigeType;

    public List<PrestigeBonusData> m_prestigeBonusDataList = new List<PrestigeBonusData>();
    public Dictionary<int, PrestigeBonusData> m_prestigeBonusDataTable = new Dictionary<int, PrestigeBonusData>();

    public DateTime m_lastPrestigeTime = new DateTime();
}
