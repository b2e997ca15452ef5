/*
 * Corner button for the gift: it scales its present sprite in on Open and out on Close, and shows
 * a pulsing glow and a reminder while a gift can be collected. Before the pre-register gift is
 * claimed, availability follows GiftManager's pre-register readiness and is rechecked on each
 * PlayerManager m_isProgress event through CheckForComplete; after it is claimed, GiftAvailable
 * decides. Clicking opens the pre-register pop-up or the gift view to match.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PreRegisterGiftButtonUI : ButtonBase
{
    public tk2dSprite m_presentSprite;
    public tk2dSprite m_glowSprite;
    public ReminderUIScript m_reminder;

    /// <summary>
    /// Set while the scale-in runs; Open and OnClickGift return early until the tween completes.
    /// </summary>
    private bool m_isAnimating;

    /// <summary>
    /// Handle of the running glow loop, kept so SetVisualForGiftAvailable can stop it before
    /// starting another.
    /// </summary>
    private Coroutine m_glowingAnimationRoutine;

    public override void Init()
    {
        base.Init();

        m_reminder.DeactivateReminder();
        gameObject.SetActive(false);
    }

    public void Open()
    {
        if (m_isAnimating)
            return;

        m_isAnimating = true;

        //Appear Animation
        gameObject.SetActive(true);
        m_presentSprite.transform.SetLocalScale(0, 0);
        m_presentSprite.transform.DOScale(1, 0.5f).OnComplete(() =>
        {
            m_isAnimating = false;
        });

        if (!ManagerBase<GiftManager>.Instance.m_preRegisterClaim)
        {
            ManagerBase<PlayerManager>.Instance.m_isProgress += CheckForComplete;

            if (ManagerBase<GiftManager>.Instance.IsPreRegisterReady)
            {
                SetVisualForGiftAvailable(true);
            }
            else
            {
                SetVisualForGiftAvailable(false);
            }
        }
        else
        {
            if (ManagerBase<GiftManager>.Instance.GiftAvailable)
            {
                SetVisualForGiftAvailable(true);
            }
            else
            {
                SetVisualForGiftAvailable(false);
            }
        }
    }

    void SetVisualForGiftAvailable(bool available)
    {
        // Stopping the previous loop first keeps at most one glow coroutine running.
        if (m_glowingAnimationRoutine != null)
        {
            StopCoroutine(m_glowingAnimationRoutine);
            m_glowingAnimationRoutine = null;
        }

        m_glowSprite.gameObject.SetActive(available);

        if (available)
        {
            m_reminder.ActivateReminder();
            m_glowingAnimationRoutine = StartCoroutine(PlayGlowingAnimation());
        }
        else
        {
            m_reminder.DeactivateReminder();
        }
    }

    public void Close()
    {
        //Disappear Animation
        m_presentSprite.transform.SetLocalScale(1, 1);
        // The handler is removed as the scale-out starts; the glow is turned off and the object
        // hidden only when the 0.5 s tween completes.
        ManagerBase<PlayerManager>.Instance.m_isProgress -= CheckForComplete;
        m_presentSprite.transform.DOScale(0, 0.5f).OnComplete(() =>
        {
            SetVisualForGiftAvailable(false);
            gameObject.SetActive(false);
            m_isAnimating = false;
        });


    }

    void CheckForComplete()
    {
        // This check can only turn the glow on; it never turns it off.
        if (ManagerBase<GiftManager>.Instance.IsPreRegisterReady)
        {
            SetVisualForGiftAvailable(true);
        }
    }


    /// <summary>
    /// To do if upper right corner gift pressed
    /// </summary>
    public void OnClickGift()
    {
        if (m_isAnimating)
            return;


        if (!ManagerBase<GiftManager>.Instance.m_preRegisterClaim)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayPreRegisterPopUp(StageManagerUI.POP_STYLE.Stack);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGiftUI(StageManagerUI.POP_STYLE.Stack, ManagerBase<GiftManager>.Instance.GetGift());
        }
    }


    // ---------- FUNCTIONAL METHOD --------- //

    IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1f);
        float currAlpha = 1f;
        bool fadeOut = true;
        while (true)
        {
            // Alpha moves by half of each frame's time, so a swing between 1 and 0.5 takes about
            // one second and a full pulse about two. The loop never exits by itself and runs until
            // it is stopped.
            var timeToGo = Time.deltaTime * 0.5f / 1f;

            if (fadeOut)
            {
                currAlpha -= timeToGo;
                if (currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false;
                }

            }
            else
            {
                currAlpha += timeToGo;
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
