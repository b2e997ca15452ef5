/*
 * Slides the hive in from the left, then runs one countdown timer per slot and summons that slot's
 * auto creature each time its timer runs out. Slots and timers sit in two parallel lists filled by
 * SetSpawner. UpdateQueenHive is meant to be called each frame and does nothing until the entry
 * tween completes and sets m_startSpawn. SetUpQueen has to run before Init or DisplayQueen,
 * because both place the hive relative to the position it records. The swim and jump coroutines
 * move the hive and switch Spine animations, and Reset stops them and empties the slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;

public class QueenHive : MonoBehaviour
{
	/// <summary>
	/// Captured by SetUpQueen; hiding and displaying both place the hive 5 units left of it.
	/// </summary>
	Vector3 m_initialPos;
	/// <summary>
	/// Set only when the entry tween completes and cleared by Reset; it gates spawning, the
	/// animations and particle swaps.
	/// </summary>
	bool m_startSpawn;
	bool m_pauseSpawn;

	[Header("Animation")]
	public SkeletonAnimation m_skeletonAnimation;

	[Header("Swim Animation")]
	[SerializeField] bool m_addNoise;
	[SerializeField] float m_tweenDuration;
	[Space(5.0f)]
	public AnimationCurve m_tweenCurve;
    [HideInInspector] public Spine.Skeleton m_spineSkeleton;
    [HideInInspector] public Spine.AnimationState m_spineAnimationState;
    const float m_goldenTransitionSpeed = 4.78260850f;

	Coroutine m_swimCoroutine;
	Coroutine m_jumpCoroutine;

	public Transform m_bodyBone;
	public Transform m_particleBone;

	public GameObject m_originalParticle;

	[SerializeField] Vector3 _particleOffset;

	public bool m_queenUnlocked = false;

	[HideInInspector] public GameObject extraParticle;

	/// <summary>
	/// Local position recorded after entry; the swim routine tweens back to its x.
	/// </summary>
	Vector3 m_oriPosition;

	public float SpineSkinAlpha
	{
		get { return m_spineSkeleton.A; }
		set { m_spineSkeleton.A = value; }
	}

	public Vector3 LumiSpawnPoint
	{
		get
		{
			// Spawn point is the world position of the original particle, wherever the bone has
			// carried it.
			return m_originalParticle.transform.position;
		}
	}

	/// <summary>
	/// Index i of m_slot and m_timer belongs to the same slot, so entries are added together in
	/// SetSpawner and cleared together in Reset.
	/// </summary>
	List<AutoCreatureSlot> m_slot = new List<AutoCreatureSlot>();
	List<float> m_timer = new List<float>();

	public float m_idleAnimationTimeScale = 1.0f;
	public float m_swimAnimationTimeScale = 1.0f;
	public float m_jumpAnimationTimeScale = 1.0f;

	[Header("Jump Animation Timers")]
	[SerializeField] private float m_moveDelay = 0.7f;
	[SerializeField] private float m_moveDistance = -1.6f;
	[SerializeField] private float m_swimDelay = 0.6f;
	[SerializeField] private float m_idleDelay = 0.7f;

	float m_delayBetweenSpawns = 0.5f;

	public void Init()
    {
		if (m_queenUnlocked)
        {
			DisplayQueen();
        }
        else
        {
			HideQueen();
        }
    }

	public void SetPauseSpawn(bool flag)
    {
		m_pauseSpawn = flag;
    }

	public void SetUpQueen()
    {
		m_initialPos = transform.position;

		m_spineAnimationState = m_skeletonAnimation.state;
		m_spineSkeleton = m_skeletonAnimation.Skeleton;
	}

	public void HideQueen()
    {
		transform.position = m_initialPos + Vector3.left * 5;
		gameObject.SetActive(false);
	}

	public void DisplayQueen()
    {
		DisplayQueen(null);
    }

	public void DisplayQueen(System.Action onComplete)
    {
		gameObject.SetActive(true);
		transform.position = m_initialPos + Vector3.left * 5;
		transform.DOMoveX(m_initialPos.x, 1.0f).OnComplete(()=>
        {
			OnCompleteEnter();
			if (onComplete != null)
            {
				onComplete();
            }
        });
    }

	/// <summary>
	/// With instantAttack the creature is summoned at once and its first wait is the full interval
	/// plus 2.75 s (interval 4 gives 6.75 s). Otherwise the first wait is random between 0 and the
	/// interval, which staggers the slots.
	/// </summary>
	public void SetSpawner(AutoCreatureSlot slot, bool instantAttack = false)
	{
		m_slot.Add(slot);

		if (instantAttack)
		{
			m_timer.Add(slot.m_finalSpawnInterval + 2.75f);
			var creature = ManagerBase<CreatureManager>.Instance.GetAutoCreature(slot.m_id);
			creature.FirstTimeSummon();
		}
        else
        {
			float timer = Random.Range(0, slot.m_finalSpawnInterval);
			m_timer.Add(timer);
		}
	}

	public void RefreshSpawnerTimer()
    {
		StartCoroutine(RefreshSpawnerRoutine());
	}

	public void OnCompleteEnter()
	{
		m_startSpawn = true;
		PlayIdleAnimation();
		m_oriPosition = transform.localPosition;
	}

	public void UpdateQueenHive()
	{
		if (!m_startSpawn)
		{
			return;
		}

		if (m_pauseSpawn)
        {
			return;
        }

		// Returning early freezes every timer, so no countdown advances while spawning is paused
		// or attacks are seized.
		if (ManagerBase<CreatureManager>.Instance.m_seizeAttack)
        {
			return;
        }

		for (int i = 0; i < m_timer.Count; ++i)
		{
			m_timer[i] -= Time.deltaTime;

			if (m_timer[i] < 0.0f)
			{
				// reset timer
				m_timer[i] = m_slot[i].m_finalSpawnInterval;
				// summon creature
				var creature = ManagerBase<CreatureManager>.Instance.GetAutoCreature(m_slot[i].m_id);
				creature.Play();
			}
		}
	}

	public void PlayIdleAnimation()
	{
		if (!m_startSpawn)
		{
			return;
		}

		// Fetches the state here as well, in case SetUpQueen has not filled it.
		if (m_spineAnimationState == null)
		{
			m_spineAnimationState = m_skeletonAnimation.state;
		}

		m_spineAnimationState.SetAnimation(0, "idle", true).timeScale = m_idleAnimationTimeScale;
	}

	public void PlaySwimAnimation()
	{
		if (!m_startSpawn)
		{
			return;
		}

		m_swimCoroutine = StartCoroutine(_SwimRoutine());
	}

	public void PlayJumpAnimation()
	{
		if (!m_startSpawn)
		{
			return;
		}

		m_jumpCoroutine = StartCoroutine(_JumpRoutine());
	}

	public void Reset()
	{
		m_startSpawn = false;

		if (m_swimCoroutine != null)
		{
			StopCoroutine(m_swimCoroutine);
		}

		if (m_jumpCoroutine != null)
		{
			StopCoroutine(m_jumpCoroutine);
		}

		m_slot.Clear();
		m_timer.Clear();
	}

	IEnumerator _SwimRoutine()
	{
		// Kills any running tween on the transform so it does not fight the per-frame movement
		// below.
		transform.DOKill();

		float backgroundTransitionSpd = ManagerBase<StageManager>.Instance.m_transitionSpd;
		float bgSize = ManagerBase<StageManager>.Instance.m_bgSize;
		// The hive moves left at background transition speed times background size until its local
		// x drops below a random point between -0.6 and -0.4.
		float endPos = Random.Range(-0.4f, -0.6f);
		while (true)
		{
			transform.localPosition += Vector3.left * (backgroundTransitionSpd * bgSize) * Time.deltaTime;
			
			if (transform.localPosition.x < endPos)
			{
				break;
			}
			yield return null;
		}

        // Plays idle once while tweening back to the recorded x, then loops idle when the tween
        // ends.
        m_spineAnimationState.SetAnimation(0, "idle", false).TimeScale = m_idleAnimationTimeScale;
		transform.DOLocalMoveX(m_oriPosition.x, 0.8f).OnComplete(() =>
		{
			m_spineAnimationState.SetAnimation(0, "idle", true).TimeScale = m_idleAnimationTimeScale;
		});
	}

	IEnumerator _JumpRoutine()
	{
        // Each delay counts from the end of the previous one, so with the defaults the move starts
        // at 0.7 s, squash and stretch at 1.3 s and idle at 2.0 s.
        yield return new WaitForSeconds(m_moveDelay);
		transform.DOLocalMoveX(m_moveDistance, m_tweenDuration).SetEase(m_tweenCurve);
		yield return new WaitForSeconds(m_swimDelay);
		m_spineAnimationState.SetAnimation(0, "squash & stretch 2", true).timeScale = m_jumpAnimationTimeScale;
		yield return new WaitForSeconds(m_idleDelay);
		m_spineAnimationState.SetAnimation(0, "idle", true).timeScale = m_idleAnimationTimeScale;

    }

	/// <summary>
	/// Stops the original particle and parents the new one to the particle bone at the serialized
	/// offset, turned -90° about z.
	/// </summary>
	public void AttachNewParticle(GameObject newParticle)
	{
		if (!m_startSpawn)
		{
			return;
		}

		m_originalParticle.GetComponent<ParticleSystem>().Stop();
		newParticle.GetComponent<ParticleSystem>().Play();

		newParticle.transform.SetParent(m_particleBone);
		newParticle.transform.localPosition = _particleOffset;
		newParticle.transform.localRotation = Quaternion.Euler(0, 0, -90);

		extraParticle = newParticle;
	}

	public void ResetParticle()
    {
		m_originalParticle.GetComponent<ParticleSystem>().Play();
	}

	public void RemoveEffectParticle()
    {
		extraParticle = null;
    }

	IEnumerator RefreshSpawnerRoutine()
	{
		// wait for end of frame
		yield return new WaitForEndOfFrame();

		// Waits one end of frame, then until the creature manager finishes recalculating stats, so
		// the timers are rerolled after the new stats are in place.
		while (ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats)
		{
			yield return null;
		}

		// Every timer is rerolled against the base interval of setting 1 rather than its own
		// slot's interval.
		float maxTimer = CreatureSettings.Instance.GetAutoCreatureBaseSetting(1).m_spawnInterval;

		for (int i = 0; i < m_timer.Count; ++i)
		{
			float timer = Random.Range(0, maxTimer);
			m_timer [i] = timer;
		}
	}

}
