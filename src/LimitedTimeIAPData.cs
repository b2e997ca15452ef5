/*
 * Configuration for a limited-time offer: item key, whether its duration runs on user or real
 * time, duration, and wrapped shop item.
 */
using UnityEngine;

public class LimitedTimeIAPData
{
    public string m_itemKey;

    public enum UNLOCK_TYPE
    {
        Progress,
        LittleGirlLevel,
        PrestigeLevel,
        Special
    }

    public enum TIME_TYPE
    {
        UserTime,
        RealTime
    }

    public TIME_TYPE m_timeType;
    public int m_duration;

    public ShopItem m_shopItem;
}
