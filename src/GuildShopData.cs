/*
 * Serializable guild shop item with an icon, id, cost and reward value; its name and description
 * come from the Guild sheet.
 */
using System;
using UnityEngine;

[Serializable]
public class GuildShopData
{
    public tk2dSpriteData m_icon;
    public int m_id;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_cost;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_rewardValue;

    public string ItemName
    {
        get
        {
            string key = String.Format("shop01_{0}_name", m_id);
            return Language.Get(key, "Guild");
        }
    }

    public string ItemDesc
    {
        get
        {
            // Unlike ItemName, the key here is fixed. The localized text serves as a format string
            // whose {0} is filled with m_rewardValue, so key holds the final text, not a key.
            string key = String.Format(Language.Get("shop01_desc", "Guild"), m_rewardValue);
            
            return key;
        }
    }
}
