/*
 * Serialized dress mission: the dress it rewards and its objectives, each a mission type, an
 * amount and an obscured gem reward.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DressMissionData
{
    [Serializable]
    public class Objective
    {
        public DRESS_MISSION_TYPE m_type;
        public int m_amount;
        public ObscuredInt m_gemReward;
    }

    public int m_id;
    public DressData m_dressReward;
    public Objective[] m_objectiveList;
}
