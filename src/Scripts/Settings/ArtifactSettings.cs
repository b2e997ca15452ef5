/*
 * Exposes each artifact set and artifact definition from one ScriptableObject, taken from the
 * first copy Unity enables or loaded from Resources on first use. The arrays are read directly,
 * with no lookup helpers.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ArtifactSettings", menuName = "ArtifactSettings")]
public class ArtifactSettings : ScriptableObject
{
    static ArtifactSettings instance;
    public static ArtifactSettings Instance
    {
        get
        {
            if (!instance)
                instance = LoadFromResources();

            return instance;
        }
    }

    static ArtifactSettings LoadFromResources()
    {
        return Resources.Load("Settings/Artifacts/ArtifactSettings") as ArtifactSettings;
    }

    public void OnEnable()
    {
        if (!instance)
            instance = this;
        else
            Debug.LogWarning("Already has an instance!");
    }

    public ArtifactSetData[] m_allArtifactSets;
    public ArtifactData[] m_allArtifactDatas;
}
