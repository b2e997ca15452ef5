/*
 * A base slot for an avatar list that holds a Spine animation, background sprites, a name label
 * and a reminder badge. It switches between Empty and Owned display and tints itself by equip
 * status, using colors read from the parent AvatarUI. Subclasses add their own behavior through
 * the InitInternal, SetInfoInternal and OnClickInternal hooks. Init must run before any other
 * call, because the state and equip setters read colors from the stored AvatarUI.
 */
using Spine.Unity;
using UnityEngine;

public class AvatarItemBase : MonoBehaviour
{
	public SkeletonAnimation m_spine;
	public STATE m_itemUIState;
	public tk2dSprite m_statIconSprite;
	public tk2dSlicedSprite m_bgSprite;
	public tk2dSlicedSprite m_foreBgSprite;
	public tk2dTextMesh m_avatarName;
	public ReminderUIScript m_reminder;

	public bool m_equip = false;
	private AvatarUI m_avatarUI;

	public enum STATE
	{
		Owned,
		Unlock,
		Empty,
	}

	public void Init(AvatarUI avatarUI)
	{
		m_avatarUI = avatarUI;
		m_reminder.gameObject.SetActive(false);
		// Every slot starts Empty, which needs m_avatarUI already assigned for the unequip colors.
		SetAsEmpty();
		InitInternal();
	}

	protected virtual void InitInternal()
	{
	}

	public void SetAsEmpty()
	{
		m_itemUIState = STATE.Empty;
		m_spine.gameObject.SetActive(false);
		m_avatarName.gameObject.SetActive(false);
		m_avatarName.color = m_avatarUI.m_unequipColor;
		m_bgSprite.color = m_avatarUI.m_unequipColorBg;
		m_foreBgSprite.color = m_avatarUI.m_unequipColorForeBg;

		// The shared widgets are changed first, and then the state goes to the subclass hook so it
		// can add its own display.
		SetInfoInternal(STATE.Empty);
	}

	public void SetAsOwned()
	{
		m_itemUIState = STATE.Owned;
		m_spine.gameObject.SetActive(false);
		m_avatarName.gameObject.SetActive(false);

		SetInfoInternal(STATE.Owned);
	}

	public void SetAsUnlock()
	{
		SetInfoInternal(STATE.Unlock);
	}

	protected virtual void SetInfoInternal(STATE state)
	{
	}

	/// <summary>
	/// Recolors only the name and background sprites and leaves m_itemUIState unchanged.
	/// </summary>
	public void SetEquip(bool flag)
	{
		m_equip = flag;

		if (m_equip)
		{
			m_avatarName.color = m_avatarUI.m_equipColor;
			m_bgSprite.color = m_avatarUI.m_equipColorBg;
			m_foreBgSprite.color = m_avatarUI.m_equipColorForeBg;
		}
		else
		{
			m_avatarName.color = m_avatarUI.m_unequipColor;
			m_bgSprite.color = m_avatarUI.m_unequipColorBg;
			m_foreBgSprite.color = m_avatarUI.m_unequipColorForeBg;
		}
	}

	public void OnClick()
	{
		OnClickInternal();
	}

	protected virtual void OnClickInternal()
	{
	}
}
