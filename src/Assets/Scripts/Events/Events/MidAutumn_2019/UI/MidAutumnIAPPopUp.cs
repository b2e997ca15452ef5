/*
 * Runs the popup selling two store products, a bundle and a dress set, both looked up by product
 * id. Init destroys the popup if the event is inactive. Otherwise it finds both shop items and the
 * event mission, dresses the preview skeleton, and fills the bundle contents and stat text once
 * before hiding. Open and Focus refresh both buy buttons, and Open also starts the day countdown.
 * On a successful purchase the handler sends analytics, refreshes the panel and hides the stage's
 * IAP button when the mission reports everything bought.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class MidAutumnIAPPopUp : PopUpBase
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

    private BundleShopItem m_midAutumnBundle;
    private BundleShopItem m_midAutumnIAPDress;

    /// <summary>
    /// These are store product ids. FindItem results are cast with as, so an item of another type
    /// becomes null.
    /// </summary>
    private const string m_bundleIdentifier = "com.evmevan.lightaway.midautumnbundle1_2019";
    private const string m_dressIdentifier = "com.evmevan.lightaway.midautumndressset2019";

    private EvtMidAutumnCollectMooncake m_eventMission;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("MID_AUTUMN_2019"))
        {
            GameObject.Destroy(this.gameObject);
            return;
        }

        m_buyBundleButton.Init();
        m_buyDressButton.Init();

        m_midAutumnBundle = ManagerBase<ShopManager>.Instance.FindItem(m_bundleIdentifier) as BundleShopItem;
        m_midAutumnIAPDress = ManagerBase<ShopManager>.Instance.FindItem(m_dressIdentifier) as BundleShopItem;

        EventMission eventMission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtMidAutumnCollectMooncake, out eventMission))
        {
            m_eventMission = eventMission as EvtMidAutumnCollectMooncake;
        }

        DressData headData = AvatarSettings.Instance.GetDressById(EvtMidAutumnCollectMooncake.IAP_DRESS_ID, DressData.DRESS_TYPE.Head);
        DressData bodyData = AvatarSettings.Instance.GetDressById(EvtMidAutumnCollectMooncake.IAP_DRESS_ID, DressData.DRESS_TYPE.Body);
        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_skeleton, headData, bodyData);

        // Clearing the staff slot's attachment makes the preview show only the dress pieces.
        m_skeleton.Skeleton.FindSlot("staff").Attachment = null;
        // Runs once here, since bundle contents and dress stats do not change while the popup
        // lives.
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

    /// <summary>
    /// Chest entries give the staff and orb counts, Gems entries give the gem count, and other
    /// types are ignored; a later entry of the same type overwrites the text. The stat line uses
    /// the body's first stat type with the first stat amounts of body and head summed. For example,
    /// body 10 plus head 5 gives "+15% " followed by the body stat's short description.
    /// </summary>
    private void PopulateInfo()
    {
        for (int i = 0; i < m_midAutumnBundle.bundledItemTypes.Count; ++i)
        {
            if (m_midAutumnBundle.bundledItemTypes[i].itemType == ShopItem.ItemType.Chest)
            {
                ChestShopItem chestShopItem = m_midAutumnBundle.bundledItemTypes[i] as ChestShopItem;
                m_staffTxt.text = $"x{chestShopItem.m_staffQuantity}";
                m_lightStoneTxt.text = $"x{chestShopItem.m_orbQuantity}";
            }
            else if (m_midAutumnBundle.bundledItemTypes[i].itemType == ShopItem.ItemType.Gems)
            {
                m_gemTxt.text = $"x{m_midAutumnBundle.bundledItemTypes[i].quantity}";
            }
        }

        DressData bodyDressData = ManagerBase<AvatarManager>.Instance.GetDress(EvtMidAutumnCollectMooncake.IAP_DRESS_ID, DressData.DRESS_TYPE.Body).m_dressData;
        DressData headDressData = ManagerBase<AvatarManager>.Instance.GetDress(EvtMidAutumnCollectMooncake.IAP_DRESS_ID, DressData.DRESS_TYPE.Head).m_dressData;
        int buffVal = 0;
        Stat.Type buffType = bodyDressData.m_statList[0].type;
        buffVal += bodyDressData.m_statList[0].amount;
        buffVal += headDressData.m_statList[0].amount;
        string text = "+{0}% {1}";
        m_statIcon.SetSprite(Stat.GetIconType(buffType));
        m_statIconTxt.SetText(string.Format(text, buffVal, Stat.GetShortDescriptionFormat(buffType)), true, false);
    }

    /// <summary>
    /// Ownership is judged from the body piece alone. When it is owned, the button is disabled and
    /// shows the purchased text; otherwise it shows the store price.
    /// </summary>
    private void UpdateDressSetPanel()
    {
        if (ManagerBase<AvatarManager>.Instance.GetDress(EvtMidAutumnCollectMooncake.IAP_DRESS_ID, DressData.DRESS_TYPE.Body).m_owned)
        {
            m_buyDressButton.EnableButton(false);
            m_buyDressButton.SetText(Language.Get("ui_text_purchased"));
        }
        else
        {
            m_buyDressButton.SetText(m_midAutumnIAPDress.FormattedPrice);
        }
    }

    /// <summary>
    /// The bundle state comes from the mission's purchase flag, not the store.
    /// </summary>
    private void UpdateChestPanel()
    {
        if (m_eventMission.m_midAutumnBundle2019Purchased)
        {
            m_buyBundleButton.EnableButton(false);
            m_buyBundleButton.SetText(Language.Get("ui_text_purchased"));
        }
        else
        {
            m_buyBundleButton.SetText(m_midAutumnBundle.FormattedPrice);
        }
    }

    public void OnClickPurchaseChest()
    {
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_midAutumnBundle, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_midAutumnBundle, receiptValidationData, ShopCartType.MidAutumnChest2019);

            // The mission flag is set before the refresh, so the button turns to purchased at
            // once.
            m_eventMission.PurchaseIAP2019Chest();
            UpdateChestPanel();

            if (m_eventMission.AllIAPPurchased)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayMidAutumnIAPButtonUI(false);
            }
        });
    }

    public void OnClickPurchaseDressSet()
    {
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_midAutumnIAPDress, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_midAutumnIAPDress, receiptValidationData, ShopCartType.MidAutumnDress2019);

            // No mission call here; the refresh reads ownership from AvatarManager.
            UpdateDressSetPanel();

            if (m_eventMission.AllIAPPurchased)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayMidAutumnIAPButtonUI(false);
            }
        });
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    /// <summary>
    /// A missing event shows last chance and stops. Otherwise it shows the day count, then checks
    /// every second. Under one day left, it shows hours:minutes:seconds to m_endDate with no label,
    /// for example "05:03:09". When that reaches zero, it shows last chance and ends. Otherwise the
    /// days text changes only when the day count does.
    /// </summary>
    IEnumerator TimeUpdate()
    {
        var midAutumnEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("MID_AUTUMN_2019");

        if (midAutumnEvent == null)
        {
            m_dayTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }
        var dt = midAutumnEvent.m_endDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

        var dayRemain = midAutumnEvent.RemainingDay;

        m_dayTxt.text = string.Format(Language.Get("ui_textformat_days"), midAutumnEvent.RemainingDay);

        while (true)
        {
            if (midAutumnEvent == null)
            {
                m_dayTxt.text = "Syncing...";
                break;
            }

            if (midAutumnEvent.RemainingDay < 1)
            {
                dt = midAutumnEvent.m_endDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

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
            else if (midAutumnEvent.RemainingDay != dayRemain)
            {
                m_dayTxt.text = string.Format(Language.Get("ui_textformat_days"), midAutumnEvent.RemainingDay);
                dayRemain = midAutumnEvent.RemainingDay;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
}
