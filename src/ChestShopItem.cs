/*
 * Shop item describing a chest: its type, an opal quantity range, and fixed staff and orb
 * quantities.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ChestShopItem : ShopItem
{
    public ChestDiscoverUI.CHEST_TYPE m_chestType;
    public ObscuredInt m_opalMinQuantity;
    public ObscuredInt m_opalMaxQuantity;
    public ObscuredInt m_staffQuantity;
    public ObscuredInt m_orbQuantity;
}
