/*
 * Defines a Unity asset that holds one staff's fixed configuration: its id, icons, ability prefab,
 * orb slots and ability type. Its name, description and story are looked up from the "Staffs"
 * localization sheet with keys built from the id.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StaffData", menuName = "StaffData")]
public class StaffData : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "Staffs";

    public int m_id;
    public tk2dSpriteData m_icon;
    public tk2dSpriteData m_fullIcon;
    public string m_staffSpineName;
    public STAFF_ABILITY_TYPE m_abilityType;
    public GameObject m_staffAbililty;
    public OrbData[] m_orbSlots;

    [Header("Depreciated")]
    public SLOT_TYPE[] m_slotTypes;
    public SLOT_TYPE[] m_hiddenSlotTypes;

    public string Name
    {
        get
        {
            // For example, id 3 gives the key "staff_3_name". Description and Story follow the
            // same pattern with "desc" and "story".
            string key = string.Format("staff_{0}_{1}", m_id.ToString(), "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get
        {
            string key = string.Format("staff_{0}_{1}", m_id.ToString(), "desc");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Story
    {
        get
        {
            string key = string.Format("staff_{0}_{1}", m_id.ToString(), "story");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string StaffSpineName
    {
        get
        {
            string name = "staff_";
            // Ids below 10 are padded to two digits, so id 7 gives "staff/staff_07" and id 12
            // gives "staff/staff_12".
            if (m_id < 10)
            {
                name += "0" + m_id;
            }
            else
            {
                name += "" + m_id;
            }

            return "staff/" + name;
        }
    }
}
