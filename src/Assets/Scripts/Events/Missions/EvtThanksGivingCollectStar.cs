/*
 * Runs a seasonal collect-points event. A bird spawns on a server-time countdown, clicking it adds
 * points, and the points buy event dresses or a mini chest whose price and contents grow with its
 * level. InitInternal builds the object pools and reads the saved started flag and whether the
 * event is still active. From these it resumes the countdown, waits for the player to reach the
 * unlock stage, or closes the event. Within this class points only grow through CollectedPoint,
 * which restarts the spawn countdown and saves. A coroutine pair zeroes the daily collect count at
 * each local midnight, and GetSave and Load round-trip all persistent state through JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class EvtThanksGivingCollectStar : EventMission
{
    /// <summary>
    /// Plain serialization snapshot written by GetSave and read by Load; it holds ints and bools in
    /// place of the obscured runtime fields, and any field added here must be copied in both
    /// methods to persist.
    /// </summary>
    public class EventLoadSaveData
    {
        public string m_eventCode;

        public int m_collectedPoints;

        public int m_collectedCount;

        public bool m_eventStarted = false;

        public DateTime m_resetCollectCountTime;

        public DateTime m_birdOutTime;

        public bool m_shownLastChance;

        public bool m_trackedFirstDressComplete;

        public int m_miniChestLvl;

        public int m_miniChestBought;

        public bool m_magicalChest2018Purchased;

        public bool m_chest2019Purchased;
    }

    public ObscuredInt m_collectedPoints;

    public ObscuredInt m_collectedCount;

    public ObscuredInt m_miniChestLvl;

    public bool m_trackedFirstDressComplete = false;

    public int m_miniChestBought = 0;

    public ObscuredBool m_magicalChest2018Purchased;

    public ObscuredBool m_chest2019Purchased;

    public const int DRESS_COST = 300;

    public const int SPAWN_AD = 5;

    public const int WATCH_AD_POINT_GAIN = 10;

    public const int MINI_CHEST_MAX_LVL = 10;

    public const int MINI_CHEST_BASE_COST = 300;

    public const int AD_REWARD = 10;

    /// <summary>
    /// Countdown until the next bird; InitInternal sets its completion callback to OnTimerEnd.
    /// </summary>
    private TimerCooldown m_spawnTimer;

    private GameObject m_pointContainer;

    private GameObject m_pointPrefab;

    private GameObject m_birdContainer;

    private GameObject m_birdPrefab;

    /// <summary>
    /// Set by SpawnBird and cleared by OnClickBird; while it is set, InitTimer starts no new
    /// countdown, so no further timed bird is scheduled while one waits to be clicked.
    /// </summary>
    private bool m_birdInScreen = false;

    /// <summary>
    /// Local-time moment at which the daily collect count is zeroed; SetNextResetCollectTimeRoutine
    /// moves it to the next midnight.
    /// </summary>
    private DateTime m_resetCollectCountTime;

    /// <summary>
    /// Absolute server UTC time at which the current countdown ends, saved so a later session can
    /// resume it; the MinValue default counts as already passed in InitInternal.
    /// </summary>
    private DateTime m_birdOutTime = DateTime.MinValue;

    private bool m_unlockEvent;

    /// <summary>
    /// Birds spawned since the last ad offer; it is not saved, so it starts at zero each session.
    /// </summary>
    public int m_spawnBirdCount = 0;

    /// <summary>
    /// Set by QuitEvent; once true, InitInternal stops showing the main popup after the active
    /// window.
    /// </summary>
    public bool m_shownLastChance = false;

    /// <summary>
    /// Bird pool; SpawnBird reuses any entry whose m_isInScreen is false.
    /// </summary>
    private List<ThanksGivingBird> m_birdList = new List<ThanksGivingBird>();

    /// <summary>
    /// Point-visual pool; SpawnPointObj reuses any entry whose GameObject is inactive.
    /// </summary>
    private List<ThanksGivingPointObj> m_pointObjList = new List<ThanksGivingPointObj>();

    /// <summary>
    /// Raised after every point gain so open UI can refresh.
    /// </summary>
    public event Action m_onPointUpdateUI;

    public EvtThanksGivingCollectStar(string eventCode)
        : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    /// <summary>
    /// Any prestige level unlocks the event at once; otherwise the player must reach
    /// m_eventStageUnlock, which InitInternal sets to 11.
    /// </summary>
    public bool EventUnlock
    {
        get
        {
            return (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock;
        }
    }

    public bool IsCollectStarCompleteDress
    {
        get
        {
            return m_collectedPoints >= 300;
        }
    }

    public bool IsCollectStarCompleteChest
    {
        get
        {
            return m_collectedPoints >= GetMiniChestPrice();
        }
    }

    /// <summary>
    /// Gems charged when buying the chest without enough points: the point shortfall, e.g. a price
    /// of 400 with 150 points costs 250.
    /// </summary>
    public int GetChestDiamondPrice
    {
        get
        {
            return GetMiniChestPrice() - m_collectedPoints;
        }
    }

    /// <summary>
    /// Gems charged for a dress: the shortfall to 300, e.g. 120 points held costs 180.
    /// </summary>
    public int GetDressDiamondPrice
    {
        get
        {
            return 300 - m_collectedPoints;
        }
    }

    /// <summary>
    /// True only when all three listed head dresses are owned.
    /// </summary>
    public bool IsAllEvtDressPurchased
    {
        get
        {
            return ManagerBase<AvatarManager>.Instance.IsOwnedDress(47, DressData.DRESS_TYPE.Head) && ManagerBase<AvatarManager>.Instance.IsOwnedDress(48, DressData.DRESS_TYPE.Head) && ManagerBase<AvatarManager>.Instance.IsOwnedDress(49, DressData.DRESS_TYPE.Head);
        }
    }

    public bool CanClaimEventDress
    {
        get
        {
            return m_collectedPoints >= 300;
        }
    }

    public bool CanClaimMiniChest
    {
        get
        {
            return m_collectedPoints >= GetMiniChestPrice();
        }
    }

    protected override void InitInternal()
    {
        m_spawnTimer = new TimerCooldown(false, false);
        m_eventStageUnlock = 11;
        // Both containers sit at z -360; point objects later set only x and y, so they keep this
        // depth.
        m_pointContainer = new GameObject("ThanksGivingPointContainer");
        m_pointContainer.transform.SetPositionZ(-360f);
        m_birdContainer = new GameObject("ThanksGivingBirdContainer");
        m_birdContainer.transform.SetPositionZ(-360f);
        m_birdPrefab = Resources.Load("Objects/ThanksGivingBird") as GameObject;
        m_pointPrefab = Resources.Load("Objects/ThanksGivingPointObj") as GameObject;
        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);
        // Resume path for a player who has already collected at least once.
        if (m_eventStarted)
        {
            Debug.Log("[EVT_THANKS_GIVING] STARTED EVENT");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("THANKS_GIVING_2019"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplayThanksGivingButtonUI(true, false);
                ManagerBase<StageManagerUI>.Instance.DisplayThanksGivingIAPButtonUI(true, false);
                // If the saved countdown end has passed, including the MinValue default, a bird
                // spawns immediately.
                if (MonoSingleton<TimeManager>.Instance.ServerUtcTime.CompareTo(m_birdOutTime) >= 0)
                {
                    OnTimerEnd();
                }
                else
                {
                    // Here m_birdOutTime is still ahead, so this span is negative;
                    // InitTimer(float) subtracts it from its base delay.
                    TimeSpan timeSpan = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_birdOutTime;
                    InitTimer((float)timeSpan.TotalSeconds);
                }
                // Starts the watcher that zeroes the collect count once m_resetCollectCountTime is
                // reached.
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                m_shownLastChance = false;
            }
            else if (!m_shownLastChance)
            {
                // Outside the active window: the main popup is shown each session until QuitEvent
                // sets m_shownLastChance.
                ManagerBase<StageManagerUI>.Instance.DisplayThanksGivingMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
            }
        }
        else
        {
            Debug.Log("[EVT_THANKS_GIVING] EVENT NOT STARTED");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("THANKS_GIVING_2019"))
            {
                m_unlockEvent = EventUnlock;
                // Below the unlock stage: listen to player progress until EventUnlock holds.
                if (!m_unlockEvent)
                {
                    ManagerBase<PlayerManager>.Instance.m_isProgress += new Callback(CheckProgress);
                }
                else
                {
                    InitTimer();
                }
            }
            else
            {
                // Not started and outside the active window, so the event UI is closed.
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// Progress handler used only while the event is locked; on the first call after unlocking it
    /// unsubscribes itself and spawns the first bird at once instead of waiting for a countdown.
    /// </summary>
    private void CheckProgress()
    {
        if (!m_unlockEvent && EventUnlock)
        {
            ManagerBase<PlayerManager>.Instance.m_isProgress -= new Callback(CheckProgress);
            m_unlockEvent = true;
            SpawnBird().Play();
            m_spawnBirdCount++;
        }
    }

    /// <summary>
    /// Spawns a bird only if CheckEventIsActive passes at that moment; otherwise nothing spawns,
    /// and no new countdown starts until CollectedPoint or InitInternal runs.
    /// </summary>
    private void OnTimerEnd()
    {
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("THANKS_GIVING_2019"))
        {
            SpawnBird().Play();
            m_spawnBirdCount++;
        }
    }

    /// <summary>
    /// Starts a fresh countdown from now. The delay is 10 s until 50 collects in the day, then
    /// grows by one second per collect: 50 collected gives 11 s, 60 gives 21 s, and from 99 onward
    /// it stays at 60 s.
    /// </summary>
    private void InitTimer()
    {
        if (!m_birdInScreen && !m_spawnTimer.CountDownStarted)
        {
            float num = 10f;
            if (m_collectedCount > 49)
            {
                num += m_collectedCount + 1 - 50;
                num = Mathf.Clamp(num, 10f, 60f);
            }
            m_birdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(num);
            m_spawnTimer.SetOutTime(num);
            m_spawnTimer.Start();
        }
    }

    /// <summary>
    /// Resume variant with a 15 s base and the same ramp (50 collected gives 16 s, capped at 60 s
    /// from 94), minus timePassed; a base of 15 with a span of -5 yields a 20 s countdown.
    /// </summary>
    private void InitTimer(float timePassed)
    {
        if (!m_birdInScreen && !m_spawnTimer.CountDownStarted)
        {
            float num = 15f;
            if (m_collectedCount > 49)
            {
                num += m_collectedCount + 1 - 50;
                num = Mathf.Clamp(num, 15f, 60f);
            }
            num -= timePassed;
            m_birdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(num);
            m_spawnTimer.SetOutTime(num);
            m_spawnTimer.Start();
        }
    }

    /// <summary>
    /// Flags a bird as on screen, then returns a pooled bird that is off screen, or instantiates
    /// and initialises a new one under the bird container; the caller must call Play on the result.
    /// </summary>
    private ThanksGivingBird SpawnBird()
    {
        ThanksGivingBird thanksGivingBird = null;
        m_birdInScreen = true;
        for (int i = 0; i < m_birdList.Count; i++)
        {
            if (!m_birdList[i].m_isInScreen)
            {
                thanksGivingBird = m_birdList[i];
                break;
            }
        }
        if (thanksGivingBird == null)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(m_birdPrefab, m_birdContainer.transform) as GameObject;
            gameObject.transform.localPosition = Vector3.zero;
            ThanksGivingBird component = gameObject.GetComponent<ThanksGivingBird>();
            thanksGivingBird = component;
            thanksGivingBird.Init(this);
            m_birdList.Add(thanksGivingBird);
        }
        return thanksGivingBird;
    }

    /// <summary>
    /// Before the event starts, a click shows the intro and awards one point, which also starts the
    /// event. After that, while m_spawnBirdCount is 1 to 4 a click gives one point with a point
    /// visual. At 5 it gives no point, opens the ad offer and restarts the counter.
    /// </summary>
    public void OnClickBird(Vector3 pos)
    {
        int num = 1;
        m_birdInScreen = false;
        if (!m_eventStarted)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayThanksGivingIntroOverlay();
            CollectedPoint(num);
        }
        else if (m_spawnBirdCount < 5)
        {
            GameSystem.RunStaticClassCoroutine(SpawnPointRoutine(1, pos));
            CollectedPoint(num);
        }
        else
        {
            // No point is added here, so this click starts no new countdown.
            m_spawnBirdCount = 0;
            ManagerBase<StageManagerUI>.Instance.DisplayThanksGivingAdsUI(StageManagerUI.POP_STYLE.Stack);
        }
    }

    /// <summary>
    /// Fires the enter-event analytic once and marks the event started; later calls do nothing.
    /// </summary>
    public void EnterEventAnalytic()
    {
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterEvent("THANKS_GIVING_2019");
            m_eventStarted = true;
        }
    }

    /// <summary>
    /// Adds count points but raises m_collectedCount by one per call, so a 10-point ad reward
    /// counts as a single collect on the spawn-delay ramp.
    /// </summary>
    public void CollectedPoint(int count)
    {
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            // The first collect also starts the daily-reset watcher.
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }
        m_collectedPoints += count;
        m_collectedCount++;
        // Schedules the next bird; this does nothing while a bird is on screen or a countdown is
        // running.
        InitTimer();
        ManagerBase<StageManagerUI>.Instance.m_thanksGivingButtonUI.CheckReminder();
        if (this.m_onPointUpdateUI != null)
        {
            this.m_onPointUpdateUI();
        }
        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Chest contents come from the current level before it is raised. Paying with points subtracts
    /// the current price (level 3 costs 500, so 650 points leave 150); paying with gems charges the
    /// shortfall and zeroes points. The level then rises by one, up to 10.
    /// </summary>
    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        ChestPurchaseResult chestData = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetChestDiamondPrice, true);
            m_collectedPoints = 0;
        }
        else
        {
            m_collectedPoints = (ObscuredInt)(m_collectedPoints - GetMiniChestPrice());
        }
        if (m_collectedPoints < 0)
        {
            m_collectedPoints = 0;
        }
        if (completeAnim != null)
        {
            completeAnim();
        }
        if (withDiamond)
        {
            // Analytics receive the level before the increment below.
            ManagerBase<AnalyticsManager>.Instance.BuyMiniChest(m_miniChestLvl, "THANKS_GIVING_2019");
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteMiniChest(m_miniChestLvl, "THANKS_GIVING_2019");
        }
        m_miniChestBought++;
        if (m_miniChestLvl < 10)
        {
            m_miniChestLvl++;
        }
        SaveSystem.SaveGame(false);
        ManagerBase<StageManagerUI>.Instance.m_thanksGivingButtonUI.CheckReminder();
        // completeAnim, already invoked above, is passed again to the discovery popup.
        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(chestData, ChestDiscoverUI.CHEST_TYPE.ThankGiving2019Chest, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    /// <summary>
    /// The price is 300 at level 1 and rises 100 per level, reaching 1200 at the cap of 10.
    /// </summary>
    public int GetMiniChestPrice()
    {
        int num = 300 + ((int)m_miniChestLvl - 1) * 100;
        return num;
    }

    /// <summary>
    /// Levels 1 to 10 map to 5–14 orbs and 1–5 staffs; any other level gets one of each.
    /// </summary>
    public ChestShopItem GetMiniChestData()
    {
        ChestShopItem chestShopItem = new ChestShopItem();
        switch ((int)m_miniChestLvl)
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
                chestShopItem.m_orbQuantity = 1;
                chestShopItem.m_staffQuantity = 1;
                break;
        }
        return chestShopItem;
    }

    /// <summary>
    /// Starts a coroutine that moves the daily reset to the next local midnight.
    /// </summary>
    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    /// <summary>
    /// Waits frame by frame for server time sync, then sets the reset to the midnight after the
    /// current local date (any time on the 3rd gives the start of the 4th). It zeroes the daily
    /// collect count, starts a new watcher and saves.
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
            DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
            m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day);
            m_resetCollectCountTime = m_resetCollectCountTime.AddDays(1.0);
            m_collectedCount = 0;
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
            break;
        }
        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Polls once per frame; when local time reaches m_resetCollectCountTime it hands over to
    /// SetNextResetCollectTime and ends, so the reset repeats daily through this pair of
    /// coroutines.
    /// </summary>
    private IEnumerator UpdateResetCountTime()
    {
        while (true)
        {
            if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }
            DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
            int compareResult = DateTime.Compare(tzDate, m_resetCollectCountTime);
            if (compareResult >= 0)
            {
                SetNextResetCollectTime();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Reuses the first inactive point object or instantiates one under the point container, sets
    /// its x and y to pos and plays it.
    /// </summary>
    public ThanksGivingPointObj SpawnPointObj(Vector3 pos)
    {
        ThanksGivingPointObj thanksGivingPointObj = null;
        for (int i = 0; i < m_pointObjList.Count; i++)
        {
            if (!m_pointObjList[i].gameObject.activeSelf)
            {
                thanksGivingPointObj = m_pointObjList[i];
                break;
            }
        }
        if (thanksGivingPointObj == null)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(m_pointPrefab, m_pointContainer.transform) as GameObject;
            ThanksGivingPointObj component = gameObject.GetComponent<ThanksGivingPointObj>();
            thanksGivingPointObj = component;
            m_pointObjList.Add(thanksGivingPointObj);
        }
        thanksGivingPointObj.transform.SetPositionXY(pos.x, pos.y);
        thanksGivingPointObj.Play();
        return thanksGivingPointObj;
    }

    /// <summary>
    /// Spawns num point visuals at the same position, 0.075 s apart; with 10 the last appears 0.675
    /// s after the first.
    /// </summary>
    private IEnumerator SpawnPointRoutine(int num, Vector3 pos)
    {
        Vector3 currPos = pos;
        for (int i = 0; i < num; i++)
        {
            SpawnPointObj(currPos);
            yield return new WaitForSeconds(0.075f);
            currPos = pos;
        }
    }

    /// <summary>
    /// Spends 300 points, or zeroes points and charges the gem shortfall, then grants both the head
    /// and the body dress with this id. The first-dress analytic fires once, since
    /// m_trackedFirstDressComplete is saved and reset only by NewStart.
    /// </summary>
    public void BuyEventDress(int id, bool withDiamond, Callback completeCallback)
    {
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressDiamondPrice, true);
            m_collectedPoints = 0;
        }
        else
        {
            m_collectedPoints = (ObscuredInt)(m_collectedPoints - 300);
        }
        if (m_collectedPoints < 0)
        {
            m_collectedPoints = 0;
        }
        DressData dressById = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Head);
        DressData dressById2 = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Body);
        ManagerBase<AvatarManager>.Instance.GetNewDress(dressById.m_id, dressById.m_dressType, true);
        ManagerBase<AvatarManager>.Instance.GetNewDress(dressById2.m_id, dressById2.m_dressType, true);
        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("THANKS_GIVING_2019");
            m_trackedFirstDressComplete = true;
        }
        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(dressById.m_id, "THANKS_GIVING_2019", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.BuyEventDress(dressById2.m_id, "THANKS_GIVING_2019", DressData.DRESS_TYPE.Body);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(dressById.m_id, "THANKS_GIVING_2019", DressData.DRESS_TYPE.Head);
            ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(dressById2.m_id, "THANKS_GIVING_2019", DressData.DRESS_TYPE.Body);
        }
        ManagerBase<StageManagerUI>.Instance.m_thanksGivingButtonUI.CheckReminder();
        // The head and then the body reward popups are shown in order by DisplayBoughtDress.
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(id, completeCallback));
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Invokes the callback first, then shows the head popup and waits until its close delegate
    /// sets displayed before showing the body popup.
    /// </summary>
    private IEnumerator DisplayBoughtDress(int id, Callback completeCallback)
    {
        if (completeCallback != null)
        {
            completeCallback();
        }
        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, delegate
        {
            displayed = true;
        }, StageManagerUI.POP_STYLE.Stack);
        while (!displayed)
        {
            yield return null;
        }
        displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, delegate
        {
            displayed = true;
        }, StageManagerUI.POP_STYLE.Stack);
        while (!displayed)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Watching gives 10 points and declining gives 1. Both spawn that many visuals at x and y
    /// zero, then go through CollectedPoint, which counts the reward as one collect and restarts
    /// the bird countdown.
    /// </summary>
    public void RewardAdsWatched(bool watchAds)
    {
        int num = 1;
        Vector3 position = default(Vector3);
        position.z = -360f;
        if (watchAds)
        {
            num = 10;
            GameSystem.RunStaticClassCoroutine(SpawnPointRoutine(num, position));
        }
        else
        {
            num = 1;
            GameSystem.RunStaticClassCoroutine(SpawnPointRoutine(num, position));
        }
        CollectedPoint(num);
    }

    /// <summary>
    /// Records the bundle chest purchase and saves at once.
    /// </summary>
    public void PurchaseBundleChest2019()
    {
        m_chest2019Purchased = true;
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Records the staff chest purchase and saves at once.
    /// </summary>
    public void PurchaseStaffChest()
    {
        m_magicalChest2018Purchased = true;
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Resets all saved event state for a fresh run, with the mini chest back at level 1, and
    /// schedules the first daily reset.
    /// </summary>
    public override void NewStart()
    {
        m_collectedPoints = 0;
        m_collectedCount = 0;
        m_eventStarted = false;
        m_shownLastChance = false;
        m_collectedCount = 0;
        m_trackedFirstDressComplete = false;
        m_miniChestLvl = 1;
        m_miniChestBought = 0;
        m_magicalChest2018Purchased = false;
        m_chest2019Purchased = false;
        SetNextResetCollectTime();
    }

    /// <summary>
    /// Hides both event buttons and sets m_shownLastChance so InitInternal stops showing the main
    /// popup.
    /// </summary>
    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayThanksGivingButtonUI(false, false);
        ManagerBase<StageManagerUI>.Instance.DisplayThanksGivingIAPButtonUI(false, false);
        m_shownLastChance = true;
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Obscured values are written as plain ints and bools; m_spawnBirdCount is not included.
    /// </summary>
    public override string GetSave()
    {
        var saveData = new EventLoadSaveData
        {
            m_eventCode = m_eventCode,
            m_collectedPoints = m_collectedPoints,
            m_eventStarted = m_eventStarted,
            m_collectedCount = m_collectedCount,
            m_resetCollectCountTime = m_resetCollectCountTime,
            m_shownLastChance = m_shownLastChance,
            m_trackedFirstDressComplete = m_trackedFirstDressComplete,
            m_birdOutTime = m_birdOutTime,
            m_miniChestLvl = m_miniChestLvl,
            m_miniChestBought = m_miniChestBought,
            m_magicalChest2018Purchased = m_magicalChest2018Purchased,
            m_chest2019Purchased = m_chest2019Purchased
        };
        return JsonConvert.SerializeObject(saveData);
    }

    /// <summary>
    /// A save carrying a different event code is discarded in favour of NewStart state; otherwise
    /// every saved field is restored.
    /// </summary>
    public override void Load(string loadData)
    {
        EventLoadSaveData eventLoadSaveData = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);
        if (eventLoadSaveData.m_eventCode != m_eventCode)
        {
            Debug.Log("Detect an old version of the event!!!");
            NewStart();
            return;
        }
        m_eventCode = eventLoadSaveData.m_eventCode;
        m_collectedPoints = eventLoadSaveData.m_collectedPoints;
        m_eventStarted = eventLoadSaveData.m_eventStarted;
        m_collectedCount = eventLoadSaveData.m_collectedCount;
        m_resetCollectCountTime = eventLoadSaveData.m_resetCollectCountTime;
        m_shownLastChance = eventLoadSaveData.m_shownLastChance;
        m_trackedFirstDressComplete = eventLoadSaveData.m_trackedFirstDressComplete;
        m_birdOutTime = eventLoadSaveData.m_birdOutTime;
        m_miniChestLvl = eventLoadSaveData.m_miniChestLvl;
        m_miniChestBought = eventLoadSaveData.m_miniChestBought;
        m_magicalChest2018Purchased = eventLoadSaveData.m_magicalChest2018Purchased;
        m_chest2019Purchased = eventLoadSaveData.m_chest2019Purchased;
    }
}
