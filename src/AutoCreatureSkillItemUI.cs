/*
 * Shows one skill node in a creature detail screen. Init fills the node from a slot and a skill,
 * while InitAsEvolveNode fills it with the evolve icon and level instead. A click on a skill node
 * plays a sound and asks the detail UI to open that skill's stat popup at m_popUpPoint.
 */
using UnityEngine;

public class AutoCreatureSkillItemUI : MonoBehaviour
{
	public tk2dTextMesh m_level;

	public tk2dSprite m_iconSprite;

	public GameObject m_lockGroup;

	public GameObject m_unlockGroup;

	public Transform m_popUpPoint;

	private CreatureSkill m_creatureSkill;

	private AutoCreatureSlot m_slot;

	private AutoCreatureDetailUI m_mainUI;

	private bool m_isEvolve;

	public void Init(AutoCreatureSlot slot, CreatureSkill skill, AutoCreatureDetailUI mainUI)
	{
		m_slot = slot;
		m_creatureSkill = skill;
		m_mainUI = mainUI;
		m_iconSprite.SetSprite(m_creatureSkill.m_activeSprite.m_collection, m_creatureSkill.m_activeSprite.SpriteName);
		int num = 0;
		// On an evolved slot the evolve level is added to the requirement, so a requirement of 10
		// with an evolve level of 25 shows "Lv.\n35".
		num = ((!m_slot.m_isEvolve) ? m_creatureSkill.m_levelRequirement : (m_creatureSkill.m_levelRequirement + CreatureSettings.Instance.m_autoCreatureEvolveLevel));
		m_level.text = "Lv.\n" + num;
	}

	public void InitAsEvolveNode()
	{
		m_iconSprite.SetSprite(CreatureSettings.Instance.m_autoCreatureEvolveIcon.SpriteName);
		m_level.text = "Lv.\n" + CreatureSettings.Instance.m_autoCreatureEvolveLevel;
		m_isEvolve = true;
	}

	public void DisplayLocked(bool flag)
	{
		m_unlockGroup.SetActive(!flag);
		m_lockGroup.SetActive(flag);
	}

	public void OnClick()
	{
		// InitAsEvolveNode sets neither m_creatureSkill nor m_mainUI, so this guard keeps a click
		// on the evolve node from opening a popup.
		if (!m_isEvolve)
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MINI_POPUP, 0);
			m_mainUI.OpenStatPopUp(m_creatureSkill, ((Component)m_popUpPoint).transform.position);
		}
	}
}
