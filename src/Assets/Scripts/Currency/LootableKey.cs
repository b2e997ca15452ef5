/*
 * Sends key loot straight to its target. On the first active frame it enters pick-up, registers
 * its arrival callback and starts the explosion. While flying it spins at a fixed rate. On
 * arrival, PickUpImmediate returns it to the CurrencyManager pool and deactivates it.
 */
using UnityEngine;
using DG.Tweening;

public class LootableKey : LootableBase
{
	public float m_timeDecrease;

	[SerializeField]
	float m_minExplosion;
	[SerializeField]
	float m_maxExplosion;

	//------------------------------------------------------------
	void Awake()
	{
		if (m_explosionParticle == null)
		{
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}

	//------------------------------------------------------------
	public override bool PickUpLoot()
	{
		if (base.PickUpLoot())
		{	
			// Runs only on the ACTIVE to PICK_UP transition, so the callback and explosion are set
			// up once per spawn.
			m_explosionParticle.SetCallbackOnParticleReached(TargetReached);
			m_explosionParticle.SetExplosion();

			return true;
		}
		return false;
	}

	public override bool PickUpImmediate() {

		if (base.PickUpImmediate())
		{
			//Inform currency manager that this key has been picked up
			ManagerBase<CurrencyManager>.Instance.PoolObject(this);

			// Deactivating runs OnDisable, which keeps the state INACTIVE for the next reuse from
			// the pool.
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
		// 1000 degrees per second around z, about 16.7 degrees per frame at 60 fps.
		transform.Rotate(Vector3.forward * 1000 * Time.deltaTime);
	}

	//------------------------------------------------------------
	void TargetReached(ExplosionParticle explosionParticle)
	{
		PickUpImmediate();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if(m_explosionParticle==null)
		{
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if(m_explosionParticle==null)
		{
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}
	//------------------------------------------------------------
}
