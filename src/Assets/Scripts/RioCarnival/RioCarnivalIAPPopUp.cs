/*
 * Runs the event's store pop-up, which offers two real-money bundles (a dress set and a chest) and
 * shows how much time is left. Init resolves both bundles, dresses a preview skeleton in the
 * matching body and head pieces, and writes the stat and chest reward texts once. After that, Open
 * and Focus only refresh whether each bundle shows its price or a purchased state. Purchases go
 * through the shop manager, and their callbacks lock the button and hide the event's store button
 * once the event mission reports every bundle bought. A coroutine started in Open updates the time
 * label each second.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class RioCarnivalIAPPopUp : PopUpBase 
{
	#region Properties
	public tk2dTextMesh m_dayTxt;
	EvtRioCarnival m_eventMission;
	#endregion

	#region Dress Set Group
	[Header("Dress set group")]
	public SkeletonAnimation m_skeleAnimation;
	public UpgradeButton 	m_dressSetBuyButton;
	public tk2dTextMesh		m_dressSetPriceTxt;
	public tk2dSprite 		m_statIcon;
	public IconText			m_dressStatIconTxt;

	private BundleShopItem	m_rioDressBundleShopItem		= null;
	#endregion

	#region Chest Group
	[Header("Chest Group")]
	public UpgradeButton	m_chestBuyButton;
	public tk2dTextMesh		m_chestPriceTxt;

	public IconText 		m_chestRewardTxt1;
	public IconText 		m_chestRewardTxt2;
	public IconText 		m_chestRewardTxt3;

	private BundleShopItem	m_rioChestBundleShopItem		= null;
	#endregion
	//--------------------------------------------------- Init Functions ---------------------------------------------//
	#region Init Functions
	public override void Init()
	{
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RIO_CARNIVAL_2019") == false)
		{
			Destroy(gameObject);
			return;
		}

		m_dressSetBuyButton.Init();
		m_chestBuyButton.Init();

		// Both bundles are looked up once here, and the panel updates and purchase handlers all
		// reuse these references.
		m_rioDressBundleShopItem = ManagerBase<ShopManager>.Instance.GetBundleItem("com.evmevan.lightaway.riocarnivaldressset2019");
		m_rioChestBundleShopItem = ManagerBase<ShopManager>.Instance.GetBundleItem("com.evmevan.lightaway.riocarnivalchest2019");

		DressData bodyDressData = ManagerBase<AvatarManager>.Instance.GetDress(27, DressData.DRESS_TYPE.Body).m_dressData;
		DressData headDressData = ManagerBase<AvatarManager>.Instance.GetDress(27, DressData.DRESS_TYPE.Head).m_dressData;

		ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_skeleAnimation, headDressData, bodyDressData);
        // Clearing the staff slot's attachment leaves the preview without its staff.
        m_skeleAnimation.Skeleton.FindSlot("staff").Attachment = null;

		EventMission eventMission;
		bool result = ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers, out eventMission);

		if (result == true)
		{
			m_eventMission = eventMission as EvtRioCarnival;
		}

		// Set Stat Icon
		int dressBonus = 0;
		Stat.Type statType;

		statType = bodyDressData.m_statList[0].type;
		dressBonus += bodyDressData.m_statList[0].amount;
		dressBonus += headDressData.m_statList[0].amount;
		string dressStatDescription = "+{0}% {1}";
		m_statIcon.SetSprite(Stat.GetIconType(statType));
		m_dressStatIconTxt.SetText(string.Format(dressStatDescription, dressBonus, Stat.GetShortDescriptionFormat(statType)));

		dressStatDescription = "{0} {1}";
		// Chest entries fill the first two reward lines and a gem entry fills the third; if a type
		// appears more than once, the last one wins.
		for (int i=0;i<m_rioChestBundleShopItem.bundledItemTypes.Count;i++)
		{
		    if (m_rioChestBundleShopItem.bundledItemTypes[i].itemType == ShopItem.ItemType.Chest)
		    {
				ChestShopItem chestShopItem = m_rioChestBundleShopItem.bundledItemTypes[i] as ChestShopItem;
				m_chestRewardTxt1.SetText(string.Format(dressStatDescription, chestShopItem.m_staffQuantity, Language.Get("ui_text_staves")));
				m_chestRewardTxt2.SetText(string.Format(dressStatDescription, chestShopItem.m_orbQuantity, Language.Get("ui_text_lightstones")));
		    }
		    else if (m_rioChestBundleShopItem.bundledItemTypes[i].itemType == ShopItem.ItemType.Gems)
		    {
				m_chestRewardTxt3.SetText(string.Format(dressStatDescription, m_rioChestBundleShopItem.bundledItemTypes[i].quantity, Language.Get("ui_text_gem")));
		    }
		}

		gameObject.SetActive(false);
	}
	#endregion
	
	#region Open & Close
	public override void Open()
	{
		gameObject.SetActive(true);
		
		UpdateDressSetPanel();
		UpdateChestPanel();

		StartCoroutine(TimeUpdate());
	}

	public override void Focus()
	{
		UpdateDressSetPanel();
		UpdateChestPanel();
	}

	public override bool Close()
	{
		gameObject.SetActive(false);
		return true;
	}
	#endregion
	//--------------------------------------------------- UPDATE Function --------------------------------------------//
	#region Update Function
	void UpdateDressSetPanel()
	{
		Dress bodyDress = ManagerBase<AvatarManager>.Instance.GetDress(27, DressData.DRESS_TYPE.Body);
		// Ownership of the body piece alone decides whether the set shows as purchased.
		if (bodyDress.m_owned)
		{
			m_dressSetBuyButton.EnableButton(false, true);
			
			m_dressSetBuyButton.SetText(Language.Get("ui_text_purchased"));
		}
		else
		{
			m_dressSetBuyButton.SetText(m_rioDressBundleShopItem.FormattedPrice);
		}
	}

	void UpdateChestPanel()
	{
		// The chest's purchased state comes from a flag kept on the event mission rather than from
		// dress ownership.
		if (m_eventMission.m_rioCarnivalChest2019Purchased)
		{
			m_chestBuyButton.EnableButton(false, true);
			m_chestBuyButton.SetText(Language.Get("ui_text_purchased"));
		}
		else
		{
			m_chestBuyButton.SetText(m_rioChestBundleShopItem.FormattedPrice);
		}
	}
	#endregion
	//--------------------------------------------------- Button Function --------------------------------------------//
	#region Button Function
	public void OnClickPurchaseChest()
	{
		// The callback receives receipt data, reports the sale, records the chest on the event
		// mission and locks the button.
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_rioChestBundleShopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_rioChestBundleShopItem, receiptValidationData, ShopCartType.RioCarnivalChest2019);
			m_eventMission.PurchaseIAPRioMagicalChest();
			m_chestBuyButton.EnableButton(false, true);
			m_chestBuyButton.SetText(Language.Get("ui_text_purchased"));
			if (m_eventMission.AllIAPPurchased)
			{
				ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalIAPButtonUI(false);
			}
		});
	}

	public void OnClickPurchaseDressSet()
	{
		// Unlike the chest, nothing on the event mission is marked here; the set's purchased state
		// is later read from the body dress's ownership.
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_rioDressBundleShopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_rioDressBundleShopItem, receiptValidationData, ShopCartType.RioCarnivalDress2019);
			m_dressSetBuyButton.EnableButton(false, true);
			m_dressSetBuyButton.SetText(Language.Get("ui_text_purchased"));
			if (m_eventMission.AllIAPPurchased)
			{
				ManagerBase<StageManagerUI>.Instance.DisplayRioCarnivalIAPButtonUI(false);
			}
		});
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
	#endregion
	//--------------------------------------------------- Coroutine -------------------------------------------------//
	#region Coroutine
	IEnumerator TimeUpdate()
	{
		// Without the event, the label falls straight to the last-chance text and the coroutine
		// ends.
		GameEventManager.Event rioCarnivalEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("RIO_CARNIVAL_2019");

		if (rioCarnivalEvent == null)
		{
			m_dayTxt.text = Language.Get("ui_text_lastchance");
			yield break;
		}

		System.TimeSpan dt = rioCarnivalEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

		int dayRemain = rioCarnivalEvent.RemainingDay;

		m_dayTxt.text = string.Format(Language.Get("ui_textformat_days"), rioCarnivalEvent.RemainingDay);

		while (true)
		{
			if(rioCarnivalEvent == null){
				m_dayTxt.text = "Syncing...";
				break;
			}
			
			// Below one remaining day, the label switches to an HH:MM:SS countdown to the grace
			// date on server time, and to last-chance text once that moment passes; with 2 h 5 min
			// 9 s left it shows 02:05:09.
			if (rioCarnivalEvent.RemainingDay < 1)
			{
				dt = rioCarnivalEvent.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
				
				if (dt.TotalSeconds > 0)
				{
					m_dayTxt.text = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
				}
				else
				{
					m_dayTxt.text = Language.Get("ui_text_lastchance");
					break;
				}
			}
			else
			{
				// Otherwise the day text is rewritten only when the day count differs from the
				// last value shown.
				if (rioCarnivalEvent.RemainingDay != dayRemain)
				{
					m_dayTxt.text = string.Format(Language.Get("ui_textformat_days"), rioCarnivalEvent.RemainingDay);
					dayRemain = rioCarnivalEvent.RemainingDay;
				}
			}
			
			// Close deactivates the GameObject, which stops this coroutine, and each Open starts a
			// new one.
			yield return new WaitForSeconds(1f);
		}
	}
	#endregion
}
