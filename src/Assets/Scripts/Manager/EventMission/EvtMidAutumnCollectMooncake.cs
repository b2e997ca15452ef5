/*
 * Runs a seasonal mission in which a bird appears on a timer, and tapping it awards mooncake
 * points. The points buy an escalating mini chest or an event dress, and gems can cover any
 * shortfall. InitInternal uses the saved start flag and whether the event is active before its
 * grace period to choose one path: show the event buttons and resume the spawn timer, wait for
 * stage progress, or quit. A collected point runs CollectedPoint, which schedules the next bird
 * through InitTimer. Once the spawn count reaches SPAWN_AD, a tap opens an ad prompt instead, and
 * RewardAdsWatched grants the points. A daily collect count resets at local midnight through
 * coroutines that poll synced server time. GetSave and Load persist state as JSON, and a save with
 * a different event code is discarded through NewStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

public class EvtMidAutumnCollectMooncake : EventMission
{

	//save
	public class EventLoadSaveData
	{
		public string m_eventCode ;
		public int m_collectedPoints;
		public int m_collectedCount;
		public bool m_eventStarted;
		public DateTime m_resetCollectCountTime;
		public DateTime m_birdOutTime;
		public bool m_shownLastChance;
		public bool m_midAutumnBundle2019Purchased;
		public bool m_trackedFirstDressComplete;
		public int m_miniChestLvl;
		public int m_miniChestBought;
	}

	public event Action m_onPointUpdateUI;
	
	public ObscuredInt m_collectedPoints;
	public ObscuredInt m_pointsGoalCount;
	/// <summary>
	/// Taps counted since the last daily reset; above 49 it lengthens the delay before the next
	/// bird.
	/// </summary>
	public ObscuredInt m_collectedCount;
	
	private List<MidAutumnBird> m_birdList = new List<MidAutumnBird>();
	private List<MidAutumnMooncake> m_pointObjList = new List<MidAutumnMooncake>();

	/// <summary>
	/// Ranges from 1 to MINI_CHEST_MAX_LVL and sets both the chest price and its contents; it stops
	/// rising at the cap while m_miniChestBought keeps counting.
	/// </summary>
	public ObscuredInt m_miniChestLvl;
	public int m_miniChestBought;

	public ObscuredBool m_midAutumnBundle2019Purchased;
	private bool m_trackedFirstDressComplete;
	//default value
	public const int CHEST_COST = 300;
	public const int DRESS_COST = 500;
	public const int SPAWN_AD = 5;
	public const int AD_REWARD = 10;
	public const int MINI_CHEST_MAX_LVL = 10;
	//dress
	public const int IAP_DRESS_ID = 38;
	public const int EVENT_DRESS_ID = 39;
	
	

	private TimerCooldown m_spawnTimer;
	private GameObject m_pointContainer;
	private GameObject m_pointPrefab;
	private GameObject m_birdContainer;
	private GameObject m_birdPrefab;
	/// <summary>
	/// Set by SpawnBird and cleared by OnClickBird; while it is true, InitTimer will not start a
	/// new countdown.
	/// </summary>
	private bool m_birdInScreen;

	private DateTime m_resetCollectCountTime;
	/// <summary>
	/// Server UTC time at which the next bird is due, saved so a reload can resume or fire the
	/// pending spawn.
	/// </summary>
	private DateTime m_birdOutTime;
	private bool m_unlockEvent;
	
	/// <summary>
	/// Incremented on each spawn and reset to 0 when a tap shows the ad prompt; it is not part of
	/// the save, so it restarts from its default after a reload.
	/// </summary>
	public int m_spawnBirdCount;
	public bool m_shownLastChance;

	public bool CanClaim
	{
		get
		{
			return m_missionComplete;
		}
	}

	public bool IntroFirstTime => m_collectedPoints == 0;
	
	public bool EventUnlock
	{
		get
		{
			// Any prestige unlocks the event; otherwise the stage must reach m_eventStageUnlock,
			// which InitInternal sets to 11.
			return ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0
				|| ManagerBase<PlayerManager>.Instance.Stage >= m_eventStageUnlock;
		}
	}

	public bool AllIAPPurchased
	{
		get
		{
			// Requires both the bundle flag and ownership of the IAP dress body piece.
			return m_midAutumnBundle2019Purchased && ManagerBase<AvatarManager>.Instance.GetDress(IAP_DRESS_ID, DressData.DRESS_TYPE.Body).m_owned;
		}
	}

	public bool AllDressPurchased
	{
		get
		{
			// Checks only the head pieces of the IAP dress and the event dress.
			if (ManagerBase<AvatarManager>.Instance.GetDress(IAP_DRESS_ID, DressData.DRESS_TYPE.Head).m_owned &&
			    ManagerBase<AvatarManager>.Instance.GetDress(EVENT_DRESS_ID, DressData.DRESS_TYPE.Head).m_owned)
			{
				return true;
			}

			return false;
		}
	}

	public bool EventDress2019Purchased
	{
		get
		{
			return ManagerBase<AvatarManager>.Instance.GetDress(EVENT_DRESS_ID, DressData.DRESS_TYPE.Head).m_owned ||
			       ManagerBase<AvatarManager>.Instance.GetDress(EVENT_DRESS_ID, DressData.DRESS_TYPE.Body).m_owned;
		}
	}

	public bool IsCollectStarCompleteDress
	{
		get
		{
			return m_collectedPoints >= DRESS_COST;
		}
	}

	public bool IsCollectStarCompleteChest
	{
		get
		{
			// Price grows with the chest level, so the same point total can pass at level 1 (300)
			// and fail at level 2 (400).
			return m_collectedPoints >= GetMiniChestPrice();
		}
	}
	
	public EvtMidAutumnCollectMooncake(string eventCode) : base(eventCode)
	{
		m_eventCode = eventCode;
	}

	protected override void InitInternal()
	{
		m_spawnTimer = new TimerCooldown(false, false);

		m_eventStageUnlock = 11;
		// The goal equals the dress cost, so progress is measured against the 500-point dress
		// rather than the chest.
		m_pointsGoalCount = DRESS_COST;
		
		m_pointContainer = new GameObject("MidAutumnPointContainer");
		// Both containers sit at z = -360, the same depth RewardAdsWatched uses for its spawn
		// point.
		m_pointContainer.transform.SetPositionZ(-360);
		
		m_birdContainer = new GameObject("MidAutumnBirdContainer");
		m_birdContainer.transform.SetPositionZ(-360);
		m_birdPrefab = Resources.Load("Objects/MidAutumnBird") as GameObject;
		m_pointPrefab = Resources.Load("Objects/MidAutumnPointObj") as GameObject;
		
		m_spawnTimer.SetUpdateCompleteCallback(OnTimerEnd);
		
		if (m_eventStarted)
		{
			//created
			Debug.Log("[EVT_MID_AUTUMN] STARTED EVENT");
			if(MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("MID_AUTUMN_2019"))
			{
				ManagerBase<StageManagerUI>.Instance.DisplayMidAutumnEventButtonUI(true, false);
				
				if (!AllIAPPurchased)
				{
					ManagerBase<StageManagerUI>.Instance.DisplayMidAutumnIAPButtonUI(true, false);
				}

				// If the saved bird-out time has already passed, a bird spawns at once instead of
				// a timer being restarted.
				if (MonoSingleton<TimeManager>.Instance.ServerUtcTime.CompareTo(m_birdOutTime) >= 0)
				{
					OnTimerEnd();
				}
				else
				{
					// In this branch passTime is negative, because server time is still before the
					// saved bird-out time.
					TimeSpan passTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_birdOutTime;
					InitTimer((float) passTime.TotalSeconds);
				} 
				m_shownLastChance = false;
			} else
			{
				if (!m_shownLastChance)
				{
					// Shown on each init after the event goes inactive, until QuitEvent sets
					// m_shownLastChance.
					ManagerBase<StageManagerUI>.Instance.DisplayMidAutumnMainPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
				}
			}
		}
		else
		{
			Debug.Log("[EVT_MID_AUTUMN] EVENT NOT STARTED");
			// still not created/unlocked
			if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("MID_AUTUMN_2019"))
			{
				// waiting for player to get stage unlock
				m_unlockEvent = EventUnlock;
				if (!m_unlockEvent)
				{
					// Stays subscribed until CheckProgress sees the unlock condition, then
					// unsubscribes itself.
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

	public int GetChestDiamondPrice
	{
		get
		{
			// Gem cost is the part of the chest price the points do not cover; for example, level
			// 2 (400) with 250 points costs 150 gems.
			return GetMiniChestPrice() - m_collectedPoints;
		}
	}

	public int GetDressDiamondPrice
	{
		get
		{
			return DRESS_COST - m_collectedPoints;
		}
	}

	public void SetNextResetCollectTime()
	{
		GameSystem.RunStaticClassCoroutine(SetNextResetCollectTimeRoutine());
	}

	/// <summary>
	/// Waits frame by frame for server time sync, then sets the reset to the next local midnight,
	/// zeroes the daily count, and starts the watcher for that moment.
	/// </summary>
	private IEnumerator SetNextResetCollectTimeRoutine()
	{
		while (true)
		{
			if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
			{
				yield return null;
				continue;
			}

			DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
			m_resetCollectCountTime = new DateTime(tzDate.Year, tzDate.Month, tzDate.Day).AddDays(1.0);
			
			Debug.Log($"next reset: {m_resetCollectCountTime}");
			m_collectedCount = 0;
			GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
			break;
		}
		// Runs only after the loop breaks, so the new reset time and the zeroed count are saved
		// together.
		SaveSystem.SaveGame(false);
	}

	private void CheckProgress()
	{
		if (!m_unlockEvent)
		{
			if (EventUnlock)
			{
				ManagerBase<PlayerManager>.Instance.m_isProgress -= CheckProgress;
				m_unlockEvent = true;
				// The first bird appears immediately on unlock, with no timer.
				SpawnBird().Play();
				m_spawnBirdCount += 1;
			}
		}
	}

	private void InitTimer()
	{
		//when there is bird on screen, stops timer
		if (m_birdInScreen)
		{
			return;
		}
		//timer started, always keep older counter
		if (m_spawnTimer.CountDownStarted)
		{
			return;
		}

		//first spawn bird after 10sec
		float firstWaitTime = 10.0f;
		//when player collect more than 50, spawn bird faster
		//lowest delay = 10sec, 60 = 20sec, 100 = 60sec 
		if (m_collectedCount > 49)
		{
			// Adds one second per tap past 49 and clamps the total to 10–60 seconds; for example,
			// a count of 59 gives 10 + 10 = 20 seconds, and 100 gives 61, clamped to 60.
			firstWaitTime += (m_collectedCount + 1) - 50;
			firstWaitTime = Mathf.Clamp(firstWaitTime, 10, 60);
		}
		m_birdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(firstWaitTime);
		m_spawnTimer.SetOutTime(firstWaitTime);
		
		m_spawnTimer.Start();
	}
	
	/// <summary>
	/// Variant used on resume, with a 15-second base clamped to 15–60 before timePassed is applied.
	/// </summary>
	private void InitTimer(float timePassed)
	{
		//when there is bird on screen, stops timer
		if (m_birdInScreen)
		{
			return;
		}
		//timer started, always keep older counter
		if (m_spawnTimer.CountDownStarted)
		{
			return;
		}

		//first spawn bird after 15sec
		float firstWaitTime = 15.0f;
		//when player collect more than 50, spawn bird faster
		//lowest delay = 15sec, highest = 60sec
		if (m_collectedCount > 49)
		{
			firstWaitTime += (m_collectedCount + 1) - 50;
			firstWaitTime = Mathf.Clamp(firstWaitTime, 15, 60);
		}
		
		// With the negative value InitInternal passes, subtracting lengthens the wait; for
		// example, 20 seconds still remaining gives 15 + 20 = 35 seconds.
		firstWaitTime -= timePassed;
		m_birdOutTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddSeconds(firstWaitTime);
		m_spawnTimer.SetOutTime(firstWaitTime);
		
		m_spawnTimer.Start();
	}

	void OnTimerEnd()
	{
		//when event not active, stop spawn
		if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("MID_AUTUMN_2019"))
		{
			return;
		}

		SpawnBird().Play();
		m_spawnBirdCount += 1;
	}
	
	public void OnClickBird(Vector3 pos)
	{
		int getMooncakeNum = 1;
		m_birdInScreen = false;
		// The first tap before the event starts shows the intro and awards one point with no
		// mooncake animation; CollectedPoint then marks the event as started.
		if (!m_eventStarted)
		{
			ManagerBase<StageManagerUI>.Instance.DisplayMidAutumnIntroOverlay();
			CollectedPoint(getMooncakeNum);
		}
		else
		{
			if (m_spawnBirdCount < SPAWN_AD)
			{
				GameSystem.RunStaticClassCoroutine(SpawnPointRoutine(getMooncakeNum, pos));
				CollectedPoint(getMooncakeNum);
			}
			else
			{
				// This branch awards no points and does not call InitTimer, so the next bird waits
				// until RewardAdsWatched runs CollectedPoint.
				m_spawnBirdCount = 0;
				ManagerBase<StageManagerUI>.Instance.DisplayMidAutumnAdsUI(StageManagerUI.POP_STYLE.Stack); 
			}
		}
	}

	public void CollectedPoint(int count)
	{
		if (!m_eventStarted)
		{
			// Runs before the counters change, so the first collection also starts the daily-reset
			// watcher.
			EnterEventAnalytic();
			GameSystem.RunStaticClassCoroutine(UpdateResetCountTime());
		}
		
		m_collectedPoints += count;
		m_collectedCount += 1;

		// m_birdInScreen was already cleared by the tap, so this normally schedules the next bird.
		InitTimer();
		if (m_onPointUpdateUI != null)
			m_onPointUpdateUI();
		
		SaveSystem.SaveGame(false);
	}

	public int GetMiniChestPrice()
	{
		// Level 1 costs 300 and each level adds 100, up to 1200 at level 10.
		int newPrice = CHEST_COST + ((m_miniChestLvl - 1) * 100);
		
		return newPrice;
	}

	public void PurchaseIAP2019Chest()
	{
		m_midAutumnBundle2019Purchased = true;
		SaveSystem.SaveGame(true);
	}

	public void BuyMiniChest(bool withDiamond, Callback completeAnim)
	{
		// The chest contents are taken at the current level, before the level increases further
		// down.
		ChestPurchaseResult result = ManagerBase<ChestManager>.Instance.PurchaseChest(GetMiniChestData());
		if (withDiamond)
		{
			ManagerBase<PlayerManager>.Instance.AddGems(-GetChestDiamondPrice, true);
			m_collectedPoints = 0;
		}
		else
		{
			// Uses the price at the pre-increment level, matching the contents above; any negative
			// result is clamped to zero just below.
			m_collectedPoints -= GetMiniChestPrice();
		}

		if (m_collectedPoints < 0)
		{
			m_collectedPoints = 0;
		}
		
		if (m_onPointUpdateUI != null)
			m_onPointUpdateUI();

		ManagerBase<AnalyticsManager>.Instance.BoughtMidAutumnMiniChest();
		
		m_miniChestBought += 1;
		if (m_miniChestLvl < MINI_CHEST_MAX_LVL)
		{
			m_miniChestLvl += 1;	
		}
		
		SaveSystem.SaveGame(false);

		ManagerBase<StageManagerUI>.Instance.DisplayDiscoverChestPopUp(result, ChestDiscoverUI.CHEST_TYPE.MidAutumn2019Chest, StageManagerUI.POP_STYLE.Stack, completeAnim);
	}

	public ChestShopItem GetMiniChestData()
	{
		ChestShopItem data = new ChestShopItem();
		
		// A level outside 1–10, such as 0, falls to the default of one orb and one staff.
		switch (m_miniChestLvl)
		{
			case 1:
				data.m_orbQuantity = 5;
				data.m_staffQuantity = 1;
				break;			
			case 2:
				data.m_orbQuantity = 6;
				data.m_staffQuantity = 1;
				break;
			case 3:
				data.m_orbQuantity = 7;
				data.m_staffQuantity = 2;
				break;
			case 4:
				data.m_orbQuantity = 8;
				data.m_staffQuantity = 2;
				break;
			case 5:
				data.m_orbQuantity = 9;
				data.m_staffQuantity = 3;
				break;
			case 6:
				data.m_orbQuantity = 10;
				data.m_staffQuantity = 4;
				break;
			case 7:
				data.m_orbQuantity = 11;
				data.m_staffQuantity = 4;
				break;
			case 8:
				data.m_orbQuantity = 12;
				data.m_staffQuantity = 5;
				break;
			case 9:
				data.m_orbQuantity = 13;
				data.m_staffQuantity = 5;
				break;
			case 10:
				data.m_orbQuantity = 14;
				data.m_staffQuantity = 5;
				break;
			default:
				data.m_orbQuantity = 1;
				data.m_staffQuantity = 1;
				break;
		}

		return data;
	}
	
	public void RewardAdsWatched(bool watchAds)
	{
		int midAutumn = 1;
		Vector3 spawnLoc = Vector3.zero;
		// The visuals start at the world origin, at the container depth.
		spawnLoc.z = -360;
		if (watchAds)
		{
			// A watched ad gives AD_REWARD (10) points; a declined one still gives one point so
			// the bird cycle continues.
			midAutumn = AD_REWARD;
			GameSystem.RunStaticClassCoroutine(SpawnPointRoutine(midAutumn , spawnLoc));
		}
		else
		{
			midAutumn = 1;
			GameSystem.RunStaticClassCoroutine(SpawnPointRoutine(midAutumn, spawnLoc));
		}
		CollectedPoint(midAutumn);
	}

	public void BuyMidAutumnDress2019(bool withDiamond, Callback completeCallback)
	{
		if (withDiamond)
		{
			ManagerBase<PlayerManager>.Instance.AddGems(-GetDressDiamondPrice, true);
			// Paying with gems spends the whole point balance and charges gems only for the gap to
			// DRESS_COST.
			m_collectedPoints = 0;
		}
		else
		{
			m_collectedPoints -= DRESS_COST;
		}

		if (m_collectedPoints < 0)
		{
			m_collectedPoints = 0;
		}
		
		if (m_onPointUpdateUI != null)
			m_onPointUpdateUI();
		
		DressData headData = AvatarSettings.Instance.GetDressById(EVENT_DRESS_ID, DressData.DRESS_TYPE.Head);
		DressData bodyData = AvatarSettings.Instance.GetDressById(EVENT_DRESS_ID, DressData.DRESS_TYPE.Body);
		
		// Grants both the head and body of the event dress, whatever was owned before.
		ManagerBase<AvatarManager>.Instance.GetNewDress(headData.m_id, headData.m_dressType, true);
		ManagerBase<AvatarManager>.Instance.GetNewDress(bodyData.m_id, bodyData.m_dressType, true);
		
		if (withDiamond)
		{
			ManagerBase<AnalyticsManager>.Instance.BoughtMidAutumnDress(headData.m_id, headData.m_dressType);
			ManagerBase<AnalyticsManager>.Instance.BoughtMidAutumnDress(bodyData.m_id, bodyData.m_dressType);
		}
		else
		{
			ManagerBase<AnalyticsManager>.Instance.CompleteMidAutumnDress(headData.m_id, headData.m_dressType);
			ManagerBase<AnalyticsManager>.Instance.CompleteMidAutumnDress(bodyData.m_id, bodyData.m_dressType);
		}

		// The first-dress analytic is sent once per save, guarded by a flag that is persisted.
		if (!m_trackedFirstDressComplete)
		{
			ManagerBase<AnalyticsManager>.Instance.FirstMidAutumnDressObtained();
			m_trackedFirstDressComplete = true;
		}
		
		GameSystem.RunStaticClassCoroutine(DisplayBoughtDress(completeCallback));
		
		SaveSystem.SaveGame(true);
	}

	/// <summary>
	/// Shows the head reward and then the body reward one after another, each time polling until
	/// that popup's close callback sets the flag.
	/// </summary>
	IEnumerator DisplayBoughtDress(Callback completeCallback)
	{
		bool displayed = false;
		
		ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(EVENT_DRESS_ID, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => {
			displayed = true;
		},StageManagerUI.POP_STYLE.Stack);
		
		while (!displayed)
			yield return null;
		
		displayed = false;
		
		ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(EVENT_DRESS_ID, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => {
			displayed = true;
		}, StageManagerUI.POP_STYLE.Stack);
		
		while (!displayed)
			yield return null;
		
		if(completeCallback != null)
			completeCallback();
	}
	
	public void EnterEventAnalytic()
	{
		// Fires the analytic and sets the started flag only once; later calls do nothing.
		if (!m_eventStarted)
		{
			ManagerBase<AnalyticsManager>.Instance.EnterMidAutumnEvent();
			m_eventStarted = true;
		}
	}
	
	IEnumerator SpawnPointRoutine(int num, Vector3 pos)
	{
		Vector3 currPos = pos;
		// Spawns one mooncake per point, 0.075 s apart, all at the same position, so 10 points
		// take about 0.75 s.
		for (int i = 0; i < num; i++)
		{
			SpawnPointObj(currPos);
			yield return new WaitForSeconds(0.075f);
			currPos = pos;
		}
	}

	public MidAutumnMooncake SpawnPointObj(Vector3 pos)
	{
		MidAutumnMooncake objInactive = null;
		//find inactive obj
		for (int i = 0; i < m_pointObjList.Count; i++)
		{
			if (!m_pointObjList[i].gameObject.activeSelf)
			{
				objInactive = m_pointObjList[i];
				break;
			}
		}

		//create new one
		if (objInactive == null)
		{
			GameObject midAutumnPoint = GameObject.Instantiate(m_pointPrefab, m_pointContainer.transform) as GameObject;
			MidAutumnMooncake pointObj = midAutumnPoint.GetComponent<MidAutumnMooncake>();
			objInactive = pointObj;
			m_pointObjList.Add(objInactive);
		}
		
		objInactive.transform.SetPositionXY(pos.x, pos.y);
		objInactive.Play();

		return objInactive;
	}

	private MidAutumnBird SpawnBird()
	{
		MidAutumnBird birdInstance = null;
		m_birdInScreen = true;
		
		//find inactive bird
		for (int i = 0; i < m_birdList.Count; i++)
		{
			if (!m_birdList[i].m_isInScreen)
			{
				birdInstance = m_birdList[i];
				break;
			}
		}

		//create new one if there is no inactive
		if (birdInstance == null)
		{
			GameObject midAutumnBird = GameObject.Instantiate(m_birdPrefab, m_birdContainer.transform) as GameObject;
			midAutumnBird.transform.localPosition = Vector3.zero;
			MidAutumnBird newBird = midAutumnBird.GetComponent<MidAutumnBird>();
			birdInstance = newBird;
			birdInstance.Init(this);
			m_birdList.Add(birdInstance);
		}

		return birdInstance;
	}

	private IEnumerator UpdateResetCountTime()
	{
		// Polls every frame until local time reaches m_resetCollectCountTime.
		// SetNextResetCollectTime then starts a fresh routine that schedules the next reset and
		// the next watcher, so the chain repeats daily.
		while (true)
		{
			if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
			{
				yield return null;
				continue;
			}

			DateTime tzDate = MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
			int compareVal = DateTime.Compare(tzDate, m_resetCollectCountTime);
			if (compareVal >= 0)
			{
				SetNextResetCollectTime();
				break;
			}
			
			yield return null;
		}
	}

	public override void NewStart()
	{
		m_collectedPoints = 0;
		m_collectedCount = 0;
		m_eventStarted = false;
		m_shownLastChance = false;
		
		m_collectedCount = 0;
		
		m_midAutumnBundle2019Purchased = false;
		m_trackedFirstDressComplete = false;
		
		// The chest level restarts at 1, which is the lowest level GetMiniChestData prices
		// normally.
		m_miniChestLvl = 1;
		m_miniChestBought = 0;
		SetNextResetCollectTime();
	}
	
	public override void QuitEvent()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayMidAutumnEventButtonUI(false, false);
		// Setting this flag stops InitInternal from showing the main popup again after the event
		// ends.
		m_shownLastChance = true;
		SaveSystem.SaveGame(true);
	}

	public override string GetSave()
	{
		var save = new EventLoadSaveData();
		save.m_eventCode = m_eventCode;
		save.m_collectedPoints = m_collectedPoints;
		save.m_eventStarted = m_eventStarted;
		save.m_collectedCount = m_collectedCount;
		save.m_resetCollectCountTime = m_resetCollectCountTime ;
		save.m_shownLastChance = m_shownLastChance;
		save.m_midAutumnBundle2019Purchased = m_midAutumnBundle2019Purchased;
		save.m_trackedFirstDressComplete = m_trackedFirstDressComplete;
		save.m_birdOutTime = m_birdOutTime;
		save.m_miniChestLvl = m_miniChestLvl;
		save.m_miniChestBought = m_miniChestBought;
		
		return JsonConvert.SerializeObject(save);
	}

	public override void Load(string loadData)
	{
		var saveData = JsonConvert.DeserializeObject<EventLoadSaveData>(loadData);
		// A save from another event code is discarded and the state is reset through NewStart
		// instead.
		if (saveData.m_eventCode != m_eventCode)
		{
			Debug.Log("Detect an old version of the event!!!");
			NewStart();
			return;
		}
		m_eventCode = saveData.m_eventCode;
		m_collectedPoints = saveData.m_collectedPoints;
		m_eventStarted = saveData.m_eventStarted;
		m_collectedCount = saveData.m_collectedCount;
		m_resetCollectCountTime = saveData.m_resetCollectCountTime;
		m_shownLastChance = saveData.m_shownLastChance;
		m_midAutumnBundle2019Purchased = saveData.m_midAutumnBundle2019Purchased;
		m_trackedFirstDressComplete = saveData.m_trackedFirstDressComplete;
		m_birdOutTime = saveData.m_birdOutTime;
		m_miniChestLvl = saveData.m_miniChestLvl;
		m_miniChestBought = saveData.m_miniChestBought;	
	} 
	
}
