/*
 * Popup that shows how many gems were obtained: Open starts a coroutine that writes the amount,
 * plays particles, fades in the overlay and scales the gem sprite up, and a close click is only
 * accepted once that scale tween has finished. SetAmount has to be called before Open, because the
 * amount text is written when the animation begins.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class GemDiscoverUI : PopUpBase
{
    public ParticleSystem m_particle;
    public tk2dBaseSprite m_overlay;
    public tk2dSprite m_gemSprite;

    public tk2dTextMesh m_gemAmountTxt;

    // Local
    private bool m_isCloseValid = false;

    private int m_amount;

    public override void Init()
    {
        m_isCloseValid = false;
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        StartCoroutine(ShowGemObtainAnimation());
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }

    public void SetAmount(int amount)
    {
        m_amount = amount;
    }

    public void OnClickClose()
    {
        if (m_isCloseValid) {
            StageManagerUI.Instance.ClosePopUp();
            m_isCloseValid = false;
        }
    }

    IEnumerator ShowGemObtainAnimation()
    {
        bool complete = false;
        m_isCloseValid = false;

        m_gemAmountTxt.text = "x " + m_amount.ToString();

        m_overlay.SetAlpha(0);
        // The gem starts at half size, and the OutBack ease overshoots past full size before it
        // settles at 1.
        m_gemSprite.transform.localScale = Vector3.one * 0.5f;

        m_particle.Play();
        m_overlay.DoTweenFade(0.8f, 0.2f);
        m_gemSprite.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
            AudioManager.Instance.PlaySFX(AudioDefination.GEM_PICKUP);
            complete = true;
        });

        while (!complete) {
            yield return null;
        }

        
        m_isCloseValid = true;
    }
}
