/*
 * Holds the guild's saved state: a light seed count, affection points with their first regen time,
 * boss and leaving-penalty timestamps, a first-craft flag, watched promo ids and material
 * quantities by id.
 */
using System;
using System.Collections.Generic;

public class GuildManagerSaveData
{
    public class MaterialSave
    {
        public int m_id;
        public int m_quantity;
    }

    public int m_lightSeed;
    public int m_currAffectionPoints;
    public DateTime m_firstAffectionRegenTime;
    public DateTime m_fightBossTime;
    public DateTime m_leavingPenaltyTime;
    public bool m_firstTimeCraft;
    public List<int> m_watchedPromo = new List<int>();
    public List<MaterialSave> m_materialSaveList = new List<MaterialSave>();
}
