/*
 * Runs a timed token-collecting event: a bird appears after a countdown, clicking it awards token
 * points, and the points are spent on a dress set or on a mini chest whose price and contents grow
 * with its level. InitInternal creates the scene containers and loads the prefabs. It then resumes
 * the spawn countdown, waits for the player to reach the unlock stage through a progress callback,
 * or quits. Every successful collection passes through CollectToken, which adds points, counts the
 * day's collections, restarts the countdown and saves. Coroutines wait for server time sync and
 * roll the daily collection count over at each local midnight, while GetSave and Load round-trip
 * the state as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Uses m_eventCode, m_eventStarted and m_eventStageUnlock, which are not declared in this class.
/// </summary>
public class EvtForestDayCollectAcorn : EventMission
{
    #region VARIABLE

    public const float UPDATE_INTERVAL = 90f;
    /// <summary>
    /// Spendable balance, kept as an anti-cheat ObscuredInt and cast to int for arithmetic; both
    /// purchase paths clamp it back to zero if it would go negative.
    /// </summary>
    public ObscuredInt m_tokenPoints;
    /// <summary>
    /// Counts collections, not points, since the last daily reset; it lengthens the spawn delay and
    /// is zeroed by SetNextResetCollectTimeRoutine.
    /// </summary>
    public ObscuredInt m_tokenCollected;

    /// <summary>
    /// Starts at 1 and never rises above MiniChestMaxLvl; it selects both the chest price and the
    /// chest contents.
    /// </summary>
    public ObscuredInt m_miniChestLvl = 1;
    public int m_miniChestBought;

    public ObscuredBool m_eventBundlePurchased;
    public ObscuredBool m_eventStaffChestPurchased;

    /// <summary>
    /// Persisted so the first-dress analytics event is sent only once per save.
    /// </summary>
    public bool m_trackedFirstDressComplete;

    private GameObject m_tokenBirdPrefab;
    private GameObject m_tokenBirdContainer;
    /// <summary>
    /// Pool of birds; an entry is reused whenever its m_isInScreen is false.
    /// </summary>
    private List<ForestDayBird> m_tokenBirdList = new List<ForestDayBird>();

    private GameObject m_tokenObjPrefab;
    private GameObject m_tokenObjContainer;
    /// <summary>
    /// Pool of token visuals; an entry is reused whenever its GameObject is inactive.
    /// </summary>
    private List<ForestDayToken> m_tokenObjList = new List<ForestDayToken>();

    /// <summary>
    /// Local-time midnight at which m_tokenCollected is next reset.
    /// </summary>
    private DateTime m_resetCollectCountTime;
    /// <summary>
    /// Server UTC time when the current countdown is due; it is saved so the countdown survives a
    /// restart.
    /// </summary>
    private DateTime m_tokenBirdOutTime;
    private TimerCooldown m_spawnTimer;

    private bool m_unlockEvent;
    /// <summary>
    /// Set when a bird spawns and cleared on collection; while it is set, InitTimer will not start
    /// another countdown.
    /// </summary>
    private bool m_tokenInScreen;
    public bool m_shownLastChance;

    /// <summary>
    /// Birds spawned since the last ad offer; OnClickBird compares it with SpawnAdEveryTokenClaim.
    /// </summary>
    public int m_spawnTokenTimes;
    public event Action m_updateUI;

    #endregion

    public EvtForestDayCollectAcorn(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    #region PROPERTIES

    /// <summary>
    /// Any prestige level above zero unlocks the event regardless of stage; otherwise the stage
    /// must reach m_eventStageUnlock, which InitInternal sets to 11.
    /// </summary>
    public bool EventUnlock
    {
        get
        {
            if ((int) ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0)
                return true;

            if (ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock)
                return true;

            return false;
        }
    }

    public int SpawnAdEveryTokenClaim
    {
        get { return 5; }
    }

    public int MiniChestMaxLvl
    {
        get { return 10; }
    }

    public bool IsMaxMiniChestLvl
    {
        get { return (int) m_miniChestLvl >= MiniChestMaxLvl; }
    }

    /// <summary>
    /// Needs both the head and the body of every listed id; the list holds only 67, so a missing
    /// part of it returns false.
    /// </summary>
    public bool IsAllNewSeasonDressPurchased
    {
        get
        {
            int[] dresss = new int[] {67};

            for (int i = 0; i < dresss.Length; i++)
            {
                if (!ManagerBase<AvatarManager>.Instance.IsOwnedDress(dresss[i], DressData.DRESS_TYPE.Head)
                    || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(dresss[i], DressData.DRESS_TYPE.Body))
                    return false;
            }
            return true;
        }
    }

    public int DressSetTokenCost
    {
        get { return 500; }
    }

    /// <summary>
    /// Diamonds that cover the token shortfall, e.g. 120 points gives 500 - 120 = 380.
    /// </summary>
    public int GetDressSetDiamondPrice
    {
        get { return DressSetTokenCost - (int) m_tokenPoints; }
    }

    /// <summary>
    /// Same shortfall rule for the chest, e.g. level 3 costs 500, so 200 points gives 300 diamonds.
    /// </summary>
    public int GetMiniChestDiamondPrice
    {
        get { return GetMiniChestPrice() - (int)m_tokenPoints; }
    }
    
    public bool CanClaimEventDressSet
    {
        get { return (int) m_tokenPoints >= DressSetTokenCost; }
    }

    public bool CanClaimMiniChest
    {
        get { return (int) m_tokenPoints >= GetMiniChestPrice(); }
    }

    #endregion

    #region EVENT
    /// <summary>
    /// The timer is created and its callback registered before any branch can call InitTimer or
    /// OnTimerEnd.
    /// </summary>
    protected override void InitInternal()
    {
        m_spawnTimer = new TimerCooldown(false, false);
 
        m_eventStageUnlock = 11;

        m_tokenBirdContainer = new GameObject("ForestDayBirdContainer");
        m_tokenBirdContainer.transform.SetPositionZ(-360);

        m_tokenObjContainer = new GameObject("ForestDayTokenObjContainer");
        m_tokenObjContainer.transform.SetPositionZ(-360);

        m_tokenBirdPrefab = Resources.Load("Objects/ForestDayBird") as GameObject;
        m_tokenObjPrefab = Resources.Load("Objects/ForestDayToken") as GameObject;

        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);

        // A started event shows its buttons and resumes the countdown while it is still before the
        // grace period; inside the grace period it shows the main popup unless the last-chance
        // popup was already marked as shown.
        if (m_eventStarted)
        {
            Debug.Log("[EVT_FOREST] STARTED EVENT");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("FOREST_DAY_2020"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplayForestDayButtonUI(true);
                ManagerBase<StageManagerUI>.Instance.DisplayForestDayIAPButtonUI(true);

                // If the saved due time has already passed, the bird spawns immediately instead of
                // waiting.
                if (MonoSingleton<TimeManager>.Instance.ServerUtcTime.CompareTo(m_tokenBirdOutTime) >= 0)
                    OnTimerEnd();
                else
                {
                    TimeSpan timePassed = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_tokenBirdOutTime;
                    InitTimer((float) timePassed.TotalSeconds);
                }

                // Starts watching for the daily reset of the collection count.
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                m_shownLastChance = false;
            }
            else
            {
                if (!m_shownLastChance)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayForestDayMainPopUp(
                        StageManagerUI.POP_STYLE.SwitchKeep);
                }
            }

            CheckForReminder();
        }
        else
        {
            Debug.Log("[EVT_FOREST] EVENT NOT STARTED");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("FOREST_DAY_2020"))
            {
                // The unlock state is cached so CheckProgress can react only to the transition
                // from locked to unlocked.
                m_unlockEvent = EventUnlock;
                if (!m_unlockEvent)
                    ManagerBase<PlayerManager>.Instance.m_isProgress += CheckProgress;
                else
                    InitTimer();
            }
            else
            {
                // Past the event window, QuitEvent hides the button and marks the last chance as
                // shown.
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// One token, or ten when the award comes with an ad.
    /// </summary>
    public int GetTokenAmount(bool withAd = false)
    {
        var val = 1;

        if (withAd)
            val *= 10;

        return val;
    }

    /// <summary>
    /// 100 for level 1 and below, otherwise 100 * 2^(level - 2): level 2 gives 100, level 3 gives
    /// 200, level 5 gives 800.
    /// </summary>
    public int GetGemUpgradePacketLevel(int level)
    {
        int price = 100;

        if (level > 1)
            price = (int) (100 * Mathf.Pow(2, level - 2));
        return price;
    }

    /// <summary>
    /// The reminder badge lights when the dress set is both affordable and not fully owned, or when
    /// the mini chest is affordable.
    /// </summary>
    public void CheckForReminder()
    {
        bool show = false;
        if (!IsAllNewSeasonDressPurchased)
        {
            if (CanClaimEventDressSet)
                show = true;
        }

        if (CanClaimMiniChest)
            show = true;

        if (show)
            ManagerBase<StageManagerUI>.Instance.m_forestDayButtonUI.ActivateReminder(true);
        else
            ManagerBase<StageManagerUI>.Instance.m_forestDayButtonUI.ActivateReminder(false);
    }

    /// <summary>
    /// Resets points, the collection count, started flags and purchase flags; the reset time is
    /// recomputed by a coroutine once server time syncs.
    /// </summary>
    public override void NewStart()
    {
        m_tokenPoints = 0;
        m_tokenCollected = 0;

        m_eventStarted = false;
        m_shownLastChance = false;

        m_eventBundlePurchased = false;
        m_eventStaffChestPurchased = false;

        SetNextResetCollectTime();
    }

    /// <summary>
    /// Forces a save so the hidden-button and last-chance state persist.
    /// </summary>
    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayForestDayButtonUI(false);

        m_shownLastChance = true;
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Sends the enter analytics only once, and sets m_eventStarted, which moves OnClickBird off
    /// its intro path.
    /// </summary>
    public void EnterEventAnalytic()
    {
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterEvent("FOREST_DAY_2020");
            m_eventStarted = true;
        }
    }

    #endregion

    #region TIMER
    /// <summary>
    /// Both guards stop a second countdown while a bird is visible or one is already running.
    /// </summary>
    private void InitTimer()
    {
        if (m_tokenInScreen)
            return;

        if (m_spawnTimer.CountDownStarted)
            return;


        // Base delay is 15 s; from the 50th collection on it grows by one second per collection,
        // e.g. 50 gives 16, 60 gives 26, and 94 or more is clamped to 60.
        float timeToToken = 15;
        if ((int) m_tokenCollected > 49)
        {
            timeToToken += (int) m_tokenCollected + 1 - 50;
            timeToToken = Mathf.Clamp(timeToToken, 15, 60);
        }

        // Stores the due time so a restart can resume the countdown.
        m_tokenBirdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(timeToToken);

        m_spawnTimer.SetOutTime(timeToToken);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Same delay rule as InitTimer(), shortened by timePassed before the countdown starts.
    /// </summary>
    private void InitTimer(float timePassed)
    {
        if (m_tokenInScreen)
            return;

        if (m_spawnTimer.CountDownStarted)
            return;

        float timeToToken = 15;
        if ((int) m_tokenCollected > 49)
        {
            timeToToken += (int) m_tokenCollected + 1 - 50;
            timeToToken = Mathf.Clamp(timeToToken, 15, 60);
        }

        timeToToken -= timePassed;
        m_tokenBirdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(timeToToken);

        m_spawnTimer.SetOutTime(timeToToken);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Checks the event is still active so that no bird spawns after the event ends.
    /// </summary>
    private void OnTimerEnd()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FOREST_DAY_2020"))
            return;

        SpawnTokenBird().Play();

        m_spawnTokenTimes++;
    }

    /// <summary>
    /// Subscribed to player progress while the event is locked; on the first call that finds it
    /// unlocked, it spawns a bird directly.
    /// </summary>
    private void CheckProgress()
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

    #region ACTION

    /// <summary>
    /// The diamond path charges the shortfall and zeroes the points, while the token path subtracts
    /// the cost; both then grant the head and body, send analytics, refresh the reminder and save.
    /// </summary>
    public void BuyEventDressSet(int id, bool withDiamond, Callback completeCallback)
    {
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressSetDiamondPrice);
            m_tokenPoints = 0;
        }
        else
            m_tokenPoints = (int)m_tokenPoints - DressSetTokenCost;

        if ((int)m_tokenPoints < 0)
            m_tokenPoints = 0;

        // One id serves both parts; the head and body are looked up separately by type.
        var dressHead = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Head);
        var dressBody = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Body);

        ManagerBase<AvatarManager>.Instance.GetNewDress(dressHead.m_id, dressHead.m_dressType, true);
        ManagerBase<AvatarManager>.Instance.GetNewDress(dressBody.m_id, dressBody.m_dressType, true);

        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("FOREST_DAY_2020");
            m_trackedFirstDressComplete = true;
        }

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(dressHead.m_id, "FOREST_DAY_2020",
                DressData.DRESS_TYPE.Head);

            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(dressBody.m_id, "FOREST_DAY_2020",
                DressData.DRESS_TYPE.Body);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(dressHead.m_id, "FOREST_DAY_2020",
                DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(dressBody.m_id, "FOREST_DAY_2020",
                DressData.DRESS_TYPE.Body);
        }

        CheckForReminder();

        // Runs as a coroutine so the two reward popups can appear one after the other.
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(id, completeCallback));
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Calls the callback first, then shows the head popup, waits until its close callback sets
    /// displayed, and only then shows the body.
    /// </summary>
    IEnumerator DisplayBoughtDress(int id, Callback completeCallback)
    {
        if (completeCallback != null)
            completeCallback();

        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head,
            AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; }, StageManagerUI.POP_STYLE.Stack);

        while (!displayed)
            yield return null;

        displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body,
            AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; }, StageManagerUI.POP_STYLE.Stack);

        while (!displayed)
            yield return null;

    }

    /// <summary>
    /// The chest contents are built before the level increments, so the buyer gets the current
    /// level's chest at the current level's price.
    /// </summary>
    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        var chestObtain = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());

        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetMiniChestDiamondPrice);
            m_tokenPoints = 0;
        }
        else
            m_tokenPoints = (int)m_tokenPoints - GetMiniChestPrice();

        if ((int)m_tokenPoints   < 0)
            m_tokenPoints = 0;

        if (completeAnim != null)
            completeAnim();

        if (withDiamond)
            ManagerBase<AnalyticsManager>.Instance.BuyMiniChest((int)m_miniChestLvl, "FOREST_DAY_2020");
        else
            ManagerBase<AnalyticsManager>.Instance.CompleteMiniChest((int) m_miniChestLvl, "FOREST_DAY_2020");

        m_miniChestBought++;

        // At level 10 the level stays put, so price and contents stop growing.
        if ((int) m_miniChestLvl < MiniChestMaxLvl)
            m_miniChestLvl++;

        SaveSystem.SaveGame();

        CheckForReminder();

        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(chestObtain,
            ChestDiscoverUI.CHEST_TYPE.ForestDayBox, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    #endregion

    #region TOKEN

    /// <summary>
    /// The first collection enters the event and starts the reset watcher.
    /// </summary>
    private void CollectToken(int count)
    {
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }

        // Must be cleared before InitTimer, or its guard would return without scheduling the next
        // bird.
        m_tokenInScreen = false;
        m_tokenPoints += count;
        m_tokenCollected += 1;

        CheckForReminder();
        InitTimer();

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// The visual spawns at the origin with z at -360, the depth of the containers.
    /// </summary>
    public void RewardAdsWatched(bool watchAds)
    {
        Vector3 tokenPos = Vector3.zero;
        tokenPos.z = -360;

        if (watchAds)
        {
            int tokenGain = GetTokenAmount(watchAds);
            CollectToken(tokenGain);

            // Caps only the number of visuals; all points were already credited.
            if (tokenGain > 30)
                tokenGain = 30;

            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(tokenGain, tokenPos));
        }
        else
        {
            CollectToken(GetTokenAmount());

            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(1, tokenPos));
        }
    }

    /// <summary>
    /// Orb and staff counts per level; any level outside 1 to 10 falls back to the level 4 values.
    /// </summary>
    public ChestShopItem GetMiniChestData()
    {
        var item = new ChestShopItem();

        switch ((int)m_miniChestLvl)
        {
            case 1:
                item.m_orbQuantity = 5;
                item.m_staffQuantity = 1;
                break;
            case 2:
                item.m_orbQuantity = 6;
                item.m_staffQuantity = 1;
                break;
            case 3:
                item.m_orbQuantity = 7;
                item.m_staffQuantity = 2;
                break;
            case 4:
                item.m_orbQuantity = 8;
                item.m_staffQuantity = 2;
                break;
            case 5:
                item.m_orbQuantity = 9;
                item.m_staffQuantity = 3;
                break;
            case 6:
                item.m_orbQuantity = 10;
                item.m_staffQuantity = 4;
                break;
            case 7:
                item.m_orbQuantity = 11;
                item.m_staffQuantity = 4;
                break;
            case 8:
                item.m_orbQuantity = 12;
                item.m_staffQuantity = 5;
                break;
            case 9:
                item.m_orbQuantity = 13;
                item.m_staffQuantity = 5;
                break;
            case 10:
                item.m_orbQuantity = 14;
                item.m_staffQuantity = 5;
                break;
            default:
                item.m_orbQuantity = 8;
                item.m_staffQuantity = 2;
                break;

        }

        return item;
    }

    /// <summary>
    /// Level 1 costs 300 and level 10 costs 1200, rising by 100 per level.
    /// </summary>
    public int GetMiniChestPrice()
    {
        int price = 300 + ((int) m_miniChestLvl - 1)*100;

        return price;
    }

    /// <summary>
    /// The first click before the event starts shows the intro overlay and credits the token
    /// without a visual.
    /// </summary>
    public void OnClickBird(Vector3 pos)
    {
        int tokenGain = 1;

        if (!m_eventStarted)
        {
            tokenGain = GetTokenAmount();
            ManagerBase<StageManagerUI>.Instance.DisplayForestDayIntroOverlay();
            CollectToken(tokenGain);
            return;
        }

        // The counter rises on each spawn, so the fifth bird since the last offer reaches the ad
        // branch.
        if (m_spawnTokenTimes < SpawnAdEveryTokenClaim)
        {
            tokenGain = GetTokenAmount();
            GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(tokenGain, pos));
            CollectToken(tokenGain);
        }
        else
        {
            // When an ad can be shown, this branch only opens the ad popup and resets the counter,
            // without collecting or restarting the countdown.
            if (ManagerBase<LiveOpsTokenHunt>.Instance.CanSpawnOtherAds)
            {
                m_spawnTokenTimes = 0;
                ManagerBase<StageManagerUI>.Instance.DisplayForestAdsUI(StageManagerUI.POP_STYLE.Stack);
            }
            else
            {
                tokenGain = GetTokenAmount();
                GameSystem.RunStaticClassCoroutine(SpawnTokenObjectRoutine(tokenGain, pos));
                CollectToken(tokenGain);
            }
            
        }
    }

    /// <summary>
    /// Spawns num visuals 0.075 s apart, each offset at random from pos.
    /// </summary>
    IEnumerator SpawnTokenObjectRoutine(int num, Vector3 pos)
    {
        var currPos = pos;
        for (int i = 0; i < num; i++)
        {
            SpawnTokenObject(currPos);


            var randAngle = UnityEngine.Random.Range(0f, 360f)*Mathf.Deg2Rad;
            var randDist = UnityEngine.Random.Range(0.3f, 0.5f);
            currPos.x += Mathf.Cos(randAngle) + randDist;
            currPos.y += Mathf.Sin(randAngle) + randDist;

            yield return new WaitForSeconds(0.075f);

            // Resets the position so offsets do not accumulate across iterations.
            currPos = pos;

        }
    }

    /// <summary>
    /// Marks a token as on screen, then reuses the first idle bird or instantiates one and adds it
    /// to the pool; the caller must call Play.
    /// </summary>
    ForestDayBird SpawnTokenBird()
    {
        ForestDayBird bird = null;

        m_tokenInScreen = true;

        for (int i = 0; i < m_tokenBirdList.Count; i++)
        {
            if (!m_tokenBirdList[i].m_isInScreen)
            {
                bird = m_tokenBirdList[i];
                break;
            }
        }

        if (bird == null)
        {
            var newBirdObj = GameObject.Instantiate(m_tokenBirdPrefab, m_tokenBirdContainer.transform);
            newBirdObj.transform.localPosition = Vector3.zero;


            var newBird = newBirdObj.GetComponent<ForestDayBird>();

            bird = newBird;
            bird.Init(this);
            m_tokenBirdList.Add(bird);
        }

        return bird;
    }

    /// <summary>
    /// Reuses the first inactive token or instantiates one; only X and Y are set, so Z stays at the
    /// container's depth.
    /// </summary>
    public ForestDayToken SpawnTokenObject(Vector3 pos)
    {
        ForestDayToken token = null;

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
            var newTokenObj = GameObject.Instantiate(m_tokenObjPrefab, m_tokenObjContainer.transform);
            var newToken = newTokenObj.GetComponent<ForestDayToken>();

            token = newToken;
            m_tokenObjList.Add(token);
        }

        token.transform.SetPositionXY(pos.x, pos.y);
        token.Play();

        return token;
    }

    /// <summary>
    /// WaitWhile polls every frame until server time is synced and local time reaches the reset
    /// point, then schedules the next reset.
    /// </summary>
    IEnumerator UpdateResetCountTime()
    {
        yield return new WaitWhile(delegate ()
        {
            if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                var tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
                int result = DateTime.Compare(tzDate, m_resetCollectCountTime);
                if (result >= 0)
                {
                    SetNextResetCollectTime();
                    return false;
                }
            }
            return true;
        });
    }

    #endregion

    #region IN APP PURCHASE
    /// <summary>
    /// Only sets the flag and forces a save.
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

    #endregion

    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    /// <summary>
    /// After sync, the reset is set to the next local midnight, e.g. 15:30 on one day gives 00:00
    /// of the next day; the count is zeroed and the watcher restarted.
    /// </summary>
    IEnumerator SetNextResetCollectTimeRoutine()
    {
        yield return new WaitWhile(delegate ()
        {
            if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                var tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
                m_resetCollectCountTime = (new DateTime(tzDate.Year, tzDate.Month, tzDate.Day)).AddDays(1);

                m_tokenCollected = 0;
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                return false;
            }
            return true;
        });

        // Runs only after the wait ends, so the new reset time is what gets saved.
        SaveSystem.SaveGame();
    }

    public void GetCheatToken()
    {
    }

    #region SAVE SYSTEM

    /// <summary>
    /// Stored as plain ints and bools; m_tokenCount carries m_tokenCollected, and
    /// m_tokenSpawnOutTime carries m_tokenBirdOutTime.
    /// </summary>
    [Serializable]
    public class EventLoadSaveData
    {
        public string m_eventCode;

        public int m_tokenPoints;
        public int m_tokenCount;

        public int m_miniChestLvl = 1;
        public int m_miniChestBought;

        public bool m_eventStarted;
        public bool m_shownLastChance;

        public DateTime m_resetCollectCountTime;
        public DateTime m_tokenSpawnOutTime;

        public bool m_eventBundlePurchased;
        public bool m_eventStaffChestPurchased;

        public bool m_trackedFirstDressComplete;
    }

    /// <summary>
    /// The ObscuredInt and ObscuredBool fields convert to plain values when assigned to the save
    /// object.
    /// </summary>
    public override string GetSave()
    {
        EventLoadSaveData saveData = new EventLoadSaveData();

        saveData.m_eventCode = m_eventCode;
        saveData.m_tokenPoints = m_tokenPoints;
        saveData.m_eventStarted = m_eventStarted;
        saveData.m_tokenCount = m_tokenCollected;
        saveData.m_resetCollectCountTime = m_resetCollectCountTime;
        saveData.m_shownLastChance = m_shownLastChance;

        saveData.m_eventBundlePurchased = m_eventBundlePurchased;
        saveData.m_eventStaffChestPurchased = m_eventStaffChestPurchased;

        saveData.m_trackedFirstDressComplete = m_trackedFirstDressComplete;

        saveData.m_tokenSpawnOutTime = m_tokenBirdOutTime;

        saveData.m_miniChestBought = m_miniChestBought;
        saveData.m_miniChestLvl = m_miniChestLvl;

        var tmp = JsonConvert.SerializeObject(saveData);
        return tmp;
    }

    /// <summary>
    /// A save written for a different event code is discarded through NewStart; m_spawnTokenTimes
    /// and m_unlockEvent are not saved and start from their defaults.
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
            m_tokenCollected = saveData.m_tokenCount;
            m_resetCollectCountTime = saveData.m_resetCollectCountTime;
            m_shownLastChance = saveData.m_shownLastChance;

            m_eventBundlePurchased = saveData.m_eventBundlePurchased;
            m_eventStaffChestPurchased = saveData.m_eventStaffChestPurchased;

            m_trackedFirstDressComplete = saveData.m_trackedFirstDressComplete;

            m_tokenBirdOutTime = saveData.m_tokenSpawnOutTime;

            m_miniChestBought = saveData.m_miniChestBought;
            m_miniChestLvl = saveData.m_miniChestLvl;
        }
    }

    #endregion
}
