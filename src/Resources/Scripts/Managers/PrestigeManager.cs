/*
 * Runs the prestige cycle for the player. InitiatePrestige works out the relic payout while
 * progress is still intact, resets the other managers, either clears or re-applies the slot
 * bonuses, saves, and opens the overlay. CompletePrestige later reloads the dependent managers,
 * pays the stored relics and saves again. Between those two calls, bonuses sit in a dictionary
 * keyed by slot 0 to 3. AssigNewPrestigeBonus rolls a tier and then a bonus for a slot, and pushes
 * its buff into GlobalStatsManager. All of this state goes to JSON, and on load it is migrated by
 * version number and repaired if a prestige was in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;

public class PrestigeManager : ManagerBase<PrestigeManager>, ISaveGameDataHandler
{
    public PrestigeSettings prestigeSettings;

    /// <summary>
    /// Player progress copied at InitiatePrestige just before the managers are reset. It is saved
    /// and restored but not otherwise read here.
    /// </summary>
    private ObscuredInt _prestigeProgress;
    /// <summary>
    /// Reroll counters index into the per-tier cost lists in prestigeSettings.
    /// IncreaseRerollCounter clamps each one to the last index of its list, so the final cost
    /// repeats. All four return to 0 when a prestige completes.
    /// </summary>
    private int _firstRerollCounter;
    private int _secondRerollCounter;
    private int _thirdRerollCounter;
    /// <summary>
    /// Counter for slot 0. It reads tier3RerollCost, the same list slot 3 uses, but it counts
    /// separately.
    /// </summary>
    private int _extraRerollCounter;
    private bool _secondSlotUnlocked;
    private bool _thirdSlotUnlocked;
    private bool _isPrestiging;

    /// <summary>
    /// Relic amount computed in InitiatePrestige and added to the player in CompletePrestige. It is
    /// saved and restored, so the pre-reset value survives a reload until it is paid.
    /// </summary>
    public ObscuredInt m_totalRelicGain;

    private DateTime _lastPrestigeTime;

    public DateTime lastPrestigeTime
    {
        get
        {
            return _lastPrestigeTime;
        }
    }

    public Callback<PRESTIGE_TYPE> m_prestigeStart;
    public Callback<PRESTIGE_TYPE> m_prestigeComplete;

    /// <summary>
    /// Set only by PrestigeReadyToRoll, and cleared when a prestige starts and when it completes.
    /// </summary>
    private bool _readyToRoll;
    /// <summary>
    /// Gates slot 0. It is set by UnlockExtraPrestigeSlot and cleared only by UnpurchasePremiumIAP;
    /// prestige resets and LoadDefaultData leave it alone.
    /// </summary>
    private bool _unlockedExtraPrestige;

    /// <summary>
    /// Bonus per slot index: 1 is always usable, 2 and 3 need UnlockSlot, 0 needs the extra-slot
    /// flag. Each value's buffAmount is added to GlobalStatsManager when rolled, so changing this
    /// table without the matching UpdateStats calls puts the stats out of step.
    /// </summary>
    private Dictionary<int, PrestigeBonusData> _curPrestigeBonusDataList =
       new Dictionary<int, PrestigeBonusData>();

    [HideInInspector]
    public bool m_isRecentlyPrestiged;

    public ObscuredInt prestigeProgress
    {
        get
        {
            return _prestigeProgress;
        }
    }
    public PRESTIGE_TYPE CurrentPrestigeType { get; private set; }
    public bool isPrestiging
    {
        get
        {
            return _isPrestiging;
        }
        private set
        {
            _isPrestiging = value;
        }
    }
    public bool readyToRoll { get {return _readyToRoll;}}
    public bool unlockedExtraPrestige { get {return _unlockedExtraPrestige;}}

    /// <summary>
    /// Starts from empty bonuses and zeroed counters, then registers this instance as the save
    /// handler for the prestige bonus key.
    /// </summary>
    protected override void InitManager()
    {
        _readyToRoll = false;
        ResetRerollCount();
        ClearAllCurrentPrestige();

        SaveSystem.RegisterSaveKey("PRESTIGE_BONUS_KEY", Instance);
    }

    /// <summary>
    /// Loading only fills the dictionary and never calls UpdateStats, so the stored buffs are
    /// applied to the global stats here.
    /// </summary>
    protected override void StartManager()
    {
        foreach (var pair in _curPrestigeBonusDataList)
        {
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats
                (pair.Value.prestigeStatType, pair.Value.buffAmount);
        }
    }

	public void PrestigeStart()
	{
		if (m_prestigeStart != null) {
			m_prestigeStart (CurrentPrestigeType);
		}
	}

	public void PrestigeComplete()
	{
		if (m_prestigeComplete != null) {
			m_prestigeComplete (CurrentPrestigeType);
		}
	}

    /// <summary>
    /// Base relics come from auto-creature levels, player progress and artifact count. The reward
    /// for the current reward level is added if its stage has been reached, and the total is then
    /// scaled by the percentage bonus and truncated. Example: base 100 plus reward 20 with a 25
    /// percent bonus gives (int)(120 * 1.25) = 150.
    /// </summary>
    public int GetTotalRelicGain()
    {
        int prestigeProgress = (int) ManagerBase<PlayerManager>.Instance.m_progress;

        int totalRelicAmount = CalculationSystem.CalculateTotalRelicsAmount
            (ManagerBase<CreatureManager>.Instance.GetAutoCreatureTotalLevels(),
            prestigeProgress, ManagerBase<ArtifactManager>.Instance.ArtifactsCount);

        if(ManagerBase<PrestigeManager>.Instance.IsCompletePrestigeRewardMission())
        {
            int prestigeReward = CalculationSystem.GetPrestigeRewardRelic(
                (int) ManagerBase<PlayerManager>.Instance.m_prestigeRewardLevel);

            totalRelicAmount += prestigeReward;
        }

        totalRelicAmount = (int) (totalRelicAmount *
            (1f + ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusExtraAeroliteAfterLightUp / 100f));
        
        return totalRelicAmount;
    }

    /// <summary>
    /// Order matters here. The relic gain, the reward-level check and the progress snapshot are all
    /// taken before PrestigeReset, so they read the pre-reset values. The reward level is raised
    /// only after the gain already includes the current level's reward.
    /// </summary>
    public void InitiatePrestige(PRESTIGE_TYPE prestigeType)
    {
		CurrentPrestigeType = prestigeType;

        // A normal prestige drops the purchased slot 2 and 3 unlocks up front. A super prestige
        // keeps them until CompletePrestige.
        if (prestigeType == PRESTIGE_TYPE.NormalPrestige)
        {
            ResetUnlockedSlot();
        }

        _readyToRoll = false;

        m_totalRelicGain = GetTotalRelicGain();

        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(
            StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges, 1);
        
        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(
            StatisticsManager.AllTimeStatisticsType.AccumulatedAerolite, m_totalRelicGain);

        isPrestiging = true;

        if (IsCompletePrestigeRewardMission())
        {
            ManagerBase<PlayerManager>.Instance.m_prestigeRewardLevel++;
        }

        _prestigeProgress = ManagerBase<PlayerManager>.Instance.m_progress;
        PrestigeReset(prestigeType);

        // A normal prestige discards every bonus. A super prestige keeps them, and because
        // PrestigeReset has just reset the global stats, their buffs are added back.
        if (prestigeType == PRESTIGE_TYPE.NormalPrestige)
        {
            ClearAllCurrentPrestige();
        }
        else
        {
            UpdateOldPrestigeBonusStats();
        }

        SaveSystem.SaveGame();

        ManagerBase<StageManagerUI>.Instance.DisplayPrestigeOverlay(
            true, StageManagerUI.POP_STYLE.Stack);

		PrestigeStart ();
    }

    /// <summary>
    /// Finishes whichever prestige type InitiatePrestige stored. It reloads the dependent managers,
    /// resets the reroll costs and slot unlocks for the next run, pays m_totalRelicGain, reports
    /// mission progress, stamps the server time and saves.
    /// </summary>
    public void CompletePrestige()
    {
        _readyToRoll = false;
        isPrestiging = false;
        m_isRecentlyPrestiged = true;

		ManagerBase<TutorialManager>.Instance.m_introGuildLightSeed = true;

        ManagerBase<ArtifactManager>.Instance.ReloadArtifacts();
        ManagerBase<PetManager>.Instance.ReloadPetStats();
        ManagerBase<OrbManager>.Instance.ReloadOrb();
        ManagerBase<AvatarManager>.Instance.ReloadAvatarStats();

        ResetRerollCount();
        // Runs for both types, so slot 2 and 3 unlocks last for a single prestige.
        ResetUnlockedSlot();

        // Normal prestige adjusts the starting level and rebuilds the environment; super prestige
        // goes through the stage manager's own reset. Each type reports its own analytics event.
        if (CurrentPrestigeType == PRESTIGE_TYPE.NormalPrestige)
        {
            ManagerBase<PlayerManager>.Instance.AdjustStartingLevel();

            ManagerBase<StageManager>.Instance.ResetGamePlayEnvironment();

            ManagerBase<AnalyticsManager>.Instance.ReportLightUp();
        }
        else
        {
            ManagerBase<StageManager>.Instance.PrestigeReset();

            ManagerBase<AnalyticsManager>.Instance.ReportSuperLightUp();
        }

        //init staff
        ManagerBase<StaffManager>.Instance.InitEquipStaff();

        //init creatures
        ManagerBase<CreatureManager>.Instance.LoadCreatures();
        ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;

        ManagerBase<StageManagerUI>.Instance.m_playerSkilDetailUI.RefreshBuffPanel();

        //load stage indicator
        ManagerBase<StageManagerUI>.Instance.ResetStageIndicator();

        ManagerBase<PlayerManager>.Instance.AddRelic(m_totalRelicGain);

        // Mission progress receives the number of slots that currently hold a bonus, not a count
        // of 1.
        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(
            DRESS_MISSION_TYPE.ReceiveBlessing, _curPrestigeBonusDataList.Count);

        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(
            DRESS_MISSION_TYPE.LightupTimes, 1);

        _lastPrestigeTime = TimeManager.Instance.ServerUtcTime;

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Converts the player's progress to a stage and compares it with the stage required for the
    /// current reward level. Reaching the stage exactly counts as complete.
    /// </summary>
    public bool IsCompletePrestigeRewardMission()
    {
        int requiredStage = CalculationSystem.GetPrestigeRewardStage(
            (int) ManagerBase<PlayerManager>.Instance.m_prestigeRewardLevel);

        int currentStage = CalculationSystem.GetLevelFromProgress((int)
            ManagerBase<PlayerManager>.Instance.m_progress);

        return currentStage >= requiredStage;
    }

    /// <summary>
    /// Returns a new array of the bonuses in dictionary enumeration order; the slot keys are not
    /// included.
    /// </summary>
    public PrestigeBonusData[] GetPrestigeBonusDataArray()
    {
        var dataList = new List<PrestigeBonusData>();

        foreach (var pair in _curPrestigeBonusDataList)
        {
            dataList.Add(pair.Value);
        }

        return dataList.ToArray();
    }

    public void DisplayLoadedPrestigeScene()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayPrestigeOverlay(
            false, StageManagerUI.POP_STYLE.Stack);
    }

    /// <summary>
    /// Slot 0 and slot 3 both step through tier3RerollCost, and slot 1 and slot 2 use the tier 1
    /// and tier 2 lists. Example: with three costs the counter goes 0, 1, 2, 2, so later rerolls
    /// keep charging the last cost. Other indexes are ignored.
    /// </summary>
    public void IncreaseRerollCounter(int index)
    {
        if (index == 0)
        {
            _extraRerollCounter++;
            if (_extraRerollCounter >= prestigeSettings.tier3RerollCost.Count)
            {
                _extraRerollCounter = prestigeSettings.tier3RerollCost.Count - 1;
            }
        }
        else if (index == 1)
        {
            _firstRerollCounter++;
            if (_firstRerollCounter >= prestigeSettings.tier1RerollCost.Count)
            {
                _firstRerollCounter = prestigeSettings.tier1RerollCost.Count - 1;
            }
        }
        else if (index == 2)
        {
            _secondRerollCounter++;
            if (_secondRerollCounter >= prestigeSettings.tier2RerollCost.Count)
            {
                _secondRerollCounter = prestigeSettings.tier2RerollCost.Count - 1;
            }
        }
        else if (index == 3)
        {
            _thirdRerollCounter++;
            if (_thirdRerollCounter >= prestigeSettings.tier3RerollCost.Count)
            {
                _thirdRerollCounter = prestigeSettings.tier3RerollCost.Count - 1;
            }
        }
    }

    /// <summary>
    /// Slots 0 and 1 have no unlock cost, and any index other than 2 or 3 also returns 0.
    /// </summary>
    public int GetUnlockCost(int index)
    {
        if (index == 0 || index == 1)
        return 0;

        else if (index == 2)
        return prestigeSettings.tier2UnlockCost;

        else if (index == 3)
        return prestigeSettings.tier3UnlockCost;

        return 0;
    }

    /// <summary>
    /// Reads the cost at the slot's current counter, using the same list mapping as
    /// IncreaseRerollCounter. Indexes outside 0 to 3 return 0.
    /// </summary>
    public int GetRerollCost(int index)
    {
        if (index == 0)
        return prestigeSettings.tier3RerollCost[_extraRerollCounter];

        else if (index == 1)
        return prestigeSettings.tier1RerollCost[_firstRerollCounter];

        else if (index == 2)
        return prestigeSettings.tier2RerollCost[_secondRerollCounter];

        else if (index == 3)
        return prestigeSettings.tier3RerollCost[_thirdRerollCounter];

        return 0;
    }

    private void ClearAllCurrentPrestige()
    {
        _curPrestigeBonusDataList.Clear();
    }

    private void ResetRerollCount()
    {
        _firstRerollCounter  = 0;
        _secondRerollCounter = 0;
        _thirdRerollCounter  = 0;
        _extraRerollCounter  = 0;
    }

    /// <summary>
    /// Shows the overlay panel for a slot without rolling anything: a locked panel if the slot is
    /// not unlocked or holds no bonus, otherwise the stored bonus. Slot 0 shows nothing while the
    /// extra slot is locked.
    /// </summary>
    public void GetOldPrestigeBonus(int index)
    {
        if (index == 0 && !_unlockedExtraPrestige)
        {
            return;
        }
        if (index == 2 && !_secondSlotUnlocked)
        {
            ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay
                .RevealLockedPanel(index);
        }
        else if (index == 3 && !_thirdSlotUnlocked)
        {
            ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay
                .RevealLockedPanel(index);
        }
        else
        {
            if (_curPrestigeBonusDataList.ContainsKey(index))
            {
                ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay
                    .RevealNewPrestigeBonus(index, _curPrestigeBonusDataList[index]);
            }
            else 
            {
                ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay
                    .RevealLockedPanel(index);
            }
        }
    }

    /// <summary>
    /// Adds every stored buff to the global stats again; InitiatePrestige calls this after a super
    /// prestige has reset them.
    /// </summary>
    private void UpdateOldPrestigeBonusStats()
    {
        foreach (var pair in _curPrestigeBonusDataList)
        {
            var data = pair.Value;
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats
                (data.prestigeStatType, data.buffAmount);
        }
    }

    /// <summary>
    /// Rolls a bonus for one slot and applies it. On an empty slot, a unique bonus whose stat
    /// already sits in any slot is redrawn from the same tier. On a filled slot, the old buff is
    /// first removed from the global stats. The draw then repeats while the bonus is a unique
    /// duplicate or the same bonus as before. AlreadyHaveStatBuff also sees the slot's own current
    /// entry.
    /// </summary>
    public void AssigNewPrestigeBonus(int index)
    {
        var tier = GetRandomTier(index);
        var newBonusData = RandomNewBonusFromTier(tier);

        var dataToStore = new PrestigeBonusData(newBonusData);

        if (!_curPrestigeBonusDataList.ContainsKey(index))
        {
            if (newBonusData.isUnique && AlreadyHaveStatBuff(newBonusData))
            {
                while (AlreadyHaveStatBuff(newBonusData) && newBonusData.isUnique)
                {
                    newBonusData = RandomNewBonusFromTier(tier);
                }
                dataToStore = new PrestigeBonusData(newBonusData);
            }

            // Random.Range with ints excludes its maximum, so the +1 makes maxModifier reachable.
            // Example: min 5 and max 10 yields 5 to 10.
            dataToStore.buffAmount = UnityEngine.Random.Range(
                dataToStore.minModifier, dataToStore.maxModifier + 1);
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats
                (dataToStore.prestigeStatType, dataToStore.buffAmount);
            _curPrestigeBonusDataList.Add(index, dataToStore);
        }
        else
        {
            var curData = _curPrestigeBonusDataList[index];
            // return the current buff amount back
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(
                curData.prestigeStatType, -curData.buffAmount);

            Debug.Log("New Bonus : " + newBonusData.prestigeStatType);
            // checking for re-roll same bonus
            if ((newBonusData.isUnique && AlreadyHaveStatBuff(newBonusData))
            || curData.IsSameBonus(newBonusData))
            {
                while (
                    (AlreadyHaveStatBuff(newBonusData) && newBonusData.isUnique)
                    || (curData.IsSameBonus(newBonusData))
                    )
                {
                    newBonusData = RandomNewBonusFromTier(tier);
                }
                dataToStore = new PrestigeBonusData(newBonusData);
            }

            dataToStore.buffAmount = UnityEngine.Random.Range(
                dataToStore.minModifier, dataToStore.maxModifier + 1);
            // update the new buff amount
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(
                dataToStore.prestigeStatType, dataToStore.buffAmount);

            _curPrestigeBonusDataList[index] = dataToStore;
        }

        ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay
            .RevealNewPrestigeBonus(index, dataToStore);

        // Saves right after the roll only while this tutorial flag is set; otherwise the result is
        // saved by a later SaveGame call.
        if (ManagerBase<TutorialManager>.Instance.m_firstLightUpBuffs)
        {
            SaveSystem.SaveGame();
        }
    }

    /// <summary>
    /// Draws 0 to 100 inclusive and walks the slot's cumulative tier chances. Example: chances 60,
    /// 30, 10 map 0–59 to tier 1, 60–89 to tier 2 and 90–100 to tier 3, since 100 fails every test
    /// and falls through to 3. Slots 0 and 3 share tier3Chances, and an unknown index gets tier 3.
    /// </summary>
    private int GetRandomTier(int index)
    {
        int randomChance = UnityEngine.Random.Range(0, 101);

        if (index == 1)
        {
            if (randomChance < prestigeSettings.tier1Chances[0])
            {
                return 1;
            }
            else if (randomChance < prestigeSettings.tier1Chances[0] +
                prestigeSettings.tier1Chances[1])
            {
                return 2;
            }
            else if (randomChance < prestigeSettings.tier1Chances[0] +
                prestigeSettings.tier1Chances[1] +
                prestigeSettings.tier1Chances[2])
            {
                return 3;
            }
            return 3;
        }
        else if (index == 2)
        {
            if (randomChance < prestigeSettings.tier2Chances[0])
            {
                return 1;
            }
            else if (randomChance < prestigeSettings.tier2Chances[0] +
                prestigeSettings.tier2Chances[1])
            {
                return 2;
            }
            else if (randomChance < prestigeSettings.tier2Chances[0] +
                prestigeSettings.tier2Chances[1] +
                prestigeSettings.tier2Chances[2])
            {
                return 3;
            }
            return 3;
        }
        else if (index == 0 || index == 3)
        {
            if (randomChance < prestigeSettings.tier3Chances[0])
            {
                return 1;
            }
            else if (randomChance < prestigeSettings.tier3Chances[0] +
                prestigeSettings.tier3Chances[1])
            {
                return 2;
            }
            else if (randomChance < prestigeSettings.tier3Chances[0] +
                prestigeSettings.tier3Chances[1] +
                prestigeSettings.tier3Chances[2])
            {
                return 3;
            }
            return 3;
        }
        return 3;
    }

    /// <summary>
    /// Picks uniformly from the tier's bonus list. Any tier other than 1 or 2 uses the tier 3 list.
    /// </summary>
    private PrestigeBonusData RandomNewBonusFromTier(int tierIndex)
    {
        int randomIndex = 0;

        if (tierIndex == 1)
        {
            randomIndex = UnityEngine.Random.Range(0, prestigeSettings.tier1BonusList.Count);
            return prestigeSettings.tier1BonusList[randomIndex].prestigeBonusData;
        }
        else if (tierIndex == 2)
        {
            randomIndex = UnityEngine.Random.Range(0, prestigeSettings.tier2BonusList.Count);
            return prestigeSettings.tier2BonusList[randomIndex].prestigeBonusData;
        }
        else if (tierIndex == 3)
        {
            randomIndex = UnityEngine.Random.Range(0, prestigeSettings.tier3BonusList.Count);
            return prestigeSettings.tier3BonusList[randomIndex].prestigeBonusData;
        }

        randomIndex = UnityEngine.Random.Range(0, prestigeSettings.tier3BonusList.Count);
        return prestigeSettings.tier3BonusList[randomIndex].prestigeBonusData;
    }

    /// <summary>
    /// Only slots 2 and 3 have unlock flags; other indexes are ignored.
    /// </summary>
    public void UnlockSlot(int index)
    {
        if (index == 2)
        {
            _secondSlotUnlocked = true;
        }
        else if (index == 3)
        {
            _thirdSlotUnlocked = true;
        }
    }

    /// <summary>
    /// Slot 1 is always open, slot 0 follows the extra-slot flag, and slots 2 and 3 follow their
    /// unlock flags.
    /// </summary>
    public bool IsSlotUnlocked(int index)
    {
        return (index == 0 && _unlockedExtraPrestige) || index == 1 ||
            (index == 2 && _secondSlotUnlocked) || (index == 3 && _thirdSlotUnlocked);
    }

    private void ResetUnlockedSlot()
    {
        _secondSlotUnlocked = false;
        _thirdSlotUnlocked = false;
    }

    /// <summary>
    /// Matches on stat type alone, across every slot including the one being rerolled.
    /// </summary>
    private bool AlreadyHaveStatBuff(PrestigeBonusData data)
    {
        foreach (var pair in _curPrestigeBonusDataList)
        {
            Debug.Log("This Bonus: " + pair.Value.prestigeStatType + " -> " + data.prestigeStatType);
            if(pair.Value.prestigeStatType == data.prestigeStatType) return true;
        }

        return false;
    }

    public bool HavePrestigeBonus()
    {
        return _curPrestigeBonusDataList.Count > 0;
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so a caller that changes it changes the
    /// manager's state.
    /// </summary>
    public Dictionary<int, PrestigeBonusData> GetPrestigeBonusDataList()
    {
        return _curPrestigeBonusDataList;
    }

    public tk2dSpriteData GetPrestigeBonusIcon(PrestigeBonusData data)
    {
        return prestigeSettings.GetPrestigeBonus(data).prestigeBonusIcon;
    }

    /// <summary>
    /// Tiers other than 1 to 3 are drawn white.
    /// </summary>
    public Color GetTierColor(int tierIndex)
    {
        if (tierIndex == 1)
            return prestigeSettings.tier1Color;

        else if (tierIndex == 2)
            return prestigeSettings.tier2Color;

        else if (tierIndex == 3)
            return prestigeSettings.tier3Color;

        return Color.white;
    }

    public void PrestigeReadyToRoll()
    {
        _readyToRoll = true;
    }

    /// <summary>
    /// If the overlay is already open for a prestige, the new slot is revealed at once rather than
    /// waiting for the next prestige.
    /// </summary>
    public void UnlockExtraPrestigeSlot()
    {
        _unlockedExtraPrestige = true;

        if(isPrestiging)
        {
            ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay.RevealExtraPrestigeSlot();
        }
    }

    /// <summary>
    /// The normal-prestige reset: staff is deactivated and each listed manager runs its
    /// PrestigeReset.
    /// </summary>
    public void ResetStats()
    {
        ManagerBase<StaffManager>      .Instance.DeactivateStaff();
        ManagerBase<AbilityManager>    .Instance.PrestigeReset();
        ManagerBase<PlayerManager>     .Instance.PrestigeReset();
        ManagerBase<GlobalStatsManager>.Instance.PrestigeReset();
        ManagerBase<CreatureManager>   .Instance.PrestigeReset();
        ManagerBase<MonsterManager>    .Instance.PrestigeReset();
        ManagerBase<StageManagerUI>    .Instance.PrestigeReset();
        ManagerBase<DailyMonsterManager>.Instance.PrestigeReset();
    }

    /// <summary>
    /// A super prestige uses SuperPrestigeReset for abilities, creatures and stage UI, increments
    /// the player's prestige level, and otherwise repeats the normal resets. Any other type resets
    /// nothing.
    /// </summary>
    private void PrestigeReset(PRESTIGE_TYPE type)
    {
        switch (type)
        {
            case PRESTIGE_TYPE.NormalPrestige:
                ResetStats();
                break;

            case PRESTIGE_TYPE.SuperPrestige:
                ManagerBase<StaffManager>      .Instance.DeactivateStaff();
                ManagerBase<AbilityManager>    .Instance.SuperPrestigeReset();
                ManagerBase<PlayerManager>     .Instance.m_prestigeLevel++;
                ManagerBase<GlobalStatsManager>.Instance.PrestigeReset(); // reset global stats
                ManagerBase<CreatureManager>   .Instance.SuperPrestigeReset();
                ManagerBase<MonsterManager>    .Instance.PrestigeReset();
                ManagerBase<StageManagerUI>    .Instance.SuperPrestigeReset();
                ManagerBase<DailyMonsterManager>.Instance.PrestigeReset();
                
                break;
        }
    }

    /// <summary>
    /// Only the flag is cleared; a bonus already stored in slot 0 stays in the dictionary along
    /// with its applied buff.
    /// </summary>
    public void UnpurchasePremiumIAP()
    {
        _unlockedExtraPrestige = false;
    }

    /// <summary>
    /// Resets the bonuses, counters, slot unlocks and prestige state for a fresh game. The
    /// extra-slot flag, the progress snapshot and the pending relic gain are left as they are.
    /// </summary>
    public void LoadDefaultData()
    {
        _curPrestigeBonusDataList.Clear();

        CurrentPrestigeType = PRESTIGE_TYPE.NormalPrestige;
        isPrestiging = false;
        _firstRerollCounter  = 0;
        _secondRerollCounter = 0;
        _thirdRerollCounter  = 0;
        _extraRerollCounter  = 0;
        _secondSlotUnlocked = false;
        _thirdSlotUnlocked = false;

        _lastPrestigeTime = TimeManager.Instance.ServerUtcTime;
    }

    /// <summary>
    /// The bonus table is serialized as a dictionary keyed by slot, which LoadSaveGameData reads
    /// back directly from version 2 onward.
    /// </summary>
    public string GetSaveGameData()
    {
        PrestigeManagerSaveData data = new PrestigeManagerSaveData
        {
            m_prestigeBonusDataTable = _curPrestigeBonusDataList,
            m_prestigeProgress = (int) _prestigeProgress,
            m_firstRerollCounter = _firstRerollCounter,
            m_secondRerollCounter= _secondRerollCounter,
            m_thirdRerollCounter = _thirdRerollCounter,
            m_extraRerollCounter = _extraRerollCounter,
            m_secondSlotUnlocked = _secondSlotUnlocked,
            m_thirdSlotUnlocked  = _thirdSlotUnlocked,
            m_isPrestiging = isPrestiging,
            m_totalRelicAmount = m_totalRelicGain,
            m_lastPrestigeTime = _lastPrestigeTime,
            m_unlockedExtraPrestige = _unlockedExtraPrestige,
            m_prestigeType = (int) CurrentPrestigeType
        };

        return JsonConvert.SerializeObject(data);
    }

    /// <summary>
    /// Migrates old saves in two steps. Before version 2, bonuses came as a list and are keyed by
    /// tierIndex - 1, added to whatever is already in the dictionary. Before version 7, every key
    /// is shifted up by one. Example: a version-1 bonus with tierIndex 1 becomes key 0 and then key
    /// 1.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var dataObject = JsonConvert.DeserializeObject<PrestigeManagerSaveData>(dataString);

        if (versionNumber < 2)
        {
            for (int i = 0; i < dataObject.m_prestigeBonusDataList.Count; i++)
            {
                _curPrestigeBonusDataList.Add(
                    dataObject.m_prestigeBonusDataList[i].tierIndex - 1,
                    dataObject.m_prestigeBonusDataList[i]);
            }
        }
        else
        {
            if (dataObject.m_prestigeBonusDataTable == null)
            {
                _curPrestigeBonusDataList 
                    = new Dictionary<int, PrestigeBonusData>();
            }
            else
            {
                _curPrestigeBonusDataList = dataObject.m_prestigeBonusDataTable;
            }
        }

        _firstRerollCounter = dataObject.m_firstRerollCounter;
        _secondRerollCounter= dataObject.m_secondRerollCounter;
        _thirdRerollCounter = dataObject.m_thirdRerollCounter;
        _extraRerollCounter = dataObject.m_extraRerollCounter;
        _secondSlotUnlocked = dataObject.m_secondSlotUnlocked;
        _thirdSlotUnlocked  = dataObject.m_thirdSlotUnlocked;
        isPrestiging        = dataObject.m_isPrestiging;
        m_totalRelicGain    = dataObject.m_totalRelicAmount;
        _lastPrestigeTime   = dataObject.m_lastPrestigeTime;
        _unlockedExtraPrestige = dataObject.m_unlockedExtraPrestige;
        _prestigeProgress = dataObject.m_prestigeProgress;
        CurrentPrestigeType = (PRESTIGE_TYPE) dataObject.m_prestigeType;

        // Rebuilds the table with every key shifted up by one; it goes through a copy because the
        // dictionary cannot be changed while it is being enumerated.
        if(versionNumber < 7)
        {
            var newBonusTable = new Dictionary<int, PrestigeBonusData>();

            foreach(var pair in _curPrestigeBonusDataList)
            {
                newBonusTable.Add(pair.Key + 1, new PrestigeBonusData(pair.Value));
            }

            _curPrestigeBonusDataList.Clear();

            foreach(var pair in newBonusTable)
            {
                _curPrestigeBonusDataList.Add(pair.Key, new PrestigeBonusData(pair.Value));
            }
        }

        // Repairs a save taken mid-prestige with no bonuses by rolling slot 1, plus slot 0 if the
        // extra slot is owned. These amounts are not pushed to GlobalStatsManager here.
        if(isPrestiging)
        {
            if(_curPrestigeBonusDataList.Count <= 0)
            {
                var tier = GetRandomTier(1);
                var newBonusData = RandomNewBonusFromTier(tier);

                var dataToStore = new PrestigeBonusData(newBonusData);
                dataToStore.buffAmount = UnityEngine.Random.Range(
                    dataToStore.minModifier, dataToStore.maxModifier + 1);
                _curPrestigeBonusDataList.Add(1, dataToStore);

                if(_unlockedExtraPrestige)
                {
                    tier = GetRandomTier(0);
                    newBonusData = RandomNewBonusFromTier(tier);

                    dataToStore = new PrestigeBonusData(newBonusData);
                    dataToStore.buffAmount = UnityEngine.Random.Range(
                        dataToStore.minModifier, dataToStore.maxModifier + 1);
                    _curPrestigeBonusDataList.Add(0, dataToStore);
                }
            }

            // For a super prestige, the slot 2 and 3 unlock flags are rebuilt from which slots
            // hold a bonus, overriding the loaded flags. A missing slot 0 bonus is rolled if the
            // extra slot is owned.
            if(CurrentPrestigeType == PRESTIGE_TYPE.SuperPrestige)
            {
                _secondSlotUnlocked = _curPrestigeBonusDataList.ContainsKey(2);
                _thirdSlotUnlocked = _curPrestigeBonusDataList.ContainsKey(3);

                if(_unlockedExtraPrestige && !_curPrestigeBonusDataList.ContainsKey(0))
                {
                    var tier = GetRandomTier(0);
                    var newBonusData = RandomNewBonusFromTier(tier);

                    var dataToStore = new PrestigeBonusData(newBonusData);
                    dataToStore.buffAmount = UnityEngine.Random.Range(
                        dataToStore.minModifier, dataToStore.maxModifier + 1);
                    _curPrestigeBonusDataList.Add(0, dataToStore);
                }
            }
        }
    }
}
