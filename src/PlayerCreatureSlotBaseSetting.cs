/*
 * Serializable player creature setting that adds icons, an unlock requirement and localized text
 * from the PlayerCreatures sheet to the base stats.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
    public string m_shortKey;

    public string Name
    {
        get
        {
            // A short key of hero with id 2 gives hero_2_name; unlike the auto creature variant,
            // m_shortKey has no default.
            string key = string.Format("{0}_{1}_name", m_shortKey, m_id);

            return Language.Get(key, "PlayerCreatures");
        }
    }

    public string Description
    {
        get
        {
            string key = string.Format("{0}_{1}_desc", m_shortKey, m_id);
            return Language.Get(key, "PlayerCreatures");
        }
    }

    public tk2dSpriteData m_iconSprite;
    public tk2dSpriteData m_evolvedIconSprite;

    public int m_unlockProgressRequirement;
}
