/*
 * Runs a timed collection event: bats appear on a cooldown, and each tap on one adds pumpkins to a
 * running total and to a daily count. Totals at or above a goal can be spent on dresses or on mini
 * chests whose level rises with each purchase, and gems can make up any shortfall. InitInternal
 * builds containers, prefabs and the spawn timer, then uses the saved started flag and the event
 * manager's active check to show the event UI, wait for unlock progress, or quit. Bats drive a
 * loop: the timer ends, a bat spawns, a tap collects pumpkins, and CollectPumpkin restarts the
 * timer. Two coroutines clear the daily count at the next local midnight once server time syncs,
 * and GetSave and Load round-trip the state as JSON.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvtHalloweenCollectPumpkin : EventMission
{
    public const int NUM_CHEST = 10;
    /// <summary>
    /// When m_spawnBatCount has reached this many spawns, the next tapped bat opens the ad offer
    /// instead of giving a pumpkin, and the count goes back to zero.
    /// </summary>
    public const int SPAWN_AD_BAT = 5;
    /// <summary>
    /// Number of pumpkins granted, and pumpkin objects spawned, when the ad offer is accepted.
    /// </summary>
    public const int AD_REWARD = 10;

    /// <summary>
    /// Upper bound for m_miniChestLvl in BuyMiniChest; it is also the last explicit case in
    /// GetMiniChestData.
    /// </summary>
    public const int MINI_CHEST_MAX_LVL = 10;

    public ObscuredInt m_collectedPumpkin; //persistent - permanent count collected
    /// <summary>
    /// Set to 300 in InitInternal and not saved. MissionComplete, GetDiamondPrice, the purchase
    /// methods and the mini chest price all compare against it.
    /// </summary>
    public ObscuredInt m_pumpkinGoalCount;
    /// <summary>
    /// Once this passes 49, InitTimer lengthens the spawn cooldown. The reset coroutines set it
    /// back to zero each local day.
    /// </summary>
    public ObscuredInt m_collectedCount; //persisten - count reset every day
    /// <summary>
    /// Starts at 1 after NewStart and rises by one per mini chest bought, up to MINI_CHEST_MAX_LVL.
    /// It selects the chest contents and the price.
    /// </summary>
    public ObscuredInt m_miniChestLvl;
    public ObscuredInt m_miniChestBought;
    /// <summary>
    /// Only QuitEvent sets this to true. When InitInternal runs after the event is no longer
    /// active, false shows a final popup and true quits straight away.
    /// </summary>
    public bool m_shownLastChance;
    public ObscuredBool m_magicalChest2018Purchased;
    public ObscuredBool m_chest2019Purchased;
    public REWARD_TYPE m_currRewardType = REWARD_TYPE.Dress;
    /// <summary>
    /// Cooldown between bat spawns. When it ends it calls OnTimerEnd.
    /// </summary>
    private TimerCooldown m_spawnTimer;
    private List<ChestShopItem> m_chestRewardDataList = new List<ChestShopItem>();
    /// <summary>
    /// Pool of bats. A bat whose m_isInScreen is false is reused before a new one is instantiated.
    /// </summary>
    private List<HalloweenBat> m_halloweenBatList = new List<HalloweenBat>();
    /// <summary>
    /// Pool of pumpkin visuals. Inactive objects are reused.
    /// </summary>
    private List<PumpkinObject> m_pumpkinObjList = new List<PumpkinObject>();
    private GameObject m_pumpkinBatPrefab;
    private GameObject m_pumpkinBatContainer;
    private GameObject m_pumpkinObjectPrefab;
    private GameObject m_pumpkinObjContainer;
    /// <summary>
    /// Local midnight at which the daily count is next cleared. It is saved so the reset carries
    /// across sessions.
    /// </summary>
    private System.DateTime m_resetCollectCountTime;
    /// <summary>
    /// Keeps CheckProgress from spawning its unlock bat more than once.
    /// </summary>
    private bool m_unlockHalloween = false;
    /// <summary>
    /// SpawnHalloweenBat sets this and CollectPumpkin clears it. While it is set, InitTimer will
    /// not start the next countdown.
    /// </summary>
    private bool m_batInScreen;
    /// <summary>
    /// Bats spawned since the last ad offer, compared against SPAWN_AD_BAT.
    /// </summary>
    private int m_spawnBatCount = 0;

    /// <summary>
    /// Any prestige level unlocks the event, as does reaching m_eventStageUnlock, which
    /// InitInternal sets to 11.
    /// </summary>
    public bool EventUnlock { get { return ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || (ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock); } }
    public bool CanClaim { get { return MissionComplete; } }
    public bool MissionComplete { get { return m_collectedPumpkin >= m_pumpkinGoalCount; } }
    public bool AllDressPurchase { get { return ManagerBase<AvatarManager>.Instance.IsOwnedDress(16, DressData.DRESS_TYPE.Head) && ManagerBase<AvatarManager>.Instance.IsOwnedDress(16, DressData.DRESS_TYPE.Body); } }
    /// <summary>
    /// One gem per missing pumpkin. For example, 120 collected against a goal of 300 costs 180.
    /// </summary>
    public int GetDiamondPrice { get { return m_pumpkinGoalCount - m_collectedPumpkin; } }

    public EvtHalloweenCollectPumpkin(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    /// <summary>
    /// The completion callback is registered before any InitTimer call, so the first countdown
    /// already triggers a spawn.
    /// </summary>
    protected override void InitInternal()
    {
        m_spawnTimer = new TimerCooldown(false, false);
        m_eventStageUnlock = 11;
        m_pumpkinGoalCount = 300;

        m_pumpkinBatContainer = new GameObject("PumpkinBatContainer");
        m_pumpkinBatContainer.transform.SetPositionZ(-360);

        m_pumpkinObjContainer = new GameObject("PumpkinContainer");
        m_pumpkinObjContainer.transform.SetPositionZ(-360);

        m_pumpkinBatPrefab = Resources.Load("Objects/HalloweenBat") as GameObject;
        m_pumpkinObjectPrefab = Resources.Load("Objects/PumpkinObj") as GameObject;

        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);

        InitRewardDatas();

        // In the started case, an active event shows the buttons, starts the timer and the daily
        // reset watcher, and reopens the reward popup if the goal is met and rewards have not
        // ended.
        if(m_eventStarted)
        {
            Debug.Log("[EVT_HALLOWEEN_COLLECT_PUMPKIN] STARTED EVENT");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("HALLOWEEN_2019"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplayHalloweenButtonUI(true, false);
                ManagerBase<StageManagerUI>.Instance.DisplayHalloweenIAPButtonUI(true, false);

                InitTimer();

                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());

                if (MissionComplete && m_currRewardType != REWARD_TYPE.End)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayHalloweenCollectPumpkinPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
                }

                // Cleared while the event is active so that, once it lapses, the last-chance popup
                // appears once before QuitEvent runs.
                m_shownLastChance = false;
            }
            else
            {
                // The first init after the event lapses shows the popup. Later inits, after
                // QuitEvent has set the flag, quit right away.
                if(!m_shownLastChance)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayHalloweenCollectPumpkinPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
                }
                else
                {
                    QuitEvent();
                }
            }
        }
        else
        {
            Debug.Log("[EVT_HALLOWEEN_COLLECT_PUMPKIN] EVENT NOT STARTED");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("HALLOWEEN_2019"))
            {
                // The unlock state is taken once here. If the event is still locked, CheckProgress
                // listens for player progress; otherwise the bat timer starts even though the
                // player has not entered the event yet.
                m_unlockHalloween = EventUnlock;
                if (!m_unlockHalloween)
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

    /// <summary>
    /// Fills ten chest tiers. Orbs rise by one per tier from 5 to 14, and staffs rise by one every
    /// two tiers.
    /// </summary>
    private void InitRewardDatas()
    {
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 5, m_staffQuantity = 1 });
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 6, m_staffQuantity = 1 });
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 7, m_staffQuantity = 2 });
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 8, m_staffQuantity = 2 });
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 9, m_staffQuantity = 3 });
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 10, m_staffQuantity = 3 });
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 11, m_staffQuantity = 4 });
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 12, m_staffQuantity = 4 });
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 13, m_staffQuantity = 5 });
        m_chestRewardDataList.Add(new ChestShopItem() { m_orbQuantity = 14, m_staffQuantity = 5 });
    }

    /// <summary>
    /// A timer that ends after the event window skips the spawn, so no bat appears and no new
    /// countdown is scheduled.
    /// </summary>
    private void OnTimerEnd()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("HALLOWEEN_2019"))
            return;

        SpawnHalloweenBat().Play();

        m_spawnBatCount++;
    }

    /// <summary>
    /// Returns early while a bat is pending or a countdown is running, so two timers never overlap.
    /// For example, a daily count of 49 gives 15 seconds, 50 gives 16, and 94 or more is clamped to
    /// 60.
    /// </summary>
    private void InitTimer()
    {
        if (m_batInScreen)
        {
            return;
        }

        if(m_spawnTimer.CountDownStarted)
        {
            return;
        }

        float duration = 15;

        if(m_collectedCount > 49)
        {
            duration += m_collectedCount + 1 - 50;
            duration = Mathf.Clamp(duration, 15, 60);
        }

        m_spawnTimer.SetOutTime(duration);

        m_spawnTimer.Start();
    }

    /// <summary>
    /// Spawns the first bat directly, without waiting for the timer, at the moment progress first
    /// meets EventUnlock.
    /// </summary>
    private void CheckProgress()
    {
        if(!m_unlockHalloween && EventUnlock)
        {
            m_unlockHalloween = true;

            SpawnHalloweenBat().Play();

            m_spawnBatCount++;
        }
    }

    /// <summary>
    /// The analytics entry is sent only on the first call, because the started flag is flipped
    /// here.
    /// </summary>
    public void EnterEventAnalytic()
    {
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterHalloweenEvent();
            m_eventStarted = true;
        }
    }

    /// <summary>
    /// Hides both event buttons and saves. The saved last-chance flag makes later inits quit
    /// without the popup.
    /// </summary>
    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayHalloweenIAPButtonUI(false, false);
        ManagerBase<StageManagerUI>.Instance.DisplayHalloweenButtonUI(false, false);
        m_shownLastChance = true;
        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Before the event starts, a tap shows the intro and counts one pumpkin without a pumpkin
    /// visual. After that, the first SPAWN_AD_BAT bats give a pumpkin each. The next one opens the
    /// ad UI instead, and m_batInScreen stays true so no timer restarts until RewardAdsWatched
    /// collects.
    /// </summary>
    public void OnClickBat(Vector3 pos)
    {
        if(!m_eventStarted)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayHalloweenIntroOverlay();

            CollectPumpkin(1);
        }
        else
        {
            if(m_spawnBatCount < SPAWN_AD_BAT)
            {
                SpawnPumpkinObject(pos);

                CollectPumpkin(1);
            }
            else
            {
                m_spawnBatCount = 0;
                ManagerBase<StageManagerUI>.Instance.DisplayHalloweenAdsUI(pos, StageManagerUI.POP_STYLE.Stack);
            }
        }
    }

    /// <summary>
    /// Either branch ends up in CollectPumpkin, which clears the pending bat flag and restarts the
    /// spawn timer after an ad choice.
    /// </summary>
    public void RewardAdsWatched(bool watchAds, Vector3 pos)
    {
        if(watchAds)
        {
            CollectPumpkin(AD_REWARD);

            GameSystem.RunStaticClassCoroutine(SpawnPumpkinRoutine(pos));
        }
        else
        {
            CollectPumpkin(1);

            SpawnPumpkinObject(pos);
        }
    }

    /// <summary>
    /// Staggers AD_REWARD pumpkin visuals 0.1 seconds apart, so ten of them take about one second.
    /// </summary>
    private IEnumerator SpawnPumpkinRoutine(Vector3 pos)
    {
        for(int i = 0; i < AD_REWARD; i++)
        {
            SpawnPumpkinObject(pos);

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// The first collection starts the event and the daily reset watcher. The flag must be cleared
    /// before InitTimer, or InitTimer would return early and bats would stop spawning.
    /// </summary>
    private void CollectPumpkin(int count)
    {
        if(!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }

        m_batInScreen = false;
        m_collectedPumpkin = m_collectedPumpkin + count;
        m_collectedCount = m_collectedCount + count;

        InitTimer();

        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// During a tutorial the popup is suppressed, but the button reminder is still refreshed.
    /// </summary>
    public void CheckCollectedEnoughPumpkin()
    {
        if(m_collectedPumpkin >= m_pumpkinGoalCount)
        {
            if(!ManagerBase<TutorialManager>.Instance.m_tutorialIsRunning)
                ManagerBase<StageManagerUI>.Instance.DisplayHalloweenCollectPumpkinPopUp(StageManagerUI.POP_STYLE.Stack);

            ManagerBase<StageManagerUI>.Instance.m_halloweenButtonUI.CheckReminder();
        }
    }

    /// <summary>
    /// Reuses the first inactive pooled pumpkin or instantiates one under the container, then moves
    /// it to the tap's x and y and plays it.
    /// </summary>
    public PumpkinObject SpawnPumpkinObject(Vector3 pos)
    {
        PumpkinObject pumpkin = null;

        for (int i = 0; i < m_pumpkinObjList.Count; i++)
        {
            if (!m_pumpkinObjList[i].gameObject.activeSelf)
            {
                pumpkin = m_pumpkinObjList[i];
                break;
            }
        }

        if (pumpkin == null)
        {
            GameObject objGO = GameObject.Instantiate(m_pumpkinObjectPrefab, m_pumpkinObjContainer.transform);
            PumpkinObject obj = objGO.GetComponent<PumpkinObject>();

            pumpkin = obj;

            m_pumpkinObjList.Add(pumpkin);
        }

        pumpkin.transform.SetPositionXY(pos.x, pos.y);
        pumpkin.Play();

        return pumpkin;
    }

    /// <summary>
    /// Marks a bat as pending before it is picked, so the timer stays blocked until a collection
    /// happens. The caller must call Play on the returned bat.
    /// </summary>
    private HalloweenBat SpawnHalloweenBat()
    {
        HalloweenBat bat = null;

        m_batInScreen = true;

        for (int i = 0; i < m_halloweenBatList.Count; i++)
        {
            if (!m_halloweenBatList[i].m_isInScreen)
            {
                bat = m_halloweenBatList[i];
                break;
            }
        }

        if (bat == null)
        {
            GameObject batGO = GameObject.Instantiate(m_pumpkinBatPrefab, m_pumpkinBatContainer.transform);
            HalloweenBat batObj = batGO.GetComponent<HalloweenBat>();

            bat = batObj;

            m_halloweenBatList.Add(bat);
        }

        return bat;
    }

    /// <summary>
    /// Sets the flag for this bundle and saves at once, so the purchase state persists.
    /// </summary>
    public void PurchaseHalloweenChest2018()
    {
        m_magicalChest2018Purchased = true;

        SaveSystem.SaveGame();
    }

    public void PurchaseHalloweenChest2019()
    {
        m_chest2019Purchased = true;

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Runs on the static coroutine runner, so the reset can be scheduled from non-behaviour code
    /// such as NewStart.
    /// </summary>
    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    /// <summary>
    /// Polls every frame until server time syncs and local time reaches the stored reset time, then
    /// hands off and stops. A reset time that was never set stays at DateTime.MinValue, so that
    /// first check triggers an immediate reset.
    /// </summary>
    IEnumerator UpdateResetCountTime()
    {
        while(true)
        {
            if(!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }

            System.DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();

            int result = System.DateTime.Compare(tzDate, m_resetCollectCountTime);
            if (result >= 0)
            {
                SetNextResetCollectTime();
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Waits for server time sync, then schedules the next midnight, clears the daily count and
    /// starts a new watcher. This keeps one watcher running per day.
    /// </summary>
    IEnumerator SetNextResetCollectTimeRoutine()
    {
        while(true)
        {
            if(!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }

            System.DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();

            // The time of day is dropped before adding one day, so 14:30 on any day gives 00:00 on
            // the next.
            m_resetCollectCountTime = new System.DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);

            Debug.Log("next reset: " + m_resetCollectCountTime);

            m_collectedCount = 0;

            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());

            break;
        }

        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Levels outside 1 to MINI_CHEST_MAX_LVL, including 0, fall to the default of 1 orb and 1
    /// staff.
    /// </summary>
    public ChestShopItem GetMiniChestData()
    {
        ChestShopItem chestData = new ChestShopItem();

        switch (m_miniChestLvl)
        {
            case 1:
                chestData.m_orbQuantity = 5;
                chestData.m_staffQuantity = 1;
                break;
            case 2:
                chestData.m_orbQuantity = 6;
                chestData.m_staffQuantity = 1;
                break;
            case 3:
                chestData.m_orbQuantity = 7;
                chestData.m_staffQuantity = 2;
                break;
            case 4:
                chestData.m_orbQuantity = 8;
                chestData.m_staffQuantity = 2;
                break;
            case 5:
                chestData.m_orbQuantity = 9;
                chestData.m_staffQuantity = 3;
                break;
            case 6:
                chestData.m_orbQuantity = 10;
                chestData.m_staffQuantity = 4;
                break;
            case 7:
                chestData.m_orbQuantity = 11;
                chestData.m_staffQuantity = 4;
                break;
            case 8:
                chestData.m_orbQuantity = 12;
                chestData.m_staffQuantity = 5;
                break;
            case 9:
                chestData.m_orbQuantity = 13;
                chestData.m_staffQuantity = 5;
                break;
            case MINI_CHEST_MAX_LVL:
                chestData.m_orbQuantity = 14;
                chestData.m_staffQuantity = 5;
                break;
            default:
                chestData.m_orbQuantity = 1;
                chestData.m_staffQuantity = 1;
                break;
        }

        return chestData;
    }

    /// <summary>
    /// Subtracts one goal's worth and floors at zero. For example, 350 leaves 50 and 200 leaves 0.
    /// </summary>
    public void DeductPumpkinCount()
    {
        int definedDeduct;
        definedDeduct = m_collectedPumpkin;
        definedDeduct = definedDeduct - m_pumpkinGoalCount;
        if (definedDeduct < 0)
        {
            definedDeduct = 0;
        }
        m_collectedPumpkin = definedDeduct;
    }

    /// <summary>
    /// The gem path charges for the missing pumpkins and then zeroes the total. The pumpkin path
    /// subtracts the goal, so 320 leaves 20, and the result is clamped at zero.
    /// </summary>
    public void BuyPumpkinHeadDress(bool withDiamond, Callback completeCallback)
    {
        if(withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDiamondPrice);
            m_collectedPumpkin = 0;
        }
        else
        {
            m_collectedPumpkin -= m_pumpkinGoalCount;
        }

        if(m_collectedPumpkin < 0)
        {
            m_collectedPumpkin = 0;
        }

        //RUN unlocked dress
        DressData dress = AvatarSettings.Instance.GetDressById(16, DressData.DRESS_TYPE.Head);
        ManagerBase<AvatarManager>.Instance.GetNewDress(dress.m_id, dress.m_dressType);

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyHalloweenPumpkinHead();
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteHalloweenPumpkinHead();
        }

        ManagerBase<StageManagerUI>.Instance.m_halloweenButtonUI.CheckReminder();

        // The reward popup is queued and the game saved before the callback runs, so the callback
        // sees the saved state.
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(16, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, null, StageManagerUI.POP_STYLE.Stack);
        SaveSystem.SaveGame();

        if (completeCallback != null)
            completeCallback();
    }

    /// <summary>
    /// Charges like BuyPumpkinHeadDress, then unlocks both the head and the body of the same dress
    /// id. The callback is passed to DisplayBoughtDress, so it runs only after both popups have
    /// closed.
    /// </summary>
    public void BuyMummySetDress(bool withDiamond, Callback completeCallback)
    {
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDiamondPrice);
            m_collectedPumpkin = 0;
        }
        else
        {
            m_collectedPumpkin -= m_pumpkinGoalCount;
        }

        if (m_collectedPumpkin < 0)
        {
            m_collectedPumpkin = 0;
        }

        //RUN unlocked dress
        DressData dressHead = AvatarSettings.Instance.GetDressById(41, DressData.DRESS_TYPE.Head);
        DressData dressBody = AvatarSettings.Instance.GetDressById(41, DressData.DRESS_TYPE.Body);
        ManagerBase<AvatarManager>.Instance.GetNewDress(dressHead.m_id, dressHead.m_dressType);
        ManagerBase<AvatarManager>.Instance.GetNewDress(dressBody.m_id, dressBody.m_dressType);

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BuyHalloweenMummySet();
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteHalloweenMummySet();
        }

        ManagerBase<StageManagerUI>.Instance.m_halloweenButtonUI.CheckReminder();

        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(41, completeCallback));

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Reuses one flag for both popups. Each popup's close callback sets the flag, and the body
    /// popup opens only after the head popup has closed.
    /// </summary>
    IEnumerator DisplayBoughtDress(int id, Callback completeCallback)
    {
        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => displayed = true, StageManagerUI.POP_STYLE.Stack);

        while(!displayed)
            yield return null;

        displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => displayed = true, StageManagerUI.POP_STYLE.Stack);

        while (!displayed)
            yield return null;

        if (completeCallback != null)
            completeCallback();
    }

    /// <summary>
    /// The goal plus 100 for each level above 1. For example, level 1 costs 300 and level 4 costs
    /// 600.
    /// </summary>
    public int GetMiniChestPrice()
    {
        int price = m_pumpkinGoalCount + ((m_miniChestLvl-1) * 100);

        return price;
    }

    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        // The chest is rolled from the current level before that level is raised, so the reward
        // matches the price the player saw.
        ChestPurchaseResult result = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());

        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDiamondPrice);
            m_collectedPumpkin = 0;
        }
        else
        {
            m_collectedPumpkin -= m_pumpkinGoalCount;
        }

        if (m_collectedPumpkin < 0)
        {
            m_collectedPumpkin = 0;
        }

        if (completeAnim != null)
            completeAnim();

        ManagerBase<StageManagerUI>.Instance.m_halloweenButtonUI.CheckReminder();

        ManagerBase<AnalyticsManager>.Instance.BuyHalloweenMiniChest(m_miniChestLvl);

        // The bought count keeps rising after the level reaches its cap.
        m_miniChestBought++;

        if (m_miniChestLvl < MINI_CHEST_MAX_LVL)
        {
            m_miniChestLvl++;
        }

        SaveSystem.SaveGame(false);

        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.HalloweenPumpkin, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    /// <summary>
    /// Clears all progress and schedules the next daily reset from the current time.
    /// </summary>
    public override void NewStart()
    {
        m_collectedPumpkin = 0;
        m_collectedCount = 0;
        m_miniChestLvl = 1;
        m_miniChestBought = 0;
        m_eventStarted = false;
        m_currRewardType = REWARD_TYPE.Dress;
        m_shownLastChance = false;
        m_magicalChest2018Purchased = false;
        m_chest2019Purchased = false;
        SetNextResetCollectTime();
    }

    /// <summary>
    /// Holds plain int and bool copies of the obscured fields for JSON. The goal count and the
    /// runtime pools are not part of it.
    /// </summary>
    public class EventLoadSaveData
    {
        public string m_eventCode;
        public int m_collectedPumpkin;
        public int m_collectCount;
        [System.Obsolete("This variable obselete")]
        public int m_chestAvailable;
        public int m_miniChestLvl;
        public int m_miniChestBought;
        public bool m_eventStarted;
        public System.DateTime m_resetCollectCountTime;
        public REWARD_TYPE m_currRewardType;
        public bool m_shownLastChance;
        public bool m_magicalChest2018Purchased;
        public bool m_chest2019Purchased;
    }

    /// <summary>
    /// Each obscured value is converted to its plain type when it is assigned into the data object.
    /// </summary>
    public override string GetSave()
    {
        EventLoadSaveData eventData = new EventLoadSaveData();

        eventData.m_eventCode = m_eventCode;
        eventData.m_collectedPumpkin = m_collectedPumpkin;
        eventData.m_eventStarted = m_eventStarted;
        eventData.m_collectCount = m_collectedCount;
        eventData.m_miniChestLvl = m_miniChestLvl;
        eventData.m_miniChestBought = m_miniChestBought;
        eventData.m_resetCollectCountTime = m_resetCollectCountTime;
        eventData.m_currRewardType = m_currRewardType;
        eventData.m_shownLastChance = m_shownLastChance;
        eventData.m_magicalChest2018Purchased = m_magicalChest2018Purchased;
        eventData.m_chest2019Purchased = m_chest2019Purchased;

        return JsonConvert.SerializeObject(eventData);
    }

    /// <summary>
    /// A save whose event code differs from this event's code is discarded in favour of NewStart,
    /// so progress does not carry over between events.
    /// </summary>
    public override void Load(string loadData)
    {
        EventLoadSaveData eventData = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);

        if(eventData.m_eventCode != m_eventCode)
        {
            NewStart();
            return;
        }

        m_eventCode = eventData.m_eventCode;
        m_collectedPumpkin = eventData.m_collectedPumpkin;
        m_eventStarted = eventData.m_eventStarted;
        m_collectedCount = eventData.m_collectCount;
        m_miniChestLvl = eventData.m_miniChestLvl;
        m_miniChestBought = eventData.m_miniChestBought;
        m_resetCollectCountTime = eventData.m_resetCollectCountTime;
        m_currRewardType = eventData.m_currRewardType;
        m_shownLastChance = eventData.m_shownLastChance;
        m_magicalChest2018Purchased = eventData.m_magicalChest2018Purchased;
        m_chest2019Purchased = eventData.m_chest2019Purchased;
    }

    /// <summary>
    /// End marks that the rewards are finished, and InitInternal then stops reopening the reward
    /// popup.
    /// </summary>
    public enum REWARD_TYPE
    {
        Dress,
        Chest,
        End
    }
}
