/*
 * Fires a projectile from a point toward the screen's left edge, scrolls it with the stage, and
 * disables the fairies it overlaps. Init must run before Fire so that m_endPos holds the world
 * position of the viewport's bottom-left corner. Fire randomizes the speed and target height.
 * Update moves the ball until it passes that edge, then deactivates it.
 */
using System;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class MonsterBall : MonoBehaviour
{
	public CircleCollider2D m_collider;
	public ParticleSystem m_hitCreatureParticle;
	public LayerMask m_fairyLayer;
	public LayerMask m_autoCreatureLayer;

	public GameObject m_darkBallSprite;
	public SkeletonAnimation m_darkBallSpine;

	Vector3 m_startPos;
	Vector3 m_endPos;
	Vector3 m_direction;

	float m_time;
	float m_magnitude = 1f;
	float m_verticalSpeed = 1f;
	float m_horizontalSpeed = 1f;

	[Space]
	public float m_minHorizontalSpeed = 3f;
	public float m_maxHorizontalSpeed = 4f;

	public void Init()
	{
		m_endPos = MainCameraSystem.MainCamera.ViewportToWorldPoint(new Vector3(0, 0));
	}

	public void Fire(Vector3 firePos)
	{

		gameObject.SetActive(true);
		transform.localScale = Vector3.forward;
		transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutSine);
		
		m_time = Time.time;
		// A phase of 270° gives sin -1, so m_startPos sits m_magnitude above firePos and the ball
		// starts at firePos.y. With magnitude 1 and firePos.y 2, the start is 3 and the ball is
		// placed at 2. This uses the previous magnitude, which is rolled again below.
		float currentStage = 270f * Mathf.Deg2Rad;
		float newY = Mathf.Sin(currentStage);

		Vector3 pos = firePos;
		pos.z = -300f;
		pos.y = firePos.y + (m_magnitude);
		m_startPos = pos;
		pos.y = m_startPos.y + (m_magnitude * newY);
		transform.position = pos;
		
		m_time = currentStage;

		m_darkBallSpine.AnimationState.SetAnimation(0, "animation", true);
		
		m_magnitude = UnityEngine.Random.Range(0.5f, 2f);
		m_horizontalSpeed = UnityEngine.Random.Range(m_minHorizontalSpeed, m_maxHorizontalSpeed);
		m_verticalSpeed = UnityEngine.Random.Range(1.5f, 2.5f); 
		
		// The target is the left edge at a random height from 0 to 7, on the ball's own z.
		Vector3 end = m_endPos;
		end.y = UnityEngine.Random.Range(0f, 7f);
		end.z = transform.position.z;

		m_direction = (end - transform.position).normalized;
	}
	
	void Update()
	{
		UpdateLinearMovement();
		
		Vector3 pos = transform.position;
		// Moving adds a leftward scroll of 0.125 × m_transitionSpd × m_bgSize per second, and
		// Flying twice that.
		if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Moving)
		{
			pos.x -= ManagerBase<StageManager>.Instance.m_transitionSpd * 0.5f * 0.25f * ManagerBase<StageManager>.Instance.m_bgSize * Time.deltaTime;
		} else if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Flying)
		{
			pos.x -= ManagerBase<StageManager>.Instance.m_transitionSpd * 0.25f * ManagerBase<StageManager>.Instance.m_bgSize * Time.deltaTime;
		}

		transform.position = pos;

		// Deactivates once x plus the collider radius passes m_endPos.x.
		if (transform.position.x + m_collider.radius < m_endPos.x) {
			gameObject.SetActive(false);
			m_darkBallSpine.AnimationState.SetEmptyAnimation(0, 0);
		}
	}

	void UpdateSinMovement()
	{
		m_time += m_verticalSpeed * Time.deltaTime;
		
		Vector3 pos = transform.position;
		float newY = Mathf.Sin(m_time);

		pos.y = m_startPos.y + (m_magnitude * newY);

		pos.x -= m_horizontalSpeed * Time.deltaTime;
		transform.position = pos;
	}

	void UpdateLinearMovement() 
	{
		transform.position += m_direction * Time.deltaTime * m_horizontalSpeed;
	}
	
	void OnTriggerEnter2D(Collider2D collider)
	{
		GameObject gO = collider.gameObject;
		if (gO.BitShiftLayer() == (int)m_fairyLayer)
		{
			PlayerFairy playerFariy = gO.GetComponent<PlayerFairy>();
			// Stays set until OnTriggerExit2D clears it.
			playerFariy.m_isDisable = true;
		} else if (gO.BitShiftLayer() == (int)m_autoCreatureLayer)
		{
			AutoCreature autoCreature = gO.GetComponent<AutoCreature>();

			// Particles burst only when CheckHitResult returns false.
			if (autoCreature.CheckHitResult() == false)
			{
				m_hitCreatureParticle.transform.position = gO.transform.position;
				m_hitCreatureParticle.Emit(12);
			}
		}
	}

	void OnTriggerExit2D(Collider2D collider)
	{
		GameObject gO = collider.gameObject;
		if (gO.BitShiftLayer() == (int)m_fairyLayer)
		{
			PlayerFairy playerFariy = gO.GetComponent<PlayerFairy>();
			playerFariy.m_isDisable = false;
		}
	}
}
