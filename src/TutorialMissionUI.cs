using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class TutorialMissionUI : MonoBehaviour
{
	public tk2dSprite m_iconSprite;
	public tk2dSprite m_completeTick;
	public tk2dTextMesh m_rewardQuantityTxt;
	public tk2dTextMesh m_objectiveTxt;
	public tk2dTextMesh m_objectiveCountTxt;
	
	public enum REWARD_TYPE
	{
		Gold,
		Gem,
		StardustRain,
		StardustLantern,
		Lightstone,
		Chest,
		Aura,
	}
	
	private TutorialMission m_mission;
	
	public void Init()
	{
		gameObject.SetActive(false);
		
		m_completeTick.gameObject.SetActive(false);
	}
	
	public void SetMission(TutorialMission missionData)
	{
		gameObject.SetActive(true);
		
		m_completeTick.gameObject.SetActive(false);
		
		this.m_mission = missionData;
		
		SetIcon();
		SetText();
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}
	
	public void UpdateUI()
	{
		// Shows progress as achieved over goal, e.g. achieve 3 and goal 5 give "3/5".
		m_objectiveCountTxt.text = m_mission.m_achieveValue + "/" + m_mission.m_data.m_goalValue;
	}
	
	/// <summary>
	/// Coroutine that plays the completion animation and finishes about one second after it starts.
	/// The tick starts invisible at 4x scale, then shrinks to 1 and fades in over 0.5s. The loop
	/// yields each frame until the fade's OnComplete clears the flag, then waits a further 0.5s
	/// before ending.
	/// </summary>
	public IEnumerator UpdateAsComplete()
	{
		bool animating = true;
		
		m_objectiveCountTxt.text = m_mission.m_achieveValue + "/" + m_mission.m_data.m_goalValue;
		
		m_completeTick.gameObject.SetActive(true);
		m_completeTick.SetAlpha(0);
		
		m_completeTick.transform.SetLocalScale(4,4);
		
		m_completeTick.transform.DOScale(Vector3.one,0.5f).SetEase(Ease.InCubic);
		
		DOTween.ToAlpha(() => m_completeTick.color, x => m_completeTick.color = x, 1,0.5f).OnComplete(() =>
		{
			animating = false;
		});
		
		while(animating)
		{
			yield return null;
		}
		
		yield return new WaitForSeconds(0.5f);
	}
	
	void SetText()
	{
		// The reward quantity text is always hidden when a mission is set.
		m_rewardQuantityTxt.gameObject.SetActive(false);
		
		m_objectiveCountTxt.text = m_mission.m_achieveValue + "/" + m_mission.m_data.m_goalValue;
		
		m_objectiveTxt.text = m_mission.m_data.ObjectiveDesc; 
	}
	
	void SetIcon()
	{
		// Stays 1 for any objective type the switch does not list.
		float scale = 1;
		
		m_iconSprite.SetSprite(m_mission.m_data.ObjectiveSprite);
		
		// Reset to 0 because only CatchPhoenix lowers the icon to -0.1. Without this reset, a
		// panel reused after a phoenix mission would keep the offset.
		m_iconSprite.transform.SetLocalPositionY(0);
		
		switch(m_mission.m_data.m_objectiveType)
		{
			case TutorialMissionData.OBJECTIVE_TYPE.CastSpell:
				scale = 0.4f;
				break;
				
			case TutorialMissionData.OBJECTIVE_TYPE.CatchPhoenix:
				m_iconSprite.transform.SetLocalPositionY(-0.1f);
				scale = 0.6f;
				break;
				
			case TutorialMissionData.OBJECTIVE_TYPE.ExpelUmbra:
				scale = 0.18f;
				break;
				
			case TutorialMissionData.OBJECTIVE_TYPE.LevelUpFairy:
				scale = 0.4f;
				break;
				
			case TutorialMissionData.OBJECTIVE_TYPE.ReachStage:
				scale = 1;
				break;
			
		}
		
		m_iconSprite.scale = Vector3.one * scale;
	}
}
