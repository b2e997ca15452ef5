/*
 * Runs a popup for a timed festival event that shows the player's collected points, three
 * two-piece dress sets and a repeatable mini chest, each obtained either by claiming with points
 * or by paying gems. Init destroys the popup if the event is inactive; otherwise it fetches the
 * event mission, initializes the buttons, builds the dress previews once and hides itself. Open
 * shows the popup, refreshes the point-dependent controls through UpdateMainContent and starts the
 * TimeUpdate countdown. On an early opening before the grace period, a fading intro panel plays
 * first and Continue swaps to the content. All purchase paths go through m_eventMission and
 * refresh the view in their completion callbacks.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine.Unity;

public class ThanksGivingMainPopUp : PopUpBase
{

    [Header("Main Panel")]
    public GameObject m_introAnyaPanel;
    public GameObject m_contentPanel;

    [Header("Intro Anya Panel")]
    public AvatarCustomController[] m_customSpineList;
    public SpriteRenderer m_introBgSprite;

    [Header("Top Panel")]
    public tk2dTextMesh m_playerPointTxt;
    public tk2dTextMesh m_timeLeftTxt;

    [Header("MiniChest")]
    public tk2dTextMesh m_reward1Txt;
    public tk2dTextMesh m_reward2Txt;
    public tk2dTextMesh m_miniChestLevelTxt;
    public tk2dTextMesh m_miniChestBoughtTxt;
    public IconText m_miniChestProgressIconTxt;
    public ButtonBase m_miniChestClaimBtn;
    public ComboButton m_miniChestBuyNowBtn;

    [Header("Red Dress")]
    public SkeletonAnimation m_redSetSpine;
    public tk2dSprite m_redSetStatSprite;
    public IconText m_redSetStatIconTxt;
    public IconText m_redSetProgressIconTxt;
    public ButtonBase m_redSetClaimBtn;
    public GameObject m_redSetPurchasedGO;
    public ComboButton m_redSetBuyNowBtn;

    [Header("Green Dress")]
    public SkeletonAnimation m_greenSetSpine;
    public tk2dSprite m_greenSetStatSprite;
    public IconText m_greenSetStatIconTxt;
    public IconText m_greenSetProgressIconTxt;
    public ButtonBase m_greenSetClaimBtn;
    public GameObject m_greenSetPurchasedGO;
    public ComboButton m_greenSetBuyNowBtn;

    [Header("Blue Dress")]
    public SkeletonAnimation m_blueSetSpine;
    public tk2dSprite m_blueSetStatSprite;
    public IconText m_blueSetStatIconTxt;
    public IconText m_blueSetProgressIconTxt;
    public ButtonBase m_blueSetClaimBtn;
    public GameObject m_blueSetPurchasedGO;
    public ComboButton m_blueSetBuyNowBtn;

    /// <summary>
    /// Set only in Init, when the manager returns a mission and the cast succeeds; otherwise it
    /// stays null. Open, Close and every click handler read it directly, so Init must have found it
    /// first.
    /// </summary>
    private EvtThanksGivingCollectStar m_eventMission;
    /// <summary>
    /// While true, Close returns false and the popup stays open.
    /// </summary>
    private bool m_animIsPlaying;
    /// <summary>
    /// Becomes true only when the intro background fade finishes, which gates OnClickContinue.
    /// </summary>
    private bool m_canClickContinue;
    /// <summary>
    /// Set by Continue, so later Opens of this instance go straight to the content panel.
    /// </summary>
    private bool m_introDress = false;

    /// <summary>
    /// Index 0 holds the head piece and index 1 the body piece, filled in PopulateContent;
    /// UpdateMainContent judges ownership by index 0 alone.
    /// </summary>
    private Dress[] m_redDressSet = new Dress[2];
    private Dress[] m_greenDressSet = new Dress[2];
    private Dress[] m_blueDressSet = new Dress[2];

    // Use this for initialization
    public override void Init()
    {
        // An inactive event removes the popup object and skips all setup below.
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("THANKS_GIVING_2019") == false)
        {
            Destroy(gameObject);
            return;
        }
        EventMission eventMission;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtThanksGivingCollectStar, out eventMission))
        {
            m_eventMission = eventMission as EvtThanksGivingCollectStar;
        }

        // Buttons are initialized once here; UpdateMainContent only toggles them and sets their
        // texts.
        m_miniChestClaimBtn.Init();
        m_miniChestBuyNowBtn.Init();
        m_redSetClaimBtn.Init();
        m_redSetBuyNowBtn.Init();
        m_greenSetClaimBtn.Init();
        m_greenSetBuyNowBtn.Init();
        m_blueSetClaimBtn.Init();
        m_blueSetBuyNowBtn.Init();

        // The previews and stat labels do not depend on points, so they are built once here; the
        // popup then stays hidden until Open.
        PopulateContent();
        gameObject.SetActive(false);
    }

    private void PopulateContent()
    {
        //Red Set
        Dress redHat = ManagerBase<AvatarManager>.Instance.GetDress(47, DressData.DRESS_TYPE.Head);
        // The same id fetches both pieces of one set, and that id must match the one the purchase
        // handler passes for the same set.
        Dress redBody = ManagerBase<AvatarManager>.Instance.GetDress(47, DressData.DRESS_TYPE.Body);
        m_redDressSet[0] = redHat;
        m_redDressSet[1] = redBody;
        // The skin is built from both pieces, then the "staff" slot's attachment is cleared so the
        // preview shows no staff.
        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_redSetSpine, m_redDressSet[0].m_dressData, m_redDressSet[1].m_dressData);
        m_redSetSpine.Skeleton.FindSlot("staff").Attachment = null;
        // The label sums the first stat entry of each piece and takes its icon and description
        // from the head's first stat type. For example, head 5 plus body 5 shows "+10%" and the
        // stat text. Each piece needs at least one stat entry.
        int amount = m_redDressSet[0].m_dressData.m_statList[0].amount + m_redDressSet[1].m_dressData.m_statList[0].amount;
        m_redSetStatSprite.SetSprite(Stat.GetIconType(m_redDressSet[0].m_dressData.m_statList[0].type));
        m_redSetStatIconTxt.SetText(string.Format("+{0}% {1}", amount, Stat.GetShortDescriptionFormat(m_redDressSet[0].m_dressData.m_statList[0].type)));

        //Green Set
        Dress greenHat = ManagerBase<AvatarManager>.Instance.GetDress(49, DressData.DRESS_TYPE.Head);
        // The green set repeats the red steps with its own id.
        Dress greenBody = ManagerBase<AvatarManager>.Instance.GetDress(49, DressData.DRESS_TYPE.Body);
        m_greenDressSet[0] = greenHat;
        m_greenDressSet[1] = greenBody;
        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_greenSetSpine, m_greenDressSet[0].m_dressData, m_greenDressSet[1].m_dressData);
        m_greenSetSpine.Skeleton.FindSlot("staff").Attachment = null;
        amount = m_greenDressSet[0].m_dressData.m_statList[0].amount + m_greenDressSet[1].m_dressData.m_statList[0].amount;
        m_greenSetStatSprite.SetSprite(Stat.GetIconType(m_greenDressSet[0].m_dressData.m_statList[0].type));
        m_greenSetStatIconTxt.SetText(string.Format("+{0}% {1}", amount, Stat.GetShortDescriptionFormat(m_greenDressSet[0].m_dressData.m_statList[0].type)));

        //Blue Set
        Dress blueHat = ManagerBase<AvatarManager>.Instance.GetDress(48, DressData.DRESS_TYPE.Head);
        // The blue set repeats the same steps with its own id.
        Dress blueBody = ManagerBase<AvatarManager>.Instance.GetDress(48, DressData.DRESS_TYPE.Body);
        m_blueDressSet[0] = blueHat;
        m_blueDressSet[1] = blueBody;

        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_blueSetSpine, m_blueDressSet[0].m_dressData, m_blueDressSet[1].m_dressData);
        m_blueSetSpine.Skeleton.FindSlot("staff").Attachment = null;
        amount = m_blueDressSet[0].m_dressData.m_statList[0].amount + m_blueDressSet[1].m_dressData.m_statList[0].amount;
        m_blueSetStatSprite.SetSprite(Stat.GetIconType(m_blueDressSet[0].m_dressData.m_statList[0].type));
        m_blueSetStatIconTxt.SetText(string.Format("+{0}% {1}", amount, Stat.GetShortDescriptionFormat(m_blueDressSet[0].m_dressData.m_statList[0].type)));
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        UpdateMainContent();

        // Unity can only start a coroutine on an active object, so this has to follow
        // SetActive(true). Deactivating the object in Close stops the coroutine, and the next Open
        // starts a fresh one.
        StartCoroutine(TimeUpdate());

        // The intro shows only until Continue has been pressed, and only while the event is still
        // before its grace period.
        if (!m_introDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("THANKS_GIVING_2019"))
        {
            m_contentPanel.SetActive(false);
            m_introAnyaPanel.SetActive(true);
            for (int i = 0; i < m_customSpineList.Length; i++)
            {
                m_customSpineList[i].Init();
            }

            // Alpha is reset to 0 on each intro showing and tweened to 1 over 2 seconds with
            // OutSine. Continue becomes usable only in OnComplete.
            Color c = m_introBgSprite.color;
            c.a = 0.0f;
            m_introBgSprite.color = c;
            DOTween.ToAlpha(() => m_introBgSprite.color, x => m_introBgSprite.color = x, 1.0f, 2.0f).SetEase(Ease.OutSine).OnComplete(() =>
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
        return;
    }

    public override bool Close()
    {
        if (m_animIsPlaying == true)
            return false;
        // Once the event is past its grace period and the last-chance popup has not been shown
        // yet, closing is refused and the last-chance popup is displayed instead.
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("THANKS_GIVING_2019") == false && m_eventMission.m_shownLastChance == false)
        {
            if (m_eventMission.m_shownLastChance == false)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission);
                return false;
            }
            else
            {
                m_eventMission.m_shownLastChance = true;
            }
        }
        // The close sound plays only when the popup actually closes.
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    /// <summary>
    /// Recomputes every point-dependent control; it runs on Open and in each purchase callback.
    /// </summary>
    public void UpdateMainContent()
    {
        m_playerPointTxt.text = m_eventMission.m_collectedPoints.ToString();

        // If the head piece is owned, the set's progress and buttons are hidden and the purchased
        // marker is shown.
        bool owned = ManagerBase<AvatarManager>.Instance.IsOwnedDress(m_redDressSet[0].m_dressData.m_id, m_redDressSet[0].m_dressData.m_dressType);
        if (!owned)
        {
            m_redSetProgressIconTxt.gameObject.SetActive(true);
            // Progress shows points over a fixed 300; for example, 120 points shows "120/300".
            m_redSetProgressIconTxt.SetText(string.Format("{0}/{1}", m_eventMission.m_collectedPoints, 300));
            // All three sets read the same flag, so unowned sets all show Claim or all show Buy
            // Now together.
            if (m_eventMission.CanClaimEventDress)
            {
                m_redSetClaimBtn.gameObject.SetActive(true);
                m_redSetBuyNowBtn.gameObject.SetActive(false);
            }
            else
            {
                m_redSetClaimBtn.gameObject.SetActive(false);
                m_redSetBuyNowBtn.gameObject.SetActive(true);
                // Buy Now shows the current points as its first text and the gem price as its
                // second.
                m_redSetBuyNowBtn.SetText1(m_eventMission.m_collectedPoints.ToString());
                m_redSetBuyNowBtn.SetText2(m_eventMission.GetDressDiamondPrice.ToString());
            }
            m_redSetPurchasedGO.SetActive(false);
        }
        else
        {
            m_redSetProgressIconTxt.gameObject.SetActive(false);
            m_redSetClaimBtn.gameObject.SetActive(false);
            m_redSetBuyNowBtn.gameObject.SetActive(false);
            m_redSetPurchasedGO.SetActive(true);
        }

        // The green set follows the same rules as the red set.
        owned = ManagerBase<AvatarManager>.Instance.IsOwnedDress(m_greenDressSet[0].m_dressData.m_id, m_greenDressSet[0].m_dressData.m_dressType);
        if (!owned)
        {
            m_greenSetProgressIconTxt.gameObject.SetActive(true);
            m_greenSetProgressIconTxt.SetText(string.Format("{0}/{1}", m_eventMission.m_collectedPoints, 300));
            if (m_eventMission.CanClaimEventDress)
            {
                m_greenSetClaimBtn.gameObject.SetActive(true);
                m_greenSetBuyNowBtn.gameObject.SetActive(false);
            }
            else
            {
                m_greenSetClaimBtn.gameObject.SetActive(false);
                m_greenSetBuyNowBtn.gameObject.SetActive(true);
                m_greenSetBuyNowBtn.SetText1(m_eventMission.m_collectedPoints.ToString());
                m_greenSetBuyNowBtn.SetText2(m_eventMission.GetDressDiamondPrice.ToString());
            }
            m_greenSetPurchasedGO.SetActive(false);
        }
        else
        {
            m_greenSetProgressIconTxt.gameObject.SetActive(false);
            m_greenSetClaimBtn.gameObject.SetActive(false);
            m_greenSetBuyNowBtn.gameObject.SetActive(false);
            m_greenSetPurchasedGO.SetActive(true);
        }

        // The blue set follows the same rules as the red set.
        owned = ManagerBase<AvatarManager>.Instance.IsOwnedDress(m_blueDressSet[0].m_dressData.m_id, m_blueDressSet[0].m_dressData.m_dressType);
        if (!owned)
        {
            m_blueSetProgressIconTxt.gameObject.SetActive(true);
            m_blueSetProgressIconTxt.SetText(string.Format("{0}/{1}", m_eventMission.m_collectedPoints, 300));
            if (m_eventMission.CanClaimEventDress)
            {
                m_blueSetClaimBtn.gameObject.SetActive(true);
                m_blueSetBuyNowBtn.gameObject.SetActive(false);
            }
            else
            {
                m_blueSetClaimBtn.gameObject.SetActive(false);
                m_blueSetBuyNowBtn.gameObject.SetActive(true);
                m_blueSetBuyNowBtn.SetText1(m_eventMission.m_collectedPoints.ToString());
                m_blueSetBuyNowBtn.SetText2(m_eventMission.GetDressDiamondPrice.ToString());
            }
            m_blueSetPurchasedGO.SetActive(false);
        }
        else
        {
            m_blueSetProgressIconTxt.gameObject.SetActive(false);
            m_blueSetClaimBtn.gameObject.SetActive(false);
            m_blueSetBuyNowBtn.gameObject.SetActive(false);
            m_blueSetPurchasedGO.SetActive(true);
        }

        // Both texts fill a localized format with the bought count and the chest level.
        m_miniChestBoughtTxt.text = string.Format(Language.Get("event_thanksgivingcollection_boughtchest", "Events"), m_eventMission.m_miniChestBought);
        m_miniChestLevelTxt.text = string.Format(Language.Get("event_thanksgivingcollection_chest_lvl", "Events"), m_eventMission.m_miniChestLvl);
        // Unlike the dresses, chest progress is measured against GetMiniChestPrice.
        m_miniChestProgressIconTxt.SetText(string.Format("{0}/{1}", m_eventMission.m_collectedPoints, m_eventMission.GetMiniChestPrice()));

        // The reward lines show the staff and orb quantities from the current chest data, for
        // example "3x" plus the localized staves text.
        ChestShopItem chestShopItem = m_eventMission.GetMiniChestData();
        string rewardstr = "{0}x {1}";
        m_reward1Txt.text = string.Format(rewardstr, chestShopItem.m_staffQuantity, Language.Get("ui_text_staves"));
        m_reward2Txt.text = string.Format(rewardstr, chestShopItem.m_orbQuantity, Language.Get("ui_text_lightstones"));
        // The chest has no owned state, so exactly one of Claim or Buy Now is always shown.
        if (m_eventMission.CanClaimMiniChest)
        {
            m_miniChestClaimBtn.gameObject.SetActive(true);
            m_miniChestBuyNowBtn.gameObject.SetActive(false);
        }
        else
        {
            m_miniChestClaimBtn.gameObject.SetActive(false);
            m_miniChestBuyNowBtn.gameObject.SetActive(true);
            m_miniChestBuyNowBtn.SetText1(m_eventMission.m_collectedPoints.ToString());
            m_miniChestBuyNowBtn.SetText2(m_eventMission.GetChestDiamondPrice.ToString());
        }
    }

    /// <summary>
    /// Clicks are ignored until the fade completes. Afterwards, m_introDress makes later Opens skip
    /// the intro.
    /// </summary>
    public void OnClickContinue()
    {
        if (!m_canClickContinue)
            return;
        m_introDress = true;
        m_introAnyaPanel.SetActive(false);
        m_contentPanel.SetActive(true);
    }

    /// <summary>
    /// Claims with points when the mission allows it, and otherwise tries to buy with gems.
    /// </summary>
    public void OnClickPurchaseRed()
    {
        if (m_eventMission.CanClaimEventDress)
            DressClaim(47);
        else
            DressCompleteNow(47);
    }

    public void OnClickPurchaseGreen()
    {
        if (m_eventMission.CanClaimEventDress)
            DressClaim(49);
        else
            DressCompleteNow(49);
    }

    public void OnClickPurchaseBlue()
    {
        if (m_eventMission.CanClaimEventDress)
            DressClaim(48);
        else
            DressCompleteNow(48);
    }

    public void OnClickPurchaseMiniChest()
    {
        if (m_eventMission.CanClaimMiniChest)
            MiniChestClaim();
        else
            MiniChestCompleteNow();
    }

    /// <summary>
    /// The gem balance is truncated to int before comparing it with the price. If it is short, the
    /// not-enough-gem popup gets the shortfall; for example, a price of 100 with 70 gems passes 30.
    /// </summary>
    private void DressCompleteNow(int id)
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);
        if ((int)ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetDressDiamondPrice)
        {
            int amount = m_eventMission.GetDressDiamondPrice - (int)ManagerBase<PlayerManager>.Instance.m_gem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(amount);
        }
        else
        {
            // A true flag marks the gem purchase, and the view refreshes only when the mission
            // invokes the callback.
            m_eventMission.BuyEventDress(id, true, () =>
            {
                UpdateMainContent();
            });
        }
    }

    /// <summary>
    /// A false flag claims with points; no gem check or click sound happens here.
    /// </summary>
    private void DressClaim(int id)
    {
        m_eventMission.BuyEventDress(id, false, () =>
        {
            UpdateMainContent();
        });
    }

    /// <summary>
    /// Same gem check and shortfall as the dress path, using the chest's gem price.
    /// </summary>
    private void MiniChestCompleteNow()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);
        if ((int)ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetChestDiamondPrice)
        {
            int amount = m_eventMission.GetChestDiamondPrice - (int)ManagerBase<PlayerManager>.Instance.m_gem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(amount);
        }
        else
        {
            m_eventMission.BuyMiniChest(true, () =>
            {
                UpdateMainContent();
            });
        }
    }

    private void MiniChestClaim()
    {
        m_eventMission.BuyMiniChest(false, () =>
        {
            UpdateMainContent();
        });
    }

    /// <summary>
    /// Past the grace period this always shows the last-chance popup instead of closing; otherwise
    /// it asks StageManagerUI to close the popup.
    /// </summary>
    public void OnClickClose()
    {
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("THANKS_GIVING_2019") == false)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission);
            return;
        }
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickCheat()
    {
        return;
    }

    /// <summary>
    /// Writes the time-left label: "last chance" if the event is missing, "syncing" until server
    /// time is known, then days, switching to a per-second clock for the last day.
    /// </summary>
    private IEnumerator TimeUpdate()
    {
        GameEventManager.Event thanksGiveEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("THANKS_GIVING_2019");
        // With no event found, the label turns red with the last-chance text and the coroutine
        // ends.
        if (thanksGiveEvent == null)
        {
            m_timeLeftTxt.color = Color.red;
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }
        m_timeLeftTxt.text = Language.Get("ui_text_syncing");

        // Waits one frame per check until the server time is synced.
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            yield return null;

        System.TimeSpan dt = thanksGiveEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        // Remembers the day count last shown, so the day label is rewritten only when it changes.
        int dayRemain = thanksGiveEvent.RemainingDay;

        string labelStr = Language.Get("ui_text_timeleft");
        string timeStr = string.Format(Language.Get("ui_textformat_days"), thanksGiveEvent.RemainingDay);
        string format = "{0}: {1}";

        m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

        // Ticks once per second until the countdown reaches zero.
        while (true)
        {
            if (thanksGiveEvent == null)
            {
                m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing"));
                break;
            }
            else if (thanksGiveEvent.RemainingDay < 1)
            {
                // With under a day left, this shows hh:mm:ss to the grace date; for example, 3h 5m
                // 9s shows "03:05:09". At zero or below, the label turns red and the loop ends.
                dt = thanksGiveEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

                if (dt.TotalSeconds > 0)
                {
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
                    m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                }
                else
                {
                    m_timeLeftTxt.color = Color.red;
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
            }
            else if (thanksGiveEvent.RemainingDay != dayRemain)
            {
                timeStr = string.Format(Language.Get("ui_textformat_days"), thanksGiveEvent.RemainingDay);
                m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = thanksGiveEvent.RemainingDay;
            }

            // WaitForSeconds uses scaled time.
            yield return new WaitForSeconds(1f);
            continue;
        }
    }
}
