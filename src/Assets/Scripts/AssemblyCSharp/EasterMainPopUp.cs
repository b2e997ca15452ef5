/*
 * Main popup for the Easter egg-collection event. It shows collected eggs, gems and time left,
 * plus two rewards, a dress and a mini chest, each claimable once enough eggs are collected or
 * buyable early with gems. Init fetches the event mission and dresses the preview skeletons. Open
 * subscribes to gem and egg callbacks that Close removes, and starts a countdown coroutine. Each
 * buy or claim goes through the mission object with UpdateMainContent as its callback, so the
 * panels rebuild from mission state after every change. Buying early takes two taps, and the first
 * tap only arms a confirmation state.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using Spine.Unity;
using UnityEngine;
using DG.Tweening;

public class EasterMainPopUp : PopUpBase
{
    public enum STATE
    {
        Incomplete,
        Claimable,
        Purchased
    }

    [Header("General")]
    public GameObject m_contentPanel;
    public tk2dTextMesh m_playerGemTxt;
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_eggsCollectedTxt;

    [Header("Intro Anya Panel")]
    public GameObject m_introAnyaPanel;
    public SkeletonAnimation[] m_introSpineSkeletonAnim;
    public SpriteRenderer m_introBgSprite;
    /// <summary>
    /// Stays false until the intro background has faded in, so OnClickContinue ignores taps during
    /// the fade.
    /// </summary>
    bool m_canClickContinue = false;
    /// <summary>
    /// True once the intro is not needed: set in Init when all dresses are already purchased, and
    /// by OnClickContinue.
    /// </summary>
    bool m_introEasterDress = false;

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
    public SkeletonAnimation m_skeleton;
    public GameObject m_purchasedDressButton;
    public GameObject m_redeemDressPanel;
    public IconText m_dressPriceTxt;
    public ComboButton m_completeNowDressBtn;
    public tk2dTextMesh m_buttonLblDress;
    public IconText m_statIconTxt;
    public tk2dSprite m_statIcon;
    public ButtonBase m_claimDressBtn;

    EvtEasterCollectEgg m_eventMission;
    bool m_waitingForConfirmationChest = false;
    bool m_waitingForConfirmationDress = false;
    /// <summary>
    /// Setting true calls EnableButton(false) and relabels the chest button with the confirm text,
    /// and setting false reverses both. OnClickCompleteNowChestButton reads this flag to decide
    /// whether a click arms or buys.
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
    /// Same two-step confirm pattern as ConfirmationChest, applied to the dress button and its
    /// label.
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
    
    public override void Init()
    {
        // Outside the event the popup destroys itself, so nothing below runs.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EASTER_2019"))
        {
            Destroy(gameObject);
            return;
        }

        // Looks up the egg-collection mission; every other member reads its state through the
        // typed m_eventMission.
        EventMission m;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEasterCollectEggs, out m))
            m_eventMission = m as EvtEasterCollectEgg;

        m_completeNowDressBtn.Init();
        m_completeNowChestBtn.Init();
        m_claimChestBtn.Init();
        m_claimDressBtn.Init();

        // The reward preview uses dress id 32 for both head and body.
        DressData head = AvatarSettings.Instance.GetDressById(32, DressData.DRESS_TYPE.Head);
        DressData body = AvatarSettings.Instance.GetDressById(32, DressData.DRESS_TYPE.Body);
        // The displayed bonus is twice the body's first stat amount: an amount of 5 shows "+10%"
        // followed by the stat's short description.
        int val = 0;
        Stat.Type st = body.m_statList[0].type;
        val += body.m_statList[0].amount;
        val += body.m_statList[0].amount;
        string stat = "+{0}% {1}";
        m_statIcon.SetSprite(Stat.GetIconType(st));
        m_statIconTxt.SetText(string.Format(stat, val, Stat.GetShortDescriptionFormat(st)));

        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_skeleton, head, body);
        // Clearing the attachment in the "staff" slot removes the staff from the preview skeleton.
        m_skeleton.Skeleton.FindSlot("staff").Attachment = null;

        // When all dresses are owned the intro is skipped. Otherwise the two intro skeletons at
        // index 0 and 1 wear outfits 32 and 33, so the array needs at least two entries.
        if(m_eventMission.AllDressPurchased)
        {
            m_introEasterDress = true;
        }
        else
        {
            DressData d = null;
            DressData h = null;

            d = ManagerBase<AvatarManager>.Instance.GetDress(32, DressData.DRESS_TYPE.Body).m_dressData;
            h = ManagerBase<AvatarManager>.Instance.GetDress(32, DressData.DRESS_TYPE.Head).m_dressData;
            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim[0], h, d);

            d = ManagerBase<AvatarManager>.Instance.GetDress(33, DressData.DRESS_TYPE.Body).m_dressData;
            h = ManagerBase<AvatarManager>.Instance.GetDress(33, DressData.DRESS_TYPE.Head).m_dressData;
            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim[1], h, d);

            for(int i=0; i < m_introSpineSkeletonAnim.Length; i++)
            {
                m_introSpineSkeletonAnim[i].Skeleton.FindSlot("staff").Attachment = null;
            }
        }
        
        gameObject.SetActive(false);
    }
    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);
        UpdateMainContent();

        // Restarted on each Open, since Close only deactivates the object and Unity stops
        // coroutines on an inactive GameObject.
        StartCoroutine(TimeUpdate());

        // Close removes both subscriptions, so Open and Close must stay paired or the handlers
        // would be added more than once.
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;
        m_eventMission.m_onEggUpdateUI += UpdateEgg;

        // The intro shows only before the grace period and while not yet dismissed. Its background
        // fades from transparent to opaque over 2 s, and only then is Continue accepted.
        if (!m_introEasterDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("EASTER_2019"))
        {
            m_contentPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);

            Color c = m_introBgSprite.color;
            c.a = 0;
            m_introBgSprite.color = c;
            DOTween.ToAlpha(() =>
            {
                return m_introBgSprite.color;
            }, x =>
            {
                m_introBgSprite.color = x;
            }, 1, 2.0f).SetEase(Ease.OutSine).OnComplete(() => { m_canClickContinue = true; });
        }
        else
        {
            m_contentPanel.SetActive(true);
            m_introAnyaPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds all panels when the popup regains focus, such as after a popup shown over it
    /// closes.
    /// </summary>
    public override void Focus()
    {
        UpdateMainContent();
    }
    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;
        m_eventMission.m_onEggUpdateUI -= UpdateEgg;

        gameObject.SetActive(false);
        return true;
    }
    void UpdateGemUsed()
    {
        UpdatePlayerGemAvailable(true);
    }

    void UpdateEgg()
    {
        m_eggsCollectedTxt.text = m_eventMission.m_collectedEggs.ToString();
    }

    bool m_isGemObtainTxtAnimating = false;
    /// <summary>
    /// The flag stops a second punch from starting while one runs. The text is updated on every
    /// call and reads m_displayGem, whereas InitTopPanel uses m_gem.
    /// </summary>
    void UpdatePlayerGemAvailable(bool animate = false)
    {
        if (animate && !m_isGemObtainTxtAnimating)
        {
            m_playerGemTxt.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1), 0.3f, 0).OnComplete(()=> m_isGemObtainTxtAnimating = false);
            m_isGemObtainTxtAnimating = true;
        }

        m_playerGemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
    }

    /// <summary>
    /// Three exclusive states, checked in order. If the dress is bought, only the purchased button
    /// shows. If enough eggs are collected, the claim button shows. Otherwise the redeem panel and
    /// complete-now button show with egg count and gem price, and any armed confirmation is
    /// cleared.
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
        else if(m_eventMission.IsCollectEggCompleteDress)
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

            m_dressPriceTxt.SetText(500.ToString());
            m_completeNowDressBtn.SetText1(m_eventMission.m_collectedEggs.ToString());
            m_completeNowDressBtn.SetText2(m_eventMission.GetDressDiamondPrice.ToString());
        }
    }
    /// <summary>
    /// The chest is either claimable with eggs or offered in the buy-early panel. The bought count,
    /// level and staff and lightstone reward lines refresh in both cases from the mission's current
    /// chest data.
    /// </summary>
    public void InitChestGroup()
    {
        if (m_eventMission.IsCollectEggCompleteChest)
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
            m_completeNowChestBtn.SetText1(m_eventMission.m_collectedEggs.ToString());
            m_completeNowChestBtn.SetText2(m_eventMission.GetChestDiamondPrice.ToString());
        }

        m_boughtChestTxt.text = string.Format(Language.Get("event_eastercollection_boughtchest","Events"),m_eventMission.m_miniChestBought);
        m_chestLvlTxt.text = string.Format(Language.Get("event_eastercollection_chest_lvl", "Events"), m_eventMission.m_miniChestLvl);

        ChestShopItem csi = m_eventMission.GetMiniChestData();
        string rewardFormat = "{0}x {1}";
        m_reward1Txt.text = string.Format(rewardFormat, csi.m_staffQuantity, Language.Get("ui_text_staves"));
        m_reward2Txt.text = string.Format(rewardFormat, csi.m_orbQuantity, Language.Get("ui_text_lightstones"));
    }

    /// <summary>
    /// Sets the egg and gem counters without animation.
    /// </summary>
    void InitTopPanel()
    {
        m_eggsCollectedTxt.text = m_eventMission.m_collectedEggs.ToString();
        m_playerGemTxt.text = ManagerBase<PlayerManager>.Instance.m_gem.ToString();
    }

    /// <summary>
    /// Called from Open and Focus, and as the completion callback of every buy or claim below.
    /// </summary>
    void UpdateMainContent()
    {
        InitTopPanel();
        InitDressGroup();
        InitChestGroup();
    }


    public void OnClickCompleteNowChestButton()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);

        // The first tap only arms confirmation; the next tap checks gems and buys.
        if (!ConfirmationChest)
        {
            ConfirmationChest = true;
            return;
        }

        // When gems fall short, the popup asks for exactly the shortfall: a price of 100 with 60
        // gems requests 40. Confirmation stays armed.
        if (ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetChestDiamondPrice)
        {
            int amount = m_eventMission.GetChestDiamondPrice - (int)ManagerBase<PlayerManager>.Instance.m_gem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(amount);

            return;
        }
        else
        {
            // true pays with gems; OnClickClaimChest passes false to redeem with eggs.
            m_eventMission.BuyMiniChest(true, UpdateMainContent);
        }
    }
    public void OnClickClaimChest()
    {
        m_eventMission.BuyMiniChest(false, UpdateMainContent);
    }

    public void OnClickCompleteNowDressButton()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);

        // Same two-tap rule as the chest button.
        if (!ConfirmationDress)
        {
            ConfirmationDress = true;
            return;
        }

        // Same shortfall rule as the chest: price minus current gems.
        if (ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetDressDiamondPrice)
        {
            int amount = m_eventMission.GetDressDiamondPrice - (int)ManagerBase<PlayerManager>.Instance.m_gem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(amount);
        }
        else
        {
            m_eventMission.BuyEasterDress2019(true, UpdateMainContent);
        }
    }
    public void OnClickClaimDress()
    {
        m_eventMission.BuyEasterDress2019(false, UpdateMainContent);
    }

    public void OnClickClose()
    {
        // Once the grace period has started, closing shows the last-chance popup instead of
        // closing directly.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("EASTER_2019"))
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
    }

    public void OnClickContinue()
    {
        // Ignored until the intro fade finishes. Dismissing sets m_introEasterDress so later Opens
        // skip the intro.
        if (!m_canClickContinue)
            return;

        if (m_introAnyaPanel == null)
            return;

        m_introEasterDress = true;
        m_introAnyaPanel.SetActive(false);
        m_contentPanel.SetActive(true);
    }

    public void CheatEggs()
    {
    }

    /// <summary>
    /// Shows time left until the event's grace date, after waiting for server time sync. With a day
    /// or more left it shows the day count and redraws only when RemainingDay changes. Under one
    /// day it shows hh:mm:ss once a second until the time runs out, then switches to red
    /// last-chance text and stops.
    /// </summary>
    private IEnumerator TimeUpdate()
    {
        GameEventManager.Event event_ = MonoSingleton<GameEventManager>.Instance.GetEvent("EASTER_2019");
        if (event_ == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing");
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            yield return null;

        System.TimeSpan dt = event_.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        int dayRemain = event_.RemainingDay;

        string labelStr = Language.Get("ui_text_timeleft");
        string timeStr = (string.Format(Language.Get("ui_textformat_days"), event_.RemainingDay)).ToString();
        string finalStringFormat = "{0}: {1}";

        m_timeLeftTxt.text = string.Format(finalStringFormat, labelStr, timeStr);

        while (true)
        {
            if (event_ == null)
            {
                m_timeLeftTxt.text = string.Format(finalStringFormat, labelStr, Language.Get("ui_text_syncing"));
                break;
            }

            if (event_.RemainingDay < 1)
            {
                dt = event_.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                if (dt.TotalSeconds > 0)
                {
                    // For example, 5 h 3 min 9 s left shows 05:03:09.
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
                    m_timeLeftTxt.text = string.Format(finalStringFormat, labelStr, timeStr);
                }
                else
                {
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
            }
            else
            {
                if (event_.RemainingDay != dayRemain)
                {
                    timeStr = string.Format(Language.Get("ui_textformat_days"), event_.RemainingDay);
                    m_timeLeftTxt.text = string.Format(finalStringFormat, labelStr, timeStr);
                    dayRemain = event_.RemainingDay;
                }
            }


            // One-second tick.
            yield return new WaitForSeconds(1);
        }
    }
}
