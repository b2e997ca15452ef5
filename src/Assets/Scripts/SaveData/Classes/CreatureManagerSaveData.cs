/*
 * Holds saved creature state. Player creatures keep only an id and a level. Auto creatures add a
 * skill level and an evolve flag. It also saves the player's skill level, several int lists for
 * random skill ids, tiers, selections and learned creature types, and two purchase flags.
 */
using System.Collections.Generic;

/// <summary>
/// Creature manager save data.
/// </summary>
public class CreatureManagerSaveData
{
    public List<PlayerCreatureSaveData> m_playerCreatureList = new List<PlayerCreatureSaveData>();
    public List<AutoCreatureSaveData> m_autoCreatureList = new List<AutoCreatureSaveData>();
    public int m_playerSkillLevel;

    public List<int> m_playerRandomSkillId = new List<int>();
    public List<int> m_playerRandomSkillTier = new List<int>();
    public List<int> m_playerRandomSelection = new List<int>();
    public List<int> m_creatureTypeIdSkillLearned = new List<int>();
    public bool m_purchasedKeepersOfTheLight;
    public bool m_purchasedLumiCrownLantern;
}

/// <summary>
/// Player creature save data.
/// </summary>
public class PlayerCreatureSaveData
{
    public int m_id;
	public int m_level;	
}

/// <summary>
/// Auto creature save data.
/// </summary>
public class AutoCreatureSaveData
{
    public int m_id;
    public int m_level;	
	public int m_skillLevel;
    public bool m_isEvolve;
}
