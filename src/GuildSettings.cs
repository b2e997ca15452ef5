using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GuildSettings", menuName = "GuildSettings")]
/// <summary>
/// Holds all GuildSettings in the game. Scriptable object so designers can create instance of this to the Assets folder.
/// This is where the CostData and ID's are generated during runtime for each Guild / Family Emblems
/// </summary>
public class GuildSettings : ScriptableObject
{
    public tk2dSpriteData[] m_emblemFrameSpriteList;
    public Color[] m_frameColors;
    public tk2dSpriteData[] m_emblemIconSpriteList;
    public Color[] m_iconColors;
    public GuildShopData[] m_guildShopDataList;
    public GuildShopMaterialData[] m_guildShopMaterialDataList;
    public DressData[] m_guildDressData;


    /// <summary>
    /// ObscuredInt converts implicitly to int, so these defaults read as 1000 and 700.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_craftCost = 1000;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_upgradeCost = 700;

    Dictionary<int, tk2dSpriteData> m_emblemFrameList = new Dictionary<int, tk2dSpriteData>();
    Dictionary<int, tk2dSpriteData> m_emblemIconList = new Dictionary<int, tk2dSpriteData>();
    Dictionary<int, Color> m_frameColorList = new Dictionary<int, Color>();
    Dictionary<int, Color> m_iconColorsList = new Dictionary<int, Color>();

    private static GuildSettings instance;

    /// <summary>
    /// Instance of this scriptable object. To ensure there is only one instance at all time.
    /// </summary>
    public static GuildSettings Instance
    {
        get
        {

            // Lazily loaded. A failed Resources.Load leaves instance null, and the lookup tables
            // stay empty.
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
    private static GuildSettings LoadFromResources()
    {
        // This path must match the asset's location under a Resources folder.
        return Resources.Load("Settings/Guild/GuildSettings") as GuildSettings;
    }

    /// <summary>
    /// The instance check to ensure there is only one instance of this. Called when enabled in the inspector.
    /// </summary>
    public void OnEnable()
    {
        if (instance == null)
        {
            instance = this;
            // Only the asset that claims the instance fills its lookup tables. Other copies keep
            // empty dictionaries.
            InitData();
        }
        else
        {
            Debug.LogWarning("Already has an instance!");
        }
    }

    /// <summary>
    /// Initializes the Dictionary of id and datas at once for an easy lookup.
    /// </summary>
    private void InitData()
    {
        //Note - KEY--> VALUE pairs
        //key = id
        //value = sprite/color/etc

        for (int i = 0; i < m_emblemFrameSpriteList.Length; i++)
        {
            // Ids are 1-based: array index 0 is stored under id 1. Add throws on a duplicate key,
            // so running InitData twice on the same asset would throw.
            m_emblemFrameList.Add(i + 1, m_emblemFrameSpriteList[i]);
        }
        for (int i = 0; i < m_emblemIconSpriteList.Length; i++)
        {
            m_emblemIconList.Add(i + 1, m_emblemIconSpriteList[i]);
        }

        for (int i = 0; i < m_frameColors.Length; i++)
        {
            m_frameColorList.Add(i + 1, m_frameColors[i]);
        }

        for (int i = 0; i < m_iconColors.Length; i++)
        {
            m_iconColorsList.Add(i + 1, m_iconColors[i]);
        }
    }

    /// <summary>
    /// Gets the emblem icon sprite name (eg. icon_link)
    /// </summary>
    /// <param name="id">ID of the Emblem Icon</param>
    /// <returns></returns>
    public string GetIconSprite(int id)
    {
        // The dictionary indexer throws KeyNotFoundException for an id outside 1..array length.
        return m_emblemIconList[id].SpriteName;
    }

    /// <summary>
    /// Gets the emblem frame sprite name(eg. bg_a, bg_c)
    /// </summary>
    /// <param name="id">ID of the Emblem Frame</param>
    /// <returns></returns>
    public string GetFrameSprite(int id)
    {
        // Valid ids are 1 through the length of m_emblemFrameSpriteList.
        return m_emblemFrameList[id].SpriteName;
    }

    /// <summary>
    /// Gets the color of the emblem icon (sprite color)
    /// </summary>
    /// <param name="id">ID of the Emblem Icon</param>
    /// <returns>returns sprite color</returns>
    public Color GetIconColor(int id)
    {
        // Valid ids are 1 through the length of m_iconColors.
        return m_iconColorsList[id];
    }

    /// <summary>
    /// Gets the color of the emblem frame (sprite color)
    /// </summary>
    /// <param name="id">ID of the Emblem Icon</param>
    /// <returns>returns sprite color</returns>
    public Color GetFrameColor(int id)
    {
        // Valid ids are 1 through the length of m_frameColors.
        return m_frameColorList[id];
    }
}
