/*
 * Keeps one EventMission per active game event, keyed by EVENT_MISSION_TYPE. At InitManager each
 * Check method asks GameEventManager whether its event id is active. If it is, the method builds
 * that event's mission and either restores it from the saved string for its key or starts it
 * fresh, and StartEvent later calls Init on every built mission. Saving writes each built
 * mission's GetSave string into m_eventMissionSave and serializes that whole dictionary, so saved
 * strings for events not active this session are carried forward unchanged.
 */
using System.Collections.Generic;

public class EventMissionManager : ManagerBase<EventMissionManager>, ISaveGameDataHandler
{
	/// <summary>
	/// Members are the keys of the saved JSON map, so renaming or removing one affects which saved
	/// entries load.
	/// </summary>
	public enum EVENT_MISSION_TYPE
	{
		EvtEasterCollectEggs,
		EvtEasterSpotTheBunny,
		EvtInstaDress,
		EvtHalloweenCollectPumpkin,
		EvtCnyCollectPackets,
		EvtChristmasCollectCookie,
		EvtRioCarnivalCollectFeathers,
		EvtRamadanCollectStars,
		EvtMidAutumnCollectMooncake,
		EvtThanksGivingCollectStar,
		EvtForestDayCollectAcorn,
		EvtEvmevanDayCollectToken,
		EvtFightCovid,
		EvtMayCovidCollectHearts,
		EvtFairyDayCollectWand,
		EvtSummerCollectFruit
	}

	/// <summary>
	/// Missions built this session, one per active event; GetEventMission reads from it.
	/// </summary>
	private Dictionary<EVENT_MISSION_TYPE, EventMission> m_eventMissionList = new Dictionary<EVENT_MISSION_TYPE, EventMission>();

	/// <summary>
	/// Serialized mission state per type, kept across sessions even for events that are no longer
	/// active.
	/// </summary>
	private Dictionary<EVENT_MISSION_TYPE, string> m_eventMissionSave = new Dictionary<EVENT_MISSION_TYPE, string>();

	protected override void InitManager()
	{
		// Saved state reaches the missions only if LoadSaveGameData has filled m_eventMissionSave
		// before InitEventMission runs on the next line.
		SaveSystem.RegisterSaveKey("EVENT_MISSION_KEY", this);
		InitEventMission();
	}

	protected override void StartManager()
	{
	}

	/// <summary>
	/// Each check may run only once, since a second run would hit Dictionary.Add with keys already
	/// present and throw.
	/// </summary>
	private void InitEventMission()
	{
		CheckEasterEvent();
		CheckInstaDressEvent();
		CheckHalloweenEvent();
		CheckChristmasEvent();
		CheckCnyEvent();
		CheckRioCarnivalEvent();
		CheckRamadanEvent();
		CheckMidAutumnEvent();
		CheckThanksGivingEvent();
		CheckForestDayEvent();
		CheckEvmevanDayEvent();
		CheckFightCovidEvent();
		CheckMayCovidEvent();
		CheckFairyDayEvent();
		CheckSummerEvent();
	}

	/// <summary>
	/// Initializes only the missions built at startup; an event that becomes active later is not
	/// picked up by this loop.
	/// </summary>
	public void StartEvent()
	{
		foreach (KeyValuePair<EVENT_MISSION_TYPE, EventMission> item in m_eventMissionList)
		{
			item.Value.Init();
		}
	}

	/// <summary>
	/// Pattern shared by every check below: if the event id is active, create the mission, Load its
	/// saved string when its key exists or NewStart otherwise, then register it under the key.
	/// Inactive events get no entry, so GetEventMission returns false for them.
	/// </summary>
	private void CheckEasterEvent()
	{
		string text = "EASTER_2019";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			// The class EvtEasterCollectEgg is stored under the key EvtEasterCollectEggs; the key,
			// not the class name, links it to its saved string.
			EventMission eventMission = new EvtEasterCollectEgg(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtEasterCollectEggs))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtEasterCollectEggs]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtEasterCollectEggs, eventMission);
		}
	}

	/// <summary>
	/// Same pattern, pairing the EvtInstaDress class with the key of the same name.
	/// </summary>
	private void CheckInstaDressEvent()
	{
		string text = "INSTA_DRESS_2020";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtInstaDress(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtInstaDress))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtInstaDress]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtInstaDress, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtHalloweenCollectPumpkin class and key.
	/// </summary>
	private void CheckHalloweenEvent()
	{
		string text = "HALLOWEEN_2019";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtHalloweenCollectPumpkin(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtCnyCollectPackets class and key.
	/// </summary>
	private void CheckCnyEvent()
	{
		string text = "CNY_2020";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtCnyCollectPackets(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtCnyCollectPackets))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtCnyCollectPackets]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtCnyCollectPackets, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtChristmasCollectCookie class and key; this check runs before
	/// CheckCnyEvent, which makes no difference since each mission has its own key.
	/// </summary>
	private void CheckChristmasEvent()
	{
		string text = "CHRISTMAS_2019";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtChristmasCollectCookie(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtChristmasCollectCookie))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtChristmasCollectCookie]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtChristmasCollectCookie, eventMission);
		}
	}

	private void CheckRioCarnivalEvent()
	{
		string text = "RIO_CARNIVAL_2019";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			// The class EvtRioCarnival is stored under the key EvtRioCarnivalCollectFeathers, so
			// that key decides which saved string it loads.
			EventMission eventMission = new EvtRioCarnival(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtRamadanCollectStars class and key.
	/// </summary>
	private void CheckRamadanEvent()
	{
		string text = "RAMADAN_2019";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtRamadanCollectStars(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtRamadanCollectStars))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtRamadanCollectStars]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtRamadanCollectStars, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtMidAutumnCollectMooncake class and key.
	/// </summary>
	private void CheckMidAutumnEvent()
	{
		string text = "MID_AUTUMN_2019";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtMidAutumnCollectMooncake(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtMidAutumnCollectMooncake))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtMidAutumnCollectMooncake]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtMidAutumnCollectMooncake, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtThanksGivingCollectStar class and key.
	/// </summary>
	private void CheckThanksGivingEvent()
	{
		string text = "THANKS_GIVING_2019";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtThanksGivingCollectStar(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtThanksGivingCollectStar))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtThanksGivingCollectStar]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtThanksGivingCollectStar, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtForestDayCollectAcorn class and key.
	/// </summary>
	private void CheckForestDayEvent()
	{
		string text = "FOREST_DAY_2020";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtForestDayCollectAcorn(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtForestDayCollectAcorn))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtForestDayCollectAcorn]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtForestDayCollectAcorn, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtEvmevanDayCollectToken class and key.
	/// </summary>
	private void CheckEvmevanDayEvent()
	{
		string text = "EVMEVAN_DAY_2020";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtEvmevanDayCollectToken(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtFightCovid class and key.
	/// </summary>
	private void CheckFightCovidEvent()
	{
		string text = "COVID_19";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtFightCovid(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtFightCovid))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtFightCovid]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtFightCovid, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtMayCovidCollectHearts class and key.
	/// </summary>
	private void CheckMayCovidEvent()
	{
		string text = "MAY_COVID_19";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtMayCovidCollectHearts(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtMayCovidCollectHearts))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtMayCovidCollectHearts]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtMayCovidCollectHearts, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtFairyDayCollectWand class and key.
	/// </summary>
	private void CheckFairyDayEvent()
	{
		string text = "FAIRY_DAY_2020";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtFairyDayCollectWand(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtFairyDayCollectWand))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtFairyDayCollectWand]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtFairyDayCollectWand, eventMission);
		}
	}

	/// <summary>
	/// Same pattern for the EvtSummerCollectFruit class and key.
	/// </summary>
	private void CheckSummerEvent()
	{
		string text = "SUMMER_2020";
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive(text))
		{
			EventMission eventMission = new EvtSummerCollectFruit(text);
			if (m_eventMissionSave.ContainsKey(EVENT_MISSION_TYPE.EvtSummerCollectFruit))
			{
				eventMission.Load(m_eventMissionSave[EVENT_MISSION_TYPE.EvtSummerCollectFruit]);
			}
			else
			{
				eventMission.NewStart();
			}
			m_eventMissionList.Add(EVENT_MISSION_TYPE.EvtSummerCollectFruit, eventMission);
		}
	}

	/// <summary>
	/// Works like TryGetValue: it gives the mission and true when that mission was built this
	/// session, or null and false otherwise.
	/// </summary>
	public bool GetEventMission(EVENT_MISSION_TYPE type, out EventMission mission)
	{
		if (m_eventMissionList.ContainsKey(type))
		{
			mission = m_eventMissionList[type];
			return true;
		}
		mission = null;
		return false;
	}

	/// <summary>
	/// Nothing to reset: with no save, the saved-string dictionary stays empty and every active
	/// event takes the NewStart path.
	/// </summary>
	public void LoadDefaultData()
	{
	}

	public string GetSaveGameData()
	{
		// Refreshes entries only for missions built this session; other keys keep their last saved
		// string.
		foreach (KeyValuePair<EVENT_MISSION_TYPE, EventMission> item in m_eventMissionList)
		{
			if (m_eventMissionSave.ContainsKey(item.Key))
			{
				m_eventMissionSave[item.Key] = item.Value.GetSave();
			}
			else
			{
				m_eventMissionSave.Add(item.Key, item.Value.GetSave());
			}
		}
		return Newtonsoft.Json.JsonConvert.SerializeObject(m_eventMissionSave);
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		// Replaces the whole saved-string map; missions already built are not reloaded from it.
		m_eventMissionSave = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<EVENT_MISSION_TYPE, string>>(dataString);
	}
}
