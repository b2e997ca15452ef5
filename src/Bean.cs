/*
 * Animates a bean as a single hop in place with a spin. Optionally, once the hop's duration has
 * passed, it then moves with Ease.InBack to a target and may call a callback at the end.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

// A bean that pops out of Bulby on a tap and flies to the token hunt button
public class Bean : MonoBehaviour
{
    public void PlaySpawnEffect(float jumpForce, float jumpDuration, Vector3 rotation)
    {
        // Jumps to its own current position, so the bean rises once and lands where it started.
        transform.DOJump(transform.position, jumpForce, 1, jumpDuration);
        transform.DORotate(rotation, jumpDuration, RotateMode.FastBeyond360);
    }

    public void PlaySpawnEffectAndMoveTo(Vector3 targetPos, float moveDuration, float jumpForce, float jumpDuration, Vector3 rotation, Callback onComplete)
    {
        PlaySpawnEffect(jumpForce, jumpDuration, rotation);
        // The move waits out jumpDuration in a coroutine, so it does not start while the jump
        // tween still moves the same transform.
        StartCoroutine(MoveAfterJumpRoutine(targetPos, moveDuration, jumpDuration, rotation, onComplete));
    }

    public void MoveTo(Vector3 targetPos, float duration, Vector3 rotation, Ease ease, Callback onComplete)
    {
        transform.DORotate(rotation, duration, RotateMode.FastBeyond360);
        transform.DOMove(targetPos, duration).SetEase(ease).OnComplete(() =>
        {
            // onComplete may be null; the tween then ends without a call.
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    IEnumerator MoveAfterJumpRoutine(Vector3 targetPos, float moveDuration, float jumpDuration, Vector3 rotation, Callback onComplete)
    {
        yield return new WaitForSeconds(jumpDuration);
        MoveTo(targetPos, moveDuration, rotation, Ease.InBack, onComplete);
    }
}
