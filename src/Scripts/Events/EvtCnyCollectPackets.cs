/*
 * Runs a seasonal collection event in which rockets appear on a timer, clicking them awards packet
 * points, and points (or gems for the shortfall) buy dresses and an escalating mini chest.
 * InitInternal builds the object containers, loads prefabs and picks a path from the saved state:
 * it resumes the spawn timer, waits for the unlock stage, or quits. Each collection adds points,
 * counts toward a daily total that lengthens the next rocket delay, and restarts the timer, so
 * rockets appear one at a time. Coroutines watch a daily reset time that zeroes the count, and
 * GetSave/Load round-trip the state through JSON.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

public class EvtCnyCollectPackets : EventMission
{
	public const float UPDATE_INTERVAL = 90f;
	public const int SPAWN_AD_INSTA = 5;
	public const int MINI_CHEST_MAX_LVL = 10;
	public const int DRESS_SET_COST = 500;
	public const int DRESS_COST = 150;

	/// <summary>
	/// Plain serializable mirror of the event state, because the live fields use obscured types;
	/// GetSave and Load copy every field across by hand, so a new persisted field must be added in
	/// both.
	/// </summary>
	public class EventLoadSaveData
	{
		public string m_eventCode;
		public int m_packetPoints;
		public int m_collectCount;
		public int m_miniChestBought;

		public bool m_eventStarted;
		public bool m_shownLastChance;

		public DateTime m_resetCollectCountTime;
		public DateTime m_rocketOutTime;

		[Obsolete("Use m_eventBundle instead!")]
		public bool m_cnyChest2019Purchased;
		public bool m_eventBundlePurchased;
		public bool m_eventStaffChestPurchased;

		public bool m_trackedFirstDressComplete;

		/// <summary>
		/// These initializers keep a level of 1 when an older save has no such field, since the
		/// JSON reader builds the object with its defaults before filling present fields.
		/// </summary>
		public int m_fireRocketLvl = 1;
		public int m_miniChestLvl = 1;
	}

	/// <summary>
	/// Rocket level drives the packet amount per collection; IsMaxFireRocketLvl treats exactly 5 as
	/// the top.
	/// </summary>
	public ObscuredInt m_fireRocketLvl = 1;

	public ObscuredInt m_packetPoints;
	/// <summary>
	/// Rockets collected since the last daily reset; InitTimer reads it to stretch the delay before
	/// the next rocket.
	/// </summary>
	public ObscuredInt m_collectedCount;

	public ObscuredInt m_miniChestLvl = 1;
	/// <summary>
	/// Count of mini chests bought, saved but not used in any price here; price and contents come
	/// from m_miniChestLvl.
	/// </summary>
	public int m_miniChestBought;

	[Obsolete("Use m_eventBundle instead!")]
	public ObscuredBool m_cnyChest2019Purchased;
	public ObscuredBool m_eventBundlePurchased;
	public ObscuredBool m_eventStaffChestPurchased;

	public bool m_trackedFirstDressComplete = false;

	GameObject m_cnyFireRocketPrefab;
	GameObject m_cnyFireRocketContainer;

	GameObject m_cnyPacketObjectPrefab;
	GameObject m_cnyPacketObjectContainer;

	GameObject m_cnyFireworkParticlePrefab;
	GameObject m_cnyFireworkParticleContainer;

	List<CnyFireRocket> m_cnyFireRocketList = new List<CnyFireRocket>();
	List<CnyPacketObj> m_cnyPacketObjList = new List<CnyPacketObj>();
	List<CnyFireworkParticle> m_fireworkParticleList = new List<CnyFireworkParticle>();

	/// <summary>
	/// Next local-zone midnight at which m_collectedCount returns to zero; watched by
	/// UpdateResetCountTime.
	/// </summary>
	DateTime m_resetCollectCountTime;
	/// <summary>
	/// Server time when the pending rocket is due; saved so a restart can fire it at once or resume
	/// the countdown.
	/// </summary>
	DateTime m_rocketOutTime;

	TimerCooldown m_spawnTimer;
	bool m_unlockCnyEvent = false;

	/// <summary>
	/// True while a spawned rocket waits to be collected; InitTimer refuses to start while it is
	/// set, so only one rocket is pending at a time.
	/// </summary>
	bool m_cnyFireRocketInScreen = false;
	public bool m_shownLastChance = false;
	/// <summary>
	/// Rockets spawned since the last ad offer; OnClickFireRocket offers an ad once this reaches
	/// SPAWN_AD_INSTA and then sets it back to zero.
	/// </summary>
	public int m_spawnFireRocketCount = 0;

	/// <summary>
	/// Event opens for players who have prestiged at least once or reached m_eventStageUnlock,
	/// which InitInternal sets to 11.
	/// </summary>
	public bool EventUnlock
	{
		get
		{
			return ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock;
		}
	}
	public bool IsMaxFireRocketLvl
	{
		get
		{
			return m_fireRocketLvl == 5;
		}
	}

	public bool IsMaxMiniChestLvl
	{
		get
		{
			return m_miniChestLvl >= MINI_CHEST_MAX_LVL;
		}
	}

	/// <summary>
	/// True only if both the head and body of every listed dress id are owned; a single missing
	/// piece returns false.
	/// </summary>
	public bool IsAllOldDressPurchased
	{
		get
		{
			int[] oldDressArray = { 23, 24, 25, 26 };
			for(int i=0;i< oldDressArray.Length;i++)
			{
				if (!ManagerBase<AvatarManager>.Instance.IsOwnedDress(oldDressArray[i], DressData.DRESS_TYPE.Head) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(oldDressArray[i], DressData.DRESS_TYPE.Body) )
				{
					return false;
				}
			}
			return true;
		}
	}

	public bool IsAllNewSeasonDressPurchased
	{
		get
		{
			int[] newSeasonDressArray = { 57 };
			for (int i = 0; i < newSeasonDressArray.Length; i++)
			{
				if (!ManagerBase<AvatarManager>.Instance.IsOwnedDress(newSeasonDressArray[i], DressData.DRESS_TYPE.Head) || !ManagerBase<AvatarManager>.Instance.IsOwnedDress(newSeasonDressArray[i], DressData.DRESS_TYPE.Body))
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Gem price is the point shortfall, e.g. 120 points gives 500 - 120 = 380; with more points
	/// than the cost the result drops below zero.
	/// </summary>
	public int GetDressSetDiamondPrice
	{
		get
		{
			return DRESS_SET_COST - m_packetPoints;
		}
	}

	public int GetDressDiamondPrice
	{
		get
		{
			return DRESS_COST - m_packetPoints;
		}
	}

	/// <summary>
	/// Same shortfall rule against the level-based mini chest price, e.g. level 2 costs 700, so 300
	/// points leave 400 gems.
	/// </summary>
	public int GetMiniChestDiamondPrice
	{
		get
		{
			return GetMiniChestPrice() - m_packetPoints;
		}
	}

	public bool CanClaimEventDressSet
	{
		get
		{
			return m_packetPoints >= DRESS_SET_COST;
		}
	}

	public bool CanClaimEventDress
	{
		get
		{
			return m_packetPoints >= DRESS_COST;
		}
	}

	public bool CanClaimMiniChest
	{
		get
		{
			return m_packetPoints >= GetMiniChestPrice();
		}
	}

	public event Action m_updateUI;
	public event Action m_onUpgradeCnyFireRocket;

	public EvtCnyCollectPackets(string eventCode) : base(eventCode)
	{
		m_eventCode = eventCode;
	}

	/// <summary>
	/// Order matters here: the timer and its completion callback must exist before any branch below
	/// can call OnTimerEnd or InitTimer.
	/// </summary>
	protected override void InitInternal()
	{
		m_spawnTimer = new TimerCooldown(false, false);
		m_eventStageUnlock = 11;

		m_cnyFireRocketContainer = new GameObject("CnyFireRocketContainer");
		// All three containers share the same z so rockets, packets and fireworks draw on one
		// depth layer.
		m_cnyFireRocketContainer.transform.SetPositionZ(-360f);
		m_cnyPacketObjectContainer = new GameObject("CnyPacketObjectContainer");
		m_cnyPacketObjectContainer.transform.SetPositionZ(-360f);
		m_cnyFireworkParticleContainer = new GameObject("CnyFireworkContainer");
		m_cnyFireworkParticleContainer.transform.SetPositionZ(-360f);

		m_cnyFireRocketPrefab = Resources.Load("Objects/CnyFireRocket") as GameObject;
		m_cnyPacketObjectPrefab = Resources.Load("Objects/CnyPacketObject") as GameObject;
		m_cnyFireworkParticlePrefab = Resources.Load("Objects/CnyFirework") as GameObject;

		m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);

		// A started event that is still inside its active window restores the UI and either fires
		// an overdue rocket or resumes the countdown; past that window it shows the main pop-up
		// once, guarded by m_shownLastChance.
		if (m_eventStarted)
		{
			Debug.Log("[EVT_CNY] STARTED EVENT");
			if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CNY_2020"))
			{
				ManagerBase<StageManagerUI>.Instance.DisplayCnyButtonUI(true, false);
				ManagerBase<StageManagerUI>.Instance.DisplayCnyIAPButtonUI(true, false);
				PopulateFireworkParticle();

				if (MonoSingleton<TimeManager>.Instance.ServerUtcTime.CompareTo(m_rocketOutTime) >= 0)
				{
					OnTimerEnd();
				}
				else
				{
					// Only reached when the due time is still ahead, so timePassed is negative
					// here; for example 10 s left gives -10.
					TimeSpan timePassed = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_rocketOutTime;
					InitTimer((float)timePassed.TotalSeconds);
				}

				GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
				// Cleared so that once the window closes, the last-chance pop-up shows again on a
				// later start.
				m_shownLastChance = false;
			}
			else if (!m_shownLastChance)
			{
				ManagerBase<StageManagerUI>.Instance.DisplayCnyEventMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
			}
			CheckForReminder();
		}
		else
		{
			Debug.Log("[EVT_CNY] EVENT NOT STARTED");
			if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("CNY_2020"))
			{
				// If not yet unlocked, CheckProgress listens for player progress and fires the
				// first rocket when the stage is reached; otherwise the countdown starts right
				// away.
				m_unlockCnyEvent = EventUnlock;
				if (!m_unlockCnyEvent)
				{
					ManagerBase<PlayerManager>.Instance.m_isProgress += CheckProgress;
				}
				else
				{
					InitTimer();
				}
			}
			else
			{
				QuitEvent();
			}
		}
	}

	/// <summary>
	/// Amount doubles per level above 1 and the ad path multiplies by 5, e.g. level 3 gives 4, or
	/// 20 with an ad; levels of 1 or below give 1.
	/// </summary>
	public int GetCnyPacketAmount(int level, bool withAd = false)
	{
		int amount = 1;
		if (level > 1)
		{
			amount = (int)Mathf.Pow(2f, level - 1);
		}
		if (withAd)
		{
			amount *= 5;
		}
		return amount;
	}

	/// <summary>
	/// Level 1 and 2 both cost 100, then doubling: level 3 costs 200, level 4 costs 400.
	/// </summary>
	public int GetGemUpgradePacketLevel(int level)
	{
		int cost = 100;
		if (level > 1)
		{
			cost = (int)(100f * Mathf.Pow(2f, level - 2));
		}
		return cost;
	}

	/// <summary>
	/// Raises the level, lets the UI react through m_onUpgradeCnyFireRocket, then saves.
	/// </summary>
	public void UpgradeCnyFireRockets()
	{
		m_fireRocketLvl++;
		ManagerBase<AnalyticsManager>.Instance.UpgradeCnyRocket(m_fireRocketLvl);
		if (m_onUpgradeCnyFireRocket != null)
		{
			m_onUpgradeCnyFireRocket();
		}
		SaveSystem.SaveGame(false);
	}

	/// <summary>
	/// Lights the event button when any reward is affordable; both the dress set and the mini chest
	/// mark the same new-collection tab, and when nothing is affordable all tab markers are
	/// cleared.
	/// </summary>
	public void CheckForReminder()
	{
		bool showReminder = false;
		if (!IsAllOldDressPurchased && CanClaimEventDress)
		{
			showReminder = true;
			ManagerBase<StageManagerUI>.Instance.m_cnyEventMainPopUp.ActivateTabReminders(CnyEventMainPopUp.TAB_TYPE.PastYears);
		}
		if (!IsAllNewSeasonDressPurchased && CanClaimEventDressSet)
		{
			showReminder = true;
			ManagerBase<StageManagerUI>.Instance.m_cnyEventMainPopUp.ActivateTabReminders(CnyEventMainPopUp.TAB_TYPE.NewCollection);
		}
		if (CanClaimMiniChest)
		{
			showReminder = true;
			ManagerBase<StageManagerUI>.Instance.m_cnyEventMainPopUp.ActivateTabReminders(CnyEventMainPopUp.TAB_TYPE.NewCollection);
		}

		if (showReminder)
		{
			ManagerBase<StageManagerUI>.Instance.m_cnyButtonUI.ActivateReminder(true);
		}
		else
		{
			ManagerBase<StageManagerUI>.Instance.m_cnyButtonUI.ActivateReminder(false);
			ManagerBase<StageManagerUI>.Instance.m_cnyEventMainPopUp.DeactivateTabReminders();
		}
	}

	/// <summary>
	/// Resets progress for a new event code; the mini chest level and bought count are left as they
	/// are, and the reset time is scheduled by coroutine once server time syncs.
	/// </summary>
	public override void NewStart()
	{
		m_packetPoints = 0;
		m_collectedCount = 0;
		m_fireRocketLvl = 1;
		m_eventStarted = false;
		m_shownLastChance = false;
		m_eventBundlePurchased = false;
		m_eventStaffChestPurchased = false;
		SetNextResetCollectTime();
	}

	/// <summary>
	/// Hides the event button and sets m_shownLastChance so InitInternal will not raise the main
	/// pop-up on later starts.
	/// </summary>
	public override void QuitEvent()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayCnyButtonUI(false, false);
		m_shownLastChance = true;
		SaveSystem.SaveGame(true);
	}

	/// <summary>
	/// m_eventStarted doubles as the one-shot guard, so the enter event is reported once per event.
	/// </summary>
	public void EnterEventAnalytic()
	{
		if (!m_eventStarted)
		{
			ManagerBase<AnalyticsManager>.Instance.EnterCNYEvent();
			m_eventStarted = true;
		}
	}

	/// <summary>
	/// Same doubling and ad multiplier as GetCnyPacketAmount.
	/// </summary>
	public int GetPointAmount(int level, bool withAd = false)
	{
		int amount = 1;
		if (level > 1)
		{
			amount = (int)Mathf.Pow(2f, level - 1);
		}
		if (withAd)
		{
			amount *= 5;
		}
		return amount;
	}

	/// <summary>
	/// Deducts points with a floor of zero, grants the dress, and reports gem and point purchases
	/// to different analytics events; the first point-earned dress is also reported once.
	/// </summary>
	public void BuyDress(DressData dressData, int camCost, bool withDiamond)
	{
		m_packetPoints = m_packetPoints - camCost;
		if (m_packetPoints < 0)
		{
			m_packetPoints = 0;
		}

		ManagerBase<AvatarManager>.Instance.GetNewDress(dressData.m_id, dressData.m_dressType, true);

		if (withDiamond)
		{
			ManagerBase<AnalyticsManager>.Instance.BoughtCnyDress(dressData.m_id, dressData.m_dressType);
		}
		else
		{
			ManagerBase<AnalyticsManager>.Instance.CompleteCnyDress(dressData.m_id, dressData.m_dressType);
			if (!m_trackedFirstDressComplete)
			{
				ManagerBase<AnalyticsManager>.Instance.FirstCnyDressObtained();
				m_trackedFirstDressComplete = true;
			}
		}

		if (m_updateUI != null)
		{
			m_updateUI();
		}
		SaveSystem.SaveGame(true);
	}

	/// <summary>
	/// Twice the point shortfall, floored at zero, e.g. cost 150 with 100 points gives (150 - 100)
	/// * 2 = 100.
	/// </summary>
	public int GetBuyNowDiamondCost(int camPointCost)
	{
		int cost = camPointCost - m_packetPoints;
		cost *= 2;
		if (cost < 0)
		{
			cost = 0;
		}
		return cost;
	}

	/// <summary>
	/// Delay is 15 s for the first 50 collections of the day, then c - 34 seconds clamped to 60,
	/// e.g. 60 collected gives 26 s and 94 or more gives 60 s.
	/// </summary>
	void InitTimer()
	{
		if (m_cnyFireRocketInScreen)
		{
			return;
		}
		// A running countdown is left alone so repeated calls do not push the due time back.
		if (m_spawnTimer.CountDownStarted)
		{
			return;
		}

		float outTime = 15f;
		if (m_collectedCount > 49)
		{
			outTime += m_collectedCount + 1 - 50;
			outTime = Mathf.Clamp(outTime, 15f, 60f);
		}

		// Due time is stored alongside the timer so a restart can resume from m_rocketOutTime.
		m_rocketOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(outTime);
		m_spawnTimer.SetOutTime(outTime);
		m_spawnTimer.Start();
	}

	void InitTimer(float timePassed)
	{
		if (m_cnyFireRocketInScreen)
		{
			return;
		}
		if (m_spawnTimer.CountDownStarted)
		{
			return;
		}

		float outTime = 15f;
		if (m_collectedCount > 49)
		{
			outTime += m_collectedCount + 1 - 50;
			outTime = Mathf.Clamp(outTime, 15f, 60f);
		}
		// With the negative value from InitInternal this lengthens the delay, e.g. 15 - (-10) = 25
		// s.
		outTime -= timePassed;

		m_rocketOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(outTime);
		m_spawnTimer.SetOutTime(outTime);
		m_spawnTimer.Start();
	}

	/// <summary>
	/// Uses the plain active check rather than the grace-period one, so no rocket appears once the
	/// event window has closed.
	/// </summary>
	void OnTimerEnd()
	{
		if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CNY_2020"))
		{
			return;
		}
		SpawnFireRocket().Play();
		m_spawnFireRocketCount++;
	}

	/// <summary>
	/// Progress listener; the m_unlockCnyEvent flag makes it fire the first rocket only once even
	/// though the handler stays subscribed.
	/// </summary>
	void CheckProgress()
	{
		if (!m_unlockCnyEvent && EventUnlock)
		{
			m_unlockCnyEvent = true;
			SpawnFireRocket().Play();
			m_spawnFireRocketCount++;
		}
	}

	/// <summary>
	/// With gems the shortfall is charged and all points are spent; with points the full cost is
	/// deducted; either way points floor at zero before both head and body of the set are granted.
	/// </summary>
	public void BuyEventDressSet(int id, bool withDiamond, Callback completeCallback)
	{
		if (withDiamond)
		{
			ManagerBase<PlayerManager>.Instance.AddGems(-GetDressSetDiamondPrice, true);
			m_packetPoints = 0;
		}
		else
		{
			m_packetPoints = m_packetPoints - DRESS_SET_COST;
		}
		if (m_packetPoints < 0)
		{
			m_packetPoints = 0;
		}

		DressData headDress = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Head);
		DressData bodyDress = AvatarSettings.Instance.GetDressById(id, DressData.DRESS_TYPE.Body);
		ManagerBase<AvatarManager>.Instance.GetNewDress(headDress.m_id, headDress.m_dressType, true);
		ManagerBase<AvatarManager>.Instance.GetNewDress(bodyDress.m_id, bodyDress.m_dressType, true);

		if (!m_trackedFirstDressComplete)
		{
			ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("CNY_2020");
			m_trackedFirstDressComplete = true;
		}

		if (withDiamond)
		{
			ManagerBase<AnalyticsManager>.Instance.BuyEventDress(headDress.m_id, "CNY_2020", DressData.DRESS_TYPE.Head);
			ManagerBase<AnalyticsManager>.Instance.BuyEventDress(bodyDress.m_id, "CNY_2020", DressData.DRESS_TYPE.Body);
		}
		else
		{
			ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(headDress.m_id, "CNY_2020", DressData.DRESS_TYPE.Head);
			ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(bodyDress.m_id, "CNY_2020", DressData.DRESS_TYPE.Body);
		}

		CheckForReminder();
		// The coroutine shows head then body reward pop-ups one after another, so saving here runs
		// before those pop-ups close.
		GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(id, completeCallback));
		SaveSystem.SaveGame(true);
	}

	/// <summary>
	/// Single-piece version of BuyEventDressSet with the lower DRESS_COST and one reward pop-up.
	/// </summary>
	public void BuyEventDress(int id, DressData.DRESS_TYPE type, bool withDiamond, Callback completeCallback)
	{
		if (withDiamond)
		{
			ManagerBase<PlayerManager>.Instance.AddGems(-GetDressDiamondPrice, true);
			m_packetPoints = 0;
		}
		else
		{
			m_packetPoints = m_packetPoints - DRESS_COST;
		}
		if (m_packetPoints < 0)
		{
			m_packetPoints = 0;
		}

		DressData dress = AvatarSettings.Instance.GetDressById(id, type);
		ManagerBase<AvatarManager>.Instance.GetNewDress(dress.m_id, dress.m_dressType, true);

		if (!m_trackedFirstDressComplete)
		{
			ManagerBase<AnalyticsManager>.Instance.FirstEventDressObtained("CNY_2020");
			m_trackedFirstDressComplete = true;
		}

		if (withDiamond)
		{
			ManagerBase<AnalyticsManager>.Instance.BuyEventDress(dress.m_id, "CNY_2020", type);
		}
		else
		{
			ManagerBase<AnalyticsManager>.Instance.CompleteEventDress(dress.m_id, "CNY_2020", type);
		}

		CheckForReminder();
		ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, type, AvatarRewardUI.DISPLAY_TYPE.Obtain, null, StageManagerUI.POP_STYLE.Stack);
		if (completeCallback != null)
		{
			completeCallback();
		}
		SaveSystem.SaveGame(true);
	}

	/// <summary>
	/// Calls completeCallback first, then waits on each pop-up's close callback so the body reward
	/// only opens after the head one is dismissed.
	/// </summary>
	IEnumerator DisplayBoughtDress(int id, Callback completeCallback)
	{
		if (completeCallback != null)
		{
			completeCallback();
		}

		bool displayed = false;
		ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; }, StageManagerUI.POP_STYLE.Stack);
		while (!displayed)
		{
			yield return null;
		}

		displayed = false;
		ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(id, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { displayed = true; }, StageManagerUI.POP_STYLE.Stack);
		while (!displayed)
		{
			yield return null;
		}
	}

	/// <summary>
	/// The chest is rolled from the current level before points are charged and before the level
	/// rises, so analytics also report the level that was bought.
	/// </summary>
	public void BuyMiniChest(bool withDiamond, Callback completeAnim)
	{
		ChestPurchaseResult result = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());

		if (withDiamond)
		{
			ManagerBase<PlayerManager>.Instance.AddGems(-GetMiniChestDiamondPrice, true);
			m_packetPoints = 0;
		}
		else
		{
			m_packetPoints = m_packetPoints - GetMiniChestPrice();
		}
		if (m_packetPoints < 0)
		{
			m_packetPoints = 0;
		}

		// completeAnim runs here and is also handed to the chest pop-up below.
		if (completeAnim != null)
		{
			completeAnim();
		}

		if (withDiamond)
		{
			ManagerBase<AnalyticsManager>.Instance.BuyMiniChest(m_miniChestLvl, "CNY_2020");
		}
		else
		{
			ManagerBase<AnalyticsManager>.Instance.CompleteMiniChest(m_miniChestLvl, "CNY_2020");
		}

		// Level rises after each purchase up to MINI_CHEST_MAX_LVL, making the next chest both
		// bigger and 200 points dearer.
		m_miniChestBought++;
		if (m_miniChestLvl < MINI_CHEST_MAX_LVL)
		{
			m_miniChestLvl++;
		}

		SaveSystem.SaveGame(false);
		CheckForReminder();
		ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.CNYBoxOfFortune, StageManagerUI.POP_STYLE.Stack, completeAnim);
	}

	/// <summary>
	/// Shared collection step: starts the daily reset watcher on first collection, adds points and
	/// one to the daily count, and must clear the on-screen flag before InitTimer or the next
	/// countdown would never start.
	/// </summary>
	void CollectCnyPacket(int count)
	{
		if (!m_eventStarted)
		{
			EnterEventAnalytic();
			GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
		}

		m_cnyFireRocketInScreen = false;
		m_packetPoints = m_packetPoints + count;
		m_collectedCount = m_collectedCount + 1;
		CheckForReminder();
		InitTimer();
		SaveSystem.SaveGame(false);
	}

	/// <summary>
	/// Points use the full amount, ad-boosted or not, but the on-screen burst is capped at 30
	/// packets, e.g. level 4 with an ad credits 40 and shows 30.
	/// </summary>
	public void RewardAdsWatched(bool watchAds)
	{
		int amount = 1;
		Vector3 pos = Vector3.zero;
		pos.z = -360f;

		int normalAmount = GetCnyPacketAmount(m_fireRocketLvl, false);
		amount = GetCnyPacketAmount(m_fireRocketLvl, watchAds);

		if (watchAds)
		{
			CollectCnyPacket(amount);
			if (amount > 30)
			{
				amount = 30;
			}
			GameSystem.RunStaticClassCoroutine(SpawnCnyPacketObjectRoutine(amount, pos));
		}
		else
		{
			CollectCnyPacket(normalAmount);
			GameSystem.RunStaticClassCoroutine(SpawnCnyPacketObjectRoutine(normalAmount, pos));
		}
	}

	/// <summary>
	/// Contents by chest level; the default branch covers levels outside 1 to 10.
	/// </summary>
	public ChestShopItem GetMiniChestData()
	{
		ChestShopItem chest = new ChestShopItem();
		switch ((int)m_miniChestLvl)
		{
			case 1:
				chest.m_orbQuantity = 5;
				chest.m_staffQuantity = 1;
				break;
			case 2:
				chest.m_orbQuantity = 6;
				chest.m_staffQuantity = 1;
				break;
			case 3:
				chest.m_orbQuantity = 7;
				chest.m_staffQuantity = 2;
				break;
			case 4:
				chest.m_orbQuantity = 8;
				chest.m_staffQuantity = 2;
				break;
			case 5:
				chest.m_orbQuantity = 9;
				chest.m_staffQuantity = 3;
				break;
			case 6:
				chest.m_orbQuantity = 10;
				chest.m_staffQuantity = 4;
				break;
			case 7:
				chest.m_orbQuantity = 11;
				chest.m_staffQuantity = 4;
				break;
			case 8:
				chest.m_orbQuantity = 12;
				chest.m_staffQuantity = 5;
				break;
			case 9:
				chest.m_orbQuantity = 13;
				chest.m_staffQuantity = 5;
				break;
			case 10:
				chest.m_orbQuantity = 14;
				chest.m_staffQuantity = 5;
				break;
			default:
				chest.m_orbQuantity = 8;
				chest.m_staffQuantity = 2;
				break;
		}
		return chest;
	}

	/// <summary>
	/// 500 plus 200 per level above 1, e.g. level 1 costs 500 and level 10 costs 2300.
	/// </summary>
	public int GetMiniChestPrice()
	{
		int price = DRESS_SET_COST + (m_miniChestLvl - 1) * 200;
		return price;
	}

	/// <summary>
	/// Points-only chest purchase that also fires m_updateUI; like BuyMiniChest it rolls the chest
	/// before the level rises.
	/// </summary>
	public void PurchaseMiniChest()
	{
		ChestPurchaseResult result = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());
		m_packetPoints = m_packetPoints - GetMiniChestPrice();
		if (m_packetPoints < 0)
		{
			m_packetPoints = 0;
		}

		ManagerBase<AnalyticsManager>.Instance.BoughtCnyMiniChest();

		m_miniChestBought++;
		if (m_miniChestLvl < MINI_CHEST_MAX_LVL)
		{
			m_miniChestLvl++;
		}

		if (m_updateUI != null)
		{
			m_updateUI();
		}
		SaveSystem.SaveGame(false);
		ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.CNYBoxOfFortune, StageManagerUI.POP_STYLE.Stack, null);
	}

	/// <summary>
	/// Before the event has started the click shows the intro overlay and credits points without a
	/// packet burst; after SPAWN_AD_INSTA spawned rockets it offers the ad instead and credits
	/// nothing here, leaving collection to RewardAdsWatched.
	/// </summary>
	public void OnClickFireRocket(Vector3 pos)
	{
		int amount = 1;
		if (!m_eventStarted)
		{
			amount = GetCnyPacketAmount(m_fireRocketLvl, false);
			ManagerBase<StageManagerUI>.Instance.DisplayCnyIntroOverlay();
			CollectCnyPacket(amount);
		}
		else if (m_spawnFireRocketCount < SPAWN_AD_INSTA)
		{
			amount = GetCnyPacketAmount(m_fireRocketLvl, false);
			GameSystem.RunStaticClassCoroutine(SpawnCnyPacketObjectRoutine(amount, pos));
			CollectCnyPacket(amount);
		}
		else
		{
			amount = GetCnyPacketAmount(m_fireRocketLvl, true);
			m_spawnFireRocketCount = 0;
			ManagerBase<StageManagerUI>.Instance.DisplayCnyAdsUI(StageManagerUI.POP_STYLE.Stack);
		}
	}

	/// <summary>
	/// Each step spawns a packet at pos and a firework at a random offset, then resets currPos so
	/// offsets never build up; 0.075 s per step makes 30 packets last about 2.25 s.
	/// </summary>
	IEnumerator SpawnCnyPacketObjectRoutine(int num, Vector3 pos)
	{
		Vector3 currPos = pos;
		for (int i = 0; i < num; i++)
		{
			SpawnCnyPacketObject(currPos);

			float randAngle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
			float randDist = UnityEngine.Random.Range(0.3f, 0.5f);
			currPos.x += Mathf.Cos(randAngle) + randDist;
			currPos.y += Mathf.Sin(randAngle) + randDist;

			CnyFireworkParticle firework = SpawnFireworkParticle();
			firework.transform.position = currPos;
			firework.Play();

			yield return new WaitForSeconds(0.075f);
			currPos = pos;
		}
	}

	/// <summary>
	/// Reuses the first rocket not on screen, else creates and registers a new one; the in-screen
	/// flag set here blocks InitTimer until CollectCnyPacket clears it.
	/// </summary>
	CnyFireRocket SpawnFireRocket()
	{
		CnyFireRocket rocket = null;
		m_cnyFireRocketInScreen = true;

		for (int i = 0; i < m_cnyFireRocketList.Count; i++)
		{
			if (!m_cnyFireRocketList[i].m_isInScreen)
			{
				rocket = m_cnyFireRocketList[i];
				break;
			}
		}

		if (rocket == null)
		{
			GameObject rocketObj = UnityEngine.Object.Instantiate(m_cnyFireRocketPrefab, m_cnyFireRocketContainer.transform);
			rocketObj.transform.localPosition = Vector3.zero;
			rocket = rocketObj.GetComponent<CnyFireRocket>();
			rocket.Init(this);
			m_cnyFireRocketList.Add(rocket);
		}
		return rocket;
	}

	/// <summary>
	/// Pools by active state: an inactive packet object is reused, otherwise a new one is created
	/// under the container.
	/// </summary>
	public CnyPacketObj SpawnCnyPacketObject(Vector3 pos)
	{
		CnyPacketObj packetObj = null;

		for (int i = 0; i < m_cnyPacketObjList.Count; i++)
		{
			if (!m_cnyPacketObjList[i].gameObject.activeSelf)
			{
				packetObj = m_cnyPacketObjList[i];
				break;
			}
		}

		if (packetObj == null)
		{
			GameObject obj = UnityEngine.Object.Instantiate(m_cnyPacketObjectPrefab, m_cnyPacketObjectContainer.transform);
			packetObj = obj.GetComponent<CnyPacketObj>();
			m_cnyPacketObjList.Add(packetObj);
		}

		packetObj.transform.SetPositionXY(pos.x, pos.y);
		packetObj.Play();
		return packetObj;
	}

	/// <summary>
	/// Pool set to true marks a particle as free; claiming it sets Pool to false, and a new
	/// particle is created when none is free.
	/// </summary>
	public CnyFireworkParticle SpawnFireworkParticle()
	{
		CnyFireworkParticle particle = null;

		for (int i = 0; i < m_fireworkParticleList.Count; i++)
		{
			if (m_fireworkParticleList[i].Pool)
			{
				particle = m_fireworkParticleList[i];
				particle.Pool = false;
				break;
			}
		}

		if (particle == null)
		{
			GameObject obj = UnityEngine.Object.Instantiate(m_cnyFireworkParticlePrefab, m_cnyFireworkParticleContainer.transform);
			particle = obj.GetComponent<CnyFireworkParticle>();
			m_fireworkParticleList.Add(particle);
		}
		return particle;
	}

	/// <summary>
	/// Pre-creates ten free particles so the first bursts can reuse them.
	/// </summary>
	void PopulateFireworkParticle()
	{
		for (int i = 0; i < 10; i++)
		{
			GameObject obj = UnityEngine.Object.Instantiate(m_cnyFireworkParticlePrefab, m_cnyFireworkParticleContainer.transform);
			CnyFireworkParticle particle = obj.GetComponent<CnyFireworkParticle>();
			particle.Pool = true;
			m_fireworkParticleList.Add(particle);
		}
	}

	/// <summary>
	/// Waits for server time sync, then polls each frame until local-zone time reaches the reset
	/// time; SetNextResetCollectTime then schedules the next one and starts a fresh watcher, so the
	/// cycle repeats daily.
	/// </summary>
	IEnumerator UpdateResetCountTime()
	{
		while (true)
		{
			if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
			{
				yield return null;
				continue;
			}

			DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
			int result = DateTime.Compare(tzDate, m_resetCollectCountTime);
			if (result >= 0)
			{
				SetNextResetCollectTime();
				break;
			}
			yield return null;
		}
	}

	public void PurchaseIAPBundle()
	{
		m_eventBundlePurchased = true;
		SaveSystem.SaveGame(true);
	}

	public void PurchaseIAPStaffChest()
	{
		m_eventStaffChestPurchased = true;
		SaveSystem.SaveGame(true);
	}

	public void SetNextResetCollectTime()
	{
		GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
	}

	/// <summary>
	/// Next reset is midnight after the current local-zone day, e.g. 15:30 on one day gives 00:00
	/// the next; the daily count is zeroed and a new watcher started before saving.
	/// </summary>
	IEnumerator SetNextResetCollectTimeRoutine()
	{
		while (true)
		{
			if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
			{
				yield return null;
				continue;
			}

			DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
			m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1);
			Debug.Log("next reset: " + m_resetCollectCountTime);
			m_collectedCount = 0;
			GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
			break;
		}
		SaveSystem.SaveGame(false);
	}

	/// <summary>
	/// Obscured values convert to plain types as they are copied into the save object.
	/// </summary>
	public override string GetSave()
	{
		return JsonConvert.SerializeObject(new EventLoadSaveData()
		{
			m_eventCode = m_eventCode,
			m_packetPoints = m_packetPoints,
			m_eventStarted = m_eventStarted,
			m_collectCount = m_collectedCount,
			m_fireRocketLvl = m_fireRocketLvl,
			m_resetCollectCountTime = m_resetCollectCountTime,
			m_shownLastChance = m_shownLastChance,
			m_cnyChest2019Purchased = m_cnyChest2019Purchased,
			m_eventBundlePurchased = m_eventBundlePurchased,
			m_eventStaffChestPurchased = m_eventStaffChestPurchased,
			m_trackedFirstDressComplete = m_trackedFirstDressComplete,
			m_rocketOutTime = m_rocketOutTime,
			m_miniChestBought = m_miniChestBought,
			m_miniChestLvl = m_miniChestLvl
		});
	}

	/// <summary>
	/// A save from a different event code is discarded and NewStart resets progress; otherwise
	/// every persisted field is restored.
	/// </summary>
	public override void Load(string loadData)
	{
		EventLoadSaveData saveData = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);
		if (saveData.m_eventCode != m_eventCode)
		{
			NewStart();
		}
		else
		{
			m_eventCode = saveData.m_eventCode;
			m_packetPoints = saveData.m_packetPoints;
			m_eventStarted = saveData.m_eventStarted;
			m_collectedCount = saveData.m_collectCount;
			m_fireRocketLvl = saveData.m_fireRocketLvl;
			m_resetCollectCountTime = saveData.m_resetCollectCountTime;
			m_shownLastChance = saveData.m_shownLastChance;
			m_cnyChest2019Purchased = saveData.m_cnyChest2019Purchased;
			m_eventBundlePurchased = saveData.m_eventBundlePurchased;
			m_eventStaffChestPurchased = saveData.m_eventStaffChestPurchased;
			m_trackedFirstDressComplete = saveData.m_trackedFirstDressComplete;
			m_rocketOutTime = saveData.m_rocketOutTime;
			m_miniChestBought = saveData.m_miniChestBought;
			m_miniChestLvl = saveData.m_miniChestLvl;
		}
	}
}
