/*
 * Shows a reminder object whose arrow keeps bouncing around in quarter-turns while active, and
 * hides it and stops the tween when deactivated. Each call returns early if already in its target
 * state. Disabling the object while active goes through deactivation, so the looping tween is
 * killed.
 */
using UnityEngine;
using DG.Tweening;

public class TimerReminderUIScript : MonoBehaviour
{

    public enum REMINDER_STATE
    {
        None = 0,
        Active = 1,
        Deactivate = 2
    }

    private REMINDER_STATE m_state;
    public REMINDER_STATE State { get { return m_state; } }

    public Transform m_arrowSprite;

    void OnDisable()
    {
        if (m_state == REMINDER_STATE.Active)
            DeactivateReminder();
    }

    public void ActivateReminder()
    {
        if (m_state == REMINDER_STATE.Active)
            return;
        m_state = REMINDER_STATE.Active;
        gameObject.SetActive(true);
        m_arrowSprite.DOKill();
        Vector3 eulerAngle = Vector3.back * 90;
        // Incremental loops add another -90 degrees about Z on every cycle, so the arrow keeps
        // stepping around instead of snapping back.
        m_arrowSprite.DOLocalRotate(eulerAngle, 1.5f, RotateMode.FastBeyond360).SetEase(Ease.OutBounce).SetLoops(-1, LoopType.Incremental);
    }

    public void DeactivateReminder()
    {
        if (m_state == REMINDER_STATE.Deactivate)
            return;
        m_state = REMINDER_STATE.Deactivate;
        gameObject.SetActive(false);
        m_arrowSprite.DOKill();
    }
}
