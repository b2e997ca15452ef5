/*
 * Moves a pearl along a simple ballistic arc. Init places it and sets its starting velocity. Each
 * frame, Update applies gravity, moves and spins it, and hides it once it drops below the camera's
 * bottom edge.
 */
using UnityEngine;

public class PotPearlDrop : MonoBehaviour
{
    public tk2dBaseSprite m_sprite;
    public ParticleSystem m_tailLight;

    public float m_gravity = 9.8f;
    public float m_upwardForce = 100f;

    private Vector3 m_velocity;
    private float m_camMinY;

    public void Init(Vector3 startPos, float randX)
    {
        transform.position = startPos;
        // Read once at launch; Init must run before Update for the cutoff to mean anything.
        m_camMinY = MainCameraSystem.MainCamMinPoint.y;
        m_velocity = new Vector3(randX, m_upwardForce, 0f);
    }

    public void Update()
    {
        // With the defaults of 100 up and 9.8 gravity, the pearl rises for about 10.2 seconds
        // before falling.
        m_velocity.y -= m_gravity * Time.deltaTime;
        transform.position += m_velocity * Time.deltaTime;
        transform.Rotate(Vector3.forward * 500 * Time.deltaTime);

        if (transform.position.y < m_camMinY)
            gameObject.SetActive(false);
    }
}
