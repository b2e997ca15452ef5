/*
 * Runs a timed event in which the player, after clicking a bird, watches ads to earn the head and
 * body dress items with id 70. InitInternal starts a status-polling coroutine. If the event has
 * started, it restores the mask button and the ad callback; otherwise it either starts the bird
 * routine or waits on player progress until the unlock condition holds. Each rewarded ad raises
 * m_adsWatched and refreshes the button reminder, and ClaimMask and ClaimDress grant items,
 * attempt QuitEvent and save. GetSave and Load persist the code, started flag and ad count as
 * JSON.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

public class EvtFightCovid : EventMission
{
    /// <summary>
    /// Seconds between status checks in CheckForEventActive, measured by WaitForSeconds in scaled
    /// game time.
    /// </summary>
    public const float UPDATE_INTERVAL = 120;  
    /// <summary>
    /// Compared against the thresholds of 3 and 6; GetSave writes it out as a plain int.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_adsWatched = 0;

    private bool m_unlockEvent;

    /// <summary>
    /// While false, CheckForReminder turns the reminder on without looking at counts; OnClickBird
    /// sets it so later calls evaluate the thresholds.
    /// </summary>
    private bool m_firstReminder;

    /// <summary>
    /// Set only by CheckForEventActive once the status check reports the event inactive, letting
    /// QuitEvent tear down even with unclaimed items.
    /// </summary>
    private bool m_eventEnded;
    public class EventLoadSaveData
    {
        public string m_eventCode;
        public int m_adsWatched;
        public bool m_eventStarted;
    }

    public EvtFightCovid(string eventCode) : base(eventCode)
    {
        m_eventCode = eventCode;
    }

    public bool EventUnlock
    {
        get
        {
            // Any prestige level unlocks the event regardless of the current stage.
            if(ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0)
            {
                return true;
            }
            return ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock;
        }
    }

    public int ClaimMaskAdWatchCount
    {
        get
        {
            return 3;
        }
    }

    public int ClaimDressAdWatchCount
    {
        get
        {
            return 6;
        }
    }

    public bool IsMaskClaimable
    {
        get
        {
            // For example, after 4 ads the mask is claimable (4 >= 3) but the dress is not (4 <
            // 6).
            return m_adsWatched >= ClaimMaskAdWatchCount;
        }
    }

    public bool IsDressClaimable
    {
        get
        {
            return m_adsWatched >= ClaimDressAdWatchCount;
        }
    }

    public bool MaskClaimed
    {
        get
        {
            // Claimed state comes from avatar ownership rather than this object's saved fields.
            return ManagerBase<AvatarManager>.Instance.IsOwnedDress(DressId, DressData.DRESS_TYPE.Head);
        }
    }

    public bool DressClaimed
    {
        get
        {
            return ManagerBase<AvatarManager>.Instance.IsOwnedDress(DressId, DressData.DRESS_TYPE.Body);
        }
    }

    public int DressId
    {
        get
        {
            return 70;
        }
    }

    public int WatchedAds
    {
        get
        {
            return m_adsWatched;
        }
    }

    public bool EventCanQuit
    {
        get
        {
            return MaskClaimed && DressClaimed;
        }
    }

    protected override void InitInternal()
    {
        m_eventStageUnlock = 15;

        // Started in both branches, so an inactive status result can end the event during play.
        GameSystem.RunStaticClassCoroutine(CheckForEventActive());           

        if (m_eventStarted)
        {
            Debug.Log("[EVT_FIGHT_COVID] STARTED EVENT");
            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("COVID_19"))
            {
               
                // Both items owned makes EventCanQuit true, so QuitEvent tears down and
                // initialisation stops here.
                if (ManagerBase<AvatarManager>.Instance.IsOwnedDress(DressId, DressData.DRESS_TYPE.Head)
                    && ManagerBase<AvatarManager>.Instance.IsOwnedDress(DressId, DressData.DRESS_TYPE.Body))
                {
                    QuitEvent();
                    return;
                }

                ManagerBase<StageManagerUI>.Instance.DisplayCovidMaskButtonUI(true, false);
                ManagerBase<AdManager>.Instance.m_onPublicWatchAdCallback += OnWatchAds;

            }
            else
            {
                // m_eventEnded is still false here, so QuitEvent returns early unless both items
                // are owned; the mask button is simply not displayed on this path.
                QuitEvent();
                return;
            }

            CheckForReminder();
        }
        else
        {
            Debug.Log("[EVT_FIGHT_COVID] EVENT NOT STARTED");

            if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("COVID_19"))
            {
               
                m_unlockEvent = EventUnlock;
                if(!m_unlockEvent)
                {
                    // CheckProgress removes itself from this event once the unlock condition is
                    // met.
                    ManagerBase<PlayerManager>.Instance.m_isProgress += CheckProgress;    
                }
                else
                {
                    ManagerBase<BirdManager>.Instance.BeginCovidBirdRoutine();
                }
            }
            else
            {
                QuitEvent();
            }
        }
    }

    void OnWatchAds(bool watchAd)
    {
        // Only a completed ad counts; a false callback leaves the count and the reminder
        // untouched.
        if(watchAd)
        {
            m_adsWatched++;
            CheckForReminder();
        }
    }
    /// <summary>
    /// Shows the reminder when a reached threshold has an unowned item: for example, 6 ads with the
    /// mask owned and the dress unowned gives true, and 2 ads gives false.
    /// </summary>
    public void CheckForReminder()
    {
        if(!m_firstReminder)
        {
            m_firstReminder = true;
            ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.UpdateButtonReminder(true);
        }
        else
        {
            if (m_adsWatched >= ClaimMaskAdWatchCount)
            {               
                if (!MaskClaimed)
                {
                    ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.UpdateButtonReminder(true);
                }
                else
                {
                    if (m_adsWatched >= ClaimDressAdWatchCount)
                    {
                        if (!DressClaimed)
                        {
                            ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.UpdateButtonReminder(true);
                        }
                        else
                        {
                            ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.UpdateButtonReminder(false);
                        }
                    }
                    else
                    {
                        ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.UpdateButtonReminder(false);
                    }
                }
            }
            else
            {
                if (m_adsWatched >= ClaimDressAdWatchCount)
                {
                    if (!DressClaimed)
                    {
                        ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.UpdateButtonReminder(true);
                    }
                    else
                    {
                        ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.UpdateButtonReminder(false);
                    }
                }
                else
                {
                    ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.UpdateButtonReminder(false);
                }
            }
        }               
    }

    public override void NewStart()
    {
        // Resets progress when saved data belongs to a different event code.
        m_eventStarted = false;
        m_adsWatched = 0;       
    }

    public override void QuitEvent()
    {
        // Returns unless both items are owned or the coroutine has marked the event ended, so
        // claiming only the mask keeps the button visible.
        if(!EventCanQuit && !m_eventEnded)
        {
            return;
        }

        // Removing a handler that was never added is harmless for a C# event.
        ManagerBase<AdManager>.Instance.m_onPublicWatchAdCallback -= OnWatchAds;
        ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.UpdateButtonReminder(false);
        ManagerBase<StageManagerUI>.Instance.DisplayCovidMaskButtonUI(false, false);
    }

    void CheckProgress()
    {
        // The m_unlockEvent guard keeps the bird routine from starting twice if the progress event
        // fires again before the unsubscribe takes effect.
        if (!m_unlockEvent && EventUnlock)
        {
            m_unlockEvent = true;
            ManagerBase<BirdManager>.Instance.BeginCovidBirdRoutine();
            // hush off to prevent run CheckProgress()
            ManagerBase<PlayerManager>.Instance.m_isProgress -= CheckProgress;
        }
    }

    public void OnClickBird()
    {
        // Marks the event started and skips the unconditional first reminder, then subscribes to
        // ad results and saves so the started state persists.
        m_eventStarted = true;
        m_firstReminder = true;
        ManagerBase<AdManager>.Instance.m_onPublicWatchAdCallback += OnWatchAds;

        SaveSystem.SaveGame(true);
    }

    public void ClaimMask()
    {
        var data = AvatarSettings.Instance.GetDressById(DressId, DressData.DRESS_TYPE.Head);
        // The item id and type come from the settings entry looked up by DressId and the head
        // type.
        ManagerBase<AvatarManager>.Instance.GetNewDress(data.m_id, data.m_dressType, true);

        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(DressId, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, null, StageManagerUI.POP_STYLE.Stack);

        // Has effect only once both items are owned; the save then records the new ownership.
        QuitEvent();
        SaveSystem.SaveGame(true);
    }

    public void ClaimDress()
    {
        var data = AvatarSettings.Instance.GetDressById(DressId, DressData.DRESS_TYPE.Body);
        ManagerBase<AvatarManager>.Instance.GetNewDress(data.m_id, data.m_dressType, true);

        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(DressId, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, null, StageManagerUI.POP_STYLE.Stack);

        QuitEvent();
        SaveSystem.SaveGame(true);
    }

    IEnumerator CheckForEventActive()
    {
        while (true)
        {
            // Waits before the first check, so the status is first queried one interval after
            // InitInternal.
            yield return new WaitForSeconds(UPDATE_INTERVAL);

            if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("COVID_19"))
            {
                yield break;
            }

            var checking = false;
            var evtStatus = true;
            // The callback may complete in a later frame, so the loop below polls the checking
            // flag each frame; evtStatus defaults to true, so a missing answer never ends the
            // event.
            MonoSingleton<GameEventManager>.Instance.CheckEventStatus("COVID_19", (bool isActive) =>
            {
                evtStatus = isActive;
                checking = true;
            });

            while (!checking)
            {
                yield return null;
            }

            if (!evtStatus)
            {
                m_eventEnded = true;
                QuitEvent();
                yield break;
            }
        }

    }

    public override string GetSave()
    {
        // The ObscuredInt count converts implicitly to the plain int field.
        return JsonConvert.SerializeObject(new EventLoadSaveData
        {
            m_eventCode = m_eventCode,
            m_eventStarted = m_eventStarted,
            m_adsWatched = m_adsWatched
        });
    }

    public override void Load(string loadData)
    {
        EventLoadSaveData data = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);
        // A save from another event code leaves this event fresh instead of carrying over its
        // started flag and ad count.
        if (data.m_eventCode != m_eventCode)
        {
            NewStart();
        }
        else
        {
            m_eventCode = data.m_eventCode;
            m_eventStarted = data.m_eventStarted;
            m_adsWatched = data.m_adsWatched;          
        }
    }
}
