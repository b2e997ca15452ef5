/*
 * Holds body and head dress entries with their costs as obscured ints; GetDressId reads the body
 * entry's id.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class ChristmasEvtDressData
{
    public DressData m_dressData;
    public DressData m_headDressData;
    public ObscuredInt m_bodyDressCost;
    public ObscuredInt m_headDressCost;

    public int GetDressId()
    {
        return m_dressData.m_id;
    }
}
