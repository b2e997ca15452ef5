/*
 * A clickable mini-game creature that travels along DOTween Catmull-Rom paths, mirrors its sprite
 * to face the way it is heading, bobs while idle and scatters gold coins along its route. Each
 * MoveTo stops the idle bob and any earlier path before starting a new one, and OnWaypointChange
 * turns the sprite toward each later waypoint. OnClickLumi forwards to the mini-game only while
 * clickable, so Setup must run before clicks are enabled. DropGold credits the player at once,
 * then a coroutine splits the same amount into coin bursts paced by the last move duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RainbowLumi : MonoBehaviour 
{
	[Header("Reference")]
	[SerializeField] Collider m_collider;
	[SerializeField] tk2dSprite m_sprite;
	[SerializeField] ParticleSystem m_glowParticle;
	[SerializeField] ParticleSystem m_bonusParticle;
	[SerializeField] ParticleSystem m_leftTapParticle;
	[SerializeField] ParticleSystem m_rightTapParticle;

	[SerializeField] GameObject m_auraGO;

	[Header("Setting")]
	[SerializeField] float m_rotateDegree;
	[SerializeField] float m_idleYOffsetPos;
	[SerializeField] float m_idleYDuration;
	[SerializeField] BigNumber m_lootAmount;
	
	private LiveOpsMiniGame m_miniGame;
	private bool m_isClickable;

	private Tweener m_tweener;
	private Tweener m_idleTweener;

	/// <summary>
	/// Captured in Awake so the idle bob offsets from, and StopIdle returns to, the sprite's
	/// starting local height.
	/// </summary>
	private float m_spriteOriYPos;

	/// <summary>
	/// Starts as Left, the enum default; FaceTo rewrites the sprite transform only when the
	/// direction actually changes.
	/// </summary>
	private STATE m_currentState;
	private Vector3[] m_path;
	/// <summary>
	/// Duration of the most recent MoveTo, reused by DropGold to spread coin drops over the flight.
	/// </summary>
	private float m_moveDuration;

	[Header("Gold settings")]
	[SerializeField] int m_dropTimes = 4;


	public enum LUMI_TYPE
	{
		Normal,
		Bonus
	}

	public enum STATE
	{
		Left,
		Right,
	}

	public bool IsClickable {
		get { return m_isClickable; }
	}

	void Awake()
	{
		m_spriteOriYPos = m_sprite.transform.localPosition.y;
		m_idleTweener = null;

		m_collider.enabled = false;
		m_isClickable = false;
		ToggleAura(false);
		SetType(LUMI_TYPE.Normal);
	}

	public void Setup(LiveOpsMiniGame miniGame)
	{
		this.m_miniGame = miniGame;
	}

	public void SetClickable(bool isClickable)
	{
		this.m_isClickable = isClickable;
		m_collider.enabled = isClickable;
	}

	public void SetType(LUMI_TYPE type)
	{
		m_glowParticle.gameObject.SetActive(type == LUMI_TYPE.Normal);
		m_bonusParticle.gameObject.SetActive(type == LUMI_TYPE.Bonus);

		switch (type) 
		{
			case LUMI_TYPE.Normal:
				m_glowParticle.Play();
				break;

			case LUMI_TYPE.Bonus:
				m_bonusParticle.Play();
				break;
		}
	}

	public void MoveTo(Vector3 targetPos, float duration, Ease ease = Ease.Linear, bool isCurveMovement = false, TweenCallback callback = null)
	{
		this.m_moveDuration = duration;

		StopIdle();
		// Killing the earlier tween keeps two paths from driving the transform at once.
		StopMove();

		if(isCurveMovement) {
			// The curve bends through a point midway to the target, kept at the current depth and
			// shifted 0.3 to 0.5 units up or down at random.
			var controlPoint = (targetPos + transform.position) / 2;
			controlPoint.z = transform.position.z;

			// determine where is the control point is going to be (left / right)
			float rand = Random.Range(0, 2) == 0 ? 1f : -1f;
			controlPoint.y += Random.Range(0.3f, 0.5f) * rand;

			m_path = new Vector3[2];
			m_path[0] = controlPoint;
			m_path[1] = targetPos;

			// Facing the control point first, then the target via OnWaypointChange, makes the
			// sprite turn during the arc.
			FaceTo(controlPoint);

			m_tweener = transform.DOPath(m_path, duration, PathType.CatmullRom, PathMode.Sidescroller2D)
				.SetEase(ease)
				.OnWaypointChange(OnWaypointChange);
		}
		else {
			var paths = new Vector3[1];
			paths[0] = targetPos;

			FaceTo(targetPos);
			
			m_tweener = transform.DOPath(paths, duration, PathType.CatmullRom, PathMode.Sidescroller2D)
				.SetEase(ease);
		}

		if(callback != null) {
			m_tweener.OnComplete(callback);
		}
	}

	public void MoveTo(Vector3[] path, float duration, Ease ease = Ease.Linear, TweenCallback callback = null) 
	{
		this.m_moveDuration = duration;

		StopIdle();
		StopMove();
		
		m_path = path;
		FaceTo(path[0]);

		m_tweener = transform.DOPath(m_path, duration, PathType.CatmullRom, PathMode.Sidescroller2D)
			.SetEase(ease)
			.OnWaypointChange(OnWaypointChange);

		if(callback != null) {
			m_tweener.OnComplete(callback);
		}
	}

	public void ToggleAura(bool enable)
	{
		m_auraGO.SetActive(enable);
	}

	private void OnWaypointChange(int index)
	{
		// Waypoint 0 is skipped because MoveTo already faced it before the tween started.
		if(index == 0 || index >= m_path.Length) {
			return;
		}

		FaceTo(m_path[index]);
	}

	public void StopMove()
	{
		if(m_tweener != null) {
			m_tweener.Kill();
			m_tweener = null;
		}
	}

	public void OnClickLumi()
	{
		if(m_isClickable) {
			m_miniGame.ClickLumi();

			PlayTapEffect();
		}
	}

	public void DropGold(BigNumber goldLoot)
	{
		m_lootAmount = goldLoot;
		// The full amount is credited here; the trail coroutine only spawns coin visuals for it.
		ManagerBase<PlayerManager>.Instance.AddGold(m_lootAmount, false);
		
		StartCoroutine(DropGoldTrailRoutine(m_moveDuration));
	}

	void FaceTo(Vector3 pos)
	{
		STATE state = GetFaceDirection(pos);

		if(m_currentState != state) {
			m_currentState = state;

			if(state == STATE.Left) {
				m_sprite.transform.localScale = Vector3.one;
				m_sprite.transform.rotation = Quaternion.Euler(0f, 0f, m_rotateDegree);
			}
			else {
				// A negative X scale mirrors the sprite, and the tilt is negated to match.
				m_sprite.transform.localScale = new Vector3(-1f, 1f, 1f);
				m_sprite.transform.rotation = Quaternion.Euler(0f, 0f, -1f * m_rotateDegree);
			}
		}
	}

	void PlayTapEffect()
	{
		switch (m_currentState) {
			case STATE.Left:
				m_leftTapParticle.Play();
				break;

			case STATE.Right:
				m_rightTapParticle.Play();
				break;
		}
	}
	
	STATE GetFaceDirection(Vector3 pos)
	{
		STATE state;

		// Equal X counts as Right.
		if(pos.x >= transform.position.x) {
			state = STATE.Right;
		}
		else {
			state = STATE.Left;
		}
		
		return state;
	}
	
	private IEnumerator DropGoldTrailRoutine(float time)
	{
		int dropTimes = m_dropTimes;
		
		// Adjust based on moving duration
		time *= 0.75f;
		// Example: a 2 second move with 4 drops gives 1.5 seconds of dropping, one drop every
		// 0.375 seconds.
		float dropInterval = time / dropTimes;
		
		// Loot smaller than the drop count gives one drop per unit, such as 3 drops for 3 gold;
		// the interval was already fixed, so these finish sooner.
		if(m_lootAmount < dropTimes) {
			dropTimes = m_lootAmount.ToInt32();
		}
		
		BigNumber amountPerDrop = BigNumber.Round(m_lootAmount / dropTimes);
		
		// Whatever rounding leaves over is added to the last drop, so the bursts together match
		// the loot.
		BigNumber remainderBigNumber = BigNumber.Round(m_lootAmount - (amountPerDrop * dropTimes));

		for(int i = 0; i < dropTimes; i++)
		{
			if(i == dropTimes-1) { // last drop
				// Amount Per drop + Any remainder from division
				amountPerDrop += remainderBigNumber;
			}
			
			ManagerBase<CurrencyManager>.Instance.CreateFeyCoinParticles(
				amountPerDrop,
				1,
				transform.position,
				ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon
			);
			
			yield return new WaitForSeconds(dropInterval);
		}
	}

	public void StartIdle()
	{
		// Loops forever with Yoyo, swinging between the original height and the offset until
		// StopIdle kills it.
		m_idleTweener = m_sprite.transform.DOLocalMoveY(m_spriteOriYPos + m_idleYOffsetPos, m_idleYDuration)
												.SetLoops(-1, LoopType.Yoyo);
	}

	void StopIdle()
	{
		if(m_idleTweener != null) {
			m_idleTweener.Kill();
			m_idleTweener = null;
			// Only when an idle bob was running, the sprite eases back to its original height over
			// 0.1 seconds.
			m_sprite.transform.DOLocalMoveY(m_spriteOriYPos, 0.1f, true);
		}
	}
}
