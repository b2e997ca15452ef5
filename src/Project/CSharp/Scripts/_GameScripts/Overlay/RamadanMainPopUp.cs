/*
 * Drives the popup for the RAMADAN_2019 collection event. It shows the player's gems, collected
 * stars and a live countdown, along with a dress offer and a repeatable mini chest. Each reward is
 * either claimed once enough stars are collected or completed early with gems. Init runs once,
 * dresses the preview skeletons and leaves the object inactive; Open then activates it, redraws
 * every panel, starts the countdown and subscribes to gem and star events, which Close removes.
 * Purchases go through the shared event mission object, and its completion callback re-runs
 * UpdateMainContent to redraw both groups.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class RamadanMainPopUp : PopUpBase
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
    /// Stays false until the intro background fade finishes, so OnClickContinue ignores taps while
    /// the fade runs.
    /// </summary>
    private bool m_canClickContinue;
    /// <summary>
    /// Set when every dress is already owned or the intro has been dismissed; while it is true Open
    /// goes straight to the content panel.
    /// </summary>
    private bool m_introDress;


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

    private EvtRamadanCollectStars m_eventMission;

    /// <summary>
    /// Two-step purchase flag: the first complete-now tap only arms it, and the second tap goes on
    /// to the gem check and purchase.
    /// </summary>
    private bool m_waitingForConfirmationChest;

    /// <summary>
    /// Setting the flag also swaps the chest button label between the confirm text and the
    /// complete-now text and toggles the button's enabled state, so the value and the visuals
    /// change together.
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

    private bool m_waitingForConfirmationDress;

    /// <summary>
    /// Same two-step pattern as ConfirmationChest, applied to the dress button and its label.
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
    /// Guards the punch-scale tween so that repeated gem events during the 0.3 s punch do not stack
    /// tweens on the label.
    /// </summary>
    private bool m_isGemObtainTxtAnimating;

    public override void Init()
    {
        // Outside the active event the popup removes its own GameObject and skips all of the setup
        // below.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RAMADAN_2019"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission eventMission;

        // Fetches the shared mission object whose star count, prices and purchase flags drive
        // every panel in this popup.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRamadanCollectStars, out eventMission))
        {
            m_eventMission = eventMission as EvtRamadanCollectStars;
        }

        m_completeNowDressBtn.Init();
        m_completeNowChestBtn.Init();
        m_claimChestBtn.Init();
        m_claimDressBtn.Init();

        DressData headDressData = AvatarSettings.Instance.GetDressById(34, DressData.DRESS_TYPE.Head);
        DressData bodyDressData = AvatarSettings.Instance.GetDressById(34, DressData.DRESS_TYPE.Body);

        int statAmount = 0;

        // The stat badge takes its type and amount from the first entry of the body dress's stat
        // list, so that list must not be empty.
        Stat.Type statType = bodyDressData.m_statList[0].type;

        statAmount += bodyDressData.m_statList[0].amount;
        statAmount += bodyDressData.m_statList[0].amount;

        // The badge reads as a plus sign, the amount, a percent sign and the stat's short text;
        // for example, an amount of 10 gives "+10% " followed by that text.
        string format = "+{0}% {1}";

        m_statIcon.SetSprite(Stat.GetIconType(statType));
        m_statIconTxt.SetText(string.Format(format, statAmount, Stat.GetShortDescriptionFormat(statType)));

        // Applies the head and body dresses to the preview skeleton; the staff slot is then
        // emptied so that only the outfit shows.
        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_skeleton, headDressData, bodyDressData);

        // Hide Staff
        m_skeleton.Skeleton.FindSlot("staff").Attachment = null;

        // Owning every dress skips the intro. Otherwise the two intro skeletons are dressed with
        // dress ids 34 and 35, which needs at least two entries in m_introSpineSkeletonAnim.
        if (m_eventMission.AllDressPurchased)
        {
            m_introDress = true;
        }
        else
        {
            //INFO ANYA
            DressData bodyData = null;
            DressData headData = null;
            bodyData = ManagerBase<AvatarManager>.Instance.GetDress(34, DressData.DRESS_TYPE.Body).m_dressData;
            headData = ManagerBase<AvatarManager>.Instance.GetDress(34, DressData.DRESS_TYPE.Head).m_dressData;
            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim[0], headData, bodyData);

            bodyData = ManagerBase<AvatarManager>.Instance.GetDress(35, DressData.DRESS_TYPE.Body).m_dressData;
            headData = ManagerBase<AvatarManager>.Instance.GetDress(35, DressData.DRESS_TYPE.Head).m_dressData;
            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_introSpineSkeletonAnim[1], headData, bodyData);

            //hide STAFF
            for (int i = 0; i < m_introSpineSkeletonAnim.Length; i++)
            {
                // Empties the staff slot on each intro skeleton, the same way as on the preview
                // skeleton.
                m_introSpineSkeletonAnim[i].Skeleton.FindSlot("staff").Attachment = null;
            }
        }

        // The popup waits here, inactive, until Open is called.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        UpdateMainContent();
        // Each Open starts a fresh countdown coroutine; the SetActive(false) in Close stops it,
        // because Unity halts coroutines on inactive objects.
        StartCoroutine(TimeUpdate());
        // Close removes these subscriptions; opening twice without closing would register both
        // handlers twice.
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;

        m_eventMission.m_onStarUpdateUI += UpdateStars;


        // The intro shows only when it has not been seen yet and the event is still before its
        // grace period. The background starts fully transparent and fades to opaque over 2
        // seconds, after which Continue is accepted.
        if (!m_introDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("RAMADAN_2019"))
        {
            m_contentPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);
            Color col = m_introBgSprite.color;
            col.a = 0;
            m_introBgSprite.color = col;
            DOTween.ToAlpha(
                () => m_introBgSprite.color,
                x => m_introBgSprite.color = x,
                1,
                2)
                .SetEase(Ease.OutSine)
                .OnComplete(() =>
                {
                    m_canClickContinue = true;
                }
                );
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
    /// <summary>
    /// Removes both handlers added in Open before hiding, so gem or star changes while the popup is
    /// closed do not reach it.
    /// </summary>
    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;
        m_eventMission.m_onStarUpdateUI -= UpdateStars;
        gameObject.SetActive(false);
        return true;
    }


    /// <summary>
    /// Update Gem every time gem was used
    /// </summary>
    private void UpdateGemUsed()
    {
        UpdatePlayerGemAvailable(true);
    }

    /// <summary>
    /// Called by the mission whenever its star count changes, which keeps the top counter in sync
    /// while the popup is open.
    /// </summary>
    private void UpdateStars()
    {
        m_eggsCollectedTxt.text = m_eventMission.m_collectedStars.ToString();
    }

    /// <summary>
    /// Update player gem currency with animation to make it look better
    /// </summary>
    private void UpdatePlayerGemAvailable(bool animate = false)
    {
        // Only gem events animate. The label text is refreshed from the displayed gem value
        // whether or not a punch runs.
        if (animate)
        {
            if (!m_isGemObtainTxtAnimating)
            {
                // Punch scale animation
                m_playerGemTxt.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1f), .3f)
                    .OnComplete(() =>
                    {
                        m_isGemObtainTxtAnimating = false;
                    });
                m_isGemObtainTxtAnimating = true;
            }
        }

        m_playerGemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
    }

    /// <summary>
    /// Chooses one of three dress states. If the dress is already bought, only the purchased button
    /// shows; if enough stars are collected, only the claim button shows. Otherwise the redeem
    /// panel and the complete-now button show, with the current star count and the gem price.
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
        else
        {
            if (m_eventMission.IsCollectStarCompleteDress)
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
                // Resetting here drops any armed confirmation whenever the content is redrawn, for
                // example after a purchase callback.
                ConfirmationDress = false;

                m_dressPriceTxt.SetText(500.ToString());
                m_completeNowDressBtn.SetText1(m_eventMission.m_collectedStars.ToString());
                m_completeNowDressBtn.SetText2(m_eventMission.GetDressDiamondPrice.ToString());
            }
        }
    }

    /// <summary>
    /// The chest group has two states, claimable or redeemable, and unlike the dress group it has
    /// no bought state; the counters and reward lines below update in both states.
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
            m_completeNowChestBtn.SetText1(m_eventMission.m_collectedStars.ToString());
            m_completeNowChestBtn.SetText2(m_eventMission.GetChestDiamondPrice.ToString());
        }

        // Fills the localized templates with the number of chests bought and the current chest
        // level.
        m_boughtChestTxt.text = string.Format(Language.Get("event_ramadancollection_boughtchest", "Events"), m_eventMission.m_miniChestBought);
        //Chest lvl
        m_chestLvlTxt.text = string.Format(Language.Get("event_ramadancollection_chest_lvl", "Events"), m_eventMission.m_miniChestLvl);
        //2 reward
        ChestShopItem miniChestData = m_eventMission.GetMiniChestData();

        // With a staff quantity of 3, the first reward line becomes "3x " followed by the
        // localized staves text; the second line uses the orb quantity.
        string reward = "{0}x {1}";

        m_reward1Txt.text = string.Format(reward, miniChestData.m_staffQuantity, Language.Get("ui_text_staves"));
        m_reward2Txt.text = string.Format(reward, miniChestData.m_orbQuantity, Language.Get("ui_text_lightstones"));
    }


    private void InitTopPanel()
    {
        m_eggsCollectedTxt.text = m_eventMission.m_collectedStars.ToString();
        m_playerGemTxt.text = ManagerBase<PlayerManager>.Instance.m_gem.ToString();
    }


    /// <summary>
    /// Runs in order: top counters, then dress group, then chest group. Each part reads the mission
    /// state on its own, so this method can be re-run as the purchase completion callback.
    /// </summary>
    private void UpdateMainContent()
    {
        //top Panel
        InitTopPanel();
        //dress panel
        InitDressGroup();
        //Chest panel
        InitChestGroup();
    }

    /// <summary>
    /// The first tap arms the confirmation; the second tap either reports the missing gems or buys
    /// with gems. For example, a price of 120 with 50 gems opens the not-enough popup with a
    /// deficit of 70, and the confirmation stays armed.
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
            if (ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetChestDiamondPrice)
            {
                int diamondsDeficit = m_eventMission.GetChestDiamondPrice - ManagerBase<PlayerManager>.Instance.m_gem;

                ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diamondsDeficit, StageManagerUI.POP_STYLE.Stack); // Not enough gems
            }
            else
            {
                // Passing true here, and false from OnClickClaimChest, tells the complete-now path
                // apart from the claim path; UpdateMainContent redraws the panels once the
                // purchase completes.
                m_eventMission.BuyMiniChest(true, UpdateMainContent);
            }
        }
    }

    /// <summary>
    /// Claim path for when enough stars have been collected; it has no confirmation step and no gem
    /// check.
    /// </summary>
    public void OnClickClaimChest()
    {
        m_eventMission.BuyMiniChest(false, UpdateMainContent);
    }


    /// <summary>
    /// Same two-tap flow as the chest button, but using the dress gem price.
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
            if (ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetDressDiamondPrice)
            {
                int diamondsDeficit = m_eventMission.GetDressDiamondPrice - ManagerBase<PlayerManager>.Instance.m_gem;

                ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diamondsDeficit, StageManagerUI.POP_STYLE.Stack); // Not enough gems
            }
            else
            {
                m_eventMission.BuyRamadanDress2019(true, UpdateMainContent);
            }
        }
    }

    public void OnClickClaimDress()
    {
        m_eventMission.BuyRamadanDress2019(false, UpdateMainContent);
    }

    /// <summary>
    /// Once the event is no longer before its grace period, closing shows the last-chance popup
    /// instead of closing directly.
    /// </summary>
    public void OnClickClose()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("RAMADAN_2019"))
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
        else
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    /// <summary>
    /// Ignored until the intro fade has finished. Dismissing sets m_introDress, so later Opens of
    /// this instance skip the intro.
    /// </summary>
    public void OnClickContinue()
    {
        if (!m_canClickContinue) return;
        if (m_introAnyaPanel == null) return;
        m_introDress = true;
        m_introAnyaPanel.SetActive(false);
        m_contentPanel.SetActive(true);
    }

    public void CheatEggs()
    {

    }

    /// <summary>
    /// Counts down to the event's grace date. With no event it shows the last-chance text in red
    /// and stops. Otherwise it waits for server time to sync, shows whole days remaining, then
    /// re-checks once a second.
    /// </summary>
    IEnumerator TimeUpdate()
    {
        var ramadanEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("RAMADAN_2019");
        if (ramadanEvent == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }
        m_timeLeftTxt.text = Language.Get("ui_text_syncing");
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        var dt = ramadanEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        // dayRemain caches the day count on screen, so the label is only rebuilt when RemainingDay
        // changes.
        int dayRemain = ramadanEvent.RemainingDay;


        string labelStr = Language.Get("ui_text_timeleft");
        string timeStr = string.Format(Language.Get("ui_textformat_days"),
            ramadanEvent.RemainingDay);

        string format = "{0}: {1}";

        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        while (true)
        {
            if (ramadanEvent == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing"));
                break;
            }
            // With under one day left, the label switches to an hh:mm:ss countdown to the grace
            // date; for example, 5 h 3 min 7 s shows as 05:03:07. Once the remaining time is no
            // longer positive, the text turns red, reads last chance, and the loop ends.
            if (ramadanEvent.RemainingDay < 1)
            {
                dt = ramadanEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                if (dt.TotalSeconds > 0)
                {
                    timeStr = string.Format("{0}:{1}:{2}",
                        dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));

                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                }
                else
                {
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
            }
            else if (ramadanEvent.RemainingDay != dayRemain)
            {
                timeStr = string.Format(Language.Get("ui_textformat_days"),
                    ramadanEvent.RemainingDay);

                m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

                dayRemain = ramadanEvent.RemainingDay;
            }

            // A one-second tick keeps the clock current without rebuilding the text every frame.
            yield return new WaitForSeconds(1f);
        }
    }
}
