/*
 * Runs a numbered chain of avatar dress missions. Missions unlock once the player reaches a
 * configured stage or has any prestige. Each mission is built from settings by id, gains progress
 * through CheckProgress, and pays out gems and a dress. After a non-final dress is claimed, Update
 * waits two hours of server-synced local time before moving to the next id. Loading only fills
 * m_loadCache, so StartAvatarMission must run afterwards to rebuild the mission from it. Claiming
 * the final dress ends the chain and gathers unowned reward dresses for a missing-dress notice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class AvatarMissionManager : ManagerBase<AvatarMissionManager>, ISaveGameDataHandler
{
    public const string NOTIFICATION_KEY = "DRESS_MISSION";

    /// <summary>
    /// Stays null until a mission is created or loaded. CheckProgress checks for null, but
    /// PopUpOnGameStart, UpdateSideButtonNotification and FinishedAllMissions read it directly, so
    /// a mission must exist before they are called.
    /// </summary>
    public DressMission m_currMission;
    /// <summary>
    /// 0 means no mission has started yet; 1 to GetTotalMissionCount are real mission ids. Being an
    /// ObscuredInt, it is cast to int wherever it is compared.
    /// </summary>
    public ObscuredInt m_missionId;
    /// <summary>
    /// Holds DateTime.MinValue while no wait is scheduled; otherwise it is the moment the next
    /// mission may start.
    /// </summary>
    public DateTime m_nextMissionDateTime;
    /// <summary>
    /// Update ignores m_nextMissionDateTime until this is true, so a stale MinValue deadline cannot
    /// trigger an early advance.
    /// </summary>
    public bool m_nextMissionDateTimeSaved;
    /// <summary>
    /// Set once the current mission's dress has been claimed and the chain is waiting for the next
    /// mission. EndAllAvatarMissions clears it again so Update stops watching the deadline.
    /// </summary>
    public bool m_isComplete;
    public bool m_notified;
    /// <summary>
    /// Filled by CheckForMissingDress and shrunk by RemoveMissingDress; CheckForMissingDress
    /// appends without clearing first.
    /// </summary>
    public List<Dress> m_missingHeadDress = new List<Dress>();
    public List<Dress> m_missingBodyDress = new List<Dress>();
    private bool m_canShowMissingDress;

    /// <summary>
    /// Saved state from LoadSaveGameData, kept until InitAvatarMission consumes it and sets it back
    /// to null.
    /// </summary>
    private AvatarMissionManagerSave m_loadCache;

    /// <summary>
    /// Set by the save-version migration in LoadSaveGameData to ask InitAvatarMission for a fresh
    /// mission instead of restoring saved progress.
    /// </summary>
    private bool m_skipMission;

    public bool UnlockAvatarMission
    {
        get
        {
            // Either condition unlocks missions, so a prestiged player at stage 1 already has
            // them.
            return ManagerBase<PlayerManager>.Instance.Stage >= AvatarSettings.Instance.m_avatarMissionStageUnlock
                || (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0;
        }
    }

    public bool IsThisFinalMission
    {
        // Ids start at 1, so the mission whose id equals the total count is the last one.
        get { return (int)m_missionId == AvatarSettings.Instance.GetTotalMissionCount; }
    }

    public int CurrentMissionId
    {
        get { return (int)m_missionId; }
    }

    public bool CanShowMissingDress
    {
        get { return m_canShowMissingDress; }
    }

    public bool FinishedAllMissions
    {
        get { return IsThisFinalMission && m_currMission.MissionState == DressMission.MISSION_STATE.End; }
    }

    public event System.Action m_onNewMissionUI;


    protected override void InitManager()
    {
        // The save system calls back into LoadDefaultData, GetSaveGameData and LoadSaveGameData
        // under this key.
        SaveSystem.RegisterSaveKey("AVATAR_MISSION_KEY", this);
    }

    protected override void StartManager()
    {
        // Only players who are still locked listen for progress; OnUpdateProgress starts mission 1
        // and unsubscribes once the unlock condition holds.
        if (!UnlockAvatarMission)
        {
            ManagerBase<PlayerManager>.Instance.m_isProgress += OnUpdateProgress;
        }
    }

    public void StartAvatarMission()
    {
        if (!UnlockAvatarMission) return;

        Debug.Log("START AVATAR MISSION!!");
        InitAvatarMission();
    }

    void InitAvatarMission()
    {
        // An id beyond the total means there is nothing to build, so no mission or button is set
        // up.
        if ((int)m_missionId > AvatarSettings.Instance.GetTotalMissionCount) return;
        // Id 0 means no save ever recorded a mission, so the chain starts at mission 1 from
        // scratch.
        if ((int)m_missionId == 0)
        {
            Debug.Log("Create new Mission!!!");
            m_missionId = 1;
            CreateNewMission(m_missionId);
            ManagerBase<StageManagerUI>.Instance.DisplayAvatarMissionButton(true);
            UpdateSideButtonNotification();
        }
        else
        {
            if (m_loadCache != null)
            {
                DressMissionData data = AvatarSettings.Instance.GetDressMissionById(m_missionId);
                Debug.Log("Load Avatar Mission!!!");
                m_nextMissionDateTime = m_loadCache.m_nextMissionDateTime;
                m_isComplete = m_loadCache.m_isComplete;
                m_nextMissionDateTimeSaved = m_loadCache.m_nextMissionDateTimeSaved;
                m_notified = m_loadCache.m_notified;
                // Migrated saves already point at the next id, so that mission starts fresh and
                // the saved progress and reward arrays are not applied.
                if(m_skipMission)
                {
                    CreateNewMission(m_missionId);
                    m_skipMission = false;
                }
                else
                {
                    m_currMission = new DressMission();
                    m_currMission.Init(data, m_loadCache.m_missionState);
                    m_currMission.LoadMission(m_loadCache.m_missionValues.ToArray(), m_loadCache.m_rewardedValues.ToArray());
                }
                // Clearing the cache means a second call with a non-zero id only reaches the "Load
                // cache is null" branch.
                m_loadCache = null;

                // For any mission but a finished final one, the state is worked out again from the
                // flags instead of trusting the saved state. A completed mission is waiting;
                // otherwise it is Complete or Progressing depending on its goals.
                if (!FinishedAllMissions)
                {
                    //Regular Mission
                    if (!m_isComplete)
                    {
                        if (m_currMission.IsAllMissionCompleted)
                        {
                            m_currMission.MissionState = DressMission.MISSION_STATE.Complete;
                        }
                        else
                        {
                            m_currMission.MissionState = DressMission.MISSION_STATE.Progressing;
                        }
                    }
                    else
                    {
                        m_currMission.MissionState = DressMission.MISSION_STATE.Wait;

                        // A wait whose deadline never got stored is given a new two-hour timer
                        // counted from now.
                        if (!m_nextMissionDateTimeSaved)
                        {
                            StartCoroutine(SetNextMissionTime());
                        }
                    }
                    ManagerBase<StageManagerUI>.Instance.DisplayAvatarMissionButton(true);
                    UpdateSideButtonNotification();
                }
                else
                {
                    //Final mission
                    CheckForMissingDress();
                    if (!ManagerBase<TutorialManager>.Instance.m_shownMissingDress && CanShowMissingDress)
                    {
                        ManagerBase<StageManagerUI>.Instance.m_avatarButtonUI.SetMissingDressNotification();
                    }     
                }
            }
            else
            {
                Debug.Log("Load cache is null!!");
            }
        }
    }

    public void PopUpOnGameStart()
    {
        if (!UnlockAvatarMission) return;
        // Only a running or claimable mission opens the popup at game start; Wait and End show
        // nothing.
        if (m_currMission.MissionState == DressMission.MISSION_STATE.Progressing)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayAvatarMissionPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
        }
        else if (m_currMission.MissionState == DressMission.MISSION_STATE.Complete)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayAvatarMissionPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
        }
    }

    public void UpdateSideButtonNotification()
    {
        // The branches are checked in order. A Progressing mission that is no longer new falls
        // through to the gem check, so it still alerts when a goal's gems can be claimed.
        if (m_currMission.MissionState == DressMission.MISSION_STATE.Progressing && m_currMission.m_isNew)
        {
            ManagerBase<StageManagerUI>.Instance.m_avatarMissionButtonUI.ActivateNotification(AvatarMissionButtonUI.NOTIFICATION_TYPE.Alert);
        }
        else if (m_currMission.MissionState == DressMission.MISSION_STATE.Complete)
        {
            ManagerBase<StageManagerUI>.Instance.m_avatarMissionButtonUI.ActivateNotification(AvatarMissionButtonUI.NOTIFICATION_TYPE.Alert);
        }
        else if (m_currMission.MissionState == DressMission.MISSION_STATE.Wait)
        {
            ManagerBase<StageManagerUI>.Instance.m_avatarMissionButtonUI.ActivateNotification(AvatarMissionButtonUI.NOTIFICATION_TYPE.Timer);
        }
        else if (m_currMission.CanClaimMissionGems)
        {
            ManagerBase<StageManagerUI>.Instance.m_avatarMissionButtonUI.ActivateNotification(AvatarMissionButtonUI.NOTIFICATION_TYPE.Alert);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.m_avatarMissionButtonUI.DeactivateAllNotification();
        }
    }

    public void CheckForMissingDress()
    {
        var dresses = AvatarSettings.Instance.m_dressMissionData;
        List<DressMissionData> dressList = new List<DressMissionData>();
        // Collects the settings entries for every mission up to the current id, including the
        // current one.
        for (int i = 0; i < dresses.Length; i++)
        {
            if (dresses[i].m_id <= (int)m_missionId)
            {

                dressList.Add(dresses[i]);
            }
        }

        for (int i = 0; i < dressList.Count; i++)
        {
            Dress dress = ManagerBase<AvatarManager>.Instance.GetDress(dressList[i].m_dressReward.m_id, dressList[i].m_dressReward.m_dressType);

            // Only unowned rewards are recorded, sorted by dress type; types other than Head and
            // Body are ignored.
            if (!dress.m_owned)
            {
                if (dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Head)
                {
                    m_missingHeadDress.Add(dress);
                }
                else if (dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Body)
                {
                    m_missingBodyDress.Add(dress);
                }
            }
        }

        if (m_missingHeadDress.Count > 0 || m_missingBodyDress.Count > 0)
        {
            Debug.Log("[AVATAR_MISSION_MANAGER] Missing Dress Available");
            // This flag is only ever set to true in this class, never reset.
            m_canShowMissingDress = true;
        }
    }

    public TimeSpan GetNextMissionRemainingTime()
    {
        // The result turns negative once the deadline has passed.
        TimeSpan remainingTime = m_nextMissionDateTime - MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
        return remainingTime;
    }

    void OnUpdateProgress()
    {
        if (UnlockAvatarMission)
        {
            // Unlocking during play starts directly at mission 1 and saves at once, so a restart
            // loads that mission.
            m_missionId = 1;
            CreateNewMission(m_missionId);
            ManagerBase<StageManagerUI>.Instance.DisplayAvatarMissionButton(true);
            UpdateSideButtonNotification();

            SaveSystem.SaveGame();
            ManagerBase<PlayerManager>.Instance.m_isProgress -= OnUpdateProgress;
        }
    }

    public void RemoveMissingDress(Dress dress)
    {
        // The Contains checks make removing a dress that is not listed do nothing.
        if (dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Head)
        {
            if (m_missingHeadDress.Contains(dress))
            {
                m_missingHeadDress.Remove(dress);
            }
        }
        else if (dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Body)
        {
            if (m_missingBodyDress.Contains(dress))
            {
                m_missingBodyDress.Remove(dress);
            }
        }
    }

    void SetNextMission()
    {
        Debug.Log("SET NEXT MISSION!!");
        // No range check here; callers reach this only from the timed wait, which is never
        // scheduled after the final mission.
        m_missionId++;
        CreateNewMission(m_missionId);
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarMissionButton(true);
        UpdateSideButtonNotification();

        // Lets any open mission UI refresh itself for the new mission before the save.
        if (m_onNewMissionUI != null)
        {
            m_onNewMissionUI();
        }

        SaveSystem.SaveGame();
    }

    void CreateNewMission(int id)
    {
        DressMissionData data = AvatarSettings.Instance.GetDressMissionById(id);
        m_currMission = new DressMission();
        // Init is called without a saved state, unlike the load path, and NewMission then prepares
        // a fresh mission.
        m_currMission.Init(data);
        m_currMission.NewMission();

        // Clears all wait bookkeeping so Update does not carry over the previous mission's
        // deadline.
        m_nextMissionDateTimeSaved = false;
        m_isComplete = false;
        m_notified = false;
        m_nextMissionDateTime = DateTime.MinValue;
    }

    void EndAllAvatarMissions()
    {
        Debug.Log("ALL MISSION ENDED!!!");
        // With m_isComplete false, Update no longer checks a deadline, and the button is hidden
        // for good.
        m_currMission.MissionState = DressMission.MISSION_STATE.End;
        m_isComplete = false;
        m_nextMissionDateTimeSaved = false;
        UpdateSideButtonNotification();
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarMissionButton(false);
        CheckForMissingDress();
        if (!ManagerBase<TutorialManager>.Instance.m_shownMissingDress && CanShowMissingDress)
        {
            ManagerBase<StageManagerUI>.Instance.m_avatarButtonUI.SetMissingDressNotification();
        }

        SaveSystem.SaveGame();
    }

    public int GetCompleteNowCost()
    {
        // Each completed goal takes 100 off a base of 400. With 2 goals done the cost is 200; with
        // 5 done it would be -100 and is raised to 0.
        int cost = 400 - (100 * m_currMission.MissionCompleteCount);
        if (cost < 0)
        {
            cost = 0;
        }

        return cost;
    }

    public void CheckProgress(DRESS_MISSION_TYPE missionType, int count)
    {
        if (m_currMission == null) return;
        // Progress only counts while the mission is Progressing, so reports during Wait, Complete
        // or End are dropped.
        if (m_currMission.MissionState == DressMission.MISSION_STATE.Progressing)
        {
            m_currMission.AddProgressCount(missionType, count);
            // The first report that finishes the last goal flips the state to Complete and saves,
            // so it is not lost on exit.
            if (m_currMission.IsAllMissionCompleted)
            {
                m_currMission.MissionState = DressMission.MISSION_STATE.Complete;
                ManagerBase<AvatarMissionManager>.Instance.UpdateSideButtonNotification();

                SaveSystem.SaveGame();
            }
        }
    }

    public void GetCompleteMissionReward(DressMission.Mission mission)
    {
        ManagerBase<PlayerManager>.Instance.AddGems(mission.m_data.m_gemReward);
        // Marking the goal as rewarded is saved in m_rewardedValues, so the gems cannot be claimed
        // again after a reload.
        mission.m_rewarded = true;

        SaveSystem.SaveGame();
    }

    public void GetCompleteDressMissionReward(DressMission mission)
    {
        DressData dress = mission.m_missionData.m_dressReward;
        ManagerBase<AvatarManager>.Instance.GetNewDress(dress.m_id,dress.m_dressType,true);
        // The final dress ends the chain; any other dress starts the two-hour wait until the next
        // mission.
        if (IsThisFinalMission)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(dress.m_id, dress.m_dressType,AvatarRewardUI.DISPLAY_TYPE.Obtain,popStyle:StageManagerUI.POP_STYLE.Switch);
            m_isComplete = true;
            EndAllAvatarMissions();
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(dress.m_id, dress.m_dressType, AvatarRewardUI.DISPLAY_TYPE.Obtain,popStyle: StageManagerUI.POP_STYLE.SwitchKeep);
            m_currMission.MissionState = DressMission.MISSION_STATE.Wait;
            m_isComplete = true;
            // The deadline is only set once server time is synced. Until then
            // m_nextMissionDateTimeSaved stays false and Update ignores the wait.
            StartCoroutine(SetNextMissionTime());
        }

        SaveSystem.SaveGame();
    }

    public void SetNotification()
    {
        m_notified = true;

        // Schedules a local notification for the moment the next mission unlocks, under this
        // class's notification key.
        PluginAgent.Instance.setNotification(Language.Get("ui_mission_localnotify_title", "Game"), Language.Get("ui_mission_localnotify_desc", "Game"), m_nextMissionDateTime, NOTIFICATION_KEY, 1, "icon_not");

        SaveSystem.SaveGame();
    }

    IEnumerator CheckIsTimeForNextMission()
    {
        // Waits frame by frame for server time sync, then checks the deadline once and advances if
        // it has passed.
        while (true)
        {
            if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }
            else
            {
                DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
                int timeCompareResult = DateTime.Compare(tzDate, m_nextMissionDateTime);

                if (timeCompareResult >= 0)
                {
                    SetNextMission();
                }

                break;
            }
        }
    }

    IEnumerator SetNextMissionTime()
    {
        // Yields each frame until server time is synced, so the deadline is never based on
        // unsynced time.
        while (true)
        {
            if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                yield return null;
                continue;
            }
            else
            {
                DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
                // Example: synced local time 14:30 gives a deadline of 16:30 the same day.
                m_nextMissionDateTime = tzDate.AddHours(2);
                Debug.Log("next daily monster: " + m_nextMissionDateTime);
                m_nextMissionDateTimeSaved = true;
                break;
            }
        }

        SaveSystem.SaveGame();
    }

    void Update()
    {
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            return;
        }

        // Outside a completed wait there is nothing to time, so only a claimed mission with a
        // stored deadline is checked each frame.
        if (m_isComplete)
        {
            if (!m_nextMissionDateTimeSaved)
            {
                return;
            }

            DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
            int timeCompareResult = DateTime.Compare(tzDate, m_nextMissionDateTime);

            // Compare returns 0 or more once now is at or past the deadline. SetNextMission then
            // clears m_isComplete, so this fires once.
            if (timeCompareResult >= 0)
            {
                SetNextMission();
            }
        }
    }

    public void SkipTime()
    {
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            return;
        }

        if (m_isComplete)
        {
            // Moving the deadline to now makes the next Update call SetNextMission.
            m_nextMissionDateTime = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
        }
    }

    public void Reset()
    {
        // Restarts the chain at mission 1 whatever the current id is; the missing-dress lists are
        // left as they are.
        m_missionId = 1;
        CreateNewMission(m_missionId);
        ManagerBase<StageManagerUI>.Instance.DisplayAvatarMissionButton(true);
        UpdateSideButtonNotification();

        SaveSystem.SaveGame();
    }

    #region Save Load
    public void LoadDefaultData()
    {
        // Id 0 makes InitAvatarMission treat the player as new.
        m_missionId = 0;
        m_isComplete = false;
        m_nextMissionDateTimeSaved = false;
        m_nextMissionDateTime = DateTime.MinValue;
    }

    public string GetSaveGameData()
    {
        AvatarMissionManagerSave saveData = new AvatarMissionManagerSave();

        saveData.m_missionId = m_missionId;
        // Outside the valid id range, or with no mission built, only the id is written and the
        // other fields keep their defaults.
        if ((int)m_missionId > 0 && (int)m_missionId <= AvatarSettings.Instance.GetTotalMissionCount && m_currMission != null)
        {
            saveData.m_missionState = m_currMission.MissionState;
            saveData.m_isComplete = m_isComplete;
            saveData.m_nextMissionDateTime = m_nextMissionDateTime;
            saveData.m_nextMissionDateTimeSaved = m_nextMissionDateTimeSaved;
            saveData.m_notified = m_notified;

            // Goal amounts and reward flags are saved as two lists in the same order, matching
            // what DressMission.LoadMission expects on load.
            for (int i = 0; i < m_currMission.m_missionList.Count; i++)
            {
                saveData.m_missionValues.Add(m_currMission.m_missionList[i].m_currAmount);
                saveData.m_rewardedValues.Add(m_currMission.m_missionList[i].m_rewarded);
            }
        }
        return Newtonsoft.Json.JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        AvatarMissionManagerSave saveData = Newtonsoft.Json.JsonConvert.DeserializeObject<AvatarMissionManagerSave>(dataString);

        m_missionId = saveData.m_missionId;

        // Ids of 0 or above the total leave m_loadCache null. InitAvatarMission then creates
        // mission 1 or does nothing.
        if ((int)m_missionId > 0 && (int)m_missionId <= AvatarSettings.Instance.GetTotalMissionCount)
        {
            // Saves that lack the lists get empty ones, so ToArray in InitAvatarMission always has
            // a list to work on.
            if (saveData.m_missionValues == null)
            {
                saveData.m_missionValues = new List<int>();
            }
            if (saveData.m_rewardedValues == null)
            {
                saveData.m_rewardedValues = new List<bool>();
            }
            // Saves from version 21 or older that were in Fail or Wait are moved forward. With 10
            // missions, a save at id 4 in Wait loads as id 5 with m_skipMission set; a save at id
            // 10 becomes End instead.
            if (versionNumber <= 21)
            {
                if (saveData.m_missionState == DressMission.MISSION_STATE.Fail ||
                    saveData.m_missionState == DressMission.MISSION_STATE.Wait)
                {
                    int nextMissionId = saveData.m_missionId;
                    if (nextMissionId == AvatarSettings.Instance.GetTotalMissionCount)
                    {
                        saveData.m_missionState = DressMission.MISSION_STATE.End;
                    }
                    else
                    {
                        nextMissionId++;
                        if (nextMissionId <= AvatarSettings.Instance.GetTotalMissionCount)
                        {
                            m_skipMission = true;
                            m_missionId = nextMissionId;
                        }
                    }
                }
            }

            // Only cached here; mission objects are built later in InitAvatarMission.
            m_loadCache = saveData;
        }
    }
    #endregion
}
