using System;
using UnityEngine;



[CreateAssetMenu(fileName = "AvatarSettings", menuName = "AvatarSettings")]
/// <summary>
/// Holds all AvatarSettings in the game. Scriptable object so designers can create instance of this to the Assets folder.
/// </summary>
/// Note ** Do not addrandom settings. Be specific on what you add, rather put it a dedicated setting
public class AvatarSettings : ScriptableObject
{
    [Serializable]
    public class ObjectiveIcon
    {
        public DRESS_MISSION_TYPE m_type;
        public tk2dSpriteData m_spriteData;
    }

    public DressData[] m_dressData;

    [Header("Default Dress Data")]
    public DressData m_defaultHeadDress;
    public DressData m_defaultBodyDress;

    [Header("Dress Mission")]
    public DressMissionData[] m_dressMissionData;
    public ObjectiveIcon[] m_objectiveIconData;

    [Header("Insta dress")]
    public InstaDressData[] m_instaDressData;

    [Header("Cny event dress")]
    public CnyEvtDressData[] m_cnyEvtDressData;

    [Header("Rio Carnival event dress")]
    public RioCarnivalDressData[] m_rioCarnivalDressData;

    [Header("Christmas event dress")]
    public ChristmasEvtDressData[] m_christmasEvtDressData;

    /// <summary>
    /// ObscuredFloat converts implicitly to float, so the default 432000 reads as 5 × 24 × 3600
    /// seconds and 900 as 15 × 60 seconds.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_dressMissionDuration = 432000f;  // 5 Days
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_dressMissionLastChanceDuration = 900f; // 15 Minutes
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_avatarCompleteNowBaseCost = 500;

    public int m_avatarMissionStageUnlock = 1;


    public int GetTotalMissionCount
    {
        get
        {
            return m_dressMissionData.Length;
        }
    }


    private static AvatarSettings instance;

    /// <summary>
    /// Instance of this scriptable object. To ensure there is only one instance at all time.
    /// </summary>
    public static AvatarSettings Instance
    {
        get
        {

            // Loads lazily on first access. If Resources.Load finds nothing, the `as` cast yields
            // null and the next access tries again.
            if (instance == null)
            {
                instance = LoadFromResources();
            }

            return instance;
        }
    }

    /// <summary>
    /// Accesses this scriptable object thru the resources folder.
    /// </summary>
    /// <returns>This scriptable object instance.</returns>
    private static AvatarSettings LoadFromResources()
    {
        // This path is relative to a Resources folder, so moving or renaming the asset breaks
        // loading.
        return Resources.Load("Settings/Avatars/AvatarSettings") as AvatarSettings;
    }

    /// <summary>
    /// The instance check to ensure there is only one instance of this. Called when enabled in the inspector.
    /// </summary>
    public void OnEnable()
    {
        // The first enabled asset wins. Any later copy only logs a warning and is never returned
        // by Instance.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Already has an instance!");
        }
    }

    /// <summary>
    /// Gets the DressData by ID
    /// </summary>
    /// <param name="id">Dress ID</param>
    /// <returns>DressData; returns null if cannot be found</returns>
    public DressData GetDressById(int id, DressData.DRESS_TYPE type)
    {
        // A match needs both the type and the id, so a head and a body dress may share an id.
        for (int i = 0; i < m_dressData.Length; i++)
        {
            if (m_dressData[i].m_dressType == type)
            {
                if (m_dressData[i].m_id == id)
                {
                    return m_dressData[i];
                }
            }
        }

        // An unknown id falls back to the default dress for that slot, so null is only returned
        // for types other than Head and Body.
        if (type == DressData.DRESS_TYPE.Body) { return m_defaultBodyDress; }
        else if (type == DressData.DRESS_TYPE.Head) { return m_defaultHeadDress; }


        return null;
    }


    /// <summary>
    /// Retrieve DressMissionData
    /// </summary>
    /// <param name="id">DressMissionData id</param>
    /// <returns>DressMissionData; null if cannot be found</returns>
    public DressMissionData GetDressMissionById(int id)
    {
        for (int i = 0; i < m_dressMissionData.Length; i++)
        {
            if (m_dressMissionData[i].m_id == id)
            {
                return m_dressMissionData[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Gets the sprite name of a given Objective icon
    /// </summary>
    /// <param name="type">Dress mission type</param>
    /// <returns>Sprite name, empty string if cannot be found</returns>
    public string GetObjectiveIconSpriteName(DRESS_MISSION_TYPE type)
    {
        // The first entry with the given type wins. Duplicate types after it are ignored.
        for (int i = 0; i < m_objectiveIconData.Length; i++)
        {
            if (type == m_objectiveIconData[i].m_type)
            {
                return m_objectiveIconData[i].m_spriteData.SpriteName;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Retrieve the insta dress data base on dress data.
    /// </summary>
    /// <param name="dressData">DressData</param>
    /// <returns>InstaDressData; null if cannot be found.</returns>
    public InstaDressData GetInstaDressData(DressData dressData)
    {
        for (int i = 0; i < m_instaDressData.Length; i++)
        {
            DressData iData = null;

            // Head dresses are compared with the head slot and body dresses with the body slot.
            // For any other type iData stays null and nothing matches.
            if (dressData.m_dressType == DressData.DRESS_TYPE.Head)
            {
                iData = m_instaDressData[i].m_headDressData;
            }
            else if (dressData.m_dressType == DressData.DRESS_TYPE.Body)
            {
                iData = m_instaDressData[i].m_dressData;
            }


            // This is a plain equality check against the stored slot, not an id comparison.
            if (dressData == iData)
            {
                return m_instaDressData[i];
            }
        }

        Debug.LogWarning("[AVATAR_SETTINGS] No InstaDressData found!!");
        return null;
    }


    /// <summary>
    /// Retrieves the Christmas Event costume data.
    /// </summary>
    /// <param name="id">Costume ID.</param>
    /// <returns>ChristmasEvtDressData; null if cannot be found.</returns>
    public ChristmasEvtDressData GetChristmasEvtDressData(int id)
    {
        for (int i = 0; i < m_christmasEvtDressData.Length; i++)
        {
            // Matches on GetDressId() rather than a stored id field.
            if (id == m_christmasEvtDressData[i].GetDressId())
            {
                return m_christmasEvtDressData[i];
            }
        }

        Debug.LogWarning("[AVATAR_SETTINGS] No ChristmasEvtDressData found!!");
        return null;
    }
}
