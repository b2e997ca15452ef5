/*
 * Shows the Forest Day in-app purchase offers: a dress, an event bundle and a staff chest bundle.
 * Init destroys the pop-up when the event is inactive; otherwise it caches the mission and wires
 * each item UI to its purchase handler. Open and Focus refresh the item UIs from the mission's
 * purchased flags. Each handler looks up the ShopItem by product id and requests a purchase with
 * the cloud-save user id. The purchase callback sends business analytics and, for the bundle and
 * staff chest, tells the mission about the purchase. Meanwhile TimeUpdate keeps the remaining-time
 * label current.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ForestDayIAPPopUp : PopUpBase
{
    public tk2dTextMesh m_dayTxt;
    private EvtForestDayCollectAcorn m_eventMission;

    [Header("DressGroup")]
    public EventIAPDressItemUI m_forestRedDress;

    [Header("Chest Group")]
    public EventBundleItemUI m_bundle;
    public EventStaffBundleItemUI m_staffChestBundle;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FOREST_DAY_2020"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission eventMission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtForestDayCollectAcorn, out eventMission))
        {
            m_eventMission = eventMission as EvtForestDayCollectAcorn;
        }

        // Each item UI receives the handler it calls with a product id and cart type when tapped.
        m_forestRedDress.Init(OnClickPurchaseDress);
        m_bundle.Init(OnClickPurchaseBundle);
        m_staffChestBundle.Init(OnClickPurchaseStaffChest);
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        UpdateMainContent();

        // A fresh countdown starts on every Open. Close deactivates the object, which stops the
        // coroutine.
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

    private void UpdateMainContent()
    {
        m_forestRedDress.UpdateContent();
        // The bundle and staff chest UIs receive the mission's purchased flags; the dress UI
        // refreshes on its own.
        m_bundle.UpdateContent(m_eventMission.m_eventBundlePurchased);
        m_staffChestBundle.UpdateContent(m_eventMission.m_eventStaffChestPurchased);
    }

    public void OnClickPurchaseDress(string productId, ShopCartType cartType)
    {
        ShopItem costume = ManagerBase<ShopManager>.Instance.FindItem(productId);
        // The dress callback only sends analytics; the mission is not notified.
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(
            costume,
            MonoSingleton<CloudSaveManager>.Instance.UserId,
            receiptValidationData => ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(costume, receiptValidationData, cartType)
        );
    }

    public void OnClickPurchaseBundle(string productId, ShopCartType cartType)
    {
        ShopItem eventBundle = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(
            eventBundle,
            MonoSingleton<CloudSaveManager>.Instance.UserId,
            receiptValidationData => {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(eventBundle, receiptValidationData, cartType);
                // Records the bundle on the mission after the receipt callback.
                m_eventMission.PurchaseIAPBundle();
            }
        );
    }

    public void OnClickPurchaseStaffChest(string productId, ShopCartType cartType)
    {
        ShopItem staffChest = ManagerBase<ShopManager>.Instance.FindItem(productId);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(
            staffChest,
            MonoSingleton<CloudSaveManager>.Instance.UserId,
            receiptValidationData => {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(staffChest, receiptValidationData, cartType);
                // Records the staff chest on the mission after the receipt callback.
                m_eventMission.PurchaseIAPStaffChest();
            }
        );
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    /// <summary>
    /// Updates the label once per second. It shows whole days while at least one day remains, then
    /// an HH:MM:SS countdown to the grace date, then a red last-chance text and stops.
    /// </summary>
    private IEnumerator TimeUpdate()
    {
        GameEventManager.Event missionEvt = MonoSingleton<GameEventManager>.Instance.GetEvent("FOREST_DAY_2020");
        // With no event, it jumps straight to the last-chance state.
        if (missionEvt == null)
        {
            m_dayTxt.color = Color.red;
            m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");
            yield break;
        }

        m_dayTxt.text = Language.Get("ui_text_syncing", "Game");
        // Remaining time is based on server time, so it shows a syncing label until the clock is
        // synced.
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            yield return null;
        }

        System.TimeSpan dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        // Holds the last displayed day count, so the days text is rebuilt only when the count
        // changes.
        int dayRemain = missionEvt.RemainingDay;

        string labelStr = Language.Get("ui_text_timeleft", "Game");
        string timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), missionEvt.RemainingDay);
        string format = "{0}: {1}";
        m_dayTxt.text = string.Format(format, labelStr, timeStr);

        while (true)
        {
            if (missionEvt == null)
            {
                m_dayTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing", "Game"));
                break;
            }

            // Check grace date
            if (missionEvt.RemainingDay < 1)
            {
                // Under one remaining day, it counts down to the grace date. For example, 3725
                // seconds left shows 01:02:05.
                dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                if (dt.TotalSeconds > 0)
                {
                    timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
                    m_dayTxt.text = string.Format(format, labelStr, timeStr);
                }
                else
                {
                    // Once the grace date has passed, the label turns red and the loop ends.
                    m_dayTxt.color = Color.red;
                    m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");
                    break;
                }
            }
            else if (missionEvt.RemainingDay != dayRemain)
            {
                // Rewrites the days text only when RemainingDay changes, then stores the new value
                // for the next comparison.
                timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), missionEvt.RemainingDay);
                m_dayTxt.text = string.Format(format, labelStr, timeStr);
                dayRemain = missionEvt.RemainingDay;
            }

            yield return new WaitForSeconds(1f);
        }
    }
}
