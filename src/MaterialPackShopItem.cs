/*
 * Shop item that grants a pack of materials, held as a map from material data to amount. Callers
 * fill the pack with AddMaterial or empty it with ClearList. The count properties recompute on
 * every read by summing amounts over the whole map, either in total or for one rarity.
 * GetAsMaterialRewardObj turns each entry into a reward object carrying the material's id and
 * amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialPackShopItem : ShopItem
{
    public Dictionary<MaterialData, int> m_materialDict = new Dictionary<MaterialData, int>();

    public int TotalCount
    {
        get
        {
            int count = 0;
            foreach (KeyValuePair<MaterialData, int> kvp in m_materialDict)
            {
                count += kvp.Value;
            }

            return count;
        }
    }

    /// <summary>
    /// Sums amounts only for Epic entries; for example, with 4 Epic and 2 Rare the result is 4,
    /// while TotalCount gives 6.
    /// </summary>
    public int EpicCount
    {
        get
        {
            int count = 0;
            foreach (KeyValuePair<MaterialData, int> kvp in m_materialDict)
            {
                if (kvp.Key.m_rarity == MaterialData.RARITY.Epic)
                {
                    count += kvp.Value;
                }
            }

            return count;
        }
    }

    public int RareCount
    {
        get
        {
            int count = 0;
            foreach (KeyValuePair<MaterialData, int> kvp in m_materialDict)
            {
                if (kvp.Key.m_rarity == MaterialData.RARITY.Rare)
                {
                    count += kvp.Value;
                }
            }

            return count;
        }
    }

    public int NormalCount
    {
        get
        {
            int count = 0;
            foreach (KeyValuePair<MaterialData, int> kvp in m_materialDict)
            {
                if (kvp.Key.m_rarity == MaterialData.RARITY.Normal)
                {
                    count += kvp.Value;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Builds a new list on each call, one reward object per map entry, in the dictionary's
    /// enumeration order.
    /// </summary>
    public List<MaterialRewardObj> GetAsMaterialRewardObj()
    {
        List<MaterialRewardObj> rewardObjList = new List<MaterialRewardObj>();

        foreach (KeyValuePair<MaterialData, int> kvp in m_materialDict)
        {
            MaterialRewardObj obj = new MaterialRewardObj();
            obj.m_id = kvp.Key.m_id;
            obj.m_amount = kvp.Value;

            rewardObjList.Add(obj);
        }

        return rewardObjList;
    }

    /// <summary>
    /// Sets rather than adds to the amount for a material already in the pack: adding 3 and then 5
    /// of the same material leaves 5.
    /// </summary>
    public void AddMaterial(MaterialData data, int amount)
    {
        if (m_materialDict.ContainsKey(data) == false)
        {
            m_materialDict.Add(data, amount);
        }
        else
        {
            m_materialDict[data] = amount;
        }
    }

    public void ClearList()
    {
        m_materialDict.Clear();
    }
}
