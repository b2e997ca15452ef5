/*
 * Sells an event bundle and a dress set and shows a countdown to the event's end. Init destroys
 * the popup if the event is inactive. Otherwise Init finds both shop items and the event mission,
 * dresses the preview skeleton and fills in the bundle contents and stat bonus, then hides the
 * popup. Open and Focus refresh both buy buttons from ownership state, and Open also starts a
 * one-second countdown coroutine. Each purchase callback sends analytics, refreshes its panel and
 * hides the event's UI button once the mission reports all purchases made.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Spine.Unity;

public class RamadanIAPPopUp : PopUpBase
{
    [Header("General")]
    public tk2dTextMesh m_dayTxt;

    [Header("Bundle group")]
    public UpgradeButton m_buyBundleButton;
    public tk2dTextMesh m_staffTxt;
    public tk2dTextMesh m_lightStoneTxt;
    public tk2dTextMesh m_gemTxt;
    public tk2dTextMesh m_priceBundleTxt;

    [Header("Dress group")]
    public SkeletonAnimation m_skeleton;
    public UpgradeButton m_buyDressButton;
    public tk2dTextMesh m_priceDressTxt;
    public tk2dSprite m_statIcon;
    public IconText m_statIconTxt;

    /// <summary>
    /// Resolved in Init with an 'as' cast, so each is null if the identifier isn't found or the
    /// item isn't a BundleShopItem.
    /// </summary>
    private BundleShopItem m_ramadanBundle;
    private BundleShopItem m_ramadanIAPDress;

    private const string m_bundleIdentifier = "com.evmevan.lightaway.ramadanbundle2019";
    private const string m_dressIdentifier = "com.evmevan.lightaway.ramadandressset2019";

    private EvtRamadanCollectStars m_eventMission;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RAMADAN_2019"))
        {
            // Returning right after Destroy skips all setup, including button init and the final
            // SetActive(false).
            GameObject.Destroy(this.gameObject);
            return;
        }

        m_buyBundleButton.Init();
        m_buyDressButton.Init();

        m_ramadanBundle = ManagerBase<ShopManager>.Instance.FindItem(m_bundleIdentifier) as BundleShopItem;
        m_ramadanIAPDress = ManagerBase<ShopManager>.Instance.FindItem(m_dressIdentifier) as BundleShopItem;

        EventMission eventMission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRamadanCollectStars, out eventMission))
        {
            m_eventMission = eventMission as EvtRamadanCollectStars;
        }

        // Head and body for the same dress id are put on the preview skeleton. The staff slot's
        // attachment is then cleared so the preview shows no staff.
        DressData headData = AvatarSettings.Instance.GetDressById(35, DressData.DRESS_TYPE.Head);
        DressData bodyData = AvatarSettings.Instance.GetDressById(35, DressData.DRESS_TYPE.Body);
        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_skeleton, headData, bodyData);

        m_skeleton.Skeleton.FindSlot("staff").Attachment = null;
        PopulateInfo();

        this.gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        this.gameObject.SetActive(true);
        UpdateChestPanel();
        UpdateDressSetPanel();

        StartCoroutine(TimeUpdate());
    }

    public override void Focus()
    {
        UpdateChestPanel();
        UpdateDressSetPanel();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        this.gameObject.SetActive(false);
        return true;
    }

    private void PopulateInfo()
    {
        // Chest entries supply the staff and orb counts, and Gems entries supply the gem quantity.
        // Other item types are ignored, and if a type repeats, the later entry's text wins.
        for (int i = 0; i < m_ramadanBundle.bundledItemTypes.Count; ++i)
        {
            if (m_ramadanBundle.bundledItemTypes[i].itemType == ShopItem.ItemType.Chest)
            {
                ChestShopItem chestShopItem = m_ramadanBundle.bundledItemTypes[i] as ChestShopItem;
                m_staffTxt.text = $"x{chestShopItem.m_staffQuantity}";
                m_lightStoneTxt.text = $"x{chestShopItem.m_orbQuantity}";
            }
            else if (m_ramadanBundle.bundledItemTypes[i].itemType == ShopItem.ItemType.Gems)
            {
                m_gemTxt.text = $"x{m_ramadanBundle.bundledItemTypes[i].quantity}";
            }
        }

        DressData bodyDressData = ManagerBase<AvatarManager>.Instance.GetDress(35, DressData.DRESS_TYPE.Body).m_dressData;
        DressData headDressData = ManagerBase<AvatarManager>.Instance.GetDress(35, DressData.DRESS_TYPE.Head).m_dressData;
        // The bonus adds the first stat of the body and the first stat of the head and uses the
        // body stat's type. For example, body 5 plus head 3 shows "+8%" followed by that stat's
        // short label.
        int buffVal = 0;
        Stat.Type buffType = bodyDressData.m_statList[0].type;
        buffVal += bodyDressData.m_statList[0].amount;
        buffVal += headDressData.m_statList[0].amount;
        string text = "+{0}% {1}";
        m_statIcon.SetSprite(Stat.GetIconType(buffType));
        m_statIconTxt.SetText(string.Format(text, buffVal, Stat.GetShortDescriptionFormat(buffType)), true, false);
    }

    private void UpdateDressSetPanel()
    {
        // Ownership is checked on the body part only.
        if (ManagerBase<AvatarManager>.Instance.GetDress(35, DressData.DRESS_TYPE.Body).m_owned)
        {
            m_buyDressButton.EnableButton(false);
            m_buyDressButton.SetText(Language.Get("ui_text_purchased"));
        }
        else
        {
            // The unowned branch only sets the price text and does not change whether the button
            // is enabled.
            m_buyDressButton.SetText(m_ramadanIAPDress.FormattedPrice);
        }
    }

    private void UpdateChestPanel()
    {
        // Bundle ownership comes from the event mission's flag rather than from the shop.
        if (m_eventMission.m_ramadanBundle2019Purchased)
        {
            m_buyBundleButton.EnableButton(false);
            m_buyBundleButton.SetText(Language.Get("ui_text_purchased"));
        }
        else
        {
            m_buyBundleButton.SetText(m_ramadanBundle.FormattedPrice);
        }
    }

    public void OnClickPurchaseChest()
    {
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_ramadanBundle, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
        {
            // analytics
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_ramadanBundle, receiptValidationData, ShopCartType.RamadanChest2019);

            // The mission records the purchase before the refresh, so UpdateChestPanel sees the
            // flag already set and shows the purchased state.
            m_eventMission.PurchaseIAPRamadan2019Chest();
            UpdateChestPanel();

            if (m_eventMission.AllIAPPurchased)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayRamadanIAPButtonUI(false);
            }
        });
    }

    public void OnClickPurchaseDressSet()
    {
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_ramadanIAPDress, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
        {
            // analytics
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_ramadanIAPDress, receiptValidationData, ShopCartType.RamadanDress2019);

            // The dress panel refreshes from the avatar manager's ownership of the body part and
            // makes no mission call.
            UpdateDressSetPanel();

            if (m_eventMission.AllIAPPurchased)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayRamadanIAPButtonUI(false);
            }
        });
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    IEnumerator TimeUpdate()
    {
        // If the event can't be found, the last-chance text is shown once and the coroutine ends.
        var ramadanEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("RAMADAN_2019");

        if (ramadanEvent == null)
        {
            m_dayTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }
        var dt = ramadanEvent.m_endDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

        // snapshot of day
        var dayRemain = ramadanEvent.RemainingDay;

        m_dayTxt.text = string.Format(Language.Get("ui_textformat_days"), ramadanEvent.RemainingDay);

        while (true)
        {
            if (ramadanEvent == null)
            {
                m_dayTxt.text = "Syncing...";
                break;
            }

            // With under one day left, the text shows the time from server UTC to the end date as
            // hh:mm:ss, refreshed every second. For example, 5400 seconds left shows 01:30:00.
            // When the difference reaches zero, the last-chance text replaces it and the loop
            // stops.
            if (ramadanEvent.RemainingDay < 1)
            {
                // day is less than 1, we do remain hours
                dt = ramadanEvent.m_endDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

                if (dt.TotalSeconds > 0)
                {
                    m_dayTxt.text = $"{dt.Hours.ToString("00")}:{dt.Minutes.ToString("00")}:{dt.Seconds.ToString("00")}";
                }
                else
                {
                    m_dayTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
            }
            else if (ramadanEvent.RemainingDay != dayRemain)
            {
                m_dayTxt.text = string.Format(Language.Get("ui_textformat_days"), ramadanEvent.RemainingDay);
                dayRemain = ramadanEvent.RemainingDay;
            }

            // Re-evaluated once per second, so the countdown display changes at most once a
            // second.
            yield return new WaitForSeconds(1.0f);
        }
    }
}
