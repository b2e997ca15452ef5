/*
 * Handles light seed loot with the same flow as the other lootables: immediate pick-up, explosion
 * toward the target, and return to the CurrencyManager pool on arrival. It also spins for its
 * whole life.
 */
using UnityEngine;

public class LootableLightSeed : LootableBase
{
	public int m_amount;
	/// <summary>
	/// Degrees per second. It starts at 1 and is re-rolled on each pick-up, and a pooled seed keeps
	/// its last roll after being re-enabled.
	/// </summary>
	private float m_rotationRand = 1;

	void Awake()
	{
		if (m_explosionParticle == null)
		{
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}

	protected override void Update()
	{
		// Rotates before the base dispatch, so the spin continues even while m_pauseUpdate is set.
		transform.Rotate(Vector3.forward * m_rotationRand * Time.deltaTime);
		base.Update();
	}

	public override bool PickUpLoot()
	{
		if (base.PickUpLoot())
		{
			// Picks a spin speed from 0 to 360 degrees per second for the flight.
			m_rotationRand = Random.Range(0f, 360);
			m_explosionParticle.SetCallbackOnParticleReached(TargetReached);
			m_explosionParticle.SetExplosion();

			return true;
		}
		return false;
	}

	public override bool PickUpImmediate()
	{
		if (base.PickUpImmediate())
		{
			//Inform currency manager that this seed has been picked up
			ManagerBase<CurrencyManager>.Instance.PoolObject(this);

			this.gameObject.SetActive(false);
			return true;
		}
		return false;
	}

	protected override void Update_Active()
	{
		PickUpLoot();
	}

	protected override void Update_PickUp()
	{
		base.Update_PickUp();
	}

	void TargetReached(ExplosionParticle explosionParticle)
	{
		PickUpImmediate();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (m_explosionParticle == null)
		{
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (m_explosionParticle == null)
		{
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}
}
