/*
 * A pooled two-point line from a fixed start to a possibly moving target. Play shows it and uses
 * DOTween to shrink its width to zero, moving the end point each step. When the tween ends, the
 * line is hidden and flagged free. Init, then InitPoints, must run before Play.
 */
using DG.Tweening;
using UnityEngine;

public class TapLineObj : MonoBehaviour
{
    public LineRenderer m_lineRenderer;
    public float m_startWidth = 0.1f;
    public float m_duration = 0.25f;

    private Vector3 m_startPoint;
    private Transform m_target;
    private Tweener m_tweener;

    /// <summary>
    /// False while the line plays. The tween's OnComplete sets it to true, marking the object free
    /// for reuse.
    /// </summary>
    public bool Pool { get; set; }

    public void Init()
    {
        m_lineRenderer.SetVertexCount(2);
        gameObject.SetActive(false);
    }

    public void SetColor(Color color)
    {
        m_lineRenderer.SetColors(color, color);
    }

    // the line runs from the start point to the target
    public void InitPoints(Vector3 startPoint, Transform target)
    {
        m_startPoint = startPoint;
        m_target = target;
        m_lineRenderer.SetPosition(0, m_startPoint);
        m_lineRenderer.SetPosition(1, m_target.position);
    }

    // the line flashes and thins out, then goes back to its pool
    public void Play()
    {
        Pool = false;
        gameObject.SetActive(true);

        if (m_tweener != null)
        {
            // Killing an unfinished tween keeps two tweens from driving the same width. A killed
            // tween skips its OnComplete.
            m_tweener.Kill();
        }

        float width = m_startWidth;
        m_lineRenderer.SetWidth(width, width);
        m_tweener = DOTween.To(() => width, x =>
        {
            width = x;
            m_lineRenderer.SetWidth(width, width);
            // The end point is set again on each step, so the line keeps up with a moving target.
            m_lineRenderer.SetPosition(1, m_target.position);
        }, 0f, m_duration).OnComplete(() =>
        {
            m_tweener = null;
            gameObject.SetActive(false);
            Pool = true;
        });
    }
}
