/*
 * Drives one ability button through four display states (Locked, Cooldown, Activating and Normal),
 * each shown by its own child object. Init looks up the button's power-up from AbilityManager,
 * picks its icon and chooses the starting state. It also wires the power-up's activation and
 * cooldown timers to callbacks that refresh the time text each second and move the state on when a
 * timer completes. Every state change goes through SetState, which also colours the toggle light,
 * slides the button up or down and enables the collider only when the button is not Locked. A
 * click in Normal activates the ability and starts UpdateRadial, which fills the radial sprite
 * first through activation and then through cooldown.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SkillButtonUI : ButtonBase
{
	public enum STATE
	{
		Locked = 0,
		Cooldown = 1,
		Activating = 2,
		Normal = 3
	}

	/// <summary>
	/// Set by SetState to the state being left, so that state's child object can be hidden.
	/// </summary>
	public STATE m_previousState;

	public STATE m_currentState;

	public ABILITY_TYPE m_abilityType;

	public GameObject m_normalState;

	public GameObject m_cooldownState;

	public GameObject m_activatingState;

	public GameObject m_lockedState;

	public tk2dSprite m_mainSprite;

	public tk2dTextMesh m_timeTxt;

	/// <summary>
	/// Filled by Init and ResetToState from AbilityManager; the timers, durations and icon data are
	/// all read from it.
	/// </summary>
	[HideInInspector]
	public PowerUp m_powerUp;

	public tk2dRadialSprite m_radialSprite;

	public Transform m_parentTransform;

	[Header("Toggle Settings")]
	public tk2dSprite m_toggleSprite;

	public Color m_standbyToggleColor;

	public Color m_activateToggleColor;

	public Color m_deactivateToggleColor;

	/// <summary>
	/// Handle of the radial coroutine started by OnClick or GoldenBirdActivate, so
	/// GoldenBirdActivate can stop it before starting a new one; UpdateRadial clears it when it
	/// ends.
	/// </summary>
	private Coroutine m_radialRoutine;

	public override void Init()
	{
		base.Init();
		// All four state objects are hidden first, so the hide step in SetState starts from a
		// known layout whatever the state fields hold.
		m_normalState.SetActive(false);
		m_cooldownState.SetActive(false);
		m_activatingState.SetActive(false);
		m_lockedState.SetActive(false);
		m_powerUp = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(m_abilityType);
		// A talent id of zero uses the base icon from the power-up settings; any other id shows
		// the icon of that talent's data.
		bool flag = m_powerUp.GetTalentId() == 0;
		if (flag)
		{
			m_mainSprite.SetSprite(m_powerUp.m_powerUpSettings.m_iconSprite.SpriteName);
		}
		else
		{
			m_mainSprite.SetSprite(m_powerUp.m_powerUpSettings.GetTalentData((int)m_powerUp.GetTalentId()).m_iconSprite.SpriteName);
		}
		bool flag2 = m_powerUp.IsUnlocked();
		if (flag2)
		{
			// A cooldown still running at Init starts the button in Cooldown; the radial coroutine
			// then skips its activation loop and goes straight to the cooldown fill.
			bool flag3 = m_powerUp.m_cooldownTime.GetDuration() > 0.0;
			if (flag3)
			{
				SetState(STATE.Cooldown);
				StartCoroutine(UpdateRadial());
			}
			else
			{
				SetState(STATE.Normal);
			}
		}
		else
		{
			SetState(STATE.Locked);
		}
		// Slot updates can unlock a Locked button, and learned talents can swap its icon.
		ManagerBase<AbilityManager>.Instance.m_updateAbilitySlots += new Callback(OnUpdateAbilitySlot);
		ManagerBase<AbilityManager>.Instance.m_powerUpTalentLearned += new Callback<PowerUp>(OnTalentUpgrade);
		m_radialSprite.VisibleAmount = 0f;
		// Per-second callbacks only refresh the time text, while complete callbacks move the state
		// on; each checks the current state, so a timer firing while the button is in another
		// state changes nothing.
		m_powerUp.m_cooldownTime.SetUpdateSecondCallback(UpdateCooldownTimeText);
		m_powerUp.m_cooldownTime.SetUpdateCompleteCallback(UpdateCooldownComplete);
		m_powerUp.m_activationTime.SetUpdateSecondCallback(UpdateActivationTimeText);
		m_powerUp.m_activationTime.SetUpdateCompleteCallback(UpdateActivationComplete);
	}

	public void ResetToDefaultState()
	{
		ResetToState(STATE.Locked);
	}

	/// <summary>
	/// Forces a state without touching the timers, then re-reads the power-up and its icon the same
	/// way Init does.
	/// </summary>
	public void ResetToState(STATE state)
	{
		SetState(state);
		m_powerUp = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(m_abilityType);
		bool flag = m_powerUp.GetTalentId() == 0;
		if (flag)
		{
			m_mainSprite.SetSprite(m_powerUp.m_powerUpSettings.m_iconSprite.SpriteName);
		}
		else
		{
			m_mainSprite.SetSprite(m_powerUp.m_powerUpSettings.GetTalentData((int)m_powerUp.GetTalentId()).m_iconSprite.SpriteName);
		}
	}

	/// <summary>
	/// Resets the toggle light scale, then colours it. Locked and Cooldown share the deactivate
	/// colour, and Activating also starts the alpha pulse, which runs until the state leaves
	/// Activating.
	/// </summary>
	public void SetToggleColor(STATE state)
	{
		ResetToggleLightSize();
		switch (state)
		{
		case STATE.Locked:
			m_toggleSprite.color = m_deactivateToggleColor;
			break;
		case STATE.Normal:
			m_toggleSprite.color = m_standbyToggleColor;
			break;
		case STATE.Activating:
			m_toggleSprite.color = m_activateToggleColor;
			StartCoroutine(AnimSkillIsActiveRoutine());
			break;
		case STATE.Cooldown:
			m_toggleSprite.color = m_deactivateToggleColor;
			break;
		}
	}

	private void OnUpdateAbilitySlot()
	{
		// Only the change from Locked to Normal is handled here; an unlocked button keeps whatever
		// state it is in.
		bool flag = m_currentState == STATE.Locked && m_powerUp.IsUnlocked();
		if (flag)
		{
			SetState(STATE.Normal);
		}
	}

	/// <summary>
	/// The zero-talent check reads this button's power-up, not the argument, so any learned talent
	/// resets a talent-less button to its base icon; a talent icon is swapped only when the learned
	/// power-up is this button's own.
	/// </summary>
	private void OnTalentUpgrade(PowerUp powerUp)
	{
		bool flag = m_powerUp.GetTalentId() == 0;
		if (flag)
		{
			m_mainSprite.SetSprite(m_powerUp.m_powerUpSettings.m_iconSprite.SpriteName);
		}
		else
		{
			bool flag2 = m_powerUp == powerUp;
			if (flag2)
			{
				PowerUpSettings.TalentData talentData = m_powerUp.m_powerUpSettings.GetTalentData((int)m_powerUp.GetTalentId());
				m_mainSprite.SetSprite(talentData.m_iconSprite);
			}
		}
	}

	/// <summary>
	/// Hides the object of the state being left, shows the new one and sets the shared pieces.
	/// Cooldown and Activating leave the main sprite's visibility as it was, so it stays hidden
	/// when coming from Locked. The collider is off only in Locked, so clicks cannot reach a locked
	/// button.
	/// </summary>
	public void SetState(STATE state)
	{
		m_previousState = m_currentState;
		m_currentState = state;
		switch (m_previousState)
		{
		case STATE.Locked:
			m_lockedState.SetActive(false);
			break;
		case STATE.Cooldown:
			m_cooldownState.SetActive(false);
			break;
		case STATE.Activating:
			m_activatingState.SetActive(false);
			break;
		case STATE.Normal:
			m_normalState.SetActive(false);
			break;
		}
		switch (m_currentState)
		{
		case STATE.Locked:
			m_mainSprite.gameObject.SetActive(false);
			m_timeTxt.gameObject.SetActive(false);
			m_radialSprite.gameObject.SetActive(false);
			m_lockedState.SetActive(true);
			SetActiveDisplay(false);
			break;
		case STATE.Cooldown:
			m_cooldownState.SetActive(true);
			m_timeTxt.gameObject.SetActive(true);
			m_radialSprite.gameObject.SetActive(true);
			UpdateCooldownTimeText();
			SetActiveDisplay(false);
			break;
		case STATE.Activating:
			m_activatingState.SetActive(true);
			m_timeTxt.gameObject.SetActive(true);
			m_radialSprite.gameObject.SetActive(true);
			UpdateActivationTimeText();
			SetActiveDisplay(true);
			break;
		case STATE.Normal:
			m_mainSprite.gameObject.SetActive(true);
			m_normalState.SetActive(true);
			m_timeTxt.gameObject.SetActive(false);
			m_radialSprite.gameObject.SetActive(false);
			SetActiveDisplay(true);
			break;
		}
		SetToggleColor(m_currentState);
		m_boxCollider.enabled = ((m_currentState != STATE.Locked) ? true : false);
	}

	/// <summary>
	/// Called each second by the activation timer and once from SetState; it does nothing unless
	/// the button is Activating.
	/// </summary>
	private void UpdateActivationTimeText()
	{
		bool flag = m_currentState != STATE.Activating;
		if (!flag)
		{
			m_timeTxt.text = m_powerUp.m_activationTime.DisplayMinuteType();
		}
	}

	private void UpdateCooldownTimeText()
	{
		bool flag = m_currentState != STATE.Cooldown;
		if (!flag)
		{
			m_timeTxt.text = m_powerUp.m_cooldownTime.DisplayMinuteType();
		}
	}

	/// <summary>
	/// When activation ends, the button goes to Cooldown if the cooldown countdown has started and
	/// to Normal if it has not, or to Locked if the power-up is not unlocked. Reaching Cooldown
	/// lets a running UpdateRadial carry on into its cooldown loop.
	/// </summary>
	private void UpdateActivationComplete()
	{
		bool flag = m_currentState != STATE.Activating;
		bool flag2 = !flag;
		if (flag2)
		{
			bool flag3 = m_powerUp.IsUnlocked();
			if (flag3)
			{
				bool flag4 = !m_powerUp.m_cooldownTime.CountDownStarted;
				if (flag4)
				{
					SetState(STATE.Normal);
				}
				else
				{
					SetState(STATE.Cooldown);
				}
			}
			else
			{
				SetState(STATE.Locked);
			}
		}
	}

	private void UpdateCooldownComplete()
	{
		bool flag = m_currentState != STATE.Cooldown;
		bool flag2 = !flag;
		if (flag2)
		{
			SetState(STATE.Normal);
		}
	}

	/// <summary>
	/// Runs once per frame. During activation the fill is 1 minus the activation ratio, so
	/// GetDuration 3 against an actual duration of 10 shows 0.7; during cooldown the fill is the
	/// cooldown ratio itself. The coroutine ends once the state is neither Activating nor Cooldown.
	/// </summary>
	private IEnumerator UpdateRadial()
	{
		m_radialSprite.RotationDirection = tk2dRadialSprite.Direction.CounterClockwise;
		m_radialSprite.VisibleAmount = 0f;
		while (m_currentState == STATE.Activating)
		{
			float amount = 1f - GetActivationRatio();
			m_radialSprite.VisibleAmount = amount;
			yield return null;
		}
		m_radialSprite.RotationDirection = tk2dRadialSprite.Direction.CounterClockwise;
		m_radialSprite.VisibleAmount = 1f;
		while (m_currentState == STATE.Cooldown)
		{
			float amount2 = GetCooldownRatio();
			m_radialSprite.VisibleAmount = amount2;
			yield return null;
		}
		m_radialRoutine = null;
	}

	/// <summary>
	/// Only Normal triggers the ability; Cooldown and Activating play the timeout sound, and Locked
	/// plays nothing.
	/// </summary>
	public void OnClick()
	{
		bool flag = m_currentState == STATE.Normal;
		if (flag)
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.SKILL);
			ManagerBase<AbilityManager>.Instance.ActivateMainAbility(m_abilityType);
			SetState(STATE.Activating);
			m_radialRoutine = StartCoroutine(UpdateRadial());
		}
		else
		{
			bool flag2 = m_currentState != STATE.Locked;
			if (flag2)
			{
				ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.SKILL_TIMEOUT);
			}
		}
	}

	/// <summary>
	/// Puts the button into Activating from any state. It stops the tracked radial coroutine first
	/// so two coroutines do not write the fill, and it re-shows the main sprite, which SetState
	/// hides in Locked and does not restore for Activating.
	/// </summary>
	public void GoldenBirdActivate()
	{
		bool flag = m_radialRoutine != null;
		if (flag)
		{
			StopCoroutine(m_radialRoutine);
		}
		SetState(STATE.Activating);
		m_mainSprite.gameObject.SetActive(true);
		m_radialRoutine = StartCoroutine(UpdateRadial());
	}

	/// <summary>
	/// Ratio of the activation timer's GetDuration to the power-up's actual duration; UpdateRadial
	/// shows 1 minus this value.
	/// </summary>
	public float GetActivationRatio()
	{
		return (float)(m_powerUp.m_activationTime.GetDuration() / m_powerUp.m_actualDuration);
	}

	public float GetCooldownRatio()
	{
		return (float)(m_powerUp.m_cooldownTime.GetDuration() / m_powerUp.m_actualCooldown);
	}

	/// <summary>
	/// Slides the parent to local Y 0.15 for the usable states (Normal and Activating) and back to
	/// 0 for the others, each over 0.25 seconds.
	/// </summary>
	public void SetActiveDisplay(bool flag)
	{
		if (flag)
		{
			m_parentTransform.DOLocalMoveY(0.15f, 0.25f);
		}
		else
		{
			m_parentTransform.DOLocalMoveY(0f, 0.25f);
		}
	}

	/// <summary>
	/// Pulses the toggle alpha between 0.2 and 1 while the button is Activating. Each frame moves
	/// it by deltaTime / 1.3, so one sweep across the 0.8 range takes about 1.04 seconds, and the
	/// direction reverses after clamping at each end.
	/// </summary>
	private IEnumerator AnimSkillIsActiveRoutine()
	{
		float ALPHA_MAX = 1f;
		float ALPHA_MIN = 0.2f;
		float alpha = ALPHA_MIN;
		bool fadeIn = true;
		while (m_currentState == STATE.Activating)
		{
			float val = Time.deltaTime / 1.3f;
			if (fadeIn)
			{
				alpha += val;
				if (alpha > ALPHA_MAX)
				{
					alpha = ALPHA_MAX;
					fadeIn = false;
				}
			}
			else
			{
				alpha -= val;
				if (alpha < ALPHA_MIN)
				{
					alpha = ALPHA_MIN;
					fadeIn = true;
				}
			}
			m_toggleSprite.SetAlpha(alpha);
			yield return null;
		}
	}

	private void ResetToggleLightSize()
	{
		m_toggleSprite.transform.localScale = Vector3.one;
	}
}
