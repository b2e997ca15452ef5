/*
 * At Start, logs the vertical half-extent of the mesh renderer's bounds and the sliced sprite's
 * untrimmed bounds for comparison.
 */
using UnityEngine;

public class _TestBounds : MonoBehaviour 
{
    // Reference
    public tk2dSlicedSprite m_sprite;
    public MeshRenderer m_renderer;

	void Start () 
    {
        Debug.Log("renderer bounds: " + m_renderer.bounds.extents.y);

        Debug.Log("bounds: " + m_sprite.GetUntrimmedBounds().extents.y);
	}
}
