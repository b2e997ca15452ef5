/*
 * Pop-up selling three shop offers during the Halloween event: a bundle of a staff chest and gems,
 * a head-and-body dress set, and a promotional staff chest shown beside the regular chest's price.
 * Init removes the pop-up when the event is inactive; otherwise it resolves the shop items and the
 * event mission once and fills the static texts. Open and Focus rerun UpdateButton, which reads
 * purchase state from the mission and from dress ownership. Each buy handler sends analytics,
 * records the purchase and refreshes the buttons in its success callback.
 */
using UnityEngine;
using System;
using System.Collections;
using Spine.Unity;
using DG.Tweening;

public class HalloweenIAPPopUp : PopUpBase
{
	public tk2dTextMesh m_dayTxt;

	[Header("Dress Set")]
	public SkeletonAnimation m_dressSetSetSpine;
	public tk2dTextMesh m_dressSetSetPriceTxt;
	public tk2dSprite m_dressSetStatSprite;
	public IconText m_dressSetStatIconTxt;
	public CommonButton m_dressSetSetBuyBtn;

	[Header("Bundle")]
	public tk2dTextMesh m_bundleStaffTxt;
	public tk2dTextMesh m_bundleLightStoneTxt;
	public tk2dTextMesh m_bundleGemTxt;
	public tk2dTextMesh m_bundlePriceTxt;
	public CommonButton m_bundleBuyBtn;

	[Header("Staves")]
	public IconText m_staffChestCountTxt;
	public tk2dTextMesh m_staffChestPriceTxt;
	public tk2dTextMesh m_staffChestPromoPriceTxt;
	public CommonButton m_staffChestBuyBtn;
	public GameObject m_staffChestPromoStamp; // do a punch scale on this

	BundleShopItem m_bundleShopItem;
	BundleShopItem m_dressSetShopItem;
	ChestShopItem m_oldStaffChestShopItem;
	ChestShopItem m_staffChestShopItem;
	private EvtHalloweenCollectPumpkin m_eventMission;
	private const string m_bundleIdentifier = "com.evmevan.lightaway.halloweenbundle2019";
	private const string m_dressSetIdentifier = "com.evmevan.lightaway.halloweendressset2019";
	private const string m_oldStaffChestIdentifier = "com.evmevan.lightaway.halloweenmagicalchest";
	private const string m_staffChestIdentifier = "com.evmevan.lightaway.halloweenmagicalchestpromo";

	public override void Init()
	{
		if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("HALLOWEEN_2019"))
		{
			Destroy(gameObject);
			return;
		}

		// Each as-cast yields null when the identifier is absent or belongs to another item type,
		// and PopulateContent and UpdateButton need all four items set.
		m_bundleShopItem = ManagerBase<ShopManager>.Instance.FindItem(m_bundleIdentifier) as BundleShopItem;
		m_dressSetShopItem = ManagerBase<ShopManager>.Instance.FindItem(m_dressSetIdentifier) as BundleShopItem;
		m_oldStaffChestShopItem = ManagerBase<ShopManager>.Instance.FindItem(m_oldStaffChestIdentifier) as ChestShopItem;
		m_staffChestShopItem = ManagerBase<ShopManager>.Instance.FindItem(m_staffChestIdentifier) as ChestShopItem;

		EventMission mission;
		if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin, out mission))
		{
			// m_eventMission stays null if the mission is absent, but UpdateButton and the bundle
			// and staff chest handlers need it.
			m_eventMission = mission as EvtHalloweenCollectPumpkin;
		}

		PopulateContent();
		
		gameObject.SetActive(false);
	}

	private void PopulateContent()
	{
		m_bundleBuyBtn.Init();
		m_dressSetSetBuyBtn.Init();
		m_staffChestBuyBtn.Init();

		// Populate Bundle Content
		m_bundlePriceTxt.text = m_bundleShopItem.FormattedPrice;
		// Counts show as x{0}, e.g. x500. A chest entry fills the staves and light stones texts, a
		// gems entry fills the gems text, and other entries are ignored.
		string format = "x{0}";
		for(int i = 0; i < m_bundleShopItem.bundledItemTypes.Count; ++i)
		{
			if(m_bundleShopItem.bundledItemTypes[i].itemType == ShopItem.ItemType.Chest)
			{
				ChestShopItem chestItem = m_bundleShopItem.bundledItemTypes[i] as ChestShopItem;
				m_bundleStaffTxt.text = string.Format(format, chestItem.m_staffQuantity);
				m_bundleLightStoneTxt.text = string.Format(format, chestItem.m_orbQuantity);
			}
			else if(m_bundleShopItem.bundledItemTypes[i].itemType == ShopItem.ItemType.Gems)
			{
				m_bundleGemTxt.text = string.Format(format, m_bundleShopItem.bundledItemTypes[i].quantity);
			}
		}

		// Dress Set
		m_dressSetSetPriceTxt.text = m_dressSetShopItem.FormattedPrice;

		// Index 0 takes the head and index 1 takes any other dress type. Both must be filled,
		// because the skin update and the stat sum read both.
		Dress[] dresses = new Dress[2];
		for(int i = 0; i < m_dressSetShopItem.bundledItemTypes.Count; ++i)
		{
			if(m_dressSetShopItem.bundledItemTypes[i].itemType == ShopItem.ItemType.DressItem)
			{
				DressShopItem dressItem = m_dressSetShopItem.bundledItemTypes[i] as DressShopItem;
				if(dressItem.m_dressType == DressData.DRESS_TYPE.Head) // Head
					dresses[0] = ManagerBase<AvatarManager>.Instance.GetDress(dressItem.m_id, DressData.DRESS_TYPE.Head);
				else // Body
					dresses[1] = ManagerBase<AvatarManager>.Instance.GetDress(dressItem.m_id, DressData.DRESS_TYPE.Body);
			}
		}

		ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_dressSetSetSpine, dresses[0].m_dressData, dresses[1].m_dressData);
		// Clearing the staff slot leaves only the dress visible on the preview.
		m_dressSetSetSpine.Skeleton.FindSlot("staff").Attachment = null;

		// Head and body first-stat amounts are added, with the type taken from the head, so 4 and
		// 6 show as +10%.
		int dressSetStatAmount = dresses[0].m_dressData.m_statList[0].amount + dresses[1].m_dressData.m_statList[0].amount;
		Stat.Type dressSetStat = dresses[0].m_dressData.m_statList[0].type;
		format = "+{0}% {1}";
		m_dressSetStatSprite.SetSprite(Stat.GetIconType(dressSetStat));
		m_dressSetStatIconTxt.SetText(string.Format(format, dressSetStatAmount, Stat.GetShortDescriptionFormat(dressSetStat)));

		// Staff Chest
		m_staffChestPriceTxt.text = m_oldStaffChestShopItem.FormattedPrice;
		m_staffChestPromoPriceTxt.text = m_staffChestShopItem.FormattedPrice;
		m_staffChestCountTxt.SetText(string.Format("{0} {1}", m_staffChestShopItem.m_staffQuantity, Language.Get("ui_text_staves", "Game")));
	}

	public override void Open()
	{   
		gameObject.SetActive(true);
		UpdateButton();
		
		StartCoroutine(TimeUpdate());
	}

	public override void Focus()
	{   
		UpdateButton();
	}

	public override bool Close()
	{	
		// Stops the looping punch on the stamp that UpdateButton started, without jumping the
		// tween to its end state.
		m_staffChestPromoStamp.transform.DOKill(false);
		gameObject.SetActive(false);
		
		return true;
	}

	private void UpdateButton()
	{
		// Prices are read again on each refresh rather than kept from PopulateContent.
		m_bundlePriceTxt.text = m_bundleShopItem.FormattedPrice;
		m_dressSetSetPriceTxt.text = m_dressSetShopItem.FormattedPrice;
		m_staffChestPriceTxt.text = m_oldStaffChestShopItem.FormattedPrice;
		m_staffChestPromoPriceTxt.text = m_staffChestShopItem.FormattedPrice;

		bool bundlePurchased = (bool)m_eventMission.m_chest2019Purchased;
		// The dress set has no mission flag; owning the head dress checked here counts as bought.
		bool dressSetPurchased = ManagerBase<AvatarManager>.Instance.IsOwnedDress(40, DressData.DRESS_TYPE.Head);
		bool staffChestPurchased = (bool)m_eventMission.m_magicalChest2018Purchased;

		m_bundleBuyBtn.EnableButton(!bundlePurchased);
		if(bundlePurchased)
			m_bundleBuyBtn.SetText(Language.Get("ui_text_purchased", "Game"), 0);

		m_dressSetSetBuyBtn.EnableButton(!dressSetPurchased);
		if(dressSetPurchased)
			m_dressSetSetBuyBtn.SetText(Language.Get("ui_text_purchased", "Game"), 0);

		m_staffChestBuyBtn.EnableButton(!staffChestPurchased);
		if(staffChestPurchased)
		{
			// Text slot 2 of the staff chest button shows alone once the chest is bought and is
			// hidden while it is for sale.
			m_staffChestBuyBtn.SetActiveText(false, 0);
			m_staffChestBuyBtn.SetActiveText(false, 1);
			m_staffChestBuyBtn.SetActiveText(true, 2);
			m_staffChestPromoStamp.SetActive(false);
		}
		else
		{
			m_staffChestPromoStamp.SetActive(true);

			// Punches the scale by 0.1 for 0.5 s with 2 vibrations, restarting endlessly (−1
			// loops) until Close kills the tween.
			m_staffChestPromoStamp.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.5f, 2, 1).SetLoops(-1, LoopType.Restart);
			m_staffChestBuyBtn.SetActiveText(false, 2);
		}
	}

	public void OnClickBundle2019()
	{
		// The lambda runs once ShopManager reports success with receipt data. Analytics, the
		// mission flag and the button refresh happen only then.
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_bundleShopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData)=>
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_bundleShopItem, receiptValidationData, ShopCartType.HalloweenChest2019);

			m_eventMission.PurchaseHalloweenChest2019();
			
			UpdateButton();
		});	
	}

	public void OnClickDressSet()
	{   
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_dressSetShopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) => 
		{   
			// No mission flag is set here, because UpdateButton reads ownership of the dress
			// itself.
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_dressSetShopItem, receiptValidationData, ShopCartType.HalloweenDress2019);
			
			UpdateButton();
		});
	}

	public void OnClickStaffChest()
	{   
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_staffChestShopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) => 
		{   
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_staffChestShopItem, receiptValidationData, ShopCartType.HalloweenStaffChest2019);
			
			// The promo chest is recorded through the mission's chest flag, which UpdateButton
			// reads as bought.
			m_eventMission.PurchaseHalloweenChest2018();
			
			UpdateButton();
		});
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
	
	private IEnumerator TimeUpdate()
	{
		// If no event is found, the pop-up shows the last-chance text and stops updating.
		GameEventManager.Event gameEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("HALLOWEEN_2019");
		
		if(gameEvent == null)
		{
			m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");
			yield break;
		}
		
		TimeSpan dt = gameEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
		int dayRemain = gameEvent.RemainingDay;
		m_dayTxt.text = string.Format(Language.Get("ui_textformat_days", "Game"), gameEvent.RemainingDay);
		
		while(true)
		{
			if(gameEvent == null)
			{
				m_dayTxt.text = "Syncing...";
				yield break;
			}
			
			// With under one day remaining, the label ticks as hh:mm:ss until the grace date; 3 h
			// 4 min 5 s shows 03:04:05. Once the grace date passes, it shows last chance and the
			// coroutine ends.
			if(gameEvent.RemainingDay < 1)
			{
				dt = gameEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
				if(dt.TotalSeconds > 0) m_dayTxt.text = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
				else
				{
					m_dayTxt.text = Language.Get("ui_text_lastchance", "Game");
					yield break;
				}
			}
			else
			{
				// While days remain, the label is rewritten only when the day count changes.
				if(gameEvent.RemainingDay != dayRemain)
				{
					m_dayTxt.text = string.Format(Language.Get("ui_textformat_days", "Game"), gameEvent.RemainingDay);
					dayRemain = gameEvent.RemainingDay;
				}
			}
			
			yield return new WaitForSeconds(1);
		}
	}
}
