/*
 * Button that advertises the limited-time "ANCIENT_FEY_PROMO" offer. Init shows it only while that
 * promo has started and is neither bought nor expired. SetActive(true) starts an endless alpha
 * pulse on the glow sprite. If ShowWithGlow(true) was called beforehand, it also hides the button
 * sprite until the glow particle stops emitting. Clicking opens the offer popup.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class AncientFeyOfferButtonUI : ButtonBase
{
    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;
    private bool m_showWithGlow = false;

    public override void Init()
    {
        base.Init();

        if (ManagerBase<ShopManager>.Instance.IsThisLimitedIAPStarted("ANCIENT_FEY_PROMO"))
        {
            LimitedTimeIAP promotion = ManagerBase<ShopManager>.Instance.GetLimitedTimeIAP("ANCIENT_FEY_PROMO");
            // Hidden once the promo has been bought, which AncientFeyOfferUIPopUp records, or once
            // its time has run out.
            if ((bool)promotion.m_bought || promotion.IsTimeEnds)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void ShowWithGlow(bool flag)
    {
        // This only takes effect on the next SetActive(true), so call it first.
        m_showWithGlow = flag;
    }

    public void SetActive(bool flag)
    {
        this.gameObject.SetActive(flag);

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

            // Unity stops these coroutines when the object is deactivated. Each show therefore
            // restarts the pulse from full alpha.
            StartCoroutine(PlayGlowingAnimation());
        }
    }

    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayAncientFeyOfferUIPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();

        while (true)
        {
            // Polls once per frame until the particle system stops emitting, then reveals the
            // button sprite.
            if (!m_glowParticle.isEmitting)
            {
                break;
            }

            yield return null;
        }

        m_buttonSprite.gameObject.SetActive(true);
    }

    private IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1);

        float currAlpha = 1;
        bool fadeOut = true;

        while (true)
        {
            // Alpha changes by 0.5 per second, so each swing between 0.5 and 1 takes about one
            // second.
            float value = Time.deltaTime * 0.5f / 1f;

            if (fadeOut)
            {
                currAlpha -= value;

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
                    currAlpha = 1;
                    fadeOut = true;
                }
            }

            m_glowSprite.SetAlpha(currAlpha);

            yield return null;
        }
    }
}
