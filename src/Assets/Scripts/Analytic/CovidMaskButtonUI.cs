/*
 * Drives a HUD button. Init hides the button and its reminder. SetActive shows it, optionally
 * revealing the sprite only after a glow particle finishes, and then pulses a glow sprite's alpha.
 * Clicking opens the mask pop-up with the Stack style. ShowWithGlow must be set before
 * SetActive(true) for the reveal to apply.
 */
using System.Collections;
using UnityEngine;

public class CovidMaskButtonUI : ButtonBase
{
    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;
    public ReminderUIScript m_reminder;

    private bool m_showWithGlow;

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        m_reminder.gameObject.SetActive(false);
    }

    public void ShowWithGlow(bool flag)
    {
        m_showWithGlow = flag;
    }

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

            // The pulse loop never ends on its own; Unity stops it when the GameObject is
            // deactivated, and each SetActive(true) starts a new one.
            StartCoroutine(PlayGlowingAnimation());
        }
    }

    public void UpdateButtonReminder(bool activate)
    {
        if (activate)
        {
            m_reminder.ActivateReminder();
        }
        else
        {
            m_reminder.DeactivateReminder();
        }
    }

    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayCovidMaskMainPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();

        // Waits only while the system is emitting, so particles already in flight may still be
        // visible when the sprite reappears.
        while (m_glowParticle.isEmitting)
        {
            yield return null;
        }

        m_buttonSprite.gameObject.SetActive(true);
    }

    IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1f);

        float currAlpha = 1f;
        bool fadeOut = true;

        while (true)
        {
            // Alpha moves by 0.5 per second between 1 and 0.5, so one fade-out takes 1 s and a
            // full pulse 2 s; clamping at each bound flips the direction without overshoot.
            float timeAddition = Time.deltaTime * 0.5f;
            if (fadeOut)
            {
                currAlpha -= timeAddition;
                if (currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false;
                }
            }
            else
            {
                currAlpha += timeAddition;
                if (currAlpha > 1f)
                {
                    currAlpha = 1f;
                    fadeOut = true;
                }
            }

            m_glowSprite.SetAlpha(currAlpha);

            yield return null;
        }
    }
}
