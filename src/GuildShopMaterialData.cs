/*
 * Serializable guild shop material entry whose amount, cost and rare chance default to 1, 100 and
 * 10.
 */
using System;
using UnityEngine;

[Serializable]
public class GuildShopMaterialData
{
    public tk2dSpriteData m_icon;
    public int m_id;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_amount = 1;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_cost = 100;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_rareChance = 10;

    public string ItemDesc
    {
        get
        {
            string key = String.Format("shop02_{0}_desc", m_id);
            // For id 2, the text for shop02_2_desc is used as a format string with m_amount
            // filling {0}.
            return String.Format(Language.Get(key, "Guild"), m_amount);
        }
    }
}
