/*
 * Drives an event button that starts hidden and shows its sprite when activated, either at once or
 * after a glow particle burst ends, while a coroutine pulses the glow sprite's alpha without end.
 * ShowWithGlow must be called before SetActive(true), because SetActive reads the flag only at
 * that moment.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MidAutumnEventButtonUI : ButtonBase
{
    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;
    
    private bool m_showWithGlow;
    /// <summary>
    /// Holds the running punch tween so OnReceivePoint can skip new punches while one plays; the
    /// OnComplete callback sets it back to null.
    /// </summary>
    private Tween m_punchShakeTween;

    public override void Init()
    {
        base.Init();
        // Starts hidden; only SetActive(true) makes the button visible.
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
            
            // Runs on every activation in either glow mode; deactivating the GameObject stops its
            // coroutines, so each show starts a fresh pulse.
            StartCoroutine(PlayGlowingAnimation());
        }
    }

    public void OnReceivePoint()
    {
        if (m_punchShakeTween == null)
        {
            var punchScaleForce = new Vector3(1.05f, 1.05f, 1f);
            // Punch of 1.05 over 0.3 seconds with 3 vibrations; points received during that window
            // are ignored rather than stacked.
            m_punchShakeTween = transform.DOPunchScale(punchScaleForce, 0.3f, 3, 1f).OnComplete(() => m_punchShakeTween = null);
        }
    }

    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayMidAutumnMainPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();
        while (true)
        {
            // Checked once per frame, so the sprite stays hidden until the particle system stops
            // emitting.
            if (m_glowParticle.isEmitting == false)
            {
                break;
            }
            
            yield return null;
        }
        
        m_buttonSprite.gameObject.SetActive(true);
    }

    private IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1f);
        var currAlpha = 1f;
        var fadeOut = true;

        while (true)
        {
            // Alpha moves 0.5 per second, so going from 1 down to the 0.5 floor takes about one
            // second; at 60 fps each frame changes it by about 0.0083.
            float value = Time.deltaTime * 0.5f / 1f;

            if (fadeOut)
            {
                currAlpha -= value;
                // Clamping at each bound and flipping direction makes the alpha swing between 0.5
                // and 1 forever.
                if (currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false;
                }
            }
            else
            {
                currAlpha += value;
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
