/*
 * Estimates current server UTC time by anchoring a server timestamp to Time.realtimeSinceStartup
 * and adding the real time elapsed since then. SyncServerTime starts a coroutine that calls a
 * Parse cloud function, waits for it or for a timeout, then resets the anchor and raises
 * OnServerTimeSynced. Retries come from the ServerUtcTime getter while unsynced, from a check
 * every 120 seconds, and from a resume after a pause of more than 60 seconds. isGettingServerTime
 * stops overlapping requests. Saving stores the current estimate, and loading uses it as the
 * anchor until a sync succeeds.
 */
using System;
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using Parse;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

public class TimeManager : MonoSingleton<TimeManager>, ISaveGameDataHandler
{

    public event Action OnServerTimeSynced;
    public event Action OnApplicationResume;

    public bool IsServerTimeSync { get; private set; }

    private float timeOffset;
    private bool isGettingServerTime = false;
    private DateTime? applicationPauseTime = null;
    /// <summary>
    /// Until a sync or a load, the anchor is device UTC at construction with timeOffset 0.
    /// </summary>
    private DateTime _serverUtcTime = DateTime.UtcNow;

    public DateTime ServerUtcTime {
        get {
            if (!IsServerTimeSync) {
                SyncServerTime();
            }
            // Example: the anchor is 12:00:00 set at realtimeSinceStartup 100; read at 130, this
            // returns 12:00:30. The estimate is returned even while unsynced.
            return _serverUtcTime.AddSeconds(Time.realtimeSinceStartup - timeOffset);
        }
    }

    protected override void init()
    {
        base.init();
        SaveSystem.RegisterSaveKey("TIME_KEY", this);
    }

    // Use this for initialization
    void Start()
    {
        SyncServerTime();
        InvokeRepeating("CheckServerTimeSynced", 120f, 120f);
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // A resume with no recorded pause counts as zero elapsed time, so it does not sync.
            if (applicationPauseTime == null)
            {
                applicationPauseTime = DateTime.UtcNow;
            }

            if (DateTime.UtcNow.Subtract((DateTime)applicationPauseTime).TotalSeconds > 60)
            {
                SyncServerTime();
            }

            if(OnApplicationResume != null)
            {
                OnApplicationResume();
            }
        }
        else
        {
            applicationPauseTime = DateTime.UtcNow;
        }
    }

    public void SyncServerTime()
    {
        // A request already in flight returns early, before the sync flag is cleared.
        if (isGettingServerTime)
        {
            return;
        }

        // Cleared before the reachability check, so an offline call stays unsynced and a later
        // check retries.
        IsServerTimeSync = false;

        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        StartCoroutine(GetServerUtcTimeCoroutine());
    }

    private IEnumerator CheckConnection()
    {
        // Polls every frame until synced, starting a sync whenever the device is reachable and
        // idle.
        while (!IsServerTimeSync)
        {
            if(Application.internetReachability != NetworkReachability.NotReachable && !isGettingServerTime)
            {
                SyncServerTime();
            }
            yield return null;
        }
    }

    private IEnumerator GetServerUtcTimeCoroutine()
    {
        Task<string> tsk = null;
        isGettingServerTime = true;
        try {
            tsk = ParseCloud.CallFunctionAsync<string>("getServerUtcDateTime",
                                                           new Dictionary<string, object>());
        } catch (Exception ex)
        {
            Debug.LogWarning("getServerUtcDateTime Error " + ex.Message);
            isGettingServerTime = false;
            // A throw while starting the call ends the coroutine with the guard cleared.
            yield break;
        }

        Timeout timeout = TimeoutHelper.CreateTimeout(30);

        while (!tsk.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        try
        {
            // On timeout, cancellation or fault nothing changes, and the flag stays false for the
            // 120-second retry.
            if (!timeout.HasReached && !tsk.IsCanceled && !tsk.IsFaulted)
            {
                // ToUniversalTime treats a parsed value of unspecified kind as local time.
                DateTime time = DateTime.Parse(tsk.Result).ToUniversalTime();
                _serverUtcTime = time;
                IsServerTimeSync = true;

                // Restarts elapsed time at zero for the new anchor.
                timeOffset = Time.realtimeSinceStartup;
                Debug.Log("[TIME_MANAGER] Server time sync");

                if (OnServerTimeSynced != null)
                {
                    OnServerTimeSynced();
                }
            }
        } catch (Exception ex)
        {
            Debug.LogWarning("getServerUtcDateTime Error " + ex.Message);
            isGettingServerTime = false;
            yield break;
        }

        
        isGettingServerTime = false;
    }

    private void CheckServerTimeSynced()
    {
        if (!IsServerTimeSync)
        {
            SyncServerTime();
        }
    }

    /// <summary>
    /// Get the server timestamp in local time zone
    /// </summary>
    /// <returns>The local time zone.</returns>
    public DateTime GetLocalTimeZone()
    {
        DateTime returnVal = DateTime.MinValue;
        if (IsServerTimeSync)
        {
            // The offset is taken at the server instant, so daylight saving time applies
            // correctly. Unsynced calls return DateTime.MinValue.
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(ServerUtcTime);
            returnVal = ServerUtcTime.Add(offset);
        }
        return returnVal;
    }

    public void LoadDefaultData()
    {

    }

    public string GetSaveGameData()
    {
        // Reading ServerUtcTime may itself start a sync when unsynced.
        return JsonConvert.SerializeObject(ServerUtcTime);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        _serverUtcTime = JsonConvert.DeserializeObject<DateTime>(dataString);
        // The loaded time becomes the anchor at the current real time, then a sync is requested to
        // replace it.
        timeOffset = Time.realtimeSinceStartup;

        SyncServerTime();
    }
}
