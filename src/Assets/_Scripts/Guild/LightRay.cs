/*
 * Shows a two-point coloured line from a source transform to a target for m_duration seconds, then
 * passes itself to the onComplete callback.
 */
using System.Collections;
using UnityEngine;

public class LightRay : MonoBehaviour
{
    public LineRenderer m_lineRenderer;
    public float m_duration = 0.25f;

    private Callback<LightRay> m_onComplete;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    // a ray from the turtie to the boss; the pool takes it back when it fades
    public void PlayRay(Transform source, Vector3 target, Color color, Callback<LightRay> onComplete)
    {
        m_onComplete = onComplete;
        gameObject.SetActive(true);

        m_lineRenderer.positionCount = 2;
        // The source position is read once, so the ray does not follow the source afterwards.
        m_lineRenderer.SetPosition(0, source.position);
        m_lineRenderer.SetPosition(1, target);
        m_lineRenderer.startColor = color;
        m_lineRenderer.endColor = color;

        StartCoroutine(RayRoutine());
    }

    private IEnumerator RayRoutine()
    {
        yield return new WaitForSeconds(m_duration);

        // The ray is still active at this point; hiding or reusing it is left to the callback.
        if (m_onComplete != null)
        {
            m_onComplete(this);
        }
    }
}
