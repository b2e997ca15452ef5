/*
 * Runs a daily token-collecting event in which a timer spawns a clickable bird, and clicking it or
 * watching a reward ad credits token points. Those points buy a dress set, a mini chest whose
 * level rises with each purchase, or guild materials, or they convert into light seeds.
 * InitInternal decides at load whether to show the event UI, start or resume the spawn countdown,
 * or wait for player progress to unlock the event. SpawnTokenBird sets m_tokenInScreen,
 * CollectToken clears it and restarts the countdown, and InitTimer refuses to start while a bird
 * is out, so only one bird cycle runs at a time. Coroutines wait for server time sync before
 * resetting the daily collect count at the next local midnight, and GetSave/Load round-trip the
 * persistent fields as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Holds both the persistent event progress and scene-only objects pooled for birds and tokens;
/// only the fields copied into EventLoadSaveData survive a reload.
/// </summary>
public class EvtEvmevanDayCollectToken : EventMission
{
    /// <summary>
    /// Spendable balance; every spend path clamps it back to zero if it would go negative.
    /// </summary>
    public ObscuredInt m_tokenPoints;
    /// <summary>
    /// Tokens collected since the last daily reset; lengthens the spawn delay in InitTimer and is
    /// zeroed by SetNextResetCollectTimeRoutine.
    /// </summary>
    public ObscuredInt m_tokenCollected;
    /// <summary>
    /// Starts at 1 and rises by one per mini chest purchase up to MiniChestMaxLvl; selects both the
    /// chest contents and its price.
    /// </summary>
    public ObscuredInt m_miniChestLvl = 1;
    
    /// <summary>
    /// Incremented once per mini chest purchase and saved.
    /// </summary>
    public int m_miniChestBought;
    /// <summary>
    /// Maps material id to units already bought; compared against the rarity cap in
    /// GetRemainingMaterialCount.
    /// </summary>
    public Dictionary<int, int> m_materialPurchaseDataDict = new Dictionary<int, int>();
    
    public ObscuredBool m_eventBundlePurchased;
    public ObscuredBool m_eventStaffChestPurchased;
    
    /// <summary>
    /// Keeps the first-dress analytic from firing more than once, including across saves.
    /// </summary>
    public bool m_trackedFirstDressComplete;
    
    /// <summary>
    /// Prefabs are loaded in InitInternal and instantiated on demand under the matching container.
    /// </summary>
    private GameObject m_tokenBirdPrefab;
    private GameObject m_tokenBirdContainer;
    
    private GameObject m_tokenObjPrefab;
    private GameObject m_tokenObjContainer;
    
    /// <summary>
    /// Local-time midnight after which the daily collect count resets.
    /// </summary>
    private DateTime m_resetCollectCountTime;
    /// <summary>
    /// Server UTC time at which the current spawn countdown ends; saved so a reload can resume it.
    /// </summary>
    private DateTime m_tokenBirdOutTime;

    /// <summary>
    /// Countdown whose completion callback is OnTimerEnd, which spawns the next bird.
    /// </summary>
    private TimerCooldown m_spawnTimer;
    
    /// <summary>
    /// Latched true once EventUnlock passes, so CheckProgress spawns the first bird only once.
    /// </summary>
    private bool m_unlockEvent;
    public const float UPDATE_INTERVAL = 90.0f;

    /// <summary>
    /// True from a bird spawn until a token is collected; blocks InitTimer so no second countdown
    /// starts while a bird is out.
    /// </summary>
    private bool m_tokenInScreen;
    /// <summary>
    /// Set when the event is quit, so the end-of-event popup is not shown again on later loads.
    /// </summary>
    public bool m_shownLastChance;

    /// <summary>
    /// Pools reused by SpawnTokenBird and SpawnTokenObject instead of instantiating each time.
    /// </summary>
    private List<EvmevanDayBird> m_tokenBirdList = new List<EvmevanDayBird>();
    private List<EvmevanDayToken> m_tokenObjList = new List<EvmevanDayToken>();

    /// <summary>
    /// Bird spawns since the last ad offer; compared with SpawnAdEveryTokenClaim in OnClickBird.
    /// </summary>
    public int m_spawnTokenTimes;

    public EvtEvmevanDayCollectToken(string eventCode) : base (eventCode)
    {
        m_eventCode = eventCode;
    }
    
    public event Action m_updateUI;

    /// <summary>
    /// Unlocked for any player who has prestiged at least once, otherwise once the stage reaches
    /// m_eventStageUnlock, which InitInternal sets to 11.
    /// </summary>
    public bool EventUnlock {
        get
        {
            return ((int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock);
        }
    }

    /// <summary>
    /// After this many bird spawns, the next click offers an ad instead of crediting a token
    /// directly.
    /// </summary>
    public int SpawnAdEveryTokenClaim
    {
        get
        {
            return 5;
        }
    }

    public int MiniChestMaxLvl
    {
        get { return 10; }
    }

    public bool IsMaxMiniChestLvl
    {
        get
        {
            return ((int) m_miniChestLvl >= MiniChestMaxLvl);
        }
    }

    /// <summary>
    /// Only dress id 69 is checked, and both its head and body parts must be owned for this to be
    /// true.
    /// </summary>
    public bool IsAllDressPurchased {
        get {
            int[] idList =
            {
                69
            };

            for (int i = 0; i < idList.Length; i++) {
                if (!ManagerBase<AvatarManager>.Instance.IsOwnedDress(idList[i], DressData.DRESS_TYPE.Head) ||
                    !ManagerBase<AvatarManager>.Instance.IsOwnedDress(idList[i], DressData.DRESS_TYPE.Body))
                    return false;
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
    /// Gems charged equal the missing tokens one for one: with 320 points against the 500 cost, the
    /// price is 180.
    /// </summary>
    public int GetDressSetDiamondPrice {
        get
        {
            int remainingTokens = DressSetTokenCost - (int)m_tokenPoints;
            
            return remainingTokens;
        }
    }

    /// <summary>
    /// Same shortfall rule for the mini chest: at level 3 the price is 500, so with 420 points the
    /// gem price is 80.
    /// </summary>
    public int GetMiniChestDiamondPrice {
        get
        {
            var tokenCost = GetMiniChestPrice();
            int remainingTokens = tokenCost - (int)m_tokenPoints;
            
            return remainingTokens;
        }
    }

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
    /// Each token is worth 20 light seeds, so 35 tokens convert to 700.
    /// </summary>
    public ObscuredInt ConvertedLightSeed {
        get {
            var convertedSeeds = m_tokenPoints * 20;
            return convertedSeeds;
        }
    }

    /// <summary>
    /// Converts the whole balance at once, zeroes it, and saves immediately so the seeds and the
    /// cleared balance persist together.
    /// </summary>
    public void ConvertLightSeed() {
        ManagerBase<GuildManager>.Instance.AddLightSeed(ConvertedLightSeed, true);
        m_tokenPoints = 0;

        SaveSystem.SaveGame(true);
    }
    
    /// <summary>
    /// Price comes from the material's rarity; a rarity other than Epic, Rare or Normal falls
    /// through and costs 0. For example, an Epic material costs 75 tokens.
    /// </summary>
    public int GetMaterialTokenPrice(int matID)
    {
        GuildMaterial guildMat = ManagerBase<GuildManager>.Instance.GetMaterial(matID);
        int price = 0;
        
        switch (guildMat.m_data.m_rarity)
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
    /// Per-rarity purchase cap for one event; any other rarity gets a cap of 0.
    /// </summary>
    public int GetMaxMaterialStockCount(int matID)
    {
        GuildMaterial guildMat = ManagerBase<GuildManager>.Instance.GetMaterial(matID);
        int stock = 0;
        
        switch (guildMat.m_data.m_rarity)
        {
            case MaterialData.RARITY.Epic:
                stock = MaxEpicMaterialStockCount;
                break;
            case MaterialData.RARITY.Rare:
                stock = MaxRareMaterialStockCount;
                break;
            case MaterialData.RARITY.Normal:
                stock = MaxNormalMaterialStockCount;
                break;
        }
        
        return stock;
    }

    /// <summary>
    /// A never-bought material returns the full cap; otherwise the result is the cap minus units
    /// bought, floored at 0. For example, a Rare material with 5 bought gives 8 - 5 = 3.
    /// </summary>
    public int GetRemainingMaterialCount(int matID)
    {
        int currentMatPurchaseCount;
        
        if (m_materialPurchaseDataDict.TryGetValue(matID, out currentMatPurchaseCount))
        {
            int remainingCount = GetMaxMaterialStockCount(matID) - currentMatPurchaseCount;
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
            return (int) m_tokenPoints >= DressSetTokenCost;
        }
    }

    public bool CanClaimMiniChest
    {
        get
        {
            return (int) m_tokenPoints >= GetMiniChestPrice();
        }
    }
    
    /// <summary>
    /// Order matters here: the timer callback, containers and prefabs must be set up before any
    /// branch below calls InitTimer, OnTimerEnd or SpawnTokenBird.
    /// </summary>
    protected override void InitInternal()
    {
        m_spawnTimer = new TimerCooldown(false, false);
        m_eventStageUnlock = 11;
        
        m_tokenBirdContainer = new GameObject("EvmevanDayBirdContainer");
        m_tokenBirdContainer.transform.SetPositionZ(-360.0f);
        
        m_tokenObjContainer = new GameObject("EvmevanDayTokenObjContainer");
        m_tokenObjContainer.transform.SetPositionZ(-360.0f);

        m_tokenBirdPrefab = Resources.Load("Objects/EvmevanDayBird") as GameObject ;
        
        m_tokenObjPrefab = Resources.Load("Objects/EvmevanDayToken") as GameObject;
        
        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);
        
        // Started means the player has already collected at least one token in this event.
        if (m_eventStarted)
        {
            Debug.Log("[EVT_EVMEVAN] STARTED EVENT");
            
            if(MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("EVMEVAN_DAY_2020"))
            {
                //Show Button
                ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayButtonUI(true);
                ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayIAPButtonUI(true);
                
                // If the saved out-time has already passed, the bird spawns at once; otherwise the
                // countdown is restarted from the difference between now and the saved out-time.
                if (MonoSingleton<TimeManager>.Instance.ServerUtcTime.CompareTo(m_tokenBirdOutTime) >= 0) {
                    OnTimerEnd();
                }
                else {
                    TimeSpan timePassed = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_tokenBirdOutTime;
                    InitTimer((float) timePassed.TotalSeconds);
                }
                
                // The daily reset watcher is a coroutine, so it has to be restarted on every load.
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                m_shownLastChance = false;
            }
            else
            {
                // Past the active window, the main popup is shown once unless a prestige is in
                // progress, in which case only the button is shown.
                if(m_shownLastChance == false && ManagerBase<PrestigeManager>.Instance.isPrestiging == false)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
                }
                else if(m_shownLastChance == false)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayButtonUI(true);
                }
            }
            
            // Refreshes the reminder badge on the event button after the button visibility is
            // settled.
            CheckForReminder();
        }
        else
        {
            Debug.Log("[EVT_EVMEVAN] EVENT NOT STARTED");
            
            //Event not started
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("EVMEVAN_DAY_2020"))
            {
                // Not started yet but still active: a player below the unlock waits on the
                // progress event, and an unlocked player gets a countdown to the first bird.
                m_unlockEvent = EventUnlock;

                if (!m_unlockEvent)
                {
                    ManagerBase<PlayerManager>.Instance.m_isProgress +=
                        CheckProgress; //Wait till player progress until boss 10
                }
                else
                {
                    InitTimer();
                }
            }
            else
            {
                // Outside the active window, an event the player never started is closed straight
                // away.
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// One token normally, ten when earned through an ad.
    /// </summary>
    public int GetTokenAmount(bool withAd = false)
    {
        int tokenAmount = 1;

        if (withAd)
        {
            tokenAmount *= 10;
        }

        return tokenAmount;
    }

    /// <summary>
    /// Gem requirement doubles per level from level 2: levels up to 2 need 100, level 3 needs 200,
    /// and level 4 needs 400.
    /// </summary>
    public int GetGemUpgradePacketLevel(int level)
    {
        int gemReq = 100;

        if (level > 1)
        {
            gemReq = (int) (100 * Mathf.Pow(2, (level - 2)));
        }

        return gemReq;
    }

    /// <summary>
    /// Negative arguments are used for spending, so the balance is clamped at zero after adding.
    /// </summary>
    public void AddTokenPoint(int tokenPoints)
    {
        m_tokenPoints += tokenPoints;
        
        if ((int) m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }
    }

    /// <summary>
    /// Callers must check stock and balance first. This records the quantity, then deducts rarity
    /// price times quantity, so 4 Rare units cost 80 tokens, and the balance is clamped at zero.
    /// </summary>
    public void PurchaseMaterial(int matID, int quantity)
    {
        int currentMatPurchaseCount;
        
        if (m_materialPurchaseDataDict.TryGetValue(matID, out currentMatPurchaseCount))
        {
            currentMatPurchaseCount += quantity;
            m_materialPurchaseDataDict[matID] = currentMatPurchaseCount;
        }
        else
        {
            m_materialPurchaseDataDict.Add(matID, quantity);
        }

        int price = GetMaterialTokenPrice(matID) * quantity;
        
        AddTokenPoint(-price);
    }

    /// <summary>
    /// The badge shows when an unowned dress set is affordable, when a mini chest is affordable, or
    /// when the event has left its active window.
    /// </summary>
    public void CheckForReminder()
    {
        bool needReminder = false;
        
        if (IsAllDressPurchased == false && CanClaimEventDressSet)
        {
            needReminder = true;
        }

        if (CanClaimMiniChest)
        {
            needReminder = true;
        }

        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod(
            "EVMEVAN_DAY_2020"))
        {
            needReminder = true;
        }
        
        if(needReminder)
        {
            ManagerBase<StageManagerUI>.Instance.m_evmevanDayButtonUI.ActivateReminder(true);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.m_evmevanDayButtonUI.ActivateReminder(false);
        }
    }
    
    /// <summary>
    /// Resets balance, daily count, started and purchase flags for a fresh event; chest level,
    /// material purchases and the first-dress flag are left as they are.
    /// </summary>
    public override void NewStart()
    {
        m_tokenPoints = 0;
        m_tokenCollected = 0;
        m_eventStarted = false;

        m_shownLastChance = false;

        m_eventBundlePurchased = false;
        m_eventStaffChestPurchased = false;
        
        // Schedules the next daily reset, which also starts the reset watcher once server time
        // syncs.
        SetNextResetCollectTime();
    }

    /// <summary>
    /// Hides the event button, marks the last-chance popup as shown, and saves so it stays hidden.
    /// </summary>
    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayButtonUI(false);
        m_shownLastChance = true;

        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Sends the enter-event analytic only on the first entry and marks the event started.
    /// </summary>
    public void EnterEventAnalytic()
    {
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterEvent("EVMEVAN_DAY_2020");
            m_eventStarted = true;
        }
    }
    
    #region SPAWN TOKEN BIRD
    /// <summary>
    /// The delay is 15 s until 50 tokens have been collected today, then grows one second per
    /// token: at 60 collected it is 15 + 61 - 50 = 26 s, capped at 60 s from 94 collected.
    /// </summary>
    void InitTimer()
    {
        if(m_tokenInScreen)
            return;
        
        if(m_spawnTimer.CountDownStarted)
            return;

        float timer = 15;
        if ((int) m_tokenCollected > 49)
        {
            timer += ((int)m_tokenCollected + 1)  - 50;
            timer = Mathf.Clamp(timer, 15, 60);
        }
        
        // The out-time is stored before starting so GetSave can persist it and a reload can
        // resume.
        m_tokenBirdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(timer);
        m_spawnTimer.SetOutTime(timer);
        m_spawnTimer.Start();
    }
    
    /// <summary>
    /// Uses the same delay schedule as InitTimer, reduced by timePassed before it is stored and
    /// started.
    /// </summary>
    void InitTimer(float timePassed)
    {
        if(m_tokenInScreen)
            return;

        if(m_spawnTimer.CountDownStarted)
            return;

        float timer = 15;
        if ((int) m_tokenCollected > 49)
        {
            timer += ((int)m_tokenCollected + 1)  - 50;
            timer = Mathf.Clamp(timer, 15, 60);
        }
        
        timer -= timePassed;
        m_tokenBirdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(timer);
        m_spawnTimer.SetOutTime(timer);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Spawning stops once the event is no longer active, even inside the grace period; each spawn
    /// counts toward the ad offer.
    /// </summary>
    void OnTimerEnd()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EVMEVAN_DAY_2020"))
        {
            return;
        }
        
        SpawnTokenBird().Play();
        m_spawnTokenTimes++;
    }

    /// <summary>
    /// Subscribed to the player's progress event while the event is locked; on the first unlock it
    /// spawns a bird immediately instead of waiting for a countdown.
    /// </summary>
    void CheckProgress()
    {
        if (!m_unlockEvent)
        {
            if (EventUnlock)
            {
                m_unlockEvent = true;
                SpawnTokenBird().Play();
                m_spawnTokenTimes++;
            }
        }
    }
    #endregion
    
    #region REWARD
    /// <summary>
    /// The diamond path charges gems for the token shortfall and zeroes the balance, while the
    /// token path subtracts the full cost. Both paths grant the head and body dresses that share
    /// the given id.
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
        
        if ((int) m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }
        
        DressData setHatdress =  AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Head);
        DressData setBodydress = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Body);

        ManagerBase<AvatarManager>.Instance.GetNewDress(setHatdress.m_id, setHatdress.m_dressType);
        ManagerBase<AvatarManager>.Instance.GetNewDress(setBodydress.m_id, setBodydress.m_dressType);

        // The first-dress analytic fires once per save, whichever payment path was used.
        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("EVMEVAN_DAY_2020");
            m_trackedFirstDressComplete = true;
        }

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(setHatdress.m_id, "EVMEVAN_DAY_2020", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(setBodydress.m_id, "EVMEVAN_DAY_2020", DressData.DRESS_TYPE.Body);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(setHatdress.m_id, "EVMEVAN_DAY_2020", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(setBodydress.m_id, "EVMEVAN_DAY_2020", DressData.DRESS_TYPE.Body);
        }

        CheckForReminder();

        // The display runs as a coroutine, so the save below happens before the reward popups
        // close.
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(id, completeCallback));
        
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Runs the completion callback first, then shows the head reward and the body reward in turn,
    /// waiting for each popup's close callback so the two never overlap.
    /// </summary>
    System.Collections.IEnumerator DisplayBoughtDress(int id, Callback completeCallback)
    {
        if (completeCallback != null)
        {
            completeCallback();
        }
        
        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, ()=>
        {
            displayed = true;
           
        }, StageManagerUI.POP_STYLE.Stack);

        while(!displayed)
        {
            yield return null;
        }

        displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, ()=>
        {
            displayed = true;
           
        }, StageManagerUI.POP_STYLE.Stack);
        
        while(!displayed)
        {
            yield return null;
        }
    }

    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        // Contents and price are both read at the current level, before the level increment
        // further down.
        var orbChestData = GetMiniChestData();
        var chestResult = ManagerBase<ChestManager>.Instance.PurchaseChest(orbChestData);
        
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetMiniChestDiamondPrice, true);
            m_tokenPoints = 0;
        }
        else
        {
            m_tokenPoints -= GetMiniChestPrice();
        }
        
        if ((int) m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }

        if(completeAnim != null)
        {
            completeAnim();
        }
        
        if (withDiamond)
        {
            // Analytics reports the level of the chest just bought, before it is raised.
            ManagerBase<AnalyticsManager>.Instance.BuyMiniChest((int) m_miniChestLvl, "EVMEVAN_DAY_2020");
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteMiniChest((int) m_miniChestLvl, "EVMEVAN_DAY_2020");
        }
        
        // Level rises by one per purchase, stopping at 10; the purchase count keeps growing.
        m_miniChestBought++;
        if ((int) m_miniChestLvl < MiniChestMaxLvl)
        {
            m_miniChestLvl++;
        }

        SaveSystem.SaveGame(false);
        CheckForReminder();
        
        //Open It
        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(chestResult, ChestDiscoverUI.CHEST_TYPE.EvmevanDayBox, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    /// <summary>
    /// The first collection starts the event, sending the analytic and starting the daily reset
    /// watcher.
    /// </summary>
    void CollectToken(int count)
    {
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }
        
        // Cleared before InitTimer, which would otherwise return early and leave no countdown
        // running.
        m_tokenInScreen = false;
        
        m_tokenPoints += count;
        m_tokenCollected += 1;

        CheckForReminder();
        InitTimer();
        
        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// A watched ad credits 10 tokens; the number of visual token objects is capped at 30
    /// regardless of the amount credited. Declining the ad credits a single token with one visual.
    /// </summary>
    public void RewardAdsWatched(bool watchAds)
    {
        Vector3 spawnPos = Vector3.zero;
        spawnPos.z = -360;
        
        if (watchAds)
        {
            int amount = GetTokenAmount(watchAds);
            CollectToken(amount);

            if (amount > 30)
            {
                amount = 30;
            }
            
            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(amount, spawnPos));
        }
        else
        {
            CollectToken(GetTokenAmount());
            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(1, spawnPos));
        }
    }
    #endregion

    /// <summary>
    /// Orb and staff counts per chest level; a level outside 1 to 10 gets the level-4 contents.
    /// </summary>
    public ChestShopItem GetMiniChestData()
    {
        var result = new ChestShopItem();

        switch ((int)m_miniChestLvl)
        {
            case 1:
                result.m_orbQuantity = 5;
                result.m_staffQuantity = 1;
                break;
            case 2:
                result.m_orbQuantity = 6;
                result.m_staffQuantity = 1;
                break;
            case 3:
                result.m_orbQuantity = 7;
                result.m_staffQuantity = 2;
                break;
            case 4:
                result.m_orbQuantity = 8;
                result.m_staffQuantity = 2;
                break;
            case 5:
                result.m_orbQuantity = 9;
                result.m_staffQuantity = 3;
                break;
            case 6:
                result.m_orbQuantity = 10;
                result.m_staffQuantity = 4;
                break;
            case 7:
                result.m_orbQuantity = 11;
                result.m_staffQuantity = 4;
                break;
            case 8:
                result.m_orbQuantity = 12;
                result.m_staffQuantity = 5;
                break;
            case 9:
                result.m_orbQuantity = 13;
                result.m_staffQuantity = 5;
                break;
            case 10:
                result.m_orbQuantity = 14;
                result.m_staffQuantity = 5;
                break;
            default:
                result.m_orbQuantity = 8;
                result.m_staffQuantity = 2;
                break;
        }
        
        return result;
    }
    
    /// <summary>
    /// Costs 300 tokens at level 1, plus 100 per level, reaching 1200 at level 10.
    /// </summary>
    public int GetMiniChestPrice()
    {
        int result = 300 + (((int)m_miniChestLvl - 1) * 100);

        return result;
    }

    #region SPAWN TOKEN OBJECT
    /// <summary>
    /// Before the event starts, a click shows the intro overlay and credits tokens without flying
    /// token visuals. After that, tokens are credited directly until the spawn counter reaches 5.
    /// </summary>
    public void OnClickBird(Vector3 pos)
    {
        int count = 1;
        
        //Not Event Start
        if (!m_eventStarted)
        {
            count = GetTokenAmount();
            ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayIntroOverlay();
            CollectToken(count);
        }
        else
        {
            if (m_spawnTokenTimes < SpawnAdEveryTokenClaim)
            {
                count = GetTokenAmount();
                GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(count, pos));
                CollectToken(count);
            }
            else
            {
                // When an ad can be offered, the counter resets and no token is credited on this
                // click, so m_tokenInScreen stays true and no countdown starts until a token is
                // collected.
                if (ManagerBase<LiveOpsTokenHunt>.Instance.CanSpawnOtherAds)
                {
                    m_spawnTokenTimes = 0;
                    ManagerBase<StageManagerUI>.Instance.DisplayEvmevanAdsUI(StageManagerUI.POP_STYLE.Stack);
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

    /// <summary>
    /// Spawns num tokens 0.075 s apart; each one is placed at the original position plus one random
    /// offset, and currPos is reset after every step so offsets never accumulate.
    /// </summary>
    IEnumerator SpawnTokenObjectRoutine(int num, Vector3 pos)
    {
        Vector3 currPos = pos;

        for (int i = 0; i < num; i++)
        {
            SpawnTokenObject(currPos);
            float randAngle = UnityEngine.Random.Range(0.0f, 360.0f) * Mathf.Deg2Rad;
        
            float randDist = UnityEngine.Random.Range(0.3f, 0.5f);
        
            currPos.x += (Mathf.Cos(randAngle) + randDist);
            currPos.y += (Mathf.Sin(randAngle) + randDist);
        
            yield return new WaitForSeconds(0.075f);
        
            currPos = pos;
        }
    }

    /// <summary>
    /// Reuses the first pooled bird that is off screen, otherwise instantiates and initialises a
    /// new one; callers then play it.
    /// </summary>
    EvmevanDayBird SpawnTokenBird()
    {
        EvmevanDayBird tokenBird = null;
        // Set before the bird is returned so InitTimer stays blocked until the token is collected.
        m_tokenInScreen = true;
        
        for (int i = 0; i < m_tokenBirdList.Count; i++)
        {
            if (!m_tokenBirdList[i].m_isInScreen)
            {
                tokenBird = m_tokenBirdList[i];
                break;
            }
        }

        if (tokenBird == null)
        {
            GameObject birdObj = GameObject.Instantiate(m_tokenBirdPrefab, m_tokenBirdContainer.transform);
            birdObj.transform.localPosition = Vector3.zero;
            
            EvmevanDayBird appBirdComp = birdObj.GetComponent<EvmevanDayBird>();

            tokenBird = appBirdComp;
            tokenBird.Init(this);
            
            m_tokenBirdList.Add(tokenBird);
        }

        return tokenBird;
    }
    #endregion

    #region SPAWN TOKEN
    /// <summary>
    /// A token counts as free when its GameObject is inactive; the chosen token is positioned in x
    /// and y only, keeping the container's z, and played.
    /// </summary>
    public EvmevanDayToken SpawnTokenObject(Vector3 pos)
    {
        EvmevanDayToken token = null;
        
        for (int i = 0; i < m_tokenObjList.Count; i++)
        {
            if (!m_tokenObjList[i].gameObject.activeSelf)
            {
                token = m_tokenObjList[i];
                break;
            }
        }

        if (token == null)
        {
            GameObject birdObj = GameObject.Instantiate(m_tokenObjPrefab, m_tokenObjContainer.transform);
            
            EvmevanDayToken appTokenComp = birdObj.GetComponent<EvmevanDayToken>();
        
            token = appTokenComp;
            
            m_tokenObjList.Add(token);
        }
        
        token.transform.SetPositionXY(pos.x, pos.y);
        token.Play();
        
        return token;
    }
    #endregion
    
    /// <summary>
    /// Polls once per frame until server time is synced and local time reaches the reset time, then
    /// schedules the next reset and exits; scheduling starts a fresh watcher for the following day.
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
            
            System.DateTime deltaDateTime = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
            int result = DateTime.Compare(deltaDateTime, m_resetCollectCountTime);
            
            if (result >= 0)
            {
                SetNextResetCollectTime();
                break;
            }
            
            yield return null;
        }
    }

    /// <summary>
    /// Marks the bundle as bought and saves at once so the purchase flag is never lost.
    /// </summary>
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

    /// <summary>
    /// Waits for server time sync, then sets the reset to the next local midnight (today's date at
    /// 00:00 plus one day), zeroes the daily count, starts the watcher, and saves.
    /// </summary>
    private IEnumerator SetNextResetCollectTimeRoutine()
    {
        while (true)
        {
            if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }
            
            System.DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
            m_resetCollectCountTime = new System.DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);
            m_tokenCollected = 0;
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
            
            break;
        }
        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// The obscured fields are converted to plain values in EventLoadSaveData; the bird out-time is
    /// stored under m_tokenSpawnOutTime.
    /// </summary>
    public override string GetSave()
    {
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
            m_materialPurchaseDataDict = m_materialPurchaseDataDict,
        };
        
        return JsonConvert.SerializeObject(saveData);
    }

    /// <summary>
    /// A save with a different event code belongs to another event, so state is reset through
    /// NewStart; otherwise each saved field is restored, and the material dictionary is replaced by
    /// the loaded instance.
    /// </summary>
    public override void Load(string loadData)
    {
        EventLoadSaveData saveData = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);
        
        if (saveData.m_eventCode != m_eventCode)
        {
            NewStart();
        }
        else
        {
            m_eventCode = saveData.m_eventCode;
            m_tokenPoints = saveData.m_tokenPoints;
            m_eventStarted = saveData.m_eventStarted;
            
            //resetTime
            m_tokenCollected = saveData.m_tokenCount;
            m_resetCollectCountTime = saveData.m_resetCollectCountTime;
            m_shownLastChance = saveData.m_shownLastChance;
            
            m_eventBundlePurchased = saveData.m_eventBundlePurchased;
            m_eventStaffChestPurchased = saveData.m_eventStaffChestPurchased;
            
            m_trackedFirstDressComplete = saveData.m_trackedFirstDressComplete;

            m_tokenBirdOutTime = saveData.m_tokenSpawnOutTime;

            m_miniChestBought = saveData.m_miniChestBought;
            m_miniChestLvl = saveData.m_miniChestLvl;

            m_materialPurchaseDataDict = saveData.m_materialPurchaseDataDict;
        }

    }

    /// <summary>
    /// The JSON shape of a save; when a key is absent, Newtonsoft keeps the field initialisers, so
    /// the chest level defaults to 1 and the material dictionary to empty.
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
        public int m_miniChestLvl = 1;
        public Dictionary<int, int> m_materialPurchaseDataDict = new Dictionary<int, int>();
    }
}
