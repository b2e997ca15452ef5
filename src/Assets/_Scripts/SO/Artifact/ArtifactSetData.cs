/*
 * Asset for an artifact set: its id, its family, and a localized name read from the artifacts
 * sheet with the key artifactset_<id>_name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ArtifactSetData", menuName = "ArtifactSetData")]
public class ArtifactSetData : ScriptableObject
{
    public enum ArtifactFamily
    {
        FamilyA,
        FamilyB,
        FamilyC,
        General
    }

    public int m_id;
    public ArtifactFamily m_family;

    public string Name
    {
        get
        {
            string key = string.Format("artifactset_{0}_{1}", m_id.ToString(), "name");
            return Language.Get(key, ArtifactData.LOCALIZATION_SHEET_NAME);
        }
    }
}
