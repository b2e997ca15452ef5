/*
 * Holds the saved state of a dress mission: its id and state, completion and notification flags,
 * and when the next mission is due. It also keeps two lists, one of int progress values and one of
 * rewarded flags.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Avatar mission save data.
/// </summary>
public class AvatarMissionManagerSave
{
    public DressMission.MISSION_STATE m_missionState;

    public int m_missionId;

    [Obsolete("Dress missions have no time limit")]
    public DateTime m_timeLeft;
    [Obsolete("Dress missions have no time limit")]
    public bool m_timeRunning;

    public DateTime m_nextMissionDateTime;
    public bool m_isComplete;
    public bool m_nextMissionDateTimeSaved;
    public bool m_notified;

    public List<int> m_missionValues = new List<int>();
    public List<bool> m_rewardedValues = new List<bool>();
}
