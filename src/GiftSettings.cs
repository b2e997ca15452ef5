using System;
using UnityEngine;

[CreateAssetMenu(fileName = "GiftSettings", menuName = "GiftSettings")]
/// <summary>
/// Holds all GiftSettings in the game. Scriptable object so designers can create instance of this to the Assets folder.
/// </summary>
/// Note ** Do not addrandom settings. Be specific on what you add, rather put it a dedicated setting
public class GiftSettings : ScriptableObject
{
    /// <summary>
    /// Pairs a gift type with its sprite. There is no lookup helper here, so callers scan m_setting
    /// themselves.
    /// </summary>
    [Serializable]
    public struct Data
    {
        public GiftData.GIFT_TYPE m_giftType;
        public tk2dSpriteData m_spriteData;
    }

    public Data[] m_setting;
}
