/*
 * Shop entry whose localized name and description are format strings, each filled with the base
 * quantity as argument {0}.
 */
using UnityEngine;

public class GemCrystalBundleShopItem : ShopItem
{
    public int quantity2;

    public override string Name
    {
        get
        {
            return string.Format(base.Name, quantity);
        }
    }

    public override string Description
    {
        get
        {
            return string.Format(base.Description, quantity);
        }
    }
}
