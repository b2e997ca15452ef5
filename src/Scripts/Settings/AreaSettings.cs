/*
 * Keeps per-area visuals and monster prefabs in a ScriptableObject singleton. The instance is
 * found the same way as the other settings assets: the first copy enabled, or else a lazy load
 * from Resources.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AreaSettings", menuName = "AreaSettings")]
public class AreaSettings : ScriptableObject
{
    static AreaSettings instance;
    public static AreaSettings Instance
    {
        get
        {
            if (!instance)
                instance = LoadFromResources();

            return instance;
        }
    }

    static AreaSettings LoadFromResources()
    {
        return Resources.Load("Settings/AreaSettings") as AreaSettings;
    }

    public void OnEnable()
    {
        if (!instance)
            instance = this;
        else
            Debug.LogWarning("Already has an instance!");
    }

    public AreaData[] m_areaData;
    public GameObject m_specialMonsterPrefab;
    public GameObject m_dailyMonsterPrefab;
    public GameObject m_goldenMonsterPrefab;
    
    public string m_goldenSkinName;
    public string m_dailySkinName;

    /// <summary>
    /// Linear search over the array. If two entries share a type, the first wins, and a type with
    /// no entry returns null.
    /// </summary>
    public AreaData GetAreaData(AREA_TYPE type)
    {
        for (int i = 0; i < m_areaData.Length; i++)
        {
            if (m_areaData[i].m_areaType == type)
                return m_areaData[i];
        }
        
        return null;
    }
}

/// <summary>
/// Serializable so that each area entry is edited inline in the AreaSettings asset rather than as a
/// separate asset.
/// </summary>
[System.Serializable]
public class AreaData
{
	public AREA_TYPE m_areaType;
	public Texture2D[] m_bgTextures;
	public GameObject m_monsterPrefab;
	public string[] m_monsterSkins;
	public string m_bossSkinsName;
}
