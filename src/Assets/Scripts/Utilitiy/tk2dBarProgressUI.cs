/*
 * Shows progress by clipping a sprite along one axis and tracks the world position of the clip
 * edge. Awake caches the sprite's bounds. UpdateProgress sets the clip rect from a ratio, computes
 * the edge from the cached bounds, then raises m_onUpdateProgress so listeners can read
 * GetClipEdgePos.
 */
using UnityEngine;
using System;
public class tk2dBarProgressUI : MonoBehaviour {
    public enum ORIENTATION
    {
        Horizontal,
        Vertical
    }

    public ORIENTATION m_orientationType;

    public tk2dClippedSprite m_clippedSprite;

    private Vector3 m_clipEdgePos = new Vector3();

    public Vector3 GetClipEdgePos
    {
        get
        {
            return m_clipEdgePos;
        }
    }

    /// <summary>
    /// Read once in Awake, so edge positions use the sprite's size at that time.
    /// </summary>
    private Bounds m_sizeBound;

    void Awake()
    {
        m_sizeBound = m_clippedSprite.GetBounds();
    }

    public void SetSprite(string spriteName)
    {
        m_clippedSprite.SetSprite(spriteName);
    }

    /// <summary>
    /// Horizontal edge x is the sprite's x minus half its width plus width times ratio. For
    /// example, x 0, width 4 and ratio 0.25 gives -2 + 1 = -1.
    /// </summary>
    public void UpdateProgress(float ratio)       // 0.0 ~ 1.0
    {
        if (m_orientationType == ORIENTATION.Horizontal)
        {
            m_clippedSprite.ClipRect = new Rect(0f, 0f, ratio, 1f);

            float size_x = m_sizeBound.size.x;
            size_x *= ratio;

            m_clipEdgePos.x = m_clippedSprite.transform.position.x - m_sizeBound.extents.x + size_x;
            m_clipEdgePos.y = m_clippedSprite.transform.position.y;
            m_clipEdgePos.z = m_clippedSprite.transform.position.z;
        }
        else if (m_orientationType == ORIENTATION.Vertical)
        {
            m_clippedSprite.ClipRect = new Rect(0f, 0f, 1f, ratio);
            float size_y = m_sizeBound.size.y;
            size_y *= ratio;

            m_clipEdgePos.x = m_clippedSprite.transform.position.x;
            m_clipEdgePos.y = m_clippedSprite.transform.position.y - m_sizeBound.extents.y + size_y;
            m_clipEdgePos.z = m_clippedSprite.transform.position.z;
        }

        // An event with no subscribers is null, hence the check.
        if (m_onUpdateProgress != null)
            m_onUpdateProgress();
    }

    public event System.Action m_onUpdateProgress;
}
