/*
 * Logs entering 2D collisions (this object's name) and triggers (the other collider's name).
 */
using UnityEngine;

public class _CheckCollision : MonoBehaviour {

    void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log("Collided: " + gameObject.name);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        Debug.Log("OnTrigger: " + collider.name);
    }
}
