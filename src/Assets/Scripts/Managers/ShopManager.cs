/*
 * Builds the game's shop catalog in code, connects it to the in-app purchase agent, and grants
 * purchased goods through the other managers. LoadShopData fills m_items, indexes every entry by
 * store identifier in itemsDictionary, sorts entries into typed lists and then starts the purchase
 * agent, whose init callback requests store products and attaches them to matching entries.
 * Purchases go through RequestItemPurchase: currency items are charged and granted at once, and
 * store items are granted in PurchaseCompletedCallback. Both paths feed a prompt queue that
 * DisplayPromptRoutine shows one popup at a time. Timed offers live in m_limitedTimeIAPDict, are
 * started by stage thresholds or StartGuildPack1, and are written and read by the save handler
 * methods at the end. Restore and unfulfilled-purchase paths reuse the same grant, save, confirm
 * and event sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

/// <summary>
/// Implements the save handler methods at the end of the class and registers itself under SHOP_KEY
/// in InitManager; other code reaches it through ManagerBase&lt;ShopManager&gt;.Instance.
/// </summary>
public class ShopManager : ManagerBase<ShopManager>, ISaveGameDataHandler
{
	/// <summary>
	/// Master catalog in insertion order. LoadShopData appends every entry here before its sorting
	/// loop copies references into the typed lists and itemsDictionary, so the order here also
	/// fixes the order of m_gemItems, which GetGemOffer depends on.
	/// </summary>
	public List<ShopItem> m_items = new List<ShopItem>();
	/// <summary>
	/// Filled only with entries whose itemType is Gems, in catalog order gems1 to gems6 (180, 500,
	/// 1200, 2500, 6500 and 14000 gems). GetGemOffer scans it front to back and relies on these
	/// quantities rising.
	/// </summary>
	public List<GemShopItem> m_gemItems = new List<GemShopItem>();
	/// <summary>
	/// Holds only entries whose itemType is Chest; the daily chest, staff chests and chest bundles
	/// are kept elsewhere or only in itemsDictionary.
	/// </summary>
	public List<ChestShopItem> m_chestItems = new List<ChestShopItem>();
	/// <summary>
	/// Non-promo premium entries. The Ancient Fey entry with m_isPromoItem set goes to
	/// m_premiumPromoItems instead, so the same premium type can sit once in each list.
	/// </summary>
	public List<PremiumShopItem> m_premiumItems = new List<PremiumShopItem>();
	public List<PremiumShopItem> m_premiumPromoItems = new List<PremiumShopItem>();
	/// <summary>
	/// Only standalone DressShopItem entries; dress sets sold as bundles live in m_bundleShopItems
	/// and are not found by GetDressShopItem.
	/// </summary>
	public List<DressShopItem> m_dressShopItems = new List<DressShopItem>();
	/// <summary>
	/// Keyed by store identifier like itemsDictionary but restricted to entries whose itemType is
	/// BundleShopItem; GetBundleItem reads it.
	/// </summary>
	public Dictionary<string, BundleShopItem> m_bundleShopItems = new Dictionary<string, BundleShopItem>();

	// Atlas for Premium Shop Items
	// Index 0: Ancient Fey; Index 1: Keepers of the Light; Index 2: Lumi Crown Lantern; Index 3: Divine Tiara; Index 4: Spirit of the Staff
	public tk2dSpriteData[] m_premiumItemSpriteDatas;

	// Atlas for Chest Items
	// Index 0: silver chest; Index 1: gold chest; Index 2: epic chest; Index 3: easter chest; Index 4: staff chest
	public tk2dSpriteData[] m_chestSpriteDatas;

	// Atlas for Gem Items
	// Index 0 to 5: gems1 to gems6
	public tk2dSpriteData[] m_gemIconSprite;
	public tk2dSpriteData m_dailyGemIconSprite;

	/// <summary>
	/// Assigned in the sorting loop from the entry whose itemType is DailyGem; it stays null until
	/// LoadShopData runs.
	/// </summary>
	public GemDailyShopItem m_gemDailyShopItem;
	/// <summary>
	/// Assigned from the DailyChest entry, which has currency None and is granted through
	/// ChestManager.ClaimDailyChest.
	/// </summary>
	public ChestDailyShopItem m_chestDailyShopItem;

	// Limited time IAP
	[Header("Limited time IAP (User duration)")]
	public List<LimitedTimeIAPData> m_limitedTimeIAPDataList = new List<LimitedTimeIAPData>();
	/// <summary>
	/// Offers that have been started, keyed by item key. An entry appears through
	/// StartLimitedTimeIAP or LoadSaveGameData and is never removed in this class, which is what
	/// limits each offer to one start per save.
	/// </summary>
	public Dictionary<string, LimitedTimeIAP> m_limitedTimeIAPDict = new Dictionary<string, LimitedTimeIAP>();
	/// <summary>
	/// Store-owned products that still pass CheckItemValidForPurchase, rebuilt on every successful
	/// product load and granted later by the unfulfilled-item path.
	/// </summary>
	public List<ShopItem> m_unfulfilledItems = new List<ShopItem>();

	/// <summary>
	/// One slot for whoever called RequestItemPurchase; a second store request before the first
	/// completes replaces it, and PurchaseCompletedCallback clears it after every result.
	/// </summary>
	private System.Action<string[]> ItemPurchaseCompletedCallback;
	/// <summary>
	/// Invoked and cleared at the end of a successful restore, and cleared on a failed one.
	/// </summary>
	private System.Action ItemRestoreCompletedCallback;

	/// <summary>
	/// Raised after an item has been granted by a currency purchase, a store purchase, a restore,
	/// or the unfulfilled-item pass.
	/// </summary>
	public event System.Action<ShopItem> OnShopItemPurchased;
	/// <summary>
	/// Raised when a restore or unfulfilled-item pass finishes, and also when CheckUnfulfilledIAP
	/// finds nothing to grant, so listeners hear that the check ended either way. StartManager
	/// subscribes PurchaseRestored to it.
	/// </summary>
	public event System.Action OnPurchasesRestored;
	/// <summary>
	/// Raised from RequestIAPProductCompletedCallback with the shared m_unfulfilledItems list when
	/// the store reports owned products that are still grantable.
	/// </summary>
	public event System.Action<List<ShopItem>> OnUnfulfilledItemsDetected;

	/// <summary>
	/// Lookup from store identifier to catalog entry. Add throws on a duplicate key, so every
	/// identifier created in LoadShopData must be unique.
	/// </summary>
	private Dictionary<string, ShopItem> itemsDictionary = new Dictionary<string, ShopItem>();
	/// <summary>
	/// First-in, first-out queue of granted items waiting for their reward popup. AddPromptQueue
	/// appends, DisplayPrompt reads index 0, and RemovePrompt drops it after that popup has closed.
	/// </summary>
	private List<ShopItem> m_displayBoughtPromptQueue = new List<ShopItem>();

	/// <summary>
	/// Set at the end of LoadShopData so that a second call returns early instead of appending
	/// duplicates and throwing on dictionary keys.
	/// </summary>
	private bool isItemsLoaded;
	/// <summary>
	/// Set only by InitCallback on a successful init; InitIAPAgent and ReattemptToLoadIAPProduct
	/// check it before starting init again.
	/// </summary>
	private bool isAgentInit;
	/// <summary>
	/// Set only when a product request succeeds. A failed request leaves it false, so a later init
	/// can request products again.
	/// </summary>
	private bool isProductRequested;

	public SubscriptionShopItem VipPackShopItem { get; private set; }
	public ShopItem VipPackOriginalValueItem { get; private set; }

	/// <summary>
	/// Created in InitManager; only its completion date is written by GetSaveGameData, and older
	/// saves turn the stored date into the ANCIENT_FEY_PROMO end date in LoadSaveGameData.
	/// </summary>
	[System.Obsolete("Ancient fey promo uses the LimitedIAP class")]
	public TimerCooldown m_ancientFeyPromoTimer;

	/// <summary>
	/// Saved, loaded and read by both Ancient Fey unlock delegates and by StopAncientFeyPromo.
	/// </summary>
	[System.Obsolete("Ancient fey promo uses the LimitedIAP class")]
	public ObscuredBool m_shownAncientFeyPromo;

	/// <summary>
	/// Set when the unfulfilled-gift wait starts and not cleared in this class, so
	/// PrepareToCheckForIAPUnfulfilledGifts starts its coroutine only once per run.
	/// </summary>
	private bool m_checkingUnfufilledGifts = false;
	/// <summary>
	/// Set by LoadSaveGameData for saves below version 25 that had shown the Ancient Fey promo;
	/// StartManager reads it to mark the promo offer bought when the player already owns the
	/// Ancient Fey.
	/// </summary>
	private bool m_checkAncientFeyPromoV24 = false;

	/// <summary>
	/// Raised after each successful product load, once SetIAPProduct has run on every catalog entry
	/// the store returned.
	/// </summary>
	public event System.Action m_loadedIAPProduct;
	/// <summary>
	/// Returns the formatted price of the DummyDailyGem entry by a linear scan of m_items, or an
	/// empty string when no such entry exists, as before LoadShopData has run.
	/// </summary>
	public string GetDailyGemOriValue
	{
		get
		{
			for (int i = 0; i < m_items.Count; i++)
			{
				if (m_items[i].itemType == ShopItem.ItemType.DummyDailyGem)
				{
					return m_items[i].FormattedPrice;
				}
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Nothing in this class resets the underlying flag, so once true it stays true for the
	/// session.
	/// </summary>
	public bool IAPProductRequested {
		get {
			return isProductRequested;
		}
	}

	/// <summary>
	/// Order matters here. LoadShopData must fill itemsDictionary before InitLimitedTimeIAP, whose
	/// FindItem calls would otherwise return null and leave each offer without a shop item. The
	/// Ancient Fey promo timer is created first because GetSaveGameData reads its completion date.
	/// </summary>
	protected override void InitManager()
	{
		m_ancientFeyPromoTimer = new TimerCooldown(true, true);
		LoadShopData();
		InitLimitedTimeIAP();
		SaveSystem.RegisterSaveKey("SHOP_KEY", ManagerBase<ShopManager>.Instance);
	}

	/// <summary>
	/// Hooks the stage check onto PlayerManager's progress notification, then applies the Ancient
	/// Fey fix-up that LoadSaveGameData flagged for older saves.
	/// </summary>
	protected override void StartManager()
	{
		OnPurchasesRestored += PurchaseRestored;
		// CheckStage runs on every progress notification; its started-checks keep it from
		// restarting an offer that already exists.
		ManagerBase<PlayerManager>.Instance.m_isProgress += CheckStage;

		if(m_checkAncientFeyPromoV24)
		{
			Debug.Log("CHECK ANCIENT FEY PROMO!!!!!!!");
			// The promo entry is marked bought only when the player already owns the Ancient Fey.
			// The lookup finds an entry because LoadSaveGameData added one when it set the flag.
			if (ManagerBase<AbilityManager>.Instance.OwnsAncientFey)
			{
				LimitedTimeIAP ancientFeyIAP = GetLimitedTimeIAP("ANCIENT_FEY_PROMO");
				ancientFeyIAP.m_bought = ManagerBase<AbilityManager>.Instance.OwnsAncientFey;
			}
		}
	}

	/// <summary>
	/// Defines each limited offer by key, timing mode, duration and the catalog entry it belongs
	/// to. Saved offers refer to these keys; a saved key missing from this list loads with null
	/// data, because GetLimitedTimeIAPData returns null for it.
	/// </summary>
	private void InitLimitedTimeIAP()
	{
		m_limitedTimeIAPDataList.Add(new LimitedTimeIAPData()
		{
			m_itemKey = "STARTER_PACK1_2019",
			m_timeType = LimitedTimeIAPData.TIME_TYPE.UserTime,
			m_duration = 7200,
			m_shopItem = FindItem("com.evmevan.lightaway.starterpackbundle1")
		});

		m_limitedTimeIAPDataList.Add(new LimitedTimeIAPData()
		{
			m_itemKey = "STARDUST_STORM_2019",
			m_timeType = LimitedTimeIAPData.TIME_TYPE.UserTime,
			m_duration = 7200,
			m_shopItem = FindItem("com.evmevan.lightaway.starduststorm")
		});

		m_limitedTimeIAPDataList.Add(new LimitedTimeIAPData()
		{
			m_itemKey = "GUILD_PACK1_2019",
			m_timeType = LimitedTimeIAPData.TIME_TYPE.UserTime,
			m_duration = 7200,
			m_shopItem = FindItem("com.evmevan.lightaway.guildpackbundle1")
		});

		// Real-time offers run 3 * (60 * 60 * 24) = 259200, the number of seconds in three days;
		// the three user-time offers above use 7200.
		m_limitedTimeIAPDataList.Add(new LimitedTimeIAPData()
		{
			m_itemKey = "ANCIENT_FEY_PROMO",
			m_timeType = LimitedTimeIAPData.TIME_TYPE.RealTime,
			m_duration = 3 * (60 * 60 * 24),
			m_shopItem = FindItem("com.evmevan.lightaway.ancientfeypromo")
		});

		m_limitedTimeIAPDataList.Add(new LimitedTimeIAPData()
		{
			m_itemKey = "DIAMOND_ANGEL_PROMO",
			m_timeType = LimitedTimeIAPData.TIME_TYPE.RealTime,
			m_duration = 3 * (60 * 60 * 24),
			m_shopItem = FindItem("com.evmevan.lightaway.dailygempromo")
		});

	}

	/// <summary>
	/// Starts an offer at most once. If the key is already in m_limitedTimeIAPDict nothing happens:
	/// no callback and no save. Otherwise it builds a LimitedTimeIAP from the registered data,
	/// picks the TimerCooldown flags by time type, starts the timer for the full duration, records
	/// it as not bought, runs the callback and saves. itemKey must be registered in
	/// InitLimitedTimeIAP, because an unknown key yields null data and reading its time type
	/// throws.
	/// </summary>
	public void StartLimitedTimeIAP(string itemKey, Callback callback)
	{
		if (!m_limitedTimeIAPDict.ContainsKey(itemKey))
		{
			LimitedTimeIAPData limitedTimeIAPData = GetLimitedTimeIAPData(itemKey);
			LimitedTimeIAP limitedTimeIAP = new LimitedTimeIAP();
			limitedTimeIAP.m_data = limitedTimeIAPData;

			// UserTime and RealTime differ only in the second TimerCooldown flag. LoadSaveGameData
			// rebuilds both kinds with the same flags, from a remaining duration for one and an
			// end date for the other.
			if (limitedTimeIAPData.m_timeType == LimitedTimeIAPData.TIME_TYPE.UserTime)
			{
				limitedTimeIAP.m_timerDuration = new TimerCooldown(false, false);
			} else if (limitedTimeIAPData.m_timeType == LimitedTimeIAPData.TIME_TYPE.RealTime)
			{
				limitedTimeIAP.m_timerDuration = new TimerCooldown(false, true);
			}
			limitedTimeIAP.m_timerDuration.SetOutTime(limitedTimeIAPData.m_duration);
			limitedTimeIAP.m_timerDuration.Start();
			limitedTimeIAP.m_bought = false;
			// The entry is added before the callback runs, so IsThisLimitedIAPRunning already
			// reports the offer as running when the callback shows its button.
			m_limitedTimeIAPDict.Add(itemKey, limitedTimeIAP);

			Debug.Log("[SHOP_MANAGER] Successfully started limited IAP " + itemKey);
			if(callback != null)
			{
				callback();
			}

			// Saving at once puts the start into the save data, so after a restart CheckStage
			// finds the key and does not begin a fresh timer.
			SaveSystem.SaveGame();
		}
	}

	/// <summary>
	/// True once the offer has ever started, even after its timer ended or it was bought.
	/// </summary>
	public bool IsThisLimitedIAPStarted(string itemKey)
	{
		return m_limitedTimeIAPDict.ContainsKey(itemKey);
	}

	/// <summary>
	/// True only while the offer is started and its timer has not ended. For example, a started
	/// ANCIENT_FEY_PROMO whose timer has ended returns false, which switches off the discount
	/// delegates of both Ancient Fey entries.
	/// </summary>
	public bool IsThisLimitedIAPRunning(string itemKey)
	{
		if (IsThisLimitedIAPStarted(itemKey))
		{
			if (m_limitedTimeIAPDict[itemKey].IsTimeEnds)
			{
				return false;
			} else
			{
				return true;
			}
		} else
		{
			return false;
		}
	}

	/// <summary>
	/// Returns null for keys that were never started, so callers must handle null.
	/// </summary>
	public LimitedTimeIAP GetLimitedTimeIAP(string itemKey)
	{
		if (m_limitedTimeIAPDict.ContainsKey(itemKey))
		{
			return m_limitedTimeIAPDict[itemKey];
		}
		return null;
	}
	/// <summary>
	/// Finds the started offer whose definition references this entry, comparing with ==. Returns
	/// the first match in dictionary order, or null when no started offer uses it.
	/// </summary>
	public LimitedTimeIAP GetLimitedTimeIAP(ShopItem shopItem)
	{
		foreach (KeyValuePair<string, LimitedTimeIAP> limitedTimeIAP in m_limitedTimeIAPDict)
		{
			if (limitedTimeIAP.Value.m_data.m_shopItem == shopItem)
			{
				return limitedTimeIAP.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search of the registered definitions; logs a warning and returns null for an unknown
	/// key.
	/// </summary>
	private LimitedTimeIAPData GetLimitedTimeIAPData(string itemKey)
	{
		for (int i = 0; i < m_limitedTimeIAPDataList.Count; i++)
		{
			if (m_limitedTimeIAPDataList[i].m_itemKey == itemKey)
			{
				return m_limitedTimeIAPDataList[i];
			}
		}
		Debug.LogWarning("Couldn't find the requested itemkey in the limited time IAP data!");
		return null;
	}

	/// <summary>
	/// Converts progress to a stage and starts each offer once when its threshold is reached while
	/// prestige level is below 1: stage 7 for the Ancient Fey promo, 20 for the starter pack, 46
	/// for the stardust storm. Example: at stage 25 with prestige 0, the first two start on the
	/// first call if not already started and the third waits. After the first prestige none of the
	/// three can start, but offers already started keep their timers.
	/// </summary>
	private void CheckStage()
	{
		int currentStage = CalculationSystem.GetLevelFromProgress ((int) ManagerBase<PlayerManager>.Instance.m_progress);
		if (!IsThisLimitedIAPStarted ("ANCIENT_FEY_PROMO") && ManagerBase<PlayerManager>.Instance.m_prestigeLevel < 1 && currentStage >= 7) {
			StartLimitedTimeIAP("ANCIENT_FEY_PROMO", () =>
			{
				StartAncientFeyPromo ();
			});
		}

		if (!IsThisLimitedIAPStarted ("STARTER_PACK1_2019") && ManagerBase<PlayerManager>.Instance.m_prestigeLevel < 1 && currentStage >= 20) {
			StartLimitedTimeIAP ("STARTER_PACK1_2019", () => {
				// This callback runs only when the offer is newly started; later calls show
				// nothing from here.
				ManagerBase<StageManagerUI>.Instance.DisplayStarterPack1Button (true, true);
			});
		}

		if (!IsThisLimitedIAPStarted ("STARDUST_STORM_2019") && ManagerBase<PlayerManager>.Instance.m_prestigeLevel < 1 && currentStage >= 46) {
			StartLimitedTimeIAP ("STARDUST_STORM_2019", () => {
				ManagerBase<StageManagerUI>.Instance.DisplayStardustStormButton (true, true);
			});
		}
	}

	/// <summary>
	/// Starts the guild pack offer on the first call and returns true; later calls return false and
	/// show nothing again.
	/// </summary>
	public bool StartGuildPack1()
	{
		if (!IsThisLimitedIAPStarted("GUILD_PACK1_2019"))
		{
			StartLimitedTimeIAP("GUILD_PACK1_2019", () =>
			{
				ManagerBase<StageManagerUI>.Instance.DisplayGuildPack1Button(true, true);
				ManagerBase<StageManagerUI>.Instance.DisplayGuildPack1PopUp(StageManagerUI.POP_STYLE.Stack);
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// The flying promo is skipped when the Ancient Fey is already owned, though the offer timer
	/// started by StartLimitedTimeIAP keeps running.
	/// </summary>
	private void StartAncientFeyPromo()
	{
		if (ManagerBase<AbilityManager>.Instance.OwnsAncientFey)
		{
			return;
		}

		SpawnAncientFeyPromo();
	}

	/// <summary>
	/// Spawns the promo object, flies it through two fixed points to the spot where the left panel
	/// will place the offer button, and then swaps it for the real button.
	/// </summary>
	private void SpawnAncientFeyPromo() {
		GameObject ancientFeyPromoPrefab = (GameObject)Resources.Load("Objects/AncientFeyPromo");
		GameObject ancientFeyPromo = Instantiate(ancientFeyPromoPrefab) as GameObject;

		// The z of -350 is copied into every waypoint, so the path stays at one depth and only x
		// and y vary.
		ancientFeyPromo.transform.position = new Vector3(0f, 0f, -350f);

		UnityEngine.Vector3[] waypoints = new UnityEngine.Vector3[4];
		float timeMove = 5f;

		UnityEngine.Vector3 waypoint1 = UnityEngine.Vector3.zero;
		waypoint1.x = 5f;
		waypoint1.y = 4f;
		waypoint1.z = ancientFeyPromo.transform.position.z;

		UnityEngine.Vector3 waypoint2 = UnityEngine.Vector3.zero;
		waypoint2.x = 2.5f;
		waypoint2.y = 2.8f;
		waypoint2.z = ancientFeyPromo.transform.position.z;

		UnityEngine.Vector3 waypoint3 = UnityEngine.Vector3.zero;
		waypoint3.x = 0;
		waypoint3.y = 4.5f;
		waypoint3.z = ancientFeyPromo.transform.position.z;

		GameObject offerButtonObj = ManagerBase<StageManagerUI>.Instance.m_ancientFeyOfferButtonUI.gameObject;
		// The target comes from the left panel, so the object lands where the offer button will
		// emerge; its z is then overwritten to match the other points.
		UnityEngine.Vector3 waypoint4 = ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(offerButtonObj);
		waypoint4.z = ancientFeyPromo.transform.position.z;

		waypoints[0] = waypoint1;
		waypoints[1] = waypoint2;
		waypoints[2] = waypoint3;
		waypoints[3] = waypoint4;

		// Moving the object to waypoint1 first makes the tween begin at the path's first point
		// rather than at the origin it spawned at.
		ancientFeyPromo.transform.position = waypoint1;
		// Catmull-Rom path over 5 seconds with OutSine easing; the resolution of 10 sets how
		// finely each curve segment is sampled.
		ancientFeyPromo.transform.DOPath(waypoints, timeMove, PathType.CatmullRom, PathMode.Full3D, 10, null).SetEase(Ease.OutSine).OnComplete(() =>
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);

			ManagerBase<StageManagerUI>.Instance.DisplayAncientFeyOfferButton(true, true);

			// The sound and the real button appear in the same completion step that destroys the
			// flying object, so only the button remains.
			Destroy(ancientFeyPromo);
		});
	}

	/// <summary>
	/// Builds every catalog entry once, indexes them, then starts the purchase agent. Real-money
	/// entries carry price 0.0 here, and store product data is attached later through
	/// SetIAPProduct. The sprite arrays must already hold at least five premium, five chest and six
	/// gem entries, because indexes up to 4 and 5 are read without checks. AvatarManager must
	/// already answer GetDress for dress 16.
	/// </summary>
	public void LoadShopData()
	{
		if (isItemsLoaded)
		{
			return;
		}

		// Dummy entry with quantity 0 and no case in GiveItem or the sorting loop; it is here so
		// that GetDailyGemOriValue can show its store price.
		m_items.Add(new ShopItem()
		{
			identifier = "com.evmevan.lightaway.dailygemorivalue",
			shortKey = string.Empty,
			isConsumable = true,
			isIAP = true,
			spriteName = string.Empty,
			analyticsItemType = string.Empty, 
			analyticsItemId = string.Empty,
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.DummyDailyGem,
			quantity = 0,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.DummyDailyGem,
				quantity = 0
			}
		});

		// Promo twin of the Ancient Fey entry below, with the same short key and premium type;
		// m_isPromoItem sends it to m_premiumPromoItems. Purchase is enabled until the fey is
		// owned. Unlock holds once prestige is above 0, the promo has been shown, or progress
		// reaches 60. The discount delegate is on while the ANCIENT_FEY_PROMO timer runs.
		m_items.Add(new PremiumShopItem()
		{
			identifier = "com.evmevan.lightaway.ancientfeypromo",
			shortKey = "ancientfey",
			isConsumable = false,

			isIAP = true,
			spriteName = m_premiumItemSpriteDatas[0].SpriteName,
			spriteCollectionData = m_premiumItemSpriteDatas[0].m_collection,
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.PremiumItem,
			quantity = 1,
			m_premiumType = PremiumShopItem.PREMIUM_TYPE.AncientFey,
			m_purchaseEnableDelegate = (Func<bool>) (() =>
			{
				return !ManagerBase<AbilityManager>.Instance.OwnsAncientFey;
			}),
			m_isPromoItem = true,
			m_unlockEnableDelegate = (Func<bool>)(() =>
			{
				return (int) ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || m_shownAncientFeyPromo || ((int) ManagerBase<PlayerManager>.Instance.m_progress >= 60);
			}),
			m_discountEnabledDelegate = (Func<bool>)(() =>
			{
				return IsThisLimitedIAPRunning("ANCIENT_FEY_PROMO");
			}),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.PremiumItem,
				quantity = 1
			},
			analyticsItemType = "Premium",
			analyticsItemId = "AncientFeyPromo"
		});

		// Regular Ancient Fey entry with the same three delegates as its promo twin; the sorting
		// loop puts it in m_premiumItems.
		m_items.Add(new PremiumShopItem()
		{
			identifier = "com.evmevan.lightaway.ancientfey",
			shortKey = "ancientfey",
			isConsumable = false,

			isIAP = true,
			spriteName = m_premiumItemSpriteDatas[0].SpriteName,
			spriteCollectionData = m_premiumItemSpriteDatas[0].m_collection,
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.PremiumItem,
			quantity = 1,
			m_premiumType = PremiumShopItem.PREMIUM_TYPE.AncientFey,
			m_purchaseEnableDelegate = (Func<bool>) (() =>
			{
				return !ManagerBase<AbilityManager>.Instance.OwnsAncientFey;
			}),
			m_unlockEnableDelegate = (Func<bool>)(() =>
			{
				return (int) ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || m_shownAncientFeyPromo || ((int) ManagerBase<PlayerManager>.Instance.m_progress >= 60);
			}),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.PremiumItem,
				quantity = 1
			},
			m_discountEnabledDelegate = (Func<bool>) (() =>
			{
				return IsThisLimitedIAPRunning("ANCIENT_FEY_PROMO");
			}),
			analyticsItemType = "Premium",
			analyticsItemId = "AncientFey"
		});

		// Keepers, Lantern, Tiara and Staff entries are always unlocked, and each becomes
		// unpurchasable once its owning manager reports it bought.
		m_items.Add(new PremiumShopItem()
		{
			identifier = "com.evmevan.lightaway.keepersofthelight",
			shortKey = "keepersofthelight",
			isConsumable = false,

			isIAP = true,
			spriteName = m_premiumItemSpriteDatas[1].SpriteName,
			spriteCollectionData = m_premiumItemSpriteDatas[1].m_collection,
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.PremiumItem,
			quantity = 1,
			m_premiumType = PremiumShopItem.PREMIUM_TYPE.KeepersOfTheLight,
			m_purchaseEnableDelegate = (Func<bool>) (() =>
			{
				return !ManagerBase<CreatureManager>.Instance.PurchasedKeepersOfTheLight;
			}),
			m_unlockEnableDelegate = (Func<bool>)(() => {
				return true;
			}),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.PremiumItem,
				quantity = 1
			},
			analyticsItemType = "Premium",
			analyticsItemId = "KeepersOfTheLight"
		});

		m_items.Add(new PremiumShopItem()
		{
			identifier = "com.evmevan.lightaway.lumicrownlantern",
			shortKey = "lumicrownlantern",
			isConsumable = false,

			isIAP = true,
			spriteName = m_premiumItemSpriteDatas[2].SpriteName,
			spriteCollectionData = m_premiumItemSpriteDatas[2].m_collection,
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.PremiumItem,
			quantity = 1,
			m_premiumType = PremiumShopItem.PREMIUM_TYPE.LumiCrownLantern,
			m_purchaseEnableDelegate = (Func<bool>) (() =>
			{
				return !ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern;
			}),
			m_unlockEnableDelegate = (Func<bool>)(() => {
				return true;
			}),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.PremiumItem,
				quantity = 1
			},
			analyticsItemType = "Premium",
			analyticsItemId = "LumiCrownLantern"
		});

		m_items.Add(new PremiumShopItem()
		{
			identifier = "com.evmevan.lightaway.divinetiara",
			shortKey = "divinetiara",
			isConsumable = false,

			isIAP = true,
			spriteName = m_premiumItemSpriteDatas[3].SpriteName,
			spriteCollectionData = m_premiumItemSpriteDatas[3].m_collection,
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.PremiumItem,
			quantity = 1,
			m_premiumType = PremiumShopItem.PREMIUM_TYPE.DivineTiara,
			m_purchaseEnableDelegate = (Func<bool>) (() =>
			{
				return !ManagerBase<PrestigeManager>.Instance.unlockedExtraPrestige;
			}),
			m_unlockEnableDelegate = (Func<bool>)(() => {
				return true;
			}),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.PremiumItem,
				quantity = 1
			},
			analyticsItemType = "Premium",
			analyticsItemId = "DivineTiara"
		});

		m_items.Add(new PremiumShopItem()
		{
			identifier = "com.evmevan.lightaway.spiritofthestaff",
			shortKey = "spiritofthestaff",
			isConsumable = false,

			isIAP = true,
			spriteName = m_premiumItemSpriteDatas[4].SpriteName,
			spriteCollectionData = m_premiumItemSpriteDatas[4].m_collection,
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.PremiumItem,
			quantity = 1,
			m_premiumType = PremiumShopItem.PREMIUM_TYPE.SpiritOfTheStaff,
			m_purchaseEnableDelegate = (Func<bool>) (() =>
			{
				return !ManagerBase<StaffManager>.Instance.m_premiumOrbSlotPurchased;
			}),
			m_unlockEnableDelegate = (Func<bool>)(() => {
				return true;
			}),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.PremiumItem,
				quantity = 1
			},
			analyticsItemType = "Premium",
			analyticsItemId = "SpiritOfTheStaff"
		});

		// Bundles receive their contents through the SetFor calls after construction. GiveItem
		// later grants each entry of bundledItemTypes with that entry's own quantity.
		BundleShopItem starterPackBundle1 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.starterpackbundle1",
			shortKey = "starterpackbundle1",
			isConsumable = true,

			isIAP = true,
			m_bundleType = BundleShopItem.BUNDLE_TYPE.StarterPackBundle1,
			analyticsItemType = "Bundle",
			analyticsItemId = "StarterPackBundle1",
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.BundleShopItem,
			quantity = 1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		starterPackBundle1.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Epic, 10, 20);
		m_items.Add(starterPackBundle1);

		// Plain ShopItem whose StardustStorm type makes GiveItem call ActivateStardustStorm
		// without queueing a prompt.
		m_items.Add(new ShopItem()
		{
			identifier = "com.evmevan.lightaway.starduststorm",
			shortKey = "starduststorm",
			isConsumable = true,

			isIAP = true,
			analyticsItemType = "StardustStorm",
			analyticsItemId = "StardustStorm",
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.StardustStorm,
			quantity = 1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StardustStorm,
				quantity = 1
			}
		});

		BundleShopItem guildPackBundle1 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.guildpackbundle1",
			shortKey = "guildpackbundle1",
			isConsumable = true,

			isIAP = true,
			m_bundleType = BundleShopItem.BUNDLE_TYPE.GuildPackBundle1,
			analyticsItemType = "Bundle",
			analyticsItemId = "GuildPackBundle1",
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.BundleShopItem,
			quantity = 1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		guildPackBundle1.SetForMaterialPack(75, 8, 2);
		guildPackBundle1.SetForLightSeedItem(20000);
		m_items.Add(guildPackBundle1);

		// No materials are set here; UpdateSpecialDailyPack rebuilds this pack's contents from
		// GuildManager's bundle list.
		m_items.Add(new MaterialPackShopItem()
		{
			identifier = "com.evmevan.lightaway.specialdailypack",
			shortKey = "specialdailypack",
			isConsumable = true,

			isIAP = true,
			analyticsItemType = "Bundle",
			analyticsItemId = "SpecialDailyPack",
			currency = ShopItem.CurrencyType.RealMoney,
			price = 0.0,
			itemType = ShopItem.ItemType.MaterialChest,
			quantity = 1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.MaterialChest,
				quantity = 1
			}
		});

		// Free daily chest: currency None means RequestItemPurchase deducts nothing.
		// m_timeCooldown is 8 * 60 * 60 = 28800, eight hours in seconds.
		m_items.Add(new ChestDailyShopItem()
		{
			identifier = "com.evmevan.lightaway.silverchest",
			shortKey="silverchest",
			isConsumable=true, 

			isIAP = false, 
			spriteCollectionData = m_chestSpriteDatas[0].m_collection,
			spriteName = m_chestSpriteDatas[0].SpriteName, 
			currency=ShopItem.CurrencyType.None, 
			price=0.0, 
			itemType=ShopItem.ItemType.DailyChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.DailyChest,
				quantity = 1
			},
			analyticsItemType = "Chest",
			analyticsItemId = "SilverChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.Daily,
			m_opalMinQuantity = 5, 
			m_opalMaxQuantity = 10,
			m_staffQuantity = 1,
			m_orbQuantity = 1,
			m_timeCooldown = 8 * 60 * 60
		});

		// Gem-priced chest. RequestItemPurchase deducts (int)Price, 500 here, and GiveItem only
		// queues it; the chest result is produced by ChestManager.PurchaseChest when its prompt is
		// displayed.
		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.goldchest",
			shortKey="goldchest",
			isConsumable=true, 

			isIAP = false, 
			spriteCollectionData = m_chestSpriteDatas[1].m_collection,
			spriteName = m_chestSpriteDatas[1].SpriteName, 
			currency=ShopItem.CurrencyType.Gem, 
			price=500.0, 
			itemType=ShopItem.ItemType.Chest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Chest,
				quantity = 1
			},
			analyticsItemType = "Chest",
			analyticsItemId = "GoldChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.Gold,
			m_opalMinQuantity = 7,
			m_opalMaxQuantity = 12,
			m_staffQuantity = 3,
			m_orbQuantity = 5
		});

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.epicchest",
			shortKey="epicchest",
			isConsumable=true, 

			isIAP = false, 
			spriteCollectionData = m_chestSpriteDatas[2].m_collection,
			spriteName = m_chestSpriteDatas[2].SpriteName, 
			currency=ShopItem.CurrencyType.Gem, 
			price=1500.0, 
			itemType=ShopItem.ItemType.Chest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Chest,
				quantity = 1
			},
			analyticsItemType = "Chest",
			analyticsItemId = "EpicChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.Epic,
			m_opalMinQuantity = 10,
			m_opalMaxQuantity = 12,
			m_staffQuantity = 10,
			m_orbQuantity = 20
		});

		// No m_chestType is assigned here, so this chest keeps the field's default value when it
		// reaches the chest popup.
		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.easterchest",
			shortKey = "easterchest",
			isConsumable=true, 

			isIAP = false, 
			spriteCollectionData = m_chestSpriteDatas[3].m_collection,
			spriteName = m_chestSpriteDatas[3].SpriteName, 
			currency=ShopItem.CurrencyType.Gem, 
			price=0.0, 
			itemType=ShopItem.ItemType.Chest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Chest,
				quantity = 1
			},
			analyticsItemType = "Chest",
			analyticsItemId = "EasterChest",
			m_opalMinQuantity = 0,
			m_opalMaxQuantity = 0,
			m_staffQuantity = 1,
			m_orbQuantity = 3
		});

		// Its itemType DailyGem sends grants to DailyGemManager.PurchaseDailyGem, while its
		// itemData says Gems with quantity 0.
		m_items.Add(new GemDailyShopItem()
		{
			identifier="com.evmevan.lightaway.dailygem",
			shortKey="dailygem",
			isConsumable=true, 

			isIAP = true, 
			spriteName=m_dailyGemIconSprite.SpriteName,
			spriteCollectionData = m_dailyGemIconSprite.m_collection,
			analyticsItemType = "Diamond",
			analyticsItemId = "DailyDiamond",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.DailyGem, 
			quantity=0,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Gems,
				quantity = 0
			}
		});
		
		// Gem packs must stay in ascending quantity with offer ids 1 to 6, because GetGemOffer
		// takes the first pack that covers the need and picks the companion pack by id.
		m_items.Add(new GemShopItem() 
		{ 
			identifier="com.evmevan.lightaway.gems1", 
			shortKey="gems1", 
			isConsumable=true, 

			isIAP = true, 
			spriteName=m_gemIconSprite[0].SpriteName, 
			analyticsItemType = "Diamond",
			analyticsItemId = "Diamond1", 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.Gems, 
			quantity=180, 
			m_gemItemOfferId=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Gems,
				quantity = 180
			}
		});
		
		// The bonus text is formatted once, during loading, from the localized string.
		m_items.Add(new GemShopItem() 
		{ 
			identifier="com.evmevan.lightaway.gems2", 
			shortKey="gems2", 
			isConsumable=true, 

			isIAP = true, 
			spriteName=m_gemIconSprite[1].SpriteName, 
			analyticsItemType = "Diamond",
			analyticsItemId = "Diamond2", 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.Gems, 
			quantity=500, 
			m_gemItemOfferId=2,
			bonusDesc = string.Format(Language.Get("ui_shop_popup_gemextra"), 11),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Gems,
				quantity = 500
			}
		});
		
		m_items.Add(new GemShopItem() 
		{ 
			identifier="com.evmevan.lightaway.gems3", 
			shortKey="gems3", 
			isConsumable=true, 

			isIAP = true, 
			spriteName=m_gemIconSprite[2].SpriteName, 
			analyticsItemType = "Diamond",
			analyticsItemId = "Diamond3", 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.Gems, 
			quantity=1200, 
			m_gemItemOfferId=3,
			bonusDesc = string.Format(Language.Get("ui_shop_popup_gemextra"), 33),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Gems,
				quantity = 1200
			}
		});
		
		m_items.Add(new GemShopItem() 
		{ 
			identifier="com.evmevan.lightaway.gems4", 
			shortKey="gems4", 
			isConsumable=true, 

			isIAP = true, 
			spriteName=m_gemIconSprite[3].SpriteName, 
			analyticsItemType = "Diamond",
			analyticsItemId = "Diamond4", 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.Gems, 
			quantity=2500,
			m_gemItemOfferId=4,
			bonusDesc = string.Format(Language.Get("ui_shop_popup_gemextra"), 38),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Gems,
				quantity = 2500
			}
		});
		
		m_items.Add(new GemShopItem() 
		{ 
			identifier="com.evmevan.lightaway.gems5", 
			shortKey="gems5", 
			isConsumable=true, 

			isIAP = true, 
			spriteName=m_gemIconSprite[4].SpriteName, 
			analyticsItemType = "Diamond",
			analyticsItemId = "Diamond5", 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.Gems, 
			quantity=6500, 
			m_gemItemOfferId=5,
			bonusDesc = string.Format(Language.Get("ui_shop_popup_gemextra"), 44),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Gems,
				quantity = 6500
			}
		});
		
		m_items.Add(new GemShopItem() 
		{ 
			identifier="com.evmevan.lightaway.gems6", 
			shortKey="gems6", 
			isConsumable=true, 

			isIAP = true, 
			spriteName=m_gemIconSprite[5].SpriteName, 
			analyticsItemType = "Diamond",
			analyticsItemId = "Diamond6", 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.Gems, 
			quantity=14000, 
			m_gemItemOfferId=6,
			bonusDesc = string.Format(Language.Get("ui_shop_popup_gemextra"), 55),
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.Gems,
				quantity = 14000
			}
		});

		// Non-consumable, so CheckNonConsumableValidForPurchase tests dress 11 Body before a
		// restore or unfulfilled grant gives it again.
		BundleShopItem easterBundle1 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.easterbundle2018",
			shortKey="easterbundle2018",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Easter2018,
			analyticsItemType = "Bundle",
			analyticsItemId = "Easter2018",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};

		BundleShopItem easterBundle2 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.easterbundle2019",
			shortKey="easterbundle2019",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Easter2019,
			analyticsItemType = "Bundle",
			analyticsItemId = "Easter2019",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		easterBundle1.SetForDressShopItem(11, DressData.DRESS_TYPE.Body);
		easterBundle1.SetForGemShopItem(1000);
		m_items.Add(easterBundle1);
		easterBundle2.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		easterBundle2.SetForGemShopItem(1500);
		m_items.Add(easterBundle2);

		// Dress sets give the same id for Body and Head. CheckNonConsumableValidForPurchase tests
		// that same pair per bundle type, so a new dress set also needs a matching case there.
		BundleShopItem easterDressSet2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.easterdressset2019",
			shortKey="easterdressset2019",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Easter2019DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "Easter2019DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		easterDressSet2019.SetForDressShopItem(33, DressData.DRESS_TYPE.Body);
		easterDressSet2019.SetForDressShopItem(33, DressData.DRESS_TYPE.Head);
		m_items.Add(easterDressSet2019);

		// StaffChest has no branch in the sorting loop, so this entry and its promo twin are
		// reachable only through itemsDictionary. GiveItem queues it, and DisplayPrompt opens it
		// through ChestManager.PurchaseChest.
		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.halloweenmagicalchest",
			shortKey="halloweenmagicalchest",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Event",
			analyticsItemId = "MagicalChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.HalloweenChestOfStaves,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		// Same contents and short key as the entry above, under a separate store identifier.
		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.halloweenmagicalchestpromo",
			shortKey="halloweenmagicalchest",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Event",
			analyticsItemId = "MagicalChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.HalloweenChestOfStaves,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		// The sprite name is read from AvatarManager while loading, so that manager must already
		// hold dress 16 Body.
		m_items.Add(new DressShopItem()
		{
			identifier = "com.evmevan.lightaway.halloweendress2018",
			shortKey="halloweendress",
			isConsumable=false, 

			isIAP = true, 
			spriteName=ManagerBase<AvatarManager>.Instance.GetDress(16, DressData.DRESS_TYPE.Body).m_dressData.SkinName, 
			analyticsItemType = "Event",
			analyticsItemId = "HalloweenDress2018",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.DressItem, 
			quantity=1,
			m_id=16,
			m_dressType=DressData.DRESS_TYPE.Body,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.DressItem,
				quantity = 1
			}
		});

		// Promo twin with the same dress 16 Body; GetDressShopItem returns the first match, which
		// is the non-promo entry added above.
		m_items.Add(new DressShopItem()
		{
			identifier = "com.evmevan.lightaway.halloweendress2018promo",
			shortKey="halloweendress",
			isConsumable=false, 

			isIAP = true, 
			spriteName=ManagerBase<AvatarManager>.Instance.GetDress(16, DressData.DRESS_TYPE.Body).m_dressData.SkinName, 
			analyticsItemType = "Event",
			analyticsItemId = "HalloweenDress2018",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.DressItem, 
			quantity=1,
			m_id=16,
			m_dressType=DressData.DRESS_TYPE.Body,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.DressItem,
				quantity = 1
			}
		});

		BundleShopItem halloweenDressSet2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.halloweendressset2019",
			shortKey="halloweendressset2019",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Halloween2019DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "Halloween2019DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		halloweenDressSet2019.SetForDressShopItem(40, DressData.DRESS_TYPE.Body);
		halloweenDressSet2019.SetForDressShopItem(40, DressData.DRESS_TYPE.Head);
		m_items.Add(halloweenDressSet2019);

		BundleShopItem halloweenBundle2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.halloweenbundle2019",
			shortKey="halloweenbundle2019",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Halloween2019Bundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "Halloween2019Bundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		halloweenBundle2019.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		halloweenBundle2019.SetForGemShopItem(1500);
		m_items.Add(halloweenBundle2019);

		BundleShopItem cnyDressSet2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.cnydressset2019",
			shortKey="cnydressset2019",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Cny2019DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "Cny2019DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		cnyDressSet2019.SetForDressShopItem(22, DressData.DRESS_TYPE.Body);
		cnyDressSet2019.SetForDressShopItem(22, DressData.DRESS_TYPE.Head);
		m_items.Add(cnyDressSet2019);

		BundleShopItem cny2020DressSet = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.cnydressset2020",
			shortKey="cnydressset2020",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Cny2020DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "Cny2020DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		cny2020DressSet.SetForDressShopItem(56, DressData.DRESS_TYPE.Body);
		cny2020DressSet.SetForDressShopItem(56, DressData.DRESS_TYPE.Head);
		m_items.Add(cny2020DressSet);

		BundleShopItem cnyProsperityChest2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.cnyprosperitychest2019",
			shortKey="cnyprosperitychest2019",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Cny2019ProsperityChest,
			analyticsItemType = "Bundle",
			analyticsItemId = "Cny2019ProsperityChest",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		cnyProsperityChest2019.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Epic, 15, 30);
		cnyProsperityChest2019.SetForGemShopItem(1500);
		m_items.Add(cnyProsperityChest2019);

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.cnystaffchestpromo",
			shortKey="cnystaffchestpromo",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Staff",
			analyticsItemId = "StaffChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.CNYProsperityBag,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		BundleShopItem christmasDressSet2018 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.christmasdressset2018",
			shortKey="christmasdressset2018",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Christmas2018DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "Christmas2018DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		christmasDressSet2018.SetForDressShopItem(18, DressData.DRESS_TYPE.Body);
		christmasDressSet2018.SetForDressShopItem(18, DressData.DRESS_TYPE.Head);
		m_items.Add(christmasDressSet2018);

		BundleShopItem christmasBagChest2018 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.christmasbagchest2018",
			shortKey="christmassantachest2018",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Christmas2018SantaChest,
			analyticsItemType = "Bundle",
			analyticsItemId = "Christmas2018SantaChest",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		christmasBagChest2018.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.ChristmasBag, 15, 30);
		christmasBagChest2018.SetForGemShopItem(1500);
		m_items.Add(christmasBagChest2018);

		BundleShopItem christmasDressSet2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.christmasdressset2019",
			shortKey="christmasdressset2019",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Christmas2019DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "Christmas2019DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		christmasDressSet2019.SetForDressShopItem(54, DressData.DRESS_TYPE.Body);
		christmasDressSet2019.SetForDressShopItem(54, DressData.DRESS_TYPE.Head);
		m_items.Add(christmasDressSet2019);

		BundleShopItem christmasBundle2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.christmasbundle2019",
			shortKey="christmasbundle2019",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Christmas2019Bundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "Christmas2019Bundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		christmasBundle2019.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		christmasBundle2019.SetForGemShopItem(1500);
		m_items.Add(christmasBundle2019);

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.christmasstaffchestpromo",
			shortKey="christmasstaffchestpromo",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Staff",
			analyticsItemId = "StaffChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.ChristmasBag,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		BundleShopItem riocarnivalDressSet2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.riocarnivaldressset2019",
			shortKey="riocarnivaldressset2019",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.RioCarnival2019DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "RioCarnival2019DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		riocarnivalDressSet2019.SetForDressShopItem(27, DressData.DRESS_TYPE.Body);
		riocarnivalDressSet2019.SetForDressShopItem(27, DressData.DRESS_TYPE.Head);
		m_items.Add(riocarnivalDressSet2019);

		BundleShopItem riocarnivalChest2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.riocarnivalchest2019",
			shortKey="riocarnivalchest2019",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.RioCarnival2019ChestSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "RioCarnival2019ChestSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		riocarnivalChest2019.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.RioCarnivalBag, 15, 30);
		riocarnivalChest2019.SetForGemShopItem(1500);
		m_items.Add(riocarnivalChest2019);

		BundleShopItem ramadanBundle2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.ramadanbundle2019",
			shortKey="ramadanbundle2019",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Ramadan2019Bundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "Ramadan2019Bundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		ramadanBundle2019.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		ramadanBundle2019.SetForGemShopItem(1500);
		m_items.Add(ramadanBundle2019);

		BundleShopItem ramadanDressSet2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.ramadandressset2019",
			shortKey="ramadandressset2019",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.Ramadan2019DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "Ramadan2019DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		ramadanDressSet2019.SetForDressShopItem(35, DressData.DRESS_TYPE.Body);
		ramadanDressSet2019.SetForDressShopItem(35, DressData.DRESS_TYPE.Head);
		m_items.Add(ramadanDressSet2019);

		BundleShopItem midAutumnBundle1_2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.midautumnbundle1_2019",
			shortKey="midautumnbundle1_2019",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.MidAutumn2019Bundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "MidAutumn2019Bundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		midAutumnBundle1_2019.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		midAutumnBundle1_2019.SetForGemShopItem(1500);
		m_items.Add(midAutumnBundle1_2019);

		BundleShopItem midAutumnDressSet2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.midautumndressset2019",
			shortKey="midautumndressset2019",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.MidAutumn2019DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "MidAutumn2019DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		midAutumnDressSet2019.SetForDressShopItem(38, DressData.DRESS_TYPE.Body);
		midAutumnDressSet2019.SetForDressShopItem(38, DressData.DRESS_TYPE.Head);
		m_items.Add(midAutumnDressSet2019);

		BundleShopItem thanksgivingBundle2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.thanksgivingbundle2019",
			shortKey="thanksgivingbundle2019",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.ThanksGiving2019Bundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "ThanksGiving2019Bundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		thanksgivingBundle2019.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		thanksgivingBundle2019.SetForGemShopItem(1500);
		m_items.Add(thanksgivingBundle2019);

		BundleShopItem thanksgivingDressSet2019 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.thanksgivingdressset2019",
			shortKey="thanksgivingdressset2019",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.ThanksGiving2019DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "ThanksGiving2019DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		thanksgivingDressSet2019.SetForDressShopItem(46, DressData.DRESS_TYPE.Body);
		thanksgivingDressSet2019.SetForDressShopItem(46, DressData.DRESS_TYPE.Head);
		m_items.Add(thanksgivingDressSet2019);

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.thanksgivingstaffchestpromo",
			shortKey="thanksgivingstaffchestpromo",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Staff",
			analyticsItemId = "StaffChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.ThanksGivingChestOfStaves,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		BundleShopItem forestDayBundle2020 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.forestdaybundle2020",
			shortKey="forestdaybundle2020",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.ForestDay2020Bundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "ForestDay2020Bundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		forestDayBundle2020.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		forestDayBundle2020.SetForGemShopItem(1500);
		m_items.Add(forestDayBundle2020);

		BundleShopItem forestDayDressSet2020 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.forestdaydressset2020",
			shortKey="forestdaydresset2020",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.ForestDay2020DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "ForestDay2020DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		forestDayDressSet2020.SetForDressShopItem(66, DressData.DRESS_TYPE.Body);
		forestDayDressSet2020.SetForDressShopItem(66, DressData.DRESS_TYPE.Head);
		m_items.Add(forestDayDressSet2020);

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.forestdaystaffchestpromo",
			shortKey="forestdaystaffchestpromo",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Staff",
			analyticsItemId = "StaffChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.ForestDayBag,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		BundleShopItem evmevanDayBundle2020 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.evmevandaybundle2020",
			shortKey="evmevandaybundle2020",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.EvmevanDay2020Bundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "EvmevanDay2020Bundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		evmevanDayBundle2020.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		evmevanDayBundle2020.SetForGemShopItem(1500);
		m_items.Add(evmevanDayBundle2020);

		BundleShopItem evmevanDayDressSet2020 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.evmevandaydressset2020",
			shortKey="evmevandaydressset2020",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.EvmevanDay2020DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "EvmevanDay2020DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		evmevanDayDressSet2020.SetForDressShopItem(68, DressData.DRESS_TYPE.Body);
		evmevanDayDressSet2020.SetForDressShopItem(68, DressData.DRESS_TYPE.Head);
		m_items.Add(evmevanDayDressSet2020);

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.evmevandaystaffchestpromo",
			shortKey="evmevandaystaffchestpromo",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Staff",
			analyticsItemId = "StaffChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.EvmevanDayBag,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		BundleShopItem mayCovidBundle = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.maycovidbundle",
			shortKey="maycovidbundle",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.MayCovidBundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "MayCovidBundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		mayCovidBundle.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		mayCovidBundle.SetForGemShopItem(1500);
		m_items.Add(mayCovidBundle);
			
		BundleShopItem mayCovidDressSet = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.maycoviddressset",
			shortKey="maycoviddressset",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.MayCovidDressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "MayCovidDressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		mayCovidDressSet.SetForDressShopItem(71, DressData.DRESS_TYPE.Body);
		mayCovidDressSet.SetForDressShopItem(71, DressData.DRESS_TYPE.Head);
		m_items.Add(mayCovidDressSet);

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.maycovidstaffchestpromo",
			shortKey="maycovidstaffchestpromo",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Staff",
			analyticsItemId = "StaffChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.MayCovidBag,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		BundleShopItem fairyDayBundle2020 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.fairydaybundle2020",
			shortKey="fairydaybundle2020",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.FairyDay2020Bundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "FairyDay2020Bundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		fairyDayBundle2020.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		fairyDayBundle2020.SetForGemShopItem(1500);
		m_items.Add(fairyDayBundle2020);

		BundleShopItem fairyDayDressSet2020 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.fairydaydressset2020",
			shortKey="fairydaydressset2020",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.FairyDay2020DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "FairyDay2020DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		fairyDayDressSet2020.SetForDressShopItem(77, DressData.DRESS_TYPE.Body);
		fairyDayDressSet2020.SetForDressShopItem(77, DressData.DRESS_TYPE.Head);
		m_items.Add(fairyDayDressSet2020);

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.fairydaystaffchestpromo",
			shortKey="fairydaystaffchestpromo",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Staff",
			analyticsItemId = "StaffChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.FairyDayBag,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		BundleShopItem summerDayBundle2020 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.summerdaybundle2020",
			shortKey="summerdaybundle2020",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.SummerDay2020Bundle,
			analyticsItemType = "Bundle",
			analyticsItemId = "SummerDay2020Bundle",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		summerDayBundle2020.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		summerDayBundle2020.SetForGemShopItem(1500);
		m_items.Add(summerDayBundle2020);

		BundleShopItem summerDayDressSet2020 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.summerdaydressset2020",
			shortKey="summerdaydressset2020",
			isConsumable=false, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.SummerDay2020DressSet,
			analyticsItemType = "Bundle",
			analyticsItemId = "SummerDay2020DressSet",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		summerDayDressSet2020.SetForDressShopItem(83, DressData.DRESS_TYPE.Body);
		summerDayDressSet2020.SetForDressShopItem(83, DressData.DRESS_TYPE.Head);
		m_items.Add(summerDayDressSet2020);

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.summerdaystaffchestpromo",
			shortKey="summerdaystaffchestpromo",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Staff",
			analyticsItemId = "StaffChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.SummerDayBag,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		BundleShopItem instaDressDayBundle2020 = new BundleShopItem()
		{
			identifier = "com.evmevan.lightaway.instadressdaybundle2020",
			shortKey="instadressdaybundle2020",
			isConsumable=true, 

			isIAP = true, 
			m_bundleType = BundleShopItem.BUNDLE_TYPE.InstaDressDayBundle2020,
			analyticsItemType = "Bundle",
			analyticsItemId = "InstaDressDayBundle2020",
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.BundleShopItem, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.BundleShopItem,
				quantity = 1
			}
		};
		instaDressDayBundle2020.SetForChestShopItem(ChestDiscoverUI.CHEST_TYPE.Gold, 15, 30);
		instaDressDayBundle2020.SetForGemShopItem(1500);
		m_items.Add(instaDressDayBundle2020);

		m_items.Add(new ChestShopItem()
		{
			identifier = "com.evmevan.lightaway.instadressdaystaffchestpromo",
			shortKey="instadressdaystaffchestpromo",
			isConsumable=true, 

			isIAP = true, 
			spriteCollectionData = m_chestSpriteDatas[4].m_collection,
			spriteName = m_chestSpriteDatas[4].SpriteName, 
			currency=ShopItem.CurrencyType.RealMoney, 
			price=0.0, 
			itemType=ShopItem.ItemType.StaffChest, 
			quantity=1,
			itemData = new ShopItem.ItemData()
			{
				itemType = ShopItem.ItemType.StaffChest,
				quantity = 1
			},
			analyticsItemType = "Staff",
			analyticsItemId = "StaffChest",
			m_chestType = ChestDiscoverUI.CHEST_TYPE.InstaBag,
			m_opalMinQuantity = 0, 
			m_opalMaxQuantity = 0,
			m_staffQuantity = 50,
			m_orbQuantity = 0
		});

		// Only the gem list is recreated; the other typed lists are appended to, and the
		// isItemsLoaded guard keeps them from filling twice.
		m_gemItems = new List<GemShopItem>();
		// Types without a branch below (the dummy daily gem, stardust storm, material pack and
		// staff chests) stay only in m_items and itemsDictionary.
		for (int i = 0; i < m_items.Count; i++)
		{
			// Every entry of any type is reachable by identifier; a duplicate identifier throws
			// here and stops the rest of loading.
			itemsDictionary.Add(m_items[i].identifier, m_items[i]);

			if (m_items[i].itemType == ShopItem.ItemType.Gems)
			{
				// The typed lists are filled with as-casts, so an entry whose class did not match
				// its itemType would enter as null.
				m_gemItems.Add(m_items[i] as GemShopItem);
			} else if (m_items[i].itemType == ShopItem.ItemType.Chest)
			{
				m_chestItems.Add(m_items[i] as ChestShopItem);
			} else if (m_items[i].itemType == ShopItem.ItemType.PremiumItem)
			{
				if (m_items[i].m_isPromoItem)
				{
					m_premiumPromoItems.Add(m_items[i] as PremiumShopItem);
				} else
				{
					m_premiumItems.Add(m_items[i] as PremiumShopItem);
				}
			} else if (m_items[i].itemType == ShopItem.ItemType.DailyChest)
			{
				// Only one DailyChest and one DailyGem entry exist; if there were more, the last
				// one in catalog order would be kept.
				m_chestDailyShopItem = m_items[i] as ChestDailyShopItem;
			} else if (m_items[i].itemType == ShopItem.ItemType.DailyGem)
			{
				m_gemDailyShopItem = m_items[i] as GemDailyShopItem;
			} else if (m_items[i].itemType == ShopItem.ItemType.BundleShopItem)
			{
				m_bundleShopItems.Add(m_items[i].identifier, m_items[i] as BundleShopItem);
			} else if (m_items[i].itemType == ShopItem.ItemType.DressItem)
			{
				m_dressShopItems.Add(m_items[i] as DressShopItem);
			}
		}

		// The flag is set once the catalog and dictionary are complete, before the agent starts;
		// RequestIAPProductCompletedCallback needs the dictionary to attach products.
		isItemsLoaded = true;

		InitIAPAgent();
		// The user id is set right after init starts; RequestItemPurchase sets it again for each
		// purchase.
		IAPAgent.Instance.setUserId(CloudSaveManager.Instance.UserId);
	}

	/// <summary>
	/// Replaces the special daily pack's materials with one AddMaterial per guild bundle entry,
	/// resolving each material by type and rarity and truncating its amount to int. The cast
	/// assumes the catalog entry exists and is a MaterialPackShopItem. An empty guild list leaves
	/// the pack with whatever ClearList leaves.
	/// </summary>
	public void UpdateSpecialDailyPack()
	{
		MaterialPackShopItem specialDailyPack = (MaterialPackShopItem) FindItem ("com.evmevan.lightaway.specialdailypack");
		List<GuildShopMaterialBundleIAP> materialBundleIAPList = ManagerBase<GuildManager>.Instance.m_guildShopMaterialBundleIAPList;

		specialDailyPack.ClearList ();
		for (int i = 0; i < materialBundleIAPList.Count; i++) {
			specialDailyPack.AddMaterial (MaterialDataSettings.Instance.GetMaterialByType
			((MaterialData.TYPE_ID)materialBundleIAPList [i].m_matType, materialBundleIAPList [i].m_rarity), (int)materialBundleIAPList [i].m_amount);
		}
	}

	/// <summary>
	/// Hides the offer button and detaches itself from the promo timer, but only once the promo has
	/// been shown; otherwise it does nothing.
	/// </summary>
	public void StopAncientFeyPromo()
	{
		if (m_shownAncientFeyPromo)
		{
			ManagerBase<StageManagerUI>.Instance.DisplayAncientFeyOfferButton(false, false);
			m_ancientFeyPromoTimer.RemoveUpdateCompleteCallback(StopAncientFeyPromo);
		}
	}

	/// <summary>
	/// Starts agent init only while not yet initialized, passing InitCallback to receive the
	/// result.
	/// </summary>
	private void InitIAPAgent()
	{
		if (!isAgentInit)
		{
			IAPAgent.Instance.init(InitCallback);
		}
	}

	/// <summary>
	/// Both init-done codes count as success and lead to a product request as long as none has
	/// succeeded. Failures are logged; a connection failure also starts ReattemptToLoadIAPProduct,
	/// which waits for the network and tries init again.
	/// </summary>
	private void InitCallback(IAPCode _result, string _error)
	{
		switch (_result)
		{
		case IAPCode.INIT_DONE_PREV:
		case IAPCode.INIT_DONE:
			isAgentInit = true;
			if (!isProductRequested)
			{
				LoadIAPProducts();
			}
			break;
		default:
			{
				Debug.LogWarning("[SHOP_MANAGER] Init IAP Agent result: " + _result);
				if (_result == IAPCode.PLUGIN_ERROR_MSG)
				{
					Debug.LogWarning("[SHOP_MANAGER] IAP AGENT ERROR: " + _error);
				} else if (_result == IAPCode.INTERNET_CONNECTION)
				{
					// Only connectivity failures retry; other error codes are logged and nothing
					// here tries them again.
					StartCoroutine(ReattemptToLoadIAPProduct());
				}
				break;
			}
		}
	}

	/// <summary>
	/// Guarded by isProductRequested, which becomes true only in the success callback.
	/// </summary>
	private void LoadIAPProducts()
	{
		if (!isProductRequested)
		{
			IAPAgent.Instance.requestIAPProduct(RequestIAPProductCompletedCallback);
		} else
		{
			Debug.LogWarning("[SHOP_MANAGER] IAP products already requested!!");
		}
	}

	/// <summary>
	/// On a loaded result, attaches store data to each matching catalog entry, notifies listeners,
	/// then rebuilds m_unfulfilledItems from the owned list. Store products without a catalog entry
	/// are skipped. Any other code shows an error popup and leaves isProductRequested false.
	/// </summary>
	private void RequestIAPProductCompletedCallback(IAPCode _result, string _error, List<IAPProduct> _listOfProduct, List<IAPVerifiedProduct> _listOfOwnItems)
	{
		switch (_result)
		{
		case IAPCode.PRODUCTS_ALREDY_LOADED:
		case IAPCode.PRODUCTS_LOADED:
			{
				isProductRequested = true;

				foreach (IAPProduct product in _listOfProduct)
				{
					if (itemsDictionary.ContainsKey(product.m_id))
					{
						itemsDictionary[product.m_id].SetIAPProduct(product);
					}
				}

				if (m_loadedIAPProduct != null) 
				{
					m_loadedIAPProduct ();
				}

				// Cleared on each successful load, so owned items are not listed twice across
				// reloads.
				m_unfulfilledItems.Clear();
				if (_listOfOwnItems != null)
				{
					for (int i = 0; i < _listOfOwnItems.Count; i++)
					{
						// An owned product counts as unfulfilled only if the catalog knows it and
						// CheckItemValidForPurchase passes: consumables always pass,
						// non-consumables only while not yet owned in game. Example: an owned
						// Ancient Fey purchase is listed only while AbilityManager does not report
						// the fey owned.
						ShopItem ownedProduct = FindItem(_listOfOwnItems[i].productId);
						// And Found update list for unfulfilled items
						if (ownedProduct != null && CheckItemValidForPurchase(ownedProduct))
						{
							m_unfulfilledItems.Add(ownedProduct);
						}
					}
					// Fires only with a non-empty list and at least one subscriber; it passes the
					// shared field itself, not a copy.
					if (m_unfulfilledItems.Count > 0 && OnUnfulfilledItemsDetected != null)
					{
						OnUnfulfilledItemsDetected(m_unfulfilledItems);
					}
				}
			}
			break;
		default:
			ManagerBase<StageManagerUI>.Instance.DisplayErrorPopUp((int)_result, StageManagerUI.POP_STYLE.Stack);
			break;
		}
	}

	/// <summary>
	/// Tells the agent that a store purchase has been handled; non-store items are ignored.
	/// </summary>
	public void ConfirmItemPurchase(ShopItem item)
	{
		if (item.isIAP)
		{
			IAPAgent.Instance.confirmPurchase(item.identifier);
		}
	}

	/// <summary>
	/// Store items start a purchase whose outcome arrives in PurchaseCompletedCallback, with a
	/// blocker shown meanwhile. Other items are charged, granted, prompted and saved at once, and
	/// the callback then gets null because there is no store validation data. Example: the gold
	/// chest priced 500 gems calls AddGems(-500, true), and GiveItem then queues it for its popup.
	/// </summary>
	public void RequestItemPurchase(ShopItem item, string userId, System.Action<string[]> callback)
	{
		if (item.isIAP)
		{
			ItemPurchaseCompletedCallback = callback;
			IAPAgent.Instance.setUserId(userId);
			// The blocker stays up until PurchaseCompletedCallback hides it on any result.
			ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(true, "Requesting");
			IAPAgent.Instance.purchaseItem(item.identifier, PurchaseCompletedCallback);
		} else
		{
			if (item.currency == ShopItem.CurrencyType.Gem)
			{
				// Price is cast to int for gems, which drops any fraction; gold receives it
				// unchanged.
				int gemUsed = (int)item.Price;
				ManagerBase<PlayerManager>.Instance.AddGems(-gemUsed, true);
			} else if (item.currency == ShopItem.CurrencyType.Gold)
			{
				ManagerBase<PlayerManager>.Instance.AddGold(-item.Price, true);
			}

			// The grant comes before the prompt coroutine starts, so the queue already holds this
			// item when the routine first looks.
			GiveItem(item);
			StartCoroutine(DisplayPromptRoutine());
			SaveSystem.SaveGame();

			if (callback != null)
			{
				callback(null);
			}

			if (OnShopItemPurchased != null)
			{
				OnShopItemPurchased(item);
			}
		}
	}

	/// <summary>
	/// Returns null for unknown identifiers, including every call made before LoadShopData has
	/// filled the dictionary.
	/// </summary>
	public ShopItem FindItem(string identifier)
	{
		if (itemsDictionary.ContainsKey(identifier))
		{
			return itemsDictionary[identifier];
		}

		return null;
	}

	/// <summary>
	/// Consumables are always grantable. A non-consumable runs CheckNonConsumableValidForPurchase
	/// on the whole item once per ItemData entry and stops at the first false; an item whose
	/// GetItemData array is empty stays valid.
	/// </summary>
	private bool CheckItemValidForPurchase(ShopItem shopItem)
	{
		bool result = true;

		if (shopItem.isConsumable)
		{
			result = true;
		} else
		{
			ShopItem.ItemData[] itemData = shopItem.GetItemData();
			for (int i = 0; i < itemData.Length; i++)
			{
				if (!CheckNonConsumableValidForPurchase(shopItem))
				{
					result = false;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// True unless the player already owns what this non-consumable gives. Dress-set bundles stay
	/// valid while either the Body or the Head piece is missing; for example, owning dress 22 Body
	/// but not Head gives !true || !false = true. Bundle types without a case, and item types with
	/// no ownership test, return true.
	/// </summary>
	private bool CheckNonConsumableValidForPurchase(ShopItem item)
	{
		bool result = true;

		switch (item.itemType)
		{
			case ShopItem.ItemType.Gems:
				break;
			case ShopItem.ItemType.Chest:
				break;
			case ShopItem.ItemType.DailyGem:
				break;
			case ShopItem.ItemType.DailyChest:
				break;
			case ShopItem.ItemType.BundleShopItem:
				BundleShopItem bundleShopItem = item as BundleShopItem;
				// These are separate ifs rather than else-ifs, but a bundle has one type, so at
				// most one assignment runs. Easter2018 checks only the Body piece, matching its
				// single dress.
				if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.Easter2018)
				{
					result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(11, DressData.DRESS_TYPE.Body);
				}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.Cny2019DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(22, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(22, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.Christmas2018DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(18, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(18, DressData.DRESS_TYPE.Head);
			}
			if(bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.RioCarnival2019DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(27, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(27, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.Easter2019DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(33, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(33, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.Ramadan2019DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(35, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(35, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.MidAutumn2019DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(38, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(38, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.Halloween2019DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(40, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(40, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.ThanksGiving2019DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(46, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(46, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.Christmas2019DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(54, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(54, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.Cny2020DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(56, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(56, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.ForestDay2020DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(66, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(66, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.EvmevanDay2020DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(68, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(68, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.MayCovidDressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(71, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(71, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.FairyDay2020DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(77, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(77, DressData.DRESS_TYPE.Head);
			}
			if (bundleShopItem.m_bundleType == BundleShopItem.BUNDLE_TYPE.SummerDay2020DressSet)
			{
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(83, DressData.DRESS_TYPE.Body) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(83, DressData.DRESS_TYPE.Head);
			}
			break;
			// Standalone dresses test the exact id and slot stored on the entry.
			case ShopItem.ItemType.DressItem:
				DressShopItem dressShopItem = item as DressShopItem;
				result = !ManagerBase<AvatarManager>.Instance.IsOwnedDress(dressShopItem.m_id, dressShopItem.m_dressType);
				break;
			case ShopItem.ItemType.LightSeed:
				break;
			// Ownership is read from the same manager that activates each premium item in
			// GiveItem; a premium type without a case here stays valid.
			case ShopItem.ItemType.PremiumItem:
				PremiumShopItem premiumShopItem = item as PremiumShopItem;
				if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.AncientFey)
				{
					result = !ManagerBase<AbilityManager>.Instance.OwnsAncientFey;
				} else if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.DivineTiara)
				{
					result = !ManagerBase<PrestigeManager>.Instance.unlockedExtraPrestige;
				} else if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.KeepersOfTheLight)
				{
					result = !ManagerBase<CreatureManager>.Instance.PurchasedKeepersOfTheLight;
				} else if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.LumiCrownLantern)
				{
					result = !ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern;
				} else if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.SpiritOfTheStaff)
				{
					result = !ManagerBase<StaffManager>.Instance.PurchasePremiumOrbSlot;
				}
				break;
			default:
				result = true;
				break;
		}

		return result;
	}

	/// <summary>
	/// On PURCHASE_DONE it grants the item if the product id is in the catalog, forces a save,
	/// starts prompts, passes validation data to the requester, raises the event, confirms with the
	/// agent, resets the tutorial flag and hides the blocker. Any other code hides the blocker and
	/// shows a no-internet or error popup. The requester's callback is cleared in both cases, so it
	/// fires at most once.
	/// </summary>
	private void PurchaseCompletedCallback(IAPCode _result, string _message, IAPVerifiedProduct _product)
	{
		switch (_result)
		{
		case IAPCode.PURCHASE_DONE:
			// Tutorials are suppressed while the grant and its popups are set up;
			// DisplayPromptRoutine also clears this flag when its queue empties.
			ManagerBase<TutorialManager>.Instance.m_disableTutorial = true;

			if (itemsDictionary.ContainsKey(_product.productId))
			{
				GiveItem(itemsDictionary[_product.productId]);
			}
			// The save comes before confirmation, so the grant is stored before the agent is told
			// the purchase has been handled.
			SaveSystem.SaveGame(true);

			StartCoroutine(DisplayPromptRoutine());

			if (ItemPurchaseCompletedCallback != null)
			{
				ItemPurchaseCompletedCallback(_product.validationData);
			}

			if (OnShopItemPurchased != null)
			{
				OnShopItemPurchased(itemsDictionary[_product.productId]);
			}

			// Confirmation runs for the product id whether or not the catalog held it.
			IAPAgent.Instance.confirmPurchase(_product.productId);

			ManagerBase<TutorialManager>.Instance.m_disableTutorial = false;

			ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(false, string.Empty);
			break;
		default:
			ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(false, string.Empty);
			if (_result == IAPCode.INTERNET_CONNECTION)
			{
				ManagerBase<StageManagerUI>.Instance.DisplayNoInternetPopUp(StageManagerUI.POP_STYLE.Stack);
			} else
			{
				ManagerBase<StageManagerUI>.Instance.DisplayErrorPopUp((int) _result, StageManagerUI.POP_STYLE.Stack);
			}
			Debug.LogWarningFormat("PurchaseCompletedCallback {0} : {1}", _result.ToString(), _message);
			break;
		}

		ItemPurchaseCompletedCallback = null;
	}

	private void AddPromptQueue(ShopItem shopItem)
	{
		m_displayBoughtPromptQueue.Add(shopItem);
	}

	/// <summary>
	/// Only DisplayPromptRoutine calls this, after the popup for the head item has closed.
	/// </summary>
	private void RemovePrompt()
	{
		m_displayBoughtPromptQueue.RemoveAt(0);
	}

	/// <summary>
	/// Opens the popup for the queue head without removing it. Chests and staff chests are rolled
	/// here, because ChestManager.PurchaseChest runs when the popup opens, not when GiveItem ran.
	/// Types without a case (daily gem, daily chest, stardust storm, bundles) open no popup. It
	/// reads index 0 unchecked, so callers check Count first.
	/// </summary>
	private void DisplayPrompt()
	{
		ShopItem queueItem = m_displayBoughtPromptQueue[0];
		switch (queueItem.itemType)
		{
			case ShopItem.ItemType.Gems:
				ManagerBase<StageManagerUI>.Instance.DisplayGemPurchasePopUp(true, StageManagerUI.POP_STYLE.Stack);
				break;
			case ShopItem.ItemType.DressItem:
				DressShopItem dressItem = queueItem as DressShopItem;
				ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(dressItem.m_id, dressItem.m_dressType, AvatarRewardUI.DISPLAY_TYPE.Obtain, null, StageManagerUI.POP_STYLE.Stack);
				break;
			case ShopItem.ItemType.Chest:
				ChestShopItem chestItem = queueItem as ChestShopItem;
				ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(ManagerBase<ChestManager>.Instance.PurchaseChest(chestItem), chestItem.m_chestType, StageManagerUI.POP_STYLE.Stack);
				break;
			case ShopItem.ItemType.StaffChest:
				ChestShopItem staffChestItem = queueItem as ChestShopItem;
				ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(ManagerBase<ChestManager>.Instance.PurchaseChest(staffChestItem), staffChestItem.m_chestType, StageManagerUI.POP_STYLE.Stack);
				break;
			case ShopItem.ItemType.LightSeed:
				ManagerBase<StageManagerUI>.Instance.DisplayLightSeedPurchasePopUp(true, StageManagerUI.POP_STYLE.Stack);
				break;
			case ShopItem.ItemType.MaterialChest:
				MaterialPackShopItem specialDailyPack = queueItem as MaterialPackShopItem;
				List<MaterialRewardObj> materialDataList = specialDailyPack.GetAsMaterialRewardObj ();
				ManagerBase<StageManagerUI>.Instance.DisplayGuildChestRewardUI (materialDataList, StageManagerUI.POP_STYLE.Stack);
				break;
			case ShopItem.ItemType.PremiumItem:
				// Each listed premium type opens the same discover popup; a premium type outside
				// the list opens nothing.
				PremiumShopItem premiumQueue = queueItem as PremiumShopItem;
				if (premiumQueue.m_premiumType == PremiumShopItem.PREMIUM_TYPE.AncientFey)
				{
					ManagerBase<StageManagerUI>.Instance.DisplayShopItemPurchaseDiscoverUI(premiumQueue, StageManagerUI.POP_STYLE.Stack);
				} else if (premiumQueue.m_premiumType == PremiumShopItem.PREMIUM_TYPE.KeepersOfTheLight)
				{
					ManagerBase<StageManagerUI>.Instance.DisplayShopItemPurchaseDiscoverUI(premiumQueue, StageManagerUI.POP_STYLE.Stack);
				} else if (premiumQueue.m_premiumType == PremiumShopItem.PREMIUM_TYPE.LumiCrownLantern)
				{
					ManagerBase<StageManagerUI>.Instance.DisplayShopItemPurchaseDiscoverUI(premiumQueue, StageManagerUI.POP_STYLE.Stack);
				} else if (premiumQueue.m_premiumType == PremiumShopItem.PREMIUM_TYPE.DivineTiara)
				{
					ManagerBase<StageManagerUI>.Instance.DisplayShopItemPurchaseDiscoverUI(premiumQueue, StageManagerUI.POP_STYLE.Stack);
				} else if (premiumQueue.m_premiumType == PremiumShopItem.PREMIUM_TYPE.SpiritOfTheStaff)
				{
					ManagerBase<StageManagerUI>.Instance.DisplayShopItemPurchaseDiscoverUI(premiumQueue, StageManagerUI.POP_STYLE.Stack);
				}
				break;
		}
	}

	/// <summary>
	/// Shows queued rewards one at a time: display the head, take the popup that is now current,
	/// wait frame by frame until StageManagerUI no longer reports it as current, then drop the head
	/// and continue. When the queue is empty it clears the tutorial suppression set by the purchase
	/// paths.
	/// </summary>
	private IEnumerator DisplayPromptRoutine()
	{
		while (m_displayBoughtPromptQueue.Count > 0)
		{
			DisplayPrompt();

			PopUpBase popUp = ManagerBase<StageManagerUI>.Instance.GetCurrentPopUp();

			if (popUp != null)
			{
				while (ManagerBase<StageManagerUI>.Instance.CheckCurrentPopUp(popUp))
				{
					yield return null;
				}

				// Removal waits for the popup to close, so items granted while a popup is open are
				// appended and shown after it.
				RemovePrompt();
			}
		}

		ManagerBase<TutorialManager>.Instance.m_disableTutorial = false;
	}

	/// <summary>
	/// Chooses the quantity. Chests and the daily gem entry always get 1, each bundled entry of a
	/// bundle gets its own quantity through the two-argument overload, and everything else uses its
	/// quantity field. Example: gems4 grants 2500 gems.
	/// </summary>
	public void GiveItem(ShopItem item)
	{
		if (item is ChestShopItem)
		{
			GiveItem(item, 1);
		} else if (item is GemDailyShopItem)
		{
			GiveItem(item, 1);
		} else if (item is BundleShopItem)
		{
			BundleShopItem shopItem = item as BundleShopItem;
			for (int i = 0; i < shopItem.bundledItemTypes.Count; i++)
			{
				GiveItem(shopItem.bundledItemTypes[i], shopItem.bundledItemTypes[i].quantity);
			}
		} else
		{
			GiveItem(item, item.quantity);
		}
	}

	/// <summary>
	/// Applies the reward by itemType and queues a prompt where one exists. Only Gems and LightSeed
	/// use quantity. Chests are only queued and are opened later in DisplayPrompt; the daily chest
	/// is claimed and shown at once; the daily gem and stardust storm grant without any prompt.
	/// </summary>
	public void GiveItem(ShopItem item, int quantity)
	{
		switch(item.itemType)
		{
			case ShopItem.ItemType.Gems:
				ManagerBase<PlayerManager>.Instance.AddGems(quantity, false);
				AddPromptQueue(item);
				break;
			case ShopItem.ItemType.Chest:
				AddPromptQueue(item);
				break;
			case ShopItem.ItemType.DailyGem:
				ManagerBase<DailyGemManager>.Instance.PurchaseDailyGem();
				break;
			case ShopItem.ItemType.DailyChest:
				ChestDailyShopItem shopItem = item as ChestDailyShopItem;
				ChestPurchaseResult chestResult = ManagerBase<ChestManager>.Instance.ClaimDailyChest(shopItem);
				// Shown directly with the Switch style, unlike the queued prompts, which use
				// Stack.
				ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(chestResult, ChestDiscoverUI.CHEST_TYPE.Daily, StageManagerUI.POP_STYLE.Switch);
				break;
			case ShopItem.ItemType.DressItem:
				DressShopItem dressShopItem = item as DressShopItem;
				ManagerBase<AvatarManager>.Instance.GetNewDress(dressShopItem.m_id, dressShopItem.m_dressType);
				AddPromptQueue(dressShopItem);
				break;
			case ShopItem.ItemType.LightSeed:
				ManagerBase<GuildManager>.Instance.AddLightSeed(quantity, false);
				AddPromptQueue(item);
				break;
			case ShopItem.ItemType.StaffChest:
				AddPromptQueue (item);
				break;
			case ShopItem.ItemType.MaterialChest:
				MaterialPackShopItem materialPackShopItem = item as MaterialPackShopItem;
				// Each material is added by its data id and count, from whatever the pack
				// currently holds.
				foreach (KeyValuePair<MaterialData, int> materialPair in materialPackShopItem.m_materialDict) {
					ManagerBase<GuildManager>.Instance.AddMaterial (materialPair.Key.m_id, materialPair.Value);
				}
				AddPromptQueue (item);
				break;
			case ShopItem.ItemType.PremiumItem:
				PremiumShopItem premiumShopItem = item as PremiumShopItem;
				// Each premium grant queues its prompt and then activates the item; the Ancient
				// Fey grant also hides its offer button.
				if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.AncientFey)
				{
					AddPromptQueue(item);
					ManagerBase<AbilityManager>.Instance.ActivateAncientFey();
					ManagerBase<StageManagerUI>.Instance.DisplayAncientFeyOfferButton(false, false);
				} else if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.KeepersOfTheLight)
				{
					AddPromptQueue(item);
					ManagerBase<CreatureManager>.Instance.ActivateKeeperOfTheLight();
				} else if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.LumiCrownLantern)
				{
					AddPromptQueue(item);
					ManagerBase<CreatureManager>.Instance.ActivateLumiCrownLantern();
				} else if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.DivineTiara)
				{
					AddPromptQueue(item);
					ManagerBase<PrestigeManager>.Instance.UnlockExtraPrestigeSlot();
				} else if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.SpiritOfTheStaff)
				{
					AddPromptQueue(item);
					ManagerBase<StaffManager>.Instance.UnlockIAPSlot();
				} else if (premiumShopItem.m_premiumType == PremiumShopItem.PREMIUM_TYPE.StardustStorm)
				{
					AddPromptQueue(item);
				}
				break;
			case ShopItem.ItemType.StardustStorm:
				// The StardustStorm item type activates directly and queues nothing, unlike the
				// StardustStorm premium type above, which only queues a prompt.
				ManagerBase<AbilityManager>.Instance.ActivateStardustStorm();
				break;
		}
	}

	/// <summary>
	/// Searches only non-promo premium entries; the warning path covers calls made before
	/// LoadShopData.
	/// </summary>
	public PremiumShopItem GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE type)
	{
		for (int i = 0; i < m_premiumItems.Count; i++)
		{
			if (m_premiumItems[i].m_premiumType == type)
			{
				return m_premiumItems[i];
			}
		}
		Debug.LogWarning("No Premium item found of this type!! Not initialize yet");
		return null;
	}

	/// <summary>
	/// Counterpart for promo entries such as the Ancient Fey promo twin.
	/// </summary>
	public PremiumShopItem GetPremiumPromoShopItem(PremiumShopItem.PREMIUM_TYPE type)
	{
		for (int i = 0; i < m_premiumPromoItems.Count; i++)
		{
			if (m_premiumPromoItems[i].m_premiumType == type)
			{
				return m_premiumPromoItems[i];
			}
		}
		Debug.LogWarning("No Premium Promo item found of this type!! Not initialize yet");
		return null;
	}

	/// <summary>
	/// Linear search over standalone dress entries; returns the first match by id and slot, or null
	/// with a warning.
	/// </summary>
	public DressShopItem GetDressShopItem(int id, DressData.DRESS_TYPE type)
	{
		for (int i = 0; i < m_dressShopItems.Count; i++)
		{
			if (m_dressShopItems[i].m_id == id && m_dressShopItems[i].m_dressType == type)
			{
				return m_dressShopItems[i];
			}
		}
		Debug.LogWarning("No Dress Shop Item found: " + id + " of type: " + type);
		return null;
	}

	/// <summary>
	/// Returns the smallest pack covering gemNeeded plus a companion pack chosen by offer id. The
	/// first loop takes the first pack with quantity &gt;= gemNeeded, or the last pack when none
	/// covers it, so m_gemItems must not be empty. Ids 1, 2 and 6 pair with pack 3, ids 3 and 4
	/// pair with pack 6, and 5 pairs with pack 1. Example: gemNeeded 600 skips 180 and 500, picks
	/// gems3 (1200, id 3) and pairs it with gems6.
	/// </summary>
	public GemShopItem[] GetGemOffer(int gemNeeded)
	{
		GemShopItem[] gemShopItems = new GemShopItem[2];
		GemShopItem bestOffer = null;
		for (int i = 0; i < m_gemItems.Count; i++)
		{
			if (gemNeeded <= m_gemItems[i].quantity)
			{
				bestOffer = m_gemItems[i];
				break;
			}
		}

		if (bestOffer == null)
		{
			// Fallback for a need above every pack: gemNeeded 20000 gets gems6 at 14000, paired
			// with gems3 by the id rules below.
			bestOffer = m_gemItems[m_gemItems.Count - 1];
		}

		GemShopItem extraOffer = null;

		// Among the six packs, this default of 1 survives only for offer id 5.
		int ExtraOfferId = 1;

		if (bestOffer.m_gemItemOfferId == 1 || bestOffer.m_gemItemOfferId == 2 || bestOffer.m_gemItemOfferId == 6)
		{
			ExtraOfferId = 3;
		} else if (bestOffer.m_gemItemOfferId == 3 || bestOffer.m_gemItemOfferId == 4 || bestOffer.m_gemItemOfferId == 6)
		{
			ExtraOfferId = 6;
		}

		for (int i = 0; i < m_gemItems.Count; i++)
		{
			if (ExtraOfferId == m_gemItems[i].m_gemItemOfferId)
			{
				extraOffer = m_gemItems[i];
				break;
			}
		}

		gemShopItems[0] = bestOffer;
		gemShopItems[1] = extraOffer;

		return gemShopItems;
	}

	/// <summary>
	/// Returns null with a warning for identifiers that are not bundles.
	/// </summary>
	public BundleShopItem GetBundleItem(string identifier)
	{
		if (m_bundleShopItems.ContainsKey(identifier))
		{
			return m_bundleShopItems[identifier];
		}
		Debug.LogWarning("[SHOP_MANAGER] Requesting null bundle item!!");
		return null;
	}

	/// <summary>
	/// Subscribed in StartManager; it only logs.
	/// </summary>
	private void PurchaseRestored()
	{
		Debug.Log("Finish check auto restore purchase!!");
	}

	/// <summary>
	/// Closes every popup and shows a blocker; the agent's result arrives in
	/// RestorePurchasesCompleteCallback.
	/// </summary>
	public void RestorePurchase()
	{
		ManagerBase<StageManagerUI>.Instance.CloseAllPopUp();
		ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(true, "Restoring");
		IAPAgent.Instance.restorePurchases(RestorePurchasesCompleteCallback);
	}

	/// <summary>
	/// Hides the blocker first. PURCHASE_DONE starts granting in a coroutine; any other code clears
	/// the restore callback and shows an error popup.
	/// </summary>
	private void RestorePurchasesCompleteCallback(IAPCode _result, string _message, List<IAPVerifiedProduct> _verifiedProducts)
	{
		ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(false, string.Empty);

		if(_result == IAPCode.PURCHASE_DONE)
		{
			StartCoroutine(RestorePurchasesSuccessCoroutine(_verifiedProducts));
		} else
		{
			ItemRestoreCompletedCallback = null;
			ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(false, string.Empty);
			ManagerBase<StageManagerUI>.Instance.DisplayErrorPopUp((int)_result, StageManagerUI.POP_STYLE.Stack);
		}
	}

	/// <summary>
	/// Waits one second with tutorials suppressed, then grants each verified product that the
	/// catalog knows and CheckItemValidForPurchase accepts, saving and confirming after each grant.
	/// Prompts start after the loop so that all restored items are queued first; then callbacks,
	/// the event and a forced save run.
	/// </summary>
	private IEnumerator RestorePurchasesSuccessCoroutine(List<IAPVerifiedProduct> _verifiedProducts)
	{
		ManagerBase<TutorialManager>.Instance.m_disableTutorial = true;

		yield return new WaitForSeconds(1f);

		for (int i = 0; i < _verifiedProducts.Count; i++)
		{
			ShopItem shopItem = FindItem(_verifiedProducts[i].productId);
			if (shopItem != null)
			{
				// Non-consumables already owned in game are skipped, so a second restore does not
				// grant them twice; consumables pass every time they are reported.
				if (CheckItemValidForPurchase(shopItem))
				{
					GiveItem(shopItem);
					SaveSystem.SaveGame();
					ConfirmItemPurchase(shopItem);

					if (OnShopItemPurchased != null)
					{
						OnShopItemPurchased(shopItem);
					}

					Debug.Log("Restored purchase: " + shopItem.Name);
				}
			}
		}

		// StartCoroutine returns at the routine's first yield, so the code below runs while the
		// first popup is still open.
		StartCoroutine(DisplayPromptRoutine());

		if (ItemRestoreCompletedCallback != null)
		{
			ItemRestoreCompletedCallback();
		}

		if (OnPurchasesRestored != null)
		{
			OnPurchasesRestored();
		}

		// Forced save after all grants, in addition to the plain save after each one.
		SaveSystem.SaveGame(true);

		ManagerBase<TutorialManager>.Instance.m_disableTutorial = false;

		ItemRestoreCompletedCallback = null;
	}

	public void PrepareToCheckForIAPUnfulfilledGifts()
	{
		if (m_checkingUnfufilledGifts) return;
		StartCoroutine(WaitingToCheckForIAPUnfulfilledGifts());
	}

	/// <summary>
	/// Waits one second and then every frame until StageManagerUI reports no open popups, before
	/// checking for pending gifts.
	/// </summary>
	private IEnumerator WaitingToCheckForIAPUnfulfilledGifts()
	{
		m_checkingUnfufilledGifts = true;
		yield return new WaitForSeconds(1f);

		while(!ManagerBase<StageManagerUI>.Instance.IsAllPopUpClear())
		{
			yield return null;
		}

		CheckUnfulfilledIAP();
	}

	/// <summary>
	/// Reads the list through the singleton instance. With nothing pending it still raises
	/// OnPurchasesRestored, so listeners learn the check is over.
	/// </summary>
	private void CheckUnfulfilledIAP()
	{
		if (ManagerBase<ShopManager>.Instance.m_unfulfilledItems.Count > 0)
		{
			UnfulfilledItemsDetected(ManagerBase<ShopManager>.Instance.m_unfulfilledItems);
		} else
		{
			if (OnPurchasesRestored != null)
			{
				OnPurchasesRestored();
			}
		}
	}

	/// <summary>
	/// Passes a copy, so the coroutine can remove entries as it goes without touching
	/// m_unfulfilledItems, which keeps its contents until the next product load clears it.
	/// </summary>
	private void UnfulfilledItemsDetected(List<ShopItem> unfulfilledItems)
	{
		if (unfulfilledItems.Count > 0)
		{
			StartCoroutine(UnfulfilledItemsDetectedCoroutine(new List<ShopItem>(unfulfilledItems)));
		}
	}

	/// <summary>
	/// Grants, saves and confirms each pending item and raises the event, then starts prompts,
	/// forces a save and raises OnPurchasesRestored. No validity check runs here because the list
	/// was filtered when it was built.
	/// </summary>
	private IEnumerator UnfulfilledItemsDetectedCoroutine(List<ShopItem> unfulfilledItems)
	{
		ManagerBase<TutorialManager>.Instance.m_disableTutorial = true;

		if (unfulfilledItems.Count > 0)
		{
			for (int i = 0; i < unfulfilledItems.Count; i++)
			{
				ShopItem shopItem = unfulfilledItems[i];
				GiveItem(shopItem);
				SaveSystem.SaveGame();
				ConfirmItemPurchase(shopItem);

				if (OnShopItemPurchased != null)
				{
					OnShopItemPurchased(shopItem);
				}
				// Removing at i and stepping back keeps i at 0, so the loop always takes the
				// current head. With [A, B], A is granted and removed, i goes to -1 then 0, B is
				// granted and removed, and the loop ends on the empty list.
				unfulfilledItems.RemoveAt(i);
				i--;
				Debug.Log("Restored purchase: " + shopItem.Name);
			}

			StartCoroutine(DisplayPromptRoutine());
			SaveSystem.SaveGame(true);
		}

		if (OnPurchasesRestored != null)
		{
			OnPurchasesRestored();
		}

		// One frame passes after the prompt routine has started before the tutorial flag is
		// cleared.
		yield return null;

		ManagerBase<TutorialManager>.Instance.m_disableTutorial = false;
	}

	/// <summary>
	/// Retries after a connection failure: it waits each frame until the network is reachable,
	/// restarts agent init and waits until a product load succeeds. Only if the opening tutorial
	/// has reached its end step does it wait for any running tutorial, close all popups and run
	/// CheckUnfulfilledIAP; otherwise it stops there. It exits at once if the agent has initialized
	/// in the meantime.
	/// </summary>
	private IEnumerator ReattemptToLoadIAPProduct()
	{
		if (isAgentInit) yield break;

		// Polls every frame with no timeout, so it waits for as long as the device stays offline.
		while (Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield return null;
		}

		Debug.Log("[SHOP_MANAGER] ReattemptToLoadIAPProduct success!");
		InitIAPAgent();

		// Waits for the success callback of the product request that InitCallback makes.
		while (!isProductRequested) 
		{
			yield return null;
		}

		if (ManagerBase<TutorialManager>.Instance.m_currStep != TutorialManager.TUTORIAL_PREFIX_STEP.EndOfPrefixTutorial) yield break;
		while (ManagerBase<TutorialManager>.Instance.m_tutorialIsRunning)
		{
			yield return null;
		}

		ManagerBase<StageManagerUI>.Instance.CloseAllPopUp();
		CheckUnfulfilledIAP();
	}

	#region ISaveGameDataHandler implementation

	/// <summary>
	/// A fresh save starts with the promo not shown and no started offers.
	/// </summary>
	public void LoadDefaultData()
	{
		m_shownAncientFeyPromo = false;
	}

	/// <summary>
	/// Serializes the promo flag, the promo timer's completion date and every started offer to
	/// JSON. User-time offers store the remaining duration cast to int, which drops any fraction,
	/// so 3599.7 becomes 3599. Real-time offers store the timer's completion date, which
	/// LoadSaveGameData turns back into a timer with LoadOutTime.
	/// </summary>
	public string GetSaveGameData()
	{
		ShopManagerSaveData saveData = new ShopManagerSaveData();
		saveData.m_shownAncientFeyPromo = m_shownAncientFeyPromo;
		saveData.m_ancientFeyPromoEndDate = m_ancientFeyPromoTimer.m_completeDateTime;

		// The dictionary holds only started offers, so offers that never started are absent from
		// the save and begin fresh when their trigger fires.
		foreach (KeyValuePair<string, LimitedTimeIAP> limitedTimeIAPKeyValue in m_limitedTimeIAPDict)
		{
			if (limitedTimeIAPKeyValue.Value.m_data.m_timeType == LimitedTimeIAPData.TIME_TYPE.UserTime)
			{
				LimitedUserTimeIAPSaveData userIAPSaveData = new LimitedUserTimeIAPSaveData();
				userIAPSaveData.m_itemKey = limitedTimeIAPKeyValue.Value.m_data.m_itemKey;
				userIAPSaveData.m_bought = limitedTimeIAPKeyValue.Value.m_bought;
				userIAPSaveData.m_durationLeft = (int) limitedTimeIAPKeyValue.Value.m_timerDuration.GetDuration();
				saveData.m_limitedUserTimeIAPSaveDataList.Add(userIAPSaveData);
			} else if (limitedTimeIAPKeyValue.Value.m_data.m_timeType == LimitedTimeIAPData.TIME_TYPE.RealTime)
			{
				LimitedRealTimeIAPSaveData realIAPSaveData = new LimitedRealTimeIAPSaveData();
				realIAPSaveData.m_itemKey = limitedTimeIAPKeyValue.Value.m_data.m_itemKey;
				realIAPSaveData.m_bought = limitedTimeIAPKeyValue.Value.m_bought;
				realIAPSaveData.m_endDate = limitedTimeIAPKeyValue.Value.m_timerDuration.m_completeDateTime;
				saveData.m_limitedRealTimeIAPSaveDataList.Add(realIAPSaveData);
			}
		}

		// Newtonsoft.Json writes the whole save object; LoadSaveGameData reads the same type back.
		return JsonConvert.SerializeObject(saveData);
	}

	/// <summary>
	/// Below version 10 the data string is not parsed and only the flag is reset. From version 10
	/// on, the JSON is read and the offers are rebuilt. Saves below 25 that had shown the promo get
	/// a synthesized real-time ANCIENT_FEY_PROMO entry from the stored end date, marked not bought,
	/// and set the flag that StartManager checks. Rebuilding needs the definitions from
	/// InitLimitedTimeIAP; otherwise each offer's data is null.
	/// </summary>
	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		if (versionNumber < 10)
		{
			m_shownAncientFeyPromo = false;
		} else
		{
			ShopManagerSaveData saveData = JsonConvert.DeserializeObject<ShopManagerSaveData>(dataString);

			m_shownAncientFeyPromo = saveData.m_shownAncientFeyPromo;

			if (versionNumber < 25 && m_shownAncientFeyPromo)
			{
				m_checkAncientFeyPromoV24 = true;
				// Changed from user time to real time
				LimitedRealTimeIAPSaveData ancientFeyPromoIAP = new LimitedRealTimeIAPSaveData();
				ancientFeyPromoIAP.m_itemKey = "ANCIENT_FEY_PROMO";
				ancientFeyPromoIAP.m_bought = false;
				ancientFeyPromoIAP.m_endDate = saveData.m_ancientFeyPromoEndDate;
				// Appended after any saved real-time entries, so an ANCIENT_FEY_PROMO entry
				// already in the list is added first and this one is skipped by the ContainsKey
				// check below.
				saveData.m_limitedRealTimeIAPSaveDataList.Add(ancientFeyPromoIAP);
			}

			List<LimitedUserTimeIAPSaveData> limitedIAPUserList = saveData.m_limitedUserTimeIAPSaveDataList;
			for (int i = 0; i < limitedIAPUserList.Count; i++)
			{
				LimitedTimeIAP limitedTimeIAP = new LimitedTimeIAP();
				limitedTimeIAP.m_data = GetLimitedTimeIAPData(limitedIAPUserList[i].m_itemKey);

				limitedTimeIAP.m_timerDuration = new TimerCooldown(false, false);
				// The remaining duration becomes the timer length; a timer with 0 left is loaded
				// but not started.
				limitedTimeIAP.m_timerDuration.SetOutTime(limitedIAPUserList[i].m_durationLeft);
				if (limitedIAPUserList[i].m_durationLeft > 0)
				{
					limitedTimeIAP.m_timerDuration.Start();
				}
				limitedTimeIAP.m_bought = limitedIAPUserList[i].m_bought;

				m_limitedTimeIAPDict.Add(limitedIAPUserList[i].m_itemKey, limitedTimeIAP);
			}

			List<LimitedRealTimeIAPSaveData> limitedIAPRealList = saveData.m_limitedRealTimeIAPSaveDataList;
			for (int i = 0; i < limitedIAPRealList.Count; i++)
			{
				LimitedTimeIAP limitedTimeIAP = new LimitedTimeIAP();
				limitedTimeIAP.m_data = GetLimitedTimeIAPData(limitedIAPRealList[i].m_itemKey);

				limitedTimeIAP.m_timerDuration = new TimerCooldown(false, true);
				// The saved end date sets the timer, which starts only if it yields a positive
				// duration; an unstarted one still counts as started for IsThisLimitedIAPStarted,
				// since the entry is added anyway.
				limitedTimeIAP.m_timerDuration.LoadOutTime(limitedIAPRealList[i].m_endDate);
				if (limitedTimeIAP.m_timerDuration.GetDuration() > 0)
				{
					limitedTimeIAP.m_timerDuration.Start();
				}
				limitedTimeIAP.m_bought = limitedIAPRealList[i].m_bought;

				// The first entry for a key wins, and later duplicates, including the synthesized
				// Ancient Fey entry, are dropped.
				if (!m_limitedTimeIAPDict.ContainsKey(limitedIAPRealList[i].m_itemKey))
				{
					m_limitedTimeIAPDict.Add(limitedIAPRealList[i].m_itemKey, limitedTimeIAP);
				}
			}
		}
	}
	#endregion
}
