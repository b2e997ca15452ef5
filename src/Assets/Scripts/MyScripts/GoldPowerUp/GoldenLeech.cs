/*
 * Moves an object from a stored start point to a stored end point over five seconds with its glow
 * on, and plays a burst that turns the glow off once the particle system is no longer alive; the
 * points must be set before Move.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GoldenLeech : MonoBehaviour
{
    public GameObject m_glowSprite;
    public ParticleSystem m_goldenLeechBlow;

    private Vector3 m_startPoint;
    private Vector3 m_endPoint;

    public void Move()
    {
        transform.position = m_startPoint;
        transform.DOMove(m_endPoint, 5);
        m_glowSprite.SetActive(true);
    }

    public void Blow()
    {
        StartCoroutine(BlowRoutine());
    }

    public void SetStartPoint(Vector3 point)
    {
        m_startPoint = point;
    }

    public void SetEndPoint(Vector3 point)
    {
        m_endPoint = point;
    }

    IEnumerator BlowRoutine()
    {
        m_goldenLeechBlow.Play();

        // Polls once per frame until every particle is gone.
        while (true)
        {
            if (!m_goldenLeechBlow.IsAlive())
            {
                break;
            }

            yield return null;
        }

        m_glowSprite.SetActive(false);
    }
}
