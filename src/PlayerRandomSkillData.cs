/*
 * Serializable random skill record holding a target creature type, a bonus stat type and tier
 * values, with its name and description taken from the PlayerRandomSkill sheet.
 */
using System;
using UnityEngine;


[Serializable]
public class PlayerRandomSkillData
{
    private const string LOCALIZATION_SHEET_NAME = "PlayerRandomSkill";

    public int m_id;
    public tk2dSpriteData m_icon;
    public CREATURE_TYPE m_targetType;
    public Stat.Type m_bonusStatType;
    public int[] m_tierValues;


    public string Name
    {
        get
        {
            // Id 5 gives aura_5_name; keys are built from the id, not from a short key.
            string key = string.Format("aura_{0}_{1}", m_id.ToString(), "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get
        {
            string key = string.Format("aura_{0}_{1}", m_id.ToString(), "description");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
}
