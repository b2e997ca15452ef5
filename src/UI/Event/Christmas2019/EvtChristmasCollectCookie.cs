/*
 * Runs a seasonal cookie-collecting event mission. Fairy cookies attach to up to three fairy slots
 * on a countdown. Clicking one frees its slot and credits cookie points, which buy mini chests and
 * event dresses, with gems covering any shortfall. InitInternal wires the spawn timer and prestige
 * callbacks, then either restores attached cookies and offline spawns or waits for stage progress
 * to unlock the event. The three slot flags are the shared state: spawning sets one, clicking
 * clears one, and the timer paths read them. GetSave and Load round-trip everything through JSON,
 * and most state changes end in SaveSystem.SaveGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class EvtChristmasCollectCookie : EventMission
{
    /// <summary>
    /// Plain snapshot that GetSave fills and Load reads through Json.NET, holding ints and bools in
    /// place of the runtime Obscured fields. Field names are the JSON keys, so a renamed field
    /// loads as its default from older saves.
    /// </summary>
    public class EventLoadSaveData
    {
        public string m_eventCode;
        public int m_cookiePoints;
        public int m_collectCount;

        public int m_miniChestBought;

        /// <summary>
        /// Initialised to 1 so that a save without this key still yields the lowest level rather
        /// than 0.
        /// </summary>
        public int m_cookieLvl = 1;
        public int m_miniChestLvl = 1;
        public int m_idleCookie;

        /// <summary>
        /// Sized for the three slots of the outer class; Load copies only as many entries as both
        /// arrays hold.
        /// </summary>
        public bool[] m_attachedFairyCookieFlag = new bool[3];

        /// <summary>
        /// Read back by GetTimerOnBackground to measure how long the game was closed.
        /// </summary>
        public DateTime m_lastClaimedFairyCookie;
        /// <summary>
        /// Persists m_lastSpawnedIdleCookie under this key.
        /// </summary>
        public DateTime m_lastClaimedIdleCookie;

        public bool m_eventStarted;
        public bool m_shownLastChance;
        
        public DateTime m_resetCollectCountTime;

        public bool m_christmasChest2018Purchased;
        public bool m_christmasStaffChestPurchased;

        public bool m_trackedFirstDressComplete;
    }


    /// <summary>
    /// Multiplier applied to the cookie reward when an ad is watched; see GetCookiePointAmount.
    /// </summary>
    public const int SPAWN_AD = 5;
    public const int MAX_COOKIE_SPAWN = 3;
    /// <summary>
    /// Seconds between fairy-cookie spawns until more than 49 have spawned since the daily reset;
    /// after that InitTimer lengthens it, up to 60.
    /// </summary>
    public const float COOKIE_SPAWN_BASETIME = 15;

    /// <summary>
    /// Cookie-point prices; the diamond-price properties charge only the part that m_cookiePoints
    /// does not cover.
    /// </summary>
    public const int MINI_CHEST_MAX_LVL = 10;
    public const int DRESS_SET_COST = 500;
    public const int DRESS_COST = 150;



    /// <summary>
    /// Spendable event currency; every purchase subtracts from it and clamps it at 0.
    /// </summary>
    public ObscuredInt m_cookiePoints;
    /// <summary>
    /// Fairy cookies spawned since the last daily reset: SpawnFairyCookieOnFairies increments it
    /// and SetNextResetCollectTimeRoutine zeroes it. It sets the spawn interval.
    /// </summary>
    public ObscuredInt m_collectedCount;
    public int m_miniChestBought;

    /// <summary>
    /// Each level doubles the points per cookie; UpgradeFairyCookie raises it.
    /// </summary>
    public ObscuredInt m_cookieLvl = 1;
    /// <summary>
    /// Picks the mini chest contents and price, and rises after each purchase up to
    /// MINI_CHEST_MAX_LVL.
    /// </summary>
    public ObscuredInt m_miniChestLvl = 1;
    public ObscuredInt m_idleCookie = 0;

    public event Action m_onIdleCookieUpdateUI;

    public ObscuredBool m_christmasChest2018Purchased;
    public ObscuredBool m_christmasStaffChestPurchased;

    public bool m_trackedFirstDressComplete;


    public GameObject m_fairyCookiePrefab;
    public GameObject m_fairyCookieContainer;
    public GameObject m_cookieObjPrefab;
    public GameObject m_cookieObjContainer;

    /// <summary>
    /// GetFavCount returns 0 for any dress that has no entry here.
    /// </summary>
    private Dictionary<Dress, int> m_favCountDictionary = new Dictionary<Dress, int>();

    /// <summary>
    /// Pool of fairy cookie objects; SpawnFairyCookie reuses an entry whose m_isInScreen is false
    /// before it instantiates a new one.
    /// </summary>
    private List<FairyCookie> m_fairyCookieList = new List<FairyCookie>();
    /// <summary>
    /// Pool of collect-effect objects; SpawnCookieObject reuses inactive ones.
    /// </summary>
    private List<CookieObj> m_cookieObjList = new List<CookieObj>();

    /// <summary>
    /// Maps slot index to fairy type, filled in InitInternal; slot order decides which fairy gets
    /// the next cookie.
    /// </summary>
    private CREATURE_TYPE[] m_attachedFairyCookieType = new CREATURE_TYPE[3];
    /// <summary>
    /// True while a cookie is attached to that slot; the spawn, despawn, restore and save paths all
    /// read or write these flags.
    /// </summary>
    private bool[] m_attachedFairyCookieFlag = new bool[3];
    
    

    /// <summary>
    /// Local-time midnight at which m_collectedCount is zeroed; UpdateResetCountTime watches it.
    /// </summary>
    private DateTime m_resetCollectCountTime;


    /// <summary>
    /// Server UTC time that the current spawn countdown started, stamped by InitTimer.
    /// </summary>
    private DateTime m_lastClaimedFairyCookie;
    private DateTime m_lastSpawnedIdleCookie;

    /// <summary>
    /// Countdown whose completion calls OnTimerEnd; InitTimer will not restart it while it is still
    /// counting.
    /// </summary>
    public TimerCooldown m_spawnTimer;

    /// <summary>
    /// Clicks since the last ad prompt. In a started event the fifth click opens the ads UI instead
    /// of paying out, and resets this to 0.
    /// </summary>
    public int m_clickedCount;
    
    /// <summary>
    /// Caches EventUnlock while the game waits for stage progress, so CheckProgress unlocks only
    /// once.
    /// </summary>
    private bool m_unlockChristmasEvent;
    public bool m_shownLastChance;
    
    public event Action m_onUpgradeFairyCookie;


    private FairyCookie m_currFairyCookieClicked;

    /// <summary>
    /// m_eventCode is compared with the saved code in Load, so a different code discards old
    /// progress.
    /// </summary>
    public EvtChristmasCollectCookie(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    /// <summary>
    /// Unlocked once the player has prestiged or has reached m_eventStageUnlock, which InitInternal
    /// sets to 11.
    /// </summary>
    public bool EventUnlock
    {
        get { return ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || 
            ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock; }
    }

    /// <summary>
    /// The top cookie level is 5, checked by equality.
    /// </summary>
    public bool IsMaxCookieLvl
    {
        get { return m_cookieLvl == 5; }
    }

    public bool IsMaxMiniChestLvl
    {
        get { return m_miniChestLvl >= MINI_CHEST_MAX_LVL; }
    }

    /// <summary>
    /// True while at least one of the three slots is empty; InitTimer, GetTimerOnBackground and
    /// OnTimerEnd stop when it is false.
    /// </summary>
    public bool CanSpawnFairyCookie
    {
        get
        {
            for (int i = 0; i < m_attachedFairyCookieFlag.Length; i++)
            {
                if (!m_attachedFairyCookieFlag[i])
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Ownership of one specific head dress id stands for the whole event collection.
    /// </summary>
    public bool AllEventDressPurchased
    {
        get
        {
            if (ManagerBase<AvatarManager>.Instance.IsOwnedDress(55, DressData.DRESS_TYPE.Head))
                return true;
            return false;
        }
    }

    public int NumFairyCookieSpawned
    {
        get
        {
            int num = 0;
            for (int i = 0; i < m_attachedFairyCookieFlag.Length; i++)
            {
                if (m_attachedFairyCookieFlag[i])
                    num++;
            }
            return num;
        }
    }

    /// <summary>
    /// Gems needed to cover the shortfall: with 320 points, 500 - 320 = 180.
    /// </summary>
    public int GetDressSetDiamondPrice
    {
        get
        {
            return DRESS_SET_COST - m_cookiePoints;
        }
    }

    public int GetDressDiamondPrice
    {
        get
        {
            return DRESS_COST - m_cookiePoints;
        }
    }

    /// <summary>
    /// At mini chest level 3 the price is 700, so a player with 450 points pays 250 gems.
    /// </summary>
    public int GetMiniChestDiamondPrice
    {
        get
        {
            return GetMiniChestPrice() - m_cookiePoints;
        }
    }

    /// <summary>
    /// Uses the level-dependent price, so it can turn false right after BuyMiniChest raises the
    /// level.
    /// </summary>
    public bool CanClaimMiniChest
    {
        get
        {
            if (m_cookiePoints >= GetMiniChestPrice())
                return true;
            else
                return false;
        }
    }

    public bool CanClaimEventDressSet
    {
        get
        {
            if (m_cookiePoints >= DRESS_SET_COST)
                return true;
            else
                return false;
        }
    }

    public bool CanClaimEventDress
    {
        get
        {
            if (m_cookiePoints >= DRESS_COST)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Builds the runtime objects first, then branches on saved state. A started event inside its
    /// active window restores the UI, attached cookies, the daily reset watcher and offline spawns.
    /// A started event past that window shows the main popup until QuitEvent marks it shown. An
    /// unstarted event waits for progress, restores cookies and triggers the first spawn, or quits.
    /// </summary>
    protected override void InitInternal()
    {
        m_spawnTimer = new TimerCooldown(false, false);

        // EventUnlock reads this, so it must be set before the unlock checks below.
        m_eventStageUnlock = 11;

        m_fairyCookieContainer = new GameObject("FairyCookieContainer");
        // Both containers sit at z -360, the same depth RewardAdsWatched gives its effect
        // position.
        m_fairyCookieContainer.transform.SetPositionZ(-360);

        m_cookieObjContainer = new GameObject("CookieObjContainer");
        m_cookieObjContainer.transform.SetPositionZ(-360);

        m_fairyCookiePrefab = Resources.Load("Objects/FairyCookie") as GameObject;
        m_cookieObjPrefab = Resources.Load("Objects/CookieObj") as GameObject;

        // Slot order fixes spawn priority: SpawnFairyCookieOnFairies fills the first free slot, so
        // TypeA gets a cookie before TypeB and TypeC.
        m_attachedFairyCookieType[0] = CREATURE_TYPE.TypeA;
        m_attachedFairyCookieType[1] = CREATURE_TYPE.TypeB;
        m_attachedFairyCookieType[2] = CREATURE_TYPE.TypeC;

        // Timer callback
        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);

        // prestige callback:
        ManagerBase<PrestigeManager>.Instance.m_prestigeStart += OnPrestigeStart;
        ManagerBase<PrestigeManager>.Instance.m_prestigeComplete += OnPrestigeComplete;

        if (m_eventStarted)
        {
            Debug.Log("[EVT_CHRISTMAS] STARTED EVENT");

            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CHRISTMAS_2019"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplayChristmasButtonUI(true, false);
                ManagerBase<StageManagerUI>.Instance.DisplayChristmasIAPButtonUI(true, false);

                // Load restored these flags; InitFairyCookieOnFairies recreates the visual cookie
                // for each attached slot.
                for (int i = 0; i < m_attachedFairyCookieFlag.Length; i++)
                {
                    if (m_attachedFairyCookieFlag[i])
                    {
                        InitFairyCookieOnFairies(m_attachedFairyCookieType[i]);
                    }
                }

                // Starts the watcher that zeroes m_collectedCount once local time reaches
                // m_resetCollectCountTime.
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());

                // Credits the spawns that fell due while the app was closed, then restarts the
                // live countdown with the remaining time.
                GetTimerOnBackground();

                // after relaunched, close chance to show last chance
                m_shownLastChance = false;
            }
            else
            {
                // QuitEvent sets this flag, so the popup shows on each launch until the event is
                // quit.
                if (!m_shownLastChance)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayChristmasMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
                }
            }
        }
        else
        {
            Debug.Log("[EVT_CHRISTMAS] EVENT NOT STARTED");

            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CHRISTMAS_2019"))
            {
                m_unlockChristmasEvent = EventUnlock;

                if (!m_unlockChristmasEvent)
                {
                    // CheckProgress removes this subscription once the unlock condition is met.
                    ManagerBase<PlayerManager>.Instance.m_isProgress += CheckProgress;
                }
                else
                {
                    for (int i = 0; i < m_attachedFairyCookieFlag.Length; i++)
                    {
                        if (m_attachedFairyCookieFlag[i])
                        {
                            InitFairyCookieOnFairies(m_attachedFairyCookieType[i]);
                        }
                    }

                    // With no cookie attached, the timer callback is called directly, so the first
                    // cookie appears and the countdown starts at once.
                    if (NumFairyCookieSpawned == 0)
                        OnTimerEnd();
                }
            }
            else
            {
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// Hides on-screen fairy cookies while prestige runs; OnPrestigeComplete shows the same ones
    /// again, and the slot flags are left unchanged.
    /// </summary>
    private void OnPrestigeStart(PRESTIGE_TYPE type)
    {
        for (int i = 0; i < m_fairyCookieList.Count; i++)
        {
            if (m_fairyCookieList[i].m_isInScreen)
            {
                m_fairyCookieList[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnPrestigeComplete(PRESTIGE_TYPE type)
    {
        for (int i = 0; i < m_fairyCookieList.Count; i++)
        {
            if (m_fairyCookieList[i].m_isInScreen)
            {
                m_fairyCookieList[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Points double per level: level 1 gives 1, level 3 gives 2^2 = 4, and with an ad 4 * 5 = 20.
    /// Any level at or below 1 gives 1.
    /// </summary>
    public int GetCookiePointAmount(int level, bool withAd = false)
    {
        int cookieAmount = 1;
        if (level > 1)
            cookieAmount = (int)Mathf.Pow(2, level - 1);

        if (withAd)
            cookieAmount = cookieAmount * SPAWN_AD;
        return cookieAmount;
    }

    /// <summary>
    /// Gem cost of an upgrade: levels 1 and 2 both cost 100, and level 4 costs 100 * 2^2 = 400.
    /// </summary>
    public int GetGemUpgradeFairyCookieCost(int level)
    {
        int price = 100;
        if (level > 1)
            price = (int)((float)100 * Mathf.Pow(2, level - 2));
        return price;
    }

    /// <summary>
    /// Only raises the level, reports it to analytics, notifies listeners and saves; no cap or cost
    /// is applied here.
    /// </summary>
    public void UpgradeFairyCookie()
    {
        m_cookieLvl += 1;

        ManagerBase<AnalyticsManager>.Instance.UpgradeEventCurrency(m_cookieLvl, "CHRISTMAS_2019");

        m_onUpgradeFairyCookie?.Invoke();


        SaveSystem.SaveGame(false);

    }

    /// <summary>
    /// Resets progress for a fresh event code. SetNextResetCollectTime zeroes m_collectedCount
    /// again once server time syncs, and schedules the next daily reset.
    /// </summary>
    public override void NewStart()
    {
        m_cookiePoints = 0;
        m_collectedCount = 0;
        m_cookieLvl = 1;
        m_eventStarted = false;
        m_shownLastChance = false;

        m_miniChestBought = 0;

        m_christmasChest2018Purchased = false;
        m_christmasStaffChestPurchased = false;

        m_trackedFirstDressComplete = false;

        m_idleCookie = 0;
        for (int i = 0; i < m_attachedFairyCookieFlag.Length; i++)
        {
            m_attachedFairyCookieFlag[i] = false;
        }

        SetNextResetCollectTime();
    }

    /// <summary>
    /// Setting this flag stops InitInternal from showing the main popup on later launches.
    /// </summary>
    public override void QuitEvent()
    {
        m_shownLastChance = true;
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Runs its body at most once per event, because the flag it sets is checked first and is
    /// saved.
    /// </summary>
    public void EnterEventAnalytic()
    {
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterEvent("CHRISTMAS_2019");
            
            m_eventStarted = true;
        }
    }


    /// <summary>
    /// Returns 0 for dresses without an entry.
    /// </summary>
    public int GetFavCount(Dress dress)
    {
        int count = 0;
        if (m_favCountDictionary.ContainsKey(dress))
        {
            count = m_favCountDictionary[dress];
        }

        return count;
    }

    /// <summary>
    /// Contents for each mini chest level; any level outside 1..10 falls back to the level-4
    /// contents.
    /// </summary>
    public ChestShopItem GetMiniChestData()
    {
        ChestShopItem chestShopItem = new ChestShopItem();

        switch (m_miniChestLvl)
        {
            case 1:
                chestShopItem.m_orbQuantity = 5;
                chestShopItem.m_staffQuantity = 1;
                break;
            case 2:
                chestShopItem.m_orbQuantity = 6;
                chestShopItem.m_staffQuantity = 1;
                break;
            case 3:
                chestShopItem.m_orbQuantity = 7;
                chestShopItem.m_staffQuantity = 2;
                break;
            case 4:
                chestShopItem.m_orbQuantity = 8;
                chestShopItem.m_staffQuantity = 2;
                break;
            case 5:
                chestShopItem.m_orbQuantity = 9;
                chestShopItem.m_staffQuantity = 3;
                break;
            case 6:
                chestShopItem.m_orbQuantity = 10;
                chestShopItem.m_staffQuantity = 4;
                break;
            case 7:
                chestShopItem.m_orbQuantity = 11;
                chestShopItem.m_staffQuantity = 4;
                break;
            case 8:
                chestShopItem.m_orbQuantity = 12;
                chestShopItem.m_staffQuantity = 5;
                break;
            case 9:
                chestShopItem.m_orbQuantity = 13;
                chestShopItem.m_staffQuantity = 5;
                break;
            case 10:
                chestShopItem.m_orbQuantity = 14;
                chestShopItem.m_staffQuantity = 5;
                break;
            default:
                chestShopItem.m_orbQuantity = 8;
                chestShopItem.m_staffQuantity = 2;
                break;
        }
        return chestShopItem;
    }

    /// <summary>
    /// The price rises 200 per level: level 1 costs 300, and level 10 costs 300 + 9 * 200 = 2100.
    /// </summary>
    public int GetMiniChestPrice()
    {
        int price = 300 + ((m_miniChestLvl - 1) * 200);
        return price;
    }

    /// <summary>
    /// Grants the chest first, then takes payment. With diamonds the gem shortfall is charged and
    /// all points are spent; without them the price is deducted. Analytics logs the level that was
    /// bought before the level rises, so the next call prices the next level.
    /// </summary>
    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        // The chest is granted before any payment, so its result is ready for the discover popup
        // at the end.
        ChestPurchaseResult chestPurchaseResult = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetMiniChestDiamondPrice, true);

            m_cookiePoints = 0;
        }
        else
        {
            m_cookiePoints -= GetMiniChestPrice();
        }

        // Keeps points at 0 or above whichever way the purchase was paid.
        if (m_cookiePoints < 0)
            m_cookiePoints = 0;

        // completeAnim runs here and is also passed to the discover popup below.
        completeAnim?.Invoke();

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyMiniChest(m_miniChestLvl, "CHRISTMAS_2019");
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteMiniChest(m_miniChestLvl, "CHRISTMAS_2019");
        }

        m_miniChestBought++;
        
        // The level stops at MINI_CHEST_MAX_LVL, so later purchases reuse the top contents and
        // price.
        if (m_miniChestLvl < MINI_CHEST_MAX_LVL)
        {
            m_miniChestLvl++;
        }

        SaveSystem.SaveGame(false);

        ManagerBase<StageManagerUI>.Instance.m_christmasButtonUI.CheckReminder();
        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(chestPurchaseResult, ChestDiscoverUI.CHEST_TYPE.ChristmasBox, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }


    /// <summary>
    /// Uses the same payment rules as BuyMiniChest, with DRESS_COST. The dress is looked up by id
    /// and type in AvatarSettings and granted through AvatarManager.
    /// </summary>
    public void BuyEventDress(int id, DressData.DRESS_TYPE type, bool withDiamond, Callback completeCallback)
    {
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressDiamondPrice, true);
            m_cookiePoints = 0;
        }
        else
        {
            m_cookiePoints -= DRESS_COST;
        }

        if (m_cookiePoints < 0)
            m_cookiePoints = 0;

        DressData dressData = AvatarSettings.Instance.GetDressById(id, type);
        ManagerBase<AvatarManager>.Instance.GetNewDress(dressData.m_id, dressData.m_dressType, true);

        // The flag is saved, so the first-dress analytics event is sent once across sessions.
        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("CHRISTMAS_2019");
            m_trackedFirstDressComplete = true;
        }

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(dressData.m_id, "CHRISTMAS_2019", type);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(dressData.m_id, "CHRISTMAS_2019", type);
        }

        ManagerBase<StageManagerUI>.Instance.m_christmasButtonUI.CheckReminder();
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, type,
            AvatarRewardUI.DISPLAY_TYPE.Obtain, null, StageManagerUI.POP_STYLE.Stack);

        // The callback runs after the reward popup is requested and before the save.
        if (completeCallback != null)
            completeCallback();

        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// A set purchase grants the head and body dresses that share one id. It pays and logs both,
    /// then shows the two reward popups in turn through DisplayBoughtDress.
    /// </summary>
    public void BuyEventDressSet(int id, bool withDiamond, Callback completeCallback)
    {
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressSetDiamondPrice, true);
            m_cookiePoints = 0;
        }
        else
        {
            m_cookiePoints -= DRESS_SET_COST;
        }

        if (m_cookiePoints < 0)
            m_cookiePoints = 0;

        DressData headDressData = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Head);
        DressData bodyDressData = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Body);

        ManagerBase<AvatarManager>.Instance.GetNewDress(headDressData.m_id, headDressData.m_dressType, true);
        ManagerBase<AvatarManager>.Instance.GetNewDress(bodyDressData.m_id, bodyDressData.m_dressType, true);

        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("CHRISTMAS_2019");
            m_trackedFirstDressComplete = true;
        }

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(headDressData.m_id, "CHRISTMAS_2019", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(bodyDressData.m_id, "CHRISTMAS_2019", DressData.DRESS_TYPE.Body);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(headDressData.m_id, "CHRISTMAS_2019", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(bodyDressData.m_id, "CHRISTMAS_2019", DressData.DRESS_TYPE.Body);
        }

        ManagerBase<StageManagerUI>.Instance.m_christmasButtonUI.CheckReminder();

        // Runs as a coroutine so the body popup waits for the head popup's callback; the save
        // below runs before either popup closes.
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(id, completeCallback));

        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Shows the head reward popup, then the body one, each time waiting on the flag that the
    /// popup's callback sets.
    /// </summary>
    IEnumerator DisplayBoughtDress(int id, Callback completeCallback)
    {
        // remember, completeCallback is called before showing the reward UI
        if (completeCallback != null)
            completeCallback();

        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head,
            AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; }, StageManagerUI.POP_STYLE.Stack);

        while (!displayed)
            yield return null;

        // Cleared before the second popup, so the loop waits for the body popup's own callback.
        displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body,
            AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; }, StageManagerUI.POP_STYLE.Stack);

        while (!displayed)
            yield return null;
    }

    /// <summary>
    /// Costs twice the point shortfall, floored at 0. A 700 cost with 450 points gives (700 - 450)
    /// * 2 = 500; with 800 points it gives 0.
    /// </summary>
    public int GetBuyNowDiamondCost(int camPointCost)
    {
        int buyNowPrice = camPointCost - m_cookiePoints;
        buyNowPrice *= 2;

        if (buyNowPrice < 0)
            buyNowPrice = 0;

        return buyNowPrice;
    }

    /// <summary>
    /// Starts a countdown only if a slot is free and none is running. The interval is 15 s until
    /// the count passes 49, then 15 + (count - 49) s, clamped to 60: at count 60 it is 15 + 11 = 26
    /// s, and from count 94 it is 60 s.
    /// </summary>
    private void InitTimer()
    {
        if (!CanSpawnFairyCookie)
            return;

        if (m_spawnTimer.CountDownStarted)
            return;

        float outTime = COOKIE_SPAWN_BASETIME;
        if (m_collectedCount > 49)
        {
            outTime += (m_collectedCount + 1 - 50);
            outTime = Mathf.Clamp(outTime, COOKIE_SPAWN_BASETIME, 60);
        }

        // Stamps the start time, so GetTimerOnBackground can measure the offline time after a
        // relaunch.
        m_lastClaimedFairyCookie = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        m_spawnTimer.SetOutTime(outTime);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Replays missed spawns: each empty slot spawns a cookie if the elapsed time covers one
    /// interval, and that interval is then subtracted. For example, 40 s elapsed with 15 s
    /// intervals and three empty slots spawns two cookies and leaves 10 s, so the timer restarts
    /// with 15 - 10 = 5 s.
    /// </summary>
    private void GetTimerOnBackground()
    {
        if (!CanSpawnFairyCookie)
            return;

        TimeSpan time = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_lastClaimedFairyCookie;
        float elapsedTime = (float)time.TotalSeconds;

        for (int i = 0; i < m_attachedFairyCookieFlag.Length; i++)
        {
            if (!m_attachedFairyCookieFlag[i])
            {
                // Recomputed for each slot because each spawn increments m_collectedCount, which
                // can lengthen the next interval.
                float outTime = COOKIE_SPAWN_BASETIME;
                if (m_collectedCount > 49)
                {
                    outTime += (m_collectedCount + 1 - 50);
                    outTime = Mathf.Clamp(outTime, COOKIE_SPAWN_BASETIME, 60);
                }
                
                if (elapsedTime >= outTime)
                {
                    SpawnFairyCookieOnFairies();
                    elapsedTime -= outTime;
                }
            }
        }

        if (CanSpawnFairyCookie)
        {
            float remainingTime = COOKIE_SPAWN_BASETIME;
            if (m_collectedCount > 49)
            {
                remainingTime += (m_collectedCount + 1 - 50);
                remainingTime = Mathf.Clamp(remainingTime, COOKIE_SPAWN_BASETIME, 60);
            }
            // Clamped at 0, so a long absence gives a zero-length countdown rather than a negative
            // one.
            remainingTime = Mathf.Max(remainingTime - elapsedTime, 0f);

            m_spawnTimer.SetOutTime(remainingTime);
            m_spawnTimer.Start();
        }
    }

    /// <summary>
    /// Called when the countdown completes. It returns early if the event is no longer active or
    /// every slot is full. Otherwise the next countdown starts before the spawn, and during
    /// prestige the countdown still restarts but no cookie spawns.
    /// </summary>
    private void OnTimerEnd()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2019"))
        {
            return;
        }

        if (!CanSpawnFairyCookie)
            return;

        InitTimer();

        if (ManagerBase<PrestigeManager>.Instance.isPrestiging)
            return;

        SpawnFairyCookieOnFairies();

        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Restore path: marks the slot for this fairy type as attached and plays a pooled cookie
    /// there, without counting it in m_collectedCount.
    /// </summary>
    private void InitFairyCookieOnFairies(CREATURE_TYPE type)
    {
        for (int i = 0; i < m_attachedFairyCookieType.Length; i++)
        {
            if (m_attachedFairyCookieType[i] == type)
            {
                m_attachedFairyCookieFlag[i] = true;

                FairyCookie fairyCookie = SpawnFairyCookie();
                fairyCookie.Play(type);

                break;
            }
        }
    }

    /// <summary>
    /// Fills only the first free slot per call and counts it in m_collectedCount; it does nothing
    /// when every slot is full.
    /// </summary>
    private void SpawnFairyCookieOnFairies()
    {
        CREATURE_TYPE spawnFairy = CREATURE_TYPE.None;
        for (int i = 0; i < m_attachedFairyCookieFlag.Length; i++)
        {
            if (!m_attachedFairyCookieFlag[i])
            {
                spawnFairy = m_attachedFairyCookieType[i];

                m_attachedFairyCookieFlag[i] = true;

                FairyCookie fairyCookie = SpawnFairyCookie();
                fairyCookie.Play(spawnFairy);

                m_collectedCount++;

                break;
            }
        }
    }

    /// <summary>
    /// Frees the slot matching the cookie's fairy type and puts the cookie back under the
    /// container; the cookie's own m_isInScreen decides when the pool can reuse it.
    /// </summary>
    private void DespawnFairyCookieFromFairies(FairyCookie cookie)
    {
        for (int i = 0; i < m_attachedFairyCookieType.Length; i++)
        {
            if (m_attachedFairyCookieType[i] == cookie.m_fairyType)
            {
                m_attachedFairyCookieFlag[i] = false;
                cookie.transform.parent = m_fairyCookieContainer.transform;
                break;
            }
        }
    }

    /// <summary>
    /// Progress handler used before the event unlocks: on the first tick where EventUnlock holds,
    /// it spawns one cookie and unsubscribes itself.
    /// </summary>
    private void CheckProgress()
    {
        if (!m_unlockChristmasEvent && EventUnlock)
        {
            m_unlockChristmasEvent = true;

            SpawnFairyCookieOnFairies();

            ManagerBase<PlayerManager>.Instance.m_isProgress -= CheckProgress;
        }
    }

    /// <summary>
    /// Credits the points. The first collection starts the event: it records analytics, starts the
    /// daily reset watcher and stamps the idle-cookie time. It then refreshes the reminder,
    /// restarts the spawn countdown if none is running, and saves.
    /// </summary>
    void CollectCookieObj(int count)
    {
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
            m_lastSpawnedIdleCookie = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        }

        m_cookiePoints += count;
        ManagerBase<StageManagerUI>.Instance.m_christmasButtonUI.CheckReminder();

        InitTimer();
        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Pays out from the ads UI. At level 3, watching gives 20 points and 20 effects, and declining
    /// gives 4 and 4. The effect count is then capped by SpawnCookieObjRoutine.
    /// </summary>
    public void RewardAdsWatched(CREATURE_TYPE type, bool watchAds)
    {
        int cookieAmount = 1;
        Vector3 fairyPosition = ManagerBase<PlayerManager>.Instance.GetFairy(type).transform.position;
        // Moves the effects to the same z depth as the containers.
        fairyPosition.z = -360;

        int intialNormalCookieAmount = GetCookiePointAmount(m_cookieLvl);
        cookieAmount = GetCookiePointAmount(m_cookieLvl, watchAds);
        CollectCookieObj(cookieAmount);
        if (watchAds)
        {
            GameSystem.RunStaticClassCoroutine(SpawnCookieObjRoutine(cookieAmount, fairyPosition));
        }
        else
        {
            GameSystem.RunStaticClassCoroutine(SpawnCookieObjRoutine(intialNormalCookieAmount, fairyPosition));
        }
    }

    /// <summary>
    /// The slot is freed first, so the countdown can refill it. Before the event starts, a click
    /// shows the intro overlay and pays without effects. After that, clicks one to four pay with an
    /// effect burst, and the fifth opens the ads UI instead of paying.
    /// </summary>
    public void OnClickFairyCookie(FairyCookie fairyCookie)
    {
        int cookieAmount = 1;

        // set current cookie being clicked
        m_currFairyCookieClicked = fairyCookie;

        m_clickedCount++;

        DespawnFairyCookieFromFairies(m_currFairyCookieClicked);
        m_currFairyCookieClicked = null;

        if (!m_eventStarted)
        {
            cookieAmount = GetCookiePointAmount(m_cookieLvl);
            ManagerBase<StageManagerUI>.Instance.DisplayChristmasIntroOverlay();
            CollectCookieObj(cookieAmount);
        }
        else
        {
            if (m_clickedCount < 5)
            {
                cookieAmount = GetCookiePointAmount(m_cookieLvl);

                GameSystem.RunStaticClassCoroutine(SpawnCookieObjRoutine(cookieAmount, fairyCookie.transform.position));

                CollectCookieObj(cookieAmount);
            }
            else
            {
                // if clickedCount has achieved 5 times, reset to 0
                m_clickedCount = 0;

                ManagerBase<StageManagerUI>.Instance.DisplayChristmasAdsUI(fairyCookie.m_fairyType, StageManagerUI.POP_STYLE.Stack);
            }            
        }
    }

    /// <summary>
    /// Spawns one effect every 0.075 s, capped at 32, so a 64-point payout shows 32 effects over
    /// 2.4 s.
    /// </summary>
    IEnumerator SpawnCookieObjRoutine(int num, Vector3 pos)
    {
        if (num > 32)
            num = 32;
        for (int i = 0; i < num; i++)
        {
            SpawnCookieObject(pos);
            yield return new WaitForSeconds(0.075f);
        }
    }

    /// <summary>
    /// Reuses the first pooled cookie that is not on screen. If none is free, it instantiates one
    /// under the container, calls Init with this event and adds it to the pool.
    /// </summary>
    FairyCookie SpawnFairyCookie()
    {
        FairyCookie fairyCookie = null;
        for (int i = 0; i < m_fairyCookieList.Count; i++)
        {
            if (!m_fairyCookieList[i].m_isInScreen)
            {
                fairyCookie = m_fairyCookieList[i];
                break;
            }
        }

        if (fairyCookie == null)
        {
            GameObject go = GameObject.Instantiate(m_fairyCookiePrefab, m_fairyCookieContainer.transform);
            go.transform.localPosition = Vector3.zero;
            FairyCookie script = go.GetComponent<FairyCookie>();
            fairyCookie = script;

            fairyCookie.Init(this);
            m_fairyCookieList.Add(fairyCookie);
        }

        return fairyCookie;
    }

    /// <summary>
    /// Pools effects the same way, keyed on activeSelf; only x and y are set, so z is left as it
    /// is.
    /// </summary>
    public CookieObj SpawnCookieObject(Vector3 pos)
    {
        CookieObj cookieObj = null;
        for (int i = 0; i < m_cookieObjList.Count; i++)
        {
            if (!m_cookieObjList[i].gameObject.activeSelf)
            {
                cookieObj = m_cookieObjList[i];
                break;
            }
        }

        if (cookieObj == null)
        {
            GameObject go = GameObject.Instantiate(m_cookieObjPrefab, m_cookieObjContainer.transform);
            CookieObj script = go.GetComponent<CookieObj>();
            cookieObj = script;

            m_cookieObjList.Add(cookieObj);
        }

        cookieObj.transform.SetPositionXY(pos.x, pos.y);

        cookieObj.Play();

        return cookieObj;
    }

    /// <summary>
    /// Waits for server time sync, then checks each frame until local time reaches
    /// m_resetCollectCountTime. At that point SetNextResetCollectTime zeroes the count and starts a
    /// new watcher, and this one ends.
    /// </summary>
    IEnumerator UpdateResetCountTime()
    {
        while (true)
        {
            if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }

            DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
            int result = DateTime.Compare(tzDate, m_resetCollectCountTime);
            if (result >= 0)
            {
                SetNextResetCollectTime();
                break;
            }
            yield return null;
        }
    }

    public void PurchaseIAPBundle()
    {
        m_christmasChest2018Purchased = true;
        SaveSystem.SaveGame(true);

    }


    public void PurchaseIAPStaffChest()
    {
        m_christmasStaffChestPurchased = true;
        SaveSystem.SaveGame(true);
    }


    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    /// <summary>
    /// The next reset is local midnight of the following day: at 15:30 on day D it becomes 00:00 on
    /// day D+1. The save runs once the loop exits after sync.
    /// </summary>
    IEnumerator SetNextResetCollectTimeRoutine()
    {
        while (true)
        {
            if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }

            var tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
            m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);

            Debug.Log("next reset: " + m_resetCollectCountTime);

            m_collectedCount = 0;
            // Chains the next watcher, so the daily reset keeps repeating while the game is open.
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
            break;
        }

        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Copies each persisted field into EventLoadSaveData and serializes it. The fairy-type mapping
    /// and the object pools are not saved; InitInternal rebuilds them.
    /// </summary>
    public override string GetSave()
    {
        EventLoadSaveData saveData = new EventLoadSaveData();
        saveData.m_eventCode = m_eventCode;
        saveData.m_cookiePoints = m_cookiePoints;
        saveData.m_eventStarted = m_eventStarted;
        saveData.m_collectCount = m_collectedCount;
        saveData.m_cookieLvl = m_cookieLvl;
        saveData.m_miniChestLvl = m_miniChestLvl;
        saveData.m_miniChestBought = m_miniChestBought;

        saveData.m_idleCookie = m_idleCookie;
        for (int i = 0; i < m_attachedFairyCookieFlag.Length; i++)
        {
            saveData.m_attachedFairyCookieFlag[i] = m_attachedFairyCookieFlag[i];
        }

        saveData.m_lastClaimedFairyCookie = m_lastClaimedFairyCookie;
        saveData.m_lastClaimedIdleCookie = m_lastSpawnedIdleCookie;
        saveData.m_resetCollectCountTime = m_resetCollectCountTime;
        saveData.m_shownLastChance = m_shownLastChance;

        saveData.m_christmasChest2018Purchased = m_christmasChest2018Purchased;
        saveData.m_christmasStaffChestPurchased = m_christmasStaffChestPurchased;

        saveData.m_trackedFirstDressComplete = m_trackedFirstDressComplete;

        string saveString = JsonConvert.SerializeObject(saveData);

        return saveString;
    }

    /// <summary>
    /// Restores state only when the saved event code matches; otherwise NewStart resets progress.
    /// InitInternal branches on the m_eventStarted and slot flags restored here.
    /// </summary>
    public override void Load(string loadData)
    {
        EventLoadSaveData saveData = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);

        if (saveData.m_eventCode != m_eventCode)
        {
            NewStart();
            return;
        }

        m_eventCode = saveData.m_eventCode;
        m_cookiePoints = saveData.m_cookiePoints;
        m_eventStarted = saveData.m_eventStarted;
        m_collectedCount = saveData.m_collectCount;
        m_cookieLvl = saveData.m_cookieLvl;
        m_miniChestLvl = saveData.m_miniChestLvl;
        m_miniChestBought = saveData.m_miniChestBought;

        m_idleCookie = saveData.m_idleCookie;

        m_lastClaimedFairyCookie = saveData.m_lastClaimedFairyCookie;
        m_lastSpawnedIdleCookie = saveData.m_lastClaimedIdleCookie;
        m_resetCollectCountTime = saveData.m_resetCollectCountTime;
        m_shownLastChance = saveData.m_shownLastChance;

        m_christmasChest2018Purchased = saveData.m_christmasChest2018Purchased;
        m_christmasStaffChestPurchased = saveData.m_christmasStaffChestPurchased;

        m_trackedFirstDressComplete = saveData.m_trackedFirstDressComplete;

        for (int i = 0; i < saveData.m_attachedFairyCookieFlag.Length; i++)
        {
            // Stops at the shorter of the two arrays, so a save with more flags cannot index past
            // the three slots.
            if (i > m_attachedFairyCookieFlag.Length - 1)
                break;
            m_attachedFairyCookieFlag[i] = saveData.m_attachedFairyCookieFlag[i];
        }
    }
}
