/*
 * Plays the reveal popup shown when a pet skin is found. SetData fills the skin, name and two stat
 * lines and stores a callback. Open then starts a short timed animation. The popup can only be
 * closed after that animation ends, and closing runs the stored callback after the popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using UnityEngine;

public class PetDiscoverUI : PopUpBase
{
    public tk2dSlicedSprite m_overlay = null;
    public Spine.Unity.SkeletonAnimation m_targetSpine = null;
    public tk2dTextMesh m_itemName = null;
    public Transform m_frontGlow = null;
    public Transform m_backGlow = null;
    public tk2dSprite m_glowSprite = null;

    [Header("UpgradePanel")]
    public GameObject m_upgradePanel = null;
    public IconText m_stat1IconTxt = null;
    public tk2dSprite m_stat1Sprite = null;
    public tk2dTextMesh m_stat1NameTxt = null;
    public IconText m_stat2IconTxt = null;
    public tk2dSprite m_stat2Sprite = null;
    public tk2dTextMesh m_stat2NameTxt = null;

    /// <summary>
    /// Set to true only at the end of DiscoverAvatarAnimation; it blocks OnClickClose during the
    /// reveal.
    /// </summary>
    private bool _canClose;
    private Action _extraCallback;

    /// <summary>
    /// Starts with the name and overlay fully transparent and the popup hidden, so the first Open
    /// fades them in from nothing.
    /// </summary>
    public override void Init()
    {
        m_itemName.SetAlpha(0f);
        m_overlay.SetAlpha(0f);
        _canClose = false;
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        StartCoroutine(DiscoverAvatarAnimation());
    }

    public override void Focus() { }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    /// <summary>
    /// Call before Open. The name reads as the pet name, then "Lv." and the level, for example "Lv.
    /// 3" after the name.
    /// </summary>
    public void SetData(PetSkinSlot skinSlot, Action callback)
    {
        m_targetSpine.Skeleton.SetSkin(skinSlot.m_petData.SkinName);
        // Resetting slots to the setup pose applies the skin just set, so the attachments of the
        // previous skin are not kept.
        m_targetSpine.Skeleton.SetSlotsToSetupPose();

        _extraCallback = callback;

        m_itemName.text = $"{skinSlot.m_petData.Name} Lv. {skinSlot.m_level}";

        m_stat1Sprite.SetSprite(Stat.GetIconType(skinSlot.m_stat.type));
        // The first line shows the slot stat amount with its short description, and the second
        // line shows the pet damage.
        string _stat1Text = $"+{skinSlot.m_stat.GetAmountString()} {Stat.GetShortDescriptionFormat(skinSlot.m_stat.type)}";
        m_stat1IconTxt.SetText(_stat1Text, true, false);

        _stat1Text = $"+{skinSlot.GetDamage} {Language.Get("stat_pet_damage_shortdesc", "Stats")}";
        m_stat2IconTxt.SetText(_stat1Text, true, false);
    }

    /// <summary>
    /// Clicks during the animation do nothing; after it, the popup closes and then the stored
    /// callback, if there is one, runs.
    /// </summary>
    public void OnClickClose()
    {
        if (!_canClose)
            return;

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        _extraCallback?.Invoke();
    }

    /// <summary>
    /// Timeline from Open: the overlay fades to 0.85 over 0.2 s; the name fades in at 0.3 s; stat 1
    /// at 0.6 s; stat 2 at 0.7 s; closing is allowed from 0.9 s.
    /// </summary>
    private IEnumerator DiscoverAvatarAnimation()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PREMIUM_IAP_GET);

        _canClose = false;
        m_stat1NameTxt.SetAlpha(0f);
        m_stat1Sprite.SetAlpha(0f);
        m_stat2NameTxt.SetAlpha(0f);
        m_stat2Sprite.SetAlpha(0f);

        m_itemName.SetAlpha(0f);
        m_overlay.SetAlpha(0f);

        // FADE IN OVERLAY
        m_overlay.DoTweenFade(0.85f, 0.2f);

        // FRONT, BACK GLOW
        m_frontGlow.DOKill();
        // Killing the old tweens first stops loops from an earlier Open from stacking on the new
        // ones.
        m_backGlow.DOKill();
        m_glowSprite.DOKill();

        m_frontGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_backGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_glowSprite.SetAlpha(1);

        // Relative, incremental loops add another 90 degrees every 4 s, so the two glows spin
        // without end in opposite directions.
        m_frontGlow.DOLocalRotate(Vector3.forward * 90f, 4f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative();
        m_backGlow.DOLocalRotate(Vector3.back * 90f, 4f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative();

        // The glow sprite fades from 1 to 0 over 4 s and back again, repeating with no end.
        m_glowSprite.DoTweenFade(0, 4f).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(Ease.Linear);

        yield return new WaitForSeconds(0.3f);

        // SHOW NAME
        m_itemName.DoTweenFade(1f, 0.3f);

        yield return new WaitForSeconds(0.3f);

        DOTween.ToAlpha(() => m_stat1NameTxt.color, x => m_stat1NameTxt.color = x, 1f, 0.1f);
        DOTween.ToAlpha(() => m_stat1Sprite.color, x => m_stat1Sprite.color = x, 1f, 0.1f);

        yield return new WaitForSeconds(0.1f);

        DOTween.ToAlpha(() => m_stat2NameTxt.color, x => m_stat2NameTxt.color = x, 1f, 0.2f);
        DOTween.ToAlpha(() => m_stat2Sprite.color, x => m_stat2Sprite.color = x, 1f, 0.2f);

        yield return new WaitForSeconds(0.2f);

        // Only now can OnClickClose close the popup.
        _canClose = true;
    }
}
