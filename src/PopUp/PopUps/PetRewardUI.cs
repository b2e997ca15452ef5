/*
 * Shows a reward popup that fades in a dark overlay, spins two glow transforms in opposite
 * directions over a pulsing glow sprite, scales the pet skeleton up and then fades in the name
 * text. Init hides everything, and Open activates the object and starts that sequence as a
 * coroutine. Close and OnClickClose do nothing until the coroutine sets _canClose at its end.
 * OnClickClose closes through the stage UI and then runs the extra callback if one is set.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetRewardUI : PopUpBase
{
    public tk2dSlicedSprite m_overlay;
    public tk2dTextMesh m_itemName;
    public Transform m_frontGlow;
    public Transform m_backGlow;
    public tk2dSprite m_glowSprite;
    public Spine.Unity.SkeletonAnimation m_petSpine;

    /// <summary>
    /// Set false at the start of the intro animation and true only at its end, so it blocks both
    /// ways of closing.
    /// </summary>
    private bool _canClose;
    private Action _extraCallback;
    
    public override void Init()
    {
        m_itemName.SetAlpha(0);
        m_overlay.SetAlpha(0f);
        _canClose = false;

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        StartCoroutine(DiscoverRuneAnimation());
    }

    public override void Focus()
    {

    }

    public override bool Close()
    {
        // Returning false tells the caller that the popup stayed open.
        if (!_canClose) return false;

        AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);

        return true;
    }

    public void SetSkin(int id, Action callback)
    {
    }

    public void OnClickClose()
    {
        if (!_canClose) return;

        StageManagerUI.Instance.ClosePopUp();

        if (_extraCallback != null)
        {
            _extraCallback();
        }
    }

    private IEnumerator DiscoverRuneAnimation()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.PREMIUM_IAP_GET);
        _canClose = false;

        m_petSpine.transform.localScale = Vector3.zero;
        m_itemName.SetAlpha(0);
        m_overlay.SetAlpha(0);
        m_overlay.DoTweenFade(0.85f, 0.2f);

        // Killing the old tweens first stops loops left over from an earlier opening from stacking
        // on top of the new ones.
        m_frontGlow.DOKill();
        m_backGlow.DOKill();
        m_glowSprite.DOKill();

        m_frontGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_backGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);

        m_glowSprite.SetAlpha(1);

        // Relative incremental loops add another 90 degrees every 4 seconds, so the glow keeps
        // turning for good instead of snapping back.
        m_frontGlow.DOLocalRotate(Vector3.forward * 90f, 4, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative();
        m_backGlow.DOLocalRotate(Vector3.back * 90f, 4, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative();
        m_glowSprite.DoTweenFade(0f, 4).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(Ease.Linear);

        yield return new WaitForSeconds(0.2f);

        m_petSpine.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack, 2);

        yield return new WaitForSeconds(0.3f);

        m_itemName.DoTweenFade(1f, 0.3f);

        yield return new WaitForSeconds(0.25f);

        // Reached 0.75 seconds after opening (0.2 + 0.3 + 0.25), when the name fade is nearly
        // done.
        _canClose = true;
    }

}
