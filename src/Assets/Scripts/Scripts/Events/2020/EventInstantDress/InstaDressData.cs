/*
 * Serializable event entry that pairs a dress and a head dress with their cam point costs, an id
 * and a link.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class InstaDressData
{
    public DressData m_dressData;
    public DressData m_headDressData;
    public ObscuredInt m_dressCamPointCost;
    public ObscuredInt m_headDressCamPointCost;
    public string m_instaId;
    public string m_instaLink;

    public string InstaDressDesc
    {
        // The description key ends with the dress id, so a dress with id 3 reads
        // "event_instadress_desc3".
        get { return Language.Get("event_instadress_desc" + m_dressData.m_id, "Events"); }
    }

    public int GetCost(DressData.DRESS_TYPE type)
    {
        // Every type other than Head costs m_dressCamPointCost.
        return type == DressData.DRESS_TYPE.Head ? m_headDressCamPointCost : m_dressCamPointCost;
    }
}
