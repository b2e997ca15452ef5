/*
 * Base description of a purchasable shop entry: identity keys, sprite, currency and price, granted
 * item type and quantity, and optional delegates for purchase, discount and unlock gating.
 * Localized texts come from the Shop sheet under shortKey plus a suffix, and subclasses override
 * these texts or Price. SetIAPProduct overwrites the price fields from a store product and raises
 * OnUpdated for listeners.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class ShopItem
{
	// ItemData - struct to hold an item type and its quantity. An item can hand out several ItemDatas from one purchase
	public struct ItemData
	{
		public ItemType itemType;
		public ObscuredInt quantity;
	}

	private const string LOCALIZATION_SHEET_NAME = "Shop";

	public string identifier;
	public string shortKey;

	// visuals
	public tk2dSpriteCollectionData spriteCollectionData;
	public string spriteName;

	public bool isConsumable;
	public bool isIAP;
	public CurrencyType currency;
	public ObscuredDouble price;
	public string currencyCode;
	public string formattedPrice;
	public string specialPriceText;
	public string bonusDesc = string.Empty;

	public ItemType itemType;
	public ObscuredInt quantity;

	public ItemData itemData;

	public event Action OnUpdated;

	public virtual string Name
	{
		get
		{
			// The key is shortKey plus "_name", so shortKey "gem1" gives "gem1_name"; Description
			// and BonusDescription use "_desc" and "_bonusdesc" the same way.
			string txtKey = string.Format("{0}_{1}", shortKey, "name");
			return Language.Get(txtKey, LOCALIZATION_SHEET_NAME);
		}
	}

	public virtual string Description
	{
		get
		{
			string txtKey = string.Format("{0}_{1}", shortKey, "desc");
			return Language.Get(txtKey, LOCALIZATION_SHEET_NAME);
		}
	}

	public virtual string BonusDescription
	{
		get
		{
			string txtKey = string.Format("{0}_{1}", shortKey, "bonusdesc");
			return Language.Get(txtKey, LOCALIZATION_SHEET_NAME);
		}
	}

	public virtual string CurrencyCode
	{
		get
		{
			return currencyCode;
		}
	}

	public virtual double Price
	{
		get
		{
			return price;
		}
	}

	public virtual string FormattedPrice
	{
		get
		{
			// Store-supplied text wins when set. Otherwise a non-IAP item shows Price rounded to a
			// whole number, so 249.6 gives "250", and an IAP item shows "..." until SetIAPProduct
			// fills the text.
			if (string.IsNullOrEmpty(formattedPrice))
			{
				if (isIAP == false)
				{
					return Price.ToString("0");
				}
				else
				{
					return "...";
				}
			}
			else
			{
				return formattedPrice;
			}
		}
	}

	public virtual string SpecialPriceText
	{
		get
		{
			// Falls back to FormattedPrice when no special price text is set.
			if (string.IsNullOrEmpty(specialPriceText))
			{
				return FormattedPrice;
			}
			else
			{
				return specialPriceText;
			}
		}
	}

	public void SetIAPProduct(IAPProduct product)
	{
		formattedPrice = product.m_formattedPrice;
		price = product.m_currencyAmount;
		currencyCode = product.m_currencyCode;

		if (OnUpdated != null)
		{
			OnUpdated();
		}
	}

	public virtual ItemData[] GetItemData()
	{
		// The default grants a single entry, the itemData field; overrides can return several.
		return new ItemData[1] { this.itemData };
	}

	/// <summary>
	/// Sums the quantities of every entry from GetItemData that has the given type, so overrides
	/// granting several entries are all counted; the result is 0 when none match.
	/// </summary>
	public virtual int GetQuantityByItemType(ItemType itemType)
	{
		ItemData[] itemDatas = GetItemData();
		int quantity = 0;
		for (int i = 0; i < itemDatas.Length; i++)
		{
			if (itemDatas[i].itemType == itemType)
			{
				quantity = quantity + itemDatas[i].quantity;
			}
		}

		return quantity;
	}

	public enum CurrencyType
	{
		None,
		Gold,
		Gem,
		RealMoney,
		Key,
		Opal
	}

	public enum ItemType
	{
		None,
		Gems,
		Chest,
		DailyItem,
		DailyGem,
		DailyChest,
		StaffChest,
		PremiumItem,
		DressItem,
		BundleShopItem,
		LightSeed,
		MaterialChest,
		StardustStorm,

		DummyDailyGem = 100,
	}

	public Func<bool> m_purchaseEnableDelegate;
	public Func<bool> m_discountEnabledDelegate;
	public Func<bool> m_unlockEnableDelegate;

	public bool m_isPromoItem = false;

	// Analytics
	public string analyticsItemType;
	public string analyticsItemId;
}
