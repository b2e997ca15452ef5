/*
 * Runs an egg-collecting event. A bird spawns on a cooldown and tapping it adds eggs, which are
 * spent on a mini chest whose price and contents grow with each buy, or on a two-piece dress.
 * InitInternal builds the egg and bird containers, then either resumes a started event or waits
 * for the player to unlock it through the m_isProgress hook. OnClickBird, CollectEgg and InitTimer
 * form the loop: each collect updates counters, raises m_onEggUpdateUI, rearms the timer and
 * saves. GetSave and Load move state through JSON, and a save for another event code starts over
 * through NewStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

public class EvtEasterCollectEgg : EventMission
{
    /// <summary>
    /// Plain JSON shape of the saved state; the obscured fields are copied to and from plain ints
    /// and bools.
    /// </summary>
    public class EventLoadSaveData
    {
        public string m_eventCode;
        public int m_collectedEggs;
        public int m_collectedCount;
        public bool m_eventStarted;
        public DateTime m_resetCollectCountTime;
        public DateTime m_birdOutTime;
        public bool m_shownLastChance;
        public bool m_easterBundle2019Purchased;
        public bool m_trackedFirstDressComplete;
        public int m_miniChestLvl;
        public int m_miniChestBought;
    }

    public const int CHEST_COST = 300;
    public const int DRESS_COST = 500;
    /// <summary>
    /// Once five birds have spawned since the last ad offer, the next bird tap opens the offer
    /// instead of giving an egg.
    /// </summary>
    public const int SPAWN_AD = 5;
    /// <summary>
    /// Eggs given for a watched ad; declining gives 1 (see RewardAdsWatched).
    /// </summary>
    public const int AD_REWARD = 10;
    /// <summary>
    /// The chest level stops rising here, so the price stays at 300 + 9×100 = 1200.
    /// </summary>
    public const int MINI_CHEST_MAX_LVL = 10;

    /// <summary>
    /// Current egg balance, spent on the chest and the dress and kept at zero or above.
    /// </summary>
    public ObscuredInt m_collectedEggs;
    /// <summary>
    /// Number of collects since the last daily reset, not eggs; it lengthens the bird cooldown in
    /// InitTimer.
    /// </summary>
    public ObscuredInt m_collectedCount;
    public ObscuredInt m_miniChestLvl;
    public int m_miniChestBought;
    public ObscuredBool m_easterBundle2019Purchased;
    public bool m_shownLastChance;
    /// <summary>
    /// Raised after a collect and after each purchase so listeners can redraw the balance.
    /// </summary>
    public event Action m_onEggUpdateUI;

    private bool m_trackedFirstDressComplete;
    private TimerCooldown m_spawnTimer;
    private GameObject m_eggContainer;
    private GameObject m_eggPrefab;
    private GameObject m_birdContainer;
    private GameObject m_birdPrefab;
    private List<EasterBird> m_birdList = new List<EasterBird>();
    private List<EasterEgg> m_eggList = new List<EasterEgg>();
    /// <summary>
    /// True from spawn until the bird is tapped; while it is set, InitTimer does nothing, so one
    /// cooldown runs per bird.
    /// </summary>
    private bool m_birdInScreen;
    private bool m_unlockEvent;
    /// <summary>
    /// Birds spawned since the last ad offer; reset to 0 when the offer is shown.
    /// </summary>
    private int m_spawnBirdCount;
    private DateTime m_resetCollectCountTime;
    /// <summary>
    /// Server UTC time when the next bird is due; it is saved so the wait survives a restart.
    /// </summary>
    private DateTime m_birdOutTime;

    public EvtEasterCollectEgg(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    /// <summary>
    /// Unlocked after any prestige, or on reaching m_eventStageUnlock, which InitInternal sets to
    /// 11.
    /// </summary>
    public bool EventUnlock
    {
        get { return ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock; }
    }

    public bool AllIAPPurchased
    {
        get { return m_easterBundle2019Purchased && ManagerBase<AvatarManager>.Instance.GetDress(33, DressData.DRESS_TYPE.Body).m_owned; }
    }

    /// <summary>
    /// Needs both head and body of dress ids 32 and 33.
    /// </summary>
    public bool AllDressPurchased
    {
        get
        {
            for (int i = 32; i < 34; i++)
            {
                if (!ManagerBase<AvatarManager>.Instance.GetDress(i, DressData.DRESS_TYPE.Head).m_owned || !ManagerBase<AvatarManager>.Instance.GetDress(i, DressData.DRESS_TYPE.Body).m_owned)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// True if either piece of dress 32 is owned, not only when both are.
    /// </summary>
    public bool EventDress2019Purchased
    {
        get { return ManagerBase<AvatarManager>.Instance.GetDress(32, DressData.DRESS_TYPE.Head).m_owned || ManagerBase<AvatarManager>.Instance.GetDress(32, DressData.DRESS_TYPE.Body).m_owned; }
    }

    public bool IsCollectEggCompleteDress
    {
        get { return m_collectedEggs >= DRESS_COST; }
    }

    public bool IsCollectEggCompleteChest
    {
        get { return m_collectedEggs >= GetMiniChestPrice(); }
    }

    /// <summary>
    /// Eggs still short of the chest price, charged in gems by BuyMiniChest, e.g. a price of 400
    /// with 250 eggs gives 150.
    /// </summary>
    public int GetChestDiamondPrice
    {
        get { return GetMiniChestPrice() - m_collectedEggs; }
    }

    public int GetDressDiamondPrice
    {
        get { return DRESS_COST - m_collectedEggs; }
    }

    /// <summary>
    /// Containers and prefabs are created before any branch, because the first bird spawn, from
    /// OnTimerEnd or from the timer, needs them.
    /// </summary>
    protected override void InitInternal()
    {
        m_spawnTimer = new TimerCooldown(false, false);
        m_eventStageUnlock = 11;
        m_eggContainer = new GameObject("EasterEggContainer");
        m_eggContainer.transform.SetPositionZ(-360f);
        m_birdContainer = new GameObject("EasterBirdContainer");
        m_birdContainer.transform.SetPositionZ(-360f);
        m_eggPrefab = Resources.Load("Objects/EasterEgg") as GameObject;
        m_birdPrefab = Resources.Load("Objects/EasterBird") as GameObject;
        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);
        // A started event resumes only before the grace period. After it, the last-chance popup is
        // shown while m_shownLastChance is false.
        if (m_eventStarted)
        {
            Debug.Log("[EVT_EASTER] STARTED EVENT");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("EASTER_2019"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplayEasterCollectButtonUI(true, false);
                if (!AllIAPPurchased)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayEasterIAPButton(true, false);
                }
                // A due time that has already passed spawns the bird at once; otherwise InitTimer
                // gets the difference between now and the saved due time.
                if (MonoSingleton<TimeManager>.Instance.ServerUtcTime.CompareTo(m_birdOutTime) >= 0)
                {
                    OnTimerEnd();
                }
                else
                {
                    TimeSpan timePassed = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_birdOutTime;
                    InitTimer((float)timePassed.TotalSeconds);
                }
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                m_shownLastChance = false;
            }
            else if (!m_shownLastChance)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayEasterCollectEggPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
            }
        }
        else
        {
            Debug.Log("[EVT_EASTER] EVENT NOT STARTED");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("EASTER_2019"))
            {
                // If the event is still locked, CheckProgress is hooked to player progress to
                // spawn the first bird on unlock; if unlocked, the cooldown starts from zero.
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
                // The event is over and was never started, so its buttons are hidden and the last
                // chance marked as shown.
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// Unhooks itself on the first call that finds the event unlocked, so this path spawns the bird
    /// once; m_unlockEvent guards later calls.
    /// </summary>
    void CheckProgress()
    {
        if (!m_unlockEvent && EventUnlock)
        {
            ManagerBase<PlayerManager>.Instance.m_isProgress -= CheckProgress;
            m_unlockEvent = true;
            SpawnEasterBird().Play();
            m_spawnBirdCount++;
        }
    }

    void InitTimer()
    {
        InitTimer(0f);
    }

    void InitTimer(float timePassed)
    {
        // No new countdown starts while a bird is out or one is already running, which lets
        // CollectEgg call this after every collect.
        if (m_birdInScreen || m_spawnTimer.CountDownStarted)
        {
            return;
        }
        // The base wait is 15 s. From the 50th collect of the day it grows by one second per
        // collect and is clamped to 60 s, e.g. a count of 60 gives 15 + 61 - 50 = 26 s, and 100
        // gives 66, clamped to 60.
        float time = 15f;
        if (m_collectedCount > 49)
        {
            time += m_collectedCount + 1 - 50;
            time = Mathf.Clamp(time, 15f, 60f);
        }
        time -= timePassed;
        // The due time is stored as server UTC so InitInternal can resume the wait after a reload.
        m_birdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(time);
        m_spawnTimer.SetOutTime(time);
        m_spawnTimer.Start();
    }

    void OnTimerEnd()
    {
        // A timer that ends after the event is inactive spawns nothing.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EASTER_2019"))
        {
            return;
        }
        SpawnEasterBird().Play();
        m_spawnBirdCount++;
    }

    public void OnClickBird(Vector3 pos)
    {
        m_birdInScreen = false;
        // The first bird ever tapped shows the intro and gives one egg, which also starts the
        // event inside CollectEgg.
        if (!m_eventStarted)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEasterIntroOverlay();
            CollectEgg(1);
            return;
        }

        // The ad branch gives no egg and does not rearm the timer; RewardAdsWatched does both
        // through CollectEgg.
        if (m_spawnBirdCount < SPAWN_AD)
        {
            GameSystem.RunStaticClassCoroutine(SpawnEasterEggRoutine(1, pos));
            CollectEgg(1);
        }
        else
        {
            m_spawnBirdCount = 0;
            ManagerBase<StageManagerUI>.Instance.DisplayEasterAdsUI(StageManagerUI.POP_STYLE.Stack);
        }
    }

    /// <summary>
    /// Eggs grow by count but the daily count grows by one per call, so a 10-egg ad reward adds one
    /// to m_collectedCount.
    /// </summary>
    void CollectEgg(int count)
    {
        // The first collect marks the event started and launches the daily reset watcher.
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }

        m_collectedEggs += count;
        m_collectedCount += 1;
        if (m_onEggUpdateUI != null)
        {
            m_onEggUpdateUI();
        }
        InitTimer();
        SaveSystem.SaveGame();
    }

    public void RewardAdsWatched(bool watchAds)
    {
        // A watched ad gives 10 eggs and a declined one gives 1; the eggs appear at the screen
        // origin at the egg depth of -360.
        int count = watchAds ? AD_REWARD : 1;
        Vector3 pos = Vector3.zero;
        pos.z = -360f;
        GameSystem.RunStaticClassCoroutine(SpawnEasterEggRoutine(count, pos));
        CollectEgg(count);
    }

    public int GetMiniChestPrice()
    {
        // Level 1 costs 300 and each level adds 100, e.g. level 4 costs 300 + 3×100 = 600.
        return CHEST_COST + (m_miniChestLvl - 1) * 100;
    }

    public ChestShopItem GetMiniChestData()
    {
        ChestShopItem data = new ChestShopItem();
        // A level outside 1 to 10 falls to the default contents of one orb and one staff.
        switch ((int)m_miniChestLvl)
        {
            case 1: data.m_orbQuantity = 5; data.m_staffQuantity = 1; break;
            case 2: data.m_orbQuantity = 6; data.m_staffQuantity = 1; break;
            case 3: data.m_orbQuantity = 7; data.m_staffQuantity = 2; break;
            case 4: data.m_orbQuantity = 8; data.m_staffQuantity = 2; break;
            case 5: data.m_orbQuantity = 9; data.m_staffQuantity = 3; break;
            case 6: data.m_orbQuantity = 10; data.m_staffQuantity = 4; break;
            case 7: data.m_orbQuantity = 11; data.m_staffQuantity = 4; break;
            case 8: data.m_orbQuantity = 12; data.m_staffQuantity = 5; break;
            case 9: data.m_orbQuantity = 13; data.m_staffQuantity = 5; break;
            case 10: data.m_orbQuantity = 14; data.m_staffQuantity = 5; break;
            default: data.m_orbQuantity = 1; data.m_staffQuantity = 1; break;
        }
        return data;
    }

    public void PurchaseIAPEaster2019Chest()
    {
        m_easterBundle2019Purchased = true;
        SaveSystem.SaveGame(true);
    }

    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        // The chest is rolled from the current level before paying. With gems, the shortfall is
        // charged and the egg balance emptied; otherwise the price comes out of the eggs.
        ChestPurchaseResult result = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetChestDiamondPrice, true);
            m_collectedEggs = 0;
        }
        else
        {
            m_collectedEggs -= GetMiniChestPrice();
        }

        if (m_collectedEggs < 0)
        {
            m_collectedEggs = 0;
        }
        if (m_onEggUpdateUI != null)
        {
            m_onEggUpdateUI();
        }
        ManagerBase<AnalyticsManager>.Instance.BoughtEasterMiniChest();
        // The level rises only after paying, so the new price and contents apply from the next
        // buy.
        m_miniChestBought++;
        if (m_miniChestLvl < MINI_CHEST_MAX_LVL)
        {
            m_miniChestLvl++;
        }
        SaveSystem.SaveGame();

        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.Easter2019Chest, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    /// <summary>
    /// Uses the same payment rule as the chest at a fixed 500 eggs, grants both pieces of dress 32,
    /// and logs either a gem buy or an egg completion.
    /// </summary>
    public void BuyEasterDress2019(bool withDiamond, Callback completeCallback)
    {
        if (withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressDiamondPrice, true);
            m_collectedEggs = 0;
        }
        else
        {
            m_collectedEggs -= DRESS_COST;
        }

        if (m_collectedEggs < 0)
        {
            m_collectedEggs = 0;
        }
        if (m_onEggUpdateUI != null)
        {
            m_onEggUpdateUI();
        }

        DressData head = AvatarSettings.Instance.GetDressById(32, DressData.DRESS_TYPE.Head);
        DressData body = AvatarSettings.Instance.GetDressById(32, DressData.DRESS_TYPE.Body);
        ManagerBase<AvatarManager>.Instance.GetNewDress(head.m_id, head.m_dressType, true);
        ManagerBase<AvatarManager>.Instance.GetNewDress(body.m_id, body.m_dressType, true);

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BoughtEasterDress(head.m_id, head.m_dressType);
            ManagerBase<AnalyticsManager>.Instance.BoughtEasterDress(body.m_id, body.m_dressType);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteEasterDress(head.m_id, head.m_dressType);
            ManagerBase<AnalyticsManager>.Instance.CompleteEasterDress(body.m_id, body.m_dressType);
        }

        // The first-dress analytic is sent once; the flag is saved with the event.
        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstEasterDressObtained();
            m_trackedFirstDressComplete = true;
        }

        // The reward display runs as a coroutine while the save happens right away.
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(completeCallback));
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Shows the head reward and waits for its callback, then does the same for the body, then
    /// calls completeCallback.
    /// </summary>
    IEnumerator DisplayBoughtDress(Callback completeCallback)
    {
        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(32, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; });
        while (!displayed)
        {
            yield return null;
        }

        displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(32, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; });
        while (!displayed)
        {
            yield return null;
        }

        if (completeCallback != null)
        {
            completeCallback();
        }
    }

    public void EnterEventAnalytic()
    {
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterEasterEvent();
            m_eventStarted = true;
        }
    }

    IEnumerator SpawnEasterEggRoutine(int num, Vector3 pos)
    {
        // Spawns num eggs 0.075 s apart, so 10 eggs take about 0.75 s.
        for (int i = 0; i < num; i++)
        {
            SpawnEasterEgg(pos);
            yield return new WaitForSeconds(0.075f);
        }
    }

    EasterEgg SpawnEasterEgg(Vector3 pos)
    {
        EasterEgg egg = null;
        // Reuses the first inactive egg in the pool, else instantiates a new one under the
        // container.
        for (int i = 0; i < m_eggList.Count; i++)
        {
            if (!m_eggList[i].gameObject.activeSelf)
            {
                egg = m_eggList[i];
                break;
            }
        }

        if (egg == null)
        {
            GameObject eggObj = GameObject.Instantiate(m_eggPrefab, m_eggContainer.transform);
            egg = eggObj.GetComponent<EasterEgg>();
            m_eggList.Add(egg);
        }

        egg.transform.SetPositionXY(pos.x, pos.y);
        egg.Play();
        return egg;
    }

    EasterBird SpawnEasterBird()
    {
        EasterBird bird = null;
        // Set before the bird plays, so InitTimer cannot start another cooldown while the bird is
        // out.
        m_birdInScreen = true;
        for (int i = 0; i < m_birdList.Count; i++)
        {
            if (!m_birdList[i].m_isInScreen)
            {
                bird = m_birdList[i];
                break;
            }
        }

        // No free bird in the pool, so a new one is created and bound to this event.
        if (bird == null)
        {
            GameObject birdObj = GameObject.Instantiate(m_birdPrefab, m_birdContainer.transform);
            birdObj.transform.localPosition = Vector3.zero;
            bird = birdObj.GetComponent<EasterBird>();
            bird.Init(this);
            m_birdList.Add(bird);
        }
        return bird;
    }

    /// <summary>
    /// Polls each frame until server time is synced and the local-zone time reaches the reset time,
    /// then schedules the next reset and exits; the routine started by that schedule resumes the
    /// watch.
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
            if (DateTime.Compare(tzDate, m_resetCollectCountTime) >= 0)
            {
                SetNextResetCollectTime();
                break;
            }
            yield return null;
        }
    }

    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    IEnumerator SetNextResetCollectTimeRoutine()
    {
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
        // The next reset is the following local midnight, e.g. at 15:30 it is 00:00 of the next
        // day.
        m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);
        // Clearing the daily count brings the bird wait back to 15 s.
        m_collectedCount = 0;
        GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Zeroes the progress, returns the chest to level 1, then schedules the daily reset.
    /// </summary>
    public override void NewStart()
    {
        m_collectedEggs = 0;
        m_collectedCount = 0;
        m_eventStarted = false;
        m_shownLastChance = false;
        m_easterBundle2019Purchased = false;
        m_trackedFirstDressComplete = false;
        m_miniChestLvl = 1;
        m_miniChestBought = 0;
        SetNextResetCollectTime();
    }

    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayEasterCollectButtonUI(false);
        ManagerBase<StageManagerUI>.Instance.DisplayEasterIAPButton(false);
        m_shownLastChance = true;
        SaveSystem.SaveGame(true);
    }

    public override string GetSave()
    {
        // Obscured fields are copied out as plain values for JSON.
        EventLoadSaveData data = new EventLoadSaveData();
        data.m_eventCode = m_eventCode;
        data.m_collectedEggs = m_collectedEggs;
        data.m_collectedCount = m_collectedCount;
        data.m_eventStarted = m_eventStarted;
        data.m_resetCollectCountTime = m_resetCollectCountTime;
        data.m_birdOutTime = m_birdOutTime;
        data.m_shownLastChance = m_shownLastChance;
        data.m_easterBundle2019Purchased = m_easterBundle2019Purchased;
        data.m_trackedFirstDressComplete = m_trackedFirstDressComplete;
        data.m_miniChestLvl = m_miniChestLvl;
        data.m_miniChestBought = m_miniChestBought;
        return JsonConvert.SerializeObject(data);
    }

    public override void Load(string loadData)
    {
        EventLoadSaveData data = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);
        // A save from another event code is discarded and the state started fresh.
        if (data.m_eventCode != m_eventCode)
        {
            NewStart();
            return;
        }

        m_collectedEggs = data.m_collectedEggs;
        m_collectedCount = data.m_collectedCount;
        m_eventStarted = data.m_eventStarted;
        m_resetCollectCountTime = data.m_resetCollectCountTime;
        m_birdOutTime = data.m_birdOutTime;
        m_shownLastChance = data.m_shownLastChance;
        m_easterBundle2019Purchased = data.m_easterBundle2019Purchased;
        m_trackedFirstDressComplete = data.m_trackedFirstDressComplete;
        m_miniChestLvl = data.m_miniChestLvl;
        m_miniChestBought = data.m_miniChestBought;
    }
}
