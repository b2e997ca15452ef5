/*
 * Moves coin loot to the player. Without m_stayOnScreen, the coin enters pick-up on its first
 * active frame. With it, the coin spreads for m_spreadDuration, then pauses particle movement and
 * drifts down while spinning. The pause ends when its stay timer runs out, it is clicked, or it
 * falls below the stage's tap bound, and particle movement then resumes. When the particle reports
 * arrival, PickUpImmediate returns the coin to the CurrencyManager pool and deactivates it. A
 * counter on CurrencyManager is shared by all coins and limits how many pickup sounds play.
 */
using UnityEngine;
using DG.Tweening;

public class LootableCoin : LootableBase, IFlyingBonusHandler
{
	public tk2dSprite m_coinSprite;
	public BigNumber m_amount;

	[Tooltip("Whether it will stay on the screen and accept OnClick input")]
	public bool m_stayOnScreen;
	[Header("The stay duration")]
	public float m_minStayDuration = 1.0f;
	public float m_maxStayDuration = 1.0f;
	[Tooltip("How long will the coin spread till it's ready to stay on the screen")]
	public float m_spreadDuration = 0.5f;
	[Tooltip("The rotating speed of the coin after pick up")]
	public float m_rotationSpeed = 1000.0f;
	[Header("Fall speed")]
	public float m_maxFallSpeed = 1.0f;
	public float m_minFallSpeed = 1.0f;

	float m_stayTimer;
	float m_spreadTimer;
	float m_fallSpeed = 1.0f;
	float m_rotateDirVar = 1.0f;

	/// <summary>
	/// Pickup sound plays only while the shared counter is below this, i.e. at most 3 outstanding
	/// plays.
	/// </summary>
	int m_maxCoinSfxCounter = 3;
	//------------------------------------------------------------
    void Awake()
    {
        if (m_explosionParticle == null)
        {
            m_explosionParticle = GetComponent<ExplosionParticle>();
        }
    }

	public override bool PickUpImmediate() {
		if (base.PickUpImmediate())
		{
			//Inform currency manager that this coin has been picked up
			ManagerBase<CurrencyManager>.Instance.PoolObject(this);
			// Decremented on every pickup, whether or not this coin played the sound.
			ManagerBase<CurrencyManager>.Instance.m_coinPickupSFXCounter--;

			this.gameObject.SetActive(false);
			return true;
		}
		return false;
	}

    protected override void Update_Active()
    {
		if (m_stayOnScreen)
        {
			// With a spread duration of zero or less this never runs, so the stay phase starts
			// only if movement is already paused.
			if (m_spreadTimer > 0.0f)
			{
				m_spreadTimer -= Time.deltaTime;
				if (m_spreadTimer < 0)
				{
					// Example: a 0.5 s spread at 60 fps pauses movement after about 30 frames.
					m_explosionParticle.pauseMovement = true;
				}
			}

			if (m_explosionParticle.pauseMovement)
			{
				m_stayTimer -= Time.deltaTime;
				transform.position += Vector3.down * m_fallSpeed * Time.deltaTime;

				//Check if it's completely out of the screen
				if (transform.position.y < ManagerBase<StageManager>.Instance.m_minTapBound.position.y)
				{
					// Leaving the bottom of the tappable area forces the stay to end this frame.
					m_stayTimer = -1;
				}

				if (m_stayTimer < 0)
                {
					//try to play audio
					if (ManagerBase<CurrencyManager>.Instance.m_coinPickupSFXCounter < m_maxCoinSfxCounter) {
						ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STARDUST_PICKUP);
						ManagerBase<CurrencyManager>.Instance.m_coinPickupSFXCounter++;
					}

					// Unpausing ends the stay block for good because the spread timer is already
					// below zero, so the sound check runs once per coin.
					m_explosionParticle.pauseMovement = false;
                }
			}
        }
        else
        {
			// Called every active frame, but only the first call succeeds, since the base then
			// moves the state to PICK_UP.
			PickUpLoot();
        }

		transform.Rotate(Vector3.forward * m_rotateDirVar * m_rotationSpeed * Time.deltaTime);
    }

	protected override void Update_PickUp()
	{
		transform.Rotate(Vector3.forward * m_rotateDirVar * m_rotationSpeed * Time.deltaTime);
	}

    protected override void Update_Inactive()
	{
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
		// Registered on each enable so a pooled coin reused later still reports arrival.
		m_explosionParticle.SetCallbackOnParticleReached(TargetReached);

		if (m_stayOnScreen)
        {
			m_stayTimer = Random.Range(m_minStayDuration, m_maxStayDuration);
			m_spreadTimer = m_spreadDuration;
			m_fallSpeed = Random.Range(m_minFallSpeed, m_maxFallSpeed);
			// Rotation direction multiplier used by both the active and pick-up spins.
			m_rotateDirVar = RandomEx.RandomBetweenTwo(-1.0f, 1.0f);
			// Rolled from the current value, so a 1000 setting gives 500 to 1000, and the next
			// enable rolls from that result.
			m_rotationSpeed = Random.Range(m_rotationSpeed * 0.5f, m_rotationSpeed);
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

	/// <summary>
	/// Only has an effect for staying coins.
	/// </summary>
	public void OnClick()
    {
        if (m_stayOnScreen)
        {
			// The next stay-phase decrement makes the timer negative and releases the coin. If
			// clicked during the spread, it releases on the first stay frame.
			m_stayTimer = 0.0f;
        }
    }
}
