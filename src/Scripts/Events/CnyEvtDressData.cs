/*
 * Serialized body and head dresses of an event, with their obscured costs.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class CnyEvtDressData
{
    public DressData m_dressData;
    public DressData m_headDressData;
    public ObscuredInt m_bodyDressCost;
    public ObscuredInt m_headDressCost;
}
