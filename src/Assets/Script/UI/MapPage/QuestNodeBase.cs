/*
 * A clickable quest icon on the map. Awake stores the sprite name, and SetUnlock switches between
 * that sprite in white and its "_solidcolor" variant tinted with the map's disable color. A click
 * shows the mission's objective text in the map bubble and plays a short bounce.
 */
using UnityEngine;
using DG.Tweening;

public class QuestNodeBase : MonoBehaviour
{
	public QuestMapUI m_questMapUI;
	public tk2dSprite m_mainIcon;
	public Transform m_popUpPivot;
	public int m_questId;

	private string m_spriteName;

	private bool m_isBouncing;

	void Awake()
	{
		m_spriteName = m_mainIcon.CurrentSprite.name;
	}
		
	public void SetUnlock(bool flag)
	{
		if (flag)
		{
			m_mainIcon.SetSprite(m_spriteName);
			m_mainIcon.color = Color.white;
		}
		else
		{
			m_mainIcon.SetSprite(m_spriteName + "_solidcolor");
			m_mainIcon.color = m_questMapUI.m_iconDisableColor;
		}

	}

	/// <summary>
	/// The flag stops a second punch from starting while the first one, 0.25 s long, is still
	/// running.
	/// </summary>
	public void DoBounceAnimation()
	{
		if (!m_isBouncing)
		{
			m_isBouncing = true;
			m_mainIcon.transform.DOPunchPosition(new Vector3(0,0.1f,0),0.25f,1, 1.0f)
				.OnComplete(() => m_isBouncing = false);
		}
	}

	public void OnClickIcon()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MINI_POPUP);
		QuestMissionData missionData = QuestSettings.Instance.GetQuestMissionById(m_questId);
		Vector3 pos = m_popUpPivot.position;

		m_questMapUI.OnClickBubble(pos, missionData.ObjectivePopUp);

		DoBounceAnimation();
	}
}
