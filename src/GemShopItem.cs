/*
 * Gem shop entry carrying an offer id; its localized name and description are formatted with the
 * quantity as {0}.
 */
using UnityEngine;

public class GemShopItem : ShopItem
{
    public int m_gemItemOfferId;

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
