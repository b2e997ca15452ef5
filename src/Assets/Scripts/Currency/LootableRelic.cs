/*
 * Handles relic loot. On pick-up it jumps to m_relicSize scale, picks a spin speed and explodes
 * toward its target. During pick-up the scale shrinks linearly back toward 1. On arrival it
 * returns to the CurrencyManager pool and deactivates.
 */
using UnityEngine;
using DG.Tweening;

public class LootableRelic : LootableBase
{
	public int m_relicValue;
	public float m_relicSize = 2; //The value by which it is scaled up when picked up

	/// <summary>
	/// Degrees per second. It is 0 until the first pick-up, so a fresh relic does not spin.
	/// </summary>
	private float m_rotationRand;

    //------------------------------------------------------------
    void Awake()
    {
        if (m_explosionParticle == null)
        {
            m_explosionParticle = GetComponent<ExplosionParticle>();
        }
    }

	protected override void Update()
	{
		// Rotates before the base dispatch, so the spin continues while paused.
		transform.Rotate(Vector3.forward * m_rotationRand * Time.deltaTime);
		base.Update();
	}

	public override bool PickUpLoot()
	{
		if (base.PickUpLoot())
		{
			transform.localScale = Vector3.one * m_relicSize;
			m_explosionParticle.SetCallbackOnParticleReached(TargetReached);
			
			float angleMin = 50, angleMax = 150;
			// Spin speed of 50 to 150 degrees per second.
			m_rotationRand = Random.Range(angleMin, angleMax);

			float angle = Mathf.Deg2Rad * Random.Range(0f, 180f);
			Vector3 pos = Vector3.zero; 

			pos.x = Mathf.Cos(angle);
			pos.y = Mathf.Sin(angle);

			m_explosionParticle.SetExplosion();

			return true;
		}
		return false;
	}

    public override bool PickUpImmediate()
    {
		if (base.PickUpImmediate())
		{
			//Inform currency manager that this relic has been picked up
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

		// Stops once the scale reaches 1 or less; the last step can go slightly below 1, e.g. 1.01
		// to about 0.993 at 60 fps.
		if (transform.localScale.x > 1)
		{
			// Shrinks by m_relicSize-1 per second, so with the default 2 it goes from 2 to 1 in
			// one second (2 - 1*0.016 = 1.984 after a 16 ms frame).
			float scale = transform.localScale.x - (m_relicSize - 1) * Time.deltaTime;
			transform.SetLocalScale(scale, scale);
		}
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
}
