/*
 * Builds a bundle's contents. Each SetFor method makes one shop item and appends it through
 * AddBundledItem to bundledItemTypes in call order. Dresses, chests and material packs go in with
 * quantity 1, while gems and light seeds take the given quantity. A material pack draws each of
 * its materials at random within a rarity and counts repeats of the same material.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One purchase that gives several shop items (dresses, chests, gems, materials, light seeds).
/// </summary>
public class BundleShopItem : ShopItem
{
    public enum BUNDLE_TYPE
    {
        Easter2018,
        Easter2019,
        Easter2019DressSet,
        Christmas2018SantaChest,
        Christmas2018DressSet,
        Cny2019ProsperityChest,
        Cny2019DressSet,
        RioCarnival2019ChestSet,
        RioCarnival2019DressSet,
        Ramadan2019Bundle,
        Ramadan2019DressSet,
        MidAutumn2019Bundle,
        MidAutumn2019DressSet,
        Halloween2019Bundle,
        Halloween2019DressSet,
        ThanksGiving2019Bundle,
        ThanksGiving2019DressSet,
        Christmas2019Bundle,
        Christmas2019DressSet,
        Cny2020DressSet,
        ForestDay2020Bundle,
        ForestDay2020DressSet,
        EvmevanDay2020Bundle,
        EvmevanDay2020DressSet,
        MayCovidBundle,
        MayCovidDressSet,
        FairyDay2020Bundle,
        FairyDay2020DressSet,
        SummerDay2020Bundle,
        SummerDay2020DressSet,
        InstaDressDayBundle2020,
        StarterPackBundle1,
        GuildPackBundle1
    }

    public BUNDLE_TYPE m_bundleType;

    /// <summary>
    /// Items in the order the SetFor calls added them; calling the same method twice adds a second
    /// entry rather than replacing the first.
    /// </summary>
    public List<ShopItem> bundledItemTypes = new List<ShopItem>();

    public void SetForDressShopItem(int id, DressData.DRESS_TYPE dressType)
    {
        DressShopItem dressItem = new DressShopItem();
        dressItem.m_id = id;
        dressItem.m_dressType = dressType;
        AddBundledItem(dressItem, ItemType.DressItem, 1);
    }

    public void SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE chestType, int staffQuantity, int orbQuantity)
    {
        ChestShopItem chestItem = new ChestShopItem();
        chestItem.m_chestType = chestType;
        chestItem.m_staffQuantity = staffQuantity;
        chestItem.m_orbQuantity = orbQuantity;
        AddBundledItem(chestItem, ItemType.Chest, 1);
    }

    public void SetForGemShopItem(int quantity)
    {
        AddBundledItem(new GemShopItem(), ItemType.Gems, quantity);
    }

    public void SetForLightSeedItem(int quantity)
    {
        // Light seeds have no item class of their own, so a plain ShopItem carries the LightSeed
        // type.
        AddBundledItem(new ShopItem(), ItemType.LightSeed, quantity);
    }

    // Materials of each rarity are picked at random, like the guild's random materials
    public void SetForMaterialPack(int normalCount, int rareCount, int epicCount)
    {
        MaterialPackShopItem materialPack = new MaterialPackShopItem();
        // Draws normal, then rare, then epic materials; a count of zero adds nothing of that
        // rarity.
        AddRandomMaterials(materialPack, MaterialData.RARITY.Normal, normalCount);
        AddRandomMaterials(materialPack, MaterialData.RARITY.Rare, rareCount);
        AddRandomMaterials(materialPack, MaterialData.RARITY.Epic, epicCount);
        AddBundledItem(materialPack, ItemType.MaterialChest, 1);
    }

    private void AddRandomMaterials(MaterialPackShopItem materialPack, MaterialData.RARITY rarity, int count)
    {
        List<MaterialData> materials = MaterialDataSettings.Instance.GetMaterialByRarity(rarity);
        for (int i = 0; i < count; i++)
        {
            // Integer Random.Range excludes its upper bound, so each index from 0 to Count - 1 is
            // equally likely.
            MaterialData material = materials[Random.Range(0, materials.Count)];
            int amount;
            // TryGetValue leaves amount at 0 for a material not yet drawn, so the first draw
            // passes 1 and each repeat passes the stored count plus one.
            materialPack.m_materialDict.TryGetValue(material, out amount);
            materialPack.AddMaterial(material, amount + 1);
        }
    }

    private void AddBundledItem(ShopItem item, ItemType type, int quantity)
    {
        item.itemType = type;
        item.quantity = quantity;
        // The type and quantity are written both on the item and on a new ItemData, so either can
        // be read later.
        item.itemData = new ItemData()
        {
            itemType = type,
            quantity = quantity
        };
        bundledItemTypes.Add(item);
    }
}
