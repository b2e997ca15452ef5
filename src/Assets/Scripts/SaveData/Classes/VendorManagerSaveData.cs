using System;
using System.Collections.Generic;

public class VendorManagerSaveData
{
    public List<VendorItemSaveData> m_savedVendorItems = new List<VendorItemSaveData>();
    public List<int> m_soldStaffId = new List<int>(); // Id of staff sold
    public List<int> m_soldOrbId = new List<int>(); // Id of orb sold
    public DateTime m_cdOutTime = new DateTime();
}

public class VendorItemSaveData
{
    public int m_itemId;
    public TYPE m_itemType;
    public int m_boughtTimes; // the bought times, because a player can buy multiple times within the cooldown
    
    public enum TYPE
    {
        Orb,
        Staff
    }
}
