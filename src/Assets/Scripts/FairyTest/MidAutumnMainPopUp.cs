/*
 * Runs the pop-up for the "MID_AUTUMN_2019" event, where points and gems buy or claim a dress and
 * repeatable mini chests. Init destroys the object when the event is inactive; otherwise it
 * fetches the event mission, dresses the preview skeletons and hides itself until Open. Open
 * redraws everything through UpdateMainContent, starts the TimeUpdate countdown and subscribes to
 * point updates, which Close removes. It may first fade in a promo panel that OnClickContinue
 * dismisses. Each "complete now" button takes two clicks: the first arms a confirm state and the
 * second spends gems, with UpdateMainContent passed in as the callback that redraws the pop-up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine.Unity;

public class MidAutumnMainPopUp : PopUpBase
{
    public enum STATE
    {
        Incomplete,
        Claimable,
        Purchased,
    }
    [Header("General")]
    public GameObject m_contentPanel;
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_pointsCollectedTxt;

    [Header("Intro Anya Panel")]
    public GameObject m_promoPanel;
    public SkeletonAnimation[] m_promoSpineSkele;
    public SpriteRenderer m_promoBgSprite;

    /// <summary>
    /// Set true only when the promo background fade finishes, so OnClickContinue ignores clicks
    /// while the fade is still running.
    /// </summary>
    private bool m_canClickContinue;
    /// <summary>
    /// True once the promo is dismissed, or from Init when every dress is already bought. Open then
    /// skips the promo for as long as this instance lives.
    /// </summary>
    private bool m_shownPromoDress;

    [Header("Chest group")]
    public tk2dTextMesh m_chestLvlTxt;
    public tk2dTextMesh m_reward1Txt;
    public tk2dTextMesh m_reward2Txt;
    public tk2dTextMesh m_boughtChestTxt;
    public GameObject m_redeemChestPanel;
    public IconText m_chestPriceTxt;
    public ComboButton m_completeNowChestBtn;
    public tk2dTextMesh m_buttonLblChest;
    public ButtonBase m_claimChestBtn;

    [Header("Dress group")]
    public SkeletonAnimation m_dressSpine;
    public GameObject m_purchasedDressButton;
    public GameObject m_redeemDressPanel;
    public IconText m_dressPriceTxt;
    public ComboButton m_completeNowDressBtn;
    public tk2dTextMesh m_buttonLblDress;
    public IconText m_statIconTxt;
    public tk2dSprite m_statIcon;
    public ButtonBase m_claimDressBtn;

    /// <summary>
    /// Assigned in Init only when the lookup succeeds and the cast matches. Every later method uses
    /// it without a null check.
    /// </summary>
    EvtMidAutumnCollectMooncake m_eventMission;

    /// <summary>
    /// These back the Confirmation properties. InitChestGroup and InitDressGroup reset them to
    /// false whenever the buy panels are rebuilt.
    /// </summary>
    bool m_waitingForConfirmationChest = false;
    bool m_waitingForConfirmationDress = false;

    /// <summary>
    /// The setter keeps the flag, the button's enabled state and its label in step: true calls
    /// EnableButton(false) and shows the confirm text, false re-enables the button with the
    /// "complete now" text. OnClickCompleteNowChestButton reads the flag to choose between arming
    /// and buying.
    /// </summary>
    public bool ConfirmationChest
    {
        get
        {
            return m_waitingForConfirmationChest;
        }
        set
        {
            m_waitingForConfirmationChest = value;

            if (m_waitingForConfirmationChest)
            {
                m_completeNowChestBtn.EnableButton(false);
                m_buttonLblChest.text = Language.Get("ui_buttontext_confirm");
            }
            else
            {
                m_completeNowChestBtn.EnableButton(true);
                m_buttonLblChest.text = Language.Get("ui_text_completenow");
            }
        }
    }

    /// <summary>
    /// Works the same way as ConfirmationChest, for the dress button.
    /// </summary>
    public bool ConfirmationDress
    {
        get
        {
            return m_waitingForConfirmationDress;
        }
        set
        {
            m_waitingForConfirmationDress = value;

            if (m_waitingForConfirmationDress)
            {
                m_completeNowDressBtn.EnableButton(false);
                m_buttonLblDress.text = Language.Get("ui_buttontext_confirm");
            }
            else
            {
                m_completeNowDressBtn.EnableButton(true);
                m_buttonLblDress.text = Language.Get("ui_text_completenow");
            }
        }
    }

    /// <summary>
    /// If the event is inactive, only Destroy runs and no field is set up. Otherwise the buttons,
    /// stat label and skeletons are prepared and the object is deactivated until Open.
    /// </summary>
    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("MID_AUTUMN_2019"))
            Destroy(gameObject);
        else
        {
            EventMission eventMission = null;
            // If no mission of this type exists, or the cast fails, m_eventMission stays null.
            if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtMidAutumnCollectMooncake, out eventMission))
                m_eventMission = eventMission as EvtMidAutumnCollectMooncake;

            m_completeNowDressBtn.Init();
            m_completeNowChestBtn.Init();

            m_claimChestBtn.Init();
            m_claimDressBtn.Init();

            // Both the head and the body entry are looked up with this one id.
            int dressId = 39;
            DressData MAHeadDress = AvatarSettings.Instance.GetDressById(dressId, DressData.DRESS_TYPE.Head);
            DressData MADressData = AvatarSettings.Instance.GetDressById(dressId, DressData.DRESS_TYPE.Body);

            int statVal = 0;
            // The stat icon and label come from the first entry of m_statList, so that list must
            // hold at least one element. The text follows "+{0}% {1}"; for example, 10 gives "+10%
            // " and then the short stat description.
            Stat.Type statType = MADressData.m_statList[0].type;

            statVal += MADressData.m_statList[0].amount;
            statVal += MADressData.m_statList[0].amount;

            string format = "+{0}% {1}";
            m_statIcon.SetSprite(Stat.GetIconType(statType));
            m_statIconTxt.SetText(string.Format(format, statVal, Stat.GetShortDescriptionFormat(statType)));

            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_dressSpine, MAHeadDress, MADressData);
            // Spine's FindSlot returns null for an unknown slot name, so the skeleton must have a
            // "staff" slot. Setting its attachment to null stops the staff from being drawn.
            m_dressSpine.Skeleton.FindSlot("staff").Attachment = null;

            // If every dress is bought, the promo is marked as shown and the promo skeletons are
            // never dressed.
            if (m_eventMission.AllDressPurchased)
                m_shownPromoDress = true;
            else
            {
                DressData dressData = null;
                DressData headDressData = null;
                // Promo skeleton 0 gets dress 39 and skeleton 1 gets dress 38, so
                // m_promoSpineSkele needs at least two elements. The loop below then hides the
                // staff on each of them.
                dressData = ManagerBase<AvatarManager>.Instance.GetDress(39, DressData.DRESS_TYPE.Body).m_dressData;
                headDressData = ManagerBase<AvatarManager>.Instance.GetDress(39, DressData.DRESS_TYPE.Head).m_dressData;
                ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_promoSpineSkele[0], headDressData, dressData);

                dressData = ManagerBase<AvatarManager>.Instance.GetDress(38, DressData.DRESS_TYPE.Body).m_dressData;
                headDressData = ManagerBase<AvatarManager>.Instance.GetDress(38, DressData.DRESS_TYPE.Head).m_dressData;
                ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_promoSpineSkele[1], headDressData, dressData);

                for (int i = 0; i < m_promoSpineSkele.Length; ++i)
                    m_promoSpineSkele[i].Skeleton.FindSlot("staff").Attachment = null;
            } 

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The content is rebuilt on every open, so it shows the mission's current state.
    /// </summary>
    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        UpdateMainContent();
        // Unity stops a GameObject's coroutines when it is deactivated, so each Open starts a
        // fresh countdown after Close has hidden the object.
        StartCoroutine(TimeUpdate());
        // Open and Close must be called in pairs; two Opens without a Close would add the handler
        // twice.
        m_eventMission.m_onPointUpdateUI += OnUpdateStars;

        // The promo appears only while it hasn't been shown and the event is still before its
        // grace period. Otherwise the main content shows at once.
        if (!m_shownPromoDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("MID_AUTUMN_2019"))
        {
            //disable content
            m_contentPanel.SetActive(false);
            m_promoPanel.SetActive(true);

            // Alpha is set to 0 first, so the tween always fades from transparent to opaque over 2
            // seconds with OutSine easing.
            Color startColor = m_promoBgSprite.color;
            startColor.a = 0f;
            m_promoBgSprite.color = startColor;

            DOTween.ToAlpha(
               () => m_promoBgSprite.color,
               x => m_promoBgSprite.color = x,
               1f, 2f).SetEase(Ease.OutSine).OnComplete(() =>
               {
                   m_canClickContinue = true;
               });
        }
        else
        {
            m_contentPanel.SetActive(true);
            m_promoPanel.SetActive(false);
        }
    }

    public override void Focus()
    {
        
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        // Removes the handler that Open added, so point changes stop reaching this hidden pop-up.
        m_eventMission.m_onPointUpdateUI -= OnUpdateStars;

        gameObject.SetActive(false);
        return true;
    }

    /// <summary>
    /// Only the points label refreshes here. The points text on the "complete now" buttons keeps
    /// the value from the last group rebuild.
    /// </summary>
    void OnUpdateStars()
    {
        m_pointsCollectedTxt.text = m_eventMission.m_collectedPoints.ToString();
    }

    /// <summary>
    /// Shows one of three states: already purchased, claimable (IsCollectStarCompleteDress), or
    /// buyable with gems. Only the buyable state resets the confirmation and fills in prices.
    /// </summary>
    public void InitDressGroup()
    {
        if (m_eventMission.EventDress2019Purchased)
        {
            m_redeemDressPanel.SetActive(false);
            m_purchasedDressButton.gameObject.SetActive(true);

            m_completeNowDressBtn.gameObject.SetActive(false);
            m_claimDressBtn.gameObject.SetActive(false);
        }
        else if (m_eventMission.IsCollectStarCompleteDress)
        {
            m_redeemDressPanel.SetActive(false);
            m_purchasedDressButton.gameObject.SetActive(false);

            m_completeNowDressBtn.gameObject.SetActive(false);
            m_claimDressBtn.gameObject.SetActive(true);
        }
        else
        {
            m_redeemDressPanel.SetActive(true);
            m_purchasedDressButton.gameObject.SetActive(false);

            m_completeNowDressBtn.gameObject.SetActive(true);
            m_claimDressBtn.gameObject.SetActive(false);

            ConfirmationDress = false;

            // This label is set to the literal 500, while the button's second text reads
            // GetDressDiamondPrice.
            m_dressPriceTxt.SetText(500.ToString());

            m_completeNowDressBtn.SetText1(m_eventMission.m_collectedPoints.ToString());
            m_completeNowDressBtn.SetText2(m_eventMission.GetDressDiamondPrice.ToString());
        }
    }

    /// <summary>
    /// Switches between the claim and buy states, then refreshes the bought count, chest level and
    /// reward lines in both cases.
    /// </summary>
    public void InitChestGroup()
    {
        if (m_eventMission.IsCollectStarCompleteChest)
        {
            m_redeemChestPanel.SetActive(false);

            m_completeNowChestBtn.gameObject.SetActive(false);
            m_claimChestBtn.gameObject.SetActive(true);
        }
        else
        {
            m_redeemChestPanel.SetActive(true);

            m_completeNowChestBtn.gameObject.SetActive(true);
            m_claimChestBtn.gameObject.SetActive(false);

            ConfirmationChest = false;

            m_chestPriceTxt.SetText(m_eventMission.GetMiniChestPrice().ToString());

            m_completeNowChestBtn.SetText1(m_eventMission.m_collectedPoints.ToString());
            m_completeNowChestBtn.SetText2(m_eventMission.GetChestDiamondPrice.ToString());
        }

        // Both localized strings are formats whose {0} takes the mission's chest counter.
        m_boughtChestTxt.text = string.Format(Language.Get("event_midautumncollection_boughtchest", "Events"), m_eventMission.m_miniChestBought);
        m_chestLvlTxt.text = string.Format(Language.Get("event_midautumncollection_chest_lvl", "Events"), m_eventMission.m_miniChestLvl);
        ChestShopItem chestItem = m_eventMission.GetMiniChestData();

        // For example, a staff quantity of 3 gives "3x " followed by the localized staves text.
        string txtTemplate = "{0}x {1}";
        m_reward1Txt.text = string.Format(txtTemplate, chestItem.m_staffQuantity, Language.Get("ui_text_staves"));
        m_reward2Txt.text = string.Format(txtTemplate, chestItem.m_orbQuantity, Language.Get("ui_text_lightstones"));
    }

    void InitTopPanel()
    {
        m_pointsCollectedTxt.text = m_eventMission.m_collectedPoints.ToString();
    }

    /// <summary>
    /// Used both by Open and as the completion callback for every purchase or claim, so a single
    /// call redraws all three areas.
    /// </summary>
    void UpdateMainContent()
    {
        InitTopPanel();
        InitDressGroup();
        InitChestGroup();
    }

    /// <summary>
    /// The first click only arms confirmation. The second click checks gems: if they fall short it
    /// opens the not-enough-gems pop-up, and if not it buys.
    /// </summary>
    public void OnClickCompleteNowChestButton()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);

        if (!ConfirmationChest)
        {
            ConfirmationChest = true;
        }
        else
        {
            // The gem count is cast to int. With a price of 100 and 70 gems, the shortfall passed
            // on is 30.
            if ((int)ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetChestDiamondPrice)
            {
                int shortfall = m_eventMission.GetChestDiamondPrice - (int)ManagerBase<PlayerManager>.Instance.m_gem;
                ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(shortfall, StageManagerUI.POP_STYLE.Stack);
            }
            else
            {
                // Called with true here and with false from OnClickClaimChest. UpdateMainContent
                // is handed over as the callback.
                m_eventMission.BuyMiniChest(true, UpdateMainContent);
            }
        }
    }

    /// <summary>
    /// The claim path plays no sound and has no confirmation step.
    /// </summary>
    public void OnClickClaimChest()
    {
        m_eventMission.BuyMiniChest(false, UpdateMainContent);
    }

    /// <summary>
    /// Uses the same two-click flow as the chest button, with the dress price and
    /// BuyMidAutumnDress2019.
    /// </summary>
    public void OnClickCompleteNowDressButton()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);

        if (!ConfirmationDress)
        {
            ConfirmationDress = true;
        }
        else
        {
            if ((int)ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetDressDiamondPrice)
            {
                int shortfall = m_eventMission.GetDressDiamondPrice - (int)ManagerBase<PlayerManager>.Instance.m_gem;
                ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(shortfall, StageManagerUI.POP_STYLE.Stack);
            }
            else
            {
                m_eventMission.BuyMidAutumnDress2019(true, UpdateMainContent);
            }
        }
    }

    public void OnClickClaimDress()
    {
        m_eventMission.BuyMidAutumnDress2019(false, UpdateMainContent);
    }

    /// <summary>
    /// Before the grace period the pop-up simply closes. After it, a last-chance pop-up for the
    /// mission is stacked on top and this pop-up is left open.
    /// </summary>
    public void OnClickClose()
    {
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("MID_AUTUMN_2019"))
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
        else
        {
            // Display last chance popup
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
        }
    }

    /// <summary>
    /// Does nothing until the fade has finished. After that it swaps the promo for the content and
    /// marks the promo as shown.
    /// </summary>
    public void OnClickContinue()
    {
        if (!m_canClickContinue)
            return;

        if (m_promoPanel == null)
            return;

        m_shownPromoDress = true;
        m_promoPanel.SetActive(false);
        m_contentPanel.SetActive(true);
    }

    public void CheatPoints()
    {
    }

    /// <summary>
    /// Shows "last chance" in red if the event can't be found. Otherwise it waits each frame for
    /// server time sync, shows remaining days, then checks once a second.
    /// </summary>
    IEnumerator TimeUpdate()
    {
        GameEventManager.Event gameEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("MID_AUTUMN_2019");

        if (gameEvent == null)
        {
            m_timeLeftTxt.color = new Color(1f, 0f, 0f, 1f);
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }
        else
        {
            m_timeLeftTxt.text = Language.Get("ui_text_syncing");
            while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
                yield return null;
        }

        // This value is not read before the loop computes it again from the current server time.
        TimeSpan dt = gameEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        int dayRemain = gameEvent.RemainingDay;

        string labelStr = Language.Get("ui_text_timeleft");
        string timeStr = string.Format(Language.Get("ui_textformat_days"), gameEvent.RemainingDay);
        string format = "{0}: {1}";
        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        while (true)
        {
            if (gameEvent == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing"));
                break;
            }
            else if (gameEvent.RemainingDay < 1)
            {
                dt = gameEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

                if (dt.TotalSeconds > 0)
                {
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                }
                else
                {
                    m_timeLeftTxt.color = new Color(1f, 0f, 0f, 1f);
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
            }
            else if (gameEvent.RemainingDay != dayRemain)
            {
                timeStr = string.Format(Language.Get("ui_textformat_days"), gameEvent.RemainingDay);
                m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = gameEvent.RemainingDay;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
