/*
 * Controls the diamond angel offer button. Init shows it with its reminder only while the limited
 * offer has started, is unbought and has not run out. SetActive(true) starts an endless glow
 * pulse. If ShowWithGlow was set, it also hides the button sprite until a particle burst ends.
 * Clicking opens the offer pop-up and clears the reminder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiamondAngelOfferButtonUI : ButtonBase
{
    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;
    public ReminderUIScript m_reminder;
    
    
    /// <summary>
    /// SetActive reads this, so ShowWithGlow must be called before SetActive(true) to have any
    /// effect.
    /// </summary>
    bool m_showWithGlow;

    public override void Init()
    {
        base.Init();

        if (ShopManager.Instance.IsThisLimitedIAPStarted("DIAMOND_ANGEL_PROMO"))
        {
            LimitedTimeIAP limitedTimeIAP = ShopManager.Instance.GetLimitedTimeIAP("DIAMOND_ANGEL_PROMO");
            if (limitedTimeIAP.m_bought || limitedTimeIAP.IsTimeEnds)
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
    /// Coroutines start only when activating; in Unity, deactivating the GameObject stops any
    /// coroutines running on it.
    /// </summary>
    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
        if (flag)
        {
            if (m_showWithGlow)
            {
                m_buttonSprite.gameObject.SetActive(false);
                StartCoroutine(PlayGlowParticle());
            }
            else
            {
                m_buttonSprite.gameObject.SetActive(true);
            }
            StartCoroutine(PlayGlowingAnimation());
        }
    }

    public void OnClick()
    {
        StageManagerUI.Instance.DisplayDiamondAngelOfferPopUp(StageManagerUI.POP_STYLE.Stack);
        m_reminder.DeactivateReminder();
    }

    IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();

        // Polls each frame until the particle system stops emitting, then brings back the reminder
        // and the button sprite.
        while (true)
        {
            if (!m_glowParticle.isEmitting)
            {
                break;
            }
            yield return null;
        }

        m_reminder.ActivateReminder();
        m_buttonSprite.gameObject.SetActive(true);
    }

    IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1);
        float currAlpha = 1;
        bool fadeOut = true;

        while (true)
        {
            // Alpha moves 0.5 per second between 0.5 and 1, so each fade takes about one second,
            // and the loop runs until the object is disabled.
            float dAlpha = (Time.deltaTime * 0.5f) / 1;
            if (fadeOut)
            {
                currAlpha -= dAlpha;
                if (currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false;
                }
            }
            else
            {
                currAlpha += dAlpha;
                if (currAlpha > 1f)
                {
                    currAlpha = 1;
                    fadeOut = true;
                }
            }
            m_glowSprite.SetAlpha(currAlpha);
            yield return null;
        }
    }
}
