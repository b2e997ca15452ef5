/*
 * Shows and hides a gift button with a half-second scale tween on the present sprite, and forwards
 * clicks to GiftManager. Open sets m_isAnimating and its tween's completion clears it; while it is
 * set, repeat Open calls and gift clicks are ignored.
 */
using UnityEngine;
using DG.Tweening;

public class GiftButtonUI : MonoBehaviour
{
    public ReminderUIScript m_reminder;
    public tk2dSprite m_presentSprite;

    bool m_isAnimating;

    public void Init()
    {
        gameObject.SetActive(false);
        m_reminder.gameObject.SetActive(false);
    }

    public void Open()
    {
        if (m_isAnimating)
        {
            return;
        }

        m_isAnimating = true;
        gameObject.SetActive(true);

        m_presentSprite.transform.SetLocalScale(0,0);
        m_presentSprite.transform.DOScale(1, 0.5f)
            .OnComplete(() =>
        {
            // The reminder appears only after the pop-in finishes.
            m_reminder.ActivateReminder();
            m_isAnimating = false;
        });
    }

    public void Close()
    {
        m_reminder.DeactivateReminder();
        m_presentSprite.transform.SetLocalScale(1, 1);
        m_presentSprite.transform.DOScale(0, 0.5f)
            .OnComplete(() =>
        {
            // Deactivation waits for the shrink to finish so the sprite stays visible while it
            // plays.
            gameObject.SetActive(false);
            m_isAnimating = false;
        });
    }

    public void OnClickGift()
    {
        if (m_isAnimating)
        {
            return;
        }

        ManagerBase<GiftManager>.Instance.RetrieveGift();
    }
}
