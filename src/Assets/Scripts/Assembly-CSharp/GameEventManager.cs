/*
 * Keeps a cache of server-defined timed events keyed by event code, fills it once at startup and
 * answers queries from it. When the singleton initialises it starts a coroutine that calls the
 * getActiveEvents cloud function, decrypts the returned list and adds each entry whose code is not
 * already cached. That coroutine then sets the loading-complete flag, whether the request
 * succeeded, failed or was skipped for lack of a connection. CheckEventIsActive evicts an entry
 * once its end date has passed on the server clock, while CheckEventStatus asks the server
 * directly and reports through a callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DateTime = System.DateTime;

public class GameEventManager : MonoSingleton<GameEventManager> 
{
    /// <summary>
    /// Set true whenever loading ends: offline, failed, timed out or succeeded. Anyone polling
    /// IsEventLoadingComplete therefore cannot tell an empty result from a failed one.
    /// </summary>
    private bool m_completeEventLoading = false;

    /// <summary>
    /// Keyed by Event.m_eventCode. The first event stored for a code is kept and later duplicates
    /// are dropped.
    /// </summary>
    private Dictionary<string, Event> m_activeEvents = new Dictionary<string, Event>();

    #region Properties

    public bool IsEventLoadingComplete { get { return m_completeEventLoading; } }

    #endregion
    #region Unity Methods

    protected override void init()
    {
        base.init();

        //Load Active Event
        LoadEvent();
    }

    #endregion
    #region Event Handler

    /// <summary>
    /// Does nothing once a load has completed; otherwise starts the request coroutine, which runs
    /// only while this component's GameObject is active.
    /// </summary>
    private void LoadEvent()
    {
        if(m_completeEventLoading)
        {
            return;
        }

        StartCoroutine(LoadActiveEventsAsync());
    }

    private IEnumerator LoadActiveEventsAsync()
    {
        // Offline: mark loading done with an empty cache so callers waiting on the flag are not
        // left blocked.
        if (!NetworkUtils.IsConnectionReachable())
        {
            m_completeEventLoading = true;
            
            Debug.Log("[EVENT_MANAGER] Internet connection fail. Will not load events");
            yield break;
        }

        Dictionary<string, object> requestParams = new Dictionary<string, object>();

        requestParams.Add("gameVersionCode", 87);

        var requestTask = Parse.ParseCloud.CallFunctionAsync<string>("getActiveEvents", requestParams);

        // Polls once per frame until the task completes or 10 seconds pass. A timeout does not
        // stop the task, and ParseUtils.CheckTaskSuccess receives the timeout when judging the
        // outcome.
        Timeout timeout = TimeoutHelper.CreateTimeout(10f);

        while (!requestTask.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        if (ParseUtils.CheckTaskSuccess("getActiveEvents", requestTask, timeout))
        {
            List<JsonObject> DEBUG__rawResponse = SecureUtils.DecryptParseObjectList(requestTask.Result);

            Debug.Log("[EVENT_MANAGER] //--- LIST OF EVENTS ---//");
            // Each decrypted JSON object becomes an Event, and AddNewEvent skips codes already
            // present.
            for (int i = 0; i < DEBUG__rawResponse.Count; i++)
            {
                AddNewEvent(new Event(DEBUG__rawResponse[i]));
            }
        }
        

        // Reached after both a successful and a failed request.
        m_completeEventLoading = true;
    }

    private void AddNewEvent(Event newEvent)
    {
        if (m_activeEvents.ContainsKey(newEvent.m_eventCode))
        {
            //Do not add if same event code exist
            return;
        }

        Debug.Log("[EVENT_MANAGER] EventAdded: " + newEvent.m_eventCode);
        m_activeEvents.Add(newEvent.m_eventCode, newEvent);
    }

    private void RemoveActiveEvent(string eventCode)
    {
        if (m_activeEvents.ContainsKey(eventCode))
        {
            m_activeEvents.Remove(eventCode);
        }
        else
        {
            Debug.LogWarning("[EVENT_MANAGER] " + eventCode + " do not exist");
        }
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Returns a cached event even after its end date has passed, because only CheckEventIsActive
    /// prunes. An unknown code logs a warning and returns null.
    /// </summary>
    public Event GetEvent(string eventCode)
    {
        if (m_activeEvents.ContainsKey(eventCode))
        {
            return m_activeEvents[eventCode];
        }

        Debug.LogWarning("[EVENT_MANAGER] " + eventCode + " do not exist");
        return null;
    }

    /// <summary>
    /// Active means the end date is at or after the current server UTC time. An expired entry is
    /// removed here, so afterwards GetEvent returns null for that code and
    /// CheckEventIsActiveBeforeGracePeriod returns false.
    /// </summary>
    public bool CheckEventIsActive(string eventCode)
    {
        if (m_activeEvents.ContainsKey(eventCode))
        {
            if (m_activeEvents[eventCode].IsActive)
            {
                return true;
            }
            else
            {
                RemoveActiveEvent(eventCode);
            
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Tests the grace date instead of the end date and never removes anything. Returns false when
    /// the code is not cached, including after CheckEventIsActive has evicted it.
    /// </summary>
    public bool CheckEventIsActiveBeforeGracePeriod(string eventCode)
    {
        return m_activeEvents.ContainsKey(eventCode) && m_activeEvents[eventCode].IsStillBeforGracePeriod;
    }

    public void CheckEventStatus(string eventCode, Callback<bool> eventStatusCallback)
    {
        StartCoroutine(CheckEventStatusRoutine(eventCode, eventStatusCallback));
    }

    /// <summary>
    /// On failure or timeout only a warning is logged and the callback is never invoked. A null
    /// callback is tolerated.
    /// </summary>
    private IEnumerator CheckEventStatusRoutine(string eventCode, Callback<bool> eventStatusCallback)
    {
        Dictionary<string, object> requestParams = new Dictionary<string, object>();

        requestParams.Add("eventCode", eventCode);

        var requestTask = Parse.ParseCloud.CallFunctionAsync<bool>("checkEventStatus", requestParams);

        // Allows 30 seconds, against the 10 seconds used for the event list.
        Timeout timeout = TimeoutHelper.CreateTimeout(30f);

        while (!requestTask.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        bool success = ParseUtils.CheckTaskSuccess("checkEventStatus", requestTask, timeout);

        if (!success)
        {
            Debug.LogWarning("[GAME_EVENT_MANAGER] FAIL TO GET EVENT STATUS");
            yield break;
        }

        bool eventStatus = requestTask.Result;

        if (eventStatusCallback != null)
        {
            eventStatusCallback(eventStatus);
        }
    }

    #endregion
    #region Nested Classes

    /// <summary>
    /// Server event record with start, end and grace dates; the checks below read only the end and
    /// grace dates, against TimeManager's server UTC time.
    /// </summary>
    public class Event
    {
        public string m_id;

        public string m_eventCode;

        public DateTime m_startDate;

        public DateTime m_endDate;

        public DateTime m_graceDate;

        public Event()
        { }


        /// <summary>
        /// Reads objectId plus the eventCode, startDate, endDate and graceDate keys from the
        /// decrypted server object.
        /// </summary>
        public Event(JsonObject obj)
        {
            m_id = obj.ObjectId;
            m_eventCode = obj.Get<string>("eventCode");
            m_startDate = obj.GetJsonDateTime("startDate");
            m_endDate = obj.GetJsonDateTime("endDate");
            m_graceDate = obj.GetJsonDateTime("graceDate");
        }

        public bool IsActive
        {
            get
            {
                // CompareTo >= 0 keeps an event ending exactly at the current server time counted
                // as active.
                return m_endDate.CompareTo(TimeManager.Instance.ServerUtcTime) >= 0;
            }
        }

        public bool IsStillBeforGracePeriod
        {
            get
            {
                return m_graceDate.CompareTo(TimeManager.Instance.ServerUtcTime) >= 0;
            }
        }

        /// <summary>
        /// Whole days left until the grace date, not the end date, truncated toward zero and
        /// floored at 0. Example: 2.9 days left gives 2, 0.5 days gives 0, and a grace date already
        /// past gives a negative span that is clamped to 0.
        /// </summary>
        public int RemainingDay
        {
            get
            {
                var timespan = m_graceDate - TimeManager.Instance.ServerUtcTime;
                
                int remainingDay = (int)timespan.TotalDays; 

                if (remainingDay < 0)
                {
                    remainingDay = 0;
                }

                return remainingDay;
            }
        }
    }

    #endregion
}
