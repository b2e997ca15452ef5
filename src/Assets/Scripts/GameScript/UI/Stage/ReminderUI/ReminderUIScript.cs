/*
 * Attention pulse for a reminder marker. ActivateReminder shows the object and starts a repeating
 * scale punch. DeactivateReminder stops the punch, resets the scale and hides the object. Each
 * method returns early when the reminder is already in its target state, so repeated calls don't
 * restart the tween. With a punch delay set, the punch runs after the delay and repeats through
 * DORestart on completion; without a delay it loops forever.
 */
using UnityEngine;

using DG.Tweening;

public class ReminderUIScript : MonoBehaviour
{
    public enum ReminderState
    {
        NONE    = 0,
        ACTIVE,
        DEACTIVE
    }

    [SerializeField] private float _punchScale  = 0.2f;
    [SerializeField] private float _punchDuration = 0.5f;
    [SerializeField] private float _punchDelay;

    public ReminderState state { get { return _state; } }
    
    /// <summary>
    /// Starts as NONE, so the first call to either method always runs.
    /// </summary>
    ReminderState _state = ReminderState.NONE;


    public void ActivateReminder()
    {
        if (_state == ReminderState.ACTIVE) return;

        _state = ReminderState.ACTIVE;

        gameObject.SetActive(true);

        // Kills without completing and resets the scale, so an interrupted punch can't leave the
        // marker enlarged.
        transform.DOKill(complete: false);
        transform.localScale = Vector3.one;
        if(_punchDelay>0f)
        {
            transform.DOPunchScale(
              Vector3.one         * _punchScale,
              _punchDuration     // duration
              , 2                // vibrato
              , 1f               // elasticity
            ).SetDelay(_punchDelay)
            .OnComplete(()=>
            {
                // On completion, restarts the tweens on this transform to repeat the pulse.
                transform.DORestart();
            });
        }
        else
        {
            transform.DOPunchScale(
                  Vector3.one         * _punchScale,
                  _punchDuration     // duration
                  , 2                // vibrato
                  , 1f               // elasticity
                ).SetLoops(-1, LoopType.Restart);
        }
    }
    public void DeactivateReminder()
    {
        if (_state == ReminderState.DEACTIVE) return;

        _state = ReminderState.DEACTIVE;

        // Same kill-and-reset as in activation, so the marker reappears later at normal scale.
        transform.DOKill(complete: false);
        transform.localScale = Vector3.one;

        gameObject.SetActive(false);
    }
}
