/*
 * Shows the event's paid offers (a dress, a bundle and a staff chest) with a countdown to the
 * event's grace date. Init destroys the popup when the event is inactive; otherwise it caches the
 * event mission and wires each item's purchase callback. Open and Focus refresh the items from the
 * mission's purchased flags. Each handler looks up the shop item and requests the purchase. In the
 * completion callback it sends analytics and, for the bundle and chest, tells the mission what was
 * bought. TimeUpdate waits for server time, shows whole days, then switches to an hours, minutes
 * and seconds countdown on the last day.
 */
using System.Collections;
using UnityEngine;

public class EvmevanDayIAPPopUp : PopUpBase
{
	public tk2dTextMesh m_dayTxt;

	//cache
	private EvtEvmevanDayCollectToken m_eventMission = null;

	//Dress Group
	[Header("DressGroup")]
	public EventIAPDressItemUI m_evmevanDress;

	//Chest Group
	[Header("Chest Group")]
	public EventBundleItemUI m_bundle;

	public EventStaffBundleItemUI m_staffChestBundle;

	public override void Init()
	{
		//To make sure that this won't work if the event has passed grace period
		if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EVMEVAN_DAY_2020"))
		{
			//destroy here if event is inactive
			UnityEngine.Object.Destroy(gameObject);
			return;
		}

		//fetch the event mission
		EventMission mission = null;
		if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken, out mission))
		{
			m_eventMission = mission as EvtEvmevanDayCollectToken;
		}

		m_evmevanDress.Init(OnClickPurchaseDress);
		m_bundle.Init(OnClickPurchaseBundle);
		m_staffChestBundle.Init(OnClickPurchaseStaffChest);

		gameObject.SetActive(false);
	}

	public override void Open()
	{
		gameObject.SetActive(true);

		UpdateMainContent();

		// Each Open starts a new TimeUpdate. Close deactivates the object, which stops the running
		// one, so two never tick at once.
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
		m_evmevanDress.UpdateContent();
		// The flags are read fresh each time, so the items pick up what PurchaseIAPBundle and
		// PurchaseIAPStaffChest recorded.
		m_bundle.UpdateContent(m_eventMission.m_eventBundlePurchased);
		m_staffChestBundle.UpdateContent(m_eventMission.m_eventStaffChestPurchased);
	}

	public void OnClickPurchaseDress(string productId, ShopCartType cartType)
	{
		ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(productId);
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
		{
			// The dress purchase only reports analytics; unlike the bundle and chest, it makes no
			// mission call.
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, cartType);
		});
	}

	public void OnClickPurchaseBundle(string productId, ShopCartType cartType)
	{
		ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(productId);
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, cartType);

			//call IAP function
			m_eventMission.PurchaseIAPBundle();
		});

	}

	public void OnClickPurchaseStaffChest(string productId, ShopCartType cartType)
	{
		ShopItem item = ManagerBase<ShopManager>.Instance.FindItem(productId);
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, cartType);

			//call IAP function
			m_eventMission.PurchaseIAPStaffChest();
		});
	}

	public void OnClickClose()
	{
		//close
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	private IEnumerator TimeUpdate()
	{
		GameEventManager.Event missionEvt = MonoSingleton<GameEventManager>.Instance.GetEvent("EVMEVAN_DAY_2020");
		if (missionEvt == null)
		{
			m_dayTxt.color = Color.red;
			m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");
			yield break;
		}

		m_dayTxt.text = Language.Get("ui_text_syncing", "Game");
		// Polls every frame until server time is synced, because the remaining time is measured
		// against ServerUtcTime.
		while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			yield return null;
		}

		System.TimeSpan dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
		int dayRemain = missionEvt.RemainingDay;

		string labelStr = Language.Get("ui_text_timeleft", "Game");
		string timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), missionEvt.RemainingDay);
		string format = "{0}: {1}";
		m_dayTxt.text = string.Format(format, labelStr, timeStr);

		while (true)
		{
			if (missionEvt == null) //data is null, probably an event switch, please refresh
			{
				m_dayTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing", "Game"));
				break;
			}
			//last days
			else if (missionEvt.RemainingDay < 1)
			{
				// With under a day left, the label shows the gap to the grace date: 5 h 3 min 9 s
				// gives 05:03:09. TimeSpan.Hours drops whole days, so this format holds only while
				// the gap is under a day.
				dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
				if (dt.TotalSeconds > 0)
				{
					timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
					m_dayTxt.text = string.Format(format, labelStr, timeStr);
				}
				else
				{
					// Once the grace date passes, the text turns red and the loop ends, so the
					// label stays fixed until the popup is reopened.
					m_dayTxt.color = Color.red;
					m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");

					break;
				}
			}
			//just update days
			else if (missionEvt.RemainingDay != dayRemain)
			{
				// Redraws only when the day count changes, such as from 3 to 2, rather than every
				// tick.
				timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), missionEvt.RemainingDay);
				m_dayTxt.text = string.Format(format, labelStr, timeStr);

				dayRemain = missionEvt.RemainingDay;
			}

			// One-second ticks keep the seconds in the last-day countdown current.
			yield return new WaitForSeconds(1f);
		}
	}
}
