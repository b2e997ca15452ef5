/*
 * A clickable bat for the Halloween pumpkin event that drifts diagonally in a box spanning the
 * camera width at heights 2.7 to 3.7. Init fixes the box, heads right and picks a random vertical
 * heading. Play starts a looping flight sound and an endless glow pulse and places it left of the
 * box. Update bounces each axis on its own. A click hides the sprite and reports its position, and
 * Despawn, after the particle ends, kills the glow and returns the sound.
 */
using System.Collections;
using UnityEngine;

using DG.Tweening;

public class HalloweenBird : MonoBehaviour, IFlyingBonusHandler
{
	public enum HORIZONTAL_STATE { Left, Right, TOTAL}
	public enum VERTICAL_STATE { Up, Down, TOTAL}

	// References.
	public bool m_isInScreen;

	public GameObject m_spriteGO;
	public ParticleSystem m_clickedParticle;
	public tk2dSprite m_internalGlowSprite;

	private LoopAudioSource m_loopAudioSource;

	[Header("Animation Settings")]
	public float m_speed = 1f;
	public float m_glowTime = 1f;

	private Vector3 m_startPos;
	private Vector3 m_endPos;
	private HORIZONTAL_STATE m_currHorizontalState;
	private VERTICAL_STATE m_currVerticalState;
	private Tween m_glowTween;

	// Event Mission reference.
	private EvtHalloweenCollectPumpkin m_eventMission;

	// Local data.
	private bool m_clicked;

	public void Init(EvtHalloweenCollectPumpkin evtMission)
	{
		m_eventMission = evtMission;
		gameObject.SetActive(false);

		m_startPos = MainCameraSystem.MainCamMinPoint;
		m_startPos.y = 2.7f;
		m_endPos = MainCameraSystem.MainCamMaxPoint;
		m_endPos.y = 3.7f;

		transform.SetPositionXY(m_startPos.x - 0.5f, 3.0f);
		m_currHorizontalState = HORIZONTAL_STATE.Right;
		// Random.Range with ints excludes the upper bound, so this yields Up or Down, never TOTAL.
		m_currVerticalState = (VERTICAL_STATE)Random.Range(0, (int)VERTICAL_STATE.TOTAL);
	}

	public void Play()
	{
		m_loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.CAM_BIRD_FLY, recursive: true);
		gameObject.SetActive(true);
		m_spriteGO.SetActive(true);

		transform.SetPositionXY(m_startPos.x - 0.5f, 3.0f);
		m_isInScreen = true;
		m_clicked = false;

		m_internalGlowSprite.SetAlpha(0f);

		// Fades the glow alpha from 0 to 1 over m_glowTime and back forever; since it never ends
		// on its own, Despawn must kill it.
		m_glowTween = DOTween.ToAlpha(
			getter: () => m_internalGlowSprite.color,
			setter: x => m_internalGlowSprite.color = x,
			1.0f,
			m_glowTime
		).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutSine);
	}

	void Despawn()
	{
		gameObject.SetActive(false);
		m_isInScreen = false;

		if (m_glowTween != null)
		{
			m_glowTween.Kill();
			m_glowTween = null;
		}
		if(m_loopAudioSource != null)
			ManagerBase<AudioManager>.Instance.ReturnAudioObject(m_loopAudioSource, forceStop: true);
	}

	void Update ()
	{
		if (m_currHorizontalState == HORIZONTAL_STATE.Right)
		{
			transform.position += Vector3.right * m_speed * Time.deltaTime;
			if (transform.position.x > m_endPos.x)
				m_currHorizontalState = HORIZONTAL_STATE.Left;
		}
		else if(m_currHorizontalState == HORIZONTAL_STATE.Left)
		{
			transform.position += Vector3.left * m_speed * Time.deltaTime;

			if (transform.position.x < m_startPos.x)
				m_currHorizontalState = HORIZONTAL_STATE.Right;
		}

		if (m_currVerticalState == VERTICAL_STATE.Up)
		{
			transform.position += Vector3.up * m_speed * Time.deltaTime;
			if (transform.position.y > m_endPos.y)
				m_currVerticalState = VERTICAL_STATE.Down;
		}
		else if (m_currVerticalState == VERTICAL_STATE.Down)
		{
			transform.position += Vector3.down * m_speed * Time.deltaTime;

			if (transform.position.y < m_startPos.y)
				m_currVerticalState = VERTICAL_STATE.Up;
		}
	}

	public void OnClick()
	{
		if (m_clicked)
			return;

		StartCoroutine(OnClickRoutine());
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PUMPKIN_TAP);
	}

	IEnumerator OnClickRoutine()
	{
		// Set first so further clicks are ignored while the particle plays.
		m_clicked = true;
		m_clickedParticle.Play();
		m_spriteGO.SetActive(false);
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);

		m_eventMission.OnClickBat(m_spriteGO.transform.position);

		while (m_clickedParticle.IsAlive())
			yield return null;

		Despawn();
	}
}
