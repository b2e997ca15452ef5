/*
 * Draws two straight two-point lines, laser and glow, from the source transform set by Init to a
 * target point. Init must run first, because ActivateLaser and UpdateLasersLength read m_source.
 * Activating collapses both lines onto the source until the next update gives a target.
 */
using UnityEngine;

// The laser and its glow drawn from the tapper fairy button to where it is dragged.
public class LaserTrailObject : MonoBehaviour
{
    public LineRenderer m_laserLine;
    public LineRenderer m_glowLine;

    private Transform m_source;

    public void Init(Transform source)
    {
        m_source = source;
    }

    public void SetColor(Color laserColor, Color glowColor)
    {
        m_laserLine.SetColors(laserColor, laserColor);
        m_glowLine.SetColors(glowColor, glowColor);
    }

    public void ActivateLaser(bool laserFlag, bool glowFlag)
    {
        m_laserLine.gameObject.SetActive(laserFlag);
        m_glowLine.gameObject.SetActive(glowFlag);
        UpdateLasersLength(m_source.position);
    }

    public void UpdateLasersLength(Vector3 targetPos)
    {
        // Each line gets two vertices starting at the source's current position, so each update
        // also follows a moving source.
        m_laserLine.SetVertexCount(2);
        m_laserLine.SetPosition(0, m_source.position);
        m_laserLine.SetPosition(1, targetPos);

        m_glowLine.SetVertexCount(2);
        m_glowLine.SetPosition(0, m_source.position);
        m_glowLine.SetPosition(1, targetPos);
    }

    public void DeactivateLaser()
    {
        m_laserLine.gameObject.SetActive(false);
        m_glowLine.gameObject.SetActive(false);
    }
}
