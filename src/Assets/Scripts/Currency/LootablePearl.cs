/*
 * Handles pearl loot: it enters pick-up on its first active frame, explodes toward its target, and
 * on arrival returns to the CurrencyManager pool and deactivates.
 */
using UnityEngine;

public class LootablePearl : LootableBase
{
	public int m_amount;

	public override bool PickUpLoot()
	{
		if (base.PickUpLoot())
		{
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
			//Inform currency manager that this pearl has been picked up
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

	void TargetReached(ExplosionParticle explosionParticle)
	{
		PickUpImmediate();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Without its own Awake, an unassigned particle reference is first filled here.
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
