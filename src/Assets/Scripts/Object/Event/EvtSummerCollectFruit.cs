/*
 * Runs a summer token event in which a countdown spawns a clickable bird, and clicking it or
 * watching an ad credits tokens through CollectToken, which restarts the countdown. Tokens are
 * spent on a dress set, a mini chest whose level rises with each purchase, rarity-priced guild
 * materials with per-item caps, or converted into light seeds. A coroutine chain resets the daily
 * collection count at local midnight, and that count lengthens the spawn delay. GetSave and Load
 * move state through EventLoadSaveData as JSON. InitInternal branches on the loaded m_eventStarted
 * and m_tokenBirdOutTime to resume spawning, show the last-chance popup or quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

public class EvtSummerCollectFruit : EventMission
{
    /// <summary>
    /// Plain snapshot of the event state, with obscured values stored as ints and bools and
    /// materials reduced to id-to-bought-count pairs; token and chest levels default to 1, so a
    /// save lacking them loads at level 1.
    /// </summary>
    public class EventLoadSaveData
    {
        public string m_eventCode;
        public int m_tokenPoints;
        public int m_tokenCount;
        public int m_miniChestBought;
        public bool m_eventStarted;
        public bool m_shownLastChance;
        public DateTime m_resetCollectCountTime;
        public DateTime m_tokenSpawnOutTime;

        public bool m_eventBundlePurchased;
        public bool m_eventStaffChestPurchased;
        public bool m_trackedFirstDressComplete;

        public int m_tokenLevel = 1;

        public int m_miniChestLvl = 1;

        /// <summary>
        /// Holds only the bought count per material id; the material data and prices are rebuilt by
        /// InitMaterialData when loading.
        /// </summary>
        public Dictionary<int, int> m_materialPurchaseDataDict = new Dictionary<int, int>();
    }

    /// <summary>
    /// Load compares the saved event code against this one to choose between restoring the save and
    /// starting fresh.
    /// </summary>
    public EvtSummerCollectFruit(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    public const float UPDATE_INTERVAL = 90f;

    //Save & Load Data
    public ObscuredInt m_tokenPoints;
    /// <summary>
    /// Counts collections since the last daily reset, not tokens: CollectToken adds 1 per call
    /// whatever amount it credits, and InitTimer uses this count to lengthen the spawn delay.
    /// </summary>
    public ObscuredInt m_tokenCollected;

    //Upgrade chest
    public ObscuredInt m_tokenLevel = 1;

    /// <summary>
    /// Ranges from 1 to MiniChestMaxLvl and selects both the chest contents and its price;
    /// BuyMiniChest raises it after each purchase until the cap.
    /// </summary>
    public ObscuredInt m_miniChestLvl = 1;

    /// <summary>
    /// Running total of mini chests bought, kept only for the save.
    /// </summary>
    public int m_miniChestBought;

    public ObscuredBool m_eventBundlePurchased;
    public ObscuredBool m_eventStaffChestPurchased;

    /// <summary>
    /// Lets the first-dress analytics event fire once per save.
    /// </summary>
    public bool m_trackedFirstDressComplete = false;

      // Materials Shop
    public Dictionary<int, EventMaterialBought> m_materialPurchaseDataDict = new Dictionary<int, EventMaterialBought>();

    private GameObject m_tokenBirdPrefab;
    private GameObject m_tokenBirdContainer;

    /// <summary>
    /// Bird pool: SpawnTokenBird reuses the first bird not on screen before instantiating a new
    /// one.
    /// </summary>
    private List<SummerDayBird> m_tokenBirdList = new List<SummerDayBird>();

    private GameObject m_tokenObjPrefab;
    private GameObject m_tokenObjContainer;

    /// <summary>
    /// Token pool: SpawnTokenObject reuses the first inactive token object before instantiating a
    /// new one.
    /// </summary>
    private List<SummerDayToken> m_tokenObjList = new List<SummerDayToken>();

    /// <summary>
    /// Local midnight after which the daily collection count is zeroed.
    /// </summary>
    private DateTime m_resetCollectCountTime;

    /// <summary>
    /// Server UTC moment the next bird is due; saved so a restart can resume the countdown or spawn
    /// at once.
    /// </summary>
    private DateTime m_tokenBirdOutTime;
    private TimerCooldown m_spawnTimer;
    /// <summary>
    /// Cached unlock state, so CheckProgress spawns the first bird only when unlocking actually
    /// happens.
    /// </summary>
    private bool m_unlockEvent = false;
    /// <summary>
    /// Set by SpawnTokenBird and cleared by CollectToken; while set, both InitTimer overloads
    /// return early, so only one bird is pending at a time.
    /// </summary>
    private bool m_tokenInScreen = false;
    /// <summary>
    /// Set by QuitEvent and cleared by InitInternal while the event is in its active window; gates
    /// the last-chance popup after the event ends.
    /// </summary>
    public bool m_shownLastChance;

    /// <summary>
    /// Counts bird spawns since the last ad offer; OnClickBird offers the ad once it reaches
    /// SpawnAdEveryTokenClaim and then resets it.
    /// </summary>
    public int m_spawnTokenTimes = 0;//Rewarkded Ads Spawn After X times
    public event Action m_updateUI;

    /// <summary>
    /// m_onUpgradeToken is raised by UpgradeTokenLevel; m_onTokenUpdate is raised only from
    /// AddTokenPoint, not from CollectToken or the dress and chest purchases.
    /// </summary>
    public event Action m_onUpgradeToken;
    public event Action m_onTokenUpdate;

    /// <summary>
    /// Unlocked by any prestige or by reaching m_eventStageUnlock, which InitInternal sets to stage
    /// 11.
    /// </summary>
    public bool EventUnlock
    {
        get
        {
            return (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0
                || ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock;
        }
    }

    public int SpawnAdEveryTokenClaim
    {
        get
        { 
            return 5;
        }
    }

    public int MiniChestMaxLvl
    {
        get
        {
            return 10;
        }
    }

    /// <summary>
    /// Uses equality, and UpgradeTokenLevel has no cap of its own, so callers must check this
    /// before upgrading.
    /// </summary>
    public bool IsMaxTokenLvl
    {
        get
        {
			return (int)m_tokenLevel == 5;
        }
    }
    
    /// <summary>
    /// Uses &gt;=, so a loaded level above the cap still counts as maxed.
    /// </summary>
    public bool IsMaxMiniChestLvl
    {
        get
        {
            return (int)m_miniChestLvl >= MiniChestMaxLvl;
        }
    }

    /// <summary>
    /// Counts as owned if either the head or the body of dress 83 is owned.
    /// </summary>
    public bool IsIapDressPurchased
    {
        get
        {
            int dressID = 83;

            AvatarManager avatarManager = ManagerBase<AvatarManager>.Instance;

			return avatarManager.IsOwnedDress(dressID, DressData.DRESS_TYPE.Head)
				|| avatarManager.IsOwnedDress(dressID, DressData.DRESS_TYPE.Body);
        }
    }

    /// <summary>
    /// Requires both head and body of every listed dress and returns false at the first id missing
    /// either part.
    /// </summary>
    public bool IsAllDressPurchased
    {
        get
        {
            int[] ids = { 84 };
            AvatarManager avatarManager = ManagerBase<AvatarManager>.Instance;

            for (int i = 0; i < ids.Length; i++)
            {
                bool bought = avatarManager.IsOwnedDress(ids[i], DressData.DRESS_TYPE.Head) && 
                    avatarManager.IsOwnedDress(ids[i], DressData.DRESS_TYPE.Body);

                if (!bought)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public int DressSetTokenCost
    {
        get
        {
            return 500;
        }
    }

    /// <summary>
    /// Diamonds needed to cover the token shortfall, e.g. 320 tokens gives 500 - 320 = 180; it
    /// reaches zero or below once the balance covers the cost.
    /// </summary>
    public int GetDressSetDiamondPrice
    {
        get
        {
            return DressSetTokenCost - (int)m_tokenPoints;
        }
    }

    /// <summary>
    /// Same shortfall rule for the current chest level, e.g. level 3 costs 900, so 400 tokens gives
    /// 500.
    /// </summary>
    public int GetMiniChestDiamondPrice
    {
        get
        {
            return GetMiniChestPrice() - (int)m_tokenPoints;
        }
    }

    /// <summary>
    /// Rarity token prices, read by GetMaterialTokenPrice and copied into entries by
    /// InitMaterialData.
    /// </summary>
    public int EpicMaterialTokenPrice
    {
        get
        {
            
            return 75;
        }
    }

    public int RareMaterialTokenPrice
    {
        get
        {
            
            return 20;
        }
    }

    public int NormalMaterialTokenPrice
    {
        get
        {
            
            return 3;
        }
    }

    /// <summary>
    /// Per-material purchase caps by rarity, read through GetMaxMaterialStockCount.
    /// </summary>
    public int MaxEpicMaterialStockCount
    {
        get
        {
            return 2;
        }
    }

    public int MaxRareMaterialStockCount
    {
        get
        {
            return 8;
        }
    }

    public int MaxNormalMaterialStockCount
    {
        get
        {
            return 100;
        }
    }

    /// <summary>
    /// 25 light seeds per token, e.g. 40 tokens convert to 1000.
    /// </summary>
    public ObscuredInt ConvertedLightSeed
    {
        get
        {
            return (int)m_tokenPoints * 25;
        }
    }

    /// <summary>
    /// Applied in GetTokenAmount for ad rewards, e.g. level 3 gives 4 * 5 = 20 tokens.
    /// </summary>
    public int WatchAdsMultiplier
    {
        get
        {
            return 5;
        }
    }

    /// <summary>
    /// Shows the popup and credits the seeds before zeroing the balance; ConvertedLightSeed reads
    /// m_tokenPoints, so zeroing first would award nothing.
    /// </summary>
    public void ConvertLightSeed ()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayLightSeedDiscoverPopUp((int)ConvertedLightSeed, StageManagerUI.POP_STYLE.Stack);
        ManagerBase<GuildManager>.Instance.AddLightSeed((int)ConvertedLightSeed, true);

        m_tokenPoints = 0;
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Prices by the material's rarity; any rarity other than the three handled leaves the price at
    /// 0.
    /// </summary>
    public int GetMaterialTokenPrice(int matID)
    {
        GuildMaterial mat = ManagerBase<GuildManager>.Instance.GetMaterial(matID);

        int price = 0;

        switch (mat.m_data.m_rarity)
        {            
            case MaterialData.RARITY.Epic:
                {
                    price = EpicMaterialTokenPrice;
                }
                break;
            case MaterialData.RARITY.Rare:
                {
                    price = RareMaterialTokenPrice;
                }
                break;
            case MaterialData.RARITY.Normal:
                {
                    price = NormalMaterialTokenPrice;
                }
                break;
        }
        return price;

    }

    /// <summary>
    /// Same rarity switch as the price lookup; an unhandled rarity gives a cap of 0.
    /// </summary>
    public int GetMaxMaterialStockCount(int matID)
    {
        GuildMaterial mat = ManagerBase<GuildManager>.Instance.GetMaterial(matID);

        int MaxCount = 0;

        switch (mat.m_data.m_rarity)
        {
            case MaterialData.RARITY.Epic:
                {
                    MaxCount = MaxEpicMaterialStockCount;
                }
                break;
            case MaterialData.RARITY.Rare:
                {
                    MaxCount = MaxRareMaterialStockCount;
                }
                break;
            case MaterialData.RARITY.Normal:
                {
                    MaxCount = MaxNormalMaterialStockCount;
                }
                break;
        }
        return MaxCount;
    }

    /// <summary>
    /// Cap minus bought, floored at 0, e.g. a Rare with 5 bought leaves 3 and with 10 bought leaves
    /// 0; an id with no entry gets the full cap.
    /// </summary>
    public int GetRemainingMaterialCount(int matID)
    {
        if(m_materialPurchaseDataDict.TryGetValue(matID, out EventMaterialBought data))
        {
            int reminder = GetMaxMaterialStockCount(matID) - data.m_bought;            

            reminder = Mathf.Max(0, reminder);

            return reminder;
        }

        return GetMaxMaterialStockCount(matID);
    }

    /// <summary>
    /// Plain balance check against the fixed dress cost; ownership is checked separately by callers
    /// such as CheckForReminder.
    /// </summary>
    public bool CanClaimEventDressSet
    {
        get
        {
            return (int)m_tokenPoints >= DressSetTokenCost;
        }
    }

    public bool CanClaimMiniChest
    {
        get
        {
            return (int)m_tokenPoints >= GetMiniChestPrice();
        }
    }

    /// <summary>
    /// Builds the timer, containers and prefabs, then decides by start state and event window
    /// whether to resume bird spawning, show the last-chance UI, wait for unlock or quit.
    /// </summary>
    protected override void InitInternal()
    {
        m_spawnTimer = new TimerCooldown(false, false);

        m_eventStageUnlock = 11;

        m_tokenBirdContainer = new GameObject("SummerDayBirdContainer");
        // Both containers sit at z -360, the same depth RewardAdsWatched gives its token spawn
        // position.
        m_tokenBirdContainer.transform.SetPositionZ(-360f);

        m_tokenObjContainer = new GameObject("SummerDayTokenObjContainer");
        m_tokenObjContainer.transform.SetPositionZ(-360f);

        m_tokenBirdPrefab = Resources.Load("Objects/SummerDayBird") as GameObject;
        m_tokenObjPrefab = Resources.Load("Objects/SummerDayToken") as GameObject;

        // Each completed countdown calls OnTimerEnd, which spawns the next bird.
        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);

        // If Event has started
        if (m_eventStarted)
        {
            Debug.Log("[EVT_SUMMERDAY2020] STARTED EVENT");

            // Inside the active window the button is shown and spawning resumes; otherwise the
            // event is in its grace period and only the last-chance UI applies.
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("SUMMER_2020"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplaySummerDayButtonUI(true, false);

                // A due time already passed, including while the game was closed, spawns a bird at
                // once.
                if (MonoSingleton<TimeManager>.Instance.ServerUtcTime.CompareTo(m_tokenBirdOutTime) >= 0)
                {
                    OnTimerEnd();
                }
                else
                {
                    TimeSpan difference = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_tokenBirdOutTime;
                    InitTimer((float)difference.TotalSeconds);
                }

                // Starts the midnight watcher that resets the daily collection count.
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());

                // Clearing this lets the last-chance popup show once the event leaves its active
                // window.
                m_shownLastChance = false;
            }
            else
            { 
                // In the grace period the popup opens only when not prestiging, otherwise just the
                // button is shown; once QuitEvent has set the flag neither appears.
                if(!m_shownLastChance && !ManagerBase<PrestigeManager>.Instance.isPrestiging)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplaySummerDayMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
                }
                else if(!m_shownLastChance)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplaySummerDayButtonUI(true, false);
                }
            }

            // Refreshes the button's reminder badge from the loaded balance.
            CheckForReminder();
        }
        // If event not started
        else
        {        
            Debug.Log("[EVT_SUMMERDAY2020] EVENT NOT STARTED");

            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("SUMMER_2020"))
            {                
                // Caches the unlock state so CheckProgress can detect the moment it changes.
                m_unlockEvent = EventUnlock;

                // The Event isn't unlock
                if (!m_unlockEvent)
                {
                    // Subscribes to player progress so the first bird spawns as soon as the unlock
                    // condition is met.
                    ManagerBase<PlayerManager>.Instance.m_isProgress += CheckProgress;
                }
                else
                {
                    // Unlocked but never entered: starts the countdown, and the first bird click
                    // starts the event.
                    InitTimer();
                }
            }
            // End event
            else
            {
                // The event ended before the player ever entered it, so the button is hidden.
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// Adds one zero-bought entry for every material of each rarity with its token price;
    /// Dictionary.Add throws on an existing key, so the dictionary must not yet hold these ids.
    /// </summary>
    void InitMaterialData()
    {
        List<MaterialData> epicMaterials = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Epic);
        for (int i = 0; i < epicMaterials.Count; i++)
        {
            EventMaterialBought newData = new EventMaterialBought();
            newData.m_matData = epicMaterials[i];
          
            newData.m_price = EpicMaterialTokenPrice;
            newData.m_bought = 0;
            m_materialPurchaseDataDict.Add(epicMaterials[i].m_id, newData);
        }

        List<MaterialData> rareMaterials = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Rare);
        for (int i = 0; i < rareMaterials.Count; i++)
        {
            EventMaterialBought newData = new EventMaterialBought();
            newData.m_matData = rareMaterials[i];
           
            newData.m_bought = 0;
            newData.m_price = RareMaterialTokenPrice;
            m_materialPurchaseDataDict.Add(rareMaterials[i].m_id, newData);
        }

        List<MaterialData> normalMaterials = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Normal);
        for (int i = 0; i < normalMaterials.Count; i++)
        {
            EventMaterialBought newData = new EventMaterialBought();
            newData.m_matData = normalMaterials[i];
            newData.m_bought = 0;
            newData.m_price = NormalMaterialTokenPrice;
            m_materialPurchaseDataDict.Add(normalMaterials[i].m_id, newData);
        }
    }

    /// <summary>
    /// Copies the entries into a new list in the dictionary's enumeration order.
    /// </summary>
    public List<EventMaterialBought> GetEventMaterialBoughtList()
    {
        List<EventMaterialBought> list = new List<EventMaterialBought>();
        foreach(KeyValuePair<int, EventMaterialBought> data in m_materialPurchaseDataDict)
        {
            list.Add(data.Value);
        }
        return list;
    }

    /// <summary>
    /// Doubles per level, 2^(level-1): level 1 or below gives 1, level 4 gives 8, and with an ad 8
    /// * 5 = 40.
    /// </summary>
    public int GetTokenAmount(int level, bool withAd = false)
    {
        int amount = 1;
        if (level > 1)
        {
            amount = (int)Mathf.Pow(2, level - 1);
        }

        if (withAd)
        {       
            amount *= WatchAdsMultiplier;
        }

        return amount;
    }

    /// <summary>
    /// 100 for level 1 or below, then 100 * 2^(level-2): level 2 gives 100, level 3 gives 200,
    /// level 5 gives 800.
    /// </summary>
    public int GetGemUpgradePacketLevel(int level)
    {
        int amount = 100;
        if (level > 1)
        {
            amount = (int)(100 * Mathf.Pow(2, level - 2));
        }

        return amount;
    }

    /// <summary>
    /// A negative argument spends tokens; the balance is floored at 0 and listeners are notified.
    /// </summary>
    public void AddTokenPoint(int tokenPoints)
    {
        m_tokenPoints += tokenPoints;

        if((int)m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }

        m_onTokenUpdate?.Invoke();
    }

    /// <summary>
    /// Records the bought quantity, creating an entry for an unknown id, then charges rarity price
    /// times quantity through AddTokenPoint; stock and balance are not checked here, so callers
    /// must check GetRemainingMaterialCount and the balance first.
    /// </summary>
    public void PurchaseMaterial(int matID, int quantity)
    {
        if(m_materialPurchaseDataDict.TryGetValue(matID, out EventMaterialBought data))
        {
            data.m_bought += quantity;
            // Reassigning the entry keeps the change whether EventMaterialBought is a class or a
            // struct.
            m_materialPurchaseDataDict[matID] = data;
        }
        else
        {
            MaterialData matData = MaterialDataSettings.Instance.GetMaterialById(matID);
            data = new EventMaterialBought();
            data.m_matData = matData;
            data.m_bought += quantity;
            m_materialPurchaseDataDict.Add(matID, data);
        }

        // The charge comes from the rarity price, not the entry's stored m_price.
        int price = GetMaterialTokenPrice(matID) * quantity;

        AddTokenPoint(-price);
    }

    /// <summary>
    /// The badge lights if an unowned dress set is affordable, a mini chest is affordable, or the
    /// event is past its active window.
    /// </summary>
    public void CheckForReminder()
    {
        bool remindUser = false;

        if (!IsAllDressPurchased && CanClaimEventDressSet)
        {
            remindUser = true;
        }

        if (CanClaimMiniChest)
        {
            remindUser = true;
        }

        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("SUMMER_2020"))
        {
            remindUser = true;
        }

        if (remindUser)
        {
            ManagerBase<StageManagerUI>.Instance.m_summerDayButtonUI.ActivateReminder(true);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.m_summerDayButtonUI.ActivateReminder(false);
        }
    }

    /// <summary>
    /// Same formula as GetGemUpgradePacketLevel, e.g. level 4 costs 100 * 2^2 = 400.
    /// </summary>
    public int GetGemUpgradeTokenCost(int level)
    {
        int amount = 100;
        if (level > 1)
        {
            amount = (int)(100 * Mathf.Pow(2, level - 2));
        }

        return amount;
    }    

    /// <summary>
    /// Raises the level without a cap, reports it to analytics, notifies listeners and saves.
    /// </summary>
    public void UpgradeTokenLevel()
    {
        m_tokenLevel++;

        ManagerBase<AnalyticsManager>.Instance.UpgradeEventCurrency(m_tokenLevel, "SUMMER_2020");

        m_onUpgradeToken?.Invoke();

        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Resets balance, counters, token level and flags, rebuilds the material table and schedules
    /// the next daily reset.
    /// </summary>
    public override void NewStart()
    {
        m_tokenPoints = 0;
        m_tokenCollected = 0;

        m_tokenLevel = 1;

        m_eventStarted = false;
        m_shownLastChance = false;

        m_eventBundlePurchased = false;
        m_eventStaffChestPurchased = false;

        InitMaterialData();

        SetNextResetCollectTime();
    }

    /// <summary>
    /// Hides the button and marks the last chance as shown so InitInternal will not reopen the
    /// popup.
    /// </summary>
    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplaySummerDayButtonUI(false, false);

        m_shownLastChance = true;

        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Sends the enter-event analytic once and marks the event started, which changes how
    /// InitInternal and OnClickBird behave.
    /// </summary>
    public void EnterEventAnalytic()
    {
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterEvent("SUMMER_2020");
            m_eventStarted = true;
        }
    }

    /// <summary>
    /// Refuses while a bird is pending or a countdown runs. The delay is 15 s until 50 collections,
    /// then grows one second per collection and is clamped to 60, e.g. 60 collected gives 15 + 11 =
    /// 26 s and 100 gives 60 s. The due time is stored for the save.
    /// </summary>
    private void InitTimer()
    {
        if (m_tokenInScreen)
        {
            return;
        }

        if (m_spawnTimer.CountDownStarted)
        {
            return;
        }

        float timer = 15f;

        if ((int)m_tokenCollected > 49)
        {
            timer += (m_tokenCollected + 1) - 50;
            timer = Mathf.Clamp(timer, 15f, 60f);
        }

        m_tokenBirdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(timer);
        m_spawnTimer.SetOutTime(timer);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Same delay rule as the parameterless overload, reduced by the given time before the
    /// countdown starts.
    /// </summary>
    private void InitTimer(float timePassed)
    {
        if (m_tokenInScreen)
        {
            return;
        }

        if (m_spawnTimer.CountDownStarted)
        {
            return;
        }

        float timer = 15f;

        if ((int)m_tokenCollected > 49)
        {
            timer += (m_tokenCollected + 1) - 50;
            timer = Mathf.Clamp(timer, 15f, 60f);            
        }

        timer -= timePassed;
        m_tokenBirdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(timer);
        m_spawnTimer.SetOutTime(timer);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Spawns only while the event is fully active, not in the grace period, and counts the spawn
    /// toward the next ad offer.
    /// </summary>
    private void OnTimerEnd()
    {
        if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("SUMMER_2020"))
        {
            return;
        }

        SummerDayBird bird = SpawnTokenBird();
        bird.Play();

        m_spawnTokenTimes++;
    }

    /// <summary>
    /// Progress callback: the first time EventUnlock turns true it spawns a bird immediately
    /// instead of waiting for a countdown.
    /// </summary>
    private void CheckProgress()
    {
        if (!m_unlockEvent)
        {
            if (EventUnlock)
            {
                m_unlockEvent = true;
                SummerDayBird bird = SpawnTokenBird();
                bird.Play();
                m_spawnTokenTimes++;
            }            
        }
    }    

    /// <summary>
    /// The diamond path charges the shortfall and zeroes the balance, and the token path subtracts
    /// the cost; both are floored at 0. Then both dress parts are granted, analytics and the badge
    /// are updated, the reward popups start, and the game saves.
    /// </summary>
    public void BuyEventDressSet(int id, bool withDiamond, Callback completeCallback)
    {
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressSetDiamondPrice, true);
            m_tokenPoints = 0;
        }
        else
        {
            m_tokenPoints -= DressSetTokenCost;
        }

        if((int)m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }

        DressData head = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Head);
        DressData body = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Body);

        ManagerBase<AvatarManager>.Instance.GetNewDress(head.m_id, head.m_dressType, true);
        ManagerBase<AvatarManager>.Instance.GetNewDress(body.m_id, body.m_dressType, true);
               
        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("SUMMER_2020");
            m_trackedFirstDressComplete = true;
        }

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(head.m_id, "SUMMER_2020", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(body.m_id, "SUMMER_2020", DressData.DRESS_TYPE.Body);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(head.m_id, "SUMMER_2020", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(body.m_id, "SUMMER_2020", DressData.DRESS_TYPE.Body);
        }
        
        CheckForReminder();

        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(id, completeCallback));

        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Invokes the callback first, then shows the head reward popup and polls each frame until it
    /// closes before showing the body popup.
    /// </summary>
    IEnumerator DisplayBoughtDress(int id, Callback completeCallback)
    {
        if (completeCallback != null)
        {
            completeCallback.Invoke();
        }


        bool displayed = false;

        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, () =>
        {
            displayed = true;
        }, StageManagerUI.POP_STYLE.Stack);

        while (!displayed)
        {
            yield return null;
        }

        // Without this reset the second wait would pass at once.
        displayed = false;

        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, () =>
        {
            displayed = true;
        }, StageManagerUI.POP_STYLE.Stack);

        while (!displayed)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The chest is rolled and priced from the current level before that level rises, so the
    /// contents match what was paid for.
    /// </summary>
    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        ChestPurchaseResult result = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());       

        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetMiniChestDiamondPrice, true);
            m_tokenPoints = 0;
        }
        else
        {
            m_tokenPoints -= GetMiniChestPrice();
        }

        if((int)m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }
        
        completeAnim?.Invoke();

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyMiniChest(m_miniChestLvl, "SUMMER_2020");
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteMiniChest(m_miniChestLvl, "SUMMER_2020");
        }

        // The level climbs to 10 and stays there, so the price stops at 500 + 9 * 200 = 2300.
        m_miniChestBought++;
        if ((int)m_miniChestLvl < MiniChestMaxLvl)
        {
            m_miniChestLvl++;
        }

        SaveSystem.SaveGame(false);

        CheckForReminder();

        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.SummerDayBox, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    /// <summary>
    /// The first collection enters the event and starts the midnight watcher. Clearing the pending
    /// flag before InitTimer lets the next countdown start. The balance grows by count but the
    /// daily counter by 1.
    /// </summary>
    void CollectToken(int count)
    {
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }

        m_tokenInScreen = false;
        m_tokenPoints += count;
        m_tokenCollected += 1;

        CheckForReminder();

        InitTimer();

        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// With an ad the full amount is credited but at most 30 tokens are animated, e.g. level 5
    /// credits 16 * 5 = 80 and shows 30; without one the plain amount is credited with one token
    /// shown.
    /// </summary>
    public void RewardAdsWatched(bool watchAds)
    {
        Vector3 pos = Vector3.zero;
        pos.z = -360f;

        if(watchAds)
        { 
            int tokenToBeSpawn = GetTokenAmount(m_tokenLevel, watchAds);
            CollectToken(tokenToBeSpawn);
            if (tokenToBeSpawn > 30)
            {
                tokenToBeSpawn = 30;
            }

            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(tokenToBeSpawn, pos));            
        }        
        else
        {
            CollectToken(GetTokenAmount(m_tokenLevel, false));
            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(1, pos));
        }        
    }

    /// <summary>
    /// Orb and staff counts per chest level; any level outside 1 to 10 falls back to 8 orbs and 2
    /// staffs.
    /// </summary>
    public ChestShopItem GetMiniChestData()
    {
        ChestShopItem data = new ChestShopItem();

        switch((int)m_miniChestLvl)
        {
            case 1:

                data.m_orbQuantity = 5;                                
                data.m_staffQuantity = 1;

                break;
            case 2:

                data.m_orbQuantity = 6;
                data.m_staffQuantity = 1;

                break;
            case 3:

                data.m_orbQuantity = 7;
                data.m_staffQuantity = 2;

                break;
            case 4:

                data.m_orbQuantity = 8;
                data.m_staffQuantity = 2;

                break;
            case 5:

                data.m_orbQuantity = 9;
                data.m_staffQuantity = 3;

                break;
            case 6:

                data.m_orbQuantity = 10;
                data.m_staffQuantity = 3;
                
                break;
            case 7:

                data.m_orbQuantity = 11;
                data.m_staffQuantity = 4;

                break;
            case 8:

                data.m_orbQuantity = 12;
                data.m_staffQuantity = 4;

                break;
            case 9:

                data.m_orbQuantity = 13;
                data.m_staffQuantity = 5;

                break;
            case 10:

                data.m_orbQuantity = 14;
                data.m_staffQuantity = 5;

                break;
            default:

                data.m_orbQuantity = 8;
                data.m_staffQuantity = 2;

                break;
        }

        return data;
    }

    /// <summary>
    /// 500 plus 200 per level above 1, e.g. level 1 costs 500 and level 4 costs 1100.
    /// </summary>
    public int GetMiniChestPrice()
    {
        int cost = 500 + (((int)m_miniChestLvl - 1) * 200);
        

        return cost;
    }

    /// <summary>
    /// The first click before the event starts shows the intro and credits tokens without
    /// animation. After that, up to five spawns animate and credit normally. At the threshold, if
    /// ads may spawn, the ad popup opens and the counter resets, with no credit here, so the bird
    /// stays pending until RewardAdsWatched calls CollectToken.
    /// </summary>
    public void OnClickBird(Vector3 pos)
    {
        int tokenSpawn = 1;

        if (!m_eventStarted)
        {
            tokenSpawn = GetTokenAmount(m_tokenLevel, false);

            ManagerBase<StageManagerUI>.Instance.DisplaySummerDayIntroOverlay();
            CollectToken(tokenSpawn);

            return;
        }

        if (m_spawnTokenTimes < SpawnAdEveryTokenClaim)
        {
            tokenSpawn = GetTokenAmount(m_tokenLevel, false);
            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(tokenSpawn, pos));    
            CollectToken(tokenSpawn);
        }
        else
        {
            if (ManagerBase<LiveOpsTokenHunt>.Instance.CanSpawnOtherAds)
            {
                m_spawnTokenTimes = 0;                
                ManagerBase<StageManagerUI>.Instance.DisplaySummerDayAdsUI(StageManagerUI.POP_STYLE.Stack);
            }
            else
            {
                tokenSpawn = GetTokenAmount(m_tokenLevel, false);
                GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(tokenSpawn, pos));
                CollectToken(tokenSpawn);
            }
        }
    }

    /// <summary>
    /// Spawns num tokens 0.075 s apart, each offset from pos by a random angle plus a random
    /// distance; currPos is reset every loop, so offsets do not accumulate.
    /// </summary>
    IEnumerator SpawnTokenObjectRoutine(int num, Vector3 pos)
    {
        Vector3 currPos = pos;
        for (int i = 0; i < num; i++)
        {
            SpawnTokenObject(currPos);

            float randAngle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float randDist = UnityEngine.Random.Range(0.3f, 0.5f);

            currPos.x += Mathf.Cos(randAngle) + randDist;
            currPos.y += Mathf.Sin(randAngle) + randDist;

            yield return new WaitForSeconds(0.075f);
            currPos = pos;
        }
    }

    /// <summary>
    /// Marks a bird as pending before choosing one; a new bird is placed at the container origin
    /// and given this event through Init.
    /// </summary>
    SummerDayBird SpawnTokenBird()
    {
        SummerDayBird newBird = null;

        m_tokenInScreen = true;

        for (int i = 0; i < m_tokenBirdList.Count; i++)
        {
            if (!m_tokenBirdList[i].m_isInScreen)
            {
                newBird = m_tokenBirdList[i];
                break;
            }
        }

        if (newBird == null)
        {
            GameObject obj = GameObject.Instantiate(m_tokenBirdPrefab, m_tokenBirdContainer.transform);
            obj.transform.localPosition = Vector3.zero;

            SummerDayBird birdScript = obj.GetComponent<SummerDayBird>();
            newBird = birdScript;
            newBird.Init(this);
            m_tokenBirdList.Add(newBird);
        }

        return newBird;        
    }

    /// <summary>
    /// Reuses the first inactive token or instantiates one, then sets only x and y so the
    /// container's depth is kept.
    /// </summary>
    public SummerDayToken SpawnTokenObject(Vector3 pos)
    {
        SummerDayToken newObj = null;

        for (int i = 0; i < m_tokenObjList.Count; i++)
        {
            if (!m_tokenObjList[i].gameObject.activeSelf)
            {
                newObj = m_tokenObjList[i];
                break;
            }
        }

        if (newObj == null)
        {
            GameObject obj = GameObject.Instantiate(m_tokenObjPrefab, m_tokenObjContainer.transform);
            SummerDayToken summerDayToken = obj.GetComponent<SummerDayToken>();
            newObj = summerDayToken;            
            m_tokenObjList.Add(newObj);
        }

        newObj.transform.SetPositionXY(pos.x, pos.y);
        newObj.Play();

        return newObj;
    }

    /// <summary>
    /// Waits for server time sync, then polls each frame until local time reaches the reset time,
    /// calls SetNextResetCollectTime and exits; that routine starts a new watcher, which keeps the
    /// daily chain going.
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

            int comparedDate = DateTime.Compare(tzDate, m_resetCollectCountTime);

            if (comparedDate >= 0)
            {
                SetNextResetCollectTime();
                break;
            }
            
            yield return null;
        }
    }

    public void PurchaseIAPBundle()
    {
        m_eventBundlePurchased = true;
        SaveSystem.SaveGame(true);
    }

    public void PurchaseIAPStaffChest()
    {
        m_eventStaffChestPurchased = true;
        SaveSystem.SaveGame(true);
    }

    public void OnCheat()
    {
    }

    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    /// <summary>
    /// After sync, sets the next local midnight, e.g. 14:30 on the 10th gives 00:00 on the 11th,
    /// zeroes the daily count, starts a new watcher and saves once the loop exits.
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

            DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
            m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);

            m_tokenCollected = 0;

            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());

            break;
        }

        SaveSystem.SaveGame(false);
    }
    
    /// <summary>
    /// Casts obscured values to plain types, reduces materials to bought counts and serializes the
    /// snapshot to JSON.
    /// </summary>
    public override string GetSave()
    {
        EventLoadSaveData loadData = new EventLoadSaveData();
        loadData.m_eventCode = m_eventCode;
        loadData.m_tokenPoints = (int)m_tokenPoints;
        loadData.m_eventStarted = m_eventStarted;

        loadData.m_tokenCount = (int)m_tokenCollected;        
        loadData.m_resetCollectCountTime = m_resetCollectCountTime;

        loadData.m_shownLastChance = m_shownLastChance;

        loadData.m_eventBundlePurchased = m_eventBundlePurchased;
        loadData.m_eventStaffChestPurchased = m_eventStaffChestPurchased;

        loadData.m_trackedFirstDressComplete = m_trackedFirstDressComplete;
        loadData.m_tokenSpawnOutTime = m_tokenBirdOutTime;

        loadData.m_miniChestBought = m_miniChestBought;
        loadData.m_miniChestLvl = m_miniChestLvl;

        foreach (KeyValuePair<int, EventMaterialBought> data in m_materialPurchaseDataDict)
        {
            if(!loadData.m_materialPurchaseDataDict.ContainsKey(data.Key))
            {
                loadData.m_materialPurchaseDataDict.Add(data.Key, data.Value.m_bought);
            }            
        }

        loadData.m_tokenLevel = m_tokenLevel;

        return JsonConvert.SerializeObject(loadData);
    }

    /// <summary>
    /// A save from another event code is discarded through NewStart. Otherwise fields are restored,
    /// the material table is rebuilt, and saved counts are applied to ids still in it; saved ids no
    /// longer defined are dropped.
    /// </summary>
    public override void Load(string loadData)
    {
        EventLoadSaveData data = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);

        if (data.m_eventCode != m_eventCode)
        {
            NewStart();
            return;
        }

        m_eventCode = data.m_eventCode;
        m_tokenPoints = (int)data.m_tokenPoints;
        m_eventStarted = data.m_eventStarted;

        m_tokenCollected = data.m_tokenCount;
        m_resetCollectCountTime = data.m_resetCollectCountTime;

        m_shownLastChance = data.m_shownLastChance;

        m_eventBundlePurchased = data.m_eventBundlePurchased;
        m_eventStaffChestPurchased = data.m_eventStaffChestPurchased;

        m_trackedFirstDressComplete = data.m_trackedFirstDressComplete;
        m_tokenBirdOutTime = data.m_tokenSpawnOutTime;

        m_miniChestBought = data.m_miniChestBought;
        m_miniChestLvl = data.m_miniChestLvl;

        InitMaterialData();

        foreach (KeyValuePair<int, int> d in data.m_materialPurchaseDataDict)
        {
            if (m_materialPurchaseDataDict.ContainsKey(d.Key))
            {
                EventMaterialBought mat = m_materialPurchaseDataDict[d.Key];
                mat.m_bought = d.Value;
                m_materialPurchaseDataDict[d.Key] = mat;
            }
        }

        m_tokenLevel = data.m_tokenLevel;
    }
}
