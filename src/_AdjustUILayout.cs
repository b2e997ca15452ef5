/*
 * Stretches the layout to the full width of the main camera's viewport at Start, keeping its own
 * vertical bounds.
 */
using UnityEngine;

public class _AdjustUILayout : MonoBehaviour 
{
    // Reference
    public tk2dUILayout m_layout;

    void Start()
    {
        Vector3 minBounds = MainCameraSystem.MainCamera.ViewportToWorldPoint(new Vector3(0f, 0f));
        Vector3 maxBounds = MainCameraSystem.MainCamera.ViewportToWorldPoint(new Vector3(1f, 1f));

        // Keep the layout's vertical bounds
        minBounds.y = m_layout.GetMinBounds().y;
        maxBounds.y = m_layout.GetMaxBounds().y;
        m_layout.SetBounds(minBounds, maxBounds);
    }
}
