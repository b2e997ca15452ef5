/*
 * Shows a popup announcing a found amount of light seeds. Setup stores the amount, and Open writes
 * it into the text, so Setup has to run before Open. Open then starts a coroutine that fades in
 * the overlay, pops the seed in and starts looping glow tweens. Close kills those tweens and hides
 * the object. Clicks on the close button are ignored until the coroutine has waited half a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class LightSeedDiscoverPopUp : PopUpBase
{
    [Header("General")]
    public tk2dSlicedSprite m_overlay;
    public GameObject m_lightSeed;
    public tk2dTextMesh m_quantityTxt;
    public Transform m_frontGlow;
    public Transform m_backGlow;
    public tk2dSprite m_glowSprite;

    //Variables
    private bool m_canClose;
    private int m_amount;
    public override void Init()
    {
        m_canClose = false;
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        m_quantityTxt.text = m_amount.ToString();

        StartCoroutine(PlayDiscoverAnimation());
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        // The glow rotations and the alpha fade loop without end, so they are stopped here before
        // the object is hidden.
        KillTween();
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);

        return true;
    }

    public void Setup(int lightSeed)
    {
        m_amount = lightSeed;
    }

    public void OnClickClose()
    {
        // A click that arrives during the opening animation is dropped. Closing goes through
        // StageManagerUI, not through Close directly.
        if (m_canClose == false) return;

        StageManagerUI.Instance.ClosePopUp();
    }

    private IEnumerator PlayDiscoverAnimation()
    {
        // This is reset here as well as in Init, so reopening the popup blocks closing again until
        // the wait below ends.
        m_canClose = false;

        //Reset Values
        m_overlay.SetAlpha(0f);
        m_overlay.DoTweenFade(0.85f, 0.2f);

        m_lightSeed.transform.localScale = Vector3.zero;

        m_quantityTxt.SetAlpha(0f);

        m_frontGlow.localRotation = Quaternion.Euler(Vector3.zero);
        m_backGlow.localRotation = Quaternion.Euler(Vector3.zero);

        // Relative incremental loops add another 90 degrees every 4 seconds, so each glow keeps
        // turning without snapping back. The back glow turns the opposite way.
        m_frontGlow.DOLocalRotate(Vector3.forward * 90f, 4f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative(true);
        m_backGlow.DOLocalRotate(Vector3.back * 90f, 4f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative(true);

        m_glowSprite.SetAlpha(1f);
        // Yoyo loops take the alpha from 1 to 0 and back, one full pulse every 8 seconds.
        m_glowSprite.DoTweenFade(0f, 4f).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(Ease.Linear);

        m_lightSeed.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack, 2f);

        m_quantityTxt.DoTweenFade(1f, 0.3f);

        // The half-second wait outlasts the 0.3-second scale and text fade, so closing is only
        // allowed once they have finished.
        yield return new WaitForSeconds(0.5f);

        m_canClose = true;
    }

    private void KillTween()
    {
        m_lightSeed.transform.DOKill();
        m_frontGlow.DOKill();
        m_backGlow.DOKill();
        m_glowSprite.DOKill();
        m_quantityTxt.DOKill();
    }
}
