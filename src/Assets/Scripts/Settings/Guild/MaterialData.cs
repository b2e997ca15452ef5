using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "MaterialData", menuName = "MaterialData")]
public class MaterialData : ScriptableObject
{
    public enum RARITY
    {
        Normal,
        Rare,
        Epic,
    }

    public enum TYPE_ID
    {
        Amanita,
        Cotton,
        Feather,
        Flower,
    }

    public int m_id;
    public TYPE_ID m_typeId;
    public RARITY m_rarity;
    public tk2dSpriteData m_spriteData;

    // a Rare or Epic material is made of an amount of the material below it, plus light seeds
    public GuildPurchasedMaterial m_upgradeCost;
    public ObscuredInt m_upgradeLightSeedCost;

    // light seeds that buy one of it when it is missing
    public ObscuredInt m_lightSeedCost;

    public int UpgradeMatId
    {
        get { return m_upgradeCost.m_data.m_id; }
    }

    public int UpgradeMatAmountCost
    {
        get { return m_upgradeCost.m_amount; }
    }

    public int UpgradeLightSeedCost
    {
        get { return m_upgradeLightSeedCost; }
    }

    public int LightSeedCost
    {
        get { return m_lightSeedCost; }
    }

    public string AnalyticName
    {
        get { return string.Format("Material{0}_{1}", m_id, m_rarity); }
    }
}
