/*
 * Manages chest rewards and the two countdowns around the daily chest: the daily chest timer and a
 * cooldown between ad views that each take time off that timer. OnGameStart resumes whichever
 * timer is still running. ClaimDailyChest restarts the daily timer, refills the ad allowance and
 * then rolls the rewards through PurchaseChest. DecreaseDailyChestDuration spends one ad view to
 * shorten the daily timer. The timers' completion times and the remaining ad views are saved as
 * JSON and restored through the save system under one key.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChestManager : ManagerBase<ChestManager>, ISaveGameDataHandler
{
    public TimerCooldown m_dailyChestCooldown;

    public TimerCooldown m_watchAdCooldown;

    public Callback m_watchAdCooldownComplete;

    public const float DAILY_CHEST_TIMER_REDUCTION = 3600f;

    public const float AD_COOLDOWN = 1800f;

    public const int AD_LIMIT = 7;

    public ObscuredInt m_watchAdCount;

    /// <summary>
    /// True only while ad views remain and the daily chest is still counting down, since shortening
    /// a finished timer would gain nothing.
    /// </summary>
    public bool IsWatchAdAvailable
    {
        get { return m_watchAdCount > 0 && !m_dailyChestCooldown.IsComplete(); }
    }

    protected override void InitManager()
    {
        m_dailyChestCooldown = new TimerCooldown(true, true);

        m_watchAdCooldown = new TimerCooldown(true, true);

        SaveSystem.RegisterSaveKey("CHEST_KEY", Instance);
    }

    protected override void StartManager()
    {
    }

    public void OnGameStart()
    {
        // A countdown saved from an earlier session keeps running; if it has already ended, the
        // shop's chest tab is flagged instead.
        if (!m_dailyChestCooldown.IsComplete())
        {
            m_dailyChestCooldown.Start();
        }
        else
        {
            StageManagerUI.Instance.m_shopUI.ToggleReminder(ShopUI.TAB_TYPE.Chest);
        }

        // The callback is attached before the timer starts, so it is in place for any completion
        // from this point on.
        m_watchAdCooldown.SetUpdateCompleteCallback(OnCompleteWatchAdCooldown);

        if (!m_watchAdCooldown.IsComplete())
        {
            m_watchAdCooldown.Start();
        }
    }

    /// <summary>
    /// Rolls staff and orbs into parallel lists, where each count entry belongs to the object at
    /// the same index. For example, drawing A, B, A gives [A, B] with counts [2, 1]. Staff can be
    /// skipped for a daily chest, but orbs are always rolled, and the statistics are updated once
    /// per call either way.
    /// </summary>
    public ChestPurchaseResult PurchaseChest(ChestShopItem chestItem)
    {
        var result = new ChestPurchaseResult();

        bool isChestReward = false;
        if (chestItem.itemType == ShopItem.ItemType.DailyChest)
        {
            // Random.Range on ints leaves out the upper bound, so chance is 0 to 99 and the test
            // passes for 51 of the 100 values.
            int chance = Random.Range(0, 100);
            if (chance <= 50)
            {
                if (TutorialManager.Instance.m_unlockFirstChest)
                {
                    isChestReward = true;
                }
            }
        }
        else
        {
            isChestReward = true;
        }

        if (isChestReward)
        {
            //unlock first staff
            var isFirstStaff = !TutorialManager.Instance.m_unlockFirstStaff;
            // If more than one of staff 1 is already owned, the guaranteed first-staff grant is
            // skipped.
            if (StaffManager.Instance.GetStaff(1).m_staffCount > 1)
            {
                isFirstStaff = false;
            }

            //rare staff
            var staffQuantity = chestItem.m_staffQuantity;
            for (int i = 0; i < staffQuantity; i++)
            {
                Staff staff = null;
                //duplicate
                if (result.m_staffList.Count >= 5)
                {
                    var duplicateIndex = Random.Range(0, result.m_staffList.Count);
                    staff = StaffManager.Instance.GetSpecificStaff(result.m_staffList[duplicateIndex].m_data);
                }
                else
                {
                    if (isFirstStaff)
                    {
                        // The first staff granted through the tutorial is always staff data 1, and
                        // it is given once per call.
                        staff = StaffManager.Instance.GetSpecificStaff(StaffSettings.Instance.GetStaffData(1));
                        isFirstStaff = false;
                    }
                    else
                    {
                        staff = StaffManager.Instance.GetNewStaff();
                    }
                }

                if (!result.m_staffList.Contains(staff))
                {
                    result.m_staffList.Add(staff);
                    result.m_staffCountList.Add(1);
                }
                else
                {
                    for (int j = 0; j < result.m_staffList.Count; j++)
                    {
                        if (result.m_staffList[j] == staff)
                        {
                            result.m_staffCountList[j] = result.m_staffCountList[j] + 1;
                            break;
                        }
                    }
                }
            }
        }

        //rare orb
        var orbQuantity = chestItem.m_orbQuantity;
        for (int i = 0; i < orbQuantity; i++)
        {
            Orb orb = null;
            // Orbs use the same repeat rule as staff, but only after ten entries have been
            // collected.
            if (result.m_orbList.Count >= 10)
            {
                //duplicate
                var duplicateIndex = Random.Range(0, result.m_orbList.Count);
                orb = OrbManager.Instance.GetSpecificOrb(result.m_orbList[duplicateIndex].m_data);
            }
            else if (!TutorialManager.Instance.m_unlockFirstChest && OrbManager.Instance.GetOrb(1).m_orbCount == 0)
            {
                orb = OrbManager.Instance.GetSpecificOrb(OrbSettings.Instance.GetOrbData(1));
            }
            else
            {
                orb = OrbManager.Instance.GetNewOrb();
            }

            if (!result.m_orbList.Contains(orb))
            {
                result.m_orbList.Add(orb);
                result.m_orbCountList.Add(1);
            }
            else
            {
                for (int j = 0; j < result.m_orbList.Count; j++)
                {
                    if (result.m_orbList[j] == orb)
                    {
                        result.m_orbCountList[j] = result.m_orbCountList[j] + 1;
                        break;
                    }
                }
            }
        }
        
        //add count
        StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedChestOpened, 1);
        AvatarMissionManager.Instance.CheckProgress(DRESS_MISSION_TYPE.OpenChests, 1);

        return result;
    }

    public bool IsReadyToClaim()
    {
        return m_dailyChestCooldown.IsComplete();
    }

    /// <summary>
    /// The timer is reset before the item's cooldown is applied and started again. The ad allowance
    /// refills to AD_LIMIT, so seven ad views can shorten each new countdown.
    /// </summary>
    public ChestPurchaseResult ClaimDailyChest(ChestDailyShopItem chestItem)
    {
        m_dailyChestCooldown.Reset();
        m_dailyChestCooldown.SetOutTime(chestItem.m_timeCooldown);
        m_dailyChestCooldown.Start();

        m_watchAdCount = AD_LIMIT;

        return PurchaseChest(chestItem);
    }

    public void SetAdCooldown()
    {
        // This follows the same reset, set, start order as the daily timer, using the fixed
        // AD_COOLDOWN length.
        m_watchAdCooldown.Reset();
        m_watchAdCooldown.SetOutTime(AD_COOLDOWN);
        m_watchAdCooldown.Start();
    }

    public bool IsAdReady()
    {
        return m_watchAdCooldown.IsComplete();
    }

    private void OnCompleteWatchAdCooldown()
    {
        if (m_watchAdCooldownComplete != null)
        {
            m_watchAdCooldownComplete();
        }
    }

    /// <summary>
    /// Each call takes DAILY_CHEST_TIMER_REDUCTION off the daily timer and uses up one ad view. The
    /// count is clamped so it never goes below zero, for example 0 becomes -1 and then 0 again.
    /// </summary>
    public void DecreaseDailyChestDuration()
    {
        m_dailyChestCooldown.DecreaseDuration(DAILY_CHEST_TIMER_REDUCTION);

        m_watchAdCount--;

        if (m_watchAdCount < 0)
        {
            m_watchAdCount = 0;
        }
    }

    public void CheatResetDailyChest()
    {
        m_dailyChestCooldown.Reset();
        m_dailyChestCooldown.SetOutTime(10);
        m_dailyChestCooldown.Start();
    }

    public void LoadDefaultData()
    {
        m_watchAdCount = AD_LIMIT;
    }

    public string GetSaveGameData()
    {
        ChestManagerSaveData data = new ChestManagerSaveData();
        // Only the completion times are stored, so LoadOutTime can rebuild how much time is left
        // after a restart.
        data.m_dailyChestOutTime = m_dailyChestCooldown.m_completeDateTime;
        data.m_watchAdOutTime = m_watchAdCooldown.m_completeDateTime;
        data.m_watchAdCount = m_watchAdCount;

        return JsonConvert.SerializeObject(data);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        ChestManagerSaveData data = JsonConvert.DeserializeObject<ChestManagerSaveData>(dataString);

        m_dailyChestCooldown.LoadOutTime(data.m_dailyChestOutTime);
        m_watchAdCooldown.LoadOutTime(data.m_watchAdOutTime);

        m_watchAdCount = data.m_watchAdCount;
    }
}

public class ChestPurchaseResult
{
    public List<Staff> m_staffList = new List<Staff>();
    public List<int> m_staffCountList = new List<int>();

    public List<Orb> m_orbList = new List<Orb>();
    public List<int> m_orbCountList = new List<int>();
}
