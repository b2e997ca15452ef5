using System;
using System.Collections.Generic;

/// <summary>
/// Ability manager save data.
/// </summary>
public class AbilityManagerSaveData
{
	public List<AbilitySaveData> m_abilityList = new List<AbilitySaveData>();
	public AbilitySaveData m_boostAbility = new AbilitySaveData();
	public ChargePerkSaveData m_tapperFairyPerk = new ChargePerkSaveData();
	public bool m_ownsAncientFey;
}

/// <summary>
/// Ability save data.
/// </summary>
public class AbilitySaveData
{
	public int m_level;
	public PowerUp.TALENT_TYPE m_talentType;
	public ABILITY_TYPE m_abilityType;
    public DateTime m_cdOutTime;
    public DateTime m_leftOverTime;
}

public class ChargePerkSaveData : AbilitySaveData
{
    public int m_chargeCount; // For Tapper Fairy
}
