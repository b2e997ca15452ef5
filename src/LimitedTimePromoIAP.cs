/*
 * Promotional offer keyed by item key that wraps a shop item and carries an expiry date-time.
 */
using System;
using UnityEngine;

public class LimitedTimePromoIAP
{
    public string m_itemKey;

    public enum UNLOCK_TYPE
    {
        Progress,
        LittleGirlLevel,
        PrestigeLevel,
        Special
    }

    public DateTime m_expireDate;

    public ShopItem m_shopItem;
}
