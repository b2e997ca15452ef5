/*
 * Avatar-room menu button that stays dimmed and unclickable until the room is unlocked. Its
 * reminder lights when a dress is received, a pet skin is obtained or an upgrade becomes
 * available, and each of these events also unlocks the button. Clicking opens the avatar popup and
 * clears the reminder when no upgrade remains. Init subscribes the handlers and sets the manager's
 * m_checkForUpgradeableDress flag.
 */
using UnityEngine;

public class AvatarButtonUI : ButtonBase
{
	public ReminderUIScript m_reminder;

	public tk2dSprite m_spriteIcon;

	public ParticleSystem m_bubbleForMissingDressParticle;

	private bool m_unlock;

	public override void Init()
	{
		base.Init();
		m_reminder.DeactivateReminder();
		m_unlock = ManagerBase<AvatarManager>.Instance.UnlockAvatarRoom;
		((Component)m_bubbleForMissingDressParticle).gameObject.SetActive(false);
		SetActive(m_unlock);
		ManagerBase<AvatarManager>.Instance.m_onReceiveDress += OnReceiveDress;
		ManagerBase<AvatarManager>.Instance.m_onUpgradeAvailable += OnUpgradeAvailable;
		ManagerBase<PetManager>.Instance.m_newPetSkinObtained += OnReceivePet;
		ManagerBase<AvatarManager>.Instance.m_onClickAvatarButtonUI += OnClickButtonUI;
		ManagerBase<AvatarManager>.Instance.m_checkForUpgradeableDress = true;
	}

	/// <summary>
	/// Locked means the collider is off and the icon alpha is 0.4. Unlocked means full alpha and
	/// clicks are accepted.
	/// </summary>
	private void SetActive(bool flag)
	{
		((Collider)m_boxCollider).enabled = flag;
		if (flag)
		{
			((tk2dBaseSprite)m_spriteIcon).SetAlpha(1f);
		}
		else
		{
			((tk2dBaseSprite)m_spriteIcon).SetAlpha(0.4f);
		}
	}

	public void SetMissingDressNotification()
	{
		// The missing-dress bubble appears only when the mission manager allows it.
		if (ManagerBase<AvatarMissionManager>.Instance.CanShowMissingDress)
		{
			((Component)m_bubbleForMissingDressParticle).gameObject.SetActive(true);
			m_bubbleForMissingDressParticle.Play();
		}
	}

	public void OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayAvatarPopUp(StageManagerUI.POP_STYLE.Stack);
		ManagerBase<AvatarManager>.Instance.OnClickAvatarButtonUI();
		// Stops the bubble only if its particles are still alive.
		if (m_bubbleForMissingDressParticle.IsAlive())
		{
			m_bubbleForMissingDressParticle.Stop();
		}
	}

	private void OnReceiveDress(Dress dress)
	{
		m_reminder.ActivateReminder();
		if (!m_unlock)
		{
			m_unlock = true;
			SetActive(m_unlock);
		}
	}

	private void OnUpgradeAvailable()
	{
		// Unlike the other handlers, this one can also clear the reminder when no upgrade exists.
		if (ManagerBase<AvatarManager>.Instance.UpgradeExist)
		{
			m_reminder.ActivateReminder();
		}
		else
		{
			m_reminder.DeactivateReminder();
		}
		if (!m_unlock)
		{
			m_unlock = true;
			SetActive(m_unlock);
		}
	}

	private void OnReceivePet(PetSkinSlot petSkinSlot)
	{
		m_reminder.ActivateReminder();
		if (!m_unlock)
		{
			m_unlock = true;
			SetActive(m_unlock);
		}
	}

	private void OnClickButtonUI()
	{
		// The reminder stays lit after a click while an upgrade still exists.
		if (!ManagerBase<AvatarManager>.Instance.UpgradeExist)
		{
			m_reminder.DeactivateReminder();
		}
	}
}
