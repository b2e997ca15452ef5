/*
 * Shop entry whose localized name and description each get the item quantity inserted as format
 * argument {0}.
 */
using UnityEngine;

public class GemDailyShopItem : ShopItem
{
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
