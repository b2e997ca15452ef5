/*
 * Offers two event purchases in one popup, a bundle and a dress set, and shows a countdown to the
 * event's end. Init runs first: if the event is inactive it destroys the popup. Otherwise it looks
 * up both shop items and the event mission, dresses the preview skeleton, fills the static bundle
 * and stat texts, and hides the popup. Open and Focus refresh both buy buttons from their
 * purchased state, and Open also starts the countdown coroutine. Each purchase callback sends
 * analytics, refreshes its own button, and hides the stage's IAP button once the mission reports
 * that everything has been bought.
 */
using System.Collections;
using UnityEngine;
using System;

public class EasterIAPPopUp : PopUpBase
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
    public Spine.Unity.SkeletonAnimation m_skeleton;
    public UpgradeButton m_buyDressButton;
    public tk2dTextMesh m_priceDressTxt;
    public tk2dSprite m_statIcon;
    public IconText m_statIconTxt;

    private BundleShopItem m_easterBundle;
    private BundleShopItem m_easterIAPDress;

    /// <summary>
    /// Set in Init only when the mission manager returns an egg-collection mission; its purchase
    /// flags drive the chest button and the hiding of the IAP entry button.
    /// </summary>
    private EvtEasterCollectEgg m_eventMission;

    private const string m_bundleIdentifier = "com.evmevan.lightaway.easterbundle2019";
    private const string m_dressIdentifier = "com.evmevan.lightaway.easterdressset2019";

    public override void Init()
    {
        // Destroy completes only at the end of the frame, so the return is what keeps the rest of
        // the setup from running for an inactive event.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EASTER_2019"))
        {
            Destroy(gameObject);
            return;
        }

        m_buyBundleButton.Init();
        m_buyDressButton.Init();

        m_easterBundle = ManagerBase<ShopManager>.Instance.FindItem(m_bundleIdentifier) as BundleShopItem;
        m_easterIAPDress = ManagerBase<ShopManager>.Instance.FindItem(m_dressIdentifier) as BundleShopItem;

        //Get Event Mission
        EventMission mission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEasterCollectEggs, out mission))
        {
            m_eventMission = mission as EvtEasterCollectEgg;
        }

        // Head and body are fetched with the same dress id, so the preview skeleton wears the
        // whole set that is on sale.
        DressData headDressData = AvatarSettings.Instance.GetDressById(33, DressData.DRESS_TYPE.Head);
        DressData bodyDressData = AvatarSettings.Instance.GetDressById(33, DressData.DRESS_TYPE.Body);

        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_skeleton, headDressData, bodyDressData);
        //Hide staff
        m_skeleton.Skeleton.FindSlot("staff").Attachment = null;

        PopulateInfo();

        // Starts hidden; Open activates it again.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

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
        gameObject.SetActive(false);
        return true;
    }

    private void PopulateInfo()
    {
        // Walks the bundle contents: a chest entry supplies the staff and orb counts and a gem
        // entry supplies the gem count, while any other item type leaves the texts unchanged.
        for (int i = 0; i < m_easterBundle.bundledItemTypes.Count; i++)
        {
            if (m_easterBundle.bundledItemTypes[i].itemType == ShopItem.ItemType.Chest)
            {
                ChestShopItem chest = m_easterBundle.bundledItemTypes[i] as ChestShopItem;
                m_staffTxt.text = "x" + chest.m_staffQuantity;
                m_lightStoneTxt.text = "x" + chest.m_orbQuantity;
            }
            else if (m_easterBundle.bundledItemTypes[i].itemType == ShopItem.ItemType.Gems)
            {
                m_gemTxt.text = "x" + m_easterBundle.bundledItemTypes[i].quantity;
            }
        }

        DressData bodyDress = ManagerBase<AvatarManager>.Instance.GetDress(33, DressData.DRESS_TYPE.Body).m_dressData;
        DressData headDress = ManagerBase<AvatarManager>.Instance.GetDress(33, DressData.DRESS_TYPE.Head).m_dressData;

        // Only the first stat of each piece is read, and the type comes from the body; for
        // example, body 5 plus head 5 shows "+10%" followed by the short stat name.
        int statAmount = 0;
        Stat.Type statType = bodyDress.m_statList[0].type;

        statAmount += bodyDress.m_statList[0].amount;
        statAmount += headDress.m_statList[0].amount;

        string statDescFormat = "+{0}% {1}";
        m_statIcon.SetSprite(Stat.GetIconType(statType));
        m_statIconTxt.SetText(string.Format(statDescFormat, statAmount, Stat.GetShortDescriptionFormat(statType)), true, false);
    }

    private void UpdateDressSetPanel()
    {
        // Ownership of the set is judged from the body piece alone.
        if (ManagerBase<AvatarManager>.Instance.GetDress(33, DressData.DRESS_TYPE.Body).m_owned)
        {
            // Disables the button and puts the localized purchased label in place of the price.
            m_buyDressButton.EnableButton(false, true);
            m_buyDressButton.SetText(Language.Get("ui_text_purchased", "Game"), 0);
        }
        else
        {
            m_buyDressButton.SetText(m_easterIAPDress.FormattedPrice, 0);
        }

    }

    private void UpdateChestPanel()
    {
        // Chest state comes from the mission's own purchased flag rather than from dress
        // ownership, as the dress panel uses.
        if (m_eventMission.m_easterBundle2019Purchased)
        {
            m_buyBundleButton.EnableButton(false, true);
            m_buyBundleButton.SetText(Language.Get("ui_text_purchased", "Game"), 0); 
        }
        else
        {
            m_buyBundleButton.SetText(m_easterBundle.FormattedPrice, 0);
        }
    }

    public void OnClickPurchaseChest()
    {
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_easterBundle, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) => {
            //Send business analytic
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_easterBundle, receiptValidationData, ShopCartType.EasterChest2019);
            // Has to run before UpdateChestPanel so that the refreshed button reads the new
            // purchased flag.
            m_eventMission.PurchaseIAPEaster2019Chest();

            UpdateChestPanel();

            // Once both purchases are done, the stage's entry button for this popup is hidden.
            if(m_eventMission.AllIAPPurchased)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayEasterIAPButton(false, false);
            }
        });
    }

    public void OnClickPurchaseDressSet()
    {
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_easterIAPDress, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) => {
            //Send business analytic
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_easterIAPDress, receiptValidationData, ShopCartType.EasterDress2019);

            // Reads body-dress ownership again, so the button shows purchased once the avatar
            // manager reports the dress as owned.
            UpdateDressSetPanel();

            if (m_eventMission.AllIAPPurchased)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayEasterIAPButton(false, false);
            }
        });
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    private IEnumerator TimeUpdate()
    {
        // With no event found, the label shows the last-chance text and the coroutine ends at
        // once.
        GameEventManager.Event easterEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("EASTER_2019");

        if (easterEvent == null)
        {
            m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");
            yield break;
        }

        TimeSpan dt = easterEvent.m_endDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        // Caches the day count last shown, so the label is reformatted only when the count
        // changes.
        int dayRemain = easterEvent.RemainingDay;
        m_dayTxt.text = string.Format(Language.Get("ui_textformat_days", "Game"), easterEvent.RemainingDay);

        while (true)
        {

            if (easterEvent == null)
            {
                m_dayTxt.text = "Syncing...";
                break;
            }
            else
            {
                // With less than a day left, the label shows hh:mm:ss every second, e.g. 5 h 3 min
                // 9 s gives "05:03:09"; once the end time passes it shows last chance and the loop
                // stops.
                if (easterEvent.RemainingDay < 1)
                {
                    dt = easterEvent.m_endDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

                    if (dt.TotalSeconds > 0)
                    {
                        m_dayTxt.text = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
                    }
                    else
                    {
                        m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");
                        break;
                    }
                }
                else
                {
                    if (easterEvent.RemainingDay != dayRemain)
                    {
                        m_dayTxt.text = string.Format(Language.Get("ui_textformat_days", "Game"), easterEvent.RemainingDay);
                        dayRemain = easterEvent.RemainingDay;
                    }
                }
            }

            // Ticks once a second, which is the countdown's finest shown unit.
            yield return new WaitForSeconds(1f);
        }
    }
}
