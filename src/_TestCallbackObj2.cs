/*
 * Flips the box collider's enabled state on each call to EnableCollider and logs the new state.
 */
using UnityEngine;

public class _TestCallbackObj2 : MonoBehaviour 
{
    public BoxCollider m_boxCollider;

    public void EnableCollider()
    {
        m_boxCollider.enabled = !m_boxCollider.enabled;
        Debug.Log("m_boxCollider enabled: " + m_boxCollider.enabled);
    }
}
