/*
 * Drives a timed ability that blocks manual taps and taps the stage automatically at a fixed rate.
 * Activation pauses the timer while a fairy particle animation plays, then resumes it and starts
 * UpdateTapPerSecRoutine. Init waits for the game to start and, if the timer still has duration,
 * for any prestige to end before calling ActivateOnInit. PrestigeDeactivate only pauses the timer
 * and stops tapping; CheckIsPrestiging resumes both once the stage is Running.
 */
using System.Collections;
using UnityEngine;


public class AutoTapSpecialPowerUp: PowerUp
{
	AutoTapSpecialPowerUpSettings		m_autoTapSpecialPowerUpSettings;

	float								m_autoTapTimer;
	float								m_autoTapCooldown;

	Coroutine							m_autoTapUpdateRoutine;

	Coroutine							m_skillActivationRoutine;

	public ExplosionParticleEffect		m_particleEffect;

	int									m_playerMistakeTapCount;


	public override void Init()
	{
		m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.AutoTapSpecialPowerUp);
		m_autoTapSpecialPowerUpSettings = (AutoTapSpecialPowerUpSettings)m_powerUpSettings;
		m_activationTime.SetUpdateCompleteCallback(Deactivate);

		StartCoroutine(WaitForGameToStart());
	}

	protected override float CalculateActivationTime ()
	{
		return m_powerUpSettings.m_defaultDuration;
	}

	/// <summary>
	/// Whole minutes, truncated; 150 s shows as 2.
	/// </summary>
	public override string GetDescriptionDynamicValueString()
	{
		return ((int)(m_powerUpSettings.m_defaultDuration/60)).ToString();
	}

	protected override void ActivateInternal()
	{
		ManagerBase<StageManager>.Instance.m_disableTap = true;
		m_autoTapTimer = 0;
		// Seconds between taps; 10 taps per second gives 0.1 s.
		m_autoTapCooldown = 1/ m_autoTapSpecialPowerUpSettings.m_autoTapsPerSecond;

		m_skillActivationRoutine = StartCoroutine(TapperFairyActivationAnim());
	}

	protected override void DeactivateInternal()
	{
		ManagerBase<StageManager>.Instance.m_disableTap = false;

		if(m_autoTapUpdateRoutine != null)
			StopCoroutine(m_autoTapUpdateRoutine);

		if (m_skillActivationRoutine != null)
			StopCoroutine(m_skillActivationRoutine);

		ManagerBase<PlayerManager>.Instance.ActivateWings(false);
	}

	protected override void PauseInternal()
	{
	}

	protected override void ResumeInternal()
	{
	}

	/// <summary>
	/// Neither Deactivate nor the base method is called here: pausing keeps the remaining duration,
	/// and tapping restarts later if any remains.
	/// </summary>
	public override void PrestigeDeactivate()
	{
		ManagerBase<PlayerManager>.Instance.ActivateWings(false);

		m_activationTime.Pause();

		if (m_autoTapUpdateRoutine != null)
			StopCoroutine(m_autoTapUpdateRoutine);

		if (m_activationTime.GetDuration() > 0)
		{
			StartCoroutine(CheckIsPrestiging());
		}
	}

	IEnumerator WaitForGameToStart()
	{
		while (ManagerBase<StageManager>.Instance.m_gameStarted == false)
		{
			yield return null;
		}

		if (m_activationTime.GetDuration() > 0)
		{
			while (ManagerBase<PrestigeManager>.Instance.isPrestiging)
			{
				yield return null;
			}

			ActivateOnInit();
		}
	}

	IEnumerator CheckIsPrestiging()
	{
		while (ManagerBase<StageManager>.Instance.m_currState != StageManager.STATE.Running)
		{
			yield return null;
		}

		ManagerBase<PlayerManager>.Instance.ActivateWings(true);

		m_activationTime.Resume();
		m_autoTapUpdateRoutine = StartCoroutine(UpdateTapPerSecRoutine());
	}

	/// <summary>
	/// One tap per frame at most and the timer resets to 0, so a 0.1 s cooldown at 60 fps taps
	/// every 7th frame, about 8.6 per second.
	/// </summary>
	IEnumerator UpdateTapPerSecRoutine()
	{
		m_autoTapTimer = 0;
		while (true)
		{
			m_autoTapTimer += Time.deltaTime;
			if(m_autoTapTimer > m_autoTapCooldown)
			{
				ManagerBase<StageManager>.Instance.AutoTap();
				m_autoTapTimer = 0;
			}

			yield return null;
		}
	}

	/// <summary>
	/// The timer stays paused until the particle's completion callback fires, so the animation does
	/// not use up duration.
	/// </summary>
	IEnumerator TapperFairyActivationAnim()
	{
		m_activationTime.Pause();
		PlayerFairy[] fairyList = ManagerBase<PlayerManager>.Instance.m_playerFairyList;
		Transform[] fairyTransList = new Transform[fairyList.Length];

		for (int i = 0; i < fairyList.Length; i++)
		{
			fairyTransList[i] = fairyList[i].transform;
		}


		bool particleEffectDone = false;
		Vector3 activationPos = ManagerBase<StageManagerUI>.Instance.m_tapperFairyTabUI.m_tapperFairyButtonUI.transform.position;

		m_particleEffect.Play(activationPos, fairyTransList, () => particleEffectDone = true);

		while (particleEffectDone == false)
		{
			yield return null;
		}

		for (int i = 0; i < fairyList.Length; i++)
		{
			fairyList[i].PlayLearnAuraParticle();
		}

		m_activationTime.Resume();
        ManagerBase<PlayerManager>.Instance.ActivateWings(true);
		m_autoTapUpdateRoutine = StartCoroutine(UpdateTapPerSecRoutine());
	}

	/// <summary>
	/// On the 11th counted tap a warning is shown and the count restarts.
	/// </summary>
	public void DetectPlayerTap()
	{
		m_playerMistakeTapCount++;

		if(m_playerMistakeTapCount > 10)
		{
			ManagerBase<StageManagerUI>.Instance.DisplayInGameWarningUI(Language.Get("ui_tapperfairy_activate", "Game"));
			m_playerMistakeTapCount = 0;
		}
	}
}
