/*
 * Runs the popup for a timed Halloween pumpkin-collection event. Init destroys the popup if the
 * event is inactive; otherwise it loads the event mission and the head and body dresses, skins the
 * spine skeletons and hides itself. Open shows either an intro panel, whose continue button
 * unlocks after a background fade, or the main content. It also subscribes to gem changes and
 * starts the eye-glow and countdown coroutines. Claim and complete-now advance the mission's
 * reward step, refresh the panels and, once this popup is current again, play a chest-drop
 * animation; m_animIsPlaying blocks closing and further button actions until that finishes.
 */
#pragma warning disable 0649
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class HalloweenCollectPumpkinPopUp : PopUpBase
{
    [Header("Main Panel")]
    public GameObject m_introAnyaPanel;
    public GameObject m_contentPanel;

    [Header("Intro Anya Panel")]
    public SkeletonAnimation m_introSpineSkeletonAnim;
    public SpriteRenderer m_introBgSprite;

    [Header("Collect Pumpkin Panel")]
    public SkeletonAnimation m_headSpineSkeleton;
    public tk2dTextMesh m_timeLeftTxt;
    public IconText m_playerGemTxt;
    public GameObject m_dressPanel;
    public GameObject m_chestPanel;
    public GameObject m_chestObj;
    public tk2dTextMesh m_dressCategoryTxt;
    public tk2dTextMesh m_dressNameTxt;
    public tk2dTextMesh m_pumpkinChestLvlTxt;
    public tk2dTextMesh m_remainChestTxt;
    public tk2dTextMesh m_chestDescTxt;
    public tk2dSprite m_glowEyeSprite;
    public GameObject m_darkEyesGO;
    public IconText m_progressIconTxt;
    public CommonButton m_claimButton;
    public UpgradeButton m_buyNowButton;
    public tk2dSprite m_statIconHeadSprite;
    public IconText m_statIconTxtHead;

    private Dress m_headDress;
    /// <summary>
    /// Two-tap purchase state for the complete-now button: the first tap sets it true and relabels
    /// the button to confirm, the second tap spends gems. Setting it false restores the "complete
    /// now" label.
    /// </summary>
    protected bool WaitingConfirmation
    {
        get
        {
            return m_waitingConfirmation;
        }
        set
        {
            if (value)
            {
                //Complete Now Button
                m_buyNowButton.EnableButton(true);
                m_buyNowButton.SetText(Language.Get("ui_buttontext_confirm"));
            }
            else
            {
                //Complete Now Button
                m_buyNowButton.EnableButton(false);
                m_buyNowButton.SetText(Language.Get("ui_text_completenow"));
            }
            m_waitingConfirmation = value;
        }
    }

    [Header("Bottom Panel")]
    public SkeletonAnimation m_bodySpineSkeleton;
    public CommonButton m_iapButton;
    public tk2dSprite m_statIconBodySprite;
    public IconText m_statIconTxtBody;

    private DressShopItem m_dressShopItem;
    private EvtHalloweenCollectPumpkin m_eventMission;

    private Dress m_bodyDress;

    // Private properties
    private bool m_waitingConfirmation;
    /// <summary>
    /// True only while NewChestAnimRoutine runs; Close, OnClickClaim and OnClickCompleteNowButton
    /// return early while it is set.
    /// </summary>
    private bool m_animIsPlaying;
    /// <summary>
    /// Set when the player owns both dresses or has pressed continue on the intro; while true, Open
    /// skips the intro panel.
    /// </summary>
    private bool m_introHalloweenDress;
    /// <summary>
    /// Becomes true only when the intro background fade in Open completes, so OnClickContinue
    /// ignores taps made during the fade.
    /// </summary>
    private bool m_canClickContinue;
    /// <summary>
    /// Holds the running gem punch tween and is cleared when it completes, so gem updates arriving
    /// mid-animation change the text without stacking another punch.
    /// </summary>
    private Tween m_gemPunchScaleTween;

    public override void Init()
    {
        string EVENT_NAME = "HALLOWEEN_2018";

        //always destroy if not event not exists
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(EVENT_NAME))
        {
            // Return right after Destroy so none of the manager lookups below run for an inactive
            // event.
            GameObject.Destroy(gameObject);
            return;
        }

        //set event mission data
        EventMission findEventMission = null;
        // m_eventMission is assigned only when the lookup succeeds; the rest of the popup reads it
        // unconditionally.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin, out findEventMission))
        {
            m_eventMission = findEventMission as EvtHalloweenCollectPumpkin;
        }

        m_dressShopItem = ManagerBase<ShopManager>.Instance.GetDressShopItem(16, DressData.DRESS_TYPE.Body);
        m_headDress = ManagerBase<AvatarManager>.Instance.GetDress(16, DressData.DRESS_TYPE.Head);
        m_bodyDress = ManagerBase<AvatarManager>.Instance.GetDress(16, DressData.DRESS_TYPE.Body);

        //Set dress to spine
        ManagerBase<AvatarManager>.Instance.SetSkin(m_headSpineSkeleton, m_headDress.m_dressData);
        ManagerBase<AvatarManager>.Instance.SetSkin(m_bodySpineSkeleton,m_bodyDress.m_dressData);
        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim, m_headDress.m_dressData, m_bodyDress.m_dressData);

        //by default never complete, they will activate when opening this popup
        m_buyNowButton.gameObject.SetActive(!m_eventMission.MissionComplete);
        m_claimButton.gameObject.SetActive(m_eventMission.MissionComplete);

        m_claimButton.Init();
        m_buyNowButton.Init();
        m_iapButton.Init();

        //Check if player already buy all dress;
        if (ManagerBase<AvatarManager>.Instance.IsOwnedDress(16, DressData.DRESS_TYPE.Body) &&
        ManagerBase<AvatarManager>.Instance.IsOwnedDress(16, DressData.DRESS_TYPE.Head))
        {
            m_introHalloweenDress = true;
        }

        // The popup starts hidden; Open activates it.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        // Resetting here means a confirmation armed before the last close never carries over into
        // a new opening.
        WaitingConfirmation = false;

        //update main content
        UpdateMainContent();
        //update IAP content
        UpdateIAPContent();

        // Paired with the unsubscribe in Close. Because Open adds the handler on each call, a
        // close that does not reach that line would let a later Open register it twice.
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;

        //update text content
        UpdateTextContent();

        //start glow sprite
        StartCoroutine(GlowSpriteRoutine());

        //start timer
        StartCoroutine(TimeUpdate());

        // The intro is shown only while the event is before its grace period, the intro has not
        // been seen or both dresses are not owned, and the mission does not report all dresses
        // purchased.
        if (!m_introHalloweenDress && !m_eventMission.AllDressPurchase &&
            MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("HALLOWEEN_2018"))
        {
            m_contentPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);

            // Alpha starts at 0 and fades linearly to 1 over 2 seconds; continue is enabled only
            // at the end of the fade.
            Color spriteColor = m_introBgSprite.color;
            spriteColor.a = 0;
            m_introBgSprite.color = spriteColor;

            m_introSpineSkeletonAnim.state.SetAnimation(0, "idle", true);

            DOTween.ToAlpha(() => m_introBgSprite.color, x=> m_introBgSprite.color = x, 1, 2).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    m_canClickContinue = true;
                });
        }
        else
        {
            m_contentPanel.SetActive(true);
            m_introAnyaPanel.SetActive(false);
        }
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        // Refusing to close during the chest animation keeps the coroutine running, since
        // deactivating the object would stop it partway with the flag still set.
        if (m_animIsPlaying)
        {
            return false;
        }

        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;

        //if game event event is ended and not shown, display last chance event offer
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("HALLOWEEN_2018") && !m_eventMission.m_shownLastChance)
        {
            //if still not complete display last chance
            if (!m_eventMission.AllPurchaseMade)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission);

                return false;
            }
            else
            {
                m_eventMission.m_shownLastChance = true;
            }
        }
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        // Deactivating the GameObject also stops the glow and timer coroutines; Open starts fresh
        // ones each time.
        gameObject.SetActive(false);

        return true;
    }

    public void OnClickClose()
    {
        //if game event still active close the popup
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("HALLOWEEN_2018"))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
    }

    private void UpdateIAPContent()
    {
        // Ownership of the body dress alone decides between showing the store price and a disabled
        // "purchased" label.
        if (!ManagerBase<AvatarManager>.Instance.IsOwnedDress(16, DressData.DRESS_TYPE.Body))
        {
            m_iapButton.EnableButton(true, true);
            m_iapButton.SetText(m_dressShopItem.FormattedPrice);
        }
        else
        {
            m_iapButton.EnableButton(false, true);
            m_iapButton.SetText(Language.Get("ui_text_purchased"));
        }

        // The stat icon and text come from the first entry of the body dress stat list, so that
        // list must not be empty.
        m_statIconBodySprite.SetSprite(Stat.GetIconType(m_bodyDress.m_dressData.m_statList[0].type));
        string statTxt = string.Format("{0} {1}", m_bodyDress.GetBaseStat1AmountFormat, Stat.GetShortDescriptionFormat(m_bodyDress.m_dressData.m_statList[0].type));
        m_statIconTxtBody.SetText(statTxt);
    }

    private void UpdateTextContent()
    {
        // Head shows the head dress labels; every other reward type, including End, fills the
        // chest level and remaining-chest labels.
        if (m_eventMission.m_currRewardType == EvtHalloweenCollectPumpkin.REWARD_TYPE.Head)
        {
            m_dressCategoryTxt.text = Language.Get("ui_text_head");
            m_dressNameTxt.text = Language.Get("head_16_name", "Avatar");
        }
        else
        {
            // The chest level counts up as chests are used: with 10 chests available x = 1, and
            // with 3 available x = 10 − 3 + 1 = 8.
            int x = 10 - m_eventMission.m_chestAvailable + 1;
            m_pumpkinChestLvlTxt.text = string.Format(Language.Get("event_halloweencollection_chest_lvl", "Events"), x);
            m_remainChestTxt.text = string.Format(Language.Get("event_halloweencollection_textformat_numchest", "Events"), m_eventMission.m_chestAvailable);
        }
    }

    private void UpdateMainContent()
    {
        //update player gem panel
        UpdatePlayerGemAvailable();

        // End is the finished state. It shows dark eyes, the all-collected description and moved
        // chest and text positions, and hides the progress, claim and buy-now controls.
        if (m_eventMission.m_currRewardType == EvtHalloweenCollectPumpkin.REWARD_TYPE.End)
        {
            m_dressPanel.SetActive(false);
            m_chestPanel.SetActive(true);

            //Show dark eyes
            m_darkEyesGO.SetActive(true);
            m_glowEyeSprite.gameObject.SetActive(false);

            m_chestDescTxt.text = Language.Get("event_halloweencollection_chest_allcollected_desc", "Events");
            m_chestDescTxt.transform.SetLocalPositionY(-1.51f);

            m_chestObj.transform.SetLocalPositionY(-0.383f);

            //Update active obj
            m_pumpkinChestLvlTxt.gameObject.SetActive(false);
            m_claimButton.gameObject.SetActive(false);
            m_buyNowButton.gameObject.SetActive(false);
            m_claimButton.gameObject.SetActive(false);
            m_progressIconTxt.gameObject.SetActive(false);
        }
        else
        {
            m_darkEyesGO.SetActive(false);

            if (m_eventMission.m_currRewardType == EvtHalloweenCollectPumpkin.REWARD_TYPE.Head)
            {
                m_dressPanel.SetActive(true);
                m_chestPanel.SetActive(false);

                m_statIconHeadSprite.SetSprite(Stat.GetIconType(m_headDress.m_dressData.m_statList[0].type));
                string statTxt = string.Format("{0} {1}", m_headDress.GetBaseStat1AmountFormat, Stat.GetShortDescriptionFormat(m_headDress.m_dressData.m_statList[0].type));
                m_statIconTxtHead.SetText(statTxt);
            }
            else
            {
                m_chestDescTxt.text = Language.Get("event_halloweencollection_chest_desc", "Events");
                // Moves the description back from the End layout's lower position to the normal
                // chest layout.
                m_chestDescTxt.transform.SetLocalPositionY(-0.76f);

                m_dressPanel.SetActive(false);
                m_chestPanel.SetActive(true);

                m_glowEyeSprite.gameObject.SetActive(true);
            }

            // Progress reads collected over goal, e.g. 7 of 20 pumpkins gives "7/20".
            m_progressIconTxt.SetText(m_eventMission.m_collectedPumpkin + "/" + m_eventMission.m_pumpkinGoalCount);

            if (m_eventMission.MissionComplete)
            {
                m_buyNowButton.gameObject.SetActive(false);
                m_claimButton.gameObject.SetActive(true);
            }
            else
            {
                m_buyNowButton.gameObject.SetActive(true);
                // The price label is refreshed on every update because the instant-claim price
                // comes from the mission each time it is read.
                m_buyNowButton.SetPriceText(m_eventMission.GetInstantClaimPrice.ToString());
                m_claimButton.gameObject.SetActive(false);
            }
        }
    }

    public void OnClickContinue()
    {
        if (!m_canClickContinue)
        {
            return;
        }

        m_introHalloweenDress = true;

        m_introAnyaPanel.SetActive(false);
        m_contentPanel.SetActive(true);

        // Clearing track 0 stops the looping idle animation started in Open now that the intro
        // panel is hidden.
        m_introSpineSkeletonAnim.state.SetEmptyAnimation(0, 0);
    }

    #region ActionButton
    public void OnClickBuyIAPDress()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);

        // The callback runs after the purchase request. Analytics and the button refresh happen
        // only for IAP items, so the price button keeps its old state otherwise.
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_dressShopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
        {
            if (m_dressShopItem.isIAP)
            {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_dressShopItem, receiptValidationData, ShopCartType.HalloweenDress2018);
                UpdateIAPContent();
            }
        });
    }

    public void OnClickCompleteNowButton()
    {
        if (m_animIsPlaying)
        {
            return;
        }

        if (WaitingConfirmation)
        {
            // Shortfall example: a price of 50 with 30 gems opens the not-enough-gems popup with
            // 20. The confirmation stays armed, so a later tap retries the purchase.
            if (ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetInstantClaimPrice)
            {
                int diff = m_eventMission.GetInstantClaimPrice - ManagerBase<PlayerManager>.Instance.m_gem;
                ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diff);
            }
            else
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);
                // ForceComplete advances the mission. Its new reward type then decides between
                // playing the chest animation later and only refreshing the texts now.
                m_eventMission.ForceComplete();
                WaitingConfirmation = false;

                //refresh main content
                UpdateMainContent();

                if (m_eventMission.m_currRewardType != EvtHalloweenCollectPumpkin.REWARD_TYPE.End)
                {
                    // For any step before End, the chest drop waits until this popup is current
                    // again. UpdateTextContent runs inside that animation, so the new chest count
                    // appears as the chest lands.
                    StartCoroutine(WaitToReturnThisPopUp());
                }

                if (m_eventMission.m_currRewardType == EvtHalloweenCollectPumpkin.REWARD_TYPE.End)
                {
                    UpdateTextContent();
                }
            }
        }
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
            WaitingConfirmation = true;
        }
    }

    public void OnClickClaim()
    {
        if (m_animIsPlaying)
        {
            return;
        }

        // CanClaim gates the whole action, so a tap while nothing is claimable does nothing.
        if (m_eventMission.CanClaim)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);

            // Both panels are hidden before CompleteMission; UpdateMainContent then re-shows
            // whichever panel matches the new reward type.
            m_dressPanel.SetActive(false);
            m_chestPanel.SetActive(false);

            m_eventMission.CompleteMission();

            //refresh main content
            UpdateMainContent();

            if (m_eventMission.m_currRewardType != EvtHalloweenCollectPumpkin.REWARD_TYPE.End)
            {
                StartCoroutine(WaitToReturnThisPopUp());
            }

            if (m_eventMission.m_currRewardType == EvtHalloweenCollectPumpkin.REWARD_TYPE.End)
            {
                UpdateTextContent();
            }
        }
    }

    private IEnumerator WaitToReturnThisPopUp()
    {
        PopUpBase popUp = this;

        // The chest is hidden right away so it is not visible before the drop animation starts.
        m_chestObj.SetActive(false);

        // Polls once per frame until the stage UI reports this popup as the current one, and only
        // then starts the drop.
        while (popUp != ManagerBase<StageManagerUI>.Instance.GetCurrentPopUp())
        {
            yield return null;
        }

        StartCoroutine(NewChestAnimRoutine());
    }
    #endregion

    private IEnumerator TimeUpdate()
    {
        GameEventManager.Event halloweenEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("HALLOWEEN_2018");

        // With no event data the label goes straight to the red last-chance text and the timer
        // stops.
        if (halloweenEvent == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing");

        // Waits for server time so the countdown is not computed from an unsynced clock.
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        TimeSpan dt = halloweenEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        int dayRemain = halloweenEvent.RemainingDay;

        string labelStr = Language.Get("ui_text_timeleft");
        string timeStr = string.Format(Language.Get("ui_textformat_days"), halloweenEvent.RemainingDay);

        string format = "{0}: {1}";
        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        while (true)
        {
            // Stop updating text if event no longer exists
            if (halloweenEvent == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing"));
                break;
            }

            // Below one remaining day the label switches to an hh:mm:ss countdown to the grace
            // date, updated every second; e.g. 5 h 3 min 9 s left shows "05:03:09".
            if (halloweenEvent.RemainingDay < 1)
            {
                dt = halloweenEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

                if (dt.TotalSeconds > 0)
                {
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                }
                else
                {
                    // When the grace date has passed, the label turns red and shows last chance,
                    // and the loop ends.
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
            }
            // Update days
            else if (halloweenEvent.RemainingDay != dayRemain)
            {
                timeStr = string.Format(Language.Get("ui_textformat_days"), halloweenEvent.RemainingDay);
                m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = halloweenEvent.RemainingDay;
            }

            yield return new WaitForSeconds(1);
        }
    }

    private IEnumerator NewChestAnimRoutine()
    {
        // Set for the whole routine, blocking close and the action buttons until the punch
        // animation finishes.
        m_animIsPlaying = true;

        bool animComplete = false;

        //setup position above normal so we could start animation later
        m_chestObj.SetActive(true);
        // The resting position is captured before the chest is moved up to local y 9, so it can
        // bounce back down to it over 0.8 seconds.
        Vector3 oriLocalPos = m_chestObj.transform.localPosition;
        m_chestObj.transform.SetLocalPositionY(9f);

        m_chestObj.transform.DOLocalMoveY(oriLocalPos.y, 0.8f)
            .SetEase(Ease.OutBounce)
            .OnComplete(() =>
            {
                animComplete = true;
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_FALL);
            });

        // The tween's completion callback sets animComplete; the loop waits one frame at a time
        // until then, and the flag is reused for the second tween.
        while (!animComplete)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.3f);

        animComplete = false;

        // The remaining-chest text changes only after the chest has landed and 0.3 seconds have
        // passed, then gets a 0.5-second punch scale.
        UpdateTextContent();
        m_remainChestTxt.transform.DOPunchScale(Vector3.one, 0.5f, 3, 0.3f)
            .OnComplete(() =>
            {
                animComplete = true;
            });

        while (!animComplete)
        {
            yield return null;
        }

        m_animIsPlaying = false;
    }

    /// <summary>
    /// Moves the eye glow's alpha up and down between 0 and 0.55 at 0.5 per second, so each fade
    /// takes about 1.1 seconds. Alpha starts at 0 while fading out, so the first active frame flips
    /// straight to fading in.
    /// </summary>
    private IEnumerator GlowSpriteRoutine()
    {
        float alpha = 0;
        float maxAlpha = 0.55f;
        float time = 2;
        bool fadeIn = false;

        while (true)
        {
            // While the glow sprite is hidden the routine idles, and it resumes from the alpha it
            // had when the sprite was last visible.
            if (!m_glowEyeSprite.gameObject.activeSelf)
            {
                yield return null;
                continue;
            }

            if (fadeIn)
            {
                alpha += Time.deltaTime / time;
                if(alpha > maxAlpha)
                {
                    fadeIn = false;
                    alpha = maxAlpha;
                }
            }
            else
            {
                alpha -= Time.deltaTime / time;
                if (alpha < 0)
                {
                    fadeIn = true;
                    alpha = 0;
                }
            }

            //set sprite transparancy
            m_glowEyeSprite.SetAlpha(alpha);

            yield return null;
        }
    }

    /// <summary>
    /// Handler for the player manager's gem event; it animates the change, unlike the plain refresh
    /// in UpdateMainContent.
    /// </summary>
    private void UpdateGemUsed()
    {
        UpdatePlayerGemAvailable(true);
    }

    private void UpdatePlayerGemAvailable(bool animate = false)
    {
        if (animate && m_gemPunchScaleTween == null)
        {
            // The tween field is cleared in the completion callback, which allows the next gem
            // change to start a new punch.
            m_gemPunchScaleTween = m_playerGemTxt.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1f), 0.3f, 0, 1).OnComplete(() =>
            {
                m_gemPunchScaleTween = null;
            });
        }

        // The text always shows the player manager's display gem value, whether or not a punch was
        // started.
        m_playerGemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
    }
}
