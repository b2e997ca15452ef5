/*
 * Runs a server-backed token hunt event. On manager init it loads the event record, the reward
 * table, the player's last result and the player's member data through Parse cloud functions,
 * retrying until the event is found and playable, then waits for the end time to fetch the final
 * result. Each cloud call is a coroutine that polls its task against a timeout and reports success
 * through an optional callback, while a name-keyed dictionary and a counter track which calls are
 * in flight. Fixed 50-slot ranking lists are refilled in place, and the player's place is found by
 * matching the cloud user id. A random six-slot queue decides spawn types, bonus pop-ups raise the
 * mini game's score multiplier by ad or gems, and spawn progress is saved as JSON.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;

public class LiveOpsTokenHunt : ManagerBase<LiveOpsTokenHunt>, ISaveGameDataHandler
{
    /// <summary>
    /// Length of each queue built by GenerateSpawnQueue; exactly two of its slots are set true per
    /// build.
    /// </summary>
    private const int MAX_SPAWN_QUEUE_COUNT = 6;
    /// <summary>
    /// GetBonusType chooses between these two with a fixed 70 threshold, and the choice decides
    /// which pop-up and analytics call follow.
    /// </summary>
    public enum BONUS_TYPE
    {
        WatchAd,
        Gem,
    }
    public enum ERROR_TYPE
    {
        ClaimRewardFail = 1000,
        GetMemberDataFail = 1001,
        GetResultFail = 1002,
        GetRankingFail = 1003,
    }

    /// <summary>
    /// Raised by the result routine only when the freshly fetched result passes IsRewardAvailable.
    /// </summary>
    public event Action m_onResultAvailable;
    /// <summary>
    /// Invoked once by StartLiveOpsEvent after the reward list loads; OnStartGame assigns it with
    /// plain assignment, which replaces any earlier handler.
    /// </summary>
    public event Action m_onGamePlayable;
    /// <summary>
    /// Raised by CheckIfPlayerRankUp only when the member's rank id grows compared with the last
    /// recorded one.
    /// </summary>
    public event Action m_onPlayerRankUp;

    // EVENT VARIABLE
    public string m_eventId;//objectId
    public string m_eventCode;
    public DateTime m_startDate;
    public DateTime m_endDate;
    public DateTime m_prevTokenHuntStartDate;
    public DateTime m_prevTokenHuntEndDate;
    /// <summary>
    /// Shared by the start, bonus, save and load paths; every member that touches it needs it
    /// assigned first.
    /// </summary>
    public LiveOpsMiniGame m_miniGame;
    /// <summary>
    /// Filled only by the reward routine, and only from a non-empty answer; a non-empty list is
    /// half of IsPlayable.
    /// </summary>
    public List<TokenHuntRewardItem> m_tokenHuntRewardItemList = new List<TokenHuntRewardItem>();
    /// <summary>
    /// Always TopRankingCount placeholder slots after init, refilled by index from the current
    /// leaderboard.
    /// </summary>
    public List<TokenHuntRankingMember> m_tokenHuntRankingMemberList = new List<TokenHuntRankingMember>();
    /// <summary>
    /// Same 50-slot layout as the current list, filled from the previous event's leaderboard.
    /// </summary>
    public List<TokenHuntRankingMember> m_tokenHuntPrevRankingMemberList = new List<TokenHuntRankingMember>();

    //Spawning Variable
    public bool m_enablePassiveSpawn;
    /// <summary>
    /// Switched on together with passive spawning in OnStartGame when both tutorial flags are set;
    /// nothing here switches either off.
    /// </summary>
    public bool m_enableActiveSpawn;

    //INIT VARIABLE
    public bool m_completeInit;
    /// <summary>
    /// True only after InitEventStatus parses an event object; the startup flow loops on it.
    /// </summary>
    bool m_retrieveEvent;
    /// <summary>
    /// Set only by a "2000" answer; once true, the startup flow stops retrying for good.
    /// </summary>
    bool m_isEventOff;
    /// <summary>
    /// Count of tracked cloud calls marked running; IsServerCallComplete is true only at zero.
    /// </summary>
    int m_serverInstanceCount;
    /// <summary>
    /// Maps a routine name to whether that call is in flight; entries are kept after the call ends,
    /// set to false, so the name can be registered again.
    /// </summary>
    Dictionary<string, bool> m_serverInstanceDict = new Dictionary<string, bool>();
    /// <summary>
    /// Set by the first successful ranking fetch; until then GetLeaderboardRank returns -1 instead
    /// of searching placeholder slots.
    /// </summary>
    bool m_rankingInit;
    bool m_prevRankingInit;

    //TOKEN HUNT PLAYER VARIABLE
    TokenHuntResultData m_tokenHuntResult;
    /// <summary>
    /// Updated in place from member and upload answers, and given the previous event's token count
    /// by the previous-ranking routine.
    /// </summary>
    TokenHuntMember m_myMember;
    /// <summary>
    /// -1 means no rank has been seen, so the first member update only records a baseline and
    /// raises no rank-up.
    /// </summary>
    int m_previousRankId = -1;

    //SPAWN SEQUENCE
    List<bool> m_bulbySpawnQueue = new List<bool>();
    /// <summary>
    /// Position of the last flag handed out; saved and restored so the walk resumes across
    /// sessions.
    /// </summary>
    int m_spawnQueueIndex;
    /// <summary>
    /// Total calls to GetNextSpawnType; only its first two values matter, since calls at counts 0
    /// and 1 skip the queue.
    /// </summary>
    int m_spawnCount;

    #region PROPERTY GETTER
    public TokenHuntMember MyMember
    {
        get { return m_myMember; }
    }

    public int ResultRankId
    {
        get
        {
            // 0 stands for no fetched result, and IsRewardAvailable treats a zero rank id as
            // nothing to claim.
            if (m_tokenHuntResult != null)
            {
                return m_tokenHuntResult.m_rankId;
            }
            return 0;
        }
    }

    public TokenHuntRewardItem CompleteTokenHuntResultReward
    {
        get
        {
            if (m_tokenHuntResult != null)
            {
                return m_tokenHuntResult.m_resultRewardItem;
            }
            // Without a result a fresh default item is built on every read, so callers never get
            // null, but changes made to it are not kept.
            return new TokenHuntRewardItem();
        }
    }

    public bool IsRewardAvailable
    {
        get
        {
            if (m_tokenHuntResult != null)
            {
                // A reward counts as claimable only when the completed event id differs from the
                // empty string and the rank id is non-zero.
                if (m_tokenHuntResult.m_completedEventId != string.Empty && m_tokenHuntResult.m_rankId != 0)
                    return true;
                return false;
            }
            return false;
        }
    }

    public bool IsTutorialComplete
    {
        get { return TutorialManager.Instance.m_introTokenHuntRanking; }
    }

    public bool IsPassiveSpawnEnable
    {
        get { return m_enablePassiveSpawn; }
    }

    public bool IsActiveSpawnEnable
    {
        get { return m_enableActiveSpawn; }
    }

    public bool CanButtonDisplay
    {
        get
        {
            // The button needs the first intro flag plus either a running event or a pending
            // reward, so it stays visible after the end while a reward waits to be claimed.
            if (TutorialManager.Instance.m_introTokenHuntPhase1)
            {
                if (IsActive || IsRewardAvailable)
                    return true;
            }
            return false;
        }
    }

    public bool DisplayPromo
    {
        // The promo shows until the ranking intro flag is set, the same flag IsTutorialComplete
        // reads.
        get { return !TutorialManager.Instance.m_introTokenHuntRanking; }
    }

    public bool CanSpawnOtherAds
    {
        // False while the mini game's gameplay countdown runs, so other ads are held back during a
        // round.
        get { return !m_miniGame.m_gameplayTimer.CountDownStarted; }
    }

    public int GetLeaderboardRank
    {
        get
        {
            // The placeholder slots are not searched before the first successful fetch; -1 also
            // covers a player outside the top 50.
            if (!m_rankingInit)
            {
                Debug.LogWarning("Ranking is not initialized!!");
                return -1;
            }
            // Linear search in rank order, returning a 1-based place: a match at list index 4
            // gives 5.
            for (int i = 0; i < m_tokenHuntRankingMemberList.Count; i++)
            {
                if (CloudSaveManager.Instance.UserId == m_tokenHuntRankingMemberList[i].m_objId)
                {
                    return i + 1;
                }
            }
            return -1;
        }

    }

    public int GetPrevLeaderboardRank
    {
        get
        {
            // Same contract as GetLeaderboardRank, but gated on the previous-ranking flag and
            // searching the previous list.
            if (!m_prevRankingInit)
            {
                Debug.LogWarning("Previous Ranking is not initialized!!");
                return -1;
            }
            for (int i = 0; i < m_tokenHuntPrevRankingMemberList.Count; i++)
            {
                if (CloudSaveManager.Instance.UserId == m_tokenHuntPrevRankingMemberList[i].m_objId)
                {
                    return i + 1;
                }
            }
            return -1;
        }
    }
    #endregion PROPERTY GETTER

    protected override void InitManager()
    {
        // The placeholder slots have to exist before any ranking fetch, because both ranking
        // routines only fill slots that already exist, by index.
        PopulateTokenHuntRankingMember();
        PopulateTokenHuntPrevRankingMember();
        // Starts the whole event flow as a coroutine; this method returns before any server answer
        // arrives.
        StartCoroutine(StartLiveOpsEvent());

        SaveSystem.RegisterSaveKey("LOP_TOKEN_HUNT_KEY", this);
    }

    protected override void StartManager()
    {
    }

    private void PopulateTokenHuntRankingMember()
    {
        // Runs only on an empty list, so a repeat call cannot grow it past TopRankingCount.
        if (m_tokenHuntRankingMemberList.Count == 0)
        {
            for (int i = 0; i < TopRankingCount; i++)
            {
                TokenHuntRankingMember rankingMember = new TokenHuntRankingMember();
                m_tokenHuntRankingMemberList.Add(rankingMember);
            }
        }
    }

    private void PopulateTokenHuntPrevRankingMember()
    {
        if (m_tokenHuntPrevRankingMemberList.Count == 0)
        {
            for (int i = 0; i < TopRankingCount; i++)
            {
                TokenHuntRankingMember prevRankingMember = new TokenHuntRankingMember();
                m_tokenHuntPrevRankingMemberList.Add(prevRankingMember);
            }
        }
    }

    public void OnStartGame()
    {
        if (TutorialManager.Instance.m_introTokenHuntPhase1)
        {
            // Spawning turns on only when both the first intro flag and the spawning flag are set;
            // otherwise the flags keep their current values.
            if (TutorialManager.Instance.m_spawningTheBulby)
            {
                m_enableActiveSpawn = true;
                m_enablePassiveSpawn = true;
            }
        }

        // Emptying the queue while the ranking intro is unfinished makes the next queue-reading
        // GetNextSpawnType call build a fresh queue.
        if (!IsTutorialComplete)
            m_bulbySpawnQueue.Clear();

        //Start the game
        if (IsPlayable)
        {
            // With the event and rewards already loaded, the mini game starts at once.
            m_miniGame.StartGame();
        }
        else
        {
            // The start is deferred until StartLiveOpsEvent invokes this handler after the reward
            // list loads.
            m_onGamePlayable = m_miniGame.StartGame;
        }
    }

    #region PROPERTY GETTER
    public bool NeedsLogin
    {
        // True for a null or empty user id; the startup flow then stops before any per-user call.
        get { return string.IsNullOrEmpty(CloudSaveManager.Instance.UserId); }
    }

    public bool IsRewardListPopulated
    {
        // Checks only that at least one reward item was loaded; IsPlayable also needs a retrieved
        // event.
        get { return m_tokenHuntRewardItemList.Count > 0; }
    }

    public bool IsActive
    {
        // A result of 0 or more keeps the event active up to and including the end instant; before
        // an event loads, m_endDate holds the DateTime default and this is false.
        get { return m_endDate.CompareTo(TimeManager.Instance.ServerUtcTime) >= 0; }
    }

    public int RemainingDay
    {
        get
        {
            TimeSpan remainingTimeSpan = m_endDate - TimeManager.Instance.ServerUtcTime;
            // The cast truncates toward zero, so 2 days 20 hours gives 2; once the end has passed,
            // the negative count is clamped to 0.
            int totalDays = (int)remainingTimeSpan.TotalDays;
            if (totalDays < 0)
            {
                totalDays = 0;
            }
            return totalDays;
        }
    }

    public string RemainingTimeTxtFormat
    {
        get
        {
            TimeSpan remainingTimeSpan = m_endDate - TimeManager.Instance.ServerUtcTime;
            // Under one day the text shows two-digit hours, minutes and seconds, so 5 h 7 min 3 s
            // gives "05:07:03" after the localized label; otherwise it shows days and hours with
            // localized unit words.
            if (remainingTimeSpan.TotalDays < 1)
                return string.Format("{0}: {1}:{2}:{3}",
                    Language.Get("ui_text_timeleft"),
                    remainingTimeSpan.Hours.ToString("00"), remainingTimeSpan.Minutes.ToString("00"), remainingTimeSpan.Seconds.ToString("00"));
            return string.Format("{0}: {1} {2} {3} {4}",
                Language.Get("ui_text_timeleft"),
                remainingTimeSpan.Days, Language.Get("ui_text_day"), remainingTimeSpan.Hours, Language.Get("ui_text_hour"));
        }
    }

    public TimeSpan RemainingTimeSpan
    {
        get { return m_endDate - TimeManager.Instance.ServerUtcTime; }
    }

    public bool IsPlayable
    {
        // Both the retrieved event and a non-empty reward list are required; StartLiveOpsEvent
        // loops until this holds.
        get { return m_retrieveEvent && m_tokenHuntRewardItemList.Count > 0; }
    }

    public bool CanTutorial
    {
        get { return IsPlayable && IsActive; }
    }

    public bool CompleteInit { get { return m_completeInit; } }

    public bool IsServerCallComplete
    {
        get
        {
            // Zero means no tracked call is marked running; the previous-ranking routine never
            // registers, so it does not affect this.
            if (m_serverInstanceCount == 0)
                return true;
            return false;
        }
    }

    public bool EventOff { get { return m_isEventOff; } }

    /// <summary>
    /// Fixed size of both ranking lists; extra leaderboard entries past this count are dropped when
    /// the lists are filled.
    /// </summary>
    public int TopRankingCount { get { return 50; } }
    #endregion PROPERTY GETTER

    public IEnumerator InitEventStatus(string eventCode)
    {
        //Initialization
        if (!NetworkUtils.IsConnectionReachable())
        {
            m_retrieveEvent = false;
            Debug.Log("[EVENT_MANAGER] Internet connection fail. Will not LiveOps events");
            yield break;
        }

        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("eventCode", eventCode);
        requestParams.Add("gameVersionCode", 87);
        Task<string> task = ParseCloud.CallFunctionAsync<string>("loadLiveOpsEvt", requestParams);
        // Polls one frame at a time for up to 10 seconds; CheckTaskSuccess then decides between a
        // finished task and a timeout.
        Timeout eventTimeout = TimeoutHelper.CreateTimeout(10.0f);
        while (!task.IsCompleted && !eventTimeout.HasReached)
        {
            yield return null;
        }

        if (ParseUtils.CheckTaskSuccess("loadLiveOpsEvt", task, eventTimeout))
        {
            // The function answers with either a status string or JSON. "2000" marks the event
            // switched off, which ends all retries. "2002" leaves EventOff false, so the startup
            // flow keeps retrying.
            if (task.Result == "2000")
            {
                Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Event is deactivated!");
                m_retrieveEvent = false;
                m_isEventOff = true;
            }
            else if (task.Result == "2002")
            {
                Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> No event found!!");
                m_retrieveEvent = false;
            }
            else
            {
                // Any other answer is read as a JSON object whose objectId, eventCode, startDate
                // and endDate keys are all indexed directly; a missing key throws
                // KeyNotFoundException here.
                var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
                m_eventId = result["objectId"].ToString();
                m_eventCode = result["eventCode"].ToString();
                m_startDate = ParseUtils.ToDateTime(result["startDate"]);
                m_endDate = ParseUtils.ToDateTime(result["endDate"]);
                Debug.Log("EVENT ID: " + m_eventId);
                m_retrieveEvent = true;
            }
        }
        else
        {
            // A failed or timed-out task counts as not retrieved, and EventOff is left unchanged.
            m_retrieveEvent = false;
        }
    }

    public bool IsThisServerCallInstanceStillRunning(string funcName)
    {
        // True only while a call under that name is registered and not yet removed; unknown names
        // give false.
        if (m_serverInstanceDict.ContainsKey(funcName))
        {
            return m_serverInstanceDict[funcName];
        }
        return false;
    }

    bool AddServerCallInstance(string functionName)
    {
        if (m_serverInstanceDict.ContainsKey(functionName))
        {
            // A name already marked running is refused. Routines that check this result stop
            // without calling their callback, so that caller never hears back.
            if (m_serverInstanceDict[functionName])
            {
                Debug.LogWarning(functionName + " still running!!!");
                return false;
            }
            else
            {
                m_serverInstanceDict[functionName] = true;
                m_serverInstanceCount++;
                return true;
            }
        }
        else
        {
            // First use of a name adds its entry as running and counts it.
            m_serverInstanceDict.Add(functionName, true);
            m_serverInstanceCount++;
            return true;
        }
    }

    void RemoveServerCallInstance(string functionName)
    {
        if (m_serverInstanceDict.ContainsKey(functionName))
        {
            m_serverInstanceDict[functionName] = false;
            // The count is clamped at zero, so an unmatched removal cannot leave it negative,
            // where IsServerCallComplete would stay false.
            m_serverInstanceCount--;
            if (m_serverInstanceCount < 0)
            {
                m_serverInstanceCount = 0;
            }
        }
        else
        {
            Debug.LogWarning(functionName + " call not found!!");
        }
    }

    /// <summary>
    /// This and the following public wrappers each start the matching coroutine and forward its
    /// bool to the callback, allowing a null callback.
    /// </summary>
    public void GetTokenHuntRewardData(Callback<bool> completeCallback)
    {
        StartCoroutine(GetTokenHuntRewardDataRoutine((bool result) =>
        {
            if (completeCallback != null)
                completeCallback(result);
        }));
    }

    public void GetTokenHuntMemberData(Callback<bool> completeCallback)
    {
        StartCoroutine(GetTokenHuntMemberDataRoutine((bool result) =>
        {
            if (completeCallback != null)
                completeCallback(result);
        }));
    }

    public void GetTokenHuntResult(Callback<bool> completeCallback)
    {
        StartCoroutine(GetTokenHuntResultRoutine((bool result) =>
        {
            if (completeCallback != null)
                completeCallback(result);
        }));
    }

    public void ClaimTokenHuntReward(Callback<bool> completeCallback)
    {
        StartCoroutine(ClaimTokenHuntRewardRoutine((bool result) =>
        {
            if (completeCallback != null)
                completeCallback(result);
        }));
    }

    public void UploadTokenHuntScore(int totalScore, Callback<bool> completeCallback)
    {
        StartCoroutine(UploadTokenHuntScoreRoutine(totalScore, (bool result) =>
        {
            if (completeCallback != null)
                completeCallback(result);
        }));
    }

    public void GetTokenHuntRanking(Callback<bool> completeCallback)
    {
        StartCoroutine(GetTokenHuntRankingRoutine((bool result) =>
        {
            if (completeCallback != null)
                completeCallback(result);
        }));
    }

    public void GetPrevTokenHuntRanking(Callback<bool> completeCallback)
    {
        // After one successful fetch, later calls report true at once from the cached lists; a
        // failed fetch leaves the flag false, so the next call fetches again.
        if (!m_prevRankingInit)
        {
            StartCoroutine(GetPrevTokenHuntRankingRoutine((bool result) =>
            {
                if (completeCallback != null)
                    completeCallback(result);
            }));
        }
        else
        {
            if (completeCallback != null)
                completeCallback(true);
        }
    }

    //-----EVENT FLOW SEQUENCE-----
    private IEnumerator StartLiveOpsEvent()
    {
        //GET EVENT STATUS FIRST
        yield return StartCoroutine(InitEventStatus("LOP_TOKEN_HUNT")); //loadLiveOpsEvt

        // When the server says the event is switched off, the flow ends here, but m_completeInit
        // is still set so anything waiting on CompleteInit proceeds.
        if (EventOff)
        {
            Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Event shut down!!");
            m_completeInit = true;
            yield break;
        }

        // Retries every two minutes. m_completeInit is set on the first failure so waiting code
        // goes on without the event. A switched-off answer during a retry ends the flow with no
        // further steps.
        while (!m_retrieveEvent)
        {
            Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Fail to retrive event!!");
            m_completeInit = true;
            yield return new WaitForSeconds(2 * 60);
            Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Retry to retrieve liveops event!!");

            yield return StartCoroutine(InitEventStatus("LOP_TOKEN_HUNT"));

            if (EventOff)
            {
                Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Event shut down!!");
                yield break;
            }
        }

        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> EVENT RETRIEVED: " + m_eventId);

        //GET REWARD DATA
        yield return StartCoroutine(GetTokenHuntRewardDataRoutine());//getTokenHuntRewardData

        // Reward data is retried every 10 seconds until IsPlayable holds; the earlier call's
        // result is not needed because IsPlayable is read directly.
        while (!IsPlayable)
        {
            m_completeInit = true;

            yield return new WaitForSeconds(10.0f);
            Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Retry to retrieve reward data list!!");
            yield return StartCoroutine(GetTokenHuntRewardDataRoutine());//getTokenHuntRewardData
        }

        // Runs a start that OnStartGame deferred while the event was not yet playable.
        if (m_onGamePlayable != null)
            m_onGamePlayable();

        // Without a user id the event stays playable, but no result, member data or end-time watch
        // is set up.
        if (NeedsLogin)
        {
            m_completeInit = true;
            Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> UserId not found!! Need to sync account to access the feature");
            yield break;
        }

        // The result is fetched before member data, and both callbacks are empty, so failures here
        // do not stop the flow.
        yield return StartCoroutine(GetTokenHuntResultRoutine((bool result) =>
        {
        }));//getTokenHuntResult

        yield return StartCoroutine(GetTokenHuntMemberDataRoutine((bool result) =>
        {
        }));//getTokenHuntMemberData

        //START CHECKING END TIME
        if (IsActive)
        {
            // The end-time watch starts only if the event is still running once every step before
            // it has finished.
            StartCoroutine(CheckForEndTimeRoutine());
        }

        // Reached only after every step, including the awaited result and member calls.
        m_completeInit = true;
    }

    private IEnumerator CheckForEndTimeRoutine()
    {
        TimeSpan remainingTimeSpan = m_endDate - TimeManager.Instance.ServerUtcTime;
        // Remaining seconds are clamped at 0, so an already-ended event waits only the extra
        // second.
        float remainingTime = (float)remainingTimeSpan.TotalSeconds;
        if (remainingTime < 0)
        {
            remainingTime = 0;
        }

        //Wait for counting to complete first
        yield return new WaitForSeconds(remainingTime + 1.0f);

        // One second past the end the final result is requested; the two locals let the coroutine
        // wait for the callback, because GetTokenHuntResult returns at once.
        bool success = false;
        bool retrieveResult = false;
        GetTokenHuntResult((bool result) =>
        {
            success = result;
            retrieveResult = true;
        });
        while (!retrieveResult)
        {
            yield return null;
        }
        if (!success)
        {
            // On failure the routine restarts itself. The end is now past, so each retry waits
            // about one second and repeats until the result arrives.
            StartCoroutine(CheckForEndTimeRoutine());
        }
    }

    private IEnumerator GetTokenHuntRewardDataRoutine(Callback<bool> completeCallback = null)
    {
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> GET RANK REWARD DATA...");
        // A second overlapping fetch is refused here, and its callback is never called.
        if (!AddServerCallInstance("GetTokenHuntRewardDataRoutine"))
            yield break;

        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("eventId", m_eventId);
        requestParams.Add("gameVersion", 87);
        Task<string> task = ParseCloud.CallFunctionAsync<string>("getTokenHuntRewardData", requestParams);
        Timeout timeout = TimeoutHelper.CreateTimeout(30.0f);
        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("getTokenHuntRewardData", task, timeout);
        if (!success)
        {
            Debug.LogWarning("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Fail to get Token Hunt Reward Data!!");
            RemoveServerCallInstance("GetTokenHuntRewardDataRoutine");

            if (completeCallback != null)
                completeCallback(false);
            yield break;
        }

        // The answer is a JSON array with one object per reward item; an empty array counts as
        // failure, and the old list is kept.
        var result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
        if (result.Count == 0)
        {
            Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> No reward");
            RemoveServerCallInstance("GetTokenHuntRewardDataRoutine");

            if (completeCallback != null)
                completeCallback(false);
            yield break;
        }

        // The list is cleared only after a non-empty answer, so a failed or empty fetch leaves the
        // earlier rewards and IsPlayable unchanged.
        m_tokenHuntRewardItemList.Clear();
        for (int i = 0; i < result.Count; i++)
        {
            TokenHuntRewardItem rewardItem = new TokenHuntRewardItem(result[i]);
            m_tokenHuntRewardItemList.Add(rewardItem);
        }
        // The callback runs before the instance is cleared, so inside it this name still reads as
        // running.
        if (completeCallback != null)
            completeCallback(true);
        RemoveServerCallInstance("GetTokenHuntRewardDataRoutine");
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> GET RANK REWARD DATA COMPLETE!!!");
    }

    private IEnumerator GetTokenHuntMemberDataRoutine(Callback<bool> completeCallback = null)
    {
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> GET TOKEN HUNT MEMBER DATA...");
        if (!AddServerCallInstance("GetTokenHuntMemberDataRoutine"))
            yield break;

        Dictionary<string, object> requestParams = new Dictionary<string, object>
        {
            { "eventId", m_eventId },
            { "userId", CloudSaveManager.Instance.UserId }
        };
        Task<string> task = ParseCloud.CallFunctionAsync<string>("getTokenHuntMemberData", requestParams);
        Timeout timeout = TimeoutHelper.CreateTimeout(30.0f);
        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("getTokenHuntMemberData", task, timeout);
        if (!success)
        {
            Debug.LogWarning("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Fail to get Token Hunt Member Data!!");
            RemoveServerCallInstance("GetTokenHuntMemberDataRoutine");

            if (completeCallback != null)
            {
                completeCallback(false);
            }
            yield break;
        }

        var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);

        // The member object is updated in place from the JSON object, before the rank-up check
        // compares against it.
        m_myMember.UpdateData(result);
        if (completeCallback != null)
            completeCallback(true);
        // Runs after the callback, so a rank-up handler sees data the callback has already
        // processed.
        CheckIfPlayerRankUp();

        RemoveServerCallInstance("GetTokenHuntMemberDataRoutine");
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> GET TOKEN HUNT MEMBER DATA COMPLETE!!");
    }

    private IEnumerator UploadTokenHuntScoreRoutine(int score, Callback<bool> completeCallback = null)
    {
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> UPLOAD TOKEN SCORE....");
        // Unlike the reward, member and claim routines, this one continues even when the name is
        // already registered as running.
        AddServerCallInstance("UploadTokenScoreRoutine");

        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("score", score);
        requestParams.Add("eventId", m_eventId);
        requestParams.Add("eventCode", m_eventCode);
        requestParams.Add("userId", CloudSaveManager.Instance.UserId);
        // The parameters pass through SecureUtils.EncryptCloudCodeParams before the call, unlike
        // the other requests.
        Task<string> task = ParseCloud.CallFunctionAsync<string>("uploadTokenHuntScore", SecureUtils.EncryptCloudCodeParams(requestParams));
        Timeout timeout = TimeoutHelper.CreateTimeout(30.0f);
        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("uploadTokenScore", task, timeout);
        if (!success)
        {
            Debug.LogWarning("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Fail to upload Token Hunt Score!!");
            RemoveServerCallInstance("UploadTokenScoreRoutine");

            if (completeCallback != null)
            {
                completeCallback(false);
            }

            yield break;
        }

        // The status strings "2001" and "2000" report failure and leave member data untouched; any
        // other answer is parsed as the updated member object.
        if (task.Result == "2001" || task.Result == "2000")
        {
            Debug.LogWarning("Member data not found or event is off!");

            if (completeCallback != null)
                completeCallback(false);
        }
        else
        {
            var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
            m_myMember.UpdateData(result);

            if (completeCallback != null)
                completeCallback(true);

            CheckIfPlayerRankUp();
        }
        RemoveServerCallInstance("UploadTokenScoreRoutine");
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> UPLOAD TOKEN SCORE COMPLETE!!");
    }

    private IEnumerator GetTokenHuntResultRoutine(Callback<bool> completeCallback = null)
    {
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> GET EVENT RESULT....");
        // Continues whether or not the name was already registered, so overlapping result requests
        // each run to the end.
        AddServerCallInstance("GetTokenHuntResultRoutine");

        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("userId", CloudSaveManager.Instance.UserId);
        requestParams.Add("gameVersion", 87);
        Task<string> task = ParseCloud.CallFunctionAsync<string>("getTokenHuntResult", requestParams);
        Timeout timeout = TimeoutHelper.CreateTimeout(30.0f);
        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("getTokenHuntResult", task, timeout);
        if (!success)
        {
            Debug.LogWarning("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Fail to get token hunt result!!");
            RemoveServerCallInstance("GetTokenHuntResultRoutine");

            if (completeCallback != null)
            {
                completeCallback(false);
            }
            yield break;
        }

        var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
        // The whole result object is replaced, so fields from an earlier result are not carried
        // over.
        m_tokenHuntResult = new TokenHuntResultData(result);
        Debug.Log("Rank ID: " + m_tokenHuntResult.m_rankId);
        Debug.Log("COMPLETE EVENT ID: " + m_tokenHuntResult.m_completedEventId);

        // The event fires before the callback, and only when the new result has a claimable
        // reward.
        if (IsRewardAvailable && m_onResultAvailable != null)
        {
            m_onResultAvailable();
        }

        if (completeCallback != null)
            completeCallback(true);

        RemoveServerCallInstance("GetTokenHuntResultRoutine");
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> GET EVENT RESULT COMPLETE!!");
    }

    private IEnumerator ClaimTokenHuntRewardRoutine(Callback<bool> completeCallback = null)
    {
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> CLAIM REWARD....");
        if (!AddServerCallInstance("ClaimTokenHuntRewardRoutine"))
            yield break;

        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("userId", CloudSaveManager.Instance.UserId);
        // Needs m_tokenHuntResult to be set, which takes a successful result fetch before any
        // claim.
        requestParams.Add("eventId", m_tokenHuntResult.m_completedEventId);
        requestParams.Add("gameVersion", 87);
        Task<string> task = ParseCloud.CallFunctionAsync<string>("claimTokenHuntRewards", requestParams);
        Timeout timeout = TimeoutHelper.CreateTimeout(30.0f);
        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("claimTokenHuntRewards", task, timeout);
        if (!success)
        {
            Debug.LogWarning("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Fail to upload claim reward!!");
            RemoveServerCallInstance("ClaimTokenHuntRewardRoutine");

            if (completeCallback != null)
            {
                completeCallback(false);
            }
            yield break;
        }

        // "2001" is a failure; "true" is a success with no reward data; anything else is parsed as
        // a reward object that updates the stored result's reward item.
        if (task.Result == "2001")
        {
            Debug.LogWarning("Invalid userId or eventId!!");
            if (completeCallback != null)
                completeCallback(false);
        }
        else if (task.Result == "true")
        {
            if (completeCallback != null)
                completeCallback(true);
        }
        else
        {
            var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);

            m_tokenHuntResult.UpdateResultRewardItem(result);

            if (completeCallback != null)
                completeCallback(true);
        }


        RemoveServerCallInstance("ClaimTokenHuntRewardRoutine");
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> CLAIM REWARD COMPLETE!!!");
    }

    private IEnumerator GetTokenHuntRankingRoutine(Callback<bool> completeCallback = null)
    {
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> GET EVENT RANKING....");
        // Registration is not checked here, so a second overlapping ranking request still runs.
        AddServerCallInstance("GetTokenHuntRankingRoutine");

        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("eventId", m_eventId);
        Task<string> task = ParseCloud.CallFunctionAsync<string>("getTokenHuntRanking", requestParams);
        Timeout timeout = TimeoutHelper.CreateTimeout(30.0f);
        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("getTokenHuntRanking", task, timeout);
        if (!success)
        {
            Debug.LogWarning("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> Fail to get token hunt ranking!!");
            RemoveServerCallInstance("GetTokenHuntRankingRoutine");

            if (completeCallback != null)
            {
                completeCallback(false);
            }
            yield break;
        }

        // Set once a successful answer arrives, before the entries are copied in.
        m_rankingInit = true;
        var result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
        // Slots are filled by index from the answer and trailing slots are reset: a 30-entry
        // answer fills slots 0 to 29 and resets 30 to 49, and entries past 50 are ignored.
        for (int i = 0; i < m_tokenHuntRankingMemberList.Count; i++)
        {
            if (i < result.Count)
            {
                m_tokenHuntRankingMemberList[i].InsertInfo(result[i]);
            }
            else
            {
                m_tokenHuntRankingMemberList[i].Reset();
            }
        }

        if (completeCallback != null)
            completeCallback(true);

        RemoveServerCallInstance("GetTokenHuntRankingRoutine");
        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> GET EVENT RANKING COMPLETE!");
    }

    private IEnumerator GetPrevTokenHuntRankingRoutine(Callback<bool> completeCallback = null)
    {
        // This routine is not registered as a server call instance, so IsServerCallComplete does
        // not wait for it and overlapping calls are not refused.
        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("eventCode", m_eventCode);

        Task<string> task = ParseCloud.CallFunctionAsync<string>("getPrevTokenHuntRanking", requestParams);
        Timeout timeout = TimeoutHelper.CreateTimeout(30.0f);
        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("getPrevTokenHuntRanking", task, timeout);
        if (!success)
        {
            Debug.LogWarning("<color=red>[LIVE_OPS_TOKEN_HUNT]</color> Fail to get previous token hunt ranking!!");
            if (completeCallback != null)
            {
                completeCallback(false);
            }
            yield break;
        }

        m_prevRankingInit = true;

        var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
        // The "rank" field holds a nested array; it is turned back into a string and deserialized
        // a second time into entry objects.
        var rankResult = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result["rank"].ToString());

        // Dates here go through Convert.ToDateTime, while InitEventStatus uses
        // ParseUtils.ToDateTime for the current event.
        m_prevTokenHuntStartDate = Convert.ToDateTime(result["startDate"]);
        m_prevTokenHuntEndDate = Convert.ToDateTime(result["endDate"]);
        // The previous event's token count is written onto the shared member object.
        m_myMember.m_prevTokenHuntToken = Convert.ToInt32(result["token"]);

        for (int i = 0; i < m_tokenHuntPrevRankingMemberList.Count; i++)
        {
            if (i < rankResult.Count)
            {
                m_tokenHuntPrevRankingMemberList[i].InsertInfo(rankResult[i]);
            }
            else
            {
                m_tokenHuntPrevRankingMemberList[i].Reset();
            }
        }

        if (completeCallback != null)
            completeCallback(true);

        Debug.Log("<color=green>[LIVE_OPS_TOKEN_HUNT]</color> GET EVENT PREVIOUS RANKING COMPLETE!");
    }

    public int GetRankingTokenRequirement
    {
        get { return 1; }
    }

    public int BonusPerTapUsingGem
    {
        get
        {
            // Gem bonus tiers by collected-token rank: 5 by default, 10 for ranks 51 to 100, and
            // 20 for exactly 101; rank 75 gives 10 per tap.
            int bonus = 5;
            int rank = m_myMember.m_tokenCollectedRank;
            if (rank > 50 && rank <= 100)
                bonus = 10;
            else if (rank == 101)
                bonus = 20;
            return bonus;
        }
    }

    public int BonusTapGemCost
    {
        get
        {
            // Cost tiers mirror the bonus tiers, 20, 40 and 80 gems, so each tier costs 4 gems per
            // point of multiplier.
            int cost = 20;
            int rank = m_myMember.m_tokenCollectedRank;
            if (rank > 50 && rank <= 100)
                cost = 40;
            else if (rank == 101)
                cost = 80;
            return cost;
        }
    }

    public int BonusPerTapWatchAd
    {
        // Multiplier applied by WatchAdsForBulbyBonus after a successful ad.
        get { return 2; }
    }

    int BonusTapAdsChance
    {
        // Threshold read by GetBonusType; draws above it pick the gem offer.
        get { return 70; }
    }

    int BonusTapGemChance
    {
        get { return 30; }
    }

    public string GetPerTapBonusDescGemTxtFormat
    {
        get
        {
            // The number is followed by six spaces before being placed into the localized
            // template, which also gets "LiveOpsTokenHunt" as its second argument.
            string bonusTap = BonusPerTapUsingGem + "      ";
            return string.Format(Language.Get("ui_bulbyads_desc", "LiveOpsTokenHunt"), bonusTap);
        }
    }

    public string GetPerTapBonusDescWatchAdTxtFormat
    {
        get
        {
            string bonusTap = BonusPerTapWatchAd + "      ";
            return string.Format(Language.Get("ui_bulbyads_desc", "LiveOpsTokenHunt"), bonusTap);
        }
    }

    public BigNumber GetBulbyStardust
    {
        get
        {
            // Three quarters of the gold from a normal monster at the player's current stage.
            BigNumber stardust = CalculationSystem.CalculateMonsterGold(PlayerManager.Instance.Stage, MONSTER_TYPE.Normal) * 0.75f;
            return stardust;
        }
    }

    #region PLAYER COLLECT TOKEN HUNT
    public void CheckIfPlayerRankUp()
    {
        // The first call only records the current rank id, so a rank-up cannot fire before a
        // baseline exists.
        if (m_previousRankId == -1)
        {
            //INIT
            m_previousRankId = m_myMember.m_rankId;
        }
        else if (m_previousRankId < m_myMember.m_rankId)
        {
            //RANK UP
            m_previousRankId = m_myMember.m_rankId;
            // A larger rank id counts as a rank-up; a smaller one is only recorded, with no event.
            if (m_onPlayerRankUp != null)
                m_onPlayerRankUp();
        }
        else if (m_previousRankId > m_myMember.m_rankId)
        {
            //RANK DOWN
            m_previousRankId = m_myMember.m_rankId;
        }
    }

    public bool GetNextSpawnType()
    {
        bool value = false;

        // The first two calls return false and never touch the queue.
        if (m_spawnCount < 2)
        {
            m_spawnCount += 1;
            return value;
        }

        // After that the index moves forward first and wraps past the end. With an empty queue,
        // index 1 exceeds Count - 1 = -1, so a queue is built and slot 0 is returned.
        m_spawnQueueIndex += 1;
        m_spawnCount += 1;
        if (m_spawnQueueIndex > m_bulbySpawnQueue.Count - 1)
        {
            m_spawnQueueIndex = 0;
            GenerateSpawnQueue();
        }
        // Each built queue serves six calls: slot 0 when it is built, then slots 1 to 5, before
        // the next wrap rebuilds it.
        value = m_bulbySpawnQueue[m_spawnQueueIndex];
        return value;
    }

    private void GenerateSpawnQueue()
    {
        // The queue is rebuilt from scratch, with all six slots false and a pool of free indices 0
        // to 5.
        m_bulbySpawnQueue.Clear();
        List<int> availableIndex = new List<int>();

        int bulbyCount = 2;

        for (int i = 0; i < MAX_SPAWN_QUEUE_COUNT; i++)
        {
            m_bulbySpawnQueue.Add(false);
            availableIndex.Add(i);
        }

        for (int i = 0; i < bulbyCount; i++)
        {
            // The integer Random.Range excludes its upper bound and starts at 1, so pool position
            // 0 (slot 0) is never picked. Removing each pick means the two true slots always
            // differ.
            int randIndex = UnityEngine.Random.Range(1, availableIndex.Count);
            m_bulbySpawnQueue[availableIndex[randIndex]] = true;
            availableIndex.RemoveAt(randIndex);
        }

        // The new queue is saved at once so a restart resumes the same order.
        SaveSystem.SaveGame(false);
    }

    BONUS_TYPE GetBonusType()
    {
        // Draws 0 to 99; values 71 to 99 choose Gem, so the gem offer comes up 29 times in 100 and
        // the ad offer 71.
        int chance = UnityEngine.Random.Range(0, 100);
        if (chance > BonusTapAdsChance)
        {
            return BONUS_TYPE.Gem;
        }
        return BONUS_TYPE.WatchAd;
    }

    public void SpawnBonusPopUp()
    {
        BONUS_TYPE bonusType = GetBonusType();
        // The pop-up is stacked, and the matching analytics call is sent for whichever offer was
        // shown.
        ManagerBase<StageManagerUI>.Instance.DisplayTokenHuntBonusPopUp(bonusType, StageManagerUI.POP_STYLE.Stack);

        if (bonusType == BONUS_TYPE.Gem)
            ManagerBase<AnalyticsManager>.Instance.TokenHuntBulbyBoostGemPopUp();
        else if (bonusType == BONUS_TYPE.WatchAd)
            ManagerBase<AnalyticsManager>.Instance.TokenHuntBulbyBoostAdPopUp();
    }

    public void WatchAdsForBulbyBonus()
    {
        // Only a successful ad sets the multiplier and marks the bonus prompted; a failed ad
        // leaves both unchanged.
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.BULBY_TAP_BOOST, (bool success) =>
        {
            if (success)
            {
                //Tap Bonus
                m_miniGame.SetScoreMultiplier(BonusPerTapWatchAd);
                m_miniGame.m_promptedBonus = true;
                ManagerBase<AnalyticsManager>.Instance.TokenHuntBulbyBoostAdWatched();
            }
        }
        );
    }

    public void CancelForBulbyBonus()
    {
        // Marks the prompt as handled without changing the multiplier.
        m_miniGame.m_promptedBonus = true;
    }

    public void PurchaseBulbyBonus()
    {
        if (PlayerManager.Instance.m_gem < BonusTapGemCost)
        {
            // The gem count is truncated to int before subtraction: cost 20 with 12 gems shows a
            // shortfall of 8.
            int requiredGem = BonusTapGemCost - (int)PlayerManager.Instance.m_gem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(requiredGem, StageManagerUI.POP_STYLE.Stack);
        }
        else
        {
            // Gems are taken by adding a negative amount, and only then is the multiplier applied
            // and the prompt marked handled.
            ManagerBase<PlayerManager>.Instance.AddGems(-BonusTapGemCost, true);
            m_miniGame.SetScoreMultiplier(BonusPerTapUsingGem);
            m_miniGame.m_promptedBonus = true;
            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.Diamond, BonusTapGemCost, "LiveOpsTokenHunt", "BulbyBoost");
            ManagerBase<AnalyticsManager>.Instance.TokenHuntBulbyBoostGemPaid();
        }
    }
    #endregion PLAYER COLLECT TOKEN HUNT

    #region DATA MANAGEMENT
    public void LoadDefaultData()
    {
        // Resets only the counters; the queue and the mini game state are left as they are.
        m_spawnQueueIndex = 0;
        m_spawnCount = 0;
    }

    public string GetSaveGameData()
    {
        // Saves the event id, spawn counters, queue and the mini game's charge and notify state;
        // the queue list is passed by reference and serialized at once.
        LiveOpsTokenHuntSaveManager dataClass = new LiveOpsTokenHuntSaveManager
        {
            m_eventId = m_eventId,
            m_spawnQueueIndex = m_spawnQueueIndex,
            m_spawnCount = m_spawnCount,
            m_bulbySpawnQueue = m_bulbySpawnQueue,
            m_chargeProgress = m_miniGame.ChargeProgress,
            m_isNotifySet = m_miniGame.m_isNotifySet
        };
        string dataString = JsonConvert.SerializeObject(dataClass);
        return dataString;
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        // The saved event id is restored onto the mini game, while m_eventId itself comes only
        // from the server.
        LiveOpsTokenHuntSaveManager dataClass = JsonConvert.DeserializeObject<LiveOpsTokenHuntSaveManager>(dataString);
        m_spawnQueueIndex = dataClass.m_spawnQueueIndex;
        m_spawnCount = dataClass.m_spawnCount;
        m_miniGame.ChargeProgress = dataClass.m_chargeProgress;

        m_miniGame.m_eventId = dataClass.m_eventId;
        m_miniGame.m_isNotifySet = dataClass.m_isNotifySet;

        // Entries are copied into the existing list rather than replacing it, so code holding a
        // reference to the queue sees the loaded values.
        m_bulbySpawnQueue.Clear();
        for (int i = 0; i < dataClass.m_bulbySpawnQueue.Count; i++)
        {
            m_bulbySpawnQueue.Add(dataClass.m_bulbySpawnQueue[i]);
        }
    }
    #endregion DATA MANAGEMENT
}
