/*
 * Coin loot that collects itself: while active it tries to pick itself up every frame, and once
 * the base pick-up succeeds it starts its explosion particle and waits for the target-reached
 * event. That event finishes collection through PickUpImmediate, which returns the coin to
 * CurrencyManager's pool and deactivates it.
 */
using UnityEngine;
using DG.Tweening;

public class LootableFishCoins : LootableBase {
	[HideInInspector]
	public BigNumber m_amount;

	private void Awake() {
		if (m_explosionParticle == null) {
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}
	public override bool PickUpLoot() {
		if (base.PickUpLoot()) {
			m_explosionParticle.OnTargetReached += ParticleTargetReached;
			m_explosionParticle.SetExplosion();
			return true;
		} else {
			return false;
		}
	}

	public override bool PickUpImmediate() {
		// Detach the handler first so a pooled coin carries no stale subscription into its next
		// PickUpLoot, which adds it again.
		m_explosionParticle.OnTargetReached -= ParticleTargetReached;
		if (base.PickUpImmediate()) {
			ManagerBase<CurrencyManager>.Instance.PoolObject(this);
			gameObject.SetActive(false);
			return true;
		} else {
			return false;
		}
    }


    protected override void Update_Active() {
		PickUpLoot();
	}

	protected override void Update_PickUp() {
		base.Update_PickUp();

		// Revolve on z
		transform.Rotate(Vector3.forward * (1000f * Time.deltaTime));
	}

	void ParticleTargetReached(ExplosionParticle explosionParticle) {
		PickUpImmediate();
	}
	protected override void OnEnable() {
		base.OnEnable();
		if (m_explosionParticle == null) {
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}

	protected override void OnDisable() {
		base.OnDisable();
		if (m_explosionParticle == null) {
			m_explosionParticle = GetComponent<ExplosionParticle>();
		}
	}
}
