/*
 * Shows the event's real-money offers (two dress items, a bundle and a staff chest bundle) along
 * with a countdown to the event's grace date. Init binds each item UI to a purchase handler. Each
 * handler looks up the shop item by product id and asks ShopManager to buy it. The receipt
 * callback sends business analytics and, for the two bundles, also calls the event mission.
 * UpdateMainContent passes the mission's purchased flags to the bundle items and runs on Open and
 * Focus.
 */
using System.Collections;
using UnityEngine;

public class CnyEvtIAPPopUp : PopUpBase
{
    public tk2dTextMesh m_dayTxt;

    private EvtCnyCollectPackets m_eventMission;

    [Header("DressGroup")]
    public EventIAPDressItemUI m_goldMouseDress;
    public EventIAPDressItemUI m_dragonDress;

    [Header("Chest Group")]
    public EventBundleItemUI m_bundle;
    public EventStaffBundleItemUI m_staffChestBundle;
    private BundleShopItem m_christmasChestBundleShopItem;

    #region PopUpBase

    public override void Init()
    {
        // Outside the event, the pop-up destroys itself before any setup runs.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CNY_2020"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission missionCheck;
        var isExist = ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtCnyCollectPackets, out missionCheck);
        if (isExist)
        {
            m_eventMission = missionCheck as EvtCnyCollectPackets;
        }

        // Both dress items share one handler; the product id they pass back tells them apart.
        m_goldMouseDress.Init(OnClickPurchaseDress);
        m_dragonDress.Init(OnClickPurchaseDress);
        m_bundle.Init(OnClickPurchaseBundle);
        m_staffChestBundle.Init(OnClickPurchaseStaffChest);

        gameObject.SetActive(false);
    }

    public override void Open()
    {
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
        gameObject.SetActive(false);
        return true;
    }

    #endregion

    private void UpdateMainContent()
    {
        m_goldMouseDress.UpdateContent();
        m_dragonDress.UpdateContent();
        // The bundle items get the mission's purchased flags, while the dress items refresh with
        // no arguments.
        m_bundle.UpdateContent(m_eventMission.m_eventBundlePurchased);
        m_staffChestBundle.UpdateContent(m_eventMission.m_eventStaffChestPurchased);
    }

    #region OnClicks
    public void OnClickPurchaseDress(string productId, ShopCartType cartType)
    {
        var shopItem = ManagerBase<ShopManager>.Instance.FindItem(productId);
        // Analytics is sent only from the callback, which ShopManager calls with the receipt
        // validation data, not when the request is made.
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(shopItem, receiptValidationData, cartType);
        });
    }

    public void OnClickPurchaseBundle(string productId, ShopCartType cartType)
    {
        var shopItem = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(shopItem, receiptValidationData, cartType);
            // Unlike the dress handler, a bundle purchase also calls the mission, after analytics;
            // the pop-up is not refreshed here.
            m_eventMission.PurchaseIAPBundle();
        });
    }

    public void OnClickPurchaseStaffChest(string productId, ShopCartType cartType)
    {
        var shopItem = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(shopItem, receiptValidationData, cartType);
            // Same pattern as the bundle handler, but it calls the staff chest method on the
            // mission.
            m_eventMission.PurchaseIAPStaffChest();
        });
    }

    public void OnClickClose()
    {
        StageManagerUI.Instance.ClosePopUp();
    }
    #endregion

    /// <summary>
    /// Runs the same countdown as the main event pop-up but writes to m_dayTxt. It shows days left,
    /// switches to an hh:mm:ss countdown below one day, and turns red with the last-chance text
    /// once the grace date passes.
    /// </summary>
    IEnumerator TimeUpdate()
    {
        var missionEvt = MonoSingleton<GameEventManager>.Instance.GetEvent("CNY_2020");
        // If no event is found, the coroutine ends at once with the red last-chance text.
        if (missionEvt == null)
        {
            m_dayTxt.color = Color.red;
            m_dayTxt.text = Language.Get("ui_text_lastchance");
            yield break;
        }

        m_dayTxt.text = Language.Get("ui_text_syncing");

        // Wait if server time not sync yet
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        // The day count shown is kept in dayRemain, so each loop pass rewrites the label only when
        // the count changes.
        System.TimeSpan dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        int dayRemain = missionEvt.RemainingDay;
        string labelStr = Language.Get("ui_text_timeleft");
        string timeStr = string.Format(Language.Get("ui_textformat_days"), missionEvt.RemainingDay);
        string format = "{0}: {1}";

        m_dayTxt.text = string.Format(format, labelStr, timeStr);

        while (true)
        {
            if (missionEvt == null)
            {
                m_dayTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing"));
                break;
            }

            // The check runs every second; under one day it recomputes the gap to the grace date
            // from server UTC time, for example 0 h 42 min 7 s shows as 00:42:07.
            if (missionEvt.RemainingDay < 1) // Start the countdown until grace date
            {
                dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                if (dt.TotalSeconds > 0)
                {
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"),
                        dt.Seconds.ToString("00"));
                    m_dayTxt.text = string.Format(format, labelStr, timeStr);
                }
                else // Last chance
                {
                    m_dayTxt.color = Color.red;
                    m_dayTxt.text = Language.Get("ui_text_lastchance");
                    break;
                }
            }
            else if (missionEvt.RemainingDay != dayRemain)
            {
                timeStr = string.Format(Language.Get("ui_textformat_days"), missionEvt.RemainingDay);
                m_dayTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = missionEvt.RemainingDay;
            }

            // Ticks once per second.
            yield return new WaitForSeconds(1f);
        }
    }
}
