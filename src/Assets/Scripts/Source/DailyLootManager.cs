/*
 * Runs a daily grid of 30 shuffled reward slots that the player opens one at a time. When online,
 * Update switches to NormalClaim once the next claim time is reached. A normal claim grants one
 * slot and then offers a random unclaimed slot in AdClaim, and the ad claim leads to NoClaim until
 * the next day. ChestClaim takes over once every slot is open, and ClaimChest grants a chest and
 * rebuilds the grid. Every state change fires m_onUpdateUI, which refreshes the reward button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class DailyLootManager : ManagerBase<DailyLootManager>, ISaveGameDataHandler
{
    public const int TOTAL_LOOT_DISPLAY = 30;
    
    /// <summary>
    /// The five counts must add up to TOTAL_LOOT_DISPLAY (12 + 9 + 2 + 5 + 2 = 30), because
    /// GenerateLoots draws exactly that many items from the pool.
    /// </summary>
    private const int COUNT_GEM_1 = 12;
    private const int COUNT_GEM_2 = 9;
    private const int COUNT_GEM_3 = 2;
    private const int COUNT_ORB = 5;
    private const int COUNT_STAFF = 2;

    public enum STATE
    {
        NormalClaim,
        AdClaim,
        NoClaim,
        ChestClaim
    }

    public tk2dSpriteData m_bottleCloseSpriteData;
    public tk2dSpriteData m_bottleOpenSpriteData;
    public tk2dSpriteData[] m_lumiSpriteData;
    public Color[] m_lumiColors;
    public List<DailyLoot> m_lootList = new List<DailyLoot>();
    public DailyLoot m_freeDailyLoot = null;
    public STATE m_currState;
    public DateTime m_nextDailyClaimTime;
    /// <summary>
    /// True while the ad slot may still be offered this day. A normal claim sets it and the ad
    /// claim clears it.
    /// </summary>
    public bool m_freeLootAvailable = true;
    /// <summary>
    /// True only while GetNextClaimTime waits for server time.
    /// </summary>
    public bool m_gettingServerTime = false;

    public event Action m_onUpdateUI;

    /// <summary>
    /// Unlocked by any prestige level or by reaching the configured stage, the same rule that
    /// CanReveal and PopUpOnGameStart apply.
    /// </summary>
    public bool UnlockSettingsMenuBtn { get { return (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || (ManagerBase<PlayerManager>.Instance.Stage >= FormulaSettings.Instance.m_gameVars.m_dailyLootStageRequirement); } }
    public int OpenLootCount
    {
        get
        {
            int openCount = 0;
            for (int i = 0; i < m_lootList.Count; i++)
            {
                if (m_lootList[i].m_claimed == true)
                    openCount++;
            }
            return openCount;
        }
    }

    public bool IsClaimAll { get { if (OpenLootCount >= TOTAL_LOOT_DISPLAY) return true; else return false; } }
    /// <summary>
    /// Needs both network reachability and a synced server time, since the claim times come from
    /// the time manager.
    /// </summary>
    public bool IsOnline { get { return Application.internetReachability != NetworkReachability.NotReachable && MonoSingleton<TimeManager>.Instance.IsServerTimeSync; } }
    public bool CanReveal
    {
        get
        {
            if (IsOnline == false)
                return false;
            if ((int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel < 1 && ManagerBase<PlayerManager>.Instance.Stage < FormulaSettings.Instance.m_gameVars.m_dailyLootStageRequirement)
                return false;
            if (m_currState == STATE.NoClaim)
                return false;

            return true;
        }
    }

    protected override void InitManager()
    {
        SaveSystem.RegisterSaveKey("DAILY_LOOT_SAVE", this);

        m_onUpdateUI += PopUpDailyRewardButtonUI;
    }

    protected override void StartManager()
    {
        InitLoots();
    }

    private void InitLoots()
    {
        // Restores the state after a load. NormalClaim is never chosen here, and Update moves to
        // it once the claim time has passed. Choosing AdClaim picks the offered slot again at
        // random, replacing any restored m_freeDailyLoot.
        if (IsClaimAll == true)
            SetState(STATE.ChestClaim);
        else if (m_freeDailyLoot != null)
            SetState(STATE.AdClaim);
        else if (m_freeLootAvailable)
            SetState(STATE.AdClaim);
        else
            SetState(STATE.NoClaim);
    }

    private void GenerateLoots()
    {
        ClearAllLoot();

        List<DailyLoot.ITEM_TYPE> newList = new List<DailyLoot.ITEM_TYPE>();

        for (int i = 0; i < COUNT_GEM_1; i++)
            newList.Add(DailyLoot.ITEM_TYPE.Gem1);

        for (int i = 0; i < COUNT_GEM_2; i++)
            newList.Add(DailyLoot.ITEM_TYPE.Gem2);

        for (int i = 0; i < COUNT_GEM_3; i++)
            newList.Add(DailyLoot.ITEM_TYPE.Gem3);

        for (int i = 0; i < COUNT_ORB; i++)
            newList.Add(DailyLoot.ITEM_TYPE.Orb);

        for (int i = 0; i < COUNT_STAFF; i++)
            newList.Add(DailyLoot.ITEM_TYPE.Staff);
        
        // Shuffle List
        int _index = 0;
        // Each position takes a random remaining item, which is then removed from the pool, so all
        // 30 items land once in shuffled order with ids 1 to 30.
        for (int i = 0; i < TOTAL_LOOT_DISPLAY; i++)
        {
            _index = UnityEngine.Random.Range(0, newList.Count);
            DailyLoot _loot = new DailyLoot(i + 1, newList[_index]);
            m_lootList.Add(_loot);
            newList.RemoveAt(_index);
        }       
    }

    private IEnumerator ResetLoots()
    {
        // Waits until the next claim time is set before building and saving the fresh grid.
        yield return StartCoroutine(GetNextClaimTime());        
        GenerateLoots();
        ManagerBase<StageManagerUI>.Instance.m_dailyLootRewardUI.InitLootContent();        
        SaveSystem.SaveGame(false);

        // Whether the ad slot was still open carries over into the new grid.
        if(m_freeLootAvailable)
            SetState(STATE.AdClaim);
        else
            SetState(STATE.NoClaim);
    }

    private void PopUpDailyRewardButtonUI()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayDailyLootRewardButton(CanReveal);
    }

    public void PopUpOnGameStart()
    {
        if(ManagerBase<PlayerManager>.Instance.Stage >= FormulaSettings.Instance.m_gameVars.m_dailyLootStageRequirement || (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0)
        {
            // POP OUT ON STATE
            if (m_currState == STATE.ChestClaim || m_currState == STATE.NormalClaim)
                ManagerBase<StageManagerUI>.Instance.DisplayDailyLootRewardUI(StageManagerUI.POP_STYLE.SwitchKeep);
        }
    }

    public void SetState(STATE state)
    {
        m_currState = state;

        // NormalClaim drops the offered slot and AdClaim picks a new one. The other states leave
        // m_freeDailyLoot as it is.
        if (m_currState == STATE.NormalClaim)
        {
            RemoveFreeLoot();
        }
        else if(m_currState == STATE.AdClaim)
        {
            SelectFreeLoot();
        }

        if (m_onUpdateUI != null)
            m_onUpdateUI();
    }

    public TimeSpan GetTimeLeft()
    {
        // Negative once the claim time has passed.
        TimeSpan timeResult = m_nextDailyClaimTime - MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();

        return timeResult;
    }

    private void RemoveFreeLoot()
    {
        m_freeDailyLoot = null;
    }

    private void SelectFreeLoot()
    {
        List<DailyLoot> temp_list = new List<DailyLoot>();

        for (int i = 0; i < m_lootList.Count; i++)
        {
            if (m_lootList[i].m_claimed == true)
                continue;

            temp_list.Add(m_lootList[i]);
        }

        // Picks evenly among unclaimed slots only, so the offered slot can still be opened.
        int random_int = UnityEngine.Random.Range(0, temp_list.Count);
        m_freeDailyLoot = temp_list[random_int];
    }

    public void ClaimChest()
    {
        // Buys the first chest listed in the shop, then rebuilds the grid in a coroutine.
        ChestPurchaseResult m_chest = ManagerBase<ChestManager>.Instance.PurchaseChest(ManagerBase<ShopManager>.Instance.m_chestItems[0]);
        ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(m_chest, ChestDiscoverUI.CHEST_TYPE.Daily, StageManagerUI.POP_STYLE.Stack, null);
        StartCoroutine(ResetLoots());
    }

    public void ClaimLoot(DailyLoot loot)
    {
        // Only marks the slot as opened; GetReward grants the item and changes the state.
        loot.m_claimed = true;
    }

    public void GetReward(DailyLoot dailyLoot)
    {
        if (dailyLoot.m_itemType == DailyLoot.ITEM_TYPE.Orb)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayOrbDiscoverUI(ManagerBase<OrbManager>.Instance.GetNewOrb(), StageManagerUI.POP_STYLE.Stack, null);
        }
        else if (dailyLoot.m_itemType == DailyLoot.ITEM_TYPE.Staff)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayStaffRewardUI(ManagerBase<StaffManager>.Instance.GetNewStaff(), StageManagerUI.POP_STYLE.Stack, null);
        }
        else if (dailyLoot.m_itemType == DailyLoot.ITEM_TYPE.Gem1)
        {
            // Gem rewards are fixed here: Gem1 gives 5, Gem2 gives 10 and Gem3 gives 50.
            ManagerBase<PlayerManager>.Instance.AddGems(5, true);
            ManagerBase<StageManagerUI>.Instance.DisplayGemDiscoverUI(5, StageManagerUI.POP_STYLE.Stack);
        }
        else if(dailyLoot.m_itemType == DailyLoot.ITEM_TYPE.Gem2)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(10, true);
            ManagerBase<StageManagerUI>.Instance.DisplayGemDiscoverUI(10, StageManagerUI.POP_STYLE.Stack);
        }
        else if (dailyLoot.m_itemType == DailyLoot.ITEM_TYPE.Gem3)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(50, true);
            ManagerBase<StageManagerUI>.Instance.DisplayGemDiscoverUI(50, StageManagerUI.POP_STYLE.Stack);
        }

        // A normal claim makes the ad slot available and sets the next day's claim time, while an
        // ad claim ends the day in NoClaim. Either path goes to ChestClaim once every slot is
        // open.
        if (m_currState == STATE.NormalClaim)
        {
            m_freeLootAvailable = true;
            ManagerBase<AnalyticsManager>.Instance.ClaimDailyLumiBottle();
            if (IsClaimAll == true)
                SetState(STATE.ChestClaim);
            else
            {
                SetState(STATE.AdClaim);
                // If server time is already synced, the coroutine sets the new time before it
                // first yields. If not, Update stays idle, because IsOnline also needs the sync,
                // so the old passed time cannot flip the state back.
                StartCoroutine(GetNextClaimTime());
            }
        }
        else if (m_currState == STATE.AdClaim)
        {
            m_freeLootAvailable = false;
            ManagerBase<AnalyticsManager>.Instance.WatchAdLumiBottle();
            ManagerBase<AnalyticsManager>.Instance.ReportAdsShown(AnalyticsAdsLocation.DailyLumiBottle);
            RemoveFreeLoot();
            if (IsClaimAll == true)
                SetState(STATE.ChestClaim);
            else
                SetState(STATE.NoClaim);
        }
        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.OpenLumiBottle, 1);
        SaveSystem.SaveGame(false);
    }

    private void Update()
    {
        if (IsOnline == false)
            return;

        // The claim time is only watched in AdClaim and NoClaim; in the other two states the game
        // is waiting on the player.
        if (m_currState == STATE.NormalClaim || m_currState == STATE.ChestClaim)
            return;

        // After LoadDefaultData the claim time is still the default DateTime, so this is true on
        // the first online frame and a new save starts in NormalClaim.
        if (MonoSingleton<TimeManager>.Instance.GetLocalTimeZone() >= m_nextDailyClaimTime)
        {
            SetState(STATE.NormalClaim);
        }
    }

    private IEnumerator GetNextClaimTime()
    {
        m_gettingServerTime = true;
        while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            yield return null;

        DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
        // The next claim is the local midnight after the synced time: at 14:30 it becomes 00:00 of
        // the following day.
        m_nextDailyClaimTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);

        m_gettingServerTime = false;
        SaveSystem.SaveGame(false);
    }

    public void HackDailyLootTime()
    {
        // Sets the claim time to now, so the next online Update in AdClaim or NoClaim switches to
        // NormalClaim.
        m_nextDailyClaimTime = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
    }

    private void ClearAllLoot()
    {
        m_lootList.Clear();    
    }

    // --------------------------------------------------------------------------
    // SAVING SECTION
    // --------------------------------------------------------------------------
    public void LoadDefaultData()
    {
        // Only the grid is generated here, and m_nextDailyClaimTime keeps its default.
        GenerateLoots();        
    }

    public string GetSaveGameData()
    {
        DailyLootManagerSaveData saveData = new DailyLootManagerSaveData();
        saveData.m_nextDailyClaimTime = m_nextDailyClaimTime;
        saveData.m_freeLootAvailable = m_freeLootAvailable;

        for (int i = 0; i < m_lootList.Count; i++)
        {
            DailyLootSaveData _loot = new DailyLootSaveData();
            _loot.m_id = m_lootList[i].m_id;
            _loot.m_itemType = m_lootList[i].m_itemType;
            _loot.m_claimed = m_lootList[i].m_claimed;
            saveData.m_dailyLootSaveList.Add(_loot);
        }
        // The offered slot is saved as its own copy, and loading links it back to the list entry
        // with the same id.
        if (m_freeDailyLoot != null)
        {
            DailyLootSaveData _freeLoot = new DailyLootSaveData();
            _freeLoot.m_id = m_freeDailyLoot.m_id;
            _freeLoot.m_itemType = m_freeDailyLoot.m_itemType;
            _freeLoot.m_claimed = m_freeDailyLoot.m_claimed;
            saveData.m_freeDailyLoot = _freeLoot;
        }

        return Newtonsoft.Json.JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        DailyLootManagerSaveData saveData = Newtonsoft.Json.JsonConvert.DeserializeObject<DailyLootManagerSaveData>(dataString);
        DailyLootSaveData dataHolder = null;

        for (int i = 0; i < saveData.m_dailyLootSaveList.Count; i++)
        {
            dataHolder = saveData.m_dailyLootSaveList[i];

            DailyLoot _loot = new DailyLoot(dataHolder.m_id, dataHolder.m_itemType);
            _loot.m_claimed = dataHolder.m_claimed;

            // Links the rebuilt list object itself rather than a copy, so opening the offered slot
            // also marks it in the grid. Only the first matching id is linked.
            if (saveData.m_freeDailyLoot != null && m_freeDailyLoot == null && saveData.m_freeDailyLoot.m_id == dataHolder.m_id)
                m_freeDailyLoot = _loot;

            m_lootList.Add(_loot);
        }

        m_nextDailyClaimTime = saveData.m_nextDailyClaimTime;
        m_freeLootAvailable = saveData.m_freeLootAvailable;
    }
}
