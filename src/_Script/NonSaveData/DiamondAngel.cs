/*
 * Plays a flyover in which a Spine character carries a diamond along a curved five-point path and
 * drops it partway. The diamond falls faster each frame until it bursts into particles and grants
 * currency. InitDiamondAngel resets the flags, starts the watcher and then the flight. The flight
 * routine starts the drop, and the watcher deactivates the object and returns the loop sound once
 * both are done.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class DiamondAngel : MonoBehaviour
{
	public SkeletonAnimation diamondAngelSkeleton;

	public ParticleSystem explosionParticle;

	[SerializeField]
	private float _angelFlightDuration = 2f;

	[Header("Offsets")]
	[SerializeField]
	private Vector3 _diamondLocalPos;

	[SerializeField]
	private float _yStartPos;

	[SerializeField]
	private float _yEndPos;

	[Header("Transforms")]
	public Transform diamondBone;

	public Transform diamondTransform;

	[Header("Spine Animation String")]
	[SpineAnimation("", "", true, false)]
	public string flyAnimation;

	[SpineAnimation("", "", true, false)]
	public string dropDiamondAnimation;

	private Spine.AnimationState _diamondAngelAnimState;

	[Header("Settings")]
	[SerializeField]
	private float _diamondFallSpeed;

	[SerializeField]
	private float _diamondExplodeYPos;

	[SerializeField]
	private Ease _flightEase;

	/// <summary>
	/// Both flags start true, so the object counts as finished until InitDiamondAngel clears them.
	/// </summary>
	private bool _outOfScreen = true;

	private bool _gaveDiamond = true;

	private int _diamondCount;

	private Vector3[] _pathPoints = new Vector3[5];
	private LoopAudioSource m_loopAudioSource;

	public void InitDiamondAngel(int amount)
	{
		GeneratePoints();
		gameObject.SetActive(true);
		if (_diamondAngelAnimState == null)
		{
			_diamondAngelAnimState = diamondAngelSkeleton.state;
		}
		_diamondAngelAnimState.ClearTracks();
		_diamondAngelAnimState.AddAnimation(0, flyAnimation, true, 0f);
		_diamondCount = amount;
		diamondTransform.gameObject.SetActive(true);
		diamondAngelSkeleton.transform.localPosition = _pathPoints[0];
		_outOfScreen = false;
		_gaveDiamond = false;
		StartCoroutine(CheckForActivity());
		FlyDiamondAngelIn();
		m_loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.DIAMOND_ANGEL_FLYIN, 0, true);
	}

	public void FlyDiamondAngelIn()
	{
		diamondTransform.SetParent(diamondBone);
		diamondTransform.transform.localPosition = _diamondLocalPos;
		StartCoroutine(FlyDiamondAngelRoutine());
	}

	private IEnumerator FlyDiamondAngelRoutine()
	{
		diamondAngelSkeleton.transform.DOLocalPath(_pathPoints, _angelFlightDuration, PathType.CatmullRom, PathMode.Full3D).SetEase(_flightEase).OnComplete(delegate
		{
			_outOfScreen = true;
		});
		// The release comes at a random point in the flight; with a 2 s flight it falls between
		// 0.8 s (divided by 2.5) and about 1.33 s (divided by 1.5).
		yield return new WaitForSeconds(_angelFlightDuration / UnityEngine.Random.Range(1.5f, 2.5f));
		StartCoroutine(DropDiamondRoutine());
		// Track 1 plays the drop animation on top of the looping fly animation on track 0.
		_diamondAngelAnimState.AddAnimation(1, dropDiamondAnimation, false, 0f);
		yield return null;
	}

	private IEnumerator DropDiamondRoutine()
	{
		// Reparenting to this object stops the diamond from following the bone while the angel
		// flies on.
		diamondTransform.SetParent(transform);
		Vector3 acceleration = Vector3.zero;
		while (diamondTransform.position.y > _diamondExplodeYPos)
		{
			// The value named acceleration is the per-frame step and grows by deltaTime ×
			// _diamondFallSpeed each frame, so the diamond speeds up as it falls.
			acceleration += Vector3.down * Time.deltaTime * _diamondFallSpeed;
			diamondTransform.position += acceleration;
			yield return null;
		}
		explosionParticle.transform.position = diamondTransform.position;
		explosionParticle.Play();
		diamondTransform.gameObject.SetActive(false);
		// The integer Range excludes its maximum, so this spawns 5 to 9 particles carrying
		// _diamondCount toward the gem panel icon.
		ManagerBase<CurrencyManager>.Instance.CreateAngelPearlParticle(UnityEngine.Random.Range(5, 10), _diamondCount, diamondTransform.position.OffsetFromCamera(10f), ManagerBase<StageManagerUI>.Instance.m_menuUI.m_gemPanel.m_icon.transform, true);
		// Reattached to the bone at unit scale, ready for the next InitDiamondAngel.
		diamondTransform.SetParent(diamondBone);
		diamondTransform.localScale = Vector3.one;
		_gaveDiamond = true;
	}

	private IEnumerator CheckForActivity()
	{
		// Waits until the diamond has landed and the path tween has completed, in either order.
		while (!_gaveDiamond || !_outOfScreen)
		{
			yield return null;
		}
		while (explosionParticle.IsAlive())
		{
			yield return null;
		}
		gameObject.SetActive(false);
		if (m_loopAudioSource != null)
		{
			ManagerBase<AudioManager>.Instance.ReturnAudioObject(m_loopAudioSource, true);
			m_loopAudioSource = null;
		}
	}

	/// <summary>
	/// The path runs right to left through (5, end), (3, start), (0, end), (-3, start) and (-5,
	/// end), alternating between the two heights.
	/// </summary>
	private void GeneratePoints()
	{
		Vector3 vector = Vector3.zero;
		vector.x = 5f;
		vector.y = _yEndPos;
		Vector3 vector2 = Vector3.zero;
		vector2.x = -5f;
		vector2.y = _yEndPos;
		Vector3 vector3 = Vector3.zero;
		vector3.x = 0f;
		vector3.y = _yEndPos;
		Vector3 vector4 = Vector3.zero;
		vector4.x = 3f;
		vector4.y = _yStartPos;
		Vector3 vector5 = Vector3.zero;
		vector5.x = -3f;
		vector5.y = _yStartPos;
		_pathPoints[0] = vector;
		_pathPoints[1] = vector4;
		_pathPoints[2] = vector3;
		_pathPoints[3] = vector5;
		_pathPoints[4] = vector2;
	}
}
