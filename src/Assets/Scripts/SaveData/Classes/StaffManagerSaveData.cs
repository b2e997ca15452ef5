using System.Collections.Generic;

/// <summary>
/// Staff manager save data.
/// </summary>
public class StaffManagerSaveData
{
	public List<StaffSaveData> m_staffList = new List<StaffSaveData>();
    public int m_equipId;
    public bool m_premiumOrbSlotPurchased;
}

public class OrbManagerSaveData
{
    public List<OrbSaveData> m_orbList = new List<OrbSaveData>();
}

public class StageManagerSaveData
{
    public AREA_TYPE m_areaType;
    public float[] m_transitionDist;
}

public class StaffSaveData
{
    /// <summary>
    /// Id to determine what STAFF_TYPE is this staff
    /// </summary>
	public int m_id;
    /// <summary>
    /// How many Orbs are slotted into this staff
    /// </summary>
	public int m_level;
    /// <summary>
    /// To determine how many staffs the player has of this type
    /// </summary>
	public int m_staffCount;
	public List<int> m_orbId = new List<int>();
}

public class OrbSaveData
{
    public int m_id;
    public int m_orbCount;
}
