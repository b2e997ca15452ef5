/*
 * Serializable setting for an auto creature that adds a spawn interval, sprite, tint and skill
 * list to the base creature stats. Its name and description are built from the short key and m_id,
 * then looked up in the AutoCreatures sheet on every access.
 */
using System;
using UnityEngine;

[Serializable]
public class AutoCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
    public string m_shortKey = "autocreature";

    public string Name
    {
        get
        {
            // With the default short key and m_id 3, the key is autocreature_3_name.
            string key = string.Format("{0}_{1}_name", m_shortKey, m_id);

            return Language.Get(key, "AutoCreatures");
        }
    }

    public string Description
    {
        get
        {
            string key = string.Format("{0}_{1}_desc", m_shortKey, m_id);
            return Language.Get(key, "AutoCreatures");
        }
    }

    public string m_creatureName;

    public float m_spawnInterval;

    public tk2dSpriteData m_creatureSprite;
    public Color m_color;


    public CreatureSkill[] m_skills;
}
