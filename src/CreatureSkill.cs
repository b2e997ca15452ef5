using System;
using UnityEngine;

/// <summary>
/// Skill of an auto creature. Used by AutoCreatureSlotBaseSetting to define the skills of a given creature.
/// </summary>
[Serializable]
public class CreatureSkill
{
    /// <summary>
    /// Unlike the creature settings, m_shortKey is used as the whole localization key, with no id
    /// or suffix added.
    /// </summary>
    public string m_shortKey;
    public int m_levelRequirement;
    public tk2dSpriteData m_activeSprite;
    public Stat m_statBonus;


    public string Name
    {
        get { return Language.Get(m_shortKey, "AutoCreatures"); }
    }
}
