/*
 * Acts as the entry button for the Forest Day IAP pop-up and records whether it is shown in
 * m_isShowing. Showing it works the same way as the main event button: an optional glow particle
 * intro that hides the sprite until emission stops, then an endless glow alpha pulse.
 */
using System.Collections;
using UnityEngine;

public class ForestDayIAPButtonUI : ButtonBase
{
    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;

    /// <summary>
    /// Mirrors the last flag passed to SetActive.
    /// </summary>
    public bool m_isShowing;

    private bool m_showWithGlow;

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

        // Set on both showing and hiding, so callers can read whether the button was last shown.
        m_isShowing = flag;
        if (flag)
        {
            if (m_showWithGlow)
            {
                m_buttonSprite.gameObject.SetActive(false);
                // The button sprite stays hidden until PlayGlowParticle sees emission end.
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
        ManagerBase<StageManagerUI>.Instance.DisplayForestDayIAPPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    /// <summary>
    /// Checks emission once per frame and reveals the button sprite after the burst ends.
    /// </summary>
    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();
        while (true)
        {
            if (!m_glowParticle.isEmitting)
            {
                break;
            }
            yield return null;
        }
        m_buttonSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Pulses the glow alpha between 1 and 0.5 at 0.5 per second, a cycle of about two seconds. It
    /// runs until the object is deactivated.
    /// </summary>
    private IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1f);
        float currAlpha = 1f;
        bool fadeOut = true;

        while (true)
        {
            float valueDelta = Time.deltaTime * 0.5f;

            if (fadeOut)
            {
                currAlpha -= valueDelta;
                if (currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false;
                }
            }
            else
            {
                currAlpha += valueDelta;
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
