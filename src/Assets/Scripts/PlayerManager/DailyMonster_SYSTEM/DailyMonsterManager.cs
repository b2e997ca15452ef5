/*
 * Runs a daily boss cycle: while active, each IncreaseDailyProgress call counts toward
 * dailyTarget, and once the target is reached the button is marked so SummonDailyMonster can spawn
 * the boss. KilledDailyMonster ends the cycle, flags a pending reward and starts a coroutine that
 * waits for server time sync, then sets the next activation to the following local midnight.
 * ClaimReward grants the rewardList entry at _rewardProgress and advances that index, wrapping at
 * resetCounter. Update reactivates the cycle once that time passes, but only after data is loaded,
 * while online and with no reward unclaimed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyMonsterManager : ManagerBase<DailyMonsterManager>, ISaveGameDataHandler
{
	public DailyMonsterSettings dailyMonsterSettings;

	/// <summary>
	/// Kill count toward dailyTarget; it is not capped, so it can run past the target.
	/// </summary>
	private int _curProgress;

	/// <summary>
	/// Index into rewardList of the next reward to grant; it cycles from 0 to resetCounter minus
	/// one.
	/// </summary>
	private int _rewardProgress;

	private DateTime _nextDailyMonsterTime;

	private bool _isDailyMonsterActive;

	/// <summary>
	/// Set by either load path or by saving; Update will not reactivate the cycle until it is true,
	/// so the starting next time is not compared before save data is in.
	/// </summary>
	private bool _loadedData;

	/// <summary>
	/// True while GetNextDailyResetTime waits for server time, which keeps Update from reactivating
	/// against the old next time.
	/// </summary>
	private bool _gettingServerTime;

	public bool summonedDailyMonster;

	/// <summary>
	/// Set when the boss dies and cleared by ClaimReward; while it is set, Update does not start a
	/// new cycle even after the next time has passed.
	/// </summary>
	private bool _haveUnclaimedReward;

	public int curProgress
	{
		get
		{
			return _curProgress;
		}
		set
		{
			_curProgress = value;
		}
	}

	public DateTime nextDailyMonsterTime
	{
		get
		{
			return _nextDailyMonsterTime;
		}
		private set
		{
			_nextDailyMonsterTime = value;
		}
	}

	public bool isDailyMonsterActive
	{
		get
		{
			return _isDailyMonsterActive;
		}
		private set
		{
			_isDailyMonsterActive = value;
		}
	}

	public bool isOnline => Application.internetReachability != NetworkReachability.NotReachable;

	/// <summary>
	/// Unlock needs stage progress at the configured requirement, or any prestige level;
	/// ActivateDailyMonster repeats the same test.
	/// </summary>
	public bool IsUnlocked => (int)ManagerBase<PlayerManager>.Instance.m_progress >= FormulaSettings.Instance.m_gameVars.m_dailyDungeonProgressRequirement || (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0;

	public bool CompleteKillCountMonster
	{
		get
		{
			if (curProgress >= dailyMonsterSettings.dailyTarget)
			{
				return isDailyMonsterActive;
			}
			return false;
		}
	}

	protected override void InitManager()
	{
		SaveSystem.RegisterSaveKey("DAILY_MONSTER_KEY", ManagerBase<DailyMonsterManager>.Instance);
		InitState();
	}

	protected override void StartManager()
	{
	}

	/// <summary>
	/// Chooses the startup button state from the loaded flags: locked shows it unmarked; online and
	/// active marks it only once the target is reached; offline and active shows it unmarked even
	/// at the target; inactive hides it.
	/// </summary>
	private void InitState()
	{
		if (!IsUnlocked)
		{
			ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: true, markButton: false);
		}
		else if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (isDailyMonsterActive)
			{
				if (curProgress >= dailyMonsterSettings.dailyTarget)
				{
					ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: true, markButton: true);
				}
				else
				{
					ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: true, markButton: false);
				}
			}
			else
			{
				ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: false, markButton: false);
			}
		}
		else if (isDailyMonsterActive)
		{
			ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: true, markButton: false);
		}
		else
		{
			ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: false, markButton: false);
		}
	}

	private void Update()
	{
		// All six conditions must hold; for example, with a next time of midnight, a local time of
		// 00:01 starts a new cycle with progress reset, but only while online and with nothing
		// unclaimed.
		if (!isDailyMonsterActive && _loadedData && !_gettingServerTime && isOnline && !_haveUnclaimedReward && MonoSingleton<TimeManager>.Instance.GetLocalTimeZone() >= nextDailyMonsterTime)
		{
			ActivateDailyMonster(resetProgress: true);
		}
	}

	public bool IsDailyMonsterReached()
	{
		if (!isDailyMonsterActive)
		{
			return false;
		}
		return curProgress >= dailyMonsterSettings.dailyTarget;
	}

	/// <summary>
	/// Counts one kill only when unlocked and active; every call at or past the target marks the
	/// button again, not just the first.
	/// </summary>
	public void IncreaseDailyProgress()
	{
		if (IsUnlocked)
		{
			if (!isDailyMonsterActive)
			{
				return;
			}
			curProgress++;
			if (curProgress >= dailyMonsterSettings.dailyTarget)
			{
				ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: true, markButton: true);
			}
			ManagerBase<StageManagerUI>.Instance.m_dailyMonsterUI.RefreshPanelUI();
		}
	}

	/// <summary>
	/// Reapplies the marked button and refreshes the panel without changing progress, only while
	/// active and online.
	/// </summary>
	public void CheckDailyMonsterProgress()
	{
		if (isDailyMonsterActive && isOnline)
		{
			if (curProgress >= dailyMonsterSettings.dailyTarget)
			{
				ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: true, markButton: true);
			}
			ManagerBase<StageManagerUI>.Instance.m_dailyMonsterUI.RefreshPanelUI();
		}
	}

	/// <summary>
	/// The unclaimed flag set first keeps Update from starting a new cycle until ClaimReward clears
	/// it. The save here records the kill, and the coroutine saves again once the next time is
	/// known.
	/// </summary>
	public void KilledDailyMonster()
	{
		_haveUnclaimedReward = true;
		ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: false, markButton: false);
		ManagerBase<StageManagerUI>.Instance.DisplayDailyRewardUI();
		isDailyMonsterActive = false;
		summonedDailyMonster = false;
		ManagerBase<AnalyticsManager>.Instance.ReportErebusKilled();
		StartCoroutine(GetNextDailyResetTime());
		SaveSystem.SaveGame(false);
	}

	/// <summary>
	/// Does nothing unless the unlock test passes; the button mark is chosen before resetProgress
	/// clears the count.
	/// </summary>
	public void ActivateDailyMonster(bool resetProgress)
	{
		if ((int)ManagerBase<PlayerManager>.Instance.m_progress >= FormulaSettings.Instance.m_gameVars.m_dailyDungeonProgressRequirement || (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel >= 1)
		{
			isDailyMonsterActive = true;
			if (curProgress >= dailyMonsterSettings.dailyTarget)
			{
				ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: true, markButton: true);
			}
			else
			{
				ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: true, markButton: false);
			}
			if (resetProgress)
			{
				curProgress = 0;
			}
		}
	}

	public DailyMonsterReward GetDailyReward()
	{
		// Indexes rewardList with _rewardProgress, so the list needs at least resetCounter entries
		// or indexing throws once the index reaches its length.
		return dailyMonsterSettings.rewardList[_rewardProgress];
	}

	public DailyMonsterReward GetDailyReward(int index)
	{
		return dailyMonsterSettings.rewardList[index];
	}

	/// <summary>
	/// With withBonus, diamonds double (50 becomes 100) and orbs grant two instead of one; chests
	/// ignore it and always use the shop's first chest item.
	/// </summary>
	public void ClaimReward(bool withBonus)
	{
		_haveUnclaimedReward = false;
		curProgress = 0;
		DailyMonsterReward dailyReward = dailyMonsterSettings.rewardList[_rewardProgress];
		if (dailyReward.rewardType == DailyMonsterRewardType.CHEST)
		{
			ChestPurchaseResult item = ManagerBase<ChestManager>.Instance.PurchaseChest(ManagerBase<ShopManager>.Instance.m_chestItems[0]);
			ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(item, ChestDiscoverUI.CHEST_TYPE.Gold, StageManagerUI.POP_STYLE.Stack, null);
			ManagerBase<StageManagerUI>.Instance.m_dailyRewardUI.ClosePanel();
		}
		else if (dailyReward.rewardType == DailyMonsterRewardType.ORB)
		{
			List<Orb> list = new List<Orb>();
			list.Add(ManagerBase<OrbManager>.Instance.GetNewOrb());
			if (withBonus)
			{
				list.Add(ManagerBase<OrbManager>.Instance.GetNewOrb());
			}
			ManagerBase<StageManagerUI>.Instance.m_dailyRewardUI.SetUpRewardFrame(list);
		}
		else if (dailyReward.rewardType == DailyMonsterRewardType.DIAMONDS)
		{
			int num = dailyReward.rewardAmount;
			if (withBonus)
			{
				num *= 2;
			}
			ManagerBase<PlayerManager>.Instance.AddGems(num);
			ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.Diamond, num, "DailyMonster", "DailyMonsterReward");
			ManagerBase<StageManagerUI>.Instance.m_dailyRewardUI.SetUpRewardFrame(num);
		}
		// With resetCounter 7 the index runs from 0 to 6, and the seventh claim wraps it back to 0
		// and resets the board.
		_rewardProgress++;
		if (_rewardProgress >= dailyMonsterSettings.resetCounter)
		{
			_rewardProgress = 0;
			ManagerBase<StageManagerUI>.Instance.m_dailyMonsterUI.ResetBoard();
		}
		ManagerBase<StageManagerUI>.Instance.m_dailyMonsterUI.RefreshPanelUI();
		SaveSystem.SaveGame(false);
	}

	public void SummonDailyMonster()
	{
		// A second call while the boss is summoned, or while StageManager has m_readyToSwap set,
		// does nothing; summonedDailyMonster is cleared on a kill or by PrestigeReset.
		if (!summonedDailyMonster && !ManagerBase<StageManager>.Instance.m_readyToSwap)
		{
			if (!ManagerBase<TutorialManager>.Instance.m_introduceDailyMonster)
			{
				ManagerBase<TutorialManager>.Instance.m_introduceDailyMonster = true;
			}
			ManagerBase<StageManagerUI>.Instance.DisplayBossWarning(BossWarningUI.BossWarning.EREBUS);
			summonedDailyMonster = true;
			ManagerBase<StageManager>.Instance.SummonDailyBoss();
			ManagerBase<StageManagerUI>.Instance.m_dailyMonsterButtonUI.UpdateDailyMonsterButtonUI(buttonActive: true, markButton: false);
		}
	}

	public int GetRewardProgress()
	{
		return _rewardProgress;
	}

	public int GetDailyGoal()
	{
		return dailyMonsterSettings.dailyTarget;
	}

	/// <summary>
	/// Any reward type not listed gives sprite index 0.
	/// </summary>
	public int GetIconForReward(DailyMonsterRewardType type)
	{
		return type switch
		{
			DailyMonsterRewardType.DIAMONDS => dailyMonsterSettings.diamondSpriteIcon.m_index, 
			DailyMonsterRewardType.CHEST => dailyMonsterSettings.chestSpriteIcon.m_index, 
			DailyMonsterRewardType.ORB => dailyMonsterSettings.lightstoneSpriteIcon.m_index, 
			_ => 0, 
		};
	}

	public int GetDailyResetCounter()
	{
		return dailyMonsterSettings.resetCounter;
	}

	/// <summary>
	/// Waits frame by frame for server time sync, then sets the next activation to midnight at the
	/// end of the current local day, so 15:30 yields 00:00 of the next day.
	/// </summary>
	private IEnumerator GetNextDailyResetTime()
	{
		_gettingServerTime = true;
		while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			yield return null;
		}
		DateTime localTimeZone = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
		_nextDailyMonsterTime = new DateTime(localTimeZone.Year, localTimeZone.Month, localTimeZone.Day).AddDays(1.0);
		Debug.Log("next daily monster: " + _nextDailyMonsterTime);
		ManagerBase<StageManagerUI>.Instance.m_dailyMonsterUI.RefreshPanelUI();
		_gettingServerTime = false;
		SaveSystem.SaveGame(false);
	}

	public void PrestigeReset()
	{
		summonedDailyMonster = false;
	}

	/// <summary>
	/// Sets the next activation to now so the time test in Update passes; the other Update
	/// conditions still apply.
	/// </summary>
	public void HackDailyMonsterTimer()
	{
		_nextDailyMonsterTime = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
	}

	public void CheckForUnclaimedReward()
	{
		StartCoroutine(WaitForUICleared());
	}

	/// <summary>
	/// Waits until no pop-ups remain, then reruns KilledDailyMonster for a pending reward, which
	/// shows the reward UI again and recomputes the next time.
	/// </summary>
	private IEnumerator WaitForUICleared()
	{
		while (ManagerBase<StageManagerUI>.Instance.m_popUpList.Count > 0)
		{
			yield return null;
		}
		if (_haveUnclaimedReward)
		{
			KilledDailyMonster();
		}
	}

	/// <summary>
	/// Fresh state starts the cycle active at zero progress, and the minimum next time already
	/// meets the time test in Update.
	/// </summary>
	public void LoadDefaultData()
	{
		Debug.Log("Load Default Data");
		_loadedData = true;
		curProgress = 0;
		_rewardProgress = 0;
		nextDailyMonsterTime = DateTime.MinValue;
		_haveUnclaimedReward = false;
		isDailyMonsterActive = true;
	}

	public string GetSaveGameData()
	{
		// Saving also marks data as loaded, which enables the reactivation check in Update.
		_loadedData = true;
		return Newtonsoft.Json.JsonConvert.SerializeObject(new DailyMonsterSaveData
		{
			m_curProgress = curProgress,
			m_rewardProgress = _rewardProgress,
			m_nextDailyMonsterTime = nextDailyMonsterTime,
			m_haveUnclaimedReward = _haveUnclaimedReward,
			m_isDailyMonsterActive = isDailyMonsterActive
		});
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		DailyMonsterSaveData dailyMonsterSaveData = Newtonsoft.Json.JsonConvert.DeserializeObject<DailyMonsterSaveData>(dataString);
		curProgress = dailyMonsterSaveData.m_curProgress;
		_rewardProgress = dailyMonsterSaveData.m_rewardProgress;
		nextDailyMonsterTime = dailyMonsterSaveData.m_nextDailyMonsterTime;
		_haveUnclaimedReward = dailyMonsterSaveData.m_haveUnclaimedReward;
		isDailyMonsterActive = dailyMonsterSaveData.m_isDailyMonsterActive;
		// Saves older than version 11 restart the cycle as active with zero progress, whatever was
		// stored.
		if (versionNumber < 11)
		{
			isDailyMonsterActive = true;
			curProgress = 0;
		}
		_loadedData = true;
	}
}
