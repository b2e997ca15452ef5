/*
 * Tracks one tutorial mission: its data comes from TutorialMissionSettings by id, and the goal
 * counts as met once the obscured progress value reaches the data's goal.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TutorialMission
{
	public TutorialMissionData m_data;
	public ObscuredInt m_achieveValue;

	public bool IsGoalAchieved{ get { return m_achieveValue >= m_data.m_goalValue; } }

	public void Init(int id)
	{
		m_data = TutorialMissionSettings.Instance.GetTutorialMissionById(id);
        m_achieveValue = 0;
	}

	public void Init(int id, int achieveValue)
	{
        m_data = TutorialMissionSettings.Instance.GetTutorialMissionById(id);
        m_achieveValue = achieveValue;
	}
}
