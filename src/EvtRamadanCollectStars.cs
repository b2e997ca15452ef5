/*
 * Runs a timed collect-stars event. A cooldown timer spawns a tappable bird, and tapping it adds
 * stars. The stars pay for a dress set or for a mini chest whose price and contents rise with each
 * purchase, with gems covering any shortfall. InitInternal decides at start-up whether to resume
 * the bird timer, wait for the player to reach the unlock stage, or close the event. It relies on
 * m_eventStarted and m_birdOutTime already holding their restored values. A per-day collection
 * counter lengthens the spawn delay and is reset at local midnight by a self-renewing pair of
 * coroutines. All progress is written through GetSave/Load as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class EvtRamadanCollectStars : EventMission
{
    /// <summary>
    /// Plain serialisable mirror of the persisted state. GetSave fills it and Load copies it back
    /// field by field, so a field added here must also be added to both methods.
    /// </summary>
    public class EventLoadSaveData
    {
        public string m_eventCode;
        public int m_collectedStars;
        public int m_collectedCount;
        public bool m_eventStarted;
        public DateTime m_resetCollectCountTime;
        public DateTime m_birdOutTime;
        public bool m_shownLastChance;
        public bool m_ramadanBundle2019Purchased;
        public bool m_trackedFirstDressComplete;
        public int m_miniChestLvl;
        public int m_miniChestBought;
    }
    
    /// <summary>
    /// Star balance spent on the dress (DRESS_COST) or the mini chest (GetMiniChestPrice). It is
    /// clamped to zero after each purchase.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_collectedStars;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_starsGoalCount;
    
    /// <summary>
    /// Number of collections since the last daily reset. Each CollectedStar call adds 1 whatever
    /// star count it grants, and the value lengthens the bird spawn delay in InitTimer.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_collectedCount;
    /// <summary>
    /// Mini chest level, set to 1 by NewStart and raised by BuyMiniChest up to MINI_CHEST_MAX_LVL.
    /// It drives both the price and the chest contents.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_miniChestLvl;
    public int m_miniChestBought;


    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_ramadanBundle2019Purchased;
    private bool m_trackedFirstDressComplete;
    /// <summary>
    /// Raised after a purchase changes m_collectedStars so listeners can refresh the star display.
    /// </summary>
    public event Action m_onStarUpdateUI;

    public EvtRamadanCollectStars(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    public bool CanClaim => m_missionComplete;

    public bool IntroFirstTime => (int)m_collectedStars == 0;

    public bool EventUnlock
    {
        get
        {
            // Prestiged players qualify at any stage. Other players need Stage at least
            // m_eventStageUnlock, which InitInternal sets to 11.
            return (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock;
        }
    }

    public bool AllIAPPurchased
    {
        // Needs both the bundle flag and the body dress with id 35. The IAP button in InitInternal
        // is hidden only once both are true.
        get { return m_ramadanBundle2019Purchased && ManagerBase<AvatarManager>.Instance.GetDress(35, DressData.DRESS_TYPE.Body).m_owned; }
    }

    public bool AllDressPurchased
    {
        get
        {
            // Covers dress ids 34 and 35. Every head and every body piece must be owned.
            for (int i = 34; i < 36; i++)
            {
                if (!ManagerBase<AvatarManager>.Instance.GetDress(i, DressData.DRESS_TYPE.Head).m_owned ||
                    !ManagerBase<AvatarManager>.Instance.GetDress(i, DressData.DRESS_TYPE.Body).m_owned)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public bool EventDress2019Purchased
    {
        get
        {
            // True when either piece of dress 34 is owned, not only both.
            return ManagerBase<AvatarManager>.Instance.GetDress(34, DressData.DRESS_TYPE.Head).m_owned ||
                   ManagerBase<AvatarManager>.Instance.GetDress(34, DressData.DRESS_TYPE.Body).m_owned;
        }
    }

    public bool IsCollectStarCompleteDress => (int)m_collectedStars >= DRESS_COST;

    public bool IsCollectStarCompleteChest => (int)m_collectedStars >= GetMiniChestPrice();

    /// <summary>
    /// Cooldown until the next bird appears. OnTimerEnd is registered as its completion callback in
    /// InitInternal.
    /// </summary>
    private TimerCooldown m_spawnTimer;
    private GameObject m_ramadanStarContainer;
    private GameObject m_ramadanStarPrefab;
    private GameObject m_ramadanBirdContainer;
    private GameObject m_ramadanBirdPrefab;
    private List<RamadanBird> m_ramadanBirdList = new List<RamadanBird>();
    private List<RamadanStar> m_ramadanStarObjList = new List<RamadanStar>();
    /// <summary>
    /// Set by SpawnRamadanBird and cleared by OnClickBird. While it is true, InitTimer will not
    /// start a new countdown, so at most one bird is pending.
    /// </summary>
    private bool m_ramadanBirdInScreen;
    
    private DateTime m_resetCollectCountTime;
    /// <summary>
    /// Server UTC moment when the current countdown ends. It is persisted so a restart can spawn at
    /// once or resume the countdown.
    /// </summary>
    private DateTime m_birdOutTime;
    private bool m_unlockRamadanEvent;
    /// <summary>
    /// Birds spawned this session, not persisted. When a tap sees it at SPAWN_AD, the ad popup
    /// replaces the star and the counter returns to 0.
    /// </summary>
    public int m_spawnRamadanBirdCount;
    public bool m_shownLastChance;

    /// <summary>
    /// Price of a level 1 mini chest. Each further level adds 100, so level 10 costs 1200.
    /// </summary>
    public const int CHEST_COST = 300;
    public const int DRESS_COST = 500;
    public const int SPAWN_AD = 5;
    public const int AD_REWARD = 10;
    public const int MINI_CHEST_MAX_LVL = 10;
    
    protected override void InitInternal()
    {
        // The containers sit at z = -360. RewardAdsWatched uses the same depth for its star
        // origin.
        m_spawnTimer = new TimerCooldown();
        m_eventStageUnlock = 11;
        m_starsGoalCount = DRESS_COST;
        m_ramadanStarContainer = new GameObject("RamadanStarContainer");
        m_ramadanStarContainer.transform.SetPositionZ(-360f);
        m_ramadanBirdContainer = new GameObject("RamadanBirdContainer");
        m_ramadanBirdContainer.transform.SetPositionZ(-360f);
        m_ramadanStarPrefab = Resources.Load("Objects/RamadanStar") as GameObject;
        m_ramadanBirdPrefab = Resources.Load("Objects/RamadanBird") as GameObject;
        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);
        // A started event that is still inside its active window restores the buttons and the bird
        // countdown. One that is past it shows the main popup once, unless QuitEvent already set
        // m_shownLastChance.
        if (m_eventStarted)
        {
            Debug.Log("[EVT_RAMADAN] STARTED EVENT");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("RAMADAN_2019"))
            {
                ManagerBase<StageManagerUI>.Instance.DisplayRamadanEventButtonUI(true, false);
                if (!AllIAPPurchased)
                {
                    ManagerBase<StageManagerUI>.Instance.DisplayRamadanIAPButtonUI(true, false);
                }

                // If the saved out time has already passed, the bird spawns immediately instead of
                // waiting for a new countdown.
                if (MonoSingleton<TimeManager>.Instance.ServerUtcTime.CompareTo(m_birdOutTime) >= 0)
                {
                    OnTimerEnd();
                }
                else
                {
                    var timespan = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_birdOutTime;
                    InitTimer((float)timespan.TotalSeconds);
                }

                // Cleared while the event is active so the last-chance popup can appear once the
                // active window ends.
                m_shownLastChance = false;
            }
            else if(!m_shownLastChance)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayRamadanMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
            }
        }
        else
        {
            Debug.Log("[EVT_RAMADAN] EVENT NOT STARTED");
            // CHECK EVENT UNLOCK
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("RAMADAN_2019"))
            {
                // Locked players get CheckProgress hooked to progress updates. It spawns the first
                // bird as soon as EventUnlock becomes true.
                m_unlockRamadanEvent = EventUnlock;
                if (!m_unlockRamadanEvent)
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
                // The event is neither started nor active, so its button is hidden and
                // m_shownLastChance is set.
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// Gems that cover the gap between the chest price and current stars. For example, level 1 with
    /// 250 stars costs 300 - 250 = 50 gems.
    /// </summary>
    public int GetChestDiamondPrice => GetMiniChestPrice() - m_collectedStars;

    public int GetDressDiamondPrice => DRESS_COST - m_collectedStars;

    public void SetNextResetCollectTime()
    {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    /// <summary>
    /// Waits frame by frame for server time sync. It then sets the reset to midnight starting the
    /// next local day, for example 14:30 on day D gives 00:00 on D+1. It clears the daily count and
    /// hands off to UpdateResetCountTime, so the two routines keep rescheduling each other.
    /// </summary>
    IEnumerator SetNextResetCollectTimeRoutine()
    {
        while (true)
        {
            if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
            }
            else
            {
                DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
                m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);
                Debug.Log("next reset: " + m_resetCollectCountTime);
                m_collectedCount = 0;
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                break;
            }
        }

        SaveSystem.SaveGame();
    }

    void CheckProgress()
    {
        if (!m_unlockRamadanEvent)
        {
            Debug.Log("HEY SUPPP");
            // Checked on every progress notification until it passes. It then unsubscribes itself
            // so the first bird spawns only once.
            if (EventUnlock)
            {
                ManagerBase<PlayerManager>.Instance.m_isProgress -= CheckProgress;
                m_unlockRamadanEvent = true;
                SpawnRamadanBird().Play();
                m_spawnRamadanBirdCount++;
            }
        }
    }

    void InitTimer()
    {
        // A new countdown cannot start while a bird is on screen or a countdown is running.
        if (m_ramadanBirdInScreen || m_spawnTimer.CountDownStarted) return;
        float time = 10f;

        // Above 49 collections the delay grows by one second per collection. At 70 it is 10 + 70 +
        // 1 - 50 = 31 s, and from 109 upward it is clamped at 60 s.
        if ((int) m_collectedCount > 49)
        {
            time += (int)m_collectedCount + 1 - 50;
            time = Mathf.Clamp(time, 10f, 60f);
        }
        
        m_birdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(time);
        m_spawnTimer.SetOutTime(time);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Resume variant used by InitInternal. It has a base of 15 s with the same growth, clamped to
    /// 15–60 s, and adjusts the time by timePassed before storing the new out time.
    /// </summary>
    void InitTimer(float timePassed)
    {
        if (m_ramadanBirdInScreen || m_spawnTimer.CountDownStarted) return;
        float time = 15f;

        if ((int) m_collectedCount > 49)
        {
            time += (int)m_collectedCount + 1 - 50;
            time = Mathf.Clamp(time, 15f, 60f);
        }

        time -= timePassed;
        m_birdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(time);
        m_spawnTimer.SetOutTime(time);
        m_spawnTimer.Start();
    }
    
    void OnTimerEnd()
    {
        // A timer that completes after the event's active window does not spawn a bird.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RAMADAN_2019")) return;
        SpawnRamadanBird().Play();
        m_spawnRamadanBirdCount++;
    }

    /// <summary>
    /// The first tap on a bird starts the event through CollectedStar, which calls
    /// EnterEventAnalytic. Later taps grant a star until the spawn counter reaches SPAWN_AD; that
    /// tap opens the ad popup and grants no star itself.
    /// </summary>
    public void OnClickBird(Vector3 pos)
    {
        var count = 1;
        m_ramadanBirdInScreen = false;
        if (!m_eventStarted)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayRamadanIntroOverlay();
            CollectedStar(count);
            return;
        }
        
        if (m_spawnRamadanBirdCount < SPAWN_AD)
        {
            GameSystem.RunStaticClassCoroutine(SpawnRamadanStarRoutine(count, pos));
            CollectedStar(count);
        }
        else
        {
            // In this branch no star is collected here, so the next countdown only starts when
            // RewardAdsWatched calls CollectedStar.
            m_spawnRamadanBirdCount = 0;
            ManagerBase<StageManagerUI>.Instance.DisplayRamadanAdsUI(StageManagerUI.POP_STYLE.Stack);
        }
    }

    public void CollectedStar(int count)
    {
        // This happens only on the first collection: it marks the event started and begins
        // watching for the daily reset.
        if (!m_eventStarted)
        {
            EnterEventAnalytic();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }

        m_collectedStars += count;
        m_collectedCount += 1;
        // Starting the next countdown here makes each collection schedule the next bird, unless
        // one is already pending.
        InitTimer();
        SaveSystem.SaveGame();
    }

    public int GetMiniChestPrice()
    {
        // A level of 0 gives 200. Level 1 gives 300.
        int price = CHEST_COST + ((int) m_miniChestLvl - 1) * 100;
        return price;
    }

    public void PurchaseIAPRamadan2019Chest()
    {
        m_ramadanBundle2019Purchased = true;
        SaveSystem.SaveGame(true);
    }
    
    public void BuyMiniChest(bool withDiamond, Callback completeAnim)
    {
        // Both the chest contents and the star price are read before m_miniChestLvl is raised
        // below. This way the player pays for and gets the current level, not the next one.
        var price = GetMiniChestData();
        ChestPurchaseResult result = ManagerBase<ChestManager>.Instance.PurchaseChest(price);
        if(withDiamond)
        {
            // The gem charge is computed from the current stars before they are zeroed. For
            // example, 250 stars at level 1 charges 50 gems.
            ManagerBase<PlayerManager>.Instance.AddGems(-GetChestDiamondPrice, true);
            m_collectedStars = 0;
        }
        else m_collectedStars -= GetMiniChestPrice();
            
        // Paying with stars can go negative only if the balance was below the price, so it is
        // floored at 0.
        if ((int) m_collectedStars < 0) m_collectedStars = 0;
        if (m_onStarUpdateUI != null)
        {
            m_onStarUpdateUI();
        }
        ManagerBase<AnalyticsManager>.Instance.BoughtRamadanMiniChest();
        m_miniChestBought++;
        if ((int) m_miniChestLvl < MINI_CHEST_MAX_LVL)
        {
            m_miniChestLvl++;
        }
        
        SaveSystem.SaveGame();
        
        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.Ramadan2019Chest, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    public ChestShopItem GetMiniChestData()
    {
        var data = new ChestShopItem();
        // Levels 1–10 grow from 5 orbs and 1 staff to 14 orbs and 5 staves. Any other level falls
        // to the default of 1 and 1.
        switch ((int) m_miniChestLvl)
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
                data.m_staffQuantity = 4;
                break;
            case 7:
                data.m_orbQuantity = 11;
                data.m_staffQuantity = 4;
                break;
            case 8:
                data.m_orbQuantity = 12;
                data.m_staffQuantity = 5;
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
                data.m_orbQuantity = 1;
                data.m_staffQuantity = 1;
                break;
        }

        return data;
    }

    /// <summary>
    /// A watched ad grants AD_REWARD stars and a declined one grants 1. Either way it shows stars
    /// from the centre at z = -360 and counts as a single collection.
    /// </summary>
    public void RewardAdsWatched(bool watchAds)
    {
        int count = 1;
        var pos = Vector3.zero;
        pos.z = -360f;
        if (watchAds)
        {
            count = AD_REWARD;
            GameSystem.RunStaticClassCoroutine(SpawnRamadanStarRoutine(count, pos));
        }
        else
        {
            count = 1;
            GameSystem.RunStaticClassCoroutine(SpawnRamadanStarRoutine(count, pos));
        }
        CollectedStar(count);
    }

    public void BuyRamadanDress2019(bool withDiamond, Callback completeCallback)
    {
        // Same payment rule as the chest: gems cover DRESS_COST minus stars and the balance resets
        // to 0. Otherwise DRESS_COST is deducted and the result floored at 0.
        if(withDiamond)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-GetDressDiamondPrice, true);
            m_collectedStars = 0;
        }
        else m_collectedStars -= DRESS_COST;
            
        if ((int) m_collectedStars < 0) m_collectedStars = 0;
        if (m_onStarUpdateUI != null)
        {
            m_onStarUpdateUI();
        }
        
        // Both pieces of dress id 34 are granted. The analytics call differs for a gem purchase
        // and a star completion.
        var head = AvatarSettings.Instance.GetDressById(34, DressData.DRESS_TYPE.Head);
        var body = AvatarSettings.Instance.GetDressById(34, DressData.DRESS_TYPE.Body);

        ManagerBase<AvatarManager>.Instance.GetNewDress(head.m_id, head.m_dressType,true);
        ManagerBase<AvatarManager>.Instance.GetNewDress(body.m_id, body.m_dressType,true);

        if (withDiamond)
        {
            ManagerBase<AnalyticsManager>.Instance.BoughtRamadanDress(head.m_id, head.m_dressType);
            ManagerBase<AnalyticsManager>.Instance.BoughtRamadanDress(body.m_id, body.m_dressType);
        }
        else
        {
            ManagerBase<AnalyticsManager>.Instance.CompleteRamadanDress(head.m_id, head.m_dressType);
            ManagerBase<AnalyticsManager>.Instance.CompleteRamadanDress(body.m_id, body.m_dressType);
        }

        // Sent once per save, because the flag is persisted in GetSave.
        if (!m_trackedFirstDressComplete)
        {
            ManagerBase<AnalyticsManager>.Instance.FirstRamadanDressObtained();
            m_trackedFirstDressComplete = true;
        }
        
        GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(completeCallback));
        
        SaveSystem.SaveGame(true);
    }

    /// <summary>
    /// Opens the head reward, waits for its open callback, then does the same for the body.
    /// completeCallback runs only after both have opened.
    /// </summary>
    IEnumerator DisplayBoughtDress(Callback completeCallback)
    {
        bool displayed = false;
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(34, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, onOpenComplete: () =>
        {
            displayed = true;
        });

        while (!displayed) yield return null;

        displayed = false;

        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(34, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, onOpenComplete: () =>
        {
            displayed = true;
        });

        while (!displayed) yield return null;

        if (completeCallback != null) completeCallback();
    }

    public void EnterEventAnalytic()
    {
        // Guarded so the entry analytic fires once. CollectedStar relies on this to flip
        // m_eventStarted.
        if (!m_eventStarted)
        {
            ManagerBase<AnalyticsManager>.Instance.EnterRamadanEvent();
            m_eventStarted = true;
        }
    }

    /// <summary>
    /// Spawns num stars at the same point with 0.075 s between them, so ten stars finish about 0.7
    /// s after the first.
    /// </summary>
    IEnumerator SpawnRamadanStarRoutine(int num, Vector3 pos)
    {
        var currPos = pos;
        for (int i = 0; i < num; i++)
        {
            SpawnRamadanStar(currPos);
            yield return new WaitForSeconds(.075f);
            currPos = pos;
        }
    }

    public RamadanStar SpawnRamadanStar(Vector3 pos)
    {
        RamadanStar star = null;
        // Pool reuse: an inactive star is replayed, and a new one is instantiated only if all
        // stars are active.
        for (int i = 0; i < m_ramadanStarObjList.Count; i++)
        {
            if (!m_ramadanStarObjList[i].gameObject.activeSelf)
            {
                star = m_ramadanStarObjList[i];
                break;
            }
        }

        if (star == null)
        {
            var starObj = GameObject.Instantiate(m_ramadanStarPrefab, m_ramadanStarContainer.transform);
            var starComp = starObj.GetComponent<RamadanStar>();
            star = starComp;
            m_ramadanStarObjList.Add(star);
        }

        star.transform.SetPositionXY(pos.x,pos.y);
        star.Play();

        return star;
    }

    RamadanBird SpawnRamadanBird()
    {
        RamadanBird ramadanBird = null;
        m_ramadanBirdInScreen = true;
        // Birds are pooled by m_isInScreen. Only newly instantiated birds receive Init(this), and
        // the caller must call Play on the returned bird.
        for (int i = 0; i < m_ramadanBirdList.Count; i++)
        {
            if (!m_ramadanBirdList[i].m_isInScreen)
            {
                ramadanBird = m_ramadanBirdList[i];
                break;
            }
        }

        if (ramadanBird == null)
        {
            var starObj = GameObject.Instantiate(m_ramadanBirdPrefab, m_ramadanBirdContainer.transform);
            starObj.transform.localPosition = Vector3.zero;
            var starComp = starObj.GetComponent<RamadanBird>();
            ramadanBird = starComp;
            ramadanBird.Init(this);
            m_ramadanBirdList.Add(ramadanBird);
        }

        return ramadanBird;
    }
    
    /// <summary>
    /// Polls every frame while unsynced or before the reset time. Once local time reaches
    /// m_resetCollectCountTime, it schedules the next reset and ends.
    /// </summary>
    IEnumerator UpdateResetCountTime()
    {
        while (true)
        {
            if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
            }
            else
            {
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
    }

    public override void NewStart()
    {
        // Sets the mini chest level to 1 so the first chest costs CHEST_COST.
        // SetNextResetCollectTime clears the daily count again and saves once server time syncs.
        m_collectedStars = 0;
        m_collectedCount = 0;
        m_eventStarted = false;
        m_shownLastChance = false;
        m_collectedCount = 0;
        m_ramadanBundle2019Purchased = false;
        m_trackedFirstDressComplete = false;
        m_miniChestLvl = 1;
        m_miniChestBought = 0;
        SetNextResetCollectTime();
    }

    public override void QuitEvent()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayRamadanEventButtonUI(false, false);
        // Setting the flag keeps InitInternal from showing the last-chance popup on later
        // launches.
        m_shownLastChance = true;
        SaveSystem.SaveGame(true);
    }

    public override string GetSave()
    {
        var loadData = new EventLoadSaveData
        {
            m_eventCode = m_eventCode,
            m_collectedStars = m_collectedStars,
            m_eventStarted = m_eventStarted,
            m_collectedCount = m_collectedCount,
            m_resetCollectCountTime = m_resetCollectCountTime,
            m_shownLastChance = m_shownLastChance,
            m_ramadanBundle2019Purchased = m_ramadanBundle2019Purchased,
            m_trackedFirstDressComplete = m_trackedFirstDressComplete,
            m_birdOutTime = m_birdOutTime,
            m_miniChestLvl = m_miniChestLvl,
            m_miniChestBought = m_miniChestBought
        };
        // m_starsGoalCount and m_spawnRamadanBirdCount are not stored. Every restored field is
        // listed in the initializer above.
        return JsonConvert.SerializeObject(loadData);
    }

    public override void Load(string loadData)
    {
        EventLoadSaveData data = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);
        // A save carrying a different event code is discarded and progress restarts through
        // NewStart.
        if (data.m_eventCode != m_eventCode)
        {
            //RESET SAVE AND LOAD A NEW EVENT
            Debug.Log("Detect an old version of the event!!!");
            NewStart();
        }
        else
        {
            m_eventCode = data.m_eventCode;
            m_collectedStars = data.m_collectedStars;
            m_eventStarted = data.m_eventStarted;
            m_collectedCount = data.m_collectedCount;
            m_resetCollectCountTime = data.m_resetCollectCountTime;
            m_shownLastChance = data.m_shownLastChance;
            m_ramadanBundle2019Purchased = data.m_ramadanBundle2019Purchased;
            m_trackedFirstDressComplete = data.m_trackedFirstDressComplete;
            m_birdOutTime = data.m_birdOutTime;
            m_miniChestLvl = data.m_miniChestLvl;
            m_miniChestBought = data.m_miniChestBought;
        }
    }
}
