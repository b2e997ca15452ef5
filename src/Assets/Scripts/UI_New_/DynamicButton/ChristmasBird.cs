/*
 * A clickable bird that flies across the main camera view for the Christmas cookie event. Init
 * caches the camera bounds and hides it. Play resets state and spawns it just left of the view
 * heading right, then Update weaves it up and down while bouncing between the bounds. A click
 * hides the sprite, reports its position to the event mission, and despawns once the burst
 * particle ends.
 */
using System.Collections;
using UnityEngine;

public class ChristmasBird : MonoBehaviour, IFlyingBonusHandler
{
	// References.
	public bool m_isInScreen;

	public tk2dSprite m_sprite;
	public ParticleSystem m_clickedParticle;

	private EvtChristmasCollectCookie m_eventMission;

	// Local data.
	private bool	m_clicked;
	private bool	m_entered;

	Vector3 m_maxBoundPos;
	Vector3 m_minBoundPos;

	//Moving.
	Vector3 m_dir;
	float m_sinAngle;

	/// <summary>
	/// Any positive value means right with an unflipped sprite; zero or negative means left,
	/// mirrored.
	/// </summary>
	public float Direction
	{
		get { return m_dir.x; }
		set 
		{
			if (value > 0.0f )
			{
				m_dir.x			= 1.0f;
				m_sprite.FlipX	= false;
			}
			else
			{
				m_dir.x			= -1.0f;
				m_sprite.FlipX	= true;
			}
		}
	}

	public float m_speed = 1.0f;
	public float m_rotationSpeed = 10.0f;

	public float m_minVerticalIntensity = 30.0f;
	public float m_maxVerticalIntersity = 100.0f;
	public float m_startY = 2.0f;

	public void Init(EvtChristmasCollectCookie evtMission)
	{
		m_eventMission = evtMission;

		gameObject.SetActive(false);

		m_maxBoundPos = MainCameraSystem.MainCamMaxPoint;
		m_minBoundPos = MainCameraSystem.MainCamMinPoint;
	}

	void ResetDirection()
	{
		m_dir = Vector3.zero;
	}

	public void Play()
	{
		gameObject.SetActive(true);
		m_sprite.gameObject.SetActive(true);

		StartCoroutine(PlayBirdSound());

		ResetDirection();
		m_isInScreen = true;
		m_clicked = false;
		m_entered = false;

		Direction = 1.0f;
		transform.SetPositionXY(m_minBoundPos.x - 1.0f, m_startY);
	}

	IEnumerator PlayBirdSound()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
		yield return new WaitForSeconds(0.3f);
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
		yield return new WaitForSeconds(0.15f);
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
		yield return new WaitForSeconds(0.1f);
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
	}

	void Despawn()
	{
		gameObject.SetActive(false);
		m_isInScreen = false;
	}

	public void OnClick()
	{
		if (m_clicked)
			return;

		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);

		StartCoroutine(OnClickRoutine());
	}

	IEnumerator OnClickRoutine()
	{
		// Set first so repeat clicks during the particle are ignored.
		m_clicked = true;

		m_clickedParticle.Play();
		m_sprite.gameObject.SetActive(false);

		m_eventMission.OnClickBird(m_sprite.transform.position);

		while (m_clickedParticle.IsAlive())
			yield return null;

		Despawn();
	}

	void Update ()
	{
		if (!m_sprite.gameObject.activeSelf)
			return;

		// Moving.
		m_sinAngle += Time.deltaTime * Random.Range(m_minVerticalIntensity, m_maxVerticalIntersity);
		
		if (m_sinAngle > 360.0f)
			m_sinAngle -= 360.0f;

		// Degrees to radians; the angle's rate is redrawn each frame between the two intensity
		// values, so the wobble jitters.
		var angle = 0.01745329f * m_sinAngle;
		m_dir.y = Mathf.Sin(angle) ;

		// Normalizing holds total speed at m_speed, so vertical motion slows horizontal: (1, 0.5)
		// becomes about (0.89, 0.45).
		transform.position += m_dir.normalized * m_speed * Time.deltaTime;

		// Bounds are checked only after the bird first passes the left edge, since it spawns
		// outside them.
		if (!m_entered)
		{
			if (transform.position.x > m_minBoundPos.x)
				m_entered = true;
		}
		else
		{
			if (transform.position.x > m_maxBoundPos.x)
				Direction = -1.0f;
			else if(transform.position.x < m_minBoundPos.x)
				Direction = 1.0f;
		}
	}
}
