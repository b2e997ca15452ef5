/*
 * Runs a timed vendor shop that offers three items, each a staff or an orb, and rolls new stock
 * whenever a refresh cooldown completes. Purchases charge gems, grant the item and reduce its
 * remaining stock, and each change ends in a save. The offer, the ids of the last offer and the
 * cooldown end time are stored as JSON, and prices are reset from settings on load. UI listeners
 * subscribe through the three callback fields.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

public class VendorManager : ManagerBase<VendorManager>, ISaveGameDataHandler
{
	public TimerCooldown m_refreshVendorCooldown;

	public List<VendorItem> m_vendorList = new List<VendorItem>();

	/// <summary>
	/// Ids of the staff and orbs in the current offer. The next roll excludes them, so an item is
	/// not offered twice in a row.
	/// </summary>
	public List<int> m_soldStaffIdList = new List<int>();
	public List<int> m_soldOrbIdList = new List<int>();

	public Callback m_vendorPurchase;
	public Callback m_updateOnSecond;
	public Callback m_updateOnComplete;

	/// <summary>
	/// Registers this manager with SaveSystem so that its save and load methods are called for it.
	/// </summary>
	protected override void InitManager()
	{
		m_refreshVendorCooldown = new TimerCooldown(true, true);
		SaveSystem.RegisterSaveKey("VENDOR_KEY", VendorManager.Instance);
	}

	/// <summary>
	/// An unfinished cooldown simply resumes, while a finished one means the stock is stale, so a
	/// new offer is rolled at once.
	/// </summary>
	protected override void StartManager()
	{
		if (!m_refreshVendorCooldown.IsComplete())
		{
			m_refreshVendorCooldown.Start();
		}
		else
		{
			RandomizeNewItem();
		}

		m_refreshVendorCooldown.SetUpdateSecondCallback(UpdateOnSecond);
		m_refreshVendorCooldown.SetUpdateCompleteCallback(UpdateOnComplete);	
	}

	public void VendorPurchase()
	{
		if (m_vendorPurchase != null)
			m_vendorPurchase.Invoke();
	}

	/// <summary>
	/// The pools are built from the previous offer's ids before those lists are cleared and
	/// refilled with the new offer.
	/// </summary>
	public void RandomizeNewItem()
	{
		m_vendorList.Clear();
		
		StaffData[] staffDatas = StaffSettings.Instance.m_staffDatas;
		OrbData[] orbDatas = OrbSettings.Instance.m_orbDatas;

		List<StaffData> staffDatasInList = new List<StaffData>();
		List<OrbData> orbDatasInList = new List<OrbData>();

		for (int i = 0; i < staffDatas.Length; i++)
		{
			if (m_soldStaffIdList.Contains(staffDatas[i].m_id))
				continue;	

			staffDatasInList.Add(staffDatas[i]);
		}

		for (int i = 0; i < orbDatas.Length; i++)
		{
			if (m_soldOrbIdList.Contains(orbDatas[i].m_id))
				continue;

			orbDatasInList.Add(orbDatas[i]);
		}

		m_soldStaffIdList.Clear();
		m_soldOrbIdList.Clear();

		// Range(0, 100) yields 0 to 99 and the test uses <=, so a staff chance of 30 picks staff
		// for 31 of the 100 values. Staff is also never chosen until TutorialManager's
		// m_unlockFirstStaff is set; every other case gives an orb.
		for (int i = 0; i < 3; i++)
		{
			int random = UnityEngine.Random.Range(0, 100);

			if (random <= VendorSettings.Instance.m_staffChance && ManagerBase<TutorialManager>.Instance.m_unlockFirstStaff)
			{
				VendorItemStaff vendorItemStaff = new VendorItemStaff();

				int index = UnityEngine.Random.Range(0, staffDatasInList.Count);
				StaffData staffData = staffDatasInList[index];
				// Removing the picked entry keeps the same staff from filling two slots of one
				// offer.
				staffDatasInList.Remove(staffDatasInList[index]);

				vendorItemStaff.m_staffData = staffData;
				vendorItemStaff.m_price = VendorSettings.Instance.m_staffBaseCost;
				// m_boughtTimes holds the remaining stock: it starts at the max, drops by one on
				// each purchase, and IsOutofStock treats zero or less as sold out.
				vendorItemStaff.m_boughtTimes = VendorSettings.Instance.m_staffMaxStock;

				m_soldStaffIdList.Add(staffData.m_id);
				m_vendorList.Add(vendorItemStaff);
			}
			else
			{
				VendorItemOrb vendorItemOrb = new VendorItemOrb();

				int index = UnityEngine.Random.Range(0, orbDatasInList.Count);
				OrbData orbData = orbDatasInList[index];
				orbDatasInList.Remove(orbDatasInList[index]);

				vendorItemOrb.m_orbData = orbData;
				vendorItemOrb.m_price = VendorSettings.Instance.m_orbBaseCost;
				vendorItemOrb.m_boughtTimes = VendorSettings.Instance.m_orbMaxStock;

				m_soldOrbIdList.Add(orbData.m_id);
				m_vendorList.Add(vendorItemOrb);
			}
		}

		// Restarts the countdown and saves so the new offer survives a restart.
		m_refreshVendorCooldown.Refresh((float)VendorSettings.Instance.m_cooldown);
		ManagerBase<StageManagerUI>.Instance.m_shopUI.m_vendorShopUI.RefreshStoreAnimation();

		SaveSystem.SaveGame(false);
	}

	public bool IsOutofStock(VendorItem item)
	{
		if (item.m_boughtTimes <= 0)
			return true;

		return false;
	}

    /// <summary>
    /// Charges the price as a negative gem amount and reports it as a diamond sink. It then grants
    /// the orb, reduces stock, resets the price and notifies listeners. The popup looks the orb up
    /// by id after it has been granted.
    /// </summary>
    public void BoughtOrbFromVendor(VendorItemOrb item)
    {
        ManagerBase<PlayerManager>.Instance.AddGems(-(int)item.m_price, true);

		ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink,
																	ResourceCurrency.Diamond,
																	item.m_price,
																	item.AnalyticItemType, 
																	item.AnalyticItemId);

		ManagerBase<OrbManager>.Instance.GetSpecificOrb(item.m_orbData);

        item.m_boughtTimes--;
        item.m_price = VendorSettings.Instance.m_orbBaseCost;

        VendorPurchase();

        ManagerBase<StageManagerUI>.Instance.DisplayOrbDiscoverUI(ManagerBase<OrbManager>.Instance.GetOrb(item.Id), StageManagerUI.POP_STYLE.Switch);

		SaveSystem.SaveGame();
	}

	/// <summary>
	/// Same sequence as the orb purchase, except the Staff returned by StaffManager is shown
	/// directly.
	/// </summary>
	public void BoughtStaffFromVendor(VendorItemStaff item)
    {
        ManagerBase<PlayerManager>.Instance.AddGems(-(int)item.m_price, true);

		ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink,
																	ResourceCurrency.Diamond,
																	item.m_price,
																	item.AnalyticItemType, 
																	item.AnalyticItemId);

		Staff staff = ManagerBase<StaffManager>.Instance.GetSpecificStaff(item.m_staffData);

        item.m_boughtTimes--;
        item.m_price = VendorSettings.Instance.m_staffBaseCost;

        VendorPurchase();

        ManagerBase<StageManagerUI>.Instance.DisplayStaffRewardUI(staff, StageManagerUI.POP_STYLE.Switch);

		SaveSystem.SaveGame();
    }

	void UpdateOnSecond()
	{
		if (m_updateOnSecond != null)
		{
			m_updateOnSecond.Invoke();
		}
	}

	/// <summary>
	/// Rolls the new offer before notifying, so listeners see the fresh stock.
	/// </summary>
	void UpdateOnComplete()
	{
		RandomizeNewItem();

		if (m_updateOnComplete != null)
		{
			m_updateOnComplete.Invoke();
		}
	}

	public void OnAppResume()
	{

	}

    public void LoadDefaultData()
    {

    }
    /// <summary>
    /// Each item is stored as type, id and remaining stock. Price is left out because loading
    /// resets it from settings.
    /// </summary>
    public string GetSaveGameData()
    {
        VendorManagerSaveData vendorManagerSaveData = new VendorManagerSaveData();

        for (int i = 0; i < m_vendorList.Count; i++)
        {
            VendorItemSaveData vendorItemSaveData = new VendorItemSaveData();
            if (m_vendorList[i] is VendorItemStaff) vendorItemSaveData.m_itemType = VendorItemSaveData.TYPE.Staff;
            else if(m_vendorList[i] is VendorItemOrb) vendorItemSaveData.m_itemType = VendorItemSaveData.TYPE.Orb;
            vendorItemSaveData.m_itemId = m_vendorList[i].Id;
            vendorItemSaveData.m_boughtTimes = m_vendorList[i].m_boughtTimes;

            vendorManagerSaveData.m_savedVendorItems.Add(vendorItemSaveData);
        }

        for (int i = 0; i < m_soldStaffIdList.Count; i++)
        {
            vendorManagerSaveData.m_soldStaffId.Add(m_soldStaffIdList[i]);
        }

        for (int i = 0; i < m_soldOrbIdList.Count; i++)
        {
            vendorManagerSaveData.m_soldOrbId.Add(m_soldOrbIdList[i]);
        }

        vendorManagerSaveData.m_cdOutTime = m_refreshVendorCooldown.m_completeDateTime;

        return JsonConvert.SerializeObject(vendorManagerSaveData);
    }

    /// <summary>
    /// Items and ids are appended to the current lists rather than replacing them, and ids are
    /// resolved back to data through the settings.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        VendorManagerSaveData vendorManagerSaveData = JsonConvert.DeserializeObject<VendorManagerSaveData>(dataString);


        for (int i = 0; i < vendorManagerSaveData.m_savedVendorItems.Count; i++)
        {
            if (vendorManagerSaveData.m_savedVendorItems[i].m_itemType == VendorItemSaveData.TYPE.Orb)
            {
                VendorItemOrb vendorItem = new VendorItemOrb();
                vendorItem.m_orbData = OrbSettings.Instance.GetOrbData(vendorManagerSaveData.m_savedVendorItems[i].m_itemId);
                vendorItem.m_boughtTimes = vendorManagerSaveData.m_savedVendorItems[i].m_boughtTimes;
                vendorItem.m_price = VendorSettings.Instance.m_orbBaseCost;

                m_vendorList.Add(vendorItem);
            }
            else if (vendorManagerSaveData.m_savedVendorItems[i].m_itemType == VendorItemSaveData.TYPE.Staff)
            {
                VendorItemStaff vendorItem = new VendorItemStaff();
                vendorItem.m_staffData = StaffSettings.Instance.GetStaffData(vendorManagerSaveData.m_savedVendorItems[i].m_itemId);

                // Saves older than version 16 may hold more than one unit of staff stock; such a
                // value is capped at 1, so a saved 3 loads as 1.
                if (versionNumber < 16 && vendorManagerSaveData.m_savedVendorItems[i].m_boughtTimes > 1)
                {
                    vendorManagerSaveData.m_savedVendorItems[i].m_boughtTimes = 1;
                }

                vendorItem.m_boughtTimes = vendorManagerSaveData.m_savedVendorItems[i].m_boughtTimes;
                vendorItem.m_price = VendorSettings.Instance.m_staffBaseCost;

                m_vendorList.Add(vendorItem);
            }
        }

        for (int i = 0; i < vendorManagerSaveData.m_soldStaffId.Count; i++)
        {
            m_soldStaffIdList.Add(vendorManagerSaveData.m_soldStaffId[i]);
        }

        for (int i = 0; i < vendorManagerSaveData.m_soldOrbId.Count; i++)
        {
            m_soldOrbIdList.Add(vendorManagerSaveData.m_soldOrbId[i]);
        }

        m_refreshVendorCooldown.LoadOutTime(vendorManagerSaveData.m_cdOutTime);
    }
}

/// <summary>
/// Price and remaining stock use ObscuredInt, and subclasses derive Id, Name and icon from their
/// data.
/// </summary>
public class VendorItem
{
	public ObscuredInt m_price;
	public ObscuredInt m_boughtTimes;

	public virtual int Id { get; set; }
	public virtual string Name { get; set; }
	public virtual string SpriteIconName { get; set; }

    /// <summary>
    /// Every vendor purchase reports this same type; AnalyticItemId tells staff from orb.
    /// </summary>
    public string AnalyticItemType
    {
        get
        {
            return "Vendor";
        }
    }
    public virtual string AnalyticItemId { get; set; }

}

public class VendorItemStaff : VendorItem
{
	public StaffData m_staffData;

	public override int Id { get { return m_staffData.m_id; } }
	public override string Name { get { return m_staffData.Name; } }
	public override string SpriteIconName { get { return m_staffData.m_icon.SpriteName; } }

    public override string AnalyticItemId
    {
        get
        {
            return "VendorStaff";
        }
    }
}

public class VendorItemOrb : VendorItem
{
	public OrbData m_orbData;

	public override int Id { get { return m_orbData.m_id; } }
	public override string Name { get { return m_orbData.Name; } }
	public override string SpriteIconName { get { return m_orbData.m_icon.SpriteName; } }

    public override string AnalyticItemId
    {
        get
        {
            return "VendorLightStone";
        }
    }
}
