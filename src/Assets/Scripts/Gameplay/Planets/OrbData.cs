/*
 * Holds one orb's id, icons, color, slot type and two stat bonuses, each with a base value and a
 * per-level value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OrbData", menuName = "OrbData")]
public class OrbData : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "Orbs";

    public int m_id;
    public tk2dSpriteData m_icon;
    public tk2dSpriteData m_blankIcon;
    public Color m_iconColor;
    public SLOT_TYPE m_type;
    
    public Stat.Type m_primaryBonus;
    public int m_primaryBase;
    public int m_primaryPerLvl;

    public Stat.Type m_secondaryBonus;
    public int m_secondaryBase;
    public int m_secondaryPerLvl;

    public string Name
    {
        get
        {
            // Text is looked up in the Orbs sheet by key, so m_id 3 gives orb_3_name and
            // orb_3_desc.
            string id = string.Format("orb_{0}_{1}", m_id.ToString(), "name");
            return Language.Get(id, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get
        {
            string id = string.Format("orb_{0}_{1}", m_id.ToString(), "desc");
            return Language.Get(id, LOCALIZATION_SHEET_NAME);
        }
    }
}
