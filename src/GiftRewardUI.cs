/*
 * Popup that reveals a reward item over a fading overlay with two counter-rotating glows, then
 * runs stored callbacks when the player closes it. SetData sets the item sprite for the Tk2dSprite
 * type and queues a callback. Open starts the reveal coroutine, which blocks closing until its
 * steps finish. OnClickClose runs and clears the queued callbacks, then asks StageManagerUI to
 * close the popup.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections;
using Spine;
using Spine.Unity;

public class GiftRewardUI : PopUpBase
{
    public enum DISPLAY_TYPE
    {
        Spine,
        Tk2dSprite
    }

    public tk2dSlicedSprite m_overlay;
    public tk2dSprite m_itemSprite;
    public SkeletonAnimation m_spineSkeleton;
    public tk2dTextMesh m_itemName;
    public Transform m_frontGlow;
    public Transform m_backGlow;
    public tk2dSprite m_glowSprite;

    /// <summary>
    /// This is multicast: each SetData call adds another handler, and all of them fire together on
    /// the next allowed close.
    /// </summary>
    private event Action _extraCallback;
    
    DISPLAY_TYPE m_displayType;
    bool _canClose;

    public override void Init()
    {
        m_itemSprite.transform.localScale = Vector3.zero;
        m_itemName.SetAlpha(0);
        m_overlay.SetAlpha(0);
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
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    public void SetData(DISPLAY_TYPE type, string spriteName, Action callback)
    {
        switch(type)
        {
            case DISPLAY_TYPE.Spine:
                // The Spine case changes no display objects; only the callback is queued.
                break;

            case DISPLAY_TYPE.Tk2dSprite:
                m_itemSprite.gameObject.SetActive(true);
                m_itemSprite.SetSprite(spriteName);
                break;
        }
        
        _extraCallback += callback;
    }

    public void OnClickClose()
    {
        if (!_canClose)
        {
            return;
        }

        if (_extraCallback != null)
        {
            _extraCallback();
            // Cleared after invoking so that callbacks from this reveal do not fire again on a
            // later close.
            _extraCallback = null;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    IEnumerator DiscoverRuneAnimation()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PREMIUM_IAP_GET);
        _canClose = false;
        m_itemSprite.transform.localScale = Vector3.zero;
        m_itemName.SetAlpha(0);
        m_overlay.SetAlpha(0);
        m_overlay.DoTweenFade(0.85f, 0.2f);
        // Killing tweens from an earlier opening keeps the endless loops from stacking when the
        // popup reopens.
        m_frontGlow.DOKill();
        m_backGlow.DOKill();
        m_glowSprite.DOKill();
        m_frontGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_backGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_glowSprite.SetAlpha(1);

        // The front glow turns +90 degrees every 4 s and the back glow turns -90 degrees.
        // Incremental loops add each turn to the last, so both spin continuously in opposite
        // directions, and int.MaxValue loops is effectively endless.
        m_frontGlow.DOLocalRotate(Vector3.forward * 90f, 4.0f, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear)
            .SetLoops(int.MaxValue, LoopType.Incremental)
            .SetRelative();

        m_backGlow.DOLocalRotate(Vector3.back * 90f, 4.0f, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear)
            .SetLoops(int.MaxValue, LoopType.Incremental)
            .SetRelative();

        m_glowSprite.DoTweenFade(0, 4.0f)
            .SetEase(Ease.Linear)
            .SetLoops(int.MaxValue, LoopType.Yoyo);

        // Timeline: 0.2 s for the overlay fade, then a 0.3 s item pop with OutBack overshoot 2.
        // The name then fades in, and closing unlocks 0.25 s later, about 0.75 s after opening.
        yield return new WaitForSeconds(0.2f);
        m_itemSprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack, 2f);
        yield return new WaitForSeconds(0.3f);
        m_itemName.DoTweenFade(1.0f, 0.3f);
        yield return new WaitForSeconds(0.25f);
        _canClose = true;
    }
}
