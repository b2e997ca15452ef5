/*
 * Grows an explosion's scale from 1 by m_explosionRadius over m_explosionTime seconds, then
 * deactivates it. With radius 1 and time 1, it reaches about scale 2 after one second. Init resets
 * it for each use, and CheckHitResult is called on each creature that enters the trigger.
 */
using UnityEngine;

public class MonsterExplosion : MonoBehaviour
{
	public LayerMask m_layer;
	public float m_explosionRadius = 1f;
	public float m_explosionTime = 1f;

	Vector3 m_scaleCache;
	float m_distanceTravelled;
	bool m_isAlive;
	
	public void Init(Vector3 position)
	{
		transform.position = position;
		m_scaleCache = Vector3.one;
		transform.localScale = Vector3.one;
		m_distanceTravelled = 0;
		m_isAlive = true;
	}

	void Update()
	{
		if (m_isAlive) {
			float distance = Time.deltaTime * m_explosionRadius / m_explosionTime;
			m_distanceTravelled += distance;

			m_scaleCache.x += distance;
			m_scaleCache.y += distance;

			transform.localScale = m_scaleCache;

			if (m_distanceTravelled > m_explosionRadius)
			{
				m_isAlive = false;
				gameObject.SetActive(false);
			}
		}
	}

	void OnTriggerEnter2D(Collider2D collider) {
		Creature creature = collider.GetComponent<Creature>();
		creature.CheckHitResult();
	}
}
