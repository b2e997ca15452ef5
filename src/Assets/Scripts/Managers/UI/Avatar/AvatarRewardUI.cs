/*
 * Reveal popup for a dress that was just obtained or upgraded. SetSkin must run before Open,
 * because it picks the head or body spine and fills in the name and the upgrade rows that the
 * animation relies on. Open starts DiscoverAvatarAnimation, which fades in the overlay, starts
 * endless glow tweens, scales in the spine and fades in the name. For upgrades it then reveals the
 * stat rows one at a time. _canClose makes OnClickClose ignore clicks until that sequence ends.
 * Closing asks StageManagerUI to close the popup, then runs the callback stored by SetSkin.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;

public class AvatarRewardUI : PopUpBase
{
    public enum DISPLAY_TYPE
    {
        Obtain,
        Upgrade,
    }

    public tk2dSlicedSprite     m_overlay;
    public tk2dTextMesh         m_itemName;

    public Transform            m_frontGlow;
    public Transform            m_backGlow;
    public tk2dSprite           m_glowSprite;

    public SkeletonAnimation    m_bodyDressSpine;
    public SkeletonAnimation    m_headDresSpine;
    
    [Header("Upgrade Group")]
    public GameObject           m_upgradeGroup;
    public AvatarRewardStatItemUI[] m_avatarRewardStatItemUIList;


    private SkeletonAnimation   m_targetSpine;
    private DISPLAY_TYPE        m_displayType;
    private Dress               m_dress;

    /// <summary>
    /// False from Init and from the start of each reveal until the sequence reaches its end.
    /// </summary>
    private bool                _canClose;

    private Action              _extraCallback;

    public override void Init()
    {
        m_itemName.SetAlpha(0);

        m_overlay.SetAlpha(0);

        _canClose = false;

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        StartCoroutine(DiscoverAvatarAnimation());
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE, 0);
        gameObject.SetActive(false);
        return true;
    }

    public void SetSkin(int id, DressData.DRESS_TYPE type, DISPLAY_TYPE displayType, Action callback)
    {
        m_dress = ManagerBase<AvatarManager>.Instance.GetDress(id, type);
        m_displayType = displayType;

        m_headDresSpine.gameObject.SetActive(false);
        m_bodyDressSpine.gameObject.SetActive(false);

        // For any other dress type, m_targetSpine keeps the value it held before this call.
        if (type == DressData.DRESS_TYPE.Head)
        {
            m_targetSpine = m_headDresSpine;
        } else if (type == DressData.DRESS_TYPE.Body)
        {
            m_targetSpine = m_bodyDressSpine;
        }

        m_targetSpine.gameObject.SetActive(true);

        ManagerBase<AvatarManager>.Instance.SetSkin(m_targetSpine, m_dress.m_dressData, false);

        if (m_displayType == DISPLAY_TYPE.Upgrade)
        {
            m_upgradeGroup.SetActive(true);

            // Shows the name followed by the localized level text. For example, the level text
            // formatted with m_level 3 is appended after a space.
            m_itemName.text = string.Format("{0} {1}", m_dress.m_dressData.Name, string.Format(Language.Get("ui_textformat_level", "Game"), m_dress.m_level));

            // Every row is hidden here so rows only appear when the reveal animation reaches them.
            for (int i = 0; i < m_avatarRewardStatItemUIList.Length; ++i)
            {
                m_avatarRewardStatItemUIList[i].gameObject.SetActive(false);
            }
        }
        else
        {
            m_upgradeGroup.SetActive(false);

            m_itemName.text = m_dress.m_dressData.Name;
        }

        _extraCallback = callback;
    }

    public void OnClickClose()
    {
        // Clicks made during the reveal are ignored.
        if (!_canClose)
        {
            return;
        }

        // The popup is closed before the callback runs.
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        if (_extraCallback != null)
        {
            _extraCallback();
        }
    }

    private IEnumerator DiscoverAvatarAnimation()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PREMIUM_IAP_GET, 0);

        // The scale-in is applied to the parent of the chosen spine, not to the spine itself.
        Transform spineParentTrans = m_targetSpine.transform.parent;

        _canClose = false;

        spineParentTrans.transform.localScale = Vector3.zero;

        m_itemName.SetAlpha(0);

        m_overlay.SetAlpha(0);
        m_overlay.DoTweenFade(0.85f, 0.2f);

        // Tweens left over from an earlier opening are removed here. Otherwise the new endless
        // loops would stack on top of them.
        m_frontGlow.DOKill();
        m_backGlow.DOKill();
        m_glowSprite.DOKill();

        m_frontGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_backGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_glowSprite.SetAlpha(1);

        // Each glow turns 90 degrees every 4 seconds, with the front and back glows spinning in
        // opposite directions. Incremental relative loops keep the rotation going on. The glow
        // alpha swings between 1 and 0 every 4 seconds.
        m_frontGlow.DOLocalRotate(Vector3.forward * 90, 4, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative(true);
        m_backGlow.DOLocalRotate(Vector3.back * 90, 4, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative(true);
        m_glowSprite.DoTweenFade(0, 4).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(Ease.Linear);

        // Timeline: a 0.1 s pause, a 0.2 s OutBack scale with overshoot, a 0.2 s wait, a 0.2 s
        // name fade, then a 0.15 s wait.
        yield return new WaitForSeconds(0.1f);

        spineParentTrans.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack, 2f);

        yield return new WaitForSeconds(0.2f);

        m_itemName.DoTweenFade(1, 0.2f);

        yield return new WaitForSeconds(0.15f);

        if (m_displayType == DISPLAY_TYPE.Upgrade)
        {
            // play stat anim

            for (int i = 0; i < m_avatarRewardStatItemUIList.Length; ++i)
            {
                // Row i is compared with m_unlockLevel[i]. For example, with unlock levels [1,3,5]
                // at level 3, row 0 fades in, row 1 plays the unlock particles and row 2 stays
                // hidden. Both m_unlockLevel and m_currStatList are indexed by row, so each needs
                // at least as many entries as there are rows.
                if (m_dress.m_level == m_dress.m_dressData.m_unlockLevel[i])
                {
                    m_avatarRewardStatItemUIList[i].SetAsUnlock(m_dress.m_currStatList[i]);
                }
                else if (m_dress.m_level > m_dress.m_dressData.m_unlockLevel[i])
                {
                    m_avatarRewardStatItemUIList[i].SetAsNormal(m_dress.m_currStatList[i]);
                }
                else
                {
                    m_avatarRewardStatItemUIList[i].SetAsLock();
                }

                // Each row starts 0.15 s after the previous one.
                yield return new WaitForSeconds(0.15f);
            }
        }

        // Closing is allowed once the last row has started, even if its particles or fade are
        // still playing.
        _canClose = true;
    }
}
