/*
 * Pop-up that fades in a promo image when LiveOpsTokenHunt asks for the promo to be displayed.
 * Clicks on OnClickClose are ignored until the fade has finished.
 */
using UnityEngine;
using DG.Tweening;
public class LiveOpsPromoPopUp : PopUpBase
{
    public GameObject m_promoContent;
    public SpriteRenderer m_promoSprite;
    public ButtonBase m_okBtn;

    bool m_canClickContinue = false;

    public override void Init()
    {
        m_okBtn.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        if (ManagerBase<LiveOpsTokenHunt>.Instance.DisplayPromo)
        {

            m_promoContent.SetActive(true);

            // Alpha is set to zero before the tween starts, so the fade always runs from
            // transparent to opaque.
            Color ogAlpha = m_promoSprite.color;
            ogAlpha.a = 0;
            m_promoSprite.color = ogAlpha;

            // Fades the alpha to 1 over 2 seconds with an out-sine ease. m_canClickContinue is set
            // true only in this completion callback.
            DOTween.ToAlpha(() => m_promoSprite.color, x => m_promoSprite.color = x, 1, 2).SetEase(Ease.OutSine).OnComplete(() =>
            {
                m_canClickContinue = true;
            });
        }
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        gameObject.SetActive(false);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE, 0);

        return true;
    }

    #region Button function
    public void OnClickClose()
    {
        if (m_canClickContinue)
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
    }
    #endregion
}
