using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Used for dynamic prices.
/// </summary>
public class DynamicPriceShopItem : ShopItem
{
	/// <summary>
	/// Must be set before Price is read. The stored price field is bypassed, and FormattedPrice for
	/// non-IAP items also goes through this.
	/// </summary>
	public System.Func<double> dynamicPriceDelegate;

	public override double Price
	{
		get
		{
			return dynamicPriceDelegate();
		}
	}
}
