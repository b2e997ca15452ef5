/*
 * Moves this object from where it stands to a target point over m_fallDuration, picking up speed
 * as it goes, then calls the given callback.
 */
using System.Collections;
using UnityEngine;

public class ItemFallParticleEffect : MonoBehaviour
{
    public float m_fallDuration = 0.5f;

    // falls from where it is onto the item's position, then onReached shows the item
    public void Play(Vector3 targetPosition, Callback onReached)
    {
        // A new Play cancels any fall still running, and that fall's callback never fires.
        StopAllCoroutines();
        StartCoroutine(FallRoutine(targetPosition, onReached));
    }

    private IEnumerator FallRoutine(Vector3 targetPosition, Callback onReached)
    {
        Vector3 startPosition = transform.position;
        // Only x and y are animated; the object keeps its own depth.
        targetPosition.z = startPosition.z;

        float timer = 0f;
        while (timer < m_fallDuration)
        {
            timer += Time.deltaTime;
            float progress = Mathf.Clamp01(timer / m_fallDuration);
            // Progress is squared, so the fall speeds up: halfway through the time it has covered
            // a quarter of the distance. With m_fallDuration at 0 or below the loop is skipped and
            // the object jumps straight to the target.
            transform.position = Vector3.Lerp(startPosition, targetPosition, progress * progress);
            yield return null;
        }

        // Snaps to the exact target, because the last frame's step can stop short.
        transform.position = targetPosition;

        if (onReached != null)
        {
            onReached();
        }
    }
}
