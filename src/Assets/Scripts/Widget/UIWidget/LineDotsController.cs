/*
 * Unity component holding serialized references to tk2d dot sprites and an end-node object.
 */
using UnityEngine;

public class LineDotsController : MonoBehaviour
{
    public tk2dSprite[] m_dotSprites;

    public GameObject m_endNode;

    public void UpdatePosition(Vector3 position)
    {
       
    }

}
