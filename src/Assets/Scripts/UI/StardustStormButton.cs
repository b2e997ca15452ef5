/*
 * Button for a limited-time in-app offer. Init shows it, with an active reminder, only when the
 * offer has started, has not been bought and still has time left; otherwise it hides the button
 * and clears the reminder. SetActive shows or hides it. When showing with glow enabled, it keeps
 * the sprite hidden until the glow particle stops emitting. OnClick clears the reminder and opens
 * the offer popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StardustStormButton : ButtonBase
{
    public ReminderUIScript m_reminder;
    public ParticleSystem m_glowParticle;
    public tk2dBaseSprite m_buttonSprite;

    public bool m_isShowing;
    /// <summary>
    /// Set by ShowWithGlow and read only by SetActive, so it must be set before showing the button.
    /// </summary>
    private bool m_showWithGlow;

    public override void Init()
    {
        base.Init();

        if (ManagerBase<ShopManager>.Instance.IsThisLimitedIAPStarted("STARDUST_STORM_2019"))
        {
            LimitedTimeIAP limitedIAP = ManagerBase<ShopManager>.Instance.GetLimitedTimeIAP("STARDUST_STORM_2019");
            if (limitedIAP.m_bought || limitedIAP.IsTimeEnds)
            {
                m_reminder.DeactivateReminder();
                gameObject.SetActive(false);
            }
            else
            {
                m_reminder.ActivateReminder();
                gameObject.SetActive(true);
            }
        }
        else
        {
            m_reminder.DeactivateReminder();
            gameObject.SetActive(false);
        }
    }

    public void ShowWithGlow(bool flag)
    {
        m_showWithGlow = flag;
    }

    /// <summary>
    /// Hiding leaves the reminder as it was. Showing always reactivates it.
    /// </summary>
    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
        m_isShowing = flag;
        if (flag)
        {
            if (m_showWithGlow)
            {
                m_buttonSprite.gameObject.SetActive(false);
                StartCoroutine(PlayGlowParticle());
            }
            else
                m_buttonSprite.gameObject.SetActive(true);
            m_reminder.ActivateReminder();
        }
    }

    public void OnClick()
    {
        m_reminder.DeactivateReminder();
        ManagerBase<StageManagerUI>.Instance.DisplayStardustStormPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();
        // Polls each frame until emission stops, then reveals the sprite.
        while (m_glowParticle.isEmitting)
            yield return null;
        m_buttonSprite.gameObject.SetActive(true);

    }

}
