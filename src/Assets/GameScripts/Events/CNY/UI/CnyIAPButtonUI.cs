/*
 * Drives the button that opens the event's in-app purchase pop-up, with an optional particle
 * reveal and an endless glow pulse. ShowWithGlow only stores a flag that SetActive reads later, so
 * it must be called before SetActive(true) to have any effect. Init starts the button hidden.
 */
using System.Collections;
using UnityEngine;

public class CnyIAPButtonUI : ButtonBase
{
    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;
    public bool m_isShowing = false;

    private bool m_showWithGlow = false;

    public override void Init()
    {
        base.Init();

        gameObject.SetActive(false);
    }

    public void ShowWithGlow(bool flag)
    {
        m_showWithGlow = flag;
    }

    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
        m_isShowing = flag;

        if (flag)
        {
            // With the glow reveal on, the button sprite stays hidden until the particle system
            // stops emitting; PlayGlowParticle then shows it.
            if (m_showWithGlow)
            {
                m_buttonSprite.gameObject.SetActive(false);
                StartCoroutine(PlayGlowParticle());
            }
            else
            {
                m_buttonSprite.gameObject.SetActive(true);
            }
            // The pulse loop has no exit, so it runs until the object is deactivated or its
            // coroutines are stopped.
            StartCoroutine(PlayGlowingAnimation());
        }
    }

    public void OnClick()
    {
        StageManagerUI.Instance.DisplayCnyEvtIAPPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();

        while (m_glowParticle.isEmitting)
        {
            yield return null;
        }

        m_buttonSprite.gameObject.SetActive(true);
    }

    IEnumerator PlayGlowingAnimation() // Fade in n Out btnGlow
    {
        m_glowSprite.SetAlpha(1.0f);
        var currAlpha = 1.0f;
        var fadeOut = true;

        while (true)
        {
            // Alpha changes by 0.5 per second. At 60 fps that is about 0.0083 per frame, so one
            // swing between 1.0 and 0.5 takes about a second.
            var value = (Time.deltaTime * 0.5f) / 1.0f;
            if (fadeOut)
            {
                currAlpha -= value;
                if (currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false; // fade in
                }
            }
            else
            {
                currAlpha += value;
                if (currAlpha > 1.0f)
                {
                    currAlpha = 1.0f;
                    fadeOut = true; // fade out
                }
            }

            m_glowSprite.SetAlpha(currAlpha);
            yield return null;
        }
    }
}
