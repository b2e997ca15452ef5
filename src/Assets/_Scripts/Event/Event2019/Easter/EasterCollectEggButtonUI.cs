/*
 * Shows the egg-collection button and keeps its glow sprite pulsing for as long as it is visible.
 * In glow mode, the button sprite stays hidden until the glow particle stops emitting.
 * ShowWithGlow has to be called before SetActive(true), because SetActive reads the flag only at
 * that moment. Receiving an egg plays a short scale punch, and a click opens the egg-collection
 * popup stacked over any open ones.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class EasterCollectEggButtonUI : ButtonBase
{
    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;

    /// <summary>
    /// Only SetActive reads this flag, so changing it while the button is shown has no effect until
    /// the next activation.
    /// </summary>
    private bool m_showWithGlow;

    private Tween m_punchShakeTween;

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

    public void OnReceiveEgg()
    {
        // While a punch is playing, further eggs are ignored so that tweens never stack;
        // OnComplete clears the field so the next egg can punch again.
        if (m_punchShakeTween == null)
        {
            Vector3 punchScale = new Vector3(1.05f, 1.05f, 1.0f);

            m_punchShakeTween = transform.DOPunchScale(punchScale, 0.3f, 3, 1).OnComplete(()=> 
            {
                m_punchShakeTween = null;
            });
        }
    }

    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayEasterCollectEggPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();

        while (m_glowParticle.isEmitting)
        {
            yield return null;
        }

        m_buttonSprite.gameObject.SetActive(true);
    }

    private IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1.0f);

        float currAlpha = 1.0f;
        bool fadeOut = true;

        while (true)
        {
            // Alpha moves 0.5 per second, so one fade from 1.0 down to 0.5 takes about one second
            // and a full pulse about two.
            float timeAddition = (Time.deltaTime * 0.5f) / 1.0f;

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

                if (currAlpha > 1.0f)
                {
                    currAlpha = 1.0f;
                    fadeOut = true;
                }
            }

            m_glowSprite.SetAlpha(currAlpha);

            yield return null;
        }
    }
}
