/*
 * Pop-up that sells two event dresses and two bundles through the shop and shows how long the
 * event has left. Init wires the four item UIs to three purchase handlers. Open and Focus refresh
 * them from the mission's purchase flags, and Open also starts a once-per-second countdown. Each
 * handler looks up the shop item by product id and requests the purchase for the cloud-save user.
 * The success callback sends business analytics, and the bundle and staff-chest handlers also
 * record the purchase on the mission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChristmasIAPPopUp : PopUpBase 
{
	public tk2dTextMesh m_dayTxt;

	private EvtChristmasCollectCookie m_eventMission;

	[Header("DressGroup")]
	public EventIAPDressItemUI m_angelDress;
	public EventIAPDressItemUI m_christmasTreeDress;

	[Header("Chest Group")]
	public EventBundleItemUI m_bundle;
	public EventStaffBundleItemUI m_staffChestBundle;
	
	private BundleShopItem m_christmasChestBundleShopItem;

	public override void Init()
	{
		if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2019"))
		{
			Destroy(gameObject);
			return;
		}

		EventMission eventMission = null;
		if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out eventMission))
		{
			m_eventMission = eventMission as EvtChristmasCollectCookie;
		}

        m_angelDress.Init(OnClickPurchaseDress);
		m_christmasTreeDress.Init(OnClickPurchaseDress);
		m_bundle.Init(OnClickPurchaseBundle);
		m_staffChestBundle.Init(OnClickPurchaseStaffChest);
		gameObject.SetActive(false);
	}

	public override void Open()
	{
		gameObject.SetActive(true);

		UpdateMainContent();
		// Close deactivates the object, which in Unity stops this coroutine, so each opening runs
		// a fresh countdown.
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
		m_angelDress.UpdateContent();
		m_christmasTreeDress.UpdateContent();

		m_bundle.UpdateContent(m_eventMission.m_christmasChest2018Purchased);
		m_staffChestBundle.UpdateContent(m_eventMission.m_christmasStaffChestPurchased);
	}

	public void OnClickPurchaseDress(string productId, ShopCartType cartType)
	{
		ShopItem shopItem = ManagerBase<ShopManager>.Instance.FindItem(productId);

		// Dress purchases only report analytics here; this handler updates nothing on the mission.
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(shopItem, receiptValidationData, cartType);
		});
	}

	public void OnClickPurchaseBundle(string productId, ShopCartType cartType)
	{
		ShopItem shopItem = ManagerBase<ShopManager>.Instance.FindItem(productId);

		ManagerBase<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(shopItem, receiptValidationData, cartType);
			m_eventMission.PurchaseIAPBundle();
		});
	}

	public void OnClickPurchaseStaffChest(string productId, ShopCartType cartType)
	{
		ShopItem shopItem = ManagerBase<ShopManager>.Instance.FindItem(productId);

		ManagerBase<ShopManager>.Instance.RequestItemPurchase(shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(shopItem, receiptValidationData, cartType);
			m_eventMission.PurchaseIAPStaffChest();
		});
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	private IEnumerator TimeUpdate()
	{
		// When the event is missing, the text falls back to the last-chance message and the loop
		// never starts.
		GameEventManager.Event cnyEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("CHRISTMAS_2019");
		if(cnyEvent == null)
		{
			m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");
			yield break;
		}

		System.TimeSpan dt = cnyEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
		int dayRemain = cnyEvent.RemainingDay;
		
		m_dayTxt.text = string.Format(Language.Get("ui_textformat_days", "Game"), cnyEvent.RemainingDay);
		// Whole days are redrawn only when the count changes. Under one day the text switches to
		// an hh:mm:ss countdown to the grace date, e.g. 3h 7m 5s left shows 03:07:05. Once that
		// reaches zero it shows the last-chance text and stops.
		while(true)
		{
			if(cnyEvent == null)
			{
				m_dayTxt.text = "Syncing...";
				break;
			}
			else if(cnyEvent.RemainingDay < 1)
			{
				dt = cnyEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
				if(dt.TotalSeconds > 0)
				{
					m_dayTxt.text = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
				}
				else
				{
					m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");
					break;
				}
			}
			else if(cnyEvent.RemainingDay != dayRemain)
			{
				m_dayTxt.text = string.Format(Language.Get("ui_textformat_days", "Game"), cnyEvent.RemainingDay);
				dayRemain = cnyEvent.RemainingDay;
			}

			yield return new WaitForSeconds(1);
		}
	}
}
