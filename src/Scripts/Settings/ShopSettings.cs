using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "ShopSettings", menuName = "ShopSettings")]
public class ShopSettings : ScriptableObject {
	private static ShopSettings instance;

	public ChestItemSettings[] m_chestItemSettings;

	#region properties
	public static ShopSettings Instance {
		get {
			// Loaded lazily on first access. If no asset exists at Settings/ShopSettings,
			// Resources.Load returns null, so every later access tries the load again.
			if (instance == null) {
				instance = LoadFromResources();
			}

			return instance;
		}
	}
	#endregion

	#region methods
	// If you have to specify a path because the scriptable object is not in the default folder.
	static ShopSettings LoadFromResources() {
		return Resources.Load("Settings/ShopSettings") as ShopSettings;
	}

	// This is used to make sure a static member is set even when no instance was created but other objects expect it to be set.
	public void OnEnable() {
		// OnEnable runs when the asset is loaded, so a Resources load also sets instance. The
		// first enabled asset wins; later ones only log a warning and never replace it.
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning("Already has an instance!");
		}
	}
	#endregion
}

[System.Serializable]
public class ShopItemSettings {
	private const string LOCALIZATION_SHEET_NAME = "Shop";

	public enum CurrencyType {
		Gold,
		Keys,
		Opal,
		Gem,
		RealMoney
	}

	public enum ItemType {
		Chest,
		Daily,
		Gems
	}

	public string m_identifier;
	public string m_shortKey;
	public tk2dSpriteData m_spriteIcon;
	public bool isConsumable;
	public bool isIAP;
	public CurrencyType currency;
	public tk2dSpriteData m_currencyIcon;
	public ObscuredDouble price;
	public string currencyCode;
	public string formattedPrice;
	public ItemType itemType;
	public ObscuredInt quantity;
	/// <summary>
	/// Unity does not serialize delegates, so this stays null unless assigned at runtime.
	/// </summary>
	public Func<bool> enabledDelegate;

	public string Name
	{
		get
		{
			// Looked up on every access from m_shortKey in the "Shop" sheet.
			return Language.Get(m_shortKey, LOCALIZATION_SHEET_NAME);
		}
	}
}

[System.Serializable]
public class ChestItemSettings : ShopItemSettings {
	[Header("Chest Reward")]
	public ObscuredInt m_opalMinQuantity;
	public ObscuredInt m_opalMaxQuantity;
	public ObscuredInt m_orbQuantity;
	public ObscuredFloat m_staffDropRate;
}
