/*
 * Drag button for the tapper fairy perk. Init ties it to the perk's activation timer and to
 * AbilityManager charge and activation events. Dragging draws a laser from the button to an
 * indicator under the pointer. Releasing inside the box between the min and max points activates
 * the perk when it is ready, or opens an info popup when it is not. While activated, the state is
 * Activating, and coroutines drive a radial timer and a pulsing glow until the timer completes.
 * The button then returns to NotReady and redraws the charge gauge.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TapperFairyButtonUI : DragButtonBase
{
	public enum STATE
	{
		NotReady,
		Activating,
		Normal
	}

	public Color m_activationColor;
	public Color m_activationGlowColor;

	public Color m_deactivationColor;
	public Color m_deactivationGlowColor;

	public STATE m_previousState;

	public STATE m_currentState;
	[Header("Icon Objects")]
	public tk2dSprite m_iconSprite;
	public tk2dClippedSprite m_dimClippedSprite;
	public tk2dClippedSprite m_highlightClippedSprite;
	public tk2dTextMesh m_timerTxt;

	public PerkItemChargeable m_perkItem;

	public tk2dRadialSprite m_radialSprite;

	public Transform m_minPoint;
	public Transform m_maxPoint;

	public Vector3 m_indicatorOffset;

	[Header("Effect Objects")] 
	public LaserTrailObject m_laserTrail;
	public Transform m_laserSource;
	public tk2dSprite m_activationGlow;

	private PowerUp m_powerUp;

	/// <summary>
	/// Built once in Init from the world positions of the min and max points; later movement of
	/// those points does not update it.
	/// </summary>
	private Bounds m_activationBound;

	private Coroutine m_radialRoutine;
	private Coroutine m_glowRoutine;

	public ParticleSystem m_obtainChargeEffect;
	public ParticleSystem m_arrowGlow;

	[Header("Indicator")]
	public tk2dSpriteAnimator m_spriteIndicator;
	public Transform m_spriteIndicatorPos;
	public tk2dSprite m_glowSprite;
	public GameObject m_dropletsParticle;

	[Header("Arrow Sprites")]
	public GameObject m_arrowGuideGo;
	public tk2dSprite[] m_dotSprites;
	Coroutine m_arrowGuideAnimRoutine;

	LoopAudioSource m_loopAudioSource;
	Tween m_jumpTween;

	public override void Init()
	{
		base.Init();

		//init perk        
		m_perkItem = AbilityManager.Instance.m_tapperFairyPerk;
		m_powerUp = m_perkItem.m_powerUp;
		// Timer ticks update the countdown text, and completion returns the button to the charging
		// state.
		m_powerUp.m_activationTime.SetUpdateSecondCallback(OnUpdateSecond);
		m_powerUp.m_activationTime.SetUpdateCompleteCallback(OnUpdateComplete);
		AbilityManager.Instance.m_onPerkChargeGain += OnUpdateChargeGain;
		AbilityManager.Instance.m_onPowerUpActivate += OnPowerUpActivated;

		m_onDragStart += OnDragStart;
		m_onDragUpdate += OnDragUpdate;
		m_onDragComplete += OnDragComplete;

		m_arrowGlow.gameObject.SetActive( false );

		UpdateProgress();

		//min, max Point 설정. 여기에 activationBound 도 포함됨.
		m_activationBound.SetMinMax(m_minPoint.position, m_maxPoint.position);

		m_laserTrail.DeactivateLaser();
		m_spriteIndicator.gameObject.SetActive(false);
		m_activationGlow.gameObject.SetActive(false);

		ActivateArrowGuide( m_perkItem.IsReady );

		// The starting state depends only on charge: full gives Normal, anything less gives
		// NotReady.
		if (m_perkItem.m_currCharge >= m_perkItem.m_maxCharge)
		{
			SetState(STATE.Normal);
		}
		else
		{
			SetState(STATE.NotReady);
		}

		m_laserTrail.Init(m_laserSource);

		// The button stays hidden until the tutorial flag is set; SpawnTapperFairy turns it back
		// on.
		if( !TutorialManager.Instance.m_introduceTapperFairy )
		{
			gameObject.SetActive( false );
		}


	}

	void OnDragStart()
	{
		// The looping sound is kept so OnDragComplete can return it.
		m_loopAudioSource = AudioManager.Instance.PlayLoopSFX(AudioDefination.FAIRY_SPAWN);

		// The laser color tells the player during the drag whether releasing can activate the
		// perk.
		if (m_perkItem.IsReady)
		{
			m_laserTrail.SetColor(m_activationColor, m_activationGlowColor);
		}
		else
		{
			m_laserTrail.SetColor(m_deactivationColor, m_deactivationGlowColor);
		}
		m_laserTrail.ActivateLaser(true, true);

		//indicator Start = current Pos + offset
		Vector3 pos = transform.position;
		// The indicator is moved to the laser source's depth so both draw at the same z.
		pos.z = m_laserSource.transform.position.z;
		m_spriteIndicator.gameObject.SetActive(true);
		SetIndicatorPos(pos);
		SetIndicatorColor();
	}

	void OnDragUpdate(Vector2 pixelPos)
	{
		Vector3 pos = transform.position;
		pos.z = m_laserSource.transform.position.z;

		Vector3 worldPos = MainCameraSystem.MainCamera.ScreenToWorldPoint(pixelPos);
		// Only the screen position matters; z is forced to the laser depth.
		worldPos.z = pos.z;
		SetIndicatorPos(worldPos);

		//laser length 계산
		m_laserTrail.UpdateLasersLength(m_spriteIndicatorPos.position);
	}

	void OnDragComplete(Vector2 pixelPos)
	{
		Vector3 pos = MainCameraSystem.MainCamera.ScreenToWorldPoint(pixelPos);
		// Setting z to the box's min z makes the containment test depend on x and y only.
		pos.z = m_activationBound.min.z;

		if (m_loopAudioSource != null)
			AudioManager.Instance.ReturnAudioObject(m_loopAudioSource);

		// Releasing outside the box does nothing beyond hiding the indicator and laser below.
		if(m_activationBound.Contains(pos))
		{
			if (m_perkItem.IsReady)
			{
				AnalyticsManager.Instance.AcivateTapperFairy(0);

				AudioManager.Instance.PlaySFX(AudioDefination.GEM_PICKUP);
				AbilityManager.Instance.ActivateTapperFairy();
				ActivateArrowGuide( false );
			}
			else
			{
				StageManagerUI.Instance.DisplayTapperFairyUIPopUp(StageManagerUI.POP_STYLE.Stack);
			}
		}

		m_spriteIndicator.gameObject.SetActive(false);
		m_laserTrail.DeactivateLaser();
	}

	void SetIndicatorColor()
	{
		if (m_perkItem.IsReady)
		{
			m_spriteIndicator.Play("TapperFairyReady");
			m_glowSprite.SetColor(41,235,255, 0.3f);
			//droplet particle gameobj 켜기
			m_dropletsParticle.gameObject.SetActive(true);
		}
		else
		{
			m_spriteIndicator.Play("TapperFairyNotReady");
			m_glowSprite.SetColor(169, 169, 169, 0.3f);
			//droplet particle gameobj 끄기
			m_dropletsParticle.gameObject.SetActive(false);
		}
	}

	void SetIndicatorPos(Vector3 pos)
	{
		m_spriteIndicator.transform.position = pos + m_indicatorOffset;
	}

	void OnUpdateChargeGain(PerkItemChargeable perkItem)
	{
		if(m_perkItem == perkItem)
		{
			UpdateProgress();
		}
	}

	void OnPowerUpActivated(PowerUp powerUp)
	{
		if(m_perkItem.m_powerUp == powerUp)
		{
			SetState(STATE.Activating);

			OnUpdateSecond();

			//playGloingAnim.
			PlayGlowAnimation();
			// While active, the dim overlay is clipped to zero height and the highlight shows in
			// full.
			m_dimClippedSprite.ClipRect = new Rect(0, 0, 1f, 0f);
			m_highlightClippedSprite.ClipRect = new Rect(0, 0, 1f, 1f);
			if(m_radialRoutine != null)
			{
				// Any earlier radial routine is stopped so only one drives the radial sprite.
				StopCoroutine(m_radialRoutine);
			}
			StartCoroutine(UpdateRadial());
			// Dragging stays off while the perk runs; OnUpdateComplete turns it back on.
			m_dragEnable = false;
		}
	}

	void ActivateArrowGuide( bool flag )
	{
		m_arrowGuideGo.SetActive( flag );

		// The running dot animation is stopped before any restart, so two routines never animate
		// the same dots.
		if(m_arrowGuideAnimRoutine != null)
		{
			StopCoroutine( m_arrowGuideAnimRoutine );
			m_arrowGuideAnimRoutine = null;
		}

		if(flag)
		{
			m_arrowGuideAnimRoutine = StartCoroutine( PlayArrowSpriteAnimation() );
		}

		//arrow glow도 이때 켜준다.
		m_arrowGlow.gameObject.SetActive(flag);
	}

	public void UpdateProgress()
	{
		// Worked example: max charge 10 scales to 12. With a charge of 6, the dim value is 1 -
		// 6/12 = 0.5, minus 0.1 = 0.4, so the highlight gets 0.6. A charge of 10 gives about 0.067
		// dim, and a charge of 0 skips the subtraction and stays fully dimmed at 1.
		float maxCharge = m_perkItem.m_maxCharge * 1.2f;
		float normalizedValue = 1 - m_perkItem.m_currCharge / maxCharge;
		if(m_perkItem.m_currCharge > 0)
		{
			//약간 앞서서 차오르는 식으로.. 최소 0.1 은 비우고...
			normalizedValue -= 0.1f;
			if( normalizedValue < 0f)
			{
				normalizedValue = 0f;
			}
		}

		m_dimClippedSprite.ClipRect = new Rect(0f, 0f, 1f, normalizedValue);
		m_highlightClippedSprite.ClipRect = new Rect(0f, 0f, 1f, 1-normalizedValue);

		if(m_perkItem.IsReady)
		{
			ActivateArrowGuide( true );
			//play glow animation.
			PlayGlowAnimation();
		}

		// The indicator is refreshed so its animation and glow match readiness after each charge
		// change.
		SetIndicatorColor();
	}

	void OnUpdateSecond()
	{
		// Refreshed on each timer second callback and once when activation starts.
		m_timerTxt.text = m_powerUp.m_activationTime.DisplayMinuteType();
	}

	void OnUpdateComplete()
	{
		//radialSprite 끊기.
		m_dimClippedSprite.ClipRect = new Rect(0, 0, 1f, 1f);

		//state update
		m_dragEnable = true;
		SetState(STATE.NotReady);
		UpdateProgress();
	}

	/// <summary>
	/// The highlight is hidden only while Activating, and the timer text and radial sprite are
	/// shown only then.
	/// </summary>
	void SetState(STATE state)
	{
		m_previousState = m_currentState;
		m_currentState = state;

		//state 에 따른 sprite 들의 활성화/비활성화
		if(m_currentState == STATE.Activating)
		{
			m_highlightClippedSprite.gameObject.SetActive(false);

			//timer 이미지와 텍스트는 활성화.
			m_timerTxt.gameObject.SetActive(true);
			m_radialSprite.gameObject.SetActive(true);
		}
		else if(m_currentState == STATE.NotReady)
		{
			m_highlightClippedSprite.gameObject.SetActive(true);

			m_timerTxt.gameObject.SetActive(false);
			m_radialSprite.gameObject.SetActive(false);
		}
		else if(m_currentState == STATE.Normal)
		{
			m_highlightClippedSprite.gameObject.SetActive(true);

			//둘다 비활성화
			m_timerTxt.gameObject.SetActive(false);
			m_radialSprite.gameObject.SetActive(false);
		}
	}

	public float GetActivationRatio()
	{
		// Ratio of the activation timer's duration to the power-up's actual duration, used as the
		// radial sprite's visible amount.
		return (float)(m_powerUp.m_activationTime.GetDuration() / m_powerUp.m_actualDuration);
	}

	void PlayGlowAnimation()
	{
		// The null check keeps a second pulse from starting while one is already running.
		if(m_glowRoutine == null)
		{
			m_glowRoutine = StartCoroutine( PlayGlowingAnimRoutine() );
		}
	}

	IEnumerator UpdateRadial()
	{
		m_radialSprite.VisibleAmount = 1;

		// The loop ends when the state leaves Activating, e.g. when OnUpdateComplete sets
		// NotReady.
		while(m_currentState == STATE.Activating)
		{
			float amount = GetActivationRatio();
			m_radialSprite.VisibleAmount = amount;

			yield return null;
		}

		m_radialRoutine = null;
	}

	IEnumerator PlayGlowingAnimRoutine()
	{
		m_activationGlow.gameObject.SetActive(true);
		m_activationGlow.SetAlpha(1f);

		//power up 이 active 상태일 때는 계속해서 만다.
		float currAlpha = 1;
		float timeForOneCycle = 1f;
		float min = 0.5f;
		float max = 1f;
		bool fadeOut = true;

		while (m_currentState == STATE.Activating)
		{
			// The alpha moves 0.5 per second, so each fade between 1 and 0.5 takes one second and
			// a full pulse takes two.
			float val = (Time.deltaTime * (max - min)) / timeForOneCycle;
			if(fadeOut)
			{
				currAlpha -= val;
				if(currAlpha < min)
				{
					currAlpha = min;
					fadeOut = false;
				}
			}
			else
			{
				currAlpha += val;
				if(currAlpha > max)
				{
					currAlpha = max;
					fadeOut = true;
				}
			}
			m_activationGlow.SetAlpha(currAlpha);

			yield return null;
		}

		// The pulse lasts only while Activating; afterwards the glow is hidden and the handle
		// cleared so it can start again.
		m_activationGlow.gameObject.SetActive(false);
		m_glowRoutine = null;
	}

	IEnumerator PlayArrowSpriteAnimation()
	{
		float timeForOneCycle = 1f;
		float delayPerDot = 0.2f;

		float val = 1;
		bool[] fadeFlag = new bool[m_dotSprites.Length];
		bool[] doneFlag = new bool[m_dotSprites.Length];
		float[] delay = new float[m_dotSprites.Length];
		float[] alpha = new float[m_dotSprites.Length];

		for(int i=0; i<m_dotSprites.Length; i++)
		{
			m_dotSprites[i].SetAlpha(0f);
			// Staggered starts produce a travelling wave, e.g. four dots begin at 0, 0.2, 0.4 and
			// 0.6 seconds.
			delay[i] = delayPerDot * i;
			alpha[i] = 0f;
			doneFlag[i] = false;
		}

			
		while(true)
		{
			for(int i=0; i<m_dotSprites.Length; i++)
			{
				if(doneFlag[i])
					continue;

				if(delay[i] > 0f)
				{
					delay[i] -= Time.deltaTime;
					//아직 안되었다면 계속 넘어가삼...
					if(delay[i] > 0f)
						continue;
				}

				//delay 끝
				val = Time.deltaTime / timeForOneCycle;
				//증가중이면
				if(!fadeFlag[i])
				{
					alpha[i] += val;
					if(alpha[i] > 1f)
					{
						fadeFlag[i] = true;
						alpha[i] = 1f;
					}
					m_dotSprites[i].SetAlpha(alpha[i]);
				}
				else if( fadeFlag[i] )
				{
					alpha[i] -= val;
					if(alpha[i] < 0f)
					{
						fadeFlag[i] = false;
						doneFlag[i] = true;
						alpha[i] = 0f;
					}
					m_dotSprites[i].SetAlpha(alpha[i]);
				}
			}

			//모두 완료되었는지
			bool checkAllDone = true;
			for(int i=0; i<doneFlag.Length; i++)
			{
				if( !doneFlag[i] )
				{
					checkAllDone = false;
					break;
				}
			}

			// After every dot has faded out, delays and alphas reset so the wave repeats; fadeFlag
			// is already false from the fade-out.
			if(checkAllDone)
			{
				for(int i=0; i<m_dotSprites.Length; i++)
				{
					doneFlag[i] = false;
					delay[i] = delayPerDot * i;
					alpha[i] = 0f;
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Endless pulse of the indicator glow between 0 and 0.5 alpha, moving 0.5 per second, so one
	/// second each way.
	/// </summary>
	IEnumerator PlayIndicatorGlow()
	{
		m_glowSprite.SetAlpha(0.5f);

		float currAlpha = 0.5f;
		float timeForOneCycle = 1f;
		float min = 0f;
		float max = 0.5f;
		bool fadeOut = true;

		while (true)
		{
			float val = (Time.deltaTime * (max - min)) / timeForOneCycle;
			if(fadeOut)
			{
				currAlpha -= val;
				if(currAlpha < min)
				{
					currAlpha = min;
					fadeOut = false;
				}
			}
			else
			{
				currAlpha += val;
				if(currAlpha > max)
				{
					currAlpha = max;
					fadeOut = true;
				}
			}
			m_glowSprite.SetAlpha(currAlpha);

			yield return null;
		}
	}

	public void PlayObtainChargeEffect()
	{
		// Emits four particles in one burst.
		m_obtainChargeEffect.Emit(4);
	}

	public void PlayObtainChargeJump()
	{
		//0.1정도 좌표를 위로 this.transform에 적용하기.
		Vector3 offset = Vector3.up * 0.1f;

		// The null check stops a new punch from stacking on a running one; the handle is cleared
		// when the punch completes.
		if(m_jumpTween == null)
		{
			m_jumpTween = transform.DOPunchPosition(offset, 0.1f, 10, 0.1f).OnComplete( () =>
			{
				m_jumpTween = null;
			});
		}
	}

	public void SpawnTapperFairy()
	{
		gameObject.SetActive(true);

		// The icon fades in from 0 to 1 over 0.8 seconds; the highlight's alpha is not reset
		// first, so it fades from its current value.
		m_iconSprite.SetAlpha(0f);
		DOTween.ToAlpha(() => m_iconSprite.color, x => m_iconSprite.color = x, 1f, 0.8f);
		DOTween.ToAlpha(() => m_highlightClippedSprite.color, x => m_highlightClippedSprite.color = x, 1f, 0.8f);
	}
}
