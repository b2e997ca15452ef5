/*
 * Asset describing one artifact: its icons, and parallel arrays of bonus stat type, base value and
 * per-level gain that are matched by index. Its localized name and description are looked up by
 * id.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ArtifactData", menuName = "ArtifactData")]
public class ArtifactData : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "Artifacts";

    public int m_id;
    public tk2dSpriteData m_icon;
    public tk2dSpriteData m_constellationIcon;
    public tk2dSpriteData m_constellationGlow;

    public Stat.Type[] m_bonusStatType;
    public int[] m_bonusStatBase;
    public int[] m_bonusStatPerLvl;

    public string Name
    {
        get
        {
            // With m_id 7 the key is artifact_7_name, read from the Artifacts sheet.
            string key = string.Format("artifact_{0}_{1}", m_id.ToString(), "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get
        {
            string key = string.Format("artifact_{0}_{1}", m_id.ToString(), "desc");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
}
