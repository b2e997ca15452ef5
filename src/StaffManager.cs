/*
 * Owns the game's staff collection. It builds one Staff per configured StaffData at init, then at
 * start copies staffs with a count above zero into an owned list, and it tracks the equipped staff
 * and a premium orb-slot flag. Obtaining a staff either unlocks it or raises its count, then fires
 * the obtained callback and updates statistics and missions. Equipping, upgrading and
 * recalculating fire their callbacks and set the creature manager's flag to recompute stats. Save
 * data is JSON with every staff's id, level and count, the equipped id and the slot flag, matched
 * against the populated list on load.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

public class StaffManager : ManagerBase<StaffManager>, ISaveGameDataHandler
{
	/// <summary>
	/// Every staff built from settings, in settings order; m_ownedStaffsList holds the same
	/// objects, not copies.
	/// </summary>
	public List<Staff> m_allStaffs = new List<Staff>();
	public List<Staff> m_ownedStaffsList = new List<Staff>();
	public Staff m_currEquipStaff;
	public ObscuredBool m_premiumOrbSlotPurchased;

	public Callback<Staff> m_staffObtained;
	public Callback<Staff> m_updateStaffUpgrade;
	public Callback<Staff> m_staffEquip;

    public bool PurchasePremiumOrbSlot
	{
		get
		{
			return m_premiumOrbSlotPurchased;
		}
	}

	public int StaffCount
	{
		get
		{
			return m_ownedStaffsList.Count;
		}
	}
	public int TotalStaffCount
	{
		get
		{
			return m_allStaffs.Count;
		}
	}
	/// <summary>
	/// Compares counts only, so it is true once the owned list is as long as the full list, given
	/// each staff is held once.
	/// </summary>
	public bool AllStaffObtained
	{
		get
		{
			return StaffCount >= TotalStaffCount;
		}
	}

	public bool IsAnyStaffUpgradeable
	{
		get
		{
			for (int i = 0; i < m_ownedStaffsList.Count; i++)
			{
				if (m_ownedStaffsList[i].IsReadyToUpgrade)
				{
					return true;
				}
			}

			return false;
		}
	}

	public bool IsAnyStaffMoreThanLevel1
	{
		get
		{
			for (int i = 0; i < m_ownedStaffsList.Count; i++)
			{
				if(m_ownedStaffsList[i].m_level > 1)
				{
					return true;
				}
			}
            return false;
		}
	}

	/// <summary>
	/// Adds the equipped staff's active multiplier to the passive multiplier of every owned staff,
	/// the equipped one included; active 5 with passives 2 and 3 gives 10. m_currEquipStaff must be
	/// set.
	/// </summary>
	public int TotalDamageMultiplier
	{
		get
		{
			int totalMultiplier = m_currEquipStaff.m_activeDamageMultiplier;

			for(int i = 0; i < m_ownedStaffsList.Count; i++)
			{
				totalMultiplier += m_ownedStaffsList[i].m_passiveDamageMultiplier;
			}

			return totalMultiplier;
		}
	}

	public string TotalDamageMutliplierFormatTxt
	{
		get
		{
			string formatTxt = string.Empty;

			string formatText = Language.Get("stat_11_desc", "Stats");

			// Fills the localized stat text with the total, then the buff-green color code, then
			// the default color code, in that argument order.
			formatTxt = string.Format(formatText, TotalDamageMultiplier, FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen).ToTk2dTextColorCode(), FontColorManager.GetColor(FONT_COLOR_TYPE.Default).ToTk2dTextColorCode());

			return formatTxt;
		}
	}

	protected override void InitManager()
	{
		// Building m_allStaffs here, before StartManager runs LoadStaffs, gives loading and saving
		// the full list to match ids against.
		PopulateAllStaffs();
		SaveSystem.RegisterSaveKey("STAFF_KEY", ManagerBase<StaffManager>.Instance);
	}

	protected override void StartManager()
	{
		LoadStaffs();
	}

	#region Callbacks
	public void StaffObtained(Staff staff)
	{
		if(m_staffObtained != null)
		{
			m_staffObtained(staff);
		}
	}

	public void UpdateStaffUpgrade(Staff staff)
	{
		if(m_updateStaffUpgrade != null)
		{
			m_updateStaffUpgrade(staff);
		}
	}

	public void StaffEquipped(Staff staff)
	{
		if(m_staffEquip != null)
		{
			m_staffEquip(staff);
		}
	}
	#endregion
	
	#region Staff Handlers
	/// <summary>
	/// Returns the first owned staff that is ready to upgrade, in list order, or null when none is.
	/// </summary>
	public Staff GetAnyUpgradeableOwnedStaff()
	{
		for (int i = 0; i < m_ownedStaffsList.Count; i++)
		{
			if (m_ownedStaffsList[i].IsReadyToUpgrade)
			{
				return m_ownedStaffsList[i];
			}
		}

		return null;
	}

	void PopulateAllStaffs()
	{
		StaffData[] staffDataArr = StaffSettings.Instance.m_staffDatas;
		// All staffs share this one new GameObject, whose transform each receives through SetData.
		GameObject go = new GameObject("StaffAbilityContainer");

		for (int i = 0; i < staffDataArr.Length; i++)
		{
			Staff staff = new Staff();

			// Initialize the staff with the staff data
			staff.SetData(staffDataArr[i], go.transform);
			m_allStaffs.Add(staff);
		}
	}

	void LoadStaffs()
	{
		for(int i = 0; i < m_allStaffs.Count; i++)
		{
			// Only staffs with a count above zero are initialized and treated as owned.
			if (m_allStaffs[i].m_staffCount > 0)
			{
				m_allStaffs[i].Init();
				m_ownedStaffsList.Add(m_allStaffs[i]);
			}
		}
	}

	public void InitEquipStaff()
	{
		// Runs Equip on the staff that is already equipped, unequipping and re-equipping it so its
		// sprite, callback and stat flag are applied; m_currEquipStaff must already be set, as by
		// LoadDefaultData or save loading.
		Equip(m_currEquipStaff);

		ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
	}

	// Re-initializes all owned staffs and notifies listeners
	public void RecalculateAllStaffStats()
	{
		// Init reruns on every owned staff, then the equip callback fires with the current staff
		// even though it did not change.
		for (int i = 0; i < m_ownedStaffsList.Count; i++)
		{
			m_ownedStaffsList[i].Init();
		}

		if(m_staffEquip != null)
		{
			m_staffEquip(m_currEquipStaff);
		}

		ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
	}

    /// <summary>
    /// Obtains a random staff
    /// </summary>
    /// <returns>The new staff.</returns>
    public Staff GetNewStaff()
	{
		Staff foundStaff = null;
		// The int overload of Random.Range excludes its upper bound, so with 8 staffs the index is
		// 0 to 7; owned and unowned staffs are equally likely, and an owned pick only raises its
		// count.
		int randomStaffIndex = Random.Range(0, m_allStaffs.Count);
		if(foundStaff == null)
		{
			foundStaff = m_allStaffs[randomStaffIndex];
		}
		if (m_ownedStaffsList.Contains(foundStaff) == false)
		{
			UnlockNewStaff(foundStaff);
		}
		else
		{
			UpdateStaff(foundStaff, 1);
		}
        
        // The callback, statistic and mission progress each advance by one whether the staff was
        // new or a repeat.
        StaffObtained(foundStaff);

		ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedStaffs, 1);

		// Check missions
		ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.GainStaffs, 1);

		return foundStaff;
	}

	// Obtains the staff matching the given data
	public Staff GetSpecificStaff(StaffData staffData)
	{
		Staff foundStaff = null;
		// staffData's id must match a staff in m_allStaffs, because the found staff is used below
		// without a null check.
		for (int i = 0; i < m_allStaffs.Count; i++)
		{
			if (m_allStaffs[i].m_data.m_id == staffData.m_id)
			{
				foundStaff = m_allStaffs[i];
				break;
			}
		}

		if (m_ownedStaffsList.Contains(foundStaff) == false)
		{
			UnlockNewStaff(foundStaff);
		}
		else
		{
			UpdateStaff(foundStaff, 1);
		}

        StaffObtained(foundStaff);

		ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedStaffs, 1);

		// Check missions
		ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.GainStaffs, 1);

		return foundStaff;
	}

    /// <summary>
    /// Returns the staff based of the provided id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Staff GetStaff(int id)
    {
		for(int i = 0; i < m_allStaffs.Count; i++)
		{
			if(m_allStaffs[i].m_data.m_id == id)
			{
				return m_allStaffs[i];
			}
		}

		// Logs and returns null for an unknown id, so callers must handle null.
		Debug.LogWarning("No staff found of id: " + id);
		return null;
    }

	void UnlockNewStaff(Staff newStaff)
	{
		// Adds the staff to the owned list with no duplicate guard; both callers check Contains
		// first.
		m_ownedStaffsList.Add(newStaff);
		newStaff.NewStaff();
	}

	// Levels up the current equipped staff
	public void UpgradeStaff()
	{
		// Level 10 is the cap; at the cap nothing changes and no callback or recalculation runs.
		if(m_currEquipStaff.m_level == 10)
		{
			Debug.LogWarning("Max level of staff is 10");
			return;
		}

		m_currEquipStaff.LevelUp();

		UpdateStaffUpgrade(m_currEquipStaff);

		ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
	}

	// Levels up the Target staff to highest possible level
	public void UpgradeStaff(Staff staff)
	{
		if (staff.m_level == 10)
		{
			Debug.LogWarning("Max level of staff is 10");
			return;
		}

		// Levels up while the staff reports ready and is below 10, so a level 3 staff with enough
		// for four upgrades ends at 7. The counter stops the loop after at most 1001 level-ups if
		// readiness never turns false.
		int i = 1000;
		while (staff.IsReadyToUpgrade && staff.m_level < 10)
		{
			staff.LevelUp();

			i--;
			if(i < 0)
			{
				Debug.LogWarning("[STAFF MANAGER] Breaking infinite loop in staff upgrade function!!!!");
				break;
			}
		}

		// Marks the tutorial's first-staff step done on any call that gets past the cap check.
		if(ManagerBase<TutorialManager>.Instance.m_unlockFirstStaff == false)
		{
			ManagerBase<TutorialManager>.Instance.m_unlockFirstStaff = true;
		}

		UpdateStaffUpgrade(staff);

		ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
	}

	void UpdateStaff(Staff staff, int count)
	{
		staff.AddStaffCount(count);

		ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
	}

	public void Equip(Staff staff)
	{
		// A current staff is required because it is unequipped before the swap; passing the
		// current staff simply re-equips it.
		m_currEquipStaff.UnEquip();
		m_currEquipStaff = staff;
		m_currEquipStaff.Equip();

		// Equip staff on the player
		ManagerBase<PlayerManager>.Instance.m_player.EquipWandSprite(m_currEquipStaff);

		// Callback
		StaffEquipped(m_currEquipStaff);

		// Staff bonus most likely changed, recalculate
		ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
	}

	public void DeactivateStaff()
	{
		// Leaves m_currEquipStaff in place, so Equip or InitEquipStaff can later act on it again.
		m_currEquipStaff.UnEquip();
	}

	public void EquipOrb(Orb orb)
	{
	}

	public void UnEquipOrb(Orb orb)
	{
	}

	#endregion

    public void UnlockIAPSlot()
	{
		// Only the first unlock triggers a recalculation, and repeated calls do nothing.
		if (m_premiumOrbSlotPurchased == false)
		{
			m_premiumOrbSlotPurchased = true;
            ManagerBase<StaffManager>.Instance.RecalculateAllStaffStats();
		}
	}

    public void UnpurchasePremiumItem()
    {
		// Clears the flag without recalculating staff stats.
		m_premiumOrbSlotPurchased = false;
    }

	public void LoadDefaultData()
	{
		// Sets up a fresh game: the first configured staff is owned at level 1 and assigned as
		// equipped directly, without Equip, and the slot is unpurchased. At least one staff must
		// exist in m_allStaffs.
		Staff defaultStaff = m_allStaffs[0];
		defaultStaff.m_level = 1;
		defaultStaff.m_staffCount = 1;

		m_currEquipStaff = defaultStaff;
        m_premiumOrbSlotPurchased = false;
	}
    #region Save and Load
    public string GetSaveGameData()
    {
        StaffManagerSaveData saveData = new StaffManagerSaveData();

        // Writes every staff, owned or not, and stores the equipped staff by id, so
        // m_currEquipStaff must be set.
        for (int i = 0; i < m_allStaffs.Count; i++)
        {
            StaffSaveData staffSaveData = new StaffSaveData();
            staffSaveData.m_id = m_allStaffs[i].m_data.m_id;
            staffSaveData.m_level = m_allStaffs[i].m_level;
            staffSaveData.m_staffCount = m_allStaffs[i].m_staffCount;
            saveData.m_staffList.Add(staffSaveData);

        }

        saveData.m_premiumOrbSlotPurchased = m_premiumOrbSlotPurchased;
        saveData.m_equipId = m_currEquipStaff.m_data.m_id;

        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        StaffManagerSaveData saveData = JsonConvert.DeserializeObject<StaffManagerSaveData>(dataString);

        // Each configured staff takes the level and count saved under its id. Staffs absent from
        // the save reset to level 0 and count 0, and saved ids with no configured staff are
        // ignored. m_currEquipStaff changes only when the saved equipped id matches a saved staff;
        // otherwise it keeps its earlier value.
        for (int i = 0; i < m_allStaffs.Count; i++)
        {
            //staff saved boolean check
            bool isStaffSaved = false;
            for(int j=0;j<saveData.m_staffList.Count;j++)
            {
                if(m_allStaffs[i].m_data.m_id == saveData.m_staffList[j].m_id)
                {
                    m_allStaffs[i].m_level = saveData.m_staffList[j].m_level;
                    m_allStaffs[i].m_staffCount = saveData.m_staffList[j].m_staffCount;

                    //set current equip staff
                    if (m_allStaffs[i].m_data.m_id == saveData.m_equipId)
                        m_currEquipStaff = m_allStaffs[i];

                    //set boolean for staff saved
                    isStaffSaved = true;
                    break;
                }
            }

            //if staff not saved
            if(!isStaffSaved)
            {
                m_allStaffs[i].m_level = 0;
                m_allStaffs[i].m_staffCount = 0;
            }
        }

        m_premiumOrbSlotPurchased = saveData.m_premiumOrbSlotPurchased;
    }
    #endregion
}
