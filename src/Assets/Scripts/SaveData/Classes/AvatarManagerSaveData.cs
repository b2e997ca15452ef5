using System.Collections.Generic;

public class AvatarManagerSaveData
{
    public DressSaveData m_currDress; //For saving preview dress

    // All Dresses
    public List<DressSaveData> m_allHeadDress = new List<DressSaveData>(); //Can be bought more than once [Not Saving currHeadId, it is same as the m_id in DressSaveData]
    public List<DressSaveData> m_allBodyDress = new List<DressSaveData>(); //Can be bought more than once [Not Saving currBodyId, it is same as the m_id in DressSaveData]

    // Equiped Dresses
    public List<EquipDressSaveData> m_equipDress = new List<EquipDressSaveData>();
    public List<DressSaveData> m_dressSaveDataList = new List<DressSaveData>();
}

public class DressSaveData
{
    public int m_id; //this is the raw index of dress
    public bool m_owned;
    public int m_stackCount;

    public DressSaveData()
    {

    }

    public DressSaveData(int id, bool owned)
    {
        m_id = id;
        m_owned = owned;
    }
}

public class EquipDressSaveData
{
    public int m_id; //This is only the snow white head and body skins
    public DressData.DRESS_TYPE m_type;

    public EquipDressSaveData(int id, DressData.DRESS_TYPE type)
    {
        m_id = id;
        m_type = type;
    }
}
