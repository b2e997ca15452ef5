/*
 * Shop item tagged with one of six premium product kinds.
 */
using UnityEngine;

public class PremiumShopItem : ShopItem
{
    public enum PREMIUM_TYPE
    {
        AncientFey,
        KeepersOfTheLight,
        LumiCrownLantern,
        DivineTiara,
        SpiritOfTheStaff,
        StardustStorm
    }

    public PREMIUM_TYPE m_premiumType;
}
