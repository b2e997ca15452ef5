/*
 * Runs the main play loop as a state machine. InitSpawnMonster sets Moving while MonsterManager
 * brings the next encounter. StopTransition marks its arrival with Running, CombatReady sets Idle,
 * and the first damage turns Idle into Battle. ProgressForward moves the player's progress on and
 * starts the next walk. Once StartGame has run, Update scrolls the background while walking,
 * watches for first damage, runs the boss timer, reads taps and autosaves. When the boss timer
 * runs out, the boss is swapped aside and limbo begins. The area and the scroll offsets are saved
 * as JSON.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

// The gameplay hub: taps, the walk from one encounter to the next, stage progress, the boss timer and limbo,
// the special encounters of the tutorial, and the switch to the guild boss fight.
public class StageManager : ManagerBase<StageManager>, ISaveGameDataHandler
{
    public enum STATE
    {
        Idle,           // an encounter stands ready in front of the fairy
        Running,        // the walk has stopped, the next encounter is coming in
        Moving,         // walking to the next encounter
        Flying,         // flying forward while a monster dies
        Battle,         // the encounter in front has started to take damage
        MonsterDied
    }

    public enum GAME_MODE
    {
        Main,
        GuildBoss
    }

    /// <summary>
    /// Measured against SaveSystem.m_lastSaveTime, so any save restarts the 30-second count.
    /// </summary>
    private const float AUTO_SAVE_INTERVAL = 30f;
    /// <summary>
    /// With under 5 seconds left the timer bar gets the alert flag.
    /// </summary>
    private const float BOSS_TIMER_ALERT = 5f;

    [Header("Tap")]
    public BoxCollider m_tapCollider;
    public Transform m_minTapBound;
    public Transform m_playerPivot;

    [Header("Background")]
    public Transform[] m_bgLayers;
    public float m_transitionSpd = 0.5f;
    public float m_bgSize = 10f;
    public float m_tutTapDistanceTravel = 5f;

    [Header("Boss")]
    public float m_bossDuration = 30f;

    [HideInInspector] public STATE m_currState;
    [HideInInspector] public GAME_MODE m_gameMode;
    [HideInInspector] public AREA_TYPE m_currArea;
    [HideInInspector] public Vector3 m_autoTapFingerPos;

    [HideInInspector] public bool m_gameStarted;
    [HideInInspector] public bool m_autoSaveEnable = true;
    [HideInInspector] public bool m_disableTap;
    [HideInInspector] public bool m_readyToSwap;

    // encounters the tutorial asks for: the next spawn is one of them instead of a monster
    [HideInInspector] public bool m_capturingLumiTime;
    [HideInInspector] public bool m_cottageSpawnTime;
    [HideInInspector] public bool m_merchantFeySpawnTime;
    [HideInInspector] public bool m_turtieSpawnTime;
    [HideInInspector] public bool m_erebusTurtieSpawnTime;
    [HideInInspector] public bool m_towerOfLightTime;

    public Callback m_onTap;
    public Callback<STATE> m_onChangeState;
    public Callback OnShopUnlocked;

    /// <summary>
    /// Scroll offset per background layer, wrapped at m_bgSize. It stays empty until loading or
    /// ResetGamePlayEnvironment sizes it to the layers, and scrolling touches only indices both
    /// arrays have.
    /// </summary>
    private float[] m_transitionDist = new float[0];
    /// <summary>
    /// Distance left of a tutorial tap walk; when it runs out the state returns to Idle.
    /// </summary>
    private float m_tapTravel;
    private float m_bossTimer;
    private bool m_bossTimerActive;
    /// <summary>
    /// Holds the timer still; only StopBossTimer clears it.
    /// </summary>
    private bool m_bossTimerFrozen;

    public float BossDuration
    {
        get { return m_bossDuration; }
    }

    private bool IsEncounterReady
    {
        // Taps attack only in these two states, never while walking.
        get { return m_currState == STATE.Idle || m_currState == STATE.Battle; }
    }

    protected override void InitManager()
    {
        SaveSystem.RegisterSaveKey("STAGE_KEY", this);
    }

    protected override void StartManager()
    {
        StartCoroutine(StartGame());
    }

    // the game's start, a frame after every manager has started: the time away first, then the world, then what opens on start
    private IEnumerator StartGame()
    {
        yield return null;

        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        // With ||, a true CheckOfflineGold skips CheckOfflineProgression.
        if (player.CheckOfflineGold() || player.CheckOfflineProgression())
        {
            ManagerBase<StageManagerUI>.Instance.DisplayReturnGoldButton(true);
        }
        ManagerBase<PetManager>.Instance.InitPet();
        ManagerBase<StaffManager>.Instance.InitEquipStaff();

        ManagerBase<TutorialManager>.Instance.LoadTutorial();
        // The gold boost button shows only once the prefix tutorial has ended.
        ManagerBase<StageManagerUI>.Instance.DisplayMonsterGoldBoostButton(ManagerBase<TutorialManager>.Instance.m_currStep == TutorialManager.TUTORIAL_PREFIX_STEP.EndOfPrefixTutorial);
        ManagerBase<MonsterManager>.Instance.LoadAreaMonsters(m_currArea);
        ManagerBase<CreatureManager>.Instance.InitChargeBarUnlockState();
        // From here on, Update and OnApplicationPause act.
        m_gameStarted = true;
        // the boss fight or limbo as the save left it: in limbo the boss waits aside for the boss button
        ManagerBase<StageManagerUI>.Instance.DisplayBossButton(player.m_bossFight);
        if (player.IsInLimbo)
        {
            ManagerBase<MonsterManager>.Instance.SetupForLimbo();
        }
        else
        {
            InitSpawnMonster();
        }

        if (ManagerBase<PrestigeManager>.Instance.isPrestiging)
        {
            ManagerBase<PrestigeManager>.Instance.DisplayLoadedPrestigeScene();
        }
        ManagerBase<TutorialManager>.Instance.StartTutorial();
        ManagerBase<EventMissionManager>.Instance.StartEvent();
        ManagerBase<LiveOpsTokenHunt>.Instance.OnStartGame();
        ManagerBase<ChestManager>.Instance.OnGameStart();
        ManagerBase<DailyMonsterManager>.Instance.ActivateDailyMonster(false);
        ManagerBase<AvatarMissionManager>.Instance.StartAvatarMission();
        ManagerBase<BirdManager>.Instance.BeginBirdRoutine();
        ManagerBase<ShopManager>.Instance.PrepareToCheckForIAPUnfulfilledGifts();
        ManagerBase<PlayerEventManager>.Instance.RetrieveEvents();
        ManagerBase<DailyGemManager>.Instance.PopUpOnGameStart();
        ManagerBase<DailyLootManager>.Instance.PopUpOnGameStart();
        ManagerBase<AvatarMissionManager>.Instance.PopUpOnGameStart();
    }

    void Update()
    {
        if (!m_gameStarted)
        {
            return;
        }

        UpdateBackground();

        if (m_currState == STATE.Idle)
        {
            Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
            // E.g. a monster at 100 of 100 keeps Idle; a tap taking it to 95 switches to Battle.
            if (monster != null && !monster.m_isInvulnerable && monster.m_currHp < monster.m_maxHp)
            {
                SetState(STATE.Battle);
            }
        }

        UpdateBossTimer();
        CheckTapInput();

        // E.g. last save at 40 s: the next save comes on the first frame after 70 s.
        if (m_autoSaveEnable && Time.time - SaveSystem.m_lastSaveTime > AUTO_SAVE_INTERVAL)
        {
            SaveSystem.SaveGame();
        }
    }

    // the app goes to the background: the game saves, as the phone may end it there; back again, the managers count the time away
    void OnApplicationPause(bool pause)
    {
        if (!m_gameStarted)
        {
            return;
        }

        if (pause)
        {
            if (m_autoSaveEnable)
            {
                SaveSystem.SaveGame(false);
            }
            return;
        }

        // Only a resume reaches here; a pause has returned above.
        ManagerBase<BirdManager>.Instance.OnAppResume();
        ManagerBase<DailyGemManager>.Instance.OnAppResume();
        ManagerBase<GuildManager>.Instance.OnAppResume();
        ManagerBase<PetManager>.Instance.OnAppResume();
        ManagerBase<VendorManager>.Instance.OnAppResume();
    }

    public void SetState(STATE state)
    {
        // Repeating the current state does nothing, so no callback fires twice.
        if (m_currState == state)
        {
            return;
        }

        // Moving and Flying count as walking. The animation changes only when walking starts or
        // stops, so Moving to Flying keeps "walk" and Flying to MonsterDied plays "idle".
        bool wasWalking = m_currState == STATE.Moving || m_currState == STATE.Flying;
        m_currState = state;
        bool walking = m_currState == STATE.Moving || m_currState == STATE.Flying;

        if (walking != wasWalking)
        {
            Player player = ManagerBase<PlayerManager>.Instance.m_player;
            player.m_skeletonAnimation.AnimationState.SetAnimation(0, walking ? "walk" : "idle", true);

            Callback onPlayer = walking ? player.m_onPlayerWalk : player.m_onPlayerIdle;
            if (onPlayer != null)
            {
                onPlayer();
            }
        }

        if (m_onChangeState != null)
        {
            m_onChangeState(state);
        }
    }

    #region Tap
    private void CheckTapInput()
    {
        // No taps while disabled or during the guild boss fight.
        if (m_disableTap || m_gameMode != GAME_MODE.Main)
        {
            return;
        }

        // The editor reads the left mouse button. Devices read every touch that began this frame,
        // so two fingers give two taps.
        if (Application.isEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {
                CheckTap(Input.mousePosition);
            }
            return;
        }

        Touch[] touches = Input.touches;
        for (int i = 0; i < touches.Length; i++)
        {
            if (touches[i].phase == TouchPhase.Began)
            {
                CheckTap(touches[i].position);
            }
        }
    }

    private void CheckTap(Vector3 screenPos)
    {
        Ray ray = MainCameraSystem.MainCamera.ScreenPointToRay(screenPos);
        RaycastHit hitInfo;
        // Raycast reports the nearest hit, so the tap counts only if m_tapCollider is hit first
        // and the point lies above m_minTapBound.
        if (Physics.Raycast(ray, out hitInfo) && hitInfo.collider == m_tapCollider && hitInfo.point.y > m_minTapBound.position.y)
        {
            Tap(hitInfo.point);
        }
    }

    private void Tap(Vector3 tapPos)
    {
        // m_onTap fires for every accepted tap, even when no attack follows.
        if (m_onTap != null)
        {
            m_onTap();
        }

        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        // No attack while walking, with no encounter, or on an invulnerable one.
        if (!IsEncounterReady || monster == null || monster.m_isInvulnerable)
        {
            return;
        }

        ManagerBase<CreatureManager>.Instance.TapAttack(tapPos);
        ManagerBase<CreatureManager>.Instance.AddChargeCount();
        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks, 1);
    }

    // a tap of the tapper fairy somewhere on the monster
    public void AutoTap()
    {
        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        if (monster == null)
        {
            return;
        }

        Vector3 pos = monster.transform.position;
        // E.g. a monster at (3, 0) gets a tap within x 2.5 to 3.5 and y 0.2 to 1.2.
        pos.x += Random.Range(-0.5f, 0.5f);
        pos.y += Random.Range(0.2f, 1.2f);
        m_autoTapFingerPos = pos;

        Tap(pos);
    }
    #endregion

    #region Background
    private void UpdateBackground()
    {
        float speed = 0f;
        // With the defaults, 0.5 × 10 gives 5 units per second when flying and 2.5 when moving.
        if (m_currState == STATE.Flying)
        {
            speed = m_transitionSpd * m_bgSize;
        }
        else if (m_currState == STATE.Moving)
        {
            speed = m_transitionSpd * m_bgSize * 0.5f;
        }

        if (speed <= 0f)
        {
            return;
        }

        float distance = speed * Time.deltaTime;
        for (int i = 0; i < m_bgLayers.Length && i < m_transitionDist.Length; i++)
        {
            // the farther layers move slower
            m_transitionDist[i] = (m_transitionDist[i] + distance * (i + 1) / m_bgLayers.Length) % m_bgSize;
            m_bgLayers[i].SetLocalPositionX(-m_transitionDist[i]);
        }

        if (m_tapTravel > 0f)
        {
            // Counts down by the full step, not a layer's share, and only while walking.
            m_tapTravel -= distance;
            if (m_tapTravel <= 0f)
            {
                SetState(STATE.Idle);
            }
        }
    }

    // the first steps of the tutorial: each tap walks the fairy a bit further
    public void AnimateProgressForwardPerTap(float distance)
    {
        // Steps add up: two taps of 1 give 2 units, 0.8 s at Moving speed 2.5.
        m_tutTapDistanceTravel -= distance;
        m_tapTravel += distance;
        SetState(STATE.Moving);
    }

    public void AnimateProgressForwardBg()
    {
        SetState(STATE.Flying);
    }

    public void StopBackgroundTransition()
    {
        // Dropping the rest of a tap walk stops it from forcing Idle later.
        m_tapTravel = 0f;
        SetState(STATE.MonsterDied);
    }

    private void StopTransition()
    {
        SetState(STATE.Running);
    }
    #endregion

    #region Stage progress
    // walks to the next encounter of the current progress
    public void InitSpawnMonster()
    {
        SetState(STATE.Moving);
        // SpawnNextMonster receives StopTransition as the callback that sets Running.
        ManagerBase<MonsterManager>.Instance.SpawnNextMonster(StopTransition);
    }

    // the encounter has arrived: it can be fought
    public void CombatReady()
    {
        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        // Only these three kinds can take damage; any other encounter is invulnerable, so taps
        // skip it.
        bool fightable = monster is Monster || monster is CorruptedLumi || monster is ErebusTurtie;
        monster.m_isInvulnerable = !fightable;

        StageManagerUI ui = ManagerBase<StageManagerUI>.Instance;
        if (monster is CorruptedLumi)
        {
            ui.UpdateLumiHealthBar((CorruptedLumi)monster);
        }
        else if (fightable)
        {
            ui.UpdateMonsterHealthBar(monster);
        }
        ui.DisplayHealthBar(fightable);

        // The timer runs only for a boss actually fought, not one met in limbo.
        if (monster.IsBoss && ManagerBase<PlayerManager>.Instance.m_fightingBoss)
        {
            StartBossTimer();
        }

        SetState(STATE.Idle);
    }

    // a monster is dead: the run goes on at the given progress (in limbo it stays where it is)
    public void ProgressForward(int nextProgress, MONSTER_TYPE monsterType)
    {
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        StageManagerUI ui = ManagerBase<StageManagerUI>.Instance;
        int prevLevel = player.Stage;

        // In limbo the progress and the boss flags stay as they are.
        if (!player.IsInLimbo)
        {
            player.m_progress = nextProgress;
            player.m_bossFight = player.IsBossStage;
            player.m_fightingBoss = player.m_bossFight;
        }

        if (monsterType == MONSTER_TYPE.Boss)
        {
            // A dead boss moves the world to the next area.
            ChangeArea();
        }

        int level = player.Stage;
        if (level > prevLevel)
        {
            // E.g. stage 12 to 15 resets the indicator and shows a result for 3 stages; 12 to 13
            // just updates it.
            if (level - prevLevel > 1)
            {
                ui.ResetStageIndicator();
                ui.DisplaySplashDamageResultUI(level - prevLevel);
            }
            else
            {
                ui.UpdateStageIndicator();
            }

            ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached, level);
            ManagerBase<AnalyticsManager>.Instance.TrackProgress(level);
            player.IsProgressStage();
        }
        else
        {
            // Same stage: only the current node is updated.
            ui.m_stageIndicatorUI.UpdateCurrStageNode();
        }

        ui.DisplayBossButton(player.m_bossFight);

        // the next encounter is chosen before the progress is announced (the tutorial looks at it)
        InitSpawnMonster();
        player.IsProgress();
    }

    private void ChangeArea()
    {
        AreaData[] areaData = AreaSettings.Instance.m_areaData;
        int index = 0;
        for (int i = 0; i < areaData.Length; i++)
        {
            if (areaData[i].m_areaType == m_currArea)
            {
                // Wraps, so the last area leads to the first; an area not found also gives index
                // 0.
                index = (i + 1) % areaData.Length;
                break;
            }
        }

        m_currArea = areaData[index].m_areaType;
        ManagerBase<MonsterManager>.Instance.LoadAreaMonsters(m_currArea);
    }
    #endregion

    #region Boss
    private void StartBossTimer()
    {
        m_bossTimer = BossDuration;
        m_bossTimerActive = true;
        ManagerBase<StageManagerUI>.Instance.DisplayBossTimer(true);
        ManagerBase<StageManagerUI>.Instance.UpdateBossTimerBar(m_bossTimer, BossDuration);
    }

    public void StopBossTimer()
    {
        m_bossTimerActive = false;
        m_bossTimerFrozen = false;
        ManagerBase<StageManagerUI>.Instance.DisplayBossTimer(false);
    }

    // the timer holds still until this boss fight ends (tutorials, also when asked just before the boss arrives)
    public void FreezeBossTimer()
    {
        m_bossTimerFrozen = true;
    }

    private void UpdateBossTimer()
    {
        // The timer also pauses in guild boss mode and while prestiging.
        if (!m_bossTimerActive || m_bossTimerFrozen || m_gameMode != GAME_MODE.Main || ManagerBase<PrestigeManager>.Instance.isPrestiging)
        {
            return;
        }

        float slowDown = ManagerBase<GlobalStatsManager>.Instance.m_bossTimerSpeedReduce / 100f;
        // The reduction is a percentage. At 25 the timer runs at 0.75 speed, so 30 s last 40 s; at
        // 100 or more it stops.
        m_bossTimer -= Time.deltaTime * Mathf.Max(0f, 1f - slowDown);
        ManagerBase<StageManagerUI>.Instance.UpdateBossTimerBar(Mathf.Max(m_bossTimer, 0f), BossDuration, m_bossTimer < BOSS_TIMER_ALERT);

        if (m_bossTimer <= 0f)
        {
            // too slow: the boss retreats and the fairy fights on in limbo
            StopBossTimer();
            // m_readyToSwap allows one swap. If it is already set, as after SummonDailyBoss, the
            // swap is skipped but IsProgress still runs.
            if (!m_readyToSwap)
            {
                SetLimbo(true);
                m_readyToSwap = true;
                ManagerBase<MonsterManager>.Instance.SwitchMonster();
            }
            ManagerBase<PlayerManager>.Instance.IsProgress();
        }
    }

    // in limbo the boss of the stage waits aside while normal monsters come
    public void SetLimbo(bool flag)
    {
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        // Fighting the boss needs a boss stage and no limbo; leaving limbo restores m_bossFight.
        player.m_fightingBoss = player.m_bossFight && !flag;

        if (flag)
        {
            StopBossTimer();
        }

        ManagerBase<StageManagerUI>.Instance.DisplayBossButton(player.m_bossFight);
    }

    public void SummonDailyBoss()
    {
        m_readyToSwap = true;
        ManagerBase<MonsterManager>.Instance.SummonDailyMonster();
    }
    #endregion

    #region Special encounters
    public void LumiCaptured()
    {
        Destroy(ManagerBase<MonsterManager>.Instance.CorrupterLumi.gameObject);
        // The captured Lumi had a health bar, since it was fightable.
        ManagerBase<StageManagerUI>.Instance.DisplayHealthBar(false);
    }

    public void CottageFound()
    {
        Destroy(ManagerBase<MonsterManager>.Instance.m_cottageObject.gameObject);
    }

    public void ShopUnlocked()
    {
        Destroy(ManagerBase<MonsterManager>.Instance.m_merchantFey.gameObject);

        if (OnShopUnlocked != null)
        {
            OnShopUnlocked();
        }
    }

    // Erebus has eaten the turtie
    public void TurtieFound()
    {
        Destroy(ManagerBase<MonsterManager>.Instance.m_turtieObject.gameObject);
    }

    public void TurtieCaptured()
    {
        Destroy(ManagerBase<MonsterManager>.Instance.m_erebusTurtie.gameObject);
        ManagerBase<StageManagerUI>.Instance.DisplayHealthBar(false);
    }

    public void TowerOfLightIntroduced()
    {
        Destroy(ManagerBase<MonsterManager>.Instance.m_towerOfLight.gameObject);
    }

    public void EndOfPrefixTutorial()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayAchievementButton(true);
        ManagerBase<StageManagerUI>.Instance.DisplayMonsterGoldBoostButton(true);
    }
    #endregion

    public void CollectOfflineGold(Vector3 position, BigNumber extraGold)
    {
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        // Offline gold plus the extra, raised by the skill percentage and rounded; e.g. 1000 + 200
        // at 50% gives 1800.
        BigNumber gold = (BigNumber)player.m_uncollectedOfflineGold + extraGold;
        gold = BigNumber.Round(gold * (1f + ManagerBase<GlobalStatsManager>.Instance.m_skillTreeIdleGoldIncrease / 100f));

        // Cleared before granting so the gold is collected once; the save at the end records it.
        player.m_uncollectedOfflineGold = BigNumber.ZERO;
        player.AddGold(gold);
        // The integer Random.Range excludes its top, so 10 to 19 coins fly.
        ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(gold, Random.Range(10, 20), position, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
        ManagerBase<StageManagerUI>.Instance.DisplayReturnGoldButton(false);

        SaveSystem.SaveGame();
    }

    #region Prestige
    // the prestige overlay takes the fairy's place
    public void InitPrestigeEnvironment()
    {
        StopBossTimer();
        m_tapTravel = 0f;
        ManagerBase<StageManagerUI>.Instance.DisplayHealthBar(false);
        ManagerBase<PlayerManager>.Instance.m_player.gameObject.SetActive(false);
    }

    public void ShowInGameCharacters()
    {
        ManagerBase<PlayerManager>.Instance.m_player.gameObject.SetActive(true);

        if (ManagerBase<AbilityManager>.Instance.OwnsAncientFey)
        {
            ManagerBase<AbilityManager>.Instance.m_ancientFeyPowerUp.ActivateAncientFey();
        }
    }

    // a new run of the world starts from the first area
    public void ResetGamePlayEnvironment()
    {
        m_currArea = AreaSettings.Instance.m_areaData[0].m_areaType;
        ManagerBase<MonsterManager>.Instance.LoadAreaMonsters(m_currArea);
        // A fresh array starts every layer at offset 0.
        m_transitionDist = new float[m_bgLayers.Length];

        RestartStage();
    }

    // super prestige: the run goes on at the same stage
    public void PrestigeReset()
    {
        RestartStage();
    }

    private void RestartStage()
    {
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        // Lets a later boss timeout swap again.
        m_readyToSwap = false;
        StopBossTimer();

        // Boss flags are recomputed from the current stage.
        player.m_bossFight = player.IsBossStage;
        player.m_fightingBoss = player.m_bossFight;
        ManagerBase<StageManagerUI>.Instance.DisplayBossButton(player.m_bossFight);

        InitSpawnMonster();
        ManagerBase<PrestigeManager>.Instance.PrestigeComplete();
    }
    #endregion

    #region Guild boss
    public void SetupToGuildBossMode()
    {
        StageManagerUI ui = ManagerBase<StageManagerUI>.Instance;
        // Set before the fade, so taps and the boss timer stop at once.
        m_gameMode = GAME_MODE.GuildBoss;
        ui.CloseAllPopUp();

        // Fades out on the main camera. The callback then switches cameras, sets up the fight and
        // fades in on the guild boss camera, which starts the fight.
        ui.DisplaySceneTransition(false, MainCameraSystem.CAMERA_TYPE.Main, 0f, () =>
        {
            SwitchCamera(true);
            ManagerBase<GuildBossManager>.Instance.InitBossFight();
            ui.DisplaySceneTransition(true, MainCameraSystem.CAMERA_TYPE.GuildBoss, 0f, ManagerBase<GuildBossManager>.Instance.StartFight);
        });
    }

    public void SetupToMainMode()
    {
        StageManagerUI ui = ManagerBase<StageManagerUI>.Instance;

        ui.DisplaySceneTransition(false, MainCameraSystem.CAMERA_TYPE.GuildBoss, 0f, () =>
        {
            ManagerBase<GuildBossManager>.Instance.DespawnTurties();
            ManagerBase<GuildBossManager>.Instance.ResetBossFight();
            SwitchCamera(false);
            // Main mode returns only after the cameras are switched back, so taps resume with the
            // fade-in.
            m_gameMode = GAME_MODE.Main;
            ui.EnableBackButton(true);
            ui.DisplaySceneTransition(true, MainCameraSystem.CAMERA_TYPE.Main, 0f);
        });
    }

    private void SwitchCamera(bool guildBoss)
    {
        // Exactly one of the two cameras is enabled.
        MainCameraSystem.SetActiveMainCam(!guildBoss);
        MainCameraSystem.GuildBossCamera.enabled = guildBoss;
        MainCameraSystem.CurrCamType = guildBoss ? MainCameraSystem.CAMERA_TYPE.GuildBoss : MainCameraSystem.CAMERA_TYPE.Main;
    }
    #endregion

    #region ISaveGameDataHandler
    public void LoadDefaultData()
    {
        m_currArea = AreaSettings.Instance.m_areaData[0].m_areaType;
        m_transitionDist = new float[m_bgLayers.Length];
    }

    public string GetSaveGameData()
    {
        StageManagerSaveData saveData = new StageManagerSaveData();
        saveData.m_areaType = m_currArea;
        saveData.m_transitionDist = m_transitionDist;

        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        StageManagerSaveData loadData = JsonConvert.DeserializeObject<StageManagerSaveData>(dataString);
        m_currArea = loadData.m_areaType;

        // Sized to the current layers. Extra saved offsets are dropped, missing ones stay 0, a
        // null array is skipped, and layers are placed right away.
        m_transitionDist = new float[m_bgLayers.Length];
        for (int i = 0; loadData.m_transitionDist != null && i < loadData.m_transitionDist.Length && i < m_transitionDist.Length; i++)
        {
            m_transitionDist[i] = loadData.m_transitionDist[i];
            m_bgLayers[i].SetLocalPositionX(-m_transitionDist[i]);
        }
    }
    #endregion
}
