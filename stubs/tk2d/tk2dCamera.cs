// Stand-in for 2D Toolkit's tk2dCamera and tk2dCameraAnchor: they keep their values; nothing is drawn.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
}

public class tk2dCameraAnchor : MonoBehaviour
{
    [SerializeField] Vector2 anchorOffsetPixels;

    public Vector2 AnchorOffsetPixels { get { return anchorOffsetPixels; } set { anchorOffsetPixels = value; } }
}
