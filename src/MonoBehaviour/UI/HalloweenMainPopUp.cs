/*
 * Main pop-up of the Halloween pumpkin event, offering three rewards: a pumpkin head dress, a
 * mummy dress set and a repeatable mini chest. All three panels are driven by the same mission
 * figures. Once the mission is complete, each unowned reward becomes claimable; before that, each
 * can be completed at once for the mission's diamond price after a two-click confirmation. Every
 * claim or purchase goes through EvtHalloweenCollectPumpkin with UpdateMainContent passed as its
 * callback. Close is replaced by a last-chance pop-up once CheckEventIsActiveBeforeGracePeriod
 * fails.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class HalloweenMainPopUp : PopUpBase
{
    // One reward of the event: claimed with pumpkins, or completed now with gems
    [Serializable]
    public class RewardPanelUI
    {
        public GameObject m_purchasedGO;
        public GameObject m_redeemPanel;
        public IconText m_priceTxt;
        public ComboButton m_completeNowBtn;
        public tk2dTextMesh m_buttonLbl;
        public ButtonBase m_claimBtn;

        [HideInInspector]
        public bool m_waitingConfirmation;

        public void Init()
        {
            m_completeNowBtn.Init();
            m_claimBtn.Init();
        }

        public void SetConfirmation(bool flag)
        {
            m_waitingConfirmation = flag;
            // While waiting for the second click, the label reads confirm and EnableButton gets
            // false. SetConfirmation(false) restores both.
            m_completeNowBtn.EnableButton(!flag);
            m_buttonLbl.text = Language.Get(flag ? "ui_buttontext_confirm" : "ui_text_completenow");
        }

        public void UpdateContent(bool owned, bool claimable, int collected, int cost, int diamondPrice)
        {
            // Exactly one of three states shows: owned, claimable (the claim button), or neither
            // (the price panel and the complete-now button, with any confirmation reset).
            m_purchasedGO.SetActive(owned);
            m_redeemPanel.SetActive(!owned && !claimable);
            m_claimBtn.gameObject.SetActive(!owned && claimable);
            m_completeNowBtn.gameObject.SetActive(!owned && !claimable);

            if (!owned && !claimable)
            {
                SetConfirmation(false);
                m_priceTxt.SetText(cost.ToString());
                m_completeNowBtn.SetText1(collected.ToString());
                m_completeNowBtn.SetText2(diamondPrice.ToString());
            }
        }
    }

    /// <summary>
    /// Dress ids used both to build the previews and to test ownership.
    /// </summary>
    public const int PUMPKIN_HEAD_ID = 16;
    public const int MUMMY_SET_ID = 41;

    [Header("General")]
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dTextMesh m_pumpkinsCollectedTxt;

    [Header("Pumpkin head")]
    public SkeletonAnimation m_headSpine;
    public RewardPanelUI m_headPanel;

    [Header("Mummy dress set")]
    public SkeletonAnimation m_mummySpine;
    public RewardPanelUI m_mummyPanel;

    [Header("Chest")]
    public tk2dTextMesh m_chestLvlTxt;
    public tk2dTextMesh m_reward1Txt;
    public tk2dTextMesh m_reward2Txt;
    public tk2dTextMesh m_boughtChestTxt;
    public RewardPanelUI m_chestPanel;

    private EvtHalloweenCollectPumpkin m_eventMission;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("HALLOWEEN_2019"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission mission;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin, out mission))
        {
            m_eventMission = mission as EvtHalloweenCollectPumpkin;
        }

        m_headPanel.Init();
        m_mummyPanel.Init();
        m_chestPanel.Init();

        // Previews are built once in Init from AvatarSettings, and the mummy preview's staff slot
        // is cleared so only the dress shows.
        ManagerBase<AvatarManager>.Instance.SetSkin(m_headSpine, AvatarSettings.Instance.GetDressById(PUMPKIN_HEAD_ID, DressData.DRESS_TYPE.Head));
        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_mummySpine, AvatarSettings.Instance.GetDressById(MUMMY_SET_ID, DressData.DRESS_TYPE.Head), AvatarSettings.Instance.GetDressById(MUMMY_SET_ID, DressData.DRESS_TYPE.Body));
        m_mummySpine.Skeleton.FindSlot("staff").Attachment = null;

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        UpdateMainContent();
        StartCoroutine(TimeUpdate());
    }

    public override void Focus()
    {
        UpdateMainContent();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    void UpdateMainContent()
    {
        int collected = m_eventMission.m_collectedPumpkin;
        // One goal and one diamond price serve all three panels; with 80 of 100 pumpkins, each
        // unowned reward stays on its price panel until the mission is complete.
        int cost = m_eventMission.m_pumpkinGoalCount;
        bool claimable = m_eventMission.MissionComplete;
        AvatarManager avatarManager = ManagerBase<AvatarManager>.Instance;

        m_pumpkinsCollectedTxt.text = collected.ToString();

        bool headOwned = avatarManager.IsOwnedDress(PUMPKIN_HEAD_ID, DressData.DRESS_TYPE.Head);
        m_headPanel.UpdateContent(headOwned, claimable, collected, cost, m_eventMission.GetDiamondPrice);

        // The mummy set counts as owned only when both the head and the body are owned.
        bool mummyOwned = avatarManager.IsOwnedDress(MUMMY_SET_ID, DressData.DRESS_TYPE.Head) && avatarManager.IsOwnedDress(MUMMY_SET_ID, DressData.DRESS_TYPE.Body);
        m_mummyPanel.UpdateContent(mummyOwned, claimable, collected, cost, m_eventMission.GetDiamondPrice);

        // The chest is never passed as owned, so it returns to claimable or complete-now after
        // every purchase.
        m_chestPanel.UpdateContent(false, claimable, collected, cost, m_eventMission.GetDiamondPrice);
        m_boughtChestTxt.text = string.Format(Language.Get("event_halloweencollection_boughtchest", "Events"), m_eventMission.m_miniChestBought);
        m_chestLvlTxt.text = string.Format(Language.Get("event_halloweencollection_chest_lvl", "Events"), m_eventMission.m_miniChestLvl);

        ChestShopItem chestItem = m_eventMission.GetMiniChestData();
        string rewardFormat = "{0}x {1}";
        // Shows the current mini chest's contents as, e.g., 3x followed by the staves text.
        m_reward1Txt.text = string.Format(rewardFormat, chestItem.m_staffQuantity, Language.Get("ui_text_staves"));
        m_reward2Txt.text = string.Format(rewardFormat, chestItem.m_orbQuantity, Language.Get("ui_text_lightstones"));
    }

    // True once the player confirmed and has the gems to complete a reward now
    bool ConfirmCompleteNow(RewardPanelUI panel)
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);

        // The first call only arms the panel and returns false. The flag is cleared when
        // UpdateContent next shows the price panel.
        if (!panel.m_waitingConfirmation)
        {
            panel.SetConfirmation(true);
            return false;
        }

        int gemPrice = m_eventMission.GetDiamondPrice;
        if (ManagerBase<PlayerManager>.Instance.m_gem < gemPrice)
        {
            // The pop-up gets the shortfall: a price of 100 with 60 gems asks for 40.
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(gemPrice - ManagerBase<PlayerManager>.Instance.m_gem, StageManagerUI.POP_STYLE.Stack);
            return false;
        }
        return true;
    }

    public void OnClickCompleteNowHead()
    {
        if (ConfirmCompleteNow(m_headPanel))
        {
            // true completes with diamonds and false claims, and UpdateMainContent is passed as
            // the callback for the refresh.
            m_eventMission.BuyPumpkinHeadDress(true, UpdateMainContent);
        }
    }

    public void OnClickClaimHead()
    {
        m_eventMission.BuyPumpkinHeadDress(false, UpdateMainContent);
    }

    public void OnClickCompleteNowMummy()
    {
        if (ConfirmCompleteNow(m_mummyPanel))
        {
            m_eventMission.BuyMummySetDress(true, UpdateMainContent);
        }
    }

    public void OnClickClaimMummy()
    {
        m_eventMission.BuyMummySetDress(false, UpdateMainContent);
    }

    public void OnClickCompleteNowChest()
    {
        if (ConfirmCompleteNow(m_chestPanel))
        {
            m_eventMission.BuyMiniChest(true, UpdateMainContent);
        }
    }

    public void OnClickClaimChest()
    {
        m_eventMission.BuyMiniChest(false, UpdateMainContent);
    }

    public void OnClickClose()
    {
        // Before the grace period the pop-up simply closes. Otherwise the last-chance pop-up is
        // stacked on top and this one stays open.
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("HALLOWEEN_2019"))
        {
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
        }
    }

    IEnumerator TimeUpdate()
    {
        GameEventManager.Event gameEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("HALLOWEEN_2019");
        // Without the event, the label turns red with the last-chance text and no countdown runs.
        if (gameEvent == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }

        m_timeLeftTxt.text = Language.Get("ui_text_syncing");
        // Waits frame by frame for server time, so the remaining days and the countdown use synced
        // time.
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        int dayRemain = gameEvent.RemainingDay;
        string labelStr = Language.Get("ui_text_timeleft");
        string format = "{0}: {1}";
        m_timeLeftTxt.text = string.Format(format, labelStr, string.Format(Language.Get("ui_textformat_days"), dayRemain));

        while (true)
        {
            // With under a day left, shows the label with hh:mm:ss up to the grace date, e.g.
            // 00:12:30. At or past that date, the label turns red and the loop ends.
            if (gameEvent.RemainingDay < 1)
            {
                TimeSpan dt = gameEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                if (dt.TotalSeconds <= 0)
                {
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
                m_timeLeftTxt.text = string.Format(format, labelStr, string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00")));
            }
            else if (gameEvent.RemainingDay != dayRemain)
            {
                // While days remain, the text changes only when the day count does.
                dayRemain = gameEvent.RemainingDay;
                m_timeLeftTxt.text = string.Format(format, labelStr, string.Format(Language.Get("ui_textformat_days"), dayRemain));
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
