/*
 * Runs a timed event in which a bird appears on a timer, is tapped for feathers, and the feathers
 * buy dresses and a mini chest that gains a level with each purchase. InitInternal picks a start
 * path from the saved m_eventStarted flag and the event's active window. It either restores the
 * bird spawn timer and idle-feather accrual from server-time gaps, or waits for stage progress
 * through CheckProgress. A tap flows OnClickRioBird → CollectFeather → InitTimer, so each
 * collection arms the next spawn. A per-dress favourite count is read from a Parse class,
 * incremented there, and cached locally. GetSave and Load carry the persistent fields through a
 * JSON object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Parse;

public class EvtRioCarnival : EventMission {
    /// <summary>
    /// Plain JSON shape for GetSave/Load. The level fields default to 1, so saved text without
    /// those keys deserialises at level 1 rather than 0.
    /// </summary>
    public class EventLoadSaveData {
        public string m_eventCode;
        public int m_featherPoints;
        public int m_collectCount;
        public int m_miniChestBought;
        public int m_idleFeather;
        /// <summary>
        /// Carries m_lastSpawnedIdleFeather, the base time for idle accrual, not the moment of a
        /// claim.
        /// </summary>
        public DateTime m_lastClaimedIdleFeather;

        public bool m_eventStarted;
        public bool m_shownLastChance;
        public DateTime m_resetCollectCountTime;
        public DateTime m_carnivalBirdOutTime;
        public bool m_rioCarnivalChest2019Purchased;
        public bool m_trackedFirstDressComplete;

        public int m_rioBirdLvl = 1;
        public int m_miniChestLvl = 1;
    }

    /// <summary>
    /// Seconds between favourite-count refreshes in ActivateTokenRoutine; successful fetches also
    /// restore it.
    /// </summary>
    public const float UPDATE_INTERVAL = 90f;
    public const int SPAWN_AD_INSTA = 5;
    /// <summary>
    /// Also serves as the ad feather multiplier, the number of pre-pooled fireworks and the bonus
    /// sprite count in RewardAdsWatched.
    /// </summary>
    public const int MINI_CHEST_MAX_LVL = 10;
    /// <summary>
    /// Upper bound on pending idle feathers. Every path that raises m_idleFeather clamps to it,
    /// which lets IsIdleFeatherMaxed test with equality.
    /// </summary>
    public const int MAX_GENERATED_FEATHER = 120;
    /// <summary>
    /// Seconds per idle feather; InitTimer also uses it as the upper clamp on the bird spawn delay.
    /// </summary>
    public const float IDLE_FEATHER_TIMER = 60f;

    // Information Save
    public ObscuredInt m_rioBirdLvl = 1;
    public ObscuredInt m_featherPoints;
    public ObscuredInt m_miniChestLvl = 1;
    /// <summary>
    /// Collections since the last daily reset. It lengthens the spawn delay in InitTimer and is
    /// zeroed by SetNextResetCollectTimeRoutine.
    /// </summary>
    public ObscuredInt m_collectedCount;
    /// <summary>
    /// Only counted and saved; price and contents come from m_miniChestLvl instead.
    /// </summary>
    public int m_miniChestBought;
    /// <summary>
    /// Pending idle feathers in the range 0..MAX_GENERATED_FEATHER, moved into m_featherPoints by
    /// ClaimIdleFeather.
    /// </summary>
    public ObscuredInt m_idleFeather = 0;
    public ObscuredBool m_rioCarnivalChest2019Purchased;
    public bool m_trackedFirstDressComplete;

    /// <summary>
    /// Server ownedCount per Dress. The first successful query fills it with Add, and later queries
    /// overwrite entries through the indexer.
    /// </summary>
    private Dictionary<Dress, int> m_favCountDictionary = new Dictionary<Dress, int>();
    /// <summary>
    /// Object pools. A bird is free when m_isInScreen is false, a feather when its GameObject is
    /// inactive, and a firework when its Pool flag is set.
    /// </summary>
    private List<RioCarnivalBird> m_rioCarnivalBirdList = new List<RioCarnivalBird>();
    private List<RioCarnivalFeather> m_rioCarnivalObjList = new List<RioCarnivalFeather>();
    private List<RioFireworkParticle> m_fireworkParticleList = new List<RioFireworkParticle>();
    private GameObject m_rioCarnivalBirdPrefab;
    private GameObject m_rioCarnivalBirdContainer;
    private GameObject m_rioCarnivalObjPrefab;
    private GameObject m_rioCarnivalObjContainer;
    private GameObject m_rioFireworkParticlePrefab;
    private GameObject m_rioFireworkParticleContainer;
    /// <summary>
    /// Next local midnight at which m_collectedCount is zeroed.
    /// </summary>
    private DateTime m_resetCollectCountTime;
    /// <summary>
    /// Server UTC moment the current spawn countdown ends; it is saved so a restart can spawn at
    /// once or resume.
    /// </summary>
    private DateTime m_carnivalBirdOutTime;
    /// <summary>
    /// Base time for idle feathers; offline accrual is measured from here.
    /// </summary>
    private DateTime m_lastSpawnedIdleFeather;
    private TimerCooldown m_spawnTimer;
    public TimerCooldown m_idleFeatherTimer;
    /// <summary>
    /// Latch so CheckProgress spawns the first bird only once after the stage requirement is met.
    /// </summary>
    private bool m_unlockRioCarnivalEvent;

    /// <summary>
    /// Selects between Add (first fill) and overwrite in ParseGetFavCountRoutine.
    /// </summary>
    private bool m_initFavCountTable   = false;
    /// <summary>
    /// In-flight guards so that at most one fetch and one increment coroutine run at a time.
    /// </summary>
    private bool m_parseGetFavCountProcess   = false;
    private bool m_parseIncreaseFavCountProcess = false;
    /// <summary>
    /// Keeps ActivateTokenRoutine looping; CheckFavCountUpdate sets it and DeactivateFavCountUpdate
    /// clears it.
    /// </summary>
    private bool m_tryToGetFavCountToken = false;

    /// <summary>
    /// True from SpawnRioBird until CollectFeather. While set, InitTimer returns early, so no
    /// second bird is queued.
    /// </summary>
    private bool m_rioBirdInScreen = false;
    public bool m_shownLastChance = false;
    private float m_timeToUpdateFavCountTimer = 0f;

    /// <summary>
    /// Birds spawned since the last ad prompt; OnClickRioBird resets it once it reaches 5.
    /// </summary>
    public int m_spawnRioBirdCount;

    public event Action m_updateUI;
    public event Action m_onUpgradeRioCarnivalBird;
    public event Action m_onIdleFeatherUpdateUI;

    public EvtRioCarnival(string eventCode) : base(eventCode) {
        m_eventCode = eventCode;
    }

    public bool EventUnlock {
        get {
            // Any prestige level unlocks the event regardless of stage; otherwise the stage must
            // reach m_eventStageUnlock, which InitInternal sets to 11.
            return ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock;
        }
    }

    public bool IsMaxRioBirdLvl {
        get {
            // The level cap of 5 is fixed here; UpgradeRioCarnivalBird itself does not consult it.
            return m_rioBirdLvl == 5;
        }
    }

    public bool IsMaxMiniChestLvl {
        get {
            return m_miniChestLvl >= MINI_CHEST_MAX_LVL;
        }
    }

    public bool AllDressPurchased {
        get {
            // The event's dresses are ids 27 through 31; each needs both its head and its body
            // piece owned.
            for (int i = 27; i < 32; ++i) {
                if (!ManagerBase<AvatarManager>.Instance.GetDress(i, DressData.DRESS_TYPE.Head).m_owned ||
                    !ManagerBase<AvatarManager>.Instance.GetDress(i, DressData.DRESS_TYPE.Body).m_owned) {
                    return false;
                }
            }

            return true;
        }
    }

    public bool AllIAPPurchased {
        get {
            // Needs both the chest purchase flag and ownership of the id 27 body dress.
            return m_rioCarnivalChest2019Purchased && ManagerBase<AvatarManager>.Instance.GetDress(27, DressData.DRESS_TYPE.Body).m_owned;
        }
    }

    public bool IsIdleFeatherMaxed {
        get {
            return m_idleFeather == MAX_GENERATED_FEATHER;
        }
    }

    protected override void InitInternal() {
        m_spawnTimer = new TimerCooldown(false, false);
        m_idleFeatherTimer = new TimerCooldown(false, true);

        m_eventStageUnlock = 11;

        // All three containers sit at z = -360, the same depth RewardAdsWatched gives its spawn
        // position.
        m_rioCarnivalBirdContainer = new GameObject("RioCarnivalBirdContainer");
        m_rioCarnivalBirdContainer.transform.SetPositionZ(-360f);
        m_rioCarnivalObjContainer = new GameObject("RioCarnivalObjContainer");
        m_rioCarnivalObjContainer.transform.SetPositionZ(-360f);
        m_rioFireworkParticleContainer = new GameObject("RioFireworkContainer");
        m_rioFireworkParticleContainer.transform.SetPositionZ(-360f);

        m_rioCarnivalBirdPrefab = Resources.Load("Objects/RioBird") as GameObject;
        m_rioCarnivalObjPrefab = Resources.Load("Objects/RioCarnivalFeather") as GameObject;
        m_rioFireworkParticlePrefab = Resources.Load("Objects/RioFirework") as GameObject;

        // Completion callbacks connect the timers to bird spawning and to idle-feather accrual.
        m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);
        m_idleFeatherTimer.SetUpdateCompleteCallback(OnIdleFeatherTimerEnd);
        m_timeToUpdateFavCountTimer = UPDATE_INTERVAL;

        if (m_eventStarted) {
            Debug.Log("[EVT_RIO_CARNIVAL] STARTED EVENT");
            // Event still inside its main window: restore the buttons, the spawn countdown, idle
            // accrual and the fav-count data.
            if (GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("RIO_CARNIVAL_2019")) {
                ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalButtonUI(true, false);
                if (!AllIAPPurchased) {
                    ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalIAPButtonUI(true, false);
                }

                PopulateFireworkParticle();

                // If the saved countdown end has already passed, the bird spawns immediately
                // instead of re-arming.
                if (TimeManager.Instance.ServerUtcTime.CompareTo(m_carnivalBirdOutTime) >= 0) {
                    OnTimerEnd();
                } else {
                    // Otherwise the countdown is re-armed through InitTimer(float), which
                    // subtracts this span from the base delay.
                    TimeSpan passed = TimeManager.Instance.ServerUtcTime - m_carnivalBirdOutTime;
                    InitTimer((float) passed.TotalSeconds);
                }

                // Credits idle feathers earned while the game was closed. For example, 150 s
                // elapsed gives 2 feathers and a 30 s timer.
                TimeSpan featherPassed = TimeManager.Instance.ServerUtcTime - m_lastSpawnedIdleFeather;
                InitIdleFeatherTimer((float)featherPassed.TotalSeconds);

                ParseGetFavCount();
                GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
                // Clears the flag so the grace-period popup can show again after this window ends.
                m_shownLastChance = false;
            } else {
                // In the grace period, the main popup shows once; QuitEvent later sets
                // m_shownLastChance so it is not repeated.
                if (!m_shownLastChance) {
                    TimeSpan passed = TimeManager.Instance.ServerUtcTime - m_lastSpawnedIdleFeather;
                    InitIdleFeatherTimer((float)passed.TotalSeconds);

                    ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
                }
            }
        } else {
            Debug.Log("[EVT_RIO_CARNIVAL] EVENT NOT STARTED");
            if (GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("RIO_CARNIVAL_2019")) {
                m_unlockRioCarnivalEvent = EventUnlock;
                if (!m_unlockRioCarnivalEvent) {
                    // Until the stage requirement is met, CheckProgress runs on each player
                    // progress event and spawns the first bird.
                    ManagerBase<PlayerManager>.Instance.m_isProgress += CheckProgress;
                } else {
                    InitTimer();
                }
            } else {
                // Event never started and no longer active: hide the button and mark it finished.
                QuitEvent();
            }
        }
    }

    /// <summary>
    /// Reuses the first particle whose Pool flag is set and clears that flag. Otherwise it
    /// instantiates a new one and adds it to the list without touching its flag.
    /// </summary>
    public RioFireworkParticle SpawnFireworkParticle() {
        RioFireworkParticle fireworkParticle = null;
        for (int i = 0; i < m_fireworkParticleList.Count; i++) {
            if (m_fireworkParticleList[i].Pool) {
                fireworkParticle = m_fireworkParticleList[i];
                fireworkParticle.Pool = false;
                break;
            }
        }

        if (fireworkParticle == null) {
            GameObject go = GameObject.Instantiate(m_rioFireworkParticlePrefab, m_rioFireworkParticleContainer.transform) as GameObject;
            RioFireworkParticle fp = go.GetComponent<RioFireworkParticle>();

            fireworkParticle = fp;
            m_fireworkParticleList.Add(fp);
        }

        return fireworkParticle;
    }

    /// <summary>
    /// Prewarms MINI_CHEST_MAX_LVL particles, all marked free, so early bursts avoid instantiation.
    /// </summary>
    private void PopulateFireworkParticle() {
        for (int i = 0; i < MINI_CHEST_MAX_LVL; i++) {
            GameObject go = GameObject.Instantiate(m_rioFireworkParticlePrefab, m_rioFireworkParticleContainer.transform) as GameObject;
            RioFireworkParticle fp = go.GetComponent<RioFireworkParticle>();
            fp.Pool = true;

            m_fireworkParticleList.Add(fp);
        }
    }

    /// <summary>
    /// Doubles per level: 2^(level-1). The ad multiplies by MINI_CHEST_MAX_LVL, so level 3 gives 4
    /// feathers, or 40 with an ad. Level 1 or below gives 1.
    /// </summary>
    public int GetFeatherAmount(int level, bool withAd = false) {
        int amount = 1;

        if (level > 1) {
            amount = (int) Mathf.Pow(2f, level - 1);
        }

        if (withAd) {
            amount *= MINI_CHEST_MAX_LVL;
        }

        return amount;
    }

    /// <summary>
    /// Levels 1 and 2 both cost 50, then the cost doubles: level 3 costs 100 and level 4 costs 200.
    /// </summary>
    public int GetGemUpgradeRioBirdCost(int level) {
        int cost = 50;

        if (level > 1) {
            cost = (int) (50 * Mathf.Pow(2, level - 2));
        }

        return cost;
    }

    public void UpgradeRioCarnivalBird() {
        // Adds one level without testing IsMaxRioBirdLvl or spending gems.
        m_rioBirdLvl++;

        ManagerBase<AnalyticsManager>.Instance.UpgradeRioCarnivalBird(m_rioBirdLvl);
        if (m_onUpgradeRioCarnivalBird != null) {
            m_onUpgradeRioCarnivalBird();
        }
        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Arms a full interval only while under the cap; at the cap no timer runs until
    /// ClaimIdleFeather restarts it.
    /// </summary>
    private void InitIdleFeatherTimer() {
        if (m_idleFeather < MAX_GENERATED_FEATHER) {
            m_idleFeatherTimer.SetOutTime(IDLE_FEATHER_TIMER);
            m_idleFeatherTimer.Start();
        }
    }

    /// <summary>
    /// Converts elapsed seconds into whole feathers, clamped at the cap. The base time advances by
    /// whole intervals only, so the leftover carries into the next timer. For example, 150 s gives
    /// passed = 2, time = 30, base + 120 s, and a 30 s timer.
    /// </summary>
    private void InitIdleFeatherTimer(float timeProgresed) {
        float time = timeProgresed;
        int passed = (int) (timeProgresed / IDLE_FEATHER_TIMER);

        Debug.Log("Feather spawned: " + passed);
        m_idleFeather += passed;
        if (m_idleFeather > MAX_GENERATED_FEATHER) {
            m_idleFeather = MAX_GENERATED_FEATHER;
        }
        time -= passed * IDLE_FEATHER_TIMER;
        m_lastSpawnedIdleFeather = m_lastSpawnedIdleFeather.AddSeconds(passed * IDLE_FEATHER_TIMER);

        if (m_idleFeather < MAX_GENERATED_FEATHER) {
            m_idleFeatherTimer.SetOutTime(IDLE_FEATHER_TIMER - time);
            m_idleFeatherTimer.Start();
        }
    }

    /// <summary>
    /// Moves every pending feather into the points and resets the base to now.
    /// </summary>
    public void ClaimIdleFeather() {
        int idleFeather = m_idleFeather;

        m_featherPoints += m_idleFeather;
        m_idleFeather = 0;
        m_lastSpawnedIdleFeather = TimeManager.Instance.ServerUtcTime;

        // The timer is restarted only when the store was full, because below the cap the timer is
        // still running.
        if (idleFeather == MAX_GENERATED_FEATHER) {
            InitIdleFeatherTimer();
        }
        if (m_onIdleFeatherUpdateUI != null) {
            m_onIdleFeatherUpdateUI();
        }
        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Resets progress for a new event code. Mini chest level, idle feathers and purchase flags are
    /// left as they were, and the daily reset time is rescheduled.
    /// </summary>
    public override void NewStart() {
        m_featherPoints = 0;
        m_collectedCount = 0;
        m_rioBirdLvl = 1;
        m_eventStarted = false;
        m_shownLastChance = false;
        SetNextResetCollectTime();
    }

    public override void QuitEvent() {
        ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalButtonUI(false, false);
        // Marks the final popup as shown so InitInternal's grace branch does not show it again.
        m_shownLastChance = true;
        SaveSystem.SaveGame(true);
    }

    public void EnterEventAnalytic() {
        // Fires the entry analytics and sets m_eventStarted only on the first call.
        if (!m_eventStarted) {
            ManagerBase<AnalyticsManager>.Instance.EnterRioCarnivalEvent();
            m_eventStarted = true;
        }
    }

    /// <summary>
    /// Starts at most one polling coroutine; later calls are ignored while the token is set.
    /// </summary>
    public void CheckFavCountUpdate() {
        if (m_tryToGetFavCountToken) {
            return;
        }

        m_tryToGetFavCountToken = true;
        GameSystem.RunStaticClassCoroutine(ActivateTokenRoutine());
    }

    public void DeactivateFavCountUpdate() {
        m_tryToGetFavCountToken = false;
    }

    /// <summary>
    /// Counts down by frame time and fetches each UPDATE_INTERVAL. Clearing the token ends the loop
    /// on its next frame.
    /// </summary>
    IEnumerator ActivateTokenRoutine() {
        m_timeToUpdateFavCountTimer = UPDATE_INTERVAL;
        while (m_tryToGetFavCountToken) {
            m_timeToUpdateFavCountTimer -= Time.deltaTime;
            if (m_timeToUpdateFavCountTimer < 0f) {
                ParseGetFavCount();

                m_timeToUpdateFavCountTimer = UPDATE_INTERVAL;
                Debug.Log("Update fav count!!");
            }

            yield return null;
        }
    }

    /// <summary>
    /// Returns 0 for a dress absent from the cache, including before the first fetch completes.
    /// </summary>
    public int GetFavCount(Dress dress) {
        int total = 0;
        if (m_favCountDictionary.ContainsKey(dress)) {
            total = m_favCountDictionary[dress];
        }

        return total;
    }

    public void ParseGetFavCount() {
        // Skips the call while a fetch is running; nothing is queued.
        if (m_parseGetFavCountProcess) {
            return;
        }

        GameSystem.RunStaticClassCoroutine(ParseGetFavCountRoutine());
    }

    public void ParseIncreaseFavCount(DressData dressData) {
        // While an increment is in flight, a further purchase's call returns here and its server
        // increment is not made.
        if (m_parseIncreaseFavCountProcess) {
            return;
        }

        GameSystem.RunStaticClassCoroutine(ParseIncreaseFavCountRoutine(dressData.m_id, (int) dressData.m_dressType));
    }

    /// <summary>
    /// Fetches every row of the CarnivalFavDress class, waiting frame by frame for the task.
    /// </summary>
    private IEnumerator ParseGetFavCountRoutine() {
        m_parseGetFavCountProcess = true;

        ParseQuery<ParseObject> query = ParseObject.GetQuery("CarnivalFavDress");
        Task<IEnumerable<ParseObject>> task = query.FindAsync();

        if (task != null) {
            while (task.IsCompleted == false) {
                yield return null;
            }

            // A failed or cancelled task clears the guard and ends without touching the cache.
            if (task.IsFaulted || task.IsCanceled) {
                m_parseGetFavCountProcess = false;
                Debug.Log("[ParseGetFavCountRoutine] Fail task query for InstagramFavDress" + task.Exception.InnerExceptions[0].Message);
                yield break;
            } else {
                List<ParseObject> list = new List<ParseObject>(task.Result);
                if (task.Result != null) {
                    // The first fill uses Add, which throws if two rows map to the same Dress.
                    if (!m_initFavCountTable) {
                        for (int i = 0; i < list.Count; i++) {
                            int id = list[i].Get<int>("dressId");
                            DressData.DRESS_TYPE type = (DressData.DRESS_TYPE)(list[i].Get<int>("dressType"));

                            Dress dress = ManagerBase<AvatarManager>.Instance.GetDress(id, type);

                            m_favCountDictionary.Add(dress, list[i].Get<int>("ownedCount"));
                        }

                        m_initFavCountTable = true;
                    } else {
                        // Later fetches overwrite or insert through the indexer, so repeated keys
                        // are tolerated.
                        for (int i = 0; i < list.Count; i++) {
                            int id = list[i].Get<int>("dressId");
                            DressData.DRESS_TYPE type = (DressData.DRESS_TYPE)(list[i].Get<int>("dressType"));

                            Dress dress = ManagerBase<AvatarManager>.Instance.GetDress(id, type);

                            m_favCountDictionary[dress] = list[i].Get<int>("ownedCount");
                        }
                    }

                    if (m_updateUI != null) {
                        m_updateUI();
                    }

                    Debug.Log("[EVT_INSTA_DRESS] ParseGetFavCountRoutine successful");
                    // Restarts the poll countdown so the next poll comes a full interval after
                    // this fetch.
                    m_timeToUpdateFavCountTimer = UPDATE_INTERVAL;
                } else {
                    m_parseGetFavCountProcess = false;
                    Debug.Log("No result task query for InstagramFavDress");
                    yield break;
                }
            }
        }

        m_parseGetFavCountProcess = false;
    }

    /// <summary>
    /// Reads the matching row's ownedCount, adds 1, saves, then refetches all counts so the cache
    /// shows the new total.
    /// </summary>
    private IEnumerator ParseIncreaseFavCountRoutine(int id, int dressType) {
        m_parseIncreaseFavCountProcess = true;
        ParseQuery<ParseObject> query = ParseObject.GetQuery("CarnivalFavDress")
                                                   .WhereEqualTo("dressId", id)
                                                   .WhereEqualTo("dressType", dressType);

        Task<ParseObject> task = query.FirstOrDefaultAsync();

        if (task != null) {
            while (task.IsCompleted == false) {
                yield return null;
            }

            if (task.IsFaulted || task.IsCanceled) {
                m_parseIncreaseFavCountProcess = false;
                Debug.Log("[ParseIncreaseFavCountRoutine] Fail task query for CarnivalFavDress" + task.Exception.InnerExceptions[0].Message);
                yield break;
            }

            // No matching row means no server count exists for this dress, and nothing is created.
            if (task.Result != null) {
                int totalOwned = task.Result.Get<int>("ownedCount");

                totalOwned += 1;
                task.Result["ownedCount"] = totalOwned;

                Task saveTask = task.Result.SaveAsync();
                while (saveTask.IsCompleted == false) {
                    yield return null;
                }

                if (saveTask.IsFaulted || saveTask.IsCanceled) {
                    m_parseIncreaseFavCountProcess = false;
                    Debug.Log("[ParseIncreaseFavCountRoutine] Fail save task query for CarnivalFavDress" + saveTask.Exception.InnerExceptions[0].Message);
                    yield break;
                }

                Debug.Log("[EVT_INSTA_DRESS] ParseIncreaseFavCountRoutine");
                // The increment guard is still set during this call, which only blocks other
                // increments, not fetches.
                ParseGetFavCount();
            } else {
                m_parseIncreaseFavCountProcess = false;
                Debug.Log("No result task query for CarnivalFavDress");
                yield break;
            }
        }

        m_parseIncreaseFavCountProcess = false;
    }

    public void BuyDress(DressData dressData, int camCost, bool withDiamond) {
        // Points never go below zero. With 30 points and a cost of 50, the result is 0, which is
        // how a diamond purchase covering the gap spends everything.
        m_featherPoints -= camCost;
        if (m_featherPoints < 0) {
            m_featherPoints = 0;
        }

        ManagerBase<AvatarManager>.Instance.GetNewDress(dressData.m_id, dressData.m_dressType, true);
        if (withDiamond) {
            ManagerBase<AnalyticsManager>.Instance.BoughtRioCarnivalDress(dressData.m_id, dressData.m_dressType);
        } else {
            ManagerBase<AnalyticsManager>.Instance.CompleteRioCarnivalDress(dressData.m_id, dressData.m_dressType);
            // The first dress earned with feathers is tracked once; the flag is saved.
            if (!m_trackedFirstDressComplete) {
                ManagerBase<AnalyticsManager>.Instance.FirstRioCarnivalDressObtained();
                m_trackedFirstDressComplete = true;
            }
        }

        if (AllDressPurchased) {
            ManagerBase<AnalyticsManager>.Instance.BoughtAllRioCarnivalDress(); 
        }

        if (m_updateUI != null) {
            m_updateUI();
        }

        // The server increment runs after local state is updated; its failure does not undo the
        // purchase.
        ParseIncreaseFavCount(dressData);
        SaveSystem.SaveGame(true);
    }

    public int GetBuyNowDiamondCost(int camPointCost) {
        // Two diamonds per missing point: a cost of 100 with 70 points gives 60 diamonds. Enough
        // points gives 0.
        int diamond = camPointCost - m_featherPoints;
        diamond *= 2;

        if (diamond < 0) {
            diamond = 0;
        }

        return diamond;
    }

    /// <summary>
    /// Does nothing while a bird is on screen or a countdown runs. The delay is 15 s until 50
    /// collections, then grows 1 s per collection: count 50 gives 16 s and count 60 gives 26 s. It
    /// reaches the 60 s cap at count 94.
    /// </summary>
    private void InitTimer() {
        if (m_rioBirdInScreen) {
            return;
        }

        if (m_spawnTimer.CountDownStarted) {
            return;
        }

        float time = 15f;
        if (m_collectedCount > 49) {
            time += (m_collectedCount + 1) - 50;
            time = Mathf.Clamp(time, 15f, IDLE_FEATHER_TIMER);
        }

        // Stored so InitInternal can resume or fire this countdown after a restart.
        m_carnivalBirdOutTime = TimeManager.Instance.ServerUtcTime.AddSeconds(time);
        m_spawnTimer.SetOutTime(time);
        m_spawnTimer.Start();
    }

    /// <summary>
    /// Same delay rule, minus the given elapsed seconds.
    /// </summary>
    private void InitTimer(float timePassed) {
        if (m_rioBirdInScreen) {
            return;
        }

        if (m_spawnTimer.CountDownStarted) {
            return;
        }

        float time = 15f;
        if (m_collectedCount > 49) {
            time += (m_collectedCount + 1) - 50;
            time = Mathf.Clamp(time, 15f, IDLE_FEATHER_TIMER);
        }

        time -= timePassed;

        m_carnivalBirdOutTime = TimeManager.Instance.ServerUtcTime.AddSeconds(time);
        m_spawnTimer.SetOutTime(time);
        m_spawnTimer.Start();
    }

    private void OnTimerEnd() {
        // Spawns are gated by CheckEventIsActive, while idle feathers use the before-grace check.
        if (!GameEventManager.Instance.CheckEventIsActive("RIO_CARNIVAL_2019")) {
            return;
        }
        SpawnRioBird().Play();
        m_spawnRioBirdCount++;
    }

    private void OnIdleFeatherTimerEnd() {
        // Adds one feather, restarts the base time and re-arms until the cap is reached.
        if (!GameEventManager.Instance.CheckEventIsActiveBeforeGracePeriod("RIO_CARNIVAL_2019")) {
            return;
        }
        if (m_idleFeather < MAX_GENERATED_FEATHER) {
            m_idleFeather++;
            m_lastSpawnedIdleFeather = TimeManager.Instance.ServerUtcTime;
            InitIdleFeatherTimer();
            if (m_onIdleFeatherUpdateUI != null) {
                m_onIdleFeatherUpdateUI();
            }
            SaveSystem.SaveGame();
        }
    }

    private void CheckProgress() {
        if (!m_unlockRioCarnivalEvent) {
            // Spawns the first bird directly, without a countdown, once the stage requirement is
            // met.
            if (EventUnlock) {
                m_unlockRioCarnivalEvent = true;
                SpawnRioBird().Play();
                m_spawnRioBirdCount++;
            }
        }
    }

    private void CollectFeather(int count) {
        // The first collection starts the event: analytics, a fav-count fetch, the idle-feather
        // base and timer, and the daily reset watcher.
        if (!m_eventStarted) {
            EnterEventAnalytic();
            ParseGetFavCount();

            m_lastSpawnedIdleFeather = TimeManager.Instance.ServerUtcTime;
            InitIdleFeatherTimer();
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
        }

        // The flag must clear before InitTimer, otherwise InitTimer returns early and no further
        // bird spawns.
        m_rioBirdInScreen = false;
        m_featherPoints += count;
        m_collectedCount += 1;

        InitTimer();
        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Credits the ad-boosted amount but shows noAdFeather + MINI_CHEST_MAX_LVL sprites. At level 2
    /// that credits 20 and shows 12 at the origin.
    /// </summary>
    public void RewardAdsWatched(bool watchAds) {
        int feather = 1;
        Vector3 pos   = Vector3.zero;
        pos.z         = -360f;

        int noAdFeather = GetFeatherAmount(m_rioBirdLvl);
        feather = GetFeatherAmount(m_rioBirdLvl, watchAds);

        CollectFeather(feather);
        if (watchAds) {
            GameSystem.RunStaticClassCoroutine(SpawnRioCarnivalObjectRoutine(noAdFeather  + MINI_CHEST_MAX_LVL, pos));
        } else {
            GameSystem.RunStaticClassCoroutine(SpawnRioCarnivalObjectRoutine(noAdFeather, pos));
        }
    }

    public ChestShopItem GetMiniChestData() {
        ChestShopItem chestData = new ChestShopItem();

        // Orb and staff counts per chest level; any level outside 1–10 gets the level-10 contents.
        switch (m_miniChestLvl) {
        case 1:
            chestData.m_orbQuantity   = 1;
            chestData.m_staffQuantity = 0;
            break;
        case 2:
            chestData.m_orbQuantity   = 1;
            chestData.m_staffQuantity = 1;
            break;
        case 3:
            chestData.m_orbQuantity   = 2;
            chestData.m_staffQuantity = 1;
            break;
        case 4:
            chestData.m_orbQuantity   = 3;
            chestData.m_staffQuantity = 1;
            break;
        case 5:
            chestData.m_orbQuantity   = 4;
            chestData.m_staffQuantity = 1;
            break;
        case 6:
            chestData.m_orbQuantity   = 5;
            chestData.m_staffQuantity = 1;
            break;
        case 7:
            chestData.m_orbQuantity   = 5;
            chestData.m_staffQuantity = 2;
            break;
        case 8:
            chestData.m_orbQuantity   = 6;
            chestData.m_staffQuantity = 2;
            break;
        case 9:
            chestData.m_orbQuantity   = 7;
            chestData.m_staffQuantity = 2;
            break;
        case 10:
            chestData.m_orbQuantity   = 8;
            chestData.m_staffQuantity = 2;
            break;
        default:
            chestData.m_orbQuantity   = 8;
            chestData.m_staffQuantity = 2;
            break;
        }

        return chestData;
    }

    public int GetMiniChestPrice() {
        // Price grows by 200 per level: level 1 costs 500 and level 10 costs 2300.
        int amount = 500 + (m_miniChestLvl - 1) * 200;
        return amount;
    }

    public void PurchaseMiniChest(Callback completeAnim) {
        // Contents and price are read before the level rises, so a buyer pays for the level shown.
        ChestPurchaseResult result = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());

        m_featherPoints -= GetMiniChestPrice();
        // Points are clamped at zero rather than refusing the purchase.
        if (m_featherPoints < 0) {
            m_featherPoints = 0;
        }

        ManagerBase<AnalyticsManager>.Instance.BoughtRioCarnivalMiniChest();

        m_miniChestBought++;
        if (m_miniChestLvl < MINI_CHEST_MAX_LVL) {
            m_miniChestLvl++;
        }

        if (m_updateUI != null) {
            m_updateUI();
        }

        SaveSystem.SaveGame();

        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.RioCarnivalBox, StageManagerUI.POP_STYLE.Stack, completeAnim);
    }

    public void OnClickRioBird(Vector3 pos) {
        int feather = 1;

        // The first tap shows the intro overlay and collects without feather sprites.
        if (!m_eventStarted) {
            feather = GetFeatherAmount(m_rioBirdLvl);

            ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalIntroOverlay();
            CollectFeather(feather);
        } else {
            // Below five spawns the tap pays out with sprites. From five on, it opens the ad
            // prompt instead, credits nothing and leaves m_rioBirdInScreen set; RewardAdsWatched
            // is the path here that then collects.
            if (m_spawnRioBirdCount < 5) {
                feather = GetFeatherAmount(m_rioBirdLvl);
                GameSystem.RunStaticClassCoroutine(SpawnRioCarnivalObjectRoutine(feather, pos));
                CollectFeather(feather);
            } else {
                feather = GetFeatherAmount(m_rioBirdLvl, true);
                m_spawnRioBirdCount = 0;
                ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalAdsUI(StageManagerUI.POP_STYLE.Stack);
            }
        }
    }

    /// <summary>
    /// Spawns num feathers 0.075 s apart, each with a firework. Each offset adds a random unit
    /// direction plus a distance of 0.3–0.5 to both axes, so the spread leans toward +x,+y, and the
    /// position returns to the origin after each feather.
    /// </summary>
    private IEnumerator SpawnRioCarnivalObjectRoutine(int num, Vector3 pos) {
        Vector3 currPos = pos;
        for (int i = 0; i < num; i++) {
            float randAngle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float randDist  = UnityEngine.Random.Range(0.3f, 0.5f);

            currPos.x += (Mathf.Cos(randAngle)) + randDist;
            currPos.y += (Mathf.Sin(randAngle)) + randDist;

            SpawnRioCarnivalObject(currPos);
            RioFireworkParticle firework = SpawnFireworkParticle();
            firework.transform.position  = currPos;
            firework.Play();

            yield return new WaitForSeconds(0.075f);
            currPos = pos;
        }
    }

    private RioCarnivalBird SpawnRioBird() {
        RioCarnivalBird bird = null;

        // Set before the pool scan so InitTimer is blocked from this point on.
        m_rioBirdInScreen = true;

        for (int i = 0; i < m_rioCarnivalBirdList.Count; i++) {
            if (!m_rioCarnivalBirdList[i].m_isInScreen) {
                bird = m_rioCarnivalBirdList[i];
                break;
            }
        }

        if (bird == null) {
            // New birds start at the container origin and receive this event through Init.
            GameObject go = GameObject.Instantiate(m_rioCarnivalBirdPrefab, m_rioCarnivalBirdContainer.transform) as GameObject;
            go.transform.localPosition = Vector3.zero;

            RioCarnivalBird birdObj = go.GetComponent<RioCarnivalBird>();
            bird = birdObj;
            bird.Init(this);

            m_rioCarnivalBirdList.Add(bird);
        }

        return bird;
    }

    public RioCarnivalFeather SpawnRioCarnivalObject(Vector3 pos) {
        RioCarnivalFeather obj = null;

        for (int i = 0; i < m_rioCarnivalObjList.Count; i++) {
            // A feather is reusable once its GameObject is inactive.
            if (!m_rioCarnivalObjList[i].gameObject.activeSelf) {
                obj = m_rioCarnivalObjList[i];
                break;
            }
        }

        if (obj == null) {
            GameObject go = GameObject.Instantiate(m_rioCarnivalObjPrefab, m_rioCarnivalObjContainer.transform) as GameObject;
            RioCarnivalFeather co = go.GetComponent<RioCarnivalFeather>();

            obj = co;
            m_rioCarnivalObjList.Add(obj);
        }

        obj.transform.SetPositionXY(pos.x, pos.y);
        obj.Play();

        return obj;
    }

    /// <summary>
    /// Waits for server time sync, then polls each frame until local time reaches the reset moment.
    /// It then schedules the next reset, which starts a fresh watcher, and ends this one.
    /// </summary>
    private IEnumerator UpdateResetCountTime() {
        while (true) {
            if (!TimeManager.Instance.IsServerTimeSync) {
                yield return null;
                continue;
            }

            DateTime tzDate = TimeManager.Instance.GetLocalTimeZone();
            int result = DateTime.Compare(tzDate, m_resetCollectCountTime);
            if (result >= 0) {
                SetNextResetCollectTime();
                break;
            }

            yield return null;
        }
    }

    public void PurchaseIAPRioMagicalChest() {
        m_rioCarnivalChest2019Purchased = true;
        SaveSystem.SaveGame(true);
    }

    public void SetNextResetCollectTime() {
        GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
    }

    private IEnumerator SetNextResetCollectTimeRoutine() {
        while (true) {
            if (!TimeManager.Instance.IsServerTimeSync) {
                yield return null;
                continue;
            }

            DateTime tzDate = TimeManager.Instance.GetLocalTimeZone();
            // The next reset is midnight at the start of the following local day.
            m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);

            Debug.Log("next reset: " + m_resetCollectCountTime);
            // Zeroing here shortens the spawn delay back to 15 s.
            m_collectedCount = 0;
            GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());

            break;
        }

        // Runs after the loop exits, so the save waits for server time sync.
        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Copies the persistent fields into EventLoadSaveData and serialises it; the obscured values
    /// convert to plain ints and bools.
    /// </summary>
    public override string GetSave() {
        EventLoadSaveData data = new EventLoadSaveData();

        data.m_eventCode                    = m_eventCode;

        data.m_featherPoints                = m_featherPoints;
        data.m_eventStarted                 = m_eventStarted;
        data.m_collectCount                 = m_collectedCount;
        data.m_rioBirdLvl                   = m_rioBirdLvl;
        data.m_resetCollectCountTime        = m_resetCollectCountTime;
        data.m_shownLastChance              = m_shownLastChance;
        data.m_rioCarnivalChest2019Purchased= m_rioCarnivalChest2019Purchased;
        data.m_trackedFirstDressComplete    = m_trackedFirstDressComplete;

        data.m_carnivalBirdOutTime          = m_carnivalBirdOutTime;
        data.m_miniChestBought              = m_miniChestBought;

        data.m_idleFeather                  = m_idleFeather;
        data.m_lastClaimedIdleFeather       = m_lastSpawnedIdleFeather;

        data.m_miniChestLvl                 = m_miniChestLvl;

        return JsonConvert.SerializeObject(data);
    }

    public override void Load(string loadData) {
        EventLoadSaveData data = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);

        // A save from a different event code is ignored entirely and progress restarts.
        if (data.m_eventCode != m_eventCode) {
            NewStart();
        } else {
            m_eventCode                     = data.m_eventCode;

            m_featherPoints                 = data.m_featherPoints;
            m_eventStarted                  = data.m_eventStarted;
            m_collectedCount                = data.m_collectCount;
            m_rioBirdLvl                    = data.m_rioBirdLvl;
            m_resetCollectCountTime         = data.m_resetCollectCountTime;
            m_shownLastChance               = data.m_shownLastChance;
            m_rioCarnivalChest2019Purchased = data.m_rioCarnivalChest2019Purchased;
            m_trackedFirstDressComplete     = data.m_trackedFirstDressComplete;

            m_carnivalBirdOutTime           = data.m_carnivalBirdOutTime;
            m_miniChestBought               = data.m_miniChestBought;

            m_miniChestLvl                  = data.m_miniChestLvl;
            m_idleFeather                   = data.m_idleFeather;
            m_lastSpawnedIdleFeather        = data.m_lastClaimedIdleFeather;
        }
    }
}
