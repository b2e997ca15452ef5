/*
 * Runs a timed collection event. While the event is active, a countdown spawns a clickable bird,
 * and clicking it grants tokens scaled by the wand level, shows token visuals and restarts the
 * countdown. Tokens pay for a dress set, a mini chest whose price and contents grow with each
 * purchase, or materials with per-rarity stock caps, and ConvertLightSeed turns any balance into
 * light seeds. InitInternal reads the start flag, bird due time and collect count restored by Load
 * to choose between resuming the countdown, showing the last-chance pop-up or quitting. A
 * coroutine chain zeroes the collect count at each next local midnight, which shortens the spawn
 * delay again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;


public class EvtFairyDayCollectWand : EventMission
{
    public const float UPDATE_INTERVAL = 90;

    public event System.Action m_updateUI;
    /// <summary>
    /// Raised by UpgradeFairyWand after the level has been raised and before the game is saved.
    /// </summary>
    public event System.Action m_onUpgradeFairyWand;

    /// <summary>
    /// Spendable token balance. Purchases subtract from it and clamp it at zero, and
    /// ConvertLightSeed empties it.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_tokenPoints;
    /// <summary>
    /// Number of claims since the last daily reset. CollectToken adds one per claim whatever the
    /// token amount, and InitTimer lengthens the spawn delay once this passes 49.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_tokenCollected;
    /// <summary>
    /// Starts at 1. GetTokenAmount doubles the per-claim yield for each level, and IsMaxWandLvl
    /// treats exactly 5 as the top.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_wandLvl = 1;
    /// <summary>
    /// Sets both the chest price and its contents, and is raised after each purchase up to
    /// MiniChestMaxLvl.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_miniChestLvl = 1;
    public int m_miniChestBought;
    /// <summary>
    /// Maps a material id to the total units bought, which GetRemainingMaterialCount compares
    /// against the per-rarity cap.
    /// </summary>
    public Dictionary<int, int> m_materialPurchaseDataDict = new Dictionary<int, int>();

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_eventBundlePurchased;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_eventStaffChestPurchased;

    GameObject m_tokenBirdPrefab;
    GameObject m_tokenBirdContainer;
    GameObject m_tokenObjPrefab;
    GameObject m_tokenObjContainer;

    /// <summary>
    /// Pooled birds. A bird is reused once its m_isInScreen flag is false.
    /// </summary>
    List<FairyDayBird> m_tokenBirdList = new List<FairyDayBird>();
    /// <summary>
    /// Pooled token visuals. An entry is reused once its GameObject is inactive.
    /// </summary>
    List<FairyDayToken> m_tokenObjList = new List<FairyDayToken>();

    /// <summary>
    /// Local-time midnight at which m_tokenCollected is next zeroed.
    /// </summary>
    DateTime m_resetCollectCountTime;
    /// <summary>
    /// Server UTC time when the pending bird is due. It is saved so a reload can pick the countdown
    /// back up.
    /// </summary>
    DateTime m_tokenBirdOutTime;
    public bool m_trackedFirstDressComplete = false;
    TimerCooldown m_spawnTimer;
    /// <summary>
    /// Latches once the unlock rule holds, so CheckProgress spawns the first bird only once.
    /// </summary>
    bool m_unlockEvent = false;

    /// <summary>
    /// Set when a bird spawns and cleared when its tokens are collected. While it is set, InitTimer
    /// starts no new countdown.
    /// </summary>
    bool m_tokenInScreen;
    /// <summary>
    /// Set by QuitEvent, so the pop-up shown after the event ends appears only once.
    /// </summary>
    public bool m_shownLastChance;

    /// <summary>
    /// Bird spawns since the ad offer was last shown. OnClickBird offers the ad once this reaches
    /// SpawnAdEveryTokenClaim.
    /// </summary>
    public int m_spawnTokenTimes;

    /// <summary>
    /// JSON form of the persisted state. m_tokenCount stores m_tokenCollected and
    /// m_tokenSpawnOutTime stores m_tokenBirdOutTime, so the field names differ from the live
    /// fields.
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
        public bool m_trackedFirstDressComplete = false;

        public int m_wandLvl = 1;
        public int m_miniChestLvl = 1;
        public Dictionary<int,int> m_materialPurchaseDataDict =new Dictionary<int, int>();
    }

    public EvtFairyDayCollectWand(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    public bool EventUnlock
    {
        get
        {
            // Unlocked after any prestige, or on reaching m_eventStageUnlock, which InitInternal
            // sets to 11.
            return (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock;
        }
    }

    public int SpawnAdEveryTokenClaim
    {
        get
        {
            // Number of bird spawns between ad offers in OnClickBird.
            return 5;
        }
    }

    public int MiniChestMaxLvl
    {
        get { return 10; }
    }

    public bool IsMaxWandLvl
    {
        get
        {
            return m_wandLvl == 5;
        }
    }

    public bool IsMaxMiniChestLvl
    {
        get
        {
            return m_miniChestLvl >= MiniChestMaxLvl;
        }
    }

    public bool IsIapDressPurchased
    {
        get
        {
            // Owning either the head or the body of any listed dress id counts as purchased.
            int[] tempIapDressIds = new int[] {77};

            //Check if any IAP dress are purchased

            foreach (int id in tempIapDressIds)
            {
                if (ManagerBase<AvatarManager>.Instance.IsOwnedDress(id, DressData.DRESS_TYPE.Head) || ManagerBase<AvatarManager>.Instance.IsOwnedDress(id, DressData.DRESS_TYPE.Body))
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Unlike IsIapDressPurchased, this needs both the head and the body of every listed id.
    /// </summary>
    public bool IsAllDressPurchased
    {
        get
        {
            int[] tempIapDressIds = new int[] {77};

            foreach (int id in tempIapDressIds)
            {
                if (!ManagerBase<AvatarManager>.Instance.IsOwnedDress(id, DressData.DRESS_TYPE.Head) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(id, DressData.DRESS_TYPE.Body))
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

    public int GetDressSetDiamondPrice
    {
        get
        {
            // The diamond price is the token shortfall: with 320 tokens the set costs 500 − 320 =
            // 180 gems.
            return DressSetTokenCost - m_tokenPoints;
        }
    }

    public int GetMiniChestDiamondPrice
    {
        get
        {
            // Uses the same shortfall rule at the current chest level: level 3 costs 900, so 250
            // tokens leave 650 gems to pay.
            return GetMiniChestPrice() - m_tokenPoints;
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

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ConvertedLightSeed
    {
        get
        {
            // 25 light seeds per token, so 40 tokens convert to 1000.
            return m_tokenPoints * 25;
        }
    }

    public int WatchAdsMultiplier
    {
        get
        {
            return 5;
        }
    }

    /// <summary>
    /// ConvertedLightSeed is read for the pop-up and for the grant before the balance is zeroed;
    /// zeroing it first would show and grant 0.
    /// </summary>
    public void ConvertLightSeed()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayLightSeedDiscoverPopUp(ConvertedLightSeed, StageManagerUI.POP_STYLE.Stack);
        ManagerBase<GuildManager>.Instance.AddLightSeed(ConvertedLightSeed, true);
        m_tokenPoints = 0;

        // Save Data
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Flat per-unit token price by rarity. A rarity outside the three cases prices at 0.
    /// </summary>
    public int GetMaterialTokenPrice(int matID)
    {
        GuildMaterial tempMat = ManagerBase<GuildManager>.Instance.GetMaterial(matID);
        int tempResult = 0;

        switch (tempMat.m_data.m_rarity)
        {
            case MaterialData.RARITY.Epic:
                tempResult = EpicMaterialTokenPrice;
                break;
            case MaterialData.RARITY.Rare:
                tempResult = RareMaterialTokenPrice;
                break;
            case MaterialData.RARITY.Normal:
                tempResult = NormalMaterialTokenPrice;
                break;
        }

        return tempResult;
    }

    /// <summary>
    /// Per-rarity purchase cap. A rarity outside the three cases allows 0 units.
    /// </summary>
    public int GetMaxMaterialStockCount(int matID)
    {
        GuildMaterial tempMat = ManagerBase<GuildManager>.Instance.GetMaterial(matID);
        int tempResult = 0;

        switch (tempMat.m_data.m_rarity)
        {
            case MaterialData.RARITY.Epic:
                tempResult = MaxEpicMaterialStockCount;
                break;
            case MaterialData.RARITY.Rare:
                tempResult = MaxRareMaterialStockCount;
                break;
            case MaterialData.RARITY.Normal:
                tempResult = MaxNormalMaterialStockCount;
                break;
        }

        return tempResult;
    }

    /// <summary>
    /// A material never bought reports its full cap. Otherwise the cap minus units bought, floored
    /// at 0: a rare material with 5 bought leaves 8 − 5 = 3.
    /// </summary>
    public int GetRemainingMaterialCount(int matID)
    {
        int tempPurchasedAmount;
        if (m_materialPurchaseDataDict.TryGetValue(matID, out tempPurchasedAmount))
        {
            int tempResult = GetMaxMaterialStockCount(matID) - tempPurchasedAmount;
            tempResult = Mathf.Max(0, tempResult);

            return tempResult;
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
        // The completion callback is registered below, before any InitTimer call, so the first
        // countdown to end spawns a bird.
        m_spawnTimer = new TimerCooldown(false, false);        
        m_eventStageUnlock = 11;
        // Birds and token visuals are parented under containers placed at z −360.
        m_tokenBirdContainer = new GameObject("FairyDayBirdContainer");
        m_tokenBirdContainer.transform.SetPositionZ(-360);
        m_tokenObjContainer = new GameObject("FairyDayTokenObjContainer");
        m_tokenObjContainer.transform.SetPositionZ(-360);
        m_tokenBirdPrefab = Resources.Load("Objects/FairyDayBird") as GameObject;
        m_tokenObjPrefab = Resources.Load("Objects/FairyDayToken") as GameObject;

        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);

        if (m_eventStarted)
        {
            Debug.Log("[EVT_FAIRYDAY2020] STARTED EVENT");

            // Event still inside its active period: show the button, then spawn at once if the
            // saved due time has passed, or start a countdown otherwise.
            if (GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("FAIRY_DAY_2020"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplayFairyDayButtonUI(true, false);

                if (TimeManager.Instance.ServerUtcTime.CompareTo(m_tokenBirdOutTime) >= 0)
                    OnTimerEnd();
                else
                {
                    // The gap between now and the saved due time is passed to InitTimer(float),
                    // which subtracts it from the full delay.
                    TimeSpan diff = TimeManager.Instance.ServerUtcTime - m_tokenBirdOutTime;
                    InitTimer((float)diff.TotalSeconds);
                }



                // Starts watching for the stored reset time so the collect count is zeroed when it
                // arrives.
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                // Clears the flag while the event is active, so the end-of-event pop-up can show
                // once after it ends.
                m_shownLastChance = false;
            }
            else
            {
                // Past the active period: show the main pop-up once, or only the button while a
                // prestige is in progress.
                if (!m_shownLastChance && !ManagerBase<PrestigeManager>.Instance.isPrestiging)
                    ManagerBase<StageManagerUI>.Instance.DisplayFairyDayMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
                else if (!m_shownLastChance)
                    ManagerBase<StageManagerUI>.Instance.DisplayFairyDayButtonUI(true, false);
            }

            CheckForReminder();
        }
        else
        {
            Debug.Log("[EVT_FAIRYDAY2020] EVENT NOT STARTED");

            //check grace period
            if (GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("FAIRY_DAY_2020"))
            {
                // Not started yet but active. If the unlock rule fails, CheckProgress is
                // subscribed to progress events; otherwise the first countdown starts.
                m_unlockEvent = EventUnlock;
                if (!m_unlockEvent)
                    ManagerBase<PlayerManager>.Instance.m_isProgress += CheckProgress;
                else
                    InitTimer();
            }
            else
            {
                //call quit event
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// Yield is 2^(level−1), multiplied by 5 after an ad. Level 3 gives 4 tokens, or 20 with an ad;
    /// level 1 or lower gives 1.
    /// </summary>
    public int GetTokenAmount(int level, bool withAd = false)
    {
        int tempResult = 1;

        if (level > 1)
        {
            tempResult = (int) Mathf.Pow(2, level - 1);
        }

        if (withAd)
        {
            tempResult *= WatchAdsMultiplier;
        }

        return tempResult;
    }

    /// <summary>
    /// 100 for levels 1 and 2, then doubling for each level above: level 4 gives 100 × 2² = 400.
    /// </summary>
    public int GetGemUpgradePacketLevel(int level)
    {
        int tempResult = 100;

        if (level > 1)
        {
            tempResult = (int)(100 * Mathf.Pow(2, level - 2));
        }

        return tempResult;
    }

    /// <summary>
    /// Negative amounts are used for spending. The clamp keeps an overspend from leaving a negative
    /// balance.
    /// </summary>
    public void AddTokenPoint(int tokenPoints)
    {
        m_tokenPoints += tokenPoints;
        if (m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }
    }

    /// <summary>
    /// Records the units bought and then charges unit price × quantity, so 3 rare units cost 60
    /// tokens. Stock and balance are not checked here, and the charge floors at zero through
    /// AddTokenPoint.
    /// </summary>
    public void PurchaseMaterial(int matID, int quantity)
    {
        int tempPurchasedAmount;
        if (m_materialPurchaseDataDict.TryGetValue(matID, out tempPurchasedAmount))
        {
            tempPurchasedAmount += quantity;
            m_materialPurchaseDataDict[matID] = tempPurchasedAmount;
        }
        else
        {
            m_materialPurchaseDataDict.Add(matID, quantity);
        }

        int tempTokenPrice = GetMaterialTokenPrice(matID) * quantity;
        AddTokenPoint(-tempTokenPrice);
    }

    /// <summary>
    /// Lights the button badge when an unowned dress set is affordable, when a mini chest is
    /// affordable, or once the event is past its active period.
    /// </summary>
    public void CheckForReminder()
    {
        bool tempHasReminder = false;

        //////DRESS REMINDER
        if (!IsAllDressPurchased)
        {
            if (CanClaimEventDressSet)
            {
                tempHasReminder = true;
            }
        }

        //////MINI CHEST REMINDER
        if (CanClaimMiniChest)
        {
            tempHasReminder = true;
        }

        if (!GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("FAIRY_DAY_2020"))
        {
            tempHasReminder = true;
        }

        //////ACTIVATION
        if (tempHasReminder)
        {
            ManagerBase<StageManagerUI>.Instance.m_fairyDayButtonUI.ActivateReminder(true);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.m_fairyDayButtonUI.ActivateReminder(false);
        }
    }

    /// <summary>
    /// Same curve as GetGemUpgradePacketLevel: level 2 costs 100, level 3 costs 200, level 5 costs
    /// 800.
    /// </summary>
    public int GetGemUpgradeFairyWandCost(int level)
    {
        int tempResult = 100;

        if (level > 1)
        {
            tempResult = (int)(100 * Mathf.Pow(2, level - 2));
        }

        return tempResult;
    }

    /// <summary>
    /// Raises the level without charging or checking IsMaxWandLvl. Analytics receives the new
    /// level.
    /// </summary>
    public void UpgradeFairyWand()
    {
        m_wandLvl++;

        ManagerBase<AnalyticsManager>.Instance.UpgradeEventCurrency(m_wandLvl, "FAIRY_DAY_2020");

        if (m_onUpgradeFairyWand != null)
        {
            m_onUpgradeFairyWand();
        }

        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Used by Load when the saved event code differs. It zeroes the token progress and flags and
    /// schedules the first daily reset.
    /// </summary>
    public override void NewStart()
    {
        m_tokenPoints = 0;
        m_tokenCollected = 0;
        m_wandLvl = 1;
        m_eventStarted = false;
        m_shownLastChance = false;
        m_eventBundlePurchased = false;
        m_eventStaffChestPurchased = false;

        SetNextResetCollectTime();
    }

    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayFairyDayButtonUI(false, false);
        m_shownLastChance = true;
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Sends the enter-event analytic once and marks the event started, so later claims skip this
    /// path.
    /// </summary>
    public void EnterEventAnalytic()
    {
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterEvent("FAIRY_DAY_2020");
            m_eventStarted = true;
        }
    }

    /// <summary>
    /// Delay is 15 s until 50 claims, then grows by 1 s per claim up to 60 s: 60 claims give 15 +
    /// 11 = 26 s, and 94 or more give 60 s.
    /// </summary>
    private void InitTimer()
    {
        // Returns early while a bird is out or a countdown is running, so repeated calls do not
        // start another countdown.
        if (m_tokenInScreen)
            return;

        if(m_spawnTimer.CountDownStarted)
            return;

        float tempOutTime = 15;
        if (m_tokenCollected > 49)
        {
            tempOutTime += (m_tokenCollected + 1 - 50);
            tempOutTime = Mathf.Clamp(tempOutTime, 15, 60);
        }
        // The due time is stored for GetSave so a reload can tell whether the spawn is still
        // pending.
        m_tokenBirdOutTime = TimeManager.Instance.ServerUtcTime.AddSeconds(tempOutTime);
        m_spawnTimer.SetOutTime(tempOutTime);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Computes the same delay as InitTimer() and then subtracts timePassed before storing the due
    /// time and starting the countdown.
    /// </summary>
    private void InitTimer(float timePassed)
    {
        if (m_tokenInScreen)
            return;

        if (m_spawnTimer.CountDownStarted)
            return;

        float tempOutTime = 15;
        if (m_tokenCollected > 49)
        {
            tempOutTime += (m_tokenCollected + 1 - 50);
            tempOutTime = Mathf.Clamp(tempOutTime, 15, 60);
        }
        tempOutTime -= timePassed;

        m_tokenBirdOutTime = TimeManager.Instance.ServerUtcTime.AddSeconds(tempOutTime);
        m_spawnTimer.SetOutTime(tempOutTime);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Spawns only while the event is active, and counts each spawn toward the ad offer.
    /// </summary>
    private void OnTimerEnd()
    {
        if (!GameEventManager.Instance.CheckEventIsActive("FAIRY_DAY_2020"))
            return;

        SpawnTokenBird().Play();
        m_spawnTokenTimes++;
    }

    /// <summary>
    /// Stays subscribed to progress events. m_unlockEvent keeps the immediate spawn to the first
    /// time the unlock rule holds.
    /// </summary>
    private void CheckProgress()
    {
        if (!m_unlockEvent && EventUnlock)
        {
            m_unlockEvent = true;
            SpawnTokenBird().Play();
            m_spawnTokenTimes++; 
        }
    }

    /// <summary>
    /// Diamond path pays the token shortfall in gems and zeroes the balance; token path subtracts
    /// 500. Both grant the head and body of dress id, send the first-dress analytic once, and send
    /// buy or complete analytics by payment path.
    /// </summary>
    public void BuyEventDressSet(int id, bool withDiamond, Callback completeCallback)
    {
        if(withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressSetDiamondPrice, true);
            m_tokenPoints = 0;
        }
        else
        {
            m_tokenPoints -= DressSetTokenCost;
        }

        // Clamps the balance, since the token path alone does not check that 500 were held.
        if (m_tokenPoints < 0)
        {
            m_tokenPoints = 0;
        }

        DressData tempDressHead = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Head);
        DressData tempDressBody = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Body);

        ManagerBase<AvatarManager>.Instance.GetNewDress(tempDressHead.m_id, tempDressHead.m_dressType, true);
        ManagerBase<AvatarManager>.Instance.GetNewDress(tempDressBody.m_id, tempDressBody.m_dressType, true);

        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("FAIRY_DAY_2020");
            m_trackedFirstDressComplete = true;
        }

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(tempDressHead.m_id, "FAIRY_DAY_2020", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(tempDressBody.m_id, "FAIRY_DAY_2020", DressData.DRESS_TYPE.Body);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(tempDressHead.m_id, "FAIRY_DAY_2020", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(tempDressBody.m_id, "FAIRY_DAY_2020", DressData.DRESS_TYPE.Body);
        }

        CheckForReminder();
        
        // The reward pop-ups run as a coroutine, so the method returns and saves before they
        // close.
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(id, completeCallback));

        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Invokes the callback first, then shows the head reward and waits frame by frame for its
    /// close callback before showing the body, so the two pop-ups appear in sequence.
    /// </summary>
    private IEnumerator DisplayBoughtDress(int id, Callback completeCallback)
    {
        if (completeCallback != null)
        {
            completeCallback();
        }

        bool tempShown = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, delegate { tempShown = true; }, StageManagerUI.POP_STYLE.Stack);

        while (!tempShown)
        {
            yield return null;
        }

        tempShown = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, delegate { tempShown = true; }, StageManagerUI.POP_STYLE.Stack);

        while (!tempShown)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Chest contents are rolled from the current level before payment and the level bump, so the
    /// price, contents and analytics all use the same level.
    /// </summary>
    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        //CHEST DATA
        ChestPurchaseResult tempData = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());

        //PAYMENT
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
            m_tokenPoints = 0;

        if (completeAnim != null)
        {
            completeAnim();
        }

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyMiniChest(m_miniChestLvl, "FAIRY_DAY_2020");
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteMiniChest(m_miniChestLvl, "FAIRY_DAY_2020");
        }

        //CHEST LVL ADJUSTMENT
        m_miniChestBought++;
        // The level stops at MiniChestMaxLvl, while m_miniChestBought keeps counting past it.
        if (m_miniChestLvl < MiniChestMaxLvl)
            m_miniChestLvl++;

        SaveSystem.SaveGame(false);
        CheckForReminder();

        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(tempData, ChestDiscoverUI.CHEST_TYPE.FairyDayBox, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    /// <summary>
    /// The first claim of a never-started event also records entry and starts the daily reset
    /// watcher.
    /// </summary>
    private void CollectToken(int count)
    {
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }

        // The on-screen flag is cleared before InitTimer; otherwise InitTimer would return early
        // and no further bird would spawn.
        m_tokenInScreen = false;
        m_tokenPoints += count;
        m_tokenCollected++;
        CheckForReminder();
        InitTimer();
        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Both paths show visuals at the origin with z −360.
    /// </summary>
    public void RewardAdsWatched(bool watchAds)
    {
        Vector3 tempSpawnPos = Vector3.zero;
        tempSpawnPos.z = -360;

        if (watchAds)
        {
            // With an ad the yield is 5× and the visuals are capped at 30: level 5 gives 16 × 5 =
            // 80 tokens but 30 objects.
            int tempTokenAmount = GetTokenAmount(m_wandLvl, watchAds);
            CollectToken(tempTokenAmount);

            if (tempTokenAmount > 30) tempTokenAmount = 30;
            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(tempTokenAmount, tempSpawnPos));
        }
        else
        {
            // Declined ad: base yield and a single visual.
            CollectToken(GetTokenAmount(m_wandLvl));
            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(1, tempSpawnPos));
        }
    }

    /// <summary>
    /// Orbs are level + 4 and staffs are half the level rounded up. Any level outside 1–10 falls
    /// back to the level-4 contents.
    /// </summary>
    public ChestShopItem GetMiniChestData()
    {
        ChestShopItem tempResult = new ChestShopItem();

        switch (m_miniChestLvl)
        {
            case (1):
                tempResult.m_orbQuantity = 5;
                tempResult.m_staffQuantity = 1;
                break;
            case (2):
                tempResult.m_orbQuantity = 6;
                tempResult.m_staffQuantity = 1;
                break;
            case (3):
                tempResult.m_orbQuantity = 7;
                tempResult.m_staffQuantity = 2;
                break;
            case (4):
                tempResult.m_orbQuantity = 8;
                tempResult.m_staffQuantity = 2;
                break;
            case (5):
                tempResult.m_orbQuantity = 9;
                tempResult.m_staffQuantity = 3;
                break;
            case (6):
                tempResult.m_orbQuantity = 10;
                tempResult.m_staffQuantity = 3;
                break;
            case (7):
                tempResult.m_orbQuantity = 11;
                tempResult.m_staffQuantity = 4;
                break;
            case (8):
                tempResult.m_orbQuantity = 12;
                tempResult.m_staffQuantity = 4;
                break;
            case (9):
                tempResult.m_orbQuantity = 13;
                tempResult.m_staffQuantity = 5;
                break;
            case (10):
                tempResult.m_orbQuantity = 14;
                tempResult.m_staffQuantity = 5;
                break;
            default:
                tempResult.m_orbQuantity = 8;
                tempResult.m_staffQuantity = 2;
                break;
        }

        return tempResult;
    }

    public int GetMiniChestPrice()
    {
        // 500 plus 200 for each level above 1: level 10 costs 2300.
        int tempResult = 500 + (m_miniChestLvl - 1) * 200;
        return tempResult;
    }

    /// <summary>
    /// The very first click shows the intro and grants tokens without visuals. Later, once 5 spawns
    /// have passed and other ads are allowed, the click resets the counter and opens the ad pop-up
    /// instead of granting tokens here.
    /// </summary>
    public void OnClickBird(Vector3 pos)
    {
        int tempTokenAmount = 1;

        if (!m_eventStarted)
        {
            tempTokenAmount = GetTokenAmount(m_wandLvl);
            ManagerBase<StageManagerUI>.Instance.DisplayFairyDayIntroOverlay();
            CollectToken(tempTokenAmount);
            return;
        }

        //Show the ad offer
        if (m_spawnTokenTimes >= SpawnAdEveryTokenClaim)
        {
            if (ManagerBase<LiveOpsTokenHunt>.Instance.CanSpawnOtherAds)
            {
                m_spawnTokenTimes = 0;
                ManagerBase<StageManagerUI>.Instance.DisplayFairyDayAdsUI(StageManagerUI.POP_STYLE.Stack);
                return;
            }
        }

        tempTokenAmount = GetTokenAmount(m_wandLvl);
        GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(tempTokenAmount, pos));
        CollectToken(tempTokenAmount);
    }

    /// <summary>
    /// Spawns num token objects, one every 0.075 s.
    /// </summary>
    IEnumerator SpawnTokenObjectRoutine(int num, Vector3 pos)
    {
        Vector3 tempSpawnPosition = pos;

        for (int i = 0; i < num; i++)
        {
            SpawnTokenObject(tempSpawnPosition);
            float randAngle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float randDist = Random.Range(0.3f, 0.5f);
            tempSpawnPosition.x += Mathf.Cos(randAngle) + randDist;
            tempSpawnPosition.y += Mathf.Sin(randAngle) + randDist;
            yield return new WaitForSeconds(0.075f);
            tempSpawnPosition = pos;
        }
    }

    /// <summary>
    /// Marks a bird as on screen and reuses the first pooled bird not on screen. Otherwise it
    /// instantiates one, calls Init with this event and adds it to the pool. Callers call Play on
    /// the result.
    /// </summary>
    FairyDayBird SpawnTokenBird()
    {
        FairyDayBird tempCurrToken = null;
        m_tokenInScreen = true;

        for (int i =0;i<m_tokenBirdList.Count;i++)
        {
            if (m_tokenBirdList[i].m_isInScreen)
                continue;

            tempCurrToken = m_tokenBirdList[i];
            break;
        }

        if (tempCurrToken == null)
        {
            GameObject newBird = Object.Instantiate(m_tokenBirdPrefab, m_tokenBirdContainer.transform);
            newBird.transform.localPosition = Vector3.zero;
            tempCurrToken = newBird.GetComponent<FairyDayBird>();
            tempCurrToken.Init(this);
            m_tokenBirdList.Add(tempCurrToken);
        }

        return tempCurrToken;
    }

    /// <summary>
    /// Reuses the first inactive pooled token or instantiates a new one under the container. It
    /// sets only x and y from pos before calling Play.
    /// </summary>
    public FairyDayToken SpawnTokenObject(Vector3 pos)
    {
        FairyDayToken currToken = null;
        int tempCount = m_tokenObjList.Count;
        for (int i = 0; i < tempCount; i++)
        {
            if (m_tokenObjList[i].gameObject.activeSelf)
                continue;

            currToken = m_tokenObjList[i];
            break;
        }

        if (currToken == null)
        {
            GameObject newToken = Object.Instantiate(m_tokenObjPrefab, m_tokenObjContainer.transform);
            currToken = newToken.GetComponent<FairyDayToken>();
            m_tokenObjList.Add(currToken);
        }

        currToken.transform.SetPositionXY(pos.x, pos.y);
        currToken.Play();
        return currToken;
    }

    /// <summary>
    /// Waits frame by frame for server time sync, then until local time reaches the stored reset
    /// time. It then calls SetNextResetCollectTime, which starts a new watcher, so the chain
    /// carries on to each next day.
    /// </summary>
    IEnumerator UpdateResetCountTime()
    {
        while (true)
        {
            if (!TimeManager.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }

            DateTime tempResult = TimeManager.Instance.GetLocalTimeZone();
            int result = DateTime.Compare(tempResult, m_resetCollectCountTime);

            if (result >= 0)
            {
                SetNextResetCollectTime();

                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The flag is saved at once.
    /// </summary>
    public void PurchaseIAPBundle()
    {
        m_eventBundlePurchased = true;
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// The flag is saved at once.
    /// </summary>
    public void PurchaseIAPStaffChest()
    {
        m_eventStaffChestPurchased = true;
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Adds 11 tokens without saving.
    /// </summary>
    public void OnCheat()
    {
        m_tokenPoints += 11;
    }

    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    /// <summary>
    /// Waits for server time sync, then takes the local date and sets the reset to the following
    /// midnight: any time during a day gives 00:00 of the next day. It zeroes the claim count,
    /// starts the watcher for that time, and saves after the loop.
    /// </summary>
    IEnumerator SetNextResetCollectTimeRoutine()
    {
        while (true)
        {
            if (!TimeManager.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }

            DateTime tzDate = TimeManager.Instance.GetLocalTimeZone();
            m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day);
            m_resetCollectCountTime = m_resetCollectCountTime.AddDays(1);
            m_tokenCollected = 0;

            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
            break;
        }

        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Obscured fields are written as plain ints and bools. Claim count and bird due time go under
    /// m_tokenCount and m_tokenSpawnOutTime.
    /// </summary>
    public override string GetSave()
    {
        var tempData = new EventLoadSaveData()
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
            m_wandLvl = m_wandLvl
        };

        return JsonConvert.SerializeObject(tempData);
    }

    /// <summary>
    /// Saved data for another event code is discarded through NewStart. Load starts no timers;
    /// InitInternal acts on the restored values.
    /// </summary>
    public override void Load(string loadData)
    {
        EventLoadSaveData tempData = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);
        if (tempData.m_eventCode != m_eventCode)
        {
            NewStart();
            return;
        }

        m_eventCode = tempData.m_eventCode;
        m_tokenPoints = tempData.m_tokenPoints;
        m_eventStarted = tempData.m_eventStarted;
        m_tokenCollected = tempData.m_tokenCount;
        m_resetCollectCountTime = tempData.m_resetCollectCountTime;
        m_shownLastChance = tempData.m_shownLastChance;
        m_eventBundlePurchased = tempData.m_eventBundlePurchased;
        m_eventStaffChestPurchased = tempData.m_eventStaffChestPurchased;
        m_trackedFirstDressComplete = tempData.m_trackedFirstDressComplete;
        m_tokenBirdOutTime = tempData.m_tokenSpawnOutTime;
        m_miniChestBought = tempData.m_miniChestBought;
        m_miniChestLvl = tempData.m_miniChestLvl;
        m_materialPurchaseDataDict = tempData.m_materialPurchaseDataDict;
        m_wandLvl = tempData.m_wandLvl;
    }

}
