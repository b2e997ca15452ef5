/*
 * Drives collectible loot through a three-state machine: each frame Update calls the virtual hook
 * for the current state, unless the object is paused. Enabling sets ACTIVE and disabling sets
 * INACTIVE. PickUpLoot moves ACTIVE to PICK_UP, and PickUpImmediate moves ACTIVE or PICK_UP to
 * INACTIVE. Both return whether the change happened, so subclasses run their pooling and effects
 * only on a real transition. Movement toward a target is handled by an ExplosionParticle
 * component.
 */
using UnityEngine;
using DG.Tweening;

public class LootableBase : MonoBehaviour
{
	public ExplosionParticle m_explosionParticle;
	public CurrencyManager.CurrencyType m_myCurrencyType;
	public bool m_pauseUpdate;

	/// <summary>
	/// Starts INACTIVE until OnEnable; only OnEnable, OnDisable and the two pick-up methods change
	/// it.
	/// </summary>
	protected State m_currentState = State.INACTIVE;

	//------------------------------------------------------------
	void Awake()
	{
		// Falls back to a component on the same object when none is assigned in the inspector.
		if (m_explosionParticle == null)
		{
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}

	public void SetPauseState(bool flag)
	{
		m_pauseUpdate = flag;
		// Pausing stops both the state hooks and the particle's own movement; needs
		// m_explosionParticle to be set.
		m_explosionParticle.pauseMovement = flag;
	}

	//------------------------------------------------------------
	protected virtual void Update()
	{
        if (m_pauseUpdate)
            return;

		switch(m_currentState)
		{
			case State.ACTIVE: { Update_Active(); break; }
			case State.INACTIVE: { Update_Inactive(); break; }
			case State.PICK_UP: { Update_PickUp(); break; }
		}
	}

	protected virtual void Update_Active()
	{

	}

	protected virtual void Update_Inactive()
	{

	}

	protected virtual void Update_PickUp()
	{

	}

	//------------------------------------------------------------
	protected virtual void OnEnable()
	{
		m_currentState = State.ACTIVE;
	}

	protected virtual void OnDisable()
	{
		m_currentState = State.INACTIVE;
	}

	//------------------------------------------------------------
	public virtual bool PickUpLoot()
	{
		if (m_currentState == State.ACTIVE)
		{
			// Stops any DOTween tweens on the transform before the pick-up phase begins.
			this.transform.DOKill();
			m_currentState = State.PICK_UP;
			return true;
		}
		return false;
	}

	public virtual bool PickUpImmediate()
	{
		// Also accepts PICK_UP so the arrival callback can finish a pick-up; an already INACTIVE
		// object returns false, so repeated calls do nothing.
		if (m_currentState == State.ACTIVE || m_currentState == State.PICK_UP)
		{
			m_currentState = State.INACTIVE;
			return true;
		}
		return false;
	}

	public void SetTargetTransform(Transform targetTransform)
	{
		m_explosionParticle.SetTarget(targetTransform);
	}

	public void SetExplosionAngle(float startAngle, float endAngle)
	{
		m_explosionParticle.m_startAngle = startAngle;
		m_explosionParticle.m_endAngle = endAngle;

		// Called after both angles are written so the explosion uses the new range.
		m_explosionParticle.SetExplosion();
	}

	//------------------------------------------------------------
	public enum State
	{
		ACTIVE,
		PICK_UP,
		INACTIVE
	}
}
