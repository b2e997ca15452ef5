/*
 * Moves one particle in two phases: a burst in a random direction between m_startAngle and
 * m_endAngle that slows under drag, then, after m_homingDelay seconds, a speeding run to m_target.
 * Set the target and the callback before SetExplosion starts the motion; on arrival the particle
 * stops itself and calls the callback, then the OnTargetReached event.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ExplosionParticle : MonoBehaviour
{
    // burst direction is picked between these angles (degrees, 0 = right, counter-clockwise)
    public float m_startAngle = 0f;
    public float m_endAngle = 360f;
    public float m_explosionSpeed = 5f;
    public float m_explosionDrag = 4f;
    public float m_homingDelay = 0.5f;
    public float m_homingAcceleration = 30f;
    public float m_reachDistance = 0.05f;

    [HideInInspector]
    public bool pauseMovement;

    public event Action<ExplosionParticle> OnTargetReached;

    private Transform m_target;
    private Action<ExplosionParticle> m_onParticleReached;
    private Vector3 m_velocity;
    private float m_homingSpeed;
    private float m_timer;
    private bool m_isMoving;

    public void SetTarget(Transform target)
    {
        m_target = target;
    }

    public void SetCallbackOnParticleReached(Action<ExplosionParticle> callback)
    {
        m_onParticleReached = callback;
    }

    public void SetExplosion()
    {
        float angle = Random.Range(m_startAngle, m_endAngle) * Mathf.Deg2Rad;
        m_velocity = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * m_explosionSpeed;
        m_homingSpeed = 0f;
        m_timer = 0f;
        m_isMoving = true;
    }

    void Update()
    {
        if (!m_isMoving || pauseMovement)
        {
            return;
        }

        float deltaTime = Time.deltaTime;
        m_timer += deltaTime;

        // The burst velocity keeps adding to the position while homing too, fading under the drag.
        Vector3 position = transform.position + m_velocity * deltaTime;
        // Clamped at zero so a long frame can't reverse the velocity; with drag 4 and a 0.02 s
        // frame, 92% of the speed is kept.
        m_velocity *= Mathf.Max(0f, 1f - m_explosionDrag * deltaTime);

        // Without a target the particle only drifts and never arrives, so no callback fires.
        if (m_timer < m_homingDelay || m_target == null)
        {
            transform.position = position;
            return;
        }

        // after the burst the particle speeds up towards its target, in the plane of the screen
        Vector3 targetPosition = m_target.position;
        targetPosition.z = position.z;
        // The homing speed starts at zero and grows linearly: with acceleration 30, it is 15 units
        // a second after 0.5 s of homing.
        m_homingSpeed += m_homingAcceleration * deltaTime;
        position = Vector3.MoveTowards(position, targetPosition, m_homingSpeed * deltaTime);
        transform.position = position;

        if (Vector3.Distance(position, targetPosition) <= m_reachDistance)
        {
            // Once stopped, later frames do nothing until SetExplosion runs again.
            m_isMoving = false;

            if (m_onParticleReached != null)
            {
                m_onParticleReached(this);
            }

            if (OnTargetReached != null)
            {
                OnTargetReached(this);
            }
        }
    }
}
