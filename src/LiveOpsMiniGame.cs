/*
 * Runs a timed tap mini-game around a spawned character held in m_lumi. Charge builds up from
 * passive per-second gain, stage taps and time spent offline or paused. When charge reaches the
 * configured total, the character moves in along a path and becomes clickable. Each click starts
 * the countdown if it is not already running, spawns pooled beans, adds score, and dashes the
 * character to a random point found by raycasting against walls; between dashes it wanders. When
 * the timer ends or the game is forced to stop, the character leaves, charge resets and pending
 * score is uploaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;

public class LiveOpsMiniGame : MonoBehaviour
{
	/// <summary>
	/// Created in Awake. Its CountDownStarted flag decides whether a click is the first of a round.
	/// </summary>
	public TimerCooldown m_gameplayTimer;

    [SerializeField]
    private LiveOpsMiniGameSettings m_gameSetting;

    [SerializeField]
    private Transform m_lumiSpawnPos;

    [SerializeField]
    private Transform m_lumiLeavePos;

    /// <summary>
    /// The world positions of these transforms, in array order, form the path the character follows
    /// when it moves in.
    /// </summary>
    [SerializeField]
    private Transform[] moveInPath;

    /// <summary>
    /// When set, DrawLines shows every probe direction for one second on each move.
    /// </summary>
    [SerializeField]
    private bool m_debugDrawRaycast;

    /// <summary>
    /// The first bean of a burst always uses the minimum jump and target durations; later beans
    /// draw random values between each min and max.
    /// </summary>
    [Header("Bean Tween Setting")]
    [SerializeField]
    private float m_minJumpDuration;

    [SerializeField]
    private float m_maxJumpDuration;

    [SerializeField]
    private float m_minJumpPower;

    [SerializeField]
    private float m_maxJumpPower;

    [SerializeField]
    private float m_minTargetPosDuration;

    [SerializeField]
    private float m_maxTargetPosDuration;

    [SerializeField]
    private float m_minRotateDegree;

    [SerializeField]
    private float m_maxRotateDegree;

    private const float RAYCAST_LENGTH = 7f;

    /// <summary>
    /// With a 360-degree circle this gives a 22.5-degree step. CalculateDirections skips the 0 and
    /// 180 degree entries, so 14 directions remain.
    /// </summary>
    private const int RAYCAST_DIR_COUNT = 16;

    private const float FULL_CIRCLE_DEGREE = 360f;

    private const string LN_EVENT_END_KEY = "LIVE_OPS_EVENT_END";

    /// <summary>
    /// TrySetLocalNotification keeps this flag only while m_eventId equals the token hunt's current
    /// event id, so a new event schedules its own notification.
    /// </summary>
    public bool m_isNotifySet;

    public string m_eventId = string.Empty;

    private float m_degree;

    private RainbowLumi m_lumi;

    private Coroutine m_autoMoveCoroutine;

    private bool m_isGameStarted;

    private bool m_isLiveOpsButtonCreated;

    /// <summary>
    /// True from MoveInLumi until the timer ends or the game is force-stopped. While it is true,
    /// AddChargeProgress ignores all input.
    /// </summary>
    private bool m_isGamePlayable;

    /// <summary>
    /// Frame time is summed here so that passive charge is added once per full second.
    /// </summary>
    private float m_passiveChargeTimeElapsed;

    private int m_tapCount;

    /// <summary>
    /// Set only when Init finishes its one-time setup. OnEnable re-subscribes the manager events
    /// only after that, because Init subscribes them the first time.
    /// </summary>
    private bool m_isInit;

    private WaitForSeconds m_disableClickWFS;

    private WaitForSeconds m_autoMoveWFS;

    /// <summary>
    /// Directions are computed once, from the orientation the target has on the first move. A later
    /// rotation of the character does not change them.
    /// </summary>
    private bool m_isDirectionCached;

    private List<Vector3> m_directions = new List<Vector3>();

    private List<RaycastInfo> m_validRaycastInfo = new List<RaycastInfo>();

    /// <summary>
    /// Beans left on screen while auto-collect is off. They stay here until MoveAllBeanToIcon sends
    /// them away.
    /// </summary>
    private List<Bean> m_beans = new List<Bean>();

    /// <summary>
    /// Holds every bean ever created. An inactive bean counts as free, and the pool grows when none
    /// is free.
    /// </summary>
    private List<Bean> m_beanPool = new List<Bean>();

    private bool m_autoCollectBean = true;

    private bool m_autoMoveAllowed = true;

    /// <summary>
    /// These obscured types from the anti-cheat library keep values encoded in memory rather than
    /// as plain numbers.
    /// </summary>
    private ObscuredFloat m_chargeProgress = 0f;

    /// <summary>
    /// Score earned in the current round. UpdateScore uploads it and resets it to zero.
    /// </summary>
    private ObscuredInt m_scoreToAdd = 0;

    /// <summary>
    /// Sets both how many beans a click spawns and how much score it adds per base point.
    /// </summary>
    private ObscuredInt m_scoreMultiplier = 1;

    /// <summary>
    /// The baseline multiplier. A multiplier above it switches the character to its bonus look.
    /// </summary>
    private ObscuredInt m_defaultScoreMultiplier = 1;

    private ObscuredInt m_scoreBase = 1;

    /// <summary>
    /// Server UTC time recorded when the app pauses. On resume it is used to grant charge for the
    /// time away.
    /// </summary>
    private DateTime? applicationPauseTime;

    /// <summary>
    /// While false, a first click may open the bonus popup instead of starting the round.
    /// MoveInLumi clears it for each new round.
    /// </summary>
    public bool m_promptedBonus;

    public Action OnClickLumi;
    public Action OnLumiDashComplete;

    public tk2dBaseSprite m_overlay;

    public float m_maxAlpha = 0.75f;

    public bool IsGamePlayable
    {
        get
        {
            return m_isGamePlayable;
        }
    }

    public Transform BulbyTrans
    {
        get
        {
            return m_lumi.transform;
        }
    }

    public RainbowLumi Bulby
    {
        get
        {
            return m_lumi;
        }
    }

    public float ChargeProgress
    {
        get
        {
            return m_chargeProgress;
        }
        set
        {
            m_chargeProgress = value;
        }
    }

    public bool IsChargeComplete
    {
        get
        {
            return m_chargeProgress >= m_gameSetting.m_gameTotalCharge;
        }
    }

	/// <summary>
	/// The step is 360 / 16 = 22.5 degrees.
	/// </summary>
	private void Awake()
    {
        m_degree = FULL_CIRCLE_DEGREE / RAYCAST_DIR_COUNT;

		m_gameplayTimer = new TimerCooldown(false, true);
    }

    /// <summary>
    /// Timer callbacks are attached on every enable. Manager events are attached here only after
    /// the first Init has run.
    /// </summary>
    private void OnEnable()
    {
        m_gameplayTimer.SetUpdateCompleteCallback(OnGameplayTimerEnd);
        m_gameplayTimer.SetUpdateSecondCallback(OnGamePlaySecond);
        if (m_isInit)
        {
            ManagerBase<StageManager>.Instance.m_onTap += StageManager_OnTap;
            ManagerBase<LiveOpsTokenHunt>.Instance.m_onResultAvailable += LiveOpsTokenHunt_OnResultAvailable;
        }
    }

    private void OnDisable()
    {
        m_gameplayTimer.RemoveUpdateCompleteCallback(OnGameplayTimerEnd);
        m_gameplayTimer.RemoveUpdateSecondCallback(OnGamePlaySecond);
        ManagerBase<StageManager>.Instance.m_onTap -= StageManager_OnTap;
        ManagerBase<LiveOpsTokenHunt>.Instance.m_onResultAvailable -= LiveOpsTokenHunt_OnResultAvailable;
    }

    private void Update()
    {
        PassiveCharge();

        // Debug shortcut: holding Left Shift and pressing U simulates a click while the game is
        // started.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.U) && m_isGameStarted)
        {
            m_lumi.OnClickLumi();
        }
    }

    public void StartGame()
    {
        Init();
        m_isGameStarted = true;
    }

    /// <summary>
    /// The overlay is hidden on every call. If the token hunt is inactive, m_isInit stays false, so
    /// a later StartGame tries the setup again.
    /// </summary>
    private void Init()
    {
        SetBulbyOverlay(false);

        if (m_isInit)
        {
            return;
        }

        CreateLiveOpsButton();

        if (ManagerBase<LiveOpsTokenHunt>.Instance.IsActive)
        {
            ManagerBase<StageManager>.Instance.m_onTap += StageManager_OnTap;
            ManagerBase<LiveOpsTokenHunt>.Instance.m_onResultAvailable += LiveOpsTokenHunt_OnResultAvailable;
            ManagerBase<LiveOpsTokenHunt>.Instance.m_onPlayerRankUp += LiveOpsTokenHunt_OnPlayerRankUp;
            m_beans.Clear();
            CreateBeanPool();
            m_scoreToAdd = 0;
            m_tapCount = 0;

            // The character is created only here. Methods that use m_lumi without a null check
            // rely on this having run.
            m_lumi = Instantiate(m_gameSetting.m_lumiPrefab, m_lumiSpawnPos.position, m_lumiSpawnPos.rotation);
            m_lumi.Setup(this);
            // Offline charge counts only after the event tutorial is complete. For example, 600 s
            // since the last login at a passive rate of 0.5 gives 300 charge, which
            // AddChargeProgress then clamps to the total.
            AddChargeProgress(ManagerBase<LiveOpsTokenHunt>.Instance.IsTutorialComplete ? CalculateOfflineCharge(ManagerBase<PlayerManager>.Instance.m_lastLoginDate): 0);
            UpdateChargeProgressUI();
            TrySetLocalNotification();

            m_disableClickWFS = new WaitForSeconds(m_gameSetting.m_lumiDisableClickDuration);
            m_autoMoveWFS = new WaitForSeconds(m_gameSetting.m_lumiAutoMoveDuration);

            m_autoCollectBean = true;
            m_autoMoveAllowed = true;

            m_isInit = true;
        }
    }

    /// <summary>
    /// On pause, the server time is recorded. On resume, charge for the elapsed time is added, but
    /// only while the stage game is running.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (!ManagerBase<StageManager>.Instance.m_gameStarted)
            {
                return;
            }

            // With no recorded pause, the time is set to now, so the elapsed time, and the charge
            // added, is zero.
            if (applicationPauseTime == null)
            {
                applicationPauseTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
            }

            if (ManagerBase<LiveOpsTokenHunt>.Instance.IsActive && ManagerBase<LiveOpsTokenHunt>.Instance.IsTutorialComplete)
            {
                AddChargeProgress(CalculateOfflineCharge(applicationPauseTime.Value));
                UpdateChargeProgressUI();
            }
        }
        else
        {
            applicationPauseTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        }
    }

    /// <summary>
    /// Shows the reminder when a reward is waiting. Once the event is no longer active, the game
    /// ends, and the button is hidden unless a reward is still pending.
    /// </summary>
    private void LiveOpsTokenHunt_OnResultAvailable()
    {
        if (ManagerBase<LiveOpsTokenHunt>.Instance.IsRewardAvailable)
        {
            ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.ActivateReminder(true);
        }

        if (!ManagerBase<LiveOpsTokenHunt>.Instance.IsActive)
        {
            if (!ManagerBase<LiveOpsTokenHunt>.Instance.IsRewardAvailable)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsButtonUI(false, false);
            }

            EndGame();
        }
    }

    private void LiveOpsTokenHunt_OnPlayerRankUp()
    {
        ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.SetRankUpIcon(ManagerBase<LiveOpsTokenHunt>.Instance.MyMember.RankSpriteName);
        ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.PlayRankUpEffect();
    }

    public void EndGame()
    {
        ForceStopGame();
        m_isGameStarted = false;
    }

    /// <summary>
    /// Each branch first sets a fixed starting alpha and then tweens for 0.3 s. Fading out
    /// deactivates the overlay once the tween completes.
    /// </summary>
    public void SetBulbyOverlay(bool activate)
    {
        if (activate)
        {
            m_overlay.gameObject.SetActive(true);
            m_overlay.SetAlpha(0);
            DOTween.ToAlpha(() => m_overlay.color, x => m_overlay.color = x, m_maxAlpha, 0.3f);
        }
        else
        {
            m_overlay.SetAlpha(m_maxAlpha);
            DOTween.ToAlpha(() => m_overlay.color, x => m_overlay.color = x, 0, 0.3f).OnComplete(()=>
            {
                m_overlay.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// A click while no countdown is running is the first of a round. It may be diverted to the
    /// bonus popup; otherwise it shows the overlay and starts the gameplay timer. Every click that
    /// gets past that point stops wandering, blocks clicks briefly, spawns beans and adds score.
    /// For example, base 1 and multiplier 3 give 3 beans and +3 score.
    /// </summary>
    public void ClickLumi()
    {
        if (!m_gameplayTimer.CountDownStarted)
        {
            if (!m_promptedBonus && ManagerBase<LiveOpsTokenHunt>.Instance.GetNextSpawnType())
            {
                ManagerBase<LiveOpsTokenHunt>.Instance.SpawnBonusPopUp();
                return;
            }

            SetBulbyOverlay(true);
            m_gameplayTimer.Refresh(m_gameSetting.m_gameplayDuration);
        }

        StopAutoMove();
        m_lumi.SetClickable(false);
        SpawnBean((int)m_scoreMultiplier);
        m_scoreToAdd += (int)m_scoreBase * (int)m_scoreMultiplier;
        StartCoroutine(DisableClickCoroutine());
        // The dash uses OutQuart easing. Wandering resumes only after the dash completes.
        RandomMove(m_gameSetting.m_lumiDashDuration, delegate
        {
            StartAutoMove();

            if(OnLumiDashComplete != null)
            {
                OnLumiDashComplete();
            }
        });

        ManagerBase<BirdManager>.Instance.SetBlockAds(true);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LIVE_OPS_BULBY_TAP);
        m_lumi.DropGold(ManagerBase<LiveOpsTokenHunt>.Instance.GetBulbyStardust);
        m_tapCount++;

        if (OnClickLumi != null)
        {
            OnClickLumi();
        }
    }

    public void SetScoreMultiplier(ObscuredInt newMultiplier)
    {
        m_scoreMultiplier = newMultiplier;

        if (newMultiplier > m_defaultScoreMultiplier)
        {
            m_lumi.SetType(RainbowLumi.LUMI_TYPE.Bonus);
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LIVE_OPS_BULBY_BONUS);
        }
        else
        {
            m_lumi.SetType(RainbowLumi.LUMI_TYPE.Normal);
        }
    }

    /// <summary>
    /// Clicking is re-enabled only if the round is still playable. A click just before the timer
    /// ends therefore does not make the leaving character clickable.
    /// </summary>
    private IEnumerator DisableClickCoroutine()
    {
        yield return m_disableClickWFS;
        if (m_isGamePlayable)
        {
            m_lumi.SetClickable(true);
        }
    }

    /// <summary>
    /// A stage tap adds charge only while the game is started, active spawning is enabled and
    /// charge is not already full.
    /// </summary>
    private void StageManager_OnTap()
    {
        if (m_isGameStarted)
        {
            if (!ManagerBase<LiveOpsTokenHunt>.Instance.IsActiveSpawnEnable)
            {
                return;
            }

            if (IsChargeComplete)
            {
                return;
            }

            AddChargeProgress(m_gameSetting.m_gameTapChargeRate);
            UpdateChargeProgressUI();
        }
    }

    /// <summary>
    /// Beans start one unit behind the character in z. Each later bean is pushed 0.01 further, and
    /// its target z matches. The first bean's jump plus move time sets when the button registers
    /// the point: for example, 0.4 s + 0.6 s gives 1.0 s.
    /// </summary>
    private void SpawnBean(int count)
    {
        Vector3 position = m_lumi.transform.position;
        position.z += 1f;
        GameObject gameObject = ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.gameObject;
        Vector3 vector = m_isLiveOpsButtonCreated ? gameObject.transform.position : ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(gameObject);
        vector.z = position.z;
        float num = 0f;
        for (int i = 0; i < count; i++)
        {
            Vector3 rotation = new Vector3(0f, 0f, UnityEngine.Random.Range(m_minRotateDegree, m_maxRotateDegree));
            bool flag = i == 0;
            float force = UnityEngine.Random.Range(m_minJumpPower, m_maxJumpPower);
            float num2 = flag ? m_minJumpDuration : UnityEngine.Random.Range(m_minJumpDuration, m_maxJumpDuration);
            float num3 = flag ? m_minTargetPosDuration : UnityEngine.Random.Range(m_minTargetPosDuration, m_maxTargetPosDuration);
            Bean bean = GetBeanFromPool(position, m_lumi.transform.rotation);
            if (m_autoCollectBean)
            {
                bean.PlaySpawnEffectAndMoveTo(vector, num3, force, num2, rotation, delegate
                {
                    ReturnBeanToPool(bean);
                });
            }
            else
            {
                bean.PlaySpawnEffect(force, num2, rotation);
                m_beans.Add(bean);
            }

            position.z += 0.01f;
            vector.z = position.z;
            if (flag)
            {
                num = num2 + num3;
            }
        }

        // A count of zero starts no point coroutine.
        if (m_autoCollectBean && count > 0)
        {
            StartCoroutine(ReceivePointCoroutine(num));
        }
    }

    /// <summary>
    /// Adds the passive rate once per accumulated second. The counter resets to zero rather than
    /// subtracting one, so the excess of a 1.3-second frame is dropped.
    /// </summary>
    private void PassiveCharge()
    {
        if (m_isGameStarted)
        {
            if (!ManagerBase<LiveOpsTokenHunt>.Instance.IsActive || !ManagerBase<LiveOpsTokenHunt>.Instance.IsPassiveSpawnEnable)
            {
                return;
            }

            if (IsChargeComplete)
            {
                return;
            }

            m_passiveChargeTimeElapsed += Time.deltaTime;
            if (m_passiveChargeTimeElapsed >= 1f)
            {
                if ((float)m_chargeProgress <= (float)m_gameSetting.m_gameTotalCharge)
                {
                    AddChargeProgress(m_gameSetting.m_gamePassiveChargeRate);
                    UpdateChargeProgressUI();
                }
                m_passiveChargeTimeElapsed = 0f;
            }
        }
    }

    /// <summary>
    /// Input is ignored while a round is playable. Otherwise, charge is added only while below the
    /// total and then clamped to the range 0 to total. For example, total 100, progress 95, add 10
    /// gives 105, clamped to 100. Reaching the total moves the character in, unless a login is
    /// needed; MoveInLumi then sets m_isGamePlayable so later calls return early.
    /// </summary>
    private void AddChargeProgress(float amount)
    {
        if (m_isGamePlayable)
        {
            return;
        }
        float num = m_gameSetting.m_gameTotalCharge;
        if (m_chargeProgress < num)
        {
            m_chargeProgress += amount;
        }

        if (m_chargeProgress < 0f)
        {
            m_chargeProgress = 0f;
        }

        if (m_chargeProgress > num)
        {
            m_chargeProgress = num;
        }

        if (!ManagerBase<LiveOpsTokenHunt>.Instance.NeedsLogin && m_chargeProgress >= num)
        {
            if (!ManagerBase<PrestigeManager>.Instance.isPrestiging)
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LIVE_OPS_BULBY_SPAWN);
            }
            MoveInLumi();
        }
    }

    private void UpdateChargeProgressUI()
    {
        // The UI receives a fraction, for example 50 of 100 gives 0.5.
        ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.UpdateProgress((float)m_chargeProgress / (float)m_gameSetting.m_gameTotalCharge);
    }

    /// <summary>
    /// Runs each second of the countdown. If another tutorial starts after the event tutorial is
    /// done, the round stops and restarts once that tutorial ends.
    /// </summary>
    private void OnGamePlaySecond()
    {
        if (ManagerBase<LiveOpsTokenHunt>.Instance.IsTutorialComplete && ManagerBase<TutorialManager>.Instance.m_tutorialIsRunning)
        {
            ForceStopGame();
            StartCoroutine(RestartGame());
        }
    }

    /// <summary>
    /// Polls once per frame. ForceStartGame refills the charge, which moves the character back in.
    /// </summary>
    private IEnumerator RestartGame()
    {
        while (ManagerBase<TutorialManager>.Instance.m_tutorialIsRunning)
        {
            yield return null;
        }

        ForceStartGame();
    }

    /// <summary>
    /// The natural end of a round. Score is uploaded here only in auto-collect mode; otherwise it
    /// stays pending until UpdateScore is called.
    /// </summary>
    private void OnGameplayTimerEnd()
    {
        StopAutoMove();
        SetBulbyOverlay(false);
        m_lumi.SetClickable(false);
        m_lumi.MoveTo(m_lumiLeavePos.position, m_gameSetting.m_lumiMoveDuration, Ease.OutCubic, true);
        m_tapCount = 0;
        TrySetLocalNotification();


        if (m_autoCollectBean)
        {
            UpdateScore();
        }

        ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.StopRotateEffect();
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LIVE_OPS_BULBY_EXIT);
        ManagerBase<BirdManager>.Instance.SetBlockAds(false);
        m_chargeProgress = 0f;
        m_isGamePlayable = false;
    }

    /// <summary>
    /// Schedules the event-end notification once per event, only when there is pending score or the
    /// player holds tokens. The fire time is GetLocalTimeZone plus the event's remaining time span.
    /// </summary>
    private void TrySetLocalNotification()
    {
        m_isNotifySet = (string.Equals(ManagerBase<LiveOpsTokenHunt>.Instance.m_eventId, m_eventId) && m_isNotifySet);
        if (!m_isNotifySet && ((int) m_scoreToAdd > 0 || ManagerBase<LiveOpsTokenHunt>.Instance.MyMember.m_token > 0))
        {
            DateTime date = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone().Add(ManagerBase<LiveOpsTokenHunt>.Instance.RemainingTimeSpan);
            PluginAgent.Instance.setNotification(Language.Get("localnotify_title", "LiveOpsTokenHunt"), Language.Get("localnotify_desc", "LiveOpsTokenHunt"), date, "LIVE_OPS_EVENT_END", 2, "icon_not");
            m_isNotifySet = true;
        }
    }

    /// <summary>
    /// Does nothing until Init has created the character. Playability, the default multiplier and
    /// the bonus prompt reset take effect at once; clickability comes only when the path tween
    /// completes.
    /// </summary>
    private void MoveInLumi()
    {
        if (m_lumi == null)
        {
            return;
        }

        Vector3[] array = new Vector3[moveInPath.Length];

        for (int i = 0; i < moveInPath.Length; i++)
        {
            array[i] = moveInPath[i].position;
        }

        m_lumi.MoveTo(array, m_gameSetting.m_lumiMoveDuration, Ease.OutCirc, delegate
        {
            m_lumi.StartIdle();
            m_lumi.SetClickable(true);
        });

        ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.PlayRotateEffect();
        m_isGamePlayable = true;
        SetScoreMultiplier(m_defaultScoreMultiplier);
        m_promptedBonus = false;
        SaveSystem.SaveGame(false);
    }

    /// <summary>
    /// Elapsed server seconds times the passive rate. A lastDate in the future gives a negative
    /// amount, which AddChargeProgress clamps to zero.
    /// </summary>
    private float CalculateOfflineCharge(DateTime lastDate)
    {
        return (float)(MonoSingleton<TimeManager>.Instance.ServerUtcTime - lastDate).TotalSeconds * m_gameSetting.m_gamePassiveChargeRate;
    }

    public void SetAutoCollectBean(bool autoCollect)
    {
        m_autoCollectBean = autoCollect;
    }

    /// <summary>
    /// The counter is shown even when the score is zero. A positive score is uploaded and reset to
    /// zero at once, without waiting for the upload callback.
    /// </summary>
    public void UpdateScore()
    {
        ManagerBase<StageManagerUI>.Instance.m_tokenHuntCounter.SetScore(m_scoreToAdd);
        ManagerBase<StageManagerUI>.Instance.m_tokenHuntCounter.DisplayCounter();
        if (m_scoreToAdd > 0)
        {
            ManagerBase<LiveOpsTokenHunt>.Instance.UploadTokenHuntScore(m_scoreToAdd, OnUploadTokenScore);
            m_scoreToAdd = 0;
        }
    }

    /// <summary>
    /// The first bean takes 0.5 s and later ones 0.5 to 0.7 s. The button registers the point after
    /// 0.5 s. The list is cleared right away; each tween's callback captures its own bean.
    /// </summary>
    public void MoveAllBeanToIcon()
    {
        GameObject gameObject = ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.gameObject;
        Vector3 position = m_isLiveOpsButtonCreated ? gameObject.transform.position : ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(gameObject);
        float num = 0.5f;
        for (int i = 0; i < m_beans.Count; i++)
        {
            Bean bean = m_beans[i];
            float duration = (i == 0) ? num : UnityEngine.Random.Range(num, num + 0.2f);
            Vector3 rotation = new Vector3(0f, 0f, UnityEngine.Random.Range(m_minRotateDegree, m_maxRotateDegree));
            bean.MoveTo(position, duration, rotation, Ease.InBack, delegate
            {
                ReturnBeanToPool(bean);
            });
        }

        m_beans.Clear();
        StartCoroutine(ReceivePointCoroutine(num));
    }

    private void OnUploadTokenScore(bool success)
    {
        if (success)
        {
            SaveSystem.SaveGame(false);
        }
    }

    private IEnumerator ReceivePointCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.OnReceivePoint();
    }

    /// <summary>
    /// Shows the button once, and only when the token hunt allows it.
    /// </summary>
    private void CreateLiveOpsButton() 
    {
        if (!m_isLiveOpsButtonCreated && ManagerBase<LiveOpsTokenHunt>.Instance.CanButtonDisplay)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsButtonUI(true, true);
            ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.ActivateReminder(ManagerBase<LiveOpsTokenHunt>.Instance.IsRewardAvailable);
            m_isLiveOpsButtonCreated = true;
        }
    }

    public void SetAllowAutoMove(bool enable)
    {
        m_autoMoveAllowed = enable;
    }

    public void StartAutoMove()
    {
        if (m_autoMoveAllowed)
        {
            m_autoMoveCoroutine = StartCoroutine(AutoMoveCoroutine());
        }
    }

    /// <summary>
    /// Stops both the wander loop and any tween in progress on the character.
    /// </summary>
    public void StopAutoMove()
    {
        if (m_autoMoveCoroutine != null)
        {
            StopCoroutine(m_autoMoveCoroutine);
            m_autoMoveCoroutine = null;
        }

        m_lumi.StopMove();
    }

    /// <summary>
    /// Each iteration starts a wander leg and waits the same duration as the leg, so one leg ends
    /// as the next begins.
    /// </summary>
    private IEnumerator AutoMoveCoroutine()
    {
        while (true)
        {
            RandomAutoMove(m_gameSetting.m_lumiAutoMoveDuration);
            yield return m_autoMoveWFS;
        }
    }

    private void RandomAutoMove(float duration)
    {
        m_lumi.MoveTo(GetRandomPositionAroundTarget(m_lumi.transform), duration, Ease.Linear, true);
    }

    private void RandomMove(float duration, TweenCallback callback)
    {
        m_lumi.MoveTo(GetRandomPositionAroundTarget(m_lumi.transform), duration, Ease.OutQuart, false, callback);
    }

    /// <summary>
    /// The direction set is cached on the first call, but walls are probed again on every call.
    /// </summary>
    private Vector3 GetRandomPositionAroundTarget(Transform target)
    {
        if (!m_isDirectionCached)
        {
            CalculateDirections(target);
            m_isDirectionCached = true;
        }

        DrawLines(target.position);
        CheckForHits(target.position);

        return CalculateRandomPosition(target.position);
    }

    /// <summary>
    /// Each angle is measured from the target's up axis toward its right: cos scales up and sin
    /// scales right, with 0.017453292 converting degrees to radians. So 90 degrees points right;
    /// straight up and straight down are skipped.
    /// </summary>
    private void CalculateDirections(Transform trans)
    {
        m_directions.Clear();
        float num = 0f;
        for (int i = 0; i < RAYCAST_DIR_COUNT; i++)
        {
            // An epsilon comparison is used because the angle is accumulated from float steps.
            if (Math.Abs(num) > Mathf.Epsilon && Math.Abs(num - 180f) > Mathf.Epsilon)
            {
                float f = (float) Math.Cos((double) (num * 0.017453292f));
                float f2 = (float) Math.Sin((double) (num * 0.017453292f));
                m_directions.Add(trans.up * f + trans.right * f2);
            }
            num += m_degree;
        }
    }

    private void DrawLines(Vector3 pos)
    {
        if (!m_debugDrawRaycast)
        {
            return;
        }

        for (int i = 0; i < m_directions.Count; i++)
        {
            Debug.DrawLine(pos, pos + m_directions[i] * 7f, Color.green, 1f);
        }
    }

    /// <summary>
    /// Keeps only directions whose ray hits a wall within 7 units at a distance that fits the
    /// minimum move plus the wall offset. Directions with no hit are dropped.
    /// </summary>
    private void CheckForHits(Vector3 pos)
    {
        m_validRaycastInfo.Clear();
        for (int i = 0; i < m_directions.Count; i++)
        {
            if (Physics.Raycast(pos, m_directions[i], out RaycastHit hitInfo, 7f, m_gameSetting.m_wallLayerMask) && hitInfo.distance >= m_gameSetting.m_minMoveDistance + m_gameSetting.m_wallHitOffset)
            {
                m_validRaycastInfo.Add(new RaycastInfo(m_directions[i], hitInfo));
            }
        }
    }

    /// <summary>
    /// Picks a valid direction and a near point at the minimum distance, then a far point set back
    /// from the wall and capped at the maximum distance; x and y are drawn between the two, and z
    /// is kept. For example, min 1, offset 0.5, max 3 and a hit 5 units along +x give x between 1
    /// and 3. With no valid direction, the target is a random direction at the minimum distance.
    /// </summary>
    private Vector3 CalculateRandomPosition(Vector3 pos)
    {

        Vector3 result;
        if (m_validRaycastInfo.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, m_validRaycastInfo.Count);
            Vector3 vector = pos + m_validRaycastInfo[index].direction * m_gameSetting.m_minMoveDistance;
            Vector3 point = m_validRaycastInfo[index].raycastHit.point - m_validRaycastInfo[index].direction * m_gameSetting.m_wallHitOffset;
            if ((point - pos).sqrMagnitude > m_gameSetting.m_maxMoveDistance * m_gameSetting.m_maxMoveDistance)
            {
                point = pos + m_validRaycastInfo[index].direction * m_gameSetting.m_maxMoveDistance;
            }
            result = new Vector3(UnityEngine.Random.Range(vector.x, point.x), UnityEngine.Random.Range(vector.y, point.y), pos.z);
        }
        else
        {
            int index2 = UnityEngine.Random.Range(0, m_directions.Count);
            result = pos + m_directions[index2] * m_gameSetting.m_minMoveDistance;
        }

        return result;
    }

    /// <summary>
    /// Pre-creates 20 inactive beans parented to this object.
    /// </summary>
    private void CreateBeanPool()
    {
        for (int i = 0; i < 20; i++)
        {
            Bean bean = SpawnBean(base.transform.position, base.transform.rotation);
            bean.gameObject.SetActive(false);
            m_beanPool.Add(bean);
        }
    }

    private Bean SpawnBean(Vector3 spawnPos, Quaternion spawnRot)
    {
        return Instantiate(m_gameSetting.m_beanPrefab, spawnPos, spawnRot, base.transform);
    }

    /// <summary>
    /// Reuses the first inactive bean at the given pose, or instantiates a new one and adds it to
    /// the pool.
    /// </summary>
    private Bean GetBeanFromPool(Vector3 startPos, Quaternion startRot)
    {
        for (int i = 0; i < m_beanPool.Count; i++)
        {
            if (!m_beanPool[i].gameObject.activeInHierarchy)
            {
                m_beanPool[i].transform.position = startPos;
                m_beanPool[i].transform.rotation = startRot;
                m_beanPool[i].gameObject.SetActive(true);
                return m_beanPool[i];
            }
        }

        Bean bean = SpawnBean(startPos, startRot);
        m_beanPool.Add(bean);
        return bean;
    }

    private void ReturnBeanToPool(Bean bean)
    {
        bean.gameObject.SetActive(false);
    }

    public void CheatChargeRate()
    {
    }

    /// <summary>
    /// Adds a fraction of the total, for example 0.5 adds half. Like other charge, it is ignored
    /// while a round is playable.
    /// </summary>
    public void ForceChargeFill(float fillPercent = 1f)
    {
        AddChargeProgress(m_gameSetting.m_gameTotalCharge * fillPercent);
        UpdateChargeProgressUI();
    }

    public void ForceStartGame()
    {
        AddChargeProgress(m_gameSetting.m_gameTotalCharge);
        UpdateChargeProgressUI();
    }

    /// <summary>
    /// Unlike the timer's end, this always uploads the pending score and stops the countdown.
    /// </summary>
    public void ForceStopGame()
    {
        SetBulbyOverlay(false);
        StopAutoMove();
        UpdateScore();
        m_lumi.SetClickable(false);
        m_lumi.MoveTo(m_lumiLeavePos.position, m_gameSetting.m_lumiMoveDuration, Ease.OutCubic, true);
        ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.StopRotateEffect();
        m_chargeProgress = 0f;
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LIVE_OPS_BULBY_EXIT);
        m_isGamePlayable = false;
        m_gameplayTimer.Stop();
        ManagerBase<BirdManager>.Instance.SetBlockAds(false);
    }

    /// <summary>
    /// Pairs a probe direction with the wall hit it produced, for use in CalculateRandomPosition.
    /// </summary>
    public struct RaycastInfo
    {
        public Vector3 direction;

        public RaycastHit raycastHit;

        public RaycastInfo(Vector3 direction, RaycastHit raycastHit)
        {
            this.direction = direction;
            this.raycastHit = raycastHit;
        }
    }
}
