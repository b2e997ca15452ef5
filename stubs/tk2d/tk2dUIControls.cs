// Stand-in for 2D Toolkit's UI controls (scrollable area, scrollbar, progress bar, layouts): they keep their values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes { XAxis, YAxis }

    public GameObject contentContainer;
    public Axes scrollAxes = Axes.YAxis;
    public bool allowSwipeScrolling = true;
    [SerializeField] float contentLength;
    [SerializeField] float visibleAreaLength = 1f;
    [SerializeField] float percent;

    public event Action<tk2dUIScrollableArea> OnScroll;

    public float ContentLength { get { return contentLength; } set { contentLength = Math.Max(0f, value); UpdateContentPosition(); } }
    public float VisibleAreaLength { get { return visibleAreaLength; } set { visibleAreaLength = Math.Max(0f, value); UpdateContentPosition(); } }

    // Scroll position, 0 (start) to 1 (end).
    public float Value
    {
        get { return percent; }
        set
        {
            value = Math.Clamp(value, 0f, 1f);
            if (value != percent)
            {
                percent = value;
                UpdateContentPosition();
                OnScroll?.Invoke(this);
            }
        }
    }

    public void SetScrolling(bool enable)
    {
        allowSwipeScrolling = enable;
    }

    public void CalculateContentLength()
    {
        ContentLength = MeasureContentLength();
    }

    // Extent of the content along the scroll axis, from the container's origin: every active object under the container,
    // widened by its sprite, text or layout bounds.
    public float MeasureContentLength()
    {
        if (contentContainer == null)
        {
            return 0f;
        }
        float min = 0f, max = 0f;
        Transform root = contentContainer.transform;
        Measure(root, Axis(root.position), ref min, ref max);
        return max - min;
    }

    void Measure(Transform parent, float origin, ref float min, ref float max)
    {
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            float at = Axis(child.position) - origin, lo = at, hi = at;
            tk2dBaseSprite sprite = child.GetComponent<tk2dBaseSprite>();
            tk2dTextMesh textMesh = child.GetComponent<tk2dTextMesh>();
            tk2dUILayout layout = child.GetComponent<tk2dUILayout>();
            if (sprite != null)
            {
                float e = Axis(sprite.GetBounds().extents);
                lo = Math.Min(lo, at - e);
                hi = Math.Max(hi, at + e);
            }
            if (textMesh != null)
            {
                float e = Axis(textMesh.GetEstimatedMeshBoundsForString(textMesh.text).extents);
                lo = Math.Min(lo, at - e);
                hi = Math.Max(hi, at + e);
            }
            if (layout != null)
            {
                lo = Math.Min(lo, at + Math.Min(Axis(layout.bMin), Axis(layout.bMax)));
                hi = Math.Max(hi, at + Math.Max(Axis(layout.bMin), Axis(layout.bMax)));
            }
            min = Math.Min(min, lo);
            max = Math.Max(max, hi);
            Measure(child, origin, ref min, ref max);
        }
    }

    float Axis(Vector3 v)
    {
        return scrollAxes == Axes.YAxis ? v.y : v.x;
    }

    // The content moves up (Y) or left (X) as the area scrolls towards its end.
    void UpdateContentPosition()
    {
        if (contentContainer == null)
        {
            return;
        }
        float offset = percent * Math.Max(0f, contentLength - visibleAreaLength);
        Vector3 p = contentContainer.transform.localPosition;
        if (scrollAxes == Axes.YAxis)
        {
            p.y = offset;
        }
        else
        {
            p.x = -offset;
        }
        contentContainer.transform.localPosition = p;
    }
}

public class tk2dUIScrollbar : MonoBehaviour
{
    public tk2dUIItem barUIItem;
    public tk2dUIItem thumbBtn;
    [SerializeField] float percent;

    public event Action<tk2dUIScrollbar> OnScroll;

    public float Value
    {
        get { return percent; }
        set
        {
            value = Math.Clamp(value, 0f, 1f);
            if (value != percent)
            {
                percent = value;
                OnScroll?.Invoke(this);
            }
        }
    }

    // A finger takes the thumb, drags it to that value (0 to 1) and lifts: the thumb's down, OnScroll, then its up and release.
    public void SimulateDrag(float value)
    {
        thumbBtn.SimulateDown();
        Value = value;
        thumbBtn.SimulateUp();
    }
}

public class tk2dUIProgressBar : MonoBehaviour
{
    [SerializeField] float percent;

    public float Value { get { return percent; } set { percent = Math.Clamp(value, 0f, 1f); } }
}

// A box given by its corners relative to the object's position (bMin, bMax); the world bounds follow the object.
public class tk2dUILayout : MonoBehaviour
{
    public Vector3 bMin = new Vector3(0f, -1f, 0f);
    public Vector3 bMax = new Vector3(1f, 0f, 0f);

    public Vector3 GetMinBounds()
    {
        Vector3 p = transform.position;
        return new Vector3(p.x + Math.Min(bMin.x, bMax.x), p.y + Math.Min(bMin.y, bMax.y), p.z + Math.Min(bMin.z, bMax.z));
    }

    public Vector3 GetMaxBounds()
    {
        Vector3 p = transform.position;
        return new Vector3(p.x + Math.Max(bMin.x, bMax.x), p.y + Math.Max(bMin.y, bMax.y), p.z + Math.Max(bMin.z, bMax.z));
    }

    public void SetBounds(Vector3 minBounds, Vector3 maxBounds)
    {
        Vector3 p = transform.position;
        bMin = new Vector3(minBounds.x - p.x, minBounds.y - p.y, minBounds.z - p.z);
        bMax = new Vector3(maxBounds.x - p.x, maxBounds.y - p.y, maxBounds.z - p.z);
    }
}

[Serializable]
public class tk2dUILayoutItem
{
    public tk2dUILayout layout;
}

public class tk2dUILayoutContainer : tk2dUILayout
{
    public List<tk2dUILayoutItem> layoutItems = new List<tk2dUILayoutItem>();

    // Nothing is drawn, so the items keep the places they have.
    public void Refresh()
    {
    }
}
