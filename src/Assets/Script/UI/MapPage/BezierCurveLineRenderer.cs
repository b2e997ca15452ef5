/*
 * Draws a quadratic Bezier curve through a LineRenderer from a start, a control and an end point,
 * which start out as the local positions of three transforms. VisibleAmount trims the curve to its
 * first fraction and redraws it, so setting it step by step grows the line.
 */
using UnityEngine;

public class BezierCurveLineRenderer : MonoBehaviour
{
    public LineRenderer m_lineRenderer;
    public Transform m_point1;
    public Transform m_point2;
    public Transform m_point3;
    public int m_segmentCount = 20;

    private Vector3 m_start;
    private Vector3 m_control;
    private Vector3 m_end;
    private float m_visibleAmount = 1.0f;

    public float VisibleAmount
    {
        get { return m_visibleAmount; }
        set
        {
            // Clamped to 0..1 so the curve never extends past its end point or runs backwards from
            // its start.
            m_visibleAmount = Mathf.Clamp01(value);
            DrawCurve();
        }
    }

    private void Awake()
    {
        SetAndDrawPoints(m_point1.localPosition, m_point2.localPosition, m_point3.localPosition);
    }

    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
    }

    public void SetAndDrawPoints(Vector3 start, Vector3 control, Vector3 end)
    {
        m_start = start;
        m_control = control;
        m_end = end;
        DrawCurve();
    }

    private void DrawCurve()
    {
        // The point count scales with the visible fraction and is at least 2. Example: 20 segments
        // at 0.5 gives ceil(10)+1 = 11 points, with t stepping by 0.05 up to 0.5; at 0, both
        // points sit on the start.
        int count = Mathf.Max(2, Mathf.CeilToInt(m_segmentCount * m_visibleAmount) + 1);
        m_lineRenderer.positionCount = count;

        for (int i = 0; i < count; i++)
        {
            float t = m_visibleAmount * i / (count - 1);
            float u = 1.0f - t;
            // Quadratic Bezier: (1-t)^2 start + 2(1-t)t control + t^2 end; the control point pulls
            // the curve toward it but does not lie on it.
            m_lineRenderer.SetPosition(i, (u * u * m_start) + (2.0f * u * t * m_control) + (t * t * m_end));
        }
    }
}
