/*
 * Pairs a body dress and a head dress with costs held as ObscuredInt. GetCost returns the head
 * cost for Head and the body cost for any other type.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class RioCarnivalDressData
{
    public DressData m_dressData;
    public DressData m_headDressData;
    public ObscuredInt m_bodyDressCost;
    public ObscuredInt m_headDressCost;

    public int GetCost(DressData.DRESS_TYPE type)
    {
        return type == DressData.DRESS_TYPE.Head ? m_headDressCost : m_bodyDressCost;
    }
}
