/*
 * Chest shop item that adds an obscured cooldown time value.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ChestDailyShopItem : ChestShopItem
{
    public ObscuredFloat m_timeCooldown;
}
