/*
 * Runs a timed event where a clickable cam-bird appears on a spawn countdown. Clicking the bird,
 * or watching an ad that is offered once five birds have spawned, adds token points. Those points
 * buy event dresses, materials and a levelled mini chest, and diamonds can cover any shortfall.
 * InitInternal uses the started flag and the active-event check to choose between showing UI,
 * resuming the countdown or waiting for player progress. When the timer ends a bird spawns, and
 * CollectCamPoints restarts the countdown. A daily coroutine zeroes the collection count that
 * lengthens the delay, GetSave and Load round-trip state as JSON, and two Parse cloud functions
 * sync favourite-dress owned counts.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Parse;
using Newtonsoft.Json;

/// <summary>
/// Holds all state for one event instance identified by m_eventCode; every purchase path calls
/// SaveSystem.SaveGame after changing that state.
/// </summary>
public class EvtInstaDress : EventMission
{
    public const float UPDATE_INTERVAL = 90f;
    /// <summary>
    /// Nothing in this class raises m_updateUI.
    /// </summary>
    public event Action m_updateUI;
    /// <summary>
    /// Raised by UpgradeCamBird after the level has been incremented, so listeners read the new
    /// level.
    /// </summary>
    public event Action m_onUpgradeCamBird;
    /// <summary>
    /// Raised only by AddTokenPoint; the buy methods and CollectCamPoints change m_tokenPoints
    /// directly and do not raise it.
    /// </summary>
    public event Action m_onTokenUpdate;

    /// <summary>
    /// Spendable token balance; every spending path floors it at zero, and it is saved as a plain
    /// int.
    /// </summary>
    public ObscuredInt m_tokenPoints;
    /// <summary>
    /// Number of collections since the last daily reset, not points; InitTimer uses it to lengthen
    /// the spawn delay, and SetNextResetCollectTimeRoutine zeroes it.
    /// </summary>
    public ObscuredInt m_tokenCollected;
    /// <summary>
    /// Total mini chests bought; it keeps counting after m_miniChestLvl reaches its cap.
    /// </summary>
    public int m_miniChestBought = 0;
    public ObscuredBool m_eventBundlePurchased;
    public ObscuredBool m_eventStaffChestPurchased;

    /// <summary>
    /// Set on the first dress or set obtained through BuyEventDress or BuyEventDressSet, so the
    /// first-dress analytic fires only once; it is persisted.
    /// </summary>
    public bool m_trackedFirstDressComplete;

    GameObject m_instaDressCamObjectPrefab;
    GameObject m_camBirdContainer;
    GameObject m_camPointObjectPrefab;
    GameObject m_camPointContainer;
    /// <summary>
    /// Local midnight at which m_tokenCollected next resets; UpdateResetCountTime compares the
    /// current time against it.
    /// </summary>
    DateTime m_resetCollectCountTime;
    /// <summary>
    /// Cam-bird level, starting at 1; GetCamPointAmount pays 2^(level-1) points per collection.
    /// </summary>
    public ObscuredInt m_tokenLevel = 1;
    /// <summary>
    /// Mini chest level from 1 to MiniChestMaxLvl; it selects both the chest contents and the token
    /// price.
    /// </summary>
    public ObscuredInt m_miniChestLvl = 1;
    /// <summary>
    /// Server UTC time at which the current countdown ends; it is saved so InitInternal can resume
    /// or finish the countdown after a reload.
    /// </summary>
    DateTime m_tokenBirdOutTime;
    /// <summary>
    /// Created in InitInternal; when it completes it calls OnTimerEnd.
    /// </summary>
    TimerCooldown m_spawnTimer;
    /// <summary>
    /// Lets CheckProgress spawn the unlock bird only once.
    /// </summary>
    bool m_unlockInstaDress = false;
    bool m_initFavCountTable = false;
    /// <summary>
    /// True from SpawnCamBird until CollectCamPoints; while it is true InitTimer returns early, so
    /// only one bird is in play at a time.
    /// </summary>
    bool m_camBirdInScreen;
    public bool m_shownLastChance = false;
    float m_timeToUpdateFavCountTimer = 0;
    /// <summary>
    /// Birds spawned since the last ad offer; OnClickCamBird compares it with
    /// SpawnAdEveryTokenClaim.
    /// </summary>
    int m_spawnCamBirdCount = 0;
    /// <summary>
    /// Keyed by material id and filled by InitMaterialData; only each entry's m_bought is
    /// persisted.
    /// </summary>
    public Dictionary<int, EventMaterialBought> m_materialPurchaseDataDict = new Dictionary<int, EventMaterialBought>();
    /// <summary>
    /// Pool of birds that SpawnCamBird reuses whenever m_isInScreen is false.
    /// </summary>
    List<CamBird> m_camBirdList = new List<CamBird>();
    /// <summary>
    /// Pool of point objects that SpawnCamPointObject reuses whenever the GameObject is inactive.
    /// </summary>
    List<CamPointObject> m_camPointObjList = new List<CamPointObject>();
    /// <summary>
    /// Local cache of server owned counts; GetFavDressCount creates entries on demand.
    /// </summary>
    public List<FavDressCount> m_favDressOwnedCountList = new List<FavDressCount>();

    public EvtInstaDress(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    public bool EventUnlock
    {
        // The event unlocks once the player has prestiged at least once or has reached
        // m_eventStageUnlock, which InitInternal sets to 11.
        get { return ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock; }
    }

    /// <summary>
    /// Dress ids for this event; AllDressPurchased checks that both the head and body piece of each
    /// id are owned.
    /// </summary>
    private readonly int[] m_dressIds = new int[]
    {
        12, 13, 14, 15, 85, 86, 87, 88
    };

    public int SpawnAdEveryTokenClaim
    {
        // Number of spawns after which OnClickCamBird may offer an ad instead of paying out
        // directly.
        get { return 5; }
    }

    public int MiniChestMaxLvl
    {
        get { return 10; }
    }

    public bool IsMaxMiniChestLvl
    {
        get { return m_miniChestLvl >= MiniChestMaxLvl; }
    }

    /// <summary>
    /// Checks for equality with 5; UpgradeCamBird does not check this cap itself.
    /// </summary>
    public bool IsMaxCamBirdLvl
    {
        get { return m_tokenLevel == 5; }
    }

    public bool AllDressPurchased
    {
        get
        {
            // The first id whose head or body piece is unowned ends the loop with false.
            for (int i = 0; i < m_dressIds.Length; i++)
            {
                if (!ManagerBase<AvatarManager>.Instance.GetDress(m_dressIds[i], DressData.DRESS_TYPE.Head).m_owned ||
                    !ManagerBase<AvatarManager>.Instance.GetDress(m_dressIds[i], DressData.DRESS_TYPE.Body).m_owned)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public int DressSetTokenCost
    {
        get { return 300; }
    }
    public int DressTokenCost
    {
        get { return 100; }
    }
    public int GetDressSetDiamondPrice
    {
        // The diamond price is the token shortfall, e.g. cost 300 with 120 points gives 180; the
        // callers zero the balance after charging it.
        get { return DressSetTokenCost - m_tokenPoints; }
    }

    public int GetDressDiamondPrice
    {
        get { return DressTokenCost - m_tokenPoints; }
    }

    public int GetMiniChestDiamondPrice
    {
        get { return GetMiniChestPrice() - m_tokenPoints; }
    }

    /// <summary>
    /// Token prices per rarity are 75, 20 and 3; the matching stock caps below are 2, 8 and 100.
    /// </summary>
    public int EpicMaterialTokenPrice
    {
        get { return 75; }
    }
    public int RareMaterialTokenPrice
    {
        get { return 20; }
    }
    public int NormalMaterialTokenPrice
    {
        get { return 3; }
    }
    public int MaxEpicMaterialStockCount
    {
        get { return 2; }
    }
    public int MaxRareMaterialStockCount
    {
        get { return 8; }
    }
    public int MaxNormalMaterialStockCount
    {
        get { return 100; }
    }

    /// <summary>
    /// The whole token balance converts 1:1 into light seeds.
    /// </summary>
    public ObscuredInt ConvertedLightSeed
    {
        get { return m_tokenPoints; }
    }

    public int WatchAdsMultiplier
    {
        get { return 5; }
    }

    /// <summary>
    /// ConvertedLightSeed reads the live balance, so the popup and AddLightSeed must run before the
    /// balance is zeroed; zeroing first would show and add 0.
    /// </summary>
    public void ConvertLightSeed()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayLightSeedDiscoverPopUp(ConvertedLightSeed, StageManagerUI.POP_STYLE.Stack);
        ManagerBase<GuildManager>.Instance.AddLightSeed(ConvertedLightSeed, true);
        m_tokenPoints = 0;
        SaveSystem.SaveGame(true);
    }  

    public int GetMaterialTokenPrice(int matID)
    {
        GuildMaterial guildMat = ManagerBase<GuildManager>.Instance.GetMaterial(matID);
        int matPrice = 0;
        // Any rarity not listed here costs 0.
        switch (guildMat.m_data.m_rarity)
        {
            case MaterialData.RARITY.Epic:
                matPrice = EpicMaterialTokenPrice;
                break;
            case MaterialData.RARITY.Rare:
                matPrice = RareMaterialTokenPrice;
                break;
            case MaterialData.RARITY.Normal:
                matPrice = NormalMaterialTokenPrice;
                break;
        }
        return matPrice;
    }

    public int GetMaxMaterialStockCount(int matID)
    {
        GuildMaterial guildMat = ManagerBase<GuildManager>.Instance.GetMaterial(matID);
        int maxMatStock = 0;
        // Any rarity not listed here gets a cap of 0, so GetRemainingMaterialCount reports none
        // left.
        switch (guildMat.m_data.m_rarity)
        {
            case MaterialData.RARITY.Epic:
                maxMatStock = MaxEpicMaterialStockCount;
                break;
            case MaterialData.RARITY.Rare:
                maxMatStock = MaxRareMaterialStockCount;
                break;
            case MaterialData.RARITY.Normal:
                maxMatStock = MaxNormalMaterialStockCount;
                break;
        }
        return maxMatStock;
    }

    public int GetRemainingMaterialCount(int matID)
    {
        EventMaterialBought matBoughtData;
        if(m_materialPurchaseDataDict.TryGetValue(matID, out matBoughtData))
        {
            // The remainder is floored at 0, e.g. a rare material with 10 bought gives 8 - 10 =
            // -2, which becomes 0.
            int remainingCount = GetMaxMaterialStockCount(matID) - matBoughtData.m_bought;
            remainingCount = Mathf.Max(0, remainingCount);
            return remainingCount;
        }
        // A material that has never been recorded gets its full cap.
        return GetMaxMaterialStockCount(matID);
    }

    public bool CanClaimEventDressSet
    {
        get { return m_tokenPoints >= DressSetTokenCost; }
    }

    public bool CanClaimMiniChest
    {
        get { return m_tokenPoints >= GetMiniChestPrice(); }
    }

    protected override void InitInternal()
    {
        // The timer and its callback are set up before any branch below can call OnTimerEnd or
        // InitTimer.
        m_spawnTimer = new TimerCooldown(false, false);
        m_eventStageUnlock = 11;
        // Both containers sit at z -360, the same depth RewardAdsWatched uses for point spawns.
        m_camBirdContainer = new GameObject("CamBirdContainer");
        m_camBirdContainer.transform.SetPositionZ(-360f);
        m_camPointContainer = new GameObject("CamPointContainer");
        m_camPointContainer.transform.SetPositionZ(-360f);
        m_instaDressCamObjectPrefab = Resources.Load("Objects/CamBird") as GameObject;
        m_camPointObjectPrefab = Resources.Load("Objects/CamPointObj") as GameObject;
        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);
        if (m_eventStarted)
        {
            Debug.Log("[EVT_INSTA_2020] STARTED EVENT");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("INSTA_DRESS_2020"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplayInstaDressButtonUI(true, false);
                // If the saved due time has already passed, a bird spawns immediately instead of a
                // new countdown starting.
                if (MonoSingleton<TimeManager>.Instance.ServerUtcTime.CompareTo(m_tokenBirdOutTime) >= 0)
                {
                    OnTimerEnd();
                }
                else
                {
                    // The due time is still ahead here, so timePassed is negative; with no bonus
                    // delay and 10 seconds left, InitTimer computes 15 - (-10) = 25 seconds.
                    TimeSpan timePassed = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_tokenBirdOutTime;
                    InitTimer((float)timePassed.TotalSeconds);
                }
                // Starts watching for the daily collection-count reset.
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                m_shownLastChance = false;
            }
            else if(!m_shownLastChance && !ManagerBase<PrestigeManager>.Instance.isPrestiging)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayInstaDressUI(StageManagerUI.POP_STYLE.SwitchKeep);
            }
            else if(!m_shownLastChance)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayInstaDressButtonUI(true, false);
            }
            CheckForReminder();
        }
        else
        {
            Debug.Log("[EVT_INSTA_2020] EVENT NOT STARTED");
            // For a never-started event that is still active, the countdown starts if the event is
            // unlocked; otherwise CheckProgress waits on player progress.
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("INSTA_DRESS_2020"))
            {
                m_unlockInstaDress = EventUnlock;
                if (!m_unlockInstaDress)
                {
                    ManagerBase<PlayerManager>.Instance.m_isProgress += CheckProgress;
                }
                else
                {
                    InitTimer();
                }
            }
            else
            {
                // A never-started event that is no longer active is closed, which also marks the
                // last chance as shown.
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// Fills the purchase table from settings, one entry per material grouped by rarity;
    /// Dictionary.Add throws on a duplicate id, so the table must be empty when this runs.
    /// </summary>
    void InitMaterialData()
    {
        List<MaterialData> materialDataList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Epic);
        for(int i =0; i< materialDataList.Count; i++)
        {
            EventMaterialBought newMatEventData = new EventMaterialBought();
            newMatEventData.m_matData = materialDataList[i];
            newMatEventData.m_price = (ObscuredInt)EpicMaterialTokenPrice;
            newMatEventData.m_bought = 0;
            m_materialPurchaseDataDict.Add(materialDataList[i].m_id, newMatEventData);
        }

        materialDataList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Rare);
        for (int i = 0; i < materialDataList.Count; i++)
        {
            EventMaterialBought newMatEventData = new EventMaterialBought();
            newMatEventData.m_matData = materialDataList[i];
            newMatEventData.m_bought = 0;
            newMatEventData.m_price = (ObscuredInt)RareMaterialTokenPrice;
            m_materialPurchaseDataDict.Add(materialDataList[i].m_id, newMatEventData);
        }

        materialDataList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Normal);
        for (int i = 0; i < materialDataList.Count; i++)
        {
            EventMaterialBought newMatEventData = new EventMaterialBought();
            newMatEventData.m_matData = materialDataList[i];
            newMatEventData.m_bought = 0;
            newMatEventData.m_price = (ObscuredInt)NormalMaterialTokenPrice;
            m_materialPurchaseDataDict.Add(materialDataList[i].m_id, newMatEventData);
        }
    }

    public List<EventMaterialBought> GetEventMaterialBoughtList()
    {
        List<EventMaterialBought> eventMatList = new List<EventMaterialBought>();
        // The list holds the dictionary's own entry objects, so changes to their fields show in
        // both.
        foreach(var matDict in m_materialPurchaseDataDict)
        {
            eventMatList.Add(matDict.Value);
        }

        return eventMatList;
    }

    /// <summary>
    /// Levels 1 to 5 pay 1, 2, 4, 8 and 16 points; with an ad the payout is multiplied by 5, e.g.
    /// level 3 gives 4 × 5 = 20. A level of 1 or less pays 1.
    /// </summary>
    public int GetCamPointAmount(int level, bool withAd = false)
    {
        int camPointAmount = 1;
        if (level > 1)
        {
            camPointAmount = (int)Mathf.Pow(2, level - 1);
        }

        if(withAd)
        {
            camPointAmount *= WatchAdsMultiplier;
        }
        return camPointAmount;
    }

    /// <summary>
    /// Levels 1 and 2 cost 100, after which the cost doubles: level 3 costs 200 and level 4 costs
    /// 400.
    /// </summary>
    public int GetGemUpgradeCamBirdCost(int level)
    {
        int cost = 100;
        if (level > 1)
        {
            cost = (int)(100 * Mathf.Pow(2, level - 2));
        }
        return cost;
    }

    /// <summary>
    /// Pass a negative amount to spend; the balance is floored at zero and listeners are notified.
    /// </summary>
    public void AddTokenPoint(int tokenPoints)
    {
        m_tokenPoints += tokenPoints;
        if(m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }
        m_onTokenUpdate?.Invoke();
    }

    /// <summary>
    /// Records the purchase and then deducts price × quantity, e.g. 3 rare materials cost 60.
    /// Neither the stock cap nor the balance is checked here.
    /// </summary>
    public void PurchaseMaterial(int matID, int quantity)
    {
        EventMaterialBought eventMatData;
        if (m_materialPurchaseDataDict.TryGetValue(matID, out eventMatData))
        {
            eventMatData.m_bought += quantity;
            m_materialPurchaseDataDict[matID] = eventMatData;
        }
        else
        {
            // An id missing from the table gets a new entry built from the settings lookup.
            MaterialData matData = MaterialDataSettings.Instance.GetMaterialById(matID);
            eventMatData = new EventMaterialBought();
            eventMatData.m_matData = matData;
            eventMatData.m_bought += quantity;
            m_materialPurchaseDataDict.Add(matID, eventMatData);
        }
        int tokenPointsCost = GetMaterialTokenPrice(matID) * quantity;
        AddTokenPoint(-tokenPointsCost);
    }

    /// <summary>
    /// The reminder lights when an unfinished collection can afford a 300-token set, when the next
    /// chest is affordable, or once the event has left its active window.
    /// </summary>
    public void CheckForReminder()
    {
        bool remindEvent = false;
        if(!AllDressPurchased && CanClaimEventDressSet)
        {
            remindEvent = true;
        }
        if (CanClaimMiniChest)
        {
            remindEvent = true;
        }

        if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("INSTA_DRESS_2020"))
        {
            remindEvent = true;
        }

        if(remindEvent)
        {
            ManagerBase<StageManagerUI>.Instance.m_instaDressButtonUI.ActivateReminder(true);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.m_instaDressButtonUI.ActivateReminder(false);
        }
    }

    /// <summary>
    /// Applies no cost and no cap; the caller must handle both.
    /// </summary>
    public void UpgradeCamBird()
    {
        m_tokenLevel++;
        ManagerBase<AnalyticsManager>.Instance.UpgradeEventCurrency(m_tokenLevel, "INSTA_DRESS_2020");
        m_onUpgradeCamBird?.Invoke();
        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Resets progress for a fresh event code, then rebuilds the material table and schedules the
    /// next daily reset. m_miniChestLvl, m_miniChestBought and m_trackedFirstDressComplete keep
    /// their current values.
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

    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayInstaDressButtonUI(false, false);
        // Setting this flag stops InitInternal from showing the last-chance popup again.
        m_shownLastChance = true;
        RemoveAllBirdFromScreen();
        SaveSystem.SaveGame(true);
    }

    public void EnterEventAnalytic()
    {
        // Fires the entry analytic only once; m_eventStarted also decides which branch
        // InitInternal takes after a reload.
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterInstaDressEvent();
            m_eventStarted = true;
        }
    }

    /// <summary>
    /// Deducts the given cost with a floor at zero and grants the dress; withDiamond only chooses
    /// which analytic is sent, and no gems are charged here.
    /// </summary>
    public void BuyDress(DressData dressData, int camCost, bool withDiamond)
    {
        m_tokenPoints -= camCost;
        if (m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }

        ManagerBase<AvatarManager>.Instance.GetNewDress(dressData.m_id, dressData.m_dressType, true);

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BoughtInstaDress(dressData.m_id, dressData.m_dressType);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteInstaDress(dressData.m_id, dressData.m_dressType);
        }
        SaveSystem.SaveGame(true);
    }

    public int GetBuyNowDiamondCost(int camPointCost)
    {
        // The cost is twice the token shortfall, floored at 0, e.g. cost 100 with 40 points gives
        // 120, and with 150 points gives 0.
        int cost = (camPointCost - m_tokenPoints);
        cost *= 2;
        if(cost < 0)
        {
            cost = 0;
        }
        return cost;
    }

    #region Timer
    private void InitTimer()
    {
        // Both guards stop repeated calls from restarting a countdown that is already running or
        // starting one while a bird is visible.
        if (m_camBirdInScreen) return;

        if (m_spawnTimer.CountDownStarted) return;

        float calculatedUpdateTime = 15f;
        // The base delay is 15 s; from the 50th collection of the day, each further collection
        // adds 1 s, capped at 60 s, e.g. 60 collections give 15 + (61 - 50) = 26 s.
        if (m_tokenCollected > 49)
        {
            calculatedUpdateTime += (m_tokenCollected + 1) - 50;
            calculatedUpdateTime = Mathf.Clamp(calculatedUpdateTime, 15f, 60f);
        }
        // The due time is stored so that a reload can resume the countdown.
        m_tokenBirdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(calculatedUpdateTime);
        m_spawnTimer.SetOutTime(calculatedUpdateTime);
        m_spawnTimer.Start();
    }

    private void InitTimer(float timePassed)
    {
        if (m_camBirdInScreen) return;
        if (m_spawnTimer.CountDownStarted) return;
        float calculatedUpdateTime = 15f;
        if (m_tokenCollected > 49)
        {
            calculatedUpdateTime += (m_tokenCollected + 1) - 50;
            calculatedUpdateTime = Mathf.Clamp(calculatedUpdateTime, 15f, 60f);
        }
        // Adjusts the delay by the saved timePassed, which InitInternal passes in.
        calculatedUpdateTime -= timePassed;
        m_tokenBirdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(calculatedUpdateTime);
        m_spawnTimer.SetOutTime(calculatedUpdateTime);
        m_spawnTimer.Start();
    }

    private void OnTimerEnd()
    {
        // After the active window ends the timer no longer spawns birds.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("INSTA_DRESS_2020")) return;
        SpawnCamBird().Play();
        // This count feeds the ad-offer threshold in OnClickCamBird.
        m_spawnCamBirdCount++;
    }
    #endregion

    #region Achievement

    void CheckProgress()
    {
        // The first bird spawns immediately once the unlock condition is met; the flag stops later
        // progress events from repeating this.
        if (!m_unlockInstaDress && EventUnlock)
        {
            m_unlockInstaDress = true;
            SpawnCamBird().Play();
            m_spawnCamBirdCount++;
        }
    }
    #endregion

    public void BuyEventDressSet(int id, bool withDiamond, Callback completeCallback)
    {
        if (withDiamond)
        {
            // The diamond price is read from the current balance, so it must be charged before the
            // balance is zeroed.
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressSetDiamondPrice, true);
            m_tokenPoints = 0;
        }
        else
        {
            m_tokenPoints -= (DressSetTokenCost);
        }

        if (m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }

        // Each set id has a head piece and a body piece, and both are granted.
        DressData headDress = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Head);
        DressData bodyDress = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Body);
        ManagerBase<AvatarManager>.Instance.GetNewDress(headDress.m_id, headDress.m_dressType, true);
        ManagerBase<AvatarManager>.Instance.GetNewDress(bodyDress.m_id, bodyDress.m_dressType, true);

        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("INSTA_DRESS_2020");
            m_trackedFirstDressComplete = true;
        }

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(headDress.m_id, "INSTA_DRESS_2020", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(bodyDress.m_id, "INSTA_DRESS_2020", DressData.DRESS_TYPE.Body);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(headDress.m_id, "INSTA_DRESS_2020", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(bodyDress.m_id, "INSTA_DRESS_2020", DressData.DRESS_TYPE.Body);
        }

        CheckForReminder();

        // The display coroutine invokes the callback first and then queues two reward popups.
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDressSet(id, completeCallback));
        SaveSystem.SaveGame(true);
    }

    IEnumerator DisplayBoughtDressSet(int id, Callback completeCallback)
    {
        // The callback runs before any popup appears, not after the popups close.
        if(completeCallback != null)
        {
            completeCallback();
        }
        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => {
            displayed = true;
        }, StageManagerUI.POP_STYLE.Stack);

        // Waits one frame at a time until the popup's close callback sets displayed; the body
        // popup opens only after the head popup closes.
        while(!displayed)
        {
            yield return null;
        }

        displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => {
            displayed = true;
        }, StageManagerUI.POP_STYLE.Stack);

        while (!displayed)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Single-piece version of DisplayBoughtDressSet: the callback runs first, then one popup,
    /// which is awaited.
    /// </summary>
    IEnumerator DisplayBoughtDress(int id, DressData.DRESS_TYPE type, Callback completeCallback)
    {
        if (completeCallback != null)
        {
            completeCallback();
        }
        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, type, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => {
            displayed = true;
        }, StageManagerUI.POP_STYLE.Stack);

        while (!displayed)
        {
            yield return null;
        }
    }

    public void BuyEventDress(int id, bool withDiamond, DressData.DRESS_TYPE dressType, Callback completeCallback)
    {
        if (withDiamond)
        {
            // The price must be read before the balance is zeroed.
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressDiamondPrice, true);
            m_tokenPoints = 0;
        }
        else
        {
            m_tokenPoints -= DressTokenCost;
        }

        if (m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }

        DressData dress = AvatarSettings.Instance.GetDressById(id, dressType);
        ManagerBase<AvatarManager>.Instance.GetNewDress(dress.m_id, dress.m_dressType, true);

        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("INSTA_DRESS_2020");
            m_trackedFirstDressComplete = true;
        }

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(dress.m_id, "INSTA_DRESS_2020", dress.m_dressType);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(dress.m_id, "INSTA_DRESS_2020", dress.m_dressType);
        }
        CheckForReminder();
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(id, dress.m_dressType, completeCallback));
        SaveSystem.SaveGame(true);
    }

    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        // The chest is rolled from the current level's contents before the level is incremented,
        // so its contents match the price paid.
        ChestPurchaseResult result = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());
        if (withDiamond)
        {
            // The diamond price must be read before the balance is zeroed.
            ManagerBase<PlayerManager>.Instance.AddGems(-GetMiniChestDiamondPrice, true);
            m_tokenPoints = 0;
        }
        else
        {
            m_tokenPoints -= GetMiniChestPrice();
        }

        if (m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }

        completeAnim?.Invoke();

        if(withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyMiniChest(m_miniChestLvl, "INSTA_DRESS_2020");
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteMiniChest(m_miniChestLvl, "INSTA_DRESS_2020");
        }
        m_miniChestBought += 1;
        // The level stops at MiniChestMaxLvl, e.g. level 3 costs 900 and level 10 costs 2300.
        if (m_miniChestLvl < MiniChestMaxLvl)
        {
            m_miniChestLvl += 1;
        }
        SaveSystem.SaveGame(false);
        CheckForReminder();
        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.InstaBox, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    /// <summary>
    /// Main crediting path for collected points; the first collection marks the event as started
    /// and begins the daily-reset watcher.
    /// </summary>
    void CollectCamPoints(int count)
    {
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }
        // The flag must be cleared before InitTimer, or that call would return without starting
        // the next countdown.
        m_camBirdInScreen = false;
        m_tokenPoints += count;
        m_tokenCollected += 1;
        CheckForReminder();
        InitTimer();
        SaveSystem.SaveGame(false);
    }

    public void RewardAdsWatched(bool watchAds)
    {
        Vector3 objectSpawnPos = Vector3.zero;
        objectSpawnPos.z = -360f;
        if (watchAds)
        {
            int camPointSum = GetCamPointAmount(m_tokenLevel, watchAds);
            CollectCamPoints(camPointSum);
            // All points are credited, but at most 30 point objects are shown; e.g. level 5 with
            // an ad credits 80 and spawns 30 objects.
            if (camPointSum > 30)
            {
                camPointSum = 30;
            }
            GameSystem.RunStaticClassCoroutine(SpawnCamPointObjectRoutine(camPointSum, objectSpawnPos));
        }
        else
        {
            CollectCamPoints(GetCamPointAmount(m_tokenLevel));
            // Without the ad, the base payout is credited and a single object is shown.
            GameSystem.RunStaticClassCoroutine(SpawnCamPointObjectRoutine(1, objectSpawnPos));
        }
    }

    public ChestShopItem GetMiniChestData()
    {
        ChestShopItem chestShopItem = new ChestShopItem();

        // Levels 1 to 10 give 5 to 14 orbs, and the staff count rises by one every two levels from
        // 1 to 5; any other level gives 8 orbs and 2 staffs.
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
                chestShopItem.m_staffQuantity = 3;
                break;
            case 7:
                chestShopItem.m_orbQuantity = 11;
                chestShopItem.m_staffQuantity = 4;
                break;
            case 8:
                chestShopItem.m_orbQuantity = 12;
                chestShopItem.m_staffQuantity = 4;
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

    public int GetMiniChestPrice()
    {
        // 500 tokens plus 200 per level above 1, e.g. level 1 costs 500 and level 10 costs 2300.
        int price = 500 + ((m_miniChestLvl - 1) * 200);

        return price;
    }

    #region PrefabContainer
    public void OnClickCamBird(Vector3 pos)
    {
        int camPoint = 1;
        // The first click before the event has started shows the intro overlay and credits points
        // without spawning point objects.
        if (!m_eventStarted)
        {
            camPoint = GetCamPointAmount(m_tokenLevel);
            ManagerBase<StageManagerUI>.Instance.DisplayInstaDressIntroOverlay();
            CollectCamPoints(camPoint);
        }
        else
        {
            if(m_spawnCamBirdCount < SpawnAdEveryTokenClaim)
            {
                camPoint = GetCamPointAmount(m_tokenLevel);
                GameSystem.RunStaticClassCoroutine(SpawnCamPointObjectRoutine(camPoint, pos));
                CollectCamPoints(camPoint);
            }
            else
            {
                // When ads are allowed, the counter resets and the ad popup opens instead of
                // crediting points; the bird flag stays set until CollectCamPoints runs, for
                // example through RewardAdsWatched.
                if(ManagerBase<LiveOpsTokenHunt>.Instance.CanSpawnOtherAds)
                {
                    m_spawnCamBirdCount = 0;
                    ManagerBase<StageManagerUI>.Instance.DisplayInstaDressAdsUI(StageManagerUI.POP_STYLE.Stack);
                }
                else
                {
                    camPoint = GetCamPointAmount(m_tokenLevel);
                    GameSystem.RunStaticClassCoroutine(SpawnCamPointObjectRoutine(camPoint, pos));
                    CollectCamPoints(camPoint);
                }
            }
        }
    }

    /// <summary>
    /// Spawns one object every 0.075 s, so 30 objects take about 2.25 s.
    /// </summary>
    IEnumerator SpawnCamPointObjectRoutine(int num, Vector3 pos)
    {
        for (int i = 0; i < num; i++)
        {
            SpawnCamPointObject(pos);
            yield return new WaitForSeconds(0.075f);
        }
    }

    void RemoveAllBirdFromScreen()
    {
        // Despawns only birds marked as in screen.
        if (m_camBirdInScreen)
        {
            for (int i = 0; i < m_camBirdList.Count; i++)
            {
                if (m_camBirdList[i].m_isInScreen)
                {
                    m_camBirdList[i].Despawn();
                }
            }
        }
    }

    /// <summary>
    /// Marks a bird as in play, then reuses the first pooled bird that is off screen or
    /// instantiates a new one under the container at local origin. It needs the prefab and
    /// container loaded in InitInternal, and the caller plays the returned bird.
    /// </summary>
    CamBird SpawnCamBird()
    {
        CamBird camBird = null;
        m_camBirdInScreen = true;
        for (int i = 0; i < m_camBirdList.Count; i++)
        {
            //get non-active CamBird
            if (!m_camBirdList[i].m_isInScreen)
            {
                camBird = m_camBirdList[i];
                break;
            }
        }
        if (camBird == null)
        {
            GameObject camBirdObj = GameObject.Instantiate(m_instaDressCamObjectPrefab, m_camBirdContainer.transform);
            camBirdObj.transform.localPosition = Vector3.zero;
            CamBird camBirdCom = camBirdObj.GetComponent<CamBird>();
            camBird = camBirdCom;
            m_camBirdList.Add(camBird);
        }
        return camBird;
    }

    /// <summary>
    /// Reuses the first inactive pooled object or instantiates a new one, then sets only x and y,
    /// keeping the object's current z, before playing it.
    /// </summary>
    public CamPointObject SpawnCamPointObject(Vector3 pos)
    {
        CamPointObject camPointObj = null;
        for (int i = 0; i < m_camPointObjList.Count; i++)
        {
            //get non-active CamPointObject
            if (!m_camPointObjList[i].gameObject.activeSelf)
            {
                camPointObj = m_camPointObjList[i];
                break;
            }
        }
        if (camPointObj == null)
        {
            GameObject camPointObjPrefab = GameObject.Instantiate(m_camPointObjectPrefab, m_camPointContainer.transform);
            CamPointObject camPointComponent = camPointObjPrefab.GetComponent<CamPointObject>();
            camPointObj = camPointComponent;
            m_camPointObjList.Add(camPointObj);
        }
        camPointObj.transform.SetPositionXY(pos.x, pos.y);
        camPointObj.Play();

        return camPointObj;
    }
    #endregion

    /// <summary>
    /// Waits each frame for server time to sync, then compares local time with the reset time; when
    /// it is reached, the next reset is scheduled and this watcher ends.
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
            int res = DateTime.Compare(tzDate, m_resetCollectCountTime);
            if (res >= 0)
            {
                // SetNextResetCollectTimeRoutine starts a fresh watcher, which keeps the chain
                // going day after day.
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

    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    IEnumerator SetNextResetCollectTimeRoutine()
    {
        while(true)
        {
            if(!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }
            DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
            // Dropping the time of day and adding one day gives the next local midnight, e.g.
            // 14:30 on any day gives 00:00 of the following day.
            m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);
            // Zeroes the collection count every time this runs, including when it is called from
            // NewStart.
            m_tokenCollected = 0;
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
            break;
        }
        SaveSystem.SaveGame(false);
    }

    #region FavDress Count

    /// <summary>
    /// Never returns null; an unknown dress id and type pair gets a zero-count entry added to the
    /// list.
    /// </summary>
    public FavDressCount GetFavDressCount(int dressId, int dressType = 0)
    {
        FavDressCount favCount = null;
        for (int i = 0; i < m_favDressOwnedCountList.Count; i++)
        {
            if (m_favDressOwnedCountList[i].m_dressId == dressId
                && m_favDressOwnedCountList[i].m_dressType == dressType)
            {
                favCount = m_favDressOwnedCountList[i];
                break;
            }
        }
        if (favCount == null)
        {
            favCount = new FavDressCount();
            favCount.m_dressId = dressId;
            favCount.m_dressType = dressType;
            favCount.m_ownedCount = 0;
            m_favDressOwnedCountList.Add(favCount);
        }
        return favCount;
    }

    public void GetFavOwnedCountDress(Callback completeCallback = null)
    {
        GameSystem.RunStaticClassCoroutine(GetFavOwnedCountDressRoutine(completeCallback));
    }

    /// <summary>
    /// Calls the cloud function with the event code and polls each frame for up to 30 s; on failure
    /// it logs and exits without invoking the callback.
    /// </summary>
    IEnumerator GetFavOwnedCountDressRoutine(Callback completeCallback)
    {
        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("eventCode", m_eventCode);

        Task<string> getCount = ParseCloud.CallFunctionAsync<string>("getEventFavDressOwnedCount", requestParams);
        Timeout timeout = TimeoutHelper.CreateTimeout(30f);

        while (!getCount.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("getEventFavDressOwnedCount", getCount, timeout);
        if (!success)
        {
            Debug.LogWarning("[GUILD_MANAGER] Cloud func getEventFavDressOwnedCount failed !!");
            yield break;
        }

        // The response is a JSON array of objects; Convert.ToInt32 handles the long values that
        // Json.NET produces for integers.
        List<Dictionary<string, object>> countList = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(getCount.Result);
        for (int i = 0; i < countList.Count; i++)
        {
            // Missing fields default to dressId 1, dressType 0 and ownedCount 0.
            int dressId = countList[i].ContainsKey("dressId") ? Convert.ToInt32(countList[i]["dressId"]) : 1;
            int dressType = countList[i].ContainsKey("dressType") ? Convert.ToInt32(countList[i]["dressType"]) : 0;
            FavDressCount favCount = GetFavDressCount(dressId, dressType);
            favCount.m_ownedCount = countList[i].ContainsKey("ownedCount") ? Convert.ToInt32(countList[i]["ownedCount"]) : 0;
        }

        if (completeCallback != null)
        {
            completeCallback();
        }
    }

    public void AddFavOwnedCountDress(int dressId, int dressType = 0, Callback completeCallback = null)
    {
        GameSystem.RunStaticClassCoroutine(AddFavOwnedCountDressRoutine(completeCallback, dressId, dressType));
    }
    /// <summary>
    /// Sends the dress id and type, then overwrites the local count with the count the server
    /// returns; a missing ownedCount sets it to 0.
    /// </summary>
    IEnumerator AddFavOwnedCountDressRoutine(Callback completeCallback, int dressId, int dressType)
    {
        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("eventCode", m_eventCode);
        requestParams.Add("dressId", dressId);
        requestParams.Add("dressType", dressType);

        Task<string> addCount = ParseCloud.CallFunctionAsync<string>("addOwnedCountEventFavDress", requestParams);
        Timeout timeout = TimeoutHelper.CreateTimeout(30f);

        while (!addCount.IsCompleted && !timeout.HasReached) 
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("addOwnedCountEventFavDress", addCount, timeout);
        if (!success)
        {
            Debug.LogWarning("[GUILD_MANAGER] Cloud func addOwnedCountEventFavDress failed !!");
            yield break;
        }

        Dictionary<string, object> countResult = JsonConvert.DeserializeObject<Dictionary<string, object>>(addCount.Result);
        FavDressCount favCount = GetFavDressCount(dressId, dressType);
        favCount.m_ownedCount = countResult.ContainsKey("ownedCount") ? Convert.ToInt32(countResult["ownedCount"]) : 0;

        if (completeCallback != null)
        {
            completeCallback();
        }
    }
    #endregion

    #region Save System
    /// <summary>
    /// Plain serializable mirror of the event state: obscured values are stored as ints and bools,
    /// materials shrink to an id-to-bought map, and m_tokenCount holds m_tokenCollected.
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

        /// <summary>
        /// Json.NET leaves these initializer values in place when the saved JSON lacks the field,
        /// so older saves load with level 1.
        /// </summary>
        public int m_tokenLevel = 1;
        public int m_miniChestLvl = 1;

        public Dictionary<int, int> m_materialPurchaseDataDict = new Dictionary<int, int>();
    }
    #endregion

    public override string GetSave()
    {
        EventLoadSaveData loadSaveData = new EventLoadSaveData();
        loadSaveData.m_eventCode = m_eventCode;
        loadSaveData.m_tokenPoints = m_tokenPoints;
        loadSaveData.m_eventStarted = m_eventStarted;
        loadSaveData.m_tokenCount = m_tokenCollected;
        loadSaveData.m_resetCollectCountTime = m_resetCollectCountTime;
        loadSaveData.m_shownLastChance = m_shownLastChance;
        loadSaveData.m_eventBundlePurchased = m_eventBundlePurchased;
        loadSaveData.m_eventStaffChestPurchased = m_eventStaffChestPurchased;
        loadSaveData.m_trackedFirstDressComplete = m_trackedFirstDressComplete;
        loadSaveData.m_tokenSpawnOutTime = m_tokenBirdOutTime;
        loadSaveData.m_miniChestBought = m_miniChestBought;
        loadSaveData.m_miniChestLvl = m_miniChestLvl;
        // Source keys are unique, so every material entry is copied.
        foreach(var matPurchaseData in m_materialPurchaseDataDict)
        {
            if(!loadSaveData.m_materialPurchaseDataDict.ContainsKey(matPurchaseData.Key))
            {
                loadSaveData.m_materialPurchaseDataDict.Add(matPurchaseData.Key, matPurchaseData.Value.m_bought);
            }
        }
        loadSaveData.m_tokenLevel = m_tokenLevel;

        return JsonConvert.SerializeObject(loadSaveData);
    }
    public override void Load(string loadData)
    {
        EventLoadSaveData eventSaveData = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);

        // A save from a different event code is discarded and the event starts fresh.
        if (eventSaveData.m_eventCode != m_eventCode)
        {
            NewStart();
            return;
        }

        m_eventCode = eventSaveData.m_eventCode;
        m_tokenPoints = eventSaveData.m_tokenPoints;
        m_eventStarted = eventSaveData.m_eventStarted;
        m_tokenCollected = eventSaveData.m_tokenCount;
        m_resetCollectCountTime = eventSaveData.m_resetCollectCountTime;
        m_shownLastChance = eventSaveData.m_shownLastChance;
        m_eventBundlePurchased = eventSaveData.m_eventBundlePurchased;
        m_eventStaffChestPurchased = eventSaveData.m_eventStaffChestPurchased;
        m_trackedFirstDressComplete = eventSaveData.m_trackedFirstDressComplete;
        m_tokenBirdOutTime = eventSaveData.m_tokenSpawnOutTime;
        m_miniChestBought = eventSaveData.m_miniChestBought;
        m_miniChestLvl = eventSaveData.m_miniChestLvl;
        // Rebuilds the table from settings, then overlays the saved counts; ids no longer present
        // in settings are dropped.
        InitMaterialData();
        foreach(var matPurchaseData in eventSaveData.m_materialPurchaseDataDict)
        {
            if(m_materialPurchaseDataDict.ContainsKey(matPurchaseData.Key))
            {
                m_materialPurchaseDataDict[matPurchaseData.Key].m_bought = matPurchaseData.Value;
            }
        }
        m_tokenLevel = eventSaveData.m_tokenLevel;
    }

    /// <summary>
    /// One server-synced owned count per dress id and dress type.
    /// </summary>
    public class FavDressCount
    {
        public int m_dressId;
        public int m_dressType;
        public int m_ownedCount;
    }
}
