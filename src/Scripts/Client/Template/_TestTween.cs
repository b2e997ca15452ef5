/*
 * Spins this object around the world Z axis at a steady rate for two seconds once the scene
 * starts.
 */
using DG.Tweening;
using UnityEngine;

public class _TestTween : MonoBehaviour
{
	float m_checkTime = 0f;

	void Start()
	{
		float angleDegree = -760f;
		Vector3 targetAngle = new Vector3(0, 0, angleDegree);

		// WorldAxisAdd adds the -760 degrees, over two full turns, rather than rotating to that
		// angle.
		transform.DORotate(targetAngle, 2, RotateMode.WorldAxisAdd).SetEase(Ease.Linear).SetDelay(0f);
		m_checkTime = Time.deltaTime;
	}

	void EndTween()
	{
		Debug.Log("EndTween!!");
		float deltaTime = Time.time - m_checkTime;
	}
}
