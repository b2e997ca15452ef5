/*
 * Holds one dress mission: its data, a state and a list of objectives built from the data's
 * objective list. Init rebuilds the objectives, NewMission zeroes their progress and reward flags,
 * and LoadMission restores both from saved arrays. AddProgressCount advances each unfinished
 * objective of a given type, caps it at its target and calls its UI hook. The summary properties
 * count completed objectives and detect completions whose reward is still unclaimed.
 */
using System.Collections.Generic;
using UnityEngine;

public class DressMission
{
    public enum MISSION_STATE
    {
        Progressing,
        Complete,
        Wait,
        End,
        Fail,
        Success,
    }

    public class Mission
    {
        public DressMissionData.Objective m_data;
        public int m_currAmount;
        public bool m_rewarded;
        /// <summary>
        /// Optional hook invoked after AddProgressCount changes this objective; null means no UI is
        /// bound to it.
        /// </summary>
        public Callback m_updateUI;

        public Mission(DressMissionData.Objective data)
        {
            m_data = data;
        }

        public bool IsCompleted
        {
            // Completed at or above the target amount; AddProgressCount never pushes the count
            // past that amount.
            get { return m_currAmount >= m_data.m_amount; }
        }

        public string ObjectiveName
        {
            get
            {
                // The type name is lower-cased into the key, and any {0} in the localized text
                // receives the target amount.
                string key = "dressmission_objective_" + m_data.m_type.ToString().ToLower();
                return string.Format(Language.Get(key, "Avatar"), m_data.m_amount);
            }
        }

        public string ObjectiveIcon
        {
            get { return AvatarSettings.Instance.GetObjectiveIconSpriteName(m_data.m_type); }
        }
    }

    public DressMissionData m_missionData;
    public List<Mission> m_missionList = new List<Mission>();
    public bool m_isNew;

    private MISSION_STATE m_missionState;

    public MISSION_STATE MissionState
    {
        get { return m_missionState; }
        set { m_missionState = value; }
    }

    public int Id
    {
        get { return m_missionData.m_id; }
    }

    public string DressMissionTitle
    {
        get { return Language.Get("dressmission_" + Id + "_title", "Avatar"); }
    }

    public string DressMissionDesc
    {
        get { return Language.Get("dressmission_" + Id + "_desc", "Avatar"); }
    }

    public bool IsAllMissionCompleted
    {
        // An empty objective list counts as all completed, since 0 equals 0.
        get { return MissionCompleteCount == m_missionList.Count; }
    }

    public int MissionCompleteCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < m_missionList.Count; i++)
            {
                if (m_missionList[i].IsCompleted)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public bool CanClaimMissionGems
    {
        get
        {
            for (int i = 0; i < m_missionList.Count; i++)
            {
                // True while any objective is finished but not yet marked as rewarded.
                if (m_missionList[i].IsCompleted && !m_missionList[i].m_rewarded)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void Init(DressMissionData data)
    {
        // The one-argument overload starts the mission in Progressing.
        Init(data, MISSION_STATE.Progressing);
    }

    public void Init(DressMissionData data, MISSION_STATE state)
    {
        m_missionData = data;
        m_missionState = state;
        // Clearing first drops the old objectives, including their progress and UI hooks, so
        // re-initialising never mixes two missions' objectives.
        m_missionList.Clear();

        for (int i = 0; i < data.m_objectiveList.Length; i++)
        {
            m_missionList.Add(new Mission(data.m_objectiveList[i]));
        }
    }

    public void NewMission()
    {
        // Restarts the mission without rebuilding the list, so UI hooks already bound to the
        // objectives survive.
        m_isNew = true;
        m_missionState = MISSION_STATE.Progressing;

        for (int i = 0; i < m_missionList.Count; i++)
        {
            m_missionList[i].m_currAmount = 0;
            m_missionList[i].m_rewarded = false;
        }
    }

    public void LoadMission(int[] values, bool[] rewarded)
    {
        // The arrays may differ in length from the objective list: extra saved entries are
        // ignored, and objectives past an array's end keep their current values.
        for (int i = 0; i < m_missionList.Count; i++)
        {
            if (i < values.Length)
            {
                m_missionList[i].m_currAmount = values[i];
            }
            if (i < rewarded.Length)
            {
                m_missionList[i].m_rewarded = rewarded[i];
            }
        }
    }

    public void AddProgressCount(DRESS_MISSION_TYPE type, int count)
    {
        for (int i = 0; i < m_missionList.Count; i++)
        {
            Mission mission = m_missionList[i];
            // Every unfinished objective of the type advances, so two objectives of one type both
            // receive the count; finished objectives are skipped and get no UI call.
            if (mission.m_data.m_type != type || mission.IsCompleted)
            {
                continue;
            }

            // Example: with target 5, current 3 and count 4, the result is 5, not 7.
            mission.m_currAmount = Mathf.Min(mission.m_currAmount + count, mission.m_data.m_amount);

            if (mission.m_updateUI != null)
            {
                mission.m_updateUI();
            }
        }
    }
}
