/*
 * A slide-in button that opens the avatar mission popup and shows either an alert badge or a timer
 * badge. Init stores the resting position, moves the button offscreen and hides it. Animate tweens
 * x between the two positions, enabling the collider only after the slide-in completes and
 * disabling it before the slide-out starts.
 */
using DG.Tweening;
using UnityEngine;

public class AvatarMissionButtonUI : ButtonBase
{
	public enum NOTIFICATION_TYPE
	{
		Alert,
		Timer,
	}

	public bool m_isShowing = false;
	public GameObject m_gameObject;
	public ReminderUIScript m_reminder;
	public TimerReminderUIScript m_timerReminder;

	private Vector3 m_oriPosition;
	private Vector3 m_offscreenPosition;

	public override void Init()
	{
		base.Init();

		m_oriPosition = transform.position;
		// For example, a resting x of 2.0 gives an offscreen x of 3.274, and only x is ever moved.
		m_offscreenPosition = m_oriPosition + (Vector3.right * 1.274f);
		transform.SetPositionX(m_offscreenPosition.x);

		m_reminder.gameObject.SetActive(false);
		m_timerReminder.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public void SetActive(bool flag)
	{
		m_isShowing = flag;
		gameObject.SetActive(flag);
	}

	private void EnableCollider(bool flag)
	{
		m_boxCollider.enabled = flag;
	}

	private void Animate(bool flag)
	{
		if (flag)
		{
			gameObject.SetActive(true);

			// Finishes any running tween so the new slide starts from a settled position.
			transform.DOComplete();

			transform.DOMoveX(m_oriPosition.x, 0.5f)
			.OnComplete(delegate
			{
				EnableCollider(true);
			});
		}
		else
		{
			EnableCollider(false);

			transform.DOComplete();

			transform.DOMoveX(m_offscreenPosition.x, 0.5f)
			.OnComplete(delegate
			{
				gameObject.SetActive(false);
			});
		}
	}

	public void OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayAvatarMissionPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	/// <summary>
	/// Only one badge shows at a time, because activating one kind deactivates the other.
	/// </summary>
	public void ActivateNotification(NOTIFICATION_TYPE type)
	{
		if (type == NOTIFICATION_TYPE.Alert)
		{
			m_reminder.ActivateReminder();
			m_timerReminder.DeactivateReminder();
		}
		else if (type == NOTIFICATION_TYPE.Timer)
		{
			m_reminder.DeactivateReminder();
			m_timerReminder.ActivateReminder();
		}
	}

	public void DeactivateAllNotification()
	{
		m_reminder.DeactivateReminder();
		m_timerReminder.DeactivateReminder();
	}
}
