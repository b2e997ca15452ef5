/*
 * Runs a timed token-collecting event. Once the player has prestiged or reached the unlock stage,
 * a countdown on server time spawns a pooled bird; clicking it grants tokens, or, after enough
 * spawns, may open an ad offer that grants ten. CollectToken is the hub for every grant: it clears
 * the on-screen flag, adds points, bumps the daily collect count and restarts the countdown. That
 * daily count lengthens the spawn delay and is zeroed at local midnight by a pair of coroutines
 * that restart each other. Tokens buy a dress set, a levelled mini chest or guild materials, or
 * convert to light seed, and the state round-trips through JSON in GetSave and Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

public class EvtMayCovidCollectHearts : EventMission
{
    public const float UPDATE_INTERVAL = 90f;

    /// <summary>
    /// Spendable token balance. Purchases and AddTokenPoint clamp it back to zero rather than
    /// letting it go negative.
    /// </summary>
    public ObscuredInt m_tokenPoints;
    public event Action m_updateUI;
    
    /// <summary>
    /// Bird claims made since the last local-midnight reset. Above 49 it stretches the spawn delay
    /// in InitTimer.
    /// </summary>
    public ObscuredInt m_tokenCollected;
    /// <summary>
    /// Mini chest tier, starting at 1. It selects the chest contents and price and stops rising at
    /// MiniChestMaxLvl.
    /// </summary>
    public ObscuredInt m_miniChestLvl = 1;
    public int m_miniChestBought = 0;

    /// <summary>
    /// Quantity bought so far for each guild material id. It is checked against the per-rarity
    /// stock cap.
    /// </summary>
    public Dictionary<int, int> m_materialPurchaseDataDict = new Dictionary<int, int>();

    public ObscuredBool m_eventBundlePurchased;
    public ObscuredBool m_eventStaffChestPurchased;

    public bool m_trackedFirstDressComplete = false;
    
    GameObject m_tokenBirdPrefab;
    GameObject m_tokenBirdContainer;
    GameObject m_tokenObjPrefab;
    GameObject m_tokenObjContainer;
    
    /// <summary>
    /// Local time at which m_tokenCollected is next zeroed. It is always set to a local midnight.
    /// </summary>
    DateTime m_resetCollectCountTime;
    /// <summary>
    /// Server UTC time at which the current countdown ends. It is saved so a reload can tell
    /// whether the bird is already due.
    /// </summary>
    DateTime m_tokenBirdOutTime;

    TimerCooldown m_spawnTimer;

    /// <summary>
    /// Bird pool. An entry whose m_isInScreen is false is reused before a new one is instantiated.
    /// </summary>
    List<MayCovidBird> m_tokenBirdList = new List<MayCovidBird>();
    /// <summary>
    /// Token effect pool. Inactive GameObjects are reused.
    /// </summary>
    List<MayCovidToken> m_tokenObjList = new List<MayCovidToken>();

    bool m_unlockEvent;
    /// <summary>
    /// True from a bird spawn until the next CollectToken. While set, both InitTimer overloads
    /// return early, so only one bird cycle runs at a time.
    /// </summary>
    bool m_tokenInScreen;
    public bool m_shownLastChance;

    /// <summary>
    /// Birds spawned since the last ad offer. OnClickBird compares it with SpawnAdEveryTokenClaim.
    /// </summary>
    public int m_spawnTokenTimes;
    
    public EvtMayCovidCollectHearts(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    public bool EventUnlock
    {
        get
        {
            // Either condition unlocks the event, so a prestiged player skips the stage
            // requirement. m_eventStageUnlock is assigned in InitInternal, which must run before
            // this is read.
            return ((int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= this.m_eventStageUnlock);
        }
    }
    public int SpawnAdEveryTokenClaim{get{return 5;}}
    public int MiniChestMaxLvl{get{return 10;}}
    public bool IsMaxMiniChestLvl{get{return (int)m_miniChestLvl >= MiniChestMaxLvl;}}
    
    public bool IsIapDressPurchased
    {
        get
        {
            int dressId = 71;
            // Owning either the head or the body of the dress counts as purchased here.
            return ManagerBase<AvatarManager>.Instance.IsOwnedDress(dressId, DressData.DRESS_TYPE.Head) ||
                   ManagerBase<AvatarManager>.Instance.IsOwnedDress(dressId, DressData.DRESS_TYPE.Body);
        }
    }
    
    public bool IsAllDressPurchased
    {
        get
        {
            int[] dressIds = new[] {72};
            for (int i = 0; i < dressIds.Length; i += 1)
            {
                // Unlike IsIapDressPurchased, both the head and the body must be owned for each
                // listed id.
                if (!ManagerBase<AvatarManager>.Instance.IsOwnedDress(dressIds[i], DressData.DRESS_TYPE.Head) ||
                    !ManagerBase<AvatarManager>.Instance.IsOwnedDress(dressIds[i], DressData.DRESS_TYPE.Body))
                {
                    return false;
                }
            }

            return true;
        }
    }
    
    public int DressSetTokenCost{get{return 500;}}
    /// <summary>
    /// Gem cost is the token shortfall. For example, 320 tokens gives 500 − 320 = 180 gems; it goes
    /// negative once the balance exceeds the cost.
    /// </summary>
    public int GetDressSetDiamondPrice{get{return DressSetTokenCost-(int)m_tokenPoints;}}
    /// <summary>
    /// Same shortfall rule against the current tier's chest price; at tier 1 (300) with 120 tokens
    /// the cost is 180 gems.
    /// </summary>
    public int GetMiniChestDiamondPrice{get{return GetMiniChestPrice()-(int)m_tokenPoints;}}
    
    public int EpicMaterialTokenPrice{get{return 75;}}
    public int RareMaterialTokenPrice{get{ return 20; }}
    public int NormalMaterialTokenPrice {get { return 3; }}
    
    public int MaxEpicMaterialStockCount{get{return 2;}}
    public int MaxRareMaterialStockCount{get{return 8;}}
    public int MaxNormalMaterialStockCount{get{return 100;}}

    public ObscuredInt ConvertedLightSeed
    {
        get
        {
            // Each token is worth 25 light seed; a balance of 40 converts to 1000.
            return m_tokenPoints * 25;
        }
    }

    public void ConvertLightSeed()
    {
        // The amount is read for the popup and for the grant before the balance is zeroed, so both
        // see the full value.
        ManagerBase<StageManagerUI>.Instance.DisplayLightSeedDiscoverPopUp(ConvertedLightSeed, StageManagerUI.POP_STYLE.Stack);
        ManagerBase<GuildManager>.Instance.AddLightSeed(ConvertedLightSeed, true);
        m_tokenPoints = 0;
        SaveSystem.SaveGame(true);
    }
    
    public int GetMaterialTokenPrice(int matID)
    {
        GuildMaterial material = ManagerBase<GuildManager>.Instance.GetMaterial(matID);
        int price = 0;
        // Rarities outside the three cases leave the price at 0.
        switch (material.m_data.m_rarity)
        {
            case MaterialData.RARITY.Epic:
                price = EpicMaterialTokenPrice;
                break;
            case MaterialData.RARITY.Rare:
                price = RareMaterialTokenPrice;
                break;
            case MaterialData.RARITY.Normal:
                price = NormalMaterialTokenPrice;
                break;
        }

        return price;
    }

    /// <summary>
    /// Same rarity switch as GetMaterialTokenPrice, here returning the stock cap (2, 8 or 100); the
    /// local is named price but holds a count.
    /// </summary>
    public int GetMaxMaterialStockCount(int matID)
    {
        GuildMaterial material = ManagerBase<GuildManager>.Instance.GetMaterial(matID);
        int price = 0;
        switch (material.m_data.m_rarity)
        {
            case MaterialData.RARITY.Epic:
                price = MaxEpicMaterialStockCount;
                break;
            case MaterialData.RARITY.Rare:
                price = MaxRareMaterialStockCount;
                break;
            case MaterialData.RARITY.Normal:
                price = MaxNormalMaterialStockCount;
                break;
        }

        return price;
    }

    public int GetRemainingMaterialCount(int matID)
    {
        // A material never bought has its full cap left. Otherwise remaining is cap minus bought,
        // floored at 0: a rare material with 5 bought leaves 3, and with 10 bought leaves 0.
        if (m_materialPurchaseDataDict.TryGetValue(matID, out var count))
        {
            int remainingCount = GetMaxMaterialStockCount(matID) - count;
            remainingCount = Mathf.Max(0, remainingCount);
            return remainingCount;
        }
        else
        {
            return GetMaxMaterialStockCount(matID);
        }
        
    }

    public bool CanClaimEventDressSet
    {
        get
        {
            return m_tokenPoints >= DressSetTokenCost;
        }
    }
    
    public bool CanClaimMiniChest
    {
        get
        {
            return m_tokenPoints >= GetMiniChestPrice();
        }
    }
    
    protected override void InitInternal()
    {
        // The completion callback is attached a few lines later, before any path below can start
        // or fire the timer.
        m_spawnTimer = new TimerCooldown(false,false);
        
        // Must be set before EventUnlock is read further down.
        m_eventStageUnlock = 11;
        
        m_tokenBirdContainer = new GameObject("MayCovidBirdContainer");
        // Both containers sit at z = −360, the same depth RewardAdsWatched uses for its spawn
        // position.
        m_tokenBirdContainer.transform.SetPositionZ(-360);
        m_tokenObjContainer = new GameObject("MayCovidTokenObjContainer");
        m_tokenObjContainer.transform.SetPositionZ(-360);

        m_tokenBirdPrefab = Resources.Load("Objects/MayCovidBird") as GameObject;
        m_tokenObjPrefab = Resources.Load("Objects/MayCovidToken") as GameObject;

        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);
        
        // Started and still inside the active window: show the button and resume the countdown.
        // Past that window: show the main popup once, unless it was already shown or a prestige is
        // running, in which case only the button appears.
        if (m_eventStarted)
        {
            Debug.Log("[EVT_MAYCOVID19] STARTED EVENT");
            if (GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("MAY_COVID_19") == true)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayMayCovidButtonUI(true, false);
                // If the saved out time has already passed, the bird spawns right away instead of
                // restarting the countdown.
                if (TimeManager.Instance.ServerUtcTime.CompareTo(m_tokenBirdOutTime) >= 0)
                {
                    OnTimerEnd();
                }
                else
                {
                    // The difference taken here is server time minus the saved out time, and
                    // InitTimer(float) subtracts it from the full spawn delay.
                    TimeSpan time = TimeManager.Instance.ServerUtcTime - m_tokenBirdOutTime;
                    InitTimer((float)time.TotalSeconds);
                }

                // Starts the midnight watcher for a started event; CollectToken starts one for the
                // first claim instead.
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                m_shownLastChance = false;
            }
            else
            {
                if (!m_shownLastChance && !ManagerBase<PrestigeManager>.Instance.isPrestiging)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayMayCovidMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
                }
                else if(!m_shownLastChance)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayMayCovidButtonUI(true, false);
                }
            }

            CheckForReminder();
        }
        else
        {
            Debug.Log("[EVT_MAYCOVID19] EVENT NOT STARTED");
            
            // Not started yet: a locked player waits for progress events through CheckProgress, an
            // unlocked one starts the countdown, and an inactive event is quit outright.
            if (GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("MAY_COVID_19") == true) 
            {
                m_unlockEvent = EventUnlock;
                if (!m_unlockEvent)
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
                QuitEvent();
            }
        }
    }

    public int GetTokenAmount(bool withAd = false)
    {
        // One token per claim, or ten with an ad.
        int amount = 1;
        if (withAd)
        {
            amount *= 10;
        }
        return amount;
    }

    public int GetGemUpgradePacketLevel(int level)
    {
        // Level 1 and level 2 both give 100, then it doubles each level: level 3 gives 200 and
        // level 4 gives 400.
        int packet = 100;

        if (level > 1)
        {
            packet = (int)(100 * Mathf.Pow(2, level - 2));
        }

        return packet;
    }
    
    public void AddTokenPoint(int tokenPoints)
    {
        // Negative values are allowed here, which is how PurchaseMaterial deducts cost; the result
        // is floored at 0.
        m_tokenPoints += tokenPoints;
        if (m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }
    }

    public void PurchaseMaterial(int matID, int quantity)
    {
        // The purchase count is recorded before the cost is charged. For two rare materials, 2 ×
        // 20 = 40 tokens are deducted; AddTokenPoint floors the balance at 0 rather than refusing
        // the buy.
        if (m_materialPurchaseDataDict.TryGetValue(matID, out var count))
        {
            count += quantity;
            m_materialPurchaseDataDict[matID] = count;
        }
        else
        {
            m_materialPurchaseDataDict.Add(matID, quantity);
        }

        int cost = GetMaterialTokenPrice(matID) * quantity;
        AddTokenPoint(-cost);
    }

    public void CheckForReminder()
    {
        bool activateReminder = false;
            
        // The reminder turns on if the dress set is affordable and not fully owned, if the mini
        // chest is affordable, or if the event is past its active window before grace.
        if(!IsAllDressPurchased && CanClaimEventDressSet)
        {
            activateReminder = true;
        }
        
        if (CanClaimMiniChest)
        {
            activateReminder = true;
        }

        if (!GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("MAY_COVID_19"))
        {
            activateReminder = true;
        }

        if (activateReminder)
        {
            ManagerBase<StageManagerUI>.Instance.m_mayCovidButtonUI.ActivateReminder(true);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.m_mayCovidButtonUI.ActivateReminder(false);
        }
    }
    
    public override void NewStart()
    {
        // The mini chest tier, the chest purchase count and the material purchase counts are not
        // touched here; the collect reset time is rescheduled asynchronously once server time
        // syncs.
        m_tokenPoints = 0;
        m_tokenCollected = 0;
        m_eventStarted = false;

        m_shownLastChance = false;

        m_eventBundlePurchased = false;
        m_eventStaffChestPurchased = false;

        //reset collect time
        SetNextResetCollectTime();
    }
    
    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayMayCovidButtonUI(false, false);

        // Marks the last-chance popup as shown, so InitInternal will not show it again.
        m_shownLastChance = true;
        SaveSystem.SaveGame(true);
    }
    
    public void EnterEventAnalytic()
    {
        // The analytics entry event is sent at most once per event run, since it flips
        // m_eventStarted.
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterEvent("MAY_COVID_19");
            m_eventStarted = true;
        }
    }
    
    //MAIN

    void InitTimer()
    {
        // Skips starting a countdown while a bird is still unclaimed or one is already running.
        if (m_tokenInScreen)
        {
            return;
        }
        if (m_spawnTimer.CountDownStarted)
        {
            return;
        }
        float spawnTime = 15f;
        // Up to 49 claims the delay is 15 s. After that it is 15 + claims − 49, clamped to 15..60:
        // 60 claims gives 26 s and 100 claims gives 60 s.
        if((int)m_tokenCollected > 49)
        {
            spawnTime += (int)m_tokenCollected + 1 - 50;
            spawnTime = Mathf.Clamp(spawnTime, 15f, 60f);
        }
        // The out time is stored alongside the timer so a reload can resume or fire it.
        m_tokenBirdOutTime = TimeManager.Instance.ServerUtcTime.AddSeconds(spawnTime);
        m_spawnTimer.SetOutTime(spawnTime);
        m_spawnTimer.Start();
    }
    
    /// <summary>
    /// Resume variant: same delay rules, then the passed-in amount is subtracted before the out
    /// time and the timer are set.
    /// </summary>
    void InitTimer(float timePassed)
    {
        if (m_tokenInScreen)
        {
            return;
        }
        if (m_spawnTimer.CountDownStarted)
        {
            return;
        }
        float spawnTime = 15f;
        
        if((int)m_tokenCollected > 49)
        {
            spawnTime += (int)m_tokenCollected + 1 - 50;
            spawnTime = Mathf.Clamp(spawnTime, 15f, 60f);
        }
        
        spawnTime -= timePassed;
        
        m_tokenBirdOutTime = TimeManager.Instance.ServerUtcTime.AddSeconds(spawnTime);
        m_spawnTimer.SetOutTime(spawnTime);
        m_spawnTimer.Start();
    }
    
    void OnTimerEnd()
    {
        // A bird spawns only while the event is fully active, unlike InitInternal, which checks
        // the grace-period window.
        if (GameEventManager.Instance.CheckEventIsActive("MAY_COVID_19") == false)
        {
            return;
        }
        
        SpawnTokenBird().Play();
        // Counts toward the ad offer checked in OnClickBird.
        m_spawnTokenTimes += 1;
    }

    void CheckProgress()
    {
        // Runs on each player progress event; it spawns the first bird only once, when EventUnlock
        // first turns true.
        if (!m_unlockEvent)
        {
            if (EventUnlock)
            {
                m_unlockEvent = true;
                SpawnTokenBird().Play();
                m_spawnTokenTimes += 1;
            }
        }
    }
    
    public void BuyEventDressSet(int id, bool withDiamond, Callback completeCallback)
    {
        // With gems, only the shortfall is charged and the balance is wiped. With tokens, 500 is
        // subtracted. Either way the balance is floored at 0 below.
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressSetDiamondPrice, true);
            m_tokenPoints = 0;
        }
        else
        {
            m_tokenPoints -= DressSetTokenCost;
        }

        if (m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }
        
        //Get Dress
        DressData headDress = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Head);
        // The same id is used to look up both the head and the body piece.
        DressData bodyDress = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Body);
        ManagerBase<AvatarManager>.Instance.GetNewDress(headDress.m_id, headDress.m_dressType, true);
        ManagerBase<AvatarManager>.Instance.GetNewDress(bodyDress.m_id, bodyDress.m_dressType, true);
        
        // First-dress analytics fire only once; the flag is saved in GetSave.
        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("MAY_COVID_19");
            m_trackedFirstDressComplete = true;
        }
        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(headDress.m_id, "MAY_COVID_19", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(bodyDress.m_id, "MAY_COVID_19", DressData.DRESS_TYPE.Body);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(headDress.m_id, "MAY_COVID_19", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(bodyDress.m_id, "MAY_COVID_19", DressData.DRESS_TYPE.Body);
        }
        
        //end reminder
        CheckForReminder();
        
        // Runs as a coroutine so the two reward popups show one after the other.
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(id, completeCallback));

        SaveSystem.SaveGame(true);
    }

    IEnumerator DisplayBoughtDress(int id, Callback completeCallback)
    {
        // The caller's callback runs before the reward popups appear, not after they close.
        if (completeCallback != null)
        {
            completeCallback.Invoke();
        }
        
        //Display Dress Reward
        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; }, StageManagerUI.POP_STYLE.Stack);

        // The body popup waits until the head popup reports back through its callback.
        while (!displayed)
        {
            yield return null;
        }

        displayed = false;

        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; }, StageManagerUI.POP_STYLE.Stack);
        while (!displayed)
        {
            yield return null;
        }
    }

    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        // The chest is rolled from the current tier before the tier is raised below; the analytics
        // calls also report this pre-increment tier.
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

        if (m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }

        // completeAnim is called here and is also handed to the discover popup at the end.
        if (completeAnim != null)
        {
            completeAnim.Invoke();
        }
        
        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyMiniChest(m_miniChestLvl, "MAY_COVID_19");
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteMiniChest(m_miniChestLvl, "MAY_COVID_19");
        }
        
        m_miniChestBought += 1;
        // The tier stops at 10; m_miniChestBought keeps counting past that.
        if ((int)m_miniChestLvl < MiniChestMaxLvl)
        {
            m_miniChestLvl += 1;	
        }

        SaveSystem.SaveGame(false);
        CheckForReminder();
        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.MayCovidBox, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    void CollectToken(int count)
    {
        // The first claim marks the event started and begins watching for the midnight reset.
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }

        // Clearing this flag before InitTimer lets the next countdown start.
        m_tokenInScreen = false;
        m_tokenPoints += count;
        // One claim adds 1 to the daily count, whatever token amount it grants.
        m_tokenCollected += 1;

        CheckForReminder();
        InitTimer();
        SaveSystem.SaveGame(false);
    }

    public void RewardAdsWatched(bool watchAds)
    {
        Vector3 pos = Vector3.zero;
        pos.z = -360f;

        if (watchAds)
        {
            int count = GetTokenAmount(watchAds);
            CollectToken(count);
            // Caps the visual effect at 30 objects; the full count has already been credited
            // above.
            if (count > 30)
            {
                count = 30;
            }
            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(count, pos));
        }
        else
        {
            CollectToken(GetTokenAmount());
            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(1, pos));
        }
    }

    public ChestShopItem GetMiniChestData()
    {
        ChestShopItem chestItem = new ChestShopItem();

        // Tiers 1–10 give 5–14 orbs and 1–5 staffs. Any other tier falls back to 8 orbs and 2
        // staffs.
        switch ((int)m_miniChestLvl)
        {
            case 1:
                chestItem.m_orbQuantity = 5;
                chestItem.m_staffQuantity = 1;
                break;
            
            case 2:
                chestItem.m_orbQuantity = 6;
                chestItem.m_staffQuantity = 1;
                break;
            
            case 3:
                chestItem.m_orbQuantity = 7;
                chestItem.m_staffQuantity = 2;
                break;
            
            case 4:
                chestItem.m_orbQuantity = 8;
                chestItem.m_staffQuantity = 2;
                break;
            
            case 5:
                chestItem.m_orbQuantity = 9;
                chestItem.m_staffQuantity = 3;
                break;
            
            case 6:
                chestItem.m_orbQuantity = 10;
                chestItem.m_staffQuantity = 4;
                break;
            
            case 7:
                chestItem.m_orbQuantity = 11;
                chestItem.m_staffQuantity = 4;
                break;
            
            case 8:
                chestItem.m_orbQuantity = 12;
                chestItem.m_staffQuantity = 5;
                break;
            
            case 9:
                chestItem.m_orbQuantity = 13;
                chestItem.m_staffQuantity = 5;
                break;
            
            case 10:
                chestItem.m_orbQuantity = 14;
                chestItem.m_staffQuantity = 5;
                break;

            default:
                chestItem.m_orbQuantity = 8;
                chestItem.m_staffQuantity = 2;
                break;
        }

        return chestItem;
    }

    public int GetMiniChestPrice()
    {
        // Price rises by 100 per tier: tier 1 is 300 and tier 10 is 1200.
        int price = 300 + ((int) m_miniChestLvl-1) * 100;
        return price;
    }

    public void OnClickBird(Vector3 pos)
    {
        int count = 1;
        
        // The first click shows the intro overlay and grants a token without the token effect.
        if (!m_eventStarted)
        {
            count = GetTokenAmount();
            ManagerBase<StageManagerUI>.Instance.DisplayMayCovidIntroOverlay();
            CollectToken(count);
        }
        else
        {
            // Below five spawns a click grants a token. From five on, a click opens the ad offer
            // and resets the counter when another ad may spawn, otherwise it grants normally. The
            // ad branch skips CollectToken, so no new countdown starts until RewardAdsWatched
            // runs.
            if (m_spawnTokenTimes < SpawnAdEveryTokenClaim)
            {
                count = GetTokenAmount();
                GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(count, pos));
                CollectToken(count);
            }
            else
            {
                if (ManagerBase<LiveOpsTokenHunt>.Instance.CanSpawnOtherAds)
                {
                    m_spawnTokenTimes = 0;
                    ManagerBase<StageManagerUI>.Instance.DisplayMayCovidAdsUI(StageManagerUI.POP_STYLE.Stack);
                }
                else
                {
                    count = GetTokenAmount();
                    GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(count, pos));
                    CollectToken(count);
                }
            }
        }
    }

    IEnumerator SpawnTokenObjectRoutine(int num, Vector3 pos)
    {
        Vector3 currPos = pos;
        for (int i = 0; i < num; i += 1)
        {
            SpawnTokenObject(currPos);
            float randAngle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float randDist = UnityEngine.Random.Range(0.3f, 0.5f);
            // Each object lands at the original position plus a unit-circle direction plus 0.3–0.5
            // on both axes. currPos is reset afterwards, so offsets never accumulate.
            currPos.x += Mathf.Cos(randAngle) + randDist;
            currPos.y += Mathf.Sin(randAngle) + randDist;
            yield return new WaitForSeconds(0.075f);
            currPos = pos;
        }
    }

    MayCovidBird SpawnTokenBird()
    {
        MayCovidBird may = null;
        // The flag is set even when a pooled bird is reused, which blocks InitTimer until
        // CollectToken.
        m_tokenInScreen = true;
        
        for (int i = 0; i < m_tokenBirdList.Count; i += 1)
        {
            if (!m_tokenBirdList[i].m_isInScreen)
            {
                may = m_tokenBirdList[i];
                break;
            }
        }

        if (may == null)
        {
            // A new bird starts at the container origin and is bound to this event through Init
            // before it joins the pool.
            GameObject birdObj = GameObject.Instantiate(m_tokenBirdPrefab, m_tokenBirdContainer.transform);
            birdObj.transform.localPosition = Vector3.zero;
            MayCovidBird mayScript = birdObj.GetComponent<MayCovidBird>();

            may = mayScript;
            may.Init(this);
            m_tokenBirdList.Add(may);
        }

        return may;
    }
    
    public MayCovidToken SpawnTokenObject(Vector3 pos)
    {
        MayCovidToken token = null;

        for (int i = 0; i < m_tokenObjList.Count; i += 1)
        {
            // A token counts as free once its GameObject has deactivated itself.
            if (!m_tokenObjList[i].gameObject.activeSelf)
            {
                token = m_tokenObjList[i];
                break;
            }
        }

        if (token == null)
        {
            GameObject tokenObj = GameObject.Instantiate(m_tokenObjPrefab, m_tokenObjContainer.transform);
            MayCovidToken tokenScript = tokenObj.GetComponent<MayCovidToken>();

            token = tokenScript;
            m_tokenObjList.Add(token);
        }

        token.transform.SetPositionXY(pos.x, pos.y);
        token.Play();

        return token;
    }

    IEnumerator UpdateResetCountTime()
    {
        //keep updating count (check) after first time get collect token
        //wait for next day (00:00 local time) to reset collect count
        while (true)
        {
            // Time checks wait for server sync so the comparison uses synced local time.
            if (!TimeManager.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }
            
            DateTime localDateTime = TimeManager.Instance.GetLocalTimeZone();

            // Once local time reaches the stored midnight, the daily count is reset through
            // SetNextResetCollectTime and this watcher ends. That routine starts a fresh watcher,
            // so the cycle repeats each day.
            int result = DateTime.Compare(localDateTime, m_resetCollectCountTime);
            if (result >= 0)
            {
                //reset token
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

    #region CHEATING
    public void OnCheat()
    {
        m_tokenPoints += 11;
    }
    #endregion CHEATING

    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    IEnumerator SetNextResetCollectTimeRoutine()
    {
        while (true)
        {
            if (!TimeManager.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }
            DateTime localDateTime = TimeManager.Instance.GetLocalTimeZone();
            // Truncates to the local date and adds a day, so a local time of 14:30 schedules the
            // reset for 00:00 the next day.
            DateTime nextResetTime = new DateTime(localDateTime.Year, localDateTime.Month, localDateTime.Day);
            nextResetTime = nextResetTime.AddDays(1);
            m_resetCollectCountTime = nextResetTime;
            // Zeroing the count also brings the spawn delay back to 15 s.
            m_tokenCollected = 0;

            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
            //save game after set up a new reset collect time
            break;
        }

        // Reached only after the loop breaks, so the save happens once the new reset time is in
        // place.
        SaveSystem.SaveGame(false);
    }
    
    public override string GetSave()
    {
        // m_tokenCollected is stored as m_tokenCount and m_tokenBirdOutTime as
        // m_tokenSpawnOutTime; Load maps them back the same way.
        EventLoadSaveData saveData = new EventLoadSaveData()
        {
            m_eventCode = m_eventCode,
            m_tokenPoints = m_tokenPoints,
            m_eventStarted = m_eventStarted,
            m_tokenCount = m_tokenCollected,
            m_resetCollectCountTime = m_resetCollectCountTime,
            m_shownLastChance = m_shownLastChance,
            m_eventBundlePurchased = m_eventBundlePurchased,
            m_eventStaffChestPurchased = m_eventStaffChestPurchased,
            m_trackedFirstDressComplete = m_trackedFirstDressComplete,
            m_tokenSpawnOutTime = m_tokenBirdOutTime,
            m_miniChestBought = m_miniChestBought,
            m_miniChestLvl = m_miniChestLvl,
            m_materialPurchaseDataDict = m_materialPurchaseDataDict
        };

        return JsonConvert.SerializeObject(saveData);
    }

    public override void Load(string loadData)
    {
        EventLoadSaveData saveData = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);
        // Save data from a different event code is discarded and the event restarts fresh instead
        // of restoring.
        if (saveData.m_eventCode != m_eventCode)
        {
            //new event started while loading
            this.NewStart();
        }
        else
        {
            this.m_eventCode = saveData.m_eventCode;
            this.m_tokenPoints = saveData.m_tokenPoints;
            this.m_eventStarted = saveData.m_eventStarted;
            this.m_tokenCollected = saveData.m_tokenCount;
            this.m_resetCollectCountTime = saveData.m_resetCollectCountTime;
            this.m_shownLastChance = saveData.m_shownLastChance;
            this.m_eventBundlePurchased = saveData.m_eventBundlePurchased;
            this.m_eventStaffChestPurchased = saveData.m_eventStaffChestPurchased;
            this.m_trackedFirstDressComplete = saveData.m_trackedFirstDressComplete;
            this.m_tokenBirdOutTime = saveData.m_tokenSpawnOutTime;
            this.m_miniChestBought = saveData.m_miniChestBought;
            this.m_miniChestLvl = saveData.m_miniChestLvl;
            this.m_materialPurchaseDataDict = saveData.m_materialPurchaseDataDict;
        }
    }

    /// <summary>
    /// Plain JSON shape for GetSave and Load. When the JSON lacks a member, deserialization keeps
    /// its initializer, so the mini chest tier defaults to 1, the chest count to 0 and the
    /// dictionary to empty.
    /// </summary>
    public class EventLoadSaveData
    {
        public string m_eventCode;
        public int m_tokenPoints;
        public int m_tokenCount;
        public int m_miniChestBought = 0;
        public int m_miniChestLvl = 1;
        public bool m_eventStarted;
        public bool m_shownLastChance;
        public DateTime m_resetCollectCountTime;
        public DateTime m_tokenSpawnOutTime;
        public bool m_eventBundlePurchased;
        public bool m_eventStaffChestPurchased;
        public bool m_trackedFirstDressComplete;
        public Dictionary<int, int> m_materialPurchaseDataDict = new Dictionary<int, int>();
    }
}
