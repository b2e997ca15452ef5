/*
 * Runs a helper that flies to a floating spot and then strikes the current monster on a repeating
 * timer. Init loads the ability settings and prepares the attack line, and it flies the fey in
 * only when the ability is owned and no prestige is running. ActivateAncientFey tweens the fey in,
 * and when the tween finishes it starts DamageMonsterRoutine, which calls AttackMonster once per
 * interval. Each attack starts FollowFey to pin the line between the fey and the spawn point,
 * while FadeRayOut fades and widens the line and then stops FollowFey. The interval comes from
 * creature level and is recomputed whenever creature slots update.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using Spine.Unity;

public class AncientFeyPowerUp : MonoBehaviour {
	/// <summary>
	/// Filled lazily from feyAttackLine, so the fey is whatever object carries the line renderer.
	/// </summary>
	Transform _feyTransform;
	public Transform feyTransform 
	{
		get 
		{
			if (_feyTransform == null)
				_feyTransform = feyAttackLine.transform;
			return _feyTransform;
		}
	}

	public LineRenderer feyAttackLine;
	public TapLineObj m_tapLine;
	public ParticleSystem m_firingParticleEffect;

	[HeaderAttribute("Fly In Settings")]
	[SerializeField]
	Vector3 _feyStartPos;
	[SerializeField]
	Vector3 _floatingEndLocalPos;
	[SerializeField]
	float _flyInDuration;
	[SerializeField]
	Ease _flyInEase;

	[HeaderAttribute("Float Settigns")]
	[SerializeField]
	float _floatOffset;
	[SerializeField]
	float _floatDuration;
	[SerializeField]
	Ease _floatEase;

	[HeaderAttribute("Line Renderer Settings")]
	[SerializeField]
	float _lineStartWidth = 0.1f;

	AncientFeyPowerUpSettings _pSettings;
	float _ancientFeyAttackInterval;

	public SkeletonAnimation feySpine;
	const string _feyFloatAnimation = "flap";

	public void Init()
	{
		_pSettings = AbilitySettings.Instance.GetAncientFeySettings ();

		feyTransform.SetPositionZ (-310f);

		feyTransform.localPosition = _feyStartPos;

		feyAttackLine.SetColors (_pSettings.m_startColor, _pSettings.m_endColor);

		// Two vertices: FollowFey writes index 0 at the fey and index 1 at the monster spawn
		// point.
		feyAttackLine.SetVertexCount (2);
	
		if(AbilityManager.Instance.OwnsAncientFey && !PrestigeManager.Instance.isPrestiging)
		{
			ActivateAncientFey (false);
		}
		else
		{
			feyTransform.gameObject.SetActive (false);
		}

		// Keeps the attack interval in step with creature level changes through
		// UpdateAncientFeyStats.
		CreatureManager.Instance.m_updateCreatureSlots += UpdateAncientFeyStats;
		// Each full 100 creature levels shortens the interval by m_delayDescreaseValue, and the
		// result is clamped to the min and max intervals. Example: max 5, decrease 0.5, level 250
		// gives floor(2.5)=2, so the interval is 5-1=4.
		_ancientFeyAttackInterval = _pSettings.m_maxInterval - Mathf.Floor (CreatureManager.Instance.GetCreatureLevel () / 100f) * _pSettings.m_delayDescreaseValue;
		_ancientFeyAttackInterval = Mathf.Clamp (_ancientFeyAttackInterval, _pSettings.m_minInterval, _pSettings.m_maxInterval);
	}

	public void ActivateAncientFey(bool playSound = true)
	{
		if(playSound)
		{
			AudioManager.Instance.PlaySFX (AudioDefination.ANCIENT_FEY_FLYIN, 0);	
		}

		// Kills any running move tween, such as the fly-out from PrestigeDeactivate, so it cannot
		// fight the fly-in below.
		feyTransform.DOKill ();
		feySpine.state.SetAnimation (0, _feyFloatAnimation, true).timeScale = _pSettings.m_floatAnimTimeScale;

		// Stops an earlier attack loop before the tween restarts one, so two loops never attack at
		// once.
		StopCoroutine ("DamageMonsterRoutine");

		feyTransform.gameObject.SetActive (true);

		feyTransform.localPosition = _feyStartPos;
		var localTargetPos = _floatingEndLocalPos;

		feyTransform.DOLocalMove (localTargetPos, _flyInDuration).SetEase (_flyInEase).OnComplete (() => 
			{
				StartCoroutine ("DamageMonsterRoutine");
			});
	}

	IEnumerator DamageMonsterRoutine()
	{
		// Starting at 0 makes the first attack happen on the first frame after the fly-in.
		float timer = 0f;

		while(true)
		{
			timer -= Time.deltaTime;

			// While attacks are seized the timer keeps counting down, so an attack fires on the
			// first frame after the seize ends.
			if(timer <= 0 && !CreatureManager.Instance.m_seizeAttack)
			{
				AttackMonster ();
				timer = _ancientFeyAttackInterval;
			}
			yield return null;
		}

	}

	void PlayLaserAnimation(Enemy monster)
	{
		// Picks a random point on a circle of radius 0.25 around a spot one unit above the
		// monster. Example: 90 degrees adds 0 to x and 0.25 to y.
		var radDegree = UnityEngine.Random.Range (0, 360) * Mathf.Deg2Rad;

		var monstertPos = monster.transform.position + Vector3.up;
		monstertPos.x += Mathf.Cos (radDegree) * 0.25f;
		monstertPos.y += Mathf.Sin (radDegree) * 0.25f;
		
		m_tapLine.InitPoints (monstertPos, feySpine.transform);
		m_tapLine.Play ();
	}

	public BigNumber GetDamage()
	{
		var damage = CreatureManager.Instance.m_averageDamage;
		damage *= 1f + GlobalStatsManager.Instance.m_monsterReceiveExtraDmg / 100f;
		damage *= 10;	// Multiply 10 for fey
		return damage;
	}

	void AttackMonster()
	{
		Enemy monster = MonsterManager.Instance.CurrentMonster;
		if(monster == null)
			return;

		var monsterType = monster.m_monsterType;
		// Only these monster types can be hit; any other type skips the whole attack, including
		// effects and sound.
		if(monsterType != MONSTER_TYPE.Normal && 
			monsterType != MONSTER_TYPE.Golden &&
			monsterType != MONSTER_TYPE.Boss &&
			monsterType != MONSTER_TYPE.MiniBoss &&
			monsterType != MONSTER_TYPE.GoldenBoss )
			return;
		
		StartCoroutine ("FollowFey");
		StartCoroutine (FadeRayOut());

		if(!PrestigeManager.Instance.isPrestiging)
			AudioManager.Instance.PlaySFX (AudioDefination.FEY_ATTACK, 0);

		m_firingParticleEffect.Play ();

		PlayLaserAnimation(monster);

		if(!monster.m_isInvulnerable)
		{
			var damagetextPos = monster.m_monsterDamageTextPivot.position;

			BigNumber damage = CreatureManager.Instance.m_averageDamage;
			damage *= 1f + GlobalStatsManager.Instance.m_monsterReceiveExtraDmg / 100f;
			damage *= 10;	// Multiply 10 for fey

			var criChance = CreatureManager.Instance.m_averageCriticalChance;
			var criDamage = CreatureManager.Instance.m_averageCriticalDamage;

			// The integer roll is 0 to 99, and any roll up to criChance counts as a critical. With
			// criChance 25, rolls 0 through 25 are critical.
			bool isCritical = UnityEngine.Random.Range(0,100) <= criChance;

			if(isCritical)
			{
				// criDamage is a percent bonus: 150 multiplies the damage by 2.5.
				damage *= 1 + (float)criDamage / 100f;

				string damageStr = CalculationSystem.ValueToString (damage);

				TextManager.Instance.SpawnText (ref damageStr, TEXT_TYPE.Critical, damagetextPos);
				CreatureManager.Instance.EventTapCriticalDmgDealt ();
			} else
			{
				string damageStr = CalculationSystem.ValueToString (damage);

				TextManager.Instance.SpawnText (ref damageStr, TEXT_TYPE.Normal, damagetextPos);
			}

			monster.DamageEnemy (damage);
		}
	}

	void FloatAncientFey()
	{
		feySpine.state.SetAnimation (0, _feyFloatAnimation, true).timeScale = _pSettings.m_floatAnimTimeScale;
	}

	IEnumerator FollowFey()
	{
		while(true)
		{
			feyAttackLine.SetPosition (0, feyTransform.position);

			feyAttackLine.SetPosition (1, MonsterManager.Instance.m_spawnInsidePoint.transform.position + _pSettings.m_monsterOffset);

			yield return null;
		}

	}

	IEnumerator FadeRayOut()
	{
		feyAttackLine.SetWidth (_lineStartWidth, _pSettings.m_lineEndWidth);

		Color startToSetColor = _pSettings.m_startColor;
		startToSetColor.a = 0;

		Color endToSetColor = _pSettings.m_endColor;
		endToSetColor.a = 0;

		// Fades both line ends to zero alpha over m_fadeOutDuration while keeping their colours.
		feyAttackLine.DOColor (new Color2 (_pSettings.m_startColor, _pSettings.m_endColor), new Color2(startToSetColor, endToSetColor), _pSettings.m_fadeOutDuration).SetEase(_pSettings.m_fadeOutEase);

		float changingWidth = _pSettings.m_lineEndWidth;
		// Tweens the end width from m_lineEndWidth to m_lineExpandWidth over the same duration, so
		// the line widens as it fades.
		DOTween.To (() => changingWidth, x => 
			{
				changingWidth = x;
				feyAttackLine.SetWidth (_lineStartWidth, changingWidth);
			}, _pSettings.m_lineExpandWidth, _pSettings.m_fadeOutDuration).SetEase(_pSettings.m_fadeOutEase);

		// Keeps the line tracking until the fade ends, then stops FollowFey so the line no longer
		// updates.
		yield return new WaitForSeconds (_pSettings.m_fadeOutDuration);

		StopCoroutine ("FollowFey");
	}

	public void PrestigeDeactivate()
	{
		StopCoroutine ("FollowFey");

		feyTransform.DOKill ();
		StopCoroutine ("DamageMonsterRoutine");
		// Flies the fey back to its start position without hiding it; ActivateAncientFey brings it
		// back in.
		feyTransform.DOLocalMove (_feyStartPos, _flyInDuration).SetEase (_flyInEase);
	}

	public float GetAttackInterval()
	{
		return _ancientFeyAttackInterval;
	}

	void UpdateAncientFeyStats()
	{
		_ancientFeyAttackInterval = _pSettings.m_maxInterval - Mathf.Floor (CreatureManager.Instance.GetCreatureLevel () / 100f) * _pSettings.m_delayDescreaseValue;
		_ancientFeyAttackInterval = Mathf.Clamp (_ancientFeyAttackInterval, _pSettings.m_minInterval, _pSettings.m_maxInterval);
	}
}
