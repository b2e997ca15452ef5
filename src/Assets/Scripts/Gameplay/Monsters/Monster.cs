/*
 * Drives a Spine-animated enemy through damage, its idle, hit, resurface, disperse and death
 * animations, and the fey and relic objects attached to its bones. DamageEnemy updates the health
 * bar and hands death to MonsterManager. The animation members that return IEnumerator must be
 * started as coroutines by the caller. Every animation and color member uses the Spine state and
 * skeleton cached by InitRenderingProperties, and ResetProperties restores pose, scale, color and
 * attachments.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

/*
 * File: Monster.cs
 * Description:
 * 	Monster GameObject. Behavior and interaction with world.
 */
public class Monster : Enemy
{
	public AREA_TYPE m_areaType;

	public Transform m_monsterBallPivot;
	public ParticleSystem m_resurfaceParticle;
	public SkeletonAnimation m_skeletonAnimation;
	public Transform m_shadowTrans;

	/// <summary>
	/// Null until InitRenderingProperties runs, so animation and color members depend on it having
	/// run first.
	/// </summary>
	Spine.AnimationState m_spineAnimationState;
	Spine.Skeleton m_spineSkeleton;

	Coroutine m_grayscaleCoroutine = null;

	#region DebugOnly
	public bool m_manualColorAdjust = false;
	public float m_manualValue = 0f;
	#endregion
	
	[Header("Animation Data")]
	public AnimationCurve m_spawnShadowAnimCurve;
	public AnimationCurve m_despawnShadowAnimCurve;

	List<FeyScript> m_myFeyList = new List<FeyScript>();
	public Transform[] m_feySpawnPosList;
	
	BigNumber _feyPrice;

	bool hasRelic = false;
	GameObject relicGO;

	public float m_idleAnimationTimeScale = 1f;

	public bool SkeletalAnimationActive
	{
		set
		{
			m_skeletonAnimation.gameObject.SetActive(value);
		}
	}

	public bool IsDead
	{
		get { return (m_currHp <= 0); }
	}


	protected override void InitCustomData()
	{
		InitRenderingProperties();
	}

	public override void SetStats(BigNumber health, BigNumber gold, MONSTER_TYPE type)
	{
		base.SetStats(health, gold, type);
	}

	public void ResetProperties()
	{
		if (m_myFeyList.Count > 0) {
			for (int i = 0; i < m_myFeyList.Count; i++)
			{
				m_myFeyList[i].ResetFey();
			}
			m_myFeyList.Clear();
		}

		m_spineAnimationState.ClearTracks();
		m_spineSkeleton.SetSlotsToSetupPose();
		m_skeletonAnimation.transform.localScale = Vector3.one;

		// Restores full alpha, which MonsterDeathAnimation drives to zero.
		MonsterColor = Color.white;

		// The Unity null check also skips a relic that was already destroyed.
		if (hasRelic && relicGO) {
			Destroy(relicGO);
			hasRelic = false;
		}

	}

	public override void DamageEnemy(BigNumber damage)
	{
		// Hits are ignored while the stage is ready to swap or the monster is invulnerable.
		if (ManagerBase<StageManager>.Instance.m_readyToSwap) { return; }
		if (m_isInvulnerable) { return; }

		m_currHp -= damage;

		// HP is clamped at zero. The hit animation plays whenever the result is not negative, so a
		// hit landing exactly on zero still plays it.
		if (m_currHp < 0) // reset
		{
			m_currHp = 0;
		} else {
			HurtAnimation();
		}

		float healthRatio = (m_currHp / m_maxHp).ToFloat();
		string healthText = CalculationSystem.ValueToString(m_currHp);
		ManagerBase<MonsterManager>.Instance.EventMonsterDamaged(damage);


		ManagerBase<StageManagerUI>.Instance.UpdateMonsterHealthBar(healthRatio, ref healthText);
		if (m_currHp <= 0f)
		{
			// With the flag set, later hits return early, so MonsterDied is not reached again
			// while it stays set.
			m_isInvulnerable = true;
			ManagerBase<MonsterManager>.Instance.MonsterDied(this);
		}
	}

	/// <summary>
	/// Splits _feyPrice across the attached fey and gives the rounding difference to the last one,
	/// so the payouts add up to the price. With a price of 10, three fey and Round giving 3, the
	/// remainder is 1 and the payouts are 3, 3 and 4. The list is emptied afterwards.
	/// </summary>
	public void ReleaseFeyReward()
	{
		BigNumber splitPrice = new BigNumber();
		BigNumber remainder = new BigNumber();

		if (m_myFeyList.Count > 0)
		{
			splitPrice = BigNumber.Round(_feyPrice / (BigNumber)m_myFeyList.Count);
			remainder = BigNumber.Round(_feyPrice - (splitPrice * (BigNumber)m_myFeyList.Count));
		} else {
			splitPrice = _feyPrice;
			remainder = 0;
		}

		for (int i = 0; i < m_myFeyList.Count; i++)
		{
			if (i == m_myFeyList.Count-1)
			{
				splitPrice += remainder;
			}

			m_myFeyList[i].ReleaseFey(splitPrice);
		}

		m_myFeyList.Clear();
	}

	public override void RecalculateGold()
	{
		m_currGold = CalculationSystem.CalculateMonsterGold(ManagerBase<PlayerManager>.Instance.Stage, m_monsterType);
	}

	public void SetFey(FeyScript fey, Transform feyBoneTrans)
	{
		m_myFeyList.Add(fey);

		fey.isOwned = true;
		fey.gameObject.SetActive(true);
		fey.transform.SetParent(feyBoneTrans);
	
		fey.transform.localScale = Vector3.one;
		fey.transform.localEulerAngles = Vector3.zero;
		fey.transform.localPosition = Vector3.forward * 0.1f;
	}

	/// <summary>
	/// Pays out at once, so fey must be attached with SetFey before this call; fey added later wait
	/// for the next call.
	/// </summary>
	public void SetFeyPrice(BigNumber price)
	{
		_feyPrice = price;
		ReleaseFeyReward();
	}

	public void SetRelic(GameObject relic, Transform trans)
	{
		relicGO = relic;
		relic.SetActive(true);
		relic.transform.SetParent(trans);
		relic.transform.localScale = Vector3.one;
		relic.transform.localEulerAngles = Vector3.zero;
		// Sits at -0.1 on local z, opposite the fey at +0.1.
		relic.transform.localPosition = Vector3.forward * -0.1f;
		tk2dSprite sprite = relic.GetComponent<tk2dSprite>();
		if (sprite) {
			sprite.scale = new Vector3(0.45f, 0.45f, 1f);
		}
		hasRelic = true;
	}

	public void IdleAnimation() 
	{
		var trackEntry = m_spineAnimationState.SetAnimation(0, "idle", true);

		trackEntry.timeScale = m_idleAnimationTimeScale;
	}

	public void HurtAnimation()
	{
		var trackEntry = m_spineAnimationState.SetAnimation(0, "hit", false);
		// Once the one-shot hit ends, the handler switches back to the looping idle.
		trackEntry.Complete += CompleteHurtAnimation;
	}

	private void CompleteHurtAnimation(TrackEntry trackEntry)
	{
		IdleAnimation();
	}

	
	/// <summary>
	/// Plays resurface at double speed and hides the skeleton object for one frame. The shadow then
	/// grows from zero to 0.7 over track.AnimationEnd seconds.
	/// </summary>
	public IEnumerator ResurfaceAnim()
	{
		transform.localScale = Vector3.zero;
		m_shadowTrans.localScale = Vector3.zero;

		transform.localScale = Vector3.one;

		TrackEntry track = m_spineAnimationState.SetAnimation(0, "resurface", false);
		track.TimeScale = 2f;
		SkeletalAnimationActive = false; 
		yield return new WaitForEndOfFrame(); 
		SkeletalAnimationActive = true; 

		m_shadowTrans.DOScale(Vector3.one * 0.7f, track.AnimationEnd).SetEase(m_spawnShadowAnimCurve);
		m_resurfaceParticle.Play();
		yield return new WaitForSeconds(0.1f);
	}
	
	public IEnumerator DisperseAnim()
	{
		m_spineAnimationState.ClearTrack(0);
		TrackEntry track = m_spineAnimationState.SetAnimation(0, "disperse", false);
		track.TimeScale = 2f;

		m_shadowTrans.localScale = Vector3.forward;
		m_shadowTrans.DOScale(Vector3.zero, track.AnimationEnd).SetEase(m_despawnShadowAnimCurve);
		m_resurfaceParticle.Play();
		
		yield return new WaitForSeconds(track.AnimationEnd);
	}

	/// <summary>
	/// Each frame lowers alpha by Time.deltaTime / 0.35, so a fade from full opacity takes about
	/// 0.35 seconds. With 1 - alpha as the Lerp factor, the skeleton narrows to zero width,
	/// stretches toward height 5, and the shadow shrinks to zero. At alpha 0.5, a width of 1
	/// becomes 0.5.
	/// </summary>
	public IEnumerator MonsterDeathAnimation(bool autoDespawn = false)
	{
		Color colorCache = MonsterColor;
		Vector3 scale = m_skeletonAnimation.transform.localScale;

		float scaleX = scale.x;
		float scaleY = scale.y;

		Vector3 shadowScale = m_shadowTrans.localScale;
		float shadowScaleX = shadowScale.x;
		float shadowScaleY = shadowScale.y;

		while (MonsterColor.a > 0)
		{
			float transparencyDec = Time.deltaTime / 0.35f;
			colorCache.a -= transparencyDec;
			MonsterColor = colorCache;

			scale.x = Mathf.Lerp(scaleX, 0, 1 - MonsterColor.a);
			scale.y = Mathf.Lerp(scaleY, 5, 1 - MonsterColor.a);

			shadowScale.x = Mathf.Lerp(shadowScaleX, 0, 1 - MonsterColor.a);
			shadowScale.y = Mathf.Lerp(shadowScaleY, 0, 1 - MonsterColor.a);

			m_shadowTrans.localScale = shadowScale;
			m_skeletonAnimation.transform.localScale = scale;

			yield return null;
		}
	
		if (autoDespawn) {
			ManagerBase<MonsterManager>.Instance.Despawn(this);
		}
	}

	private void InitRenderingProperties()
	{
		m_spineAnimationState = m_skeletonAnimation.state;
		m_spineSkeleton = m_skeletonAnimation.skeleton;
	}

	Color MonsterColor
	{
		get { return m_spineSkeleton.GetColor(); }
		set { Color color = m_spineSkeleton.GetColor(); color = value; m_spineSkeleton.SetColor(color); }
	}

	public void SetTexture(string skinName)
	{
		m_spineSkeleton.SetSkin(skinName);
	}

	void Update()
	{
		if (m_manualColorAdjust)
		{
			Color newColor = MonsterColor;
			newColor.a = m_manualValue;
			MonsterColor = newColor;
		}
	}
}
