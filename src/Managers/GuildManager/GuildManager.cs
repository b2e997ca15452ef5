/*
 * Runs the client side of the guild feature as one manager. It loads guild settings and guild data
 * through Parse cloud functions and keeps the player's guild, members, boss, chat, rankings, join
 * requests and shop offers in shared fields, raising UI events after each change. Each public
 * entry point checks IsGuildFeatureEnable and then starts a coroutine. That coroutine calls a
 * cloud function, polls the task against a 30 second timeout, parses the JSON reply into the
 * fields, and then fires events and callbacks. Loading must finish first, because m_guildLoaded
 * gates every public server call. The class also tracks local light seeds, affection points and
 * materials, and it owns effect object pools, save data and tutorial animations.
 */
using Parse;
using System;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Holds all guild state for the session. Other code reaches it through the Instance that
/// ManagerBase provides. SaveSystem calls its ISaveGameDataHandler members under the GUILD_KEY key,
/// which is registered in InitManager.
/// </summary>
public class GuildManager : ManagerBase<GuildManager>, ISaveGameDataHandler
{
	#region Enum
	/// <summary>
	/// Chat message kinds. The integer values are sent as chatType in sendChat and read back from
	/// chatType in AddChatInfo, so existing values must keep their numbers. A member without an
	/// explicit value counts up from the one before it: LeaveGuild to KickMember are 11 to 13, and
	/// GuildTrophyGained to WarnMissingLeader are 21 to 23.
	/// </summary>
	public enum CHAT_TYPE
	{ 
		Unassigned = -2,
		Error = -1,
		NormalChat = 1,
		JoinGuild = 10,
		LeaveGuild,
		PassLeader,
		KickMember,
		FightGuildBoss = 20,
		GuildTrophyGained,
		InterimLeaderPromoted,
		WarnMissingLeader,
	}

	/// <summary>
	/// Chooses which cost column of a MaterialCost is read: m_craftCost for Craft and m_upgradeCost
	/// for Upgrade. CheckPurchaseable, CraftDress, GetMaterialNeeded and GetLightSeedCost all use
	/// it.
	/// </summary>
	public enum MATERIAL_CONSUME_TYPE
	{ 
		Craft = 0,
		Upgrade,
	}
	#endregion

	/// <summary>
	/// Also sets the starting size of the light seed, little girl and turtie pools. Each pool grows
	/// past this size when it runs out.
	/// </summary>
	public const int GUILD_MAX_MEMBER = 20;
	public const int MIN_LETTER_GUILDNAME = 4;
	/// <summary>
	/// Seconds passed to m_guildUpdateCooldown.Refresh after a successful guild update. Until the
	/// cooldown completes, m_canUpdateGuildData stays false.
	/// </summary>
	public const float REFRESH_TIMER = 120f; //in secs
	/// <summary>
	/// Number of GuildRanking slots that LoadGuild creates. GetGuildRankingInternal stores at most
	/// this many rows from the server list.
	/// </summary>
	public const int RANKING_MAX_DISPLAY_COUNT = 100;

	/// <summary>
	/// Days ahead of the local clock at which UpdateLeaderLocalNotification schedules the leader
	/// notification. LN_MISSING_LEADER is the tag passed along with it.
	/// </summary>
	public const int LN_NOTIFICATION_TIME = 12;//in days
	private const string LN_MISSING_LEADER = "GUILD_MISSING_LEADER";

	/// <summary>
	/// UI refresh hooks. Every raise site checks for null first, so having no subscribers is fine.
	/// </summary>
	public event Action m_onUpdateGuildInfoUI;
	public event Action m_onUpdateLightSeedUI;
	public event Action m_onUpdateMemberInfoUI;
	public event Action m_onUpdateAffectionUI;
	public event Action m_onUpdateGuildBossUI;
	public event Action m_onUpdateChatUI;
	public event Action m_onUpdateSeasonDress;

	/// <summary>
	/// LoadGuildConfig overwrites these defaults with server values on each load. The obscured
	/// types keep the values masked in memory but are read and written like int and float.
	/// </summary>
	[Header("Guild Settings")]
	public ObscuredInt m_guildCreateCost;
	public ObscuredInt m_guildCreateReward;
	public ObscuredInt m_guildJoinReward;
	public ObscuredInt m_guildMaxLevel;
	public ObscuredInt m_guildMaxAffection;
	public ObscuredInt m_guildMaxFightAgainToken;
	public ObscuredFloat m_guildAffectionRefreshTime;
	public ObscuredInt m_guildAffectionReward;
	public ObscuredFloat m_guildLeavePenaltyTime;
	public ObscuredFloat m_guildBossRespawnTime;
	public ObscuredFloat m_guildBossFightCooldown;
	public ObscuredInt m_guildFightAgainBaseCost;
	public ObscuredFloat m_guildBossFightTime;
	/// <summary>
	/// The chat settings also come from LoadGuildConfig, but they are stored as plain values.
	/// </summary>
	public float m_guildChatUpdateTime;
	public int m_guildChatLimit;
	/// <summary>
	/// Set by CraftDress, by CheckDressCrafted and from the save. Together with m_clickFightBoss it
	/// decides whether GetGuildBossDataInternal asks ShopManager to start the guild pack.
	/// </summary>
	public bool m_firstTimeCraft;

	/// <summary>
	/// LoadGuild creates this list once with RANKING_MAX_DISPLAY_COUNT reusable entries.
	/// m_playerGuildRanking is rebuilt from the last server row on each ranking fetch.
	/// </summary>
	public List<GuildRanking> m_guildRanking ;
	public GuildRanking m_playerGuildRanking = null;
	/// <summary>
	/// Replaced by each successful page from SearchGuildInternal.
	/// </summary>
	public List<SearchGuild> m_searchedGuild = new List<SearchGuild>();

	/// <summary>
	/// Search paging state: the page number to send next and the keyword it belongs to. A different
	/// keyword restarts at page 0.
	/// </summary>
	private int m_searchPagination = 0;
	private string m_previousSearchKeyword = string.Empty;

	//player data
	public ObscuredInt m_lightSeed;
	/// <summary>
	/// Displayed light seed count, which may trail m_lightSeed. AddDisplayLightSeed never lets it
	/// pass the real balance, and MatchDisplayLightSeed snaps it back to equal.
	/// </summary>
	public ObscuredInt m_displayLightSeed;
	/// <summary>
	/// Affection points, and the moment the current regeneration interval started counting.
	/// InitAffectionRegen and UpdateAffectionRoutine move that moment forward by one
	/// m_guildAffectionRefreshTime for each point granted.
	/// </summary>
	public ObscuredInt m_currAffectionPoints;
	public DateTime m_firstAffectionRegenTime;

	/// <summary>
	/// Dress ids whose promo has been watched. The list is saved and restored, and
	/// IsWatchedPromoBefore looks ids up in it.
	/// </summary>
	public List<int> m_watchedPromo = new List<int>();

	/// <summary>
	/// Filled by UpdateSeasonDressInfo: a row with saleId 1 goes to current, a row with saleId 2
	/// goes to previous.
	/// </summary>
	public SeasonDress m_previousSeasonDress = new SeasonDress();
	public SeasonDress m_currentSeasonDress = new SeasonDress();

	/// <summary>
	/// Null whenever the player has no guild. IsInGuild, MyMember and most guild calls depend on
	/// it. ResetToNewMember clears it together with the boss.
	/// </summary>
	private Guild m_playerGuild = null;
	private GuildBoss m_guildBoss = null;
	/// <summary>
	/// Server time before which a light seed boss fight is on cooldown. DamageGuildBossInternal
	/// pushes it forward, and ResetFightTimer sets it to now.
	/// </summary>
	private DateTime m_fightBossTime;
	/// <summary>
	/// IsPenalized stays true until this server time after the player leaves a guild.
	/// </summary>
	public DateTime m_leavingPenaltyTime;
	public DateTime m_guildShopMatBundleIAPEndTime;

	/// <summary>
	/// Names of members missing from the snapshot taken before an update. CheckNewMember appends to
	/// it and only ClearNewMember empties it, so names pile up across updates until cleared.
	/// </summary>
	public List<string> m_newMembersFound = new List<string>();
	/// <summary>
	/// Throttles guild refreshes. Its completion callback sets m_canUpdateGuildData back to true.
	/// </summary>
	public TimerCooldown m_guildUpdateCooldown;

	//Pool
	private GameObject m_lightSeedPrefab = null;
	private GameObject m_lightSeedPoolContainer = null;

	/// <summary>
	/// m_guildLoaded turns true only after LoadGuildInternal finishes every step. m_loadComplete is
	/// set whenever loading stops, on success or failure, and it also serves as the early-exit
	/// signal between load steps.
	/// </summary>
	public bool m_guildLoaded = false;
	public bool m_loadComplete = false;

	/// <summary>
	/// Handle of the running ChatFetchRoutine. It is kept so that only one poller runs and so that
	/// poller can be stopped.
	/// </summary>
	private Coroutine m_internalChatFetchRoutine = null;

	#region Chat
	/// <summary>
	/// Holds the fetched chat lines, the objectId map used to skip duplicates, and
	/// m_chatLastObjectId, which is the cursor sent with each chat request.
	/// </summary>
	public ChatQueueController m_chatQueueController = new ChatQueueController();
	[HideInInspector]
	public bool m_canUpdateChatData = true;
	/// <summary>
	/// Cleared after a successful guild update and by codes 1004 and 1009 in DisplayError. It is
	/// set again by the cooldown callback, after create or join, after a reload of an active guild,
	/// and after a boss reward claim.
	/// </summary>
	[HideInInspector]
	public bool m_canUpdateGuildData = true;
	#endregion

	#region Guild Material Data
	/// <summary>
	/// One entry per MaterialData in MaterialDataSettings, keyed by material id and built in
	/// InitLightSeeds. AddMaterial and the save loader ignore any id not in this map.
	/// </summary>
	public Dictionary<int, GuildMaterial> m_playerMaterials = new Dictionary<int, GuildMaterial>();
	public List<GuildShopMaterialBundleIAP> m_guildShopMaterialBundleIAPList = new List<GuildShopMaterialBundleIAP>();
	/// <summary>
	/// Non-empty while a material bundle offer is active. CanShowGuildShopMatBundleIAP tests
	/// exactly this.
	/// </summary>
	public string m_guildShopBundleIAPObjectId = string.Empty;
	#endregion

	#region LightSeed
	/// <summary>
	/// Reusable light seed effect objects. An inactive object counts as free.
	/// </summary>
	private List<LightSeedObj> m_lightSeedObjPool = new List<LightSeedObj>();
	#endregion
	#region Turtie And LilGirl On Logo
	/// <summary>
	/// Reusable logo figures. Each object's m_isPool flag marks whether it is available.
	/// </summary>
	private List<GuildTurtiePoolable> m_turtiePool = new List<GuildTurtiePoolable>();
	private List<GuildLittleGirlPoolable> m_littleGirlPool = new List<GuildLittleGirlPoolable>();
	private GameObject m_littleGirlPoolablePrefab = null;
	private GameObject m_littleGirlPoolContainer = null;
	private GameObject m_turtiePoolablePrefab = null;
	private GameObject m_turtiePoolContainer = null;
	#endregion

	/// <summary>
	/// One-shot flag read by DamageGuildBossInternal. When it is true, the fight cooldown is not
	/// started and the flag is cleared.
	/// </summary>
	public bool m_enterWithDiamonds;

	/// <summary>
	/// Chat polling back-off counter, running from 1 up to m_maxDelayToken. CalculateChatDelay
	/// turns it into seconds.
	/// </summary>
	int m_chatTokenDelay = 1;
	int m_maxDelayToken = 30;

	//notification
	private bool m_updateLeaderNotification = false;

	/// <summary>
	/// Result of the promotion log fetch. A value of 1 or -1 shows a popup in
	/// DisplayMemberPromotionLogPopUp, which then resets it to 0.
	/// </summary>
	private int m_promotionLog;
	private GameObject m_tutLightSeedObj;

	public GuildManager()
	{
	}

	/// <summary>
	/// Each guild buff level is worth 4 percent. CalculateTotalGuildBuffBoost multiplies the level
	/// by this.
	/// </summary>
	public float GuildBuffPercentPerLevel{ get{ return 4f; } }
	/// <summary>
	/// All three conditions must hold: the guild load finished, the device reports some network
	/// reachability, and a cloud user id exists. Every public server wrapper below returns silently
	/// when this is false.
	/// </summary>
	public bool IsGuildFeatureEnable
	{ 
		get
		{ 
			if(m_guildLoaded == false)
				return false;

			if(Application.internetReachability == NetworkReachability.NotReachable)
				return false;

			if(string.IsNullOrEmpty(CloudSaveManager.Instance.UserId))
				return false;

			return true;
		} 
	}

	/// <summary>
	/// Set only when a save from version 23 is loaded. StartManager then runs CheckDressCrafted
	/// once.
	/// </summary>
	private bool m_v58CheckDressCraft = false;

	/// <summary>
	/// Time left on the material bundle offer as hh:mm:ss. Once the end time has passed it returns
	/// the localized last chance text instead.
	/// </summary>
	public string GuildShopMatBundleIAPTimerFormatTxt 
	{
		get
		{
			TimeSpan timerCount = m_guildShopMatBundleIAPEndTime - TimeManager.Instance.ServerUtcTime;
			if(timerCount.TotalSeconds < 0){
				return Language.Get("ui_text_lastchance","Game");
			}
			return string.Format("{0}:{1}:{2}", timerCount.Hours.ToString("00"), timerCount.Minutes.ToString("00"), timerCount.Seconds.ToString("00"));
		}
	}

	public bool CanShowGuildShopMatBundleIAP{ get{ return string.IsNullOrEmpty(m_guildShopBundleIAPObjectId) == false; } }

	/// <summary>
	/// Requires the player to be in a guild. The cap is set from the member count in
	/// UpdateGuildInfo and replaced by the claimLightSeed reply.
	/// </summary>
	public int LightSeedMaxPool{ get{ return GuildManager.Instance.m_playerGuild.m_lightSeedMaxPool; } }

	public bool IsChatUpdateExist{ get{ return m_chatQueueController.m_isUpdateExist; } }
	/// <summary>
	/// False when no own member is known. Otherwise any level of 1 or more unlocks the fight.
	/// </summary>
	public bool IsUnlockBossFight{ get{ 
			if(MyMember == null){return false;}
			return MyMember.m_level >= 1; 
		} }
	public bool IsGuildBossLoaded{ get{ return m_guildBoss != null; } }
	/// <summary>
	/// The current season dress counts as loaded once a row with saleId 1 has been applied.
	/// </summary>
	public bool IsSeasonDressLoaded{ get{ return m_currentSeasonDress.m_saleId > 0; } }
	private bool m_clickFightBoss = false;
	#region Guild Info
	public Guild MyGuild{ get{ return m_playerGuild; } }
	public GuildBoss MyGuildBoss{ get{ return m_guildBoss; } }
	public bool IsGuildBossAlive{ 
		get
		{ 
			if(m_guildBoss == null){return false;}
			return m_guildBoss.IsBossAlive; 
		}
	}
	
	public int GuildBuffLevel
	{ 
		get
		{ 
			if(m_guildBoss == null){return 0;}
			return m_guildBoss.m_buffLevel;
		}
	}
	public bool NewMembersAvailable{ get{ return m_newMembersFound.Count > 0; } }

	#endregion
	#region Affection
	public bool CanGiveAffection{ get{ return (int)m_currAffectionPoints > 0; } }
	/// <summary>
	/// Seconds until the next affection point: the interval start plus one interval, minus server
	/// now, clamped to between 0 and one interval. With a 600 s interval that started 450 s ago it
	/// returns 150. Once overdue it returns 0, which UpdateAffectionRoutine treats as due.
	/// </summary>
	public float AffectionTimer
	{ 
		get
		{ 
			TimeSpan timerCount = m_firstAffectionRegenTime.AddSeconds((float)m_guildAffectionRefreshTime) - TimeManager.Instance.ServerUtcTime;
			float time = Mathf.Clamp((float)timerCount.TotalSeconds, 0f, (float)m_guildAffectionRefreshTime);
			return time;
		}
	}
	/// <summary>
	/// Remaining regeneration time as mm:ss, switching to hh:mm:ss from one hour upward. It shows
	/// 00:00 once the point is overdue.
	/// </summary>
	public string AffectionTimerFormatTxt
	{
		get
		{
			TimeSpan timerCount = m_firstAffectionRegenTime.AddSeconds((float)m_guildAffectionRefreshTime) - TimeManager.Instance.ServerUtcTime;
			if(timerCount.TotalSeconds < 0){
				return "00:00";
			}
			if(timerCount.TotalSeconds >= 3600){
				return string.Format("{0}:{1}:{2}", timerCount.Hours.ToString("00"), timerCount.Minutes.ToString("00"), timerCount.Seconds.ToString("00"));
			}else{
				return string.Format("{0}:{1}", timerCount.Minutes.ToString("00"), timerCount.Seconds.ToString("00"));
			}
		}
	}
	/// <summary>
	/// Progress of the current interval from 0 to 1. A zero interval is first replaced with 1 so
	/// the division below stays defined. At full affection the bar reads 1. Otherwise, with a 600 s
	/// interval and 150 s left, it is 1 - 150/600 = 0.75.
	/// </summary>
	public float AffectionTimerRatio
	{ 
		get
		{ 
			if((float)m_guildAffectionRefreshTime == 0f){
				m_guildAffectionRefreshTime = 1f;
			}

			if((int)m_currAffectionPoints == (int)m_guildMaxAffection){ return 1f; }
			float ratio = 1f - (AffectionTimer / (float)m_guildAffectionRefreshTime); 
			return ratio; 
		} 
	}
	#endregion

	#region Penalty
	/// <summary>
	/// True while the stored penalty end lies in the future. LoadDefaultData sets that end to
	/// DateTime.MinValue, so a fresh player is not penalized.
	/// </summary>
	public bool IsPenalized
	{ 
		get
		{
			return (m_leavingPenaltyTime - TimeManager.Instance.ServerUtcTime).TotalSeconds > 0; 
		}
	}
	public string PenaltyTimeTxtFormat
	{ 
		get
		{
			TimeSpan timerCount = m_leavingPenaltyTime - TimeManager.Instance.ServerUtcTime;
			if(timerCount.TotalSeconds < 0){
				return "00:00:00";
			}
			return string.Format ("{0}:{1}:{2}", timerCount.Hours.ToString("00"), timerCount.Minutes.ToString("00"), timerCount.Seconds.ToString("00"));
		}
	}
	#endregion

	#region Fight Boss
	/// <summary>
	/// True strictly after m_fightBossTime. ResetFightTimer sets that time to now, so a fight
	/// becomes possible as soon as server time moves on.
	/// </summary>
	public bool CanFightBoss
	{ 
		get
		{ 
			return DateTime.Compare(TimeManager.Instance.ServerUtcTime, m_fightBossTime) > 0;
		}
	}

	public string FightBossCooldownTxtFormat
	{ 
		get
		{
			TimeSpan timerCount = m_fightBossTime - TimeManager.Instance.ServerUtcTime;
			if(timerCount.TotalSeconds < 0){
				return "00:00:00";
			}
			return string.Format ("{0}:{1}:{2}", timerCount.Hours.ToString("00"), timerCount.Minutes.ToString("00"), timerCount.Seconds.ToString("00"));
		}
	}

	/// <summary>
	/// Returns 0 when not in a guild. Otherwise it is the elapsed share of the cooldown: with a
	/// 3600 s cooldown and 900 s left, 1 - 900/3600 = 0.75. It is 1 once the end has passed, and
	/// the result is clamped to 0 through 1 in case the stored end lies more than one cooldown
	/// ahead.
	/// </summary>
	public float FightBossTimerRatio
	{
		get
		{
			if(IsInGuild == false){ return 0f; }
			float ratio = 0;
			TimeSpan timerCount = m_fightBossTime - TimeManager.Instance.ServerUtcTime;
			if(timerCount.TotalSeconds > 0){
				ratio = 1f - ((float)timerCount.TotalSeconds / GuildManager.Instance.m_guildBossFightCooldown);
			}else{
				ratio = 1f;
			}

			if(ratio > 1f){ ratio = 1f; }
			if(ratio < 0f){ ratio = 0f; }
			return ratio;
		}
	}
	#endregion

	public bool IsAffectionMax{ get{ return (int)m_currAffectionPoints >= (int)m_guildMaxAffection; } }
	/// <summary>
	/// Requires a guild. A normal member gets the join reward, the leader gets the create reward,
	/// and any other position gets 0.
	/// </summary>
	public int WelcomeLightSeed
	{
		get
		{ 
			if(MyMember.m_positionType == GuildMember.POSITION_TYPE.NormalMember) {return (int)m_guildJoinReward;}
			if(MyMember.m_positionType == GuildMember.POSITION_TYPE.Leader){ return (int)m_guildCreateReward; }
			return 0;
		}
	}
	public bool IsInGuild{ get{ return m_playerGuild != null; } }
	/// <summary>
	/// These read through m_playerGuild, so the player must be in a guild.
	/// </summary>
	public bool IsGuildActive{ get{ return m_playerGuild.m_guildActive; } }
	public bool GuildRequestAvailable{ get{ return m_guildRequest.Count > 0; } }


	/// <summary>
	/// m_myRequest holds the player's own pending join requests. m_guildRequest holds requests sent
	/// to the player's guild. m_memberRanking holds boss damage per member, from getMemberRanking.
	/// </summary>
	public List<JoinRequest> m_myRequest = new List<JoinRequest>(); 
	public List<JoinRequest> m_guildRequest = new List<JoinRequest>();
	public List<MemberRanking> m_memberRanking = new List<MemberRanking>();

	#region MyGuild Propertities
	/// <summary>
	/// MyMember is assigned while member rows are parsed. It points to the slot whose userId
	/// matches the cloud user id.
	/// </summary>
	public GuildMember MyMember{ get{ return m_playerGuild.m_myMember; } }
	public string GuildName { get { return m_playerGuild.m_guildName; } set { m_playerGuild.m_guildName = value; } }
	public string GuildGreeting { get { return m_playerGuild.m_guildGreeting; } set { m_playerGuild.m_guildGreeting = value; } }
	public int[] EmblemData { get { return m_playerGuild.m_emblemData; } }

	public string CurrAffectionPointFormat{ get{ return string.Format("{0}/{1}",m_currAffectionPoints,m_guildMaxAffection); } }
	#endregion

	/// <summary>
	/// Single-character validators, built in InitManager.
	/// </summary>
	Regex m_guildNameRegex;
	Regex m_chatRegex;

	/// <summary>
	/// Affection may have regenerated while the app was paused, so the count is caught up against
	/// server time.
	/// </summary>
	public void OnAppResume()
	{
		AffectionTimerRecalculate();
	}
	#region Overrides
	/// <summary>
	/// Does nothing outside a guild. Otherwise it grants the intervals that have elapsed and
	/// refreshes the affection UI.
	/// </summary>
	private void AffectionTimerRecalculate()
	{
		if(IsInGuild == false){
			return;
		}
		InitAffectionRegen();
		if(m_onUpdateAffectionUI != null)
		{
			m_onUpdateAffectionUI ();
		}
	}

	/// <summary>
	/// The order matters here. Materials must exist before anything adds to them, the save key is
	/// registered, and the cooldown gets its completion callback. The light seed prefab and
	/// container must load before PopulateLightSeedPool uses them, and the regexes must exist
	/// before any validation call. LoadGuild only starts a coroutine, so the pools are built while
	/// loading runs. The affection ticker then runs in the background.
	/// </summary>
	protected override void InitManager()
	{
		InitLightSeeds();

		SaveSystem.RegisterSaveKey("GUILD_KEY", this);

		m_guildUpdateCooldown = new TimerCooldown (true, true);
		m_guildUpdateCooldown.SetUpdateCompleteCallback(TimerCompleteUpdateGuildData);

		m_lightSeedPrefab = Resources.Load("Objects/LightSeedObj") as GameObject;
		m_lightSeedPoolContainer = new GameObject("LightSeedContainer");

		// Guild names allow ASCII letters, digits, space, question mark, period and comma. Chat
		// also allows exclamation mark, apostrophe, ampersand, dollar, colon, semicolon and
		// parentheses.
		m_guildNameRegex = new Regex(@"^[a-zA-Z0-9 ?.,]+$");
		m_chatRegex = new Regex(@"^['a-zA-Z0-9 ?.,!'&$:;()]+$");

		LoadGuild();
		PopulateLightSeedPool();
		PopulateLittleGirlPool();
		PopulateTurtiePool();

		StartCoroutine(UpdateAffectionRoutine());
	}

	/// <summary>
	/// Creates one GuildMaterial with zero quantity for each configured material. Dictionary.Add
	/// throws if the settings list contains the same id twice.
	/// </summary>
	private void InitLightSeeds()
	{
		List<MaterialData> materialList =  MaterialDataSettings.Instance.m_materialList;
		for(int i=0;i<materialList.Count;i++)
		{
			GuildMaterial material = new GuildMaterial();
			material.m_data = materialList[i];
			material.m_quantity = 0;
			m_playerMaterials.Add(materialList[i].m_id, material);
		}
	}

	/// <summary>
	/// Drops local guild, boss and chat state, either after leaving or when the server reports no
	/// guild. Currencies and materials are kept.
	/// </summary>
	private void ResetToNewMember()
	{
		m_playerGuild = null;
		m_guildBoss = null;
		m_chatQueueController.Reset();
	}

	/// <summary>
	/// Runs CheckDressCrafted only when LoadSaveGameData saw a version 23 save.
	/// </summary>
	protected override void StartManager()
	{
		if(m_v58CheckDressCraft) { CheckDressCrafted(); }
	}
	#endregion

	#region LightSeed Pool
	/// <summary>
	/// Creates GUILD_MAX_MEMBER inactive light seed objects ahead of time, under the container.
	/// </summary>
	private void PopulateLightSeedPool()
	{
		for(int i=0;i<GUILD_MAX_MEMBER;i++)
		{
			GameObject light = GameObject.Instantiate(m_lightSeedPrefab, m_lightSeedPoolContainer.transform) as GameObject;
			LightSeedObj lightSeed = light.GetComponent<LightSeedObj>();
			light.SetActive(false);
			m_lightSeedObjPool.Add(lightSeed);
		}
	}

	/// <summary>
	/// Takes the first inactive pooled object, or instantiates and keeps a new one when all are
	/// busy. It then places the object at pos and plays it toward target with the given amount.
	/// </summary>
	public LightSeedObj SpawnLightSeedObj(int amount, Vector3 pos, Transform target)
	{
		LightSeedObj lightSeed = null;
		for(int i=0;i<m_lightSeedObjPool.Count;i++)
		{
			if(m_lightSeedObjPool[i].gameObject.activeSelf == false)
			{
				lightSeed = m_lightSeedObjPool[i];
				break;
			}
		}
		if(lightSeed == null)
		{
			GameObject light = GameObject.Instantiate(m_lightSeedPrefab, m_lightSeedPoolContainer.transform) as GameObject;
			LightSeedObj obj = light.GetComponent<LightSeedObj>();
			lightSeed = obj;
			m_lightSeedObjPool.Add(lightSeed);
		}

		lightSeed.transform.position = pos;
		lightSeed.Play(amount, target);
		return lightSeed;
	}
	#endregion

	#region Update Guild Data
	/// <summary>
	/// Catches up affection after time away. The whole elapsed seconds are used up one interval at
	/// a time, each granting a point and moving the start time forward, until the max is reached or
	/// less than one interval remains. Example with a 600 s interval and 1500 s elapsed: 1500
	/// leaves 900 and one point, 900 leaves 300 and a second point, and 300 stops. The leftover 300
	/// s still counts, because the start time moved by exactly 1200 s. The check is strict, so
	/// exactly 600 s grants nothing here; UpdateAffectionRoutine picks that case up.
	/// </summary>
	private void InitAffectionRegen()
	{
		TimeSpan timePassed = TimeManager.Instance.ServerUtcTime - m_firstAffectionRegenTime;
		float total = Mathf.Round((float)timePassed.TotalSeconds);
		while ((int)m_currAffectionPoints < (int)m_guildMaxAffection){
			if(total > (float)m_guildAffectionRefreshTime){
				total -= (float)m_guildAffectionRefreshTime;
				m_firstAffectionRegenTime = m_firstAffectionRegenTime.AddSeconds((float)m_guildAffectionRefreshTime);
				m_currAffectionPoints ++;
			}else{
				break;
			}
		}
	}

	private void TimerCompleteUpdateGuildData(){ m_canUpdateGuildData = true; }
	private void TimerCompleteUpdateChat(){ m_canUpdateChatData = true; }

	/// <summary>
	/// Makes CanFightBoss true right away and refreshes the boss UI.
	/// </summary>
	public void ResetFightTimer()
	{
		m_fightBossTime = TimeManager.Instance.ServerUtcTime;

		if(m_onUpdateGuildBossUI != null)
		{
			m_onUpdateGuildBossUI();
		}
	}

	/// <summary>
	/// Checks one character at a time, so a caller must test each typed character.
	/// </summary>
	public bool CheckNameValidation(char c)
	{
		return m_guildNameRegex.IsMatch(c.ToString());
	}

	public bool CheckChatLetterValidation(char c)
	{
		return m_chatRegex.IsMatch(c.ToString());
	}

	/// <summary>
	/// Adds or subtracts light seeds with checked arithmetic. An overflow saturates at
	/// int.MaxValue, and any negative result becomes 0. Example: 50 + -80 gives 0, and int.MaxValue
	/// - 5 + 10 gives int.MaxValue. With matchDisplayLightSeed, the displayed count jumps to the
	/// new value and the UI is notified.
	/// </summary>
	public void AddLightSeed(int lightSeed, bool matchDisplayLightSeed = false)
	{
		int sliderVal = Convert.ToInt32(m_lightSeed);
		try
		{
			sliderVal = checked (sliderVal + lightSeed);
		} 
		catch(OverflowException)
		{
			sliderVal = int.MaxValue;
		}
		if(sliderVal < 0){ sliderVal = 0; }
		m_lightSeed = Convert.ToInt32(sliderVal);

		if(matchDisplayLightSeed)
		{
			m_displayLightSeed = m_lightSeed;
			LightSeedUpdateUI();
		}		
	}

	/// <summary>
	/// Moves the displayed counter by lightSeed with the same saturation and zero floor as
	/// AddLightSeed. It then caps the counter at the real balance, so the display can count up to
	/// m_lightSeed but never past it. Example: real 100, display 90, add 25 gives 115, capped to
	/// 100.
	/// </summary>
	public void AddDisplayLightSeed(int lightSeed)
	{
		int sliderVal = Convert.ToInt32(m_displayLightSeed);
		try
		{
			sliderVal = checked (sliderVal + lightSeed);
		} 
		catch(OverflowException)
		{
			sliderVal = int.MaxValue;
		}
		if(sliderVal < 0){ sliderVal = 0; }
		m_displayLightSeed = Convert.ToInt32(sliderVal);

		if((int)m_displayLightSeed < 0){
			m_displayLightSeed = 0;
		}
		if((int)m_displayLightSeed > (int)m_lightSeed){
			m_displayLightSeed = m_lightSeed;
		}

		LightSeedUpdateUI();
	}

	/// <summary>
	/// Snaps the display to the real balance, and notifies the UI only when the two differ.
	/// </summary>
	public void MatchDisplayLightSeed()
	{
		int displayLightSeed = (int)m_displayLightSeed;
		int lightSeed = (int)m_lightSeed;

		if(lightSeed != displayLightSeed){
			m_displayLightSeed = m_lightSeed;
			LightSeedUpdateUI();
		}
	}



	public void LightSeedUpdateUI()
	{
		if(m_onUpdateLightSeedUI != null)
		{
			m_onUpdateLightSeedUI();
		}
	}

	/// <summary>
	/// Per-second ticker. While below max, each time AffectionTimer reaches 0 it starts the next
	/// interval, grants one point, notifies the UI and saves. It grants at most one point per
	/// second, so long gaps are left to InitAffectionRegen.
	/// </summary>
	private IEnumerator UpdateAffectionRoutine()
	{
		while(true)
		{
			if((int)m_currAffectionPoints < (int)m_guildMaxAffection)
			{			
				if (AffectionTimer <= 0f)
				{
					m_firstAffectionRegenTime = m_firstAffectionRegenTime.AddSeconds((float)m_guildAffectionRefreshTime);
					m_currAffectionPoints ++;
					if(m_onUpdateAffectionUI != null)
					{
						m_onUpdateAffectionUI();
					}
					
					SaveSystem.SaveGame(false);
				}
			}
			yield return new WaitForSeconds (1f);
		}
	}

	/// <summary>
	/// Returns the player's entry, or null with a warning when the id is unknown. Callers must
	/// handle null.
	/// </summary>
	public GuildMaterial GetMaterial(int id)
	{
		if(m_playerMaterials.ContainsKey(id))
		{
			return m_playerMaterials[id];
		}
		Debug.LogWarning("[GUILD_MANAGER] No material with id: " + id + " found!");
		return null;
	}

	/// <summary>
	/// Checks the material that this one converts from, named by UpgradeMatId, against the upgrade
	/// cost times convertNum. Example: a cost amount of 5 with convertNum 3 needs at least 15 of
	/// that material. Unknown ids return false.
	/// </summary>
	public bool IsEnoughMaterial(int id, int convertNum)
	{
		if(m_playerMaterials.ContainsKey(id))
		{
			int matCost = (int)m_playerMaterials[id].m_data.m_upgradeCost.m_amount * convertNum;
			GuildMaterial targetMaterial = GetMaterial(m_playerMaterials[id].m_data.UpgradeMatId);
			return (int)targetMaterial.m_quantity >= matCost;
		}
		Debug.LogWarning("[GUILD_MANAGER] No material with id: " + id + " found!");
		return false;
	}

	/// <summary>
	/// Light seed price for convertNum conversions: UpgradeLightSeedCost times convertNum, or 0 for
	/// an unknown id.
	/// </summary>
	public int GetLightSeedConvertCost(int id, int convertNum)
	{
		if(m_playerMaterials.ContainsKey(id))
		{
			int matCost = m_playerMaterials[id].m_data.UpgradeLightSeedCost * convertNum;
			return matCost;
		}
		Debug.LogWarning("[GUILD_MANAGER] No material with id: " + id + " found!");
		return 0;
	}

	/// <summary>
	/// How many conversions the held source material covers, never less than 1. A zero cost per
	/// conversion is treated as 1 so the division is defined. Example: 7 held at 3 each gives 2,
	/// while 2 held at 3 each gives 0, raised to 1. Unknown ids return 1.
	/// </summary>
	public int GetMaxMaterialCount(int id)
	{
		if(m_playerMaterials.ContainsKey(id))
		{
			int matAmountCost = m_playerMaterials[id].m_data.UpgradeMatAmountCost;
			if(matAmountCost == 0){
				matAmountCost = 1;
			}
			GuildMaterial targetMaterial = GetMaterial(m_playerMaterials[id].m_data.UpgradeMatId);
			int matCount = (int)targetMaterial.m_quantity;
			int amount = matCount / matAmountCost;
			if(amount < 1)
			{
				amount = 1;
			}
			return amount;
		}
		Debug.LogWarning("[GUILD_MANAGER] No material with id: " + id + " found!");
		return 1;
	}

	/// <summary>
	/// Returns the upgrade cost times convertNum for non-Normal materials. Normal materials return
	/// 0 with a warning, and an unknown id returns 9999.
	/// </summary>
	public int GetMaterialConvertCost(int id, int convertNum)
	{
		MaterialData material = null;
		if(m_playerMaterials.ContainsKey(id))
		{
			material = m_playerMaterials[id].m_data;
			if(material.m_rarity != MaterialData.RARITY.Normal)
			{
				return (int)material.m_upgradeCost.m_amount * convertNum;
			}
			else
			{
				Debug.LogWarning("Normal rarity do not have upgrade cost");
				return 0;
			}
		}
		Debug.LogWarning("Invalid material id");
		return 9999;
	}

	/// <summary>
	/// Adds amount, which may be negative, to a known material and floors the quantity at 0.
	/// Unknown ids change nothing. The AvatarManager flag is raised in both cases, so it rechecks
	/// which dresses can be upgraded.
	/// </summary>
	public void AddMaterial(int id, int amount)
	{
		if(m_playerMaterials.ContainsKey(id))
		{
			int newAmount = m_playerMaterials[id].m_quantity;
			newAmount += amount;
			if(newAmount < 0)
			{
				newAmount = 0;
			}
			m_playerMaterials[id].m_quantity = newAmount;
		}

		AvatarManager.Instance.m_checkForUpgradeableDress = true;
	}

	/// <summary>
	/// Draws amount materials, adding each one to the inventory as it is drawn, and returns the
	/// draws merged by id with counts. A draw uses the Rare list when Random.Range(0, 100) is below
	/// chance - 1 and fewer than two rares have been drawn in this call; otherwise it uses Normal.
	/// Example: chance 10 makes the values 0 to 8 rare, so 9 in 100 per draw until the two-rare
	/// limit is reached. The material is then picked uniformly from the chosen list.
	/// </summary>
	public GuildPurchasedMaterial[] GetRandomMaterial(int chance, int amount)
	{
		List<MaterialData> dataList = null;
		List<GuildPurchasedMaterial> returnList = new List<GuildPurchasedMaterial>();

		//set rare mat limit;
		int rareLimit = 2;

		for(int i=0;i<amount;i++)
		{
			int rand = UnityEngine.Random.Range(0, 100);
			if(rand < chance - 1 && rareLimit > 0){
				rareLimit --;
				dataList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Rare);

			}else{
				dataList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Normal);
			}
			rand = UnityEngine.Random.Range(0, dataList.Count);
			AddMaterial(dataList[rand].m_id, 1);

			//handle buy material mass
			bool isDataExist = false;
			// Draws of the same id are merged into one entry, so the caller gets one line per
			// material.
			for(int j=0;j<returnList.Count;j++)
			{
				if(returnList[j].m_data.m_id == dataList[rand].m_id)
				{
					returnList[j].m_amount ++;
					isDataExist = true;
					break;
				}
			}
			
			if(isDataExist == false)
			{
				GuildPurchasedMaterial data = new GuildPurchasedMaterial();
				data.m_data = dataList[rand];
				data.m_amount = 1;
				returnList.Add(data);
			}
		}
		return returnList.ToArray();
	}

	/// <summary>
	/// Merges draws the same way as the other overload, but every draw comes uniformly from the one
	/// given rarity, with no rare limit.
	/// </summary>
	public GuildPurchasedMaterial[] GetRandomMaterial(MaterialData.RARITY rarity, int amount)
	{
		List<MaterialData> dataList = null;
		List<GuildPurchasedMaterial> returnList = new List<GuildPurchasedMaterial>();

		for(int i=0;i<amount;i++)
		{
			dataList = MaterialDataSettings.Instance.GetMaterialByRarity(rarity);
			int rand = UnityEngine.Random.Range(0, dataList.Count);
			AddMaterial(dataList[rand].m_id, 1);

			//handle buy material mass
			bool isDataExist = false;
			for(int j=0;j<returnList.Count;j++)
			{
				if(returnList[j].m_data.m_id == dataList[rand].m_id)
				{
					returnList[j].m_amount ++;
					isDataExist = true;
					break;
				}
			}
			
			if(isDataExist == false)
			{
				GuildPurchasedMaterial data = new GuildPurchasedMaterial();
				data.m_data = dataList[rand];
				data.m_amount = 1;
				returnList.Add(data);
			}
		}
		return returnList.ToArray();
	}
	#endregion

	#region Cheat
	public void CheatMaterial(MaterialData.RARITY rarity)
	{
	}

	public void ResetFightCooldown()
	{
	}
	#endregion
	/// <summary>
	/// Starts a staggered burst of light seed effects that travel from startPos to goal.
	/// </summary>
	public void SpawnLightSeedParticle(int lightSeedAmount, int maxLightSeedCount, Vector3 startPos, Transform goal)
	{
		StartCoroutine(LightSeedParticleRoutine(lightSeedAmount, maxLightSeedCount, startPos, goal));
	}

	/// <summary>
	/// Caps the number of objects at the amount, with a minimum of 1: amount 3 with max 10 spawns 3
	/// objects, and amount 0 spawns 1. Each object's share is the amount divided by the count,
	/// using integer division; for example, 95 across 10 gives 9. Objects spawn 0.05 s apart.
	/// </summary>
	private IEnumerator LightSeedParticleRoutine(int lightSeedAmount, int maxLightSeedCount, Vector3 startPos, Transform goal)
	{
		if(lightSeedAmount < maxLightSeedCount)
		{
			maxLightSeedCount = lightSeedAmount;
			if(maxLightSeedCount == 0)
			{
				maxLightSeedCount = 1;
			}
		}
		int amountPerLightSeed = lightSeedAmount / maxLightSeedCount;
		int lightSeedCount = maxLightSeedCount;

		while(lightSeedCount > 0)
		{
			if(lightSeedCount == 1)
			{
				SpawnLightSeedObj(lightSeedAmount, startPos, goal);
			}
			else
			{
				SpawnLightSeedObj(amountPerLightSeed, startPos, goal);
			}
			lightSeedCount --;
			yield return new WaitForSeconds(0.05f);
		}
	}

	#region Turtie And LilGirl On Logo
	/// <summary>
	/// Builds the container and GUILD_MAX_MEMBER pooled little girl figures.
	/// </summary>
	private void PopulateLittleGirlPool()
	{
		m_littleGirlPoolContainer = new GameObject("GuildLittleGirlContainer");
		m_littleGirlPoolablePrefab = Resources.Load("Objects/GuildLittleGirlPoolable") as GameObject;
		for(int i = 0; i< GUILD_MAX_MEMBER; i++)
		{
			CreateLittleGirlObj();
		}
	}

	/// <summary>
	/// Instantiates one figure, parents it to the pool container, hands it that container and adds
	/// it to the pool. It is used both at startup and whenever the pool runs out.
	/// </summary>
	private GuildLittleGirlPoolable CreateLittleGirlObj()
	{
		GameObject obj = GameObject.Instantiate(m_littleGirlPoolablePrefab) as GameObject;
		obj.transform.parent = m_littleGirlPoolContainer.transform;
		GuildLittleGirlPoolable littleGirl = obj.GetComponent<GuildLittleGirlPoolable>();
		littleGirl.InitPool(m_littleGirlPoolContainer.transform);
		m_littleGirlPool.Add(littleGirl);
		return littleGirl;
	}

	private void PopulateTurtiePool()
	{
		m_turtiePoolContainer = new GameObject("GuildTurtieContainer");
		m_turtiePoolablePrefab = Resources.Load("Objects/GuildTurtiePoolable") as GameObject;
		for(int i = 0; i< GUILD_MAX_MEMBER; i++)
		{
			CreateTurtieObj();
		}
	}

	private GuildTurtiePoolable CreateTurtieObj()
	{
		GameObject obj = GameObject.Instantiate(m_turtiePoolablePrefab) as GameObject;
		obj.transform.parent = m_turtiePoolContainer.transform;
		GuildTurtiePoolable turtie = obj.GetComponent<GuildTurtiePoolable>();
		turtie.InitPool(m_turtiePoolContainer.transform);
		m_turtiePool.Add(turtie);
		return turtie;
	}

	/// <summary>
	/// Hands out the first figure whose m_isPool flag marks it free, or grows the pool if none is
	/// free. The figure is then reparented under parent with unit scale at local origin. GetObj is
	/// called before reparenting, and both paths apply the same steps.
	/// </summary>
	public GuildLittleGirlPoolable GetLittleGirl(Transform parent)
	{
		GuildLittleGirlPoolable littleGirl = null;
		for(int i = 0; i < m_littleGirlPool.Count; i ++)
		{
			if(m_littleGirlPool[i].m_isPool)
			{
				littleGirl = m_littleGirlPool[i];
				littleGirl.GetObj();
				littleGirl.transform.parent = parent;
				littleGirl.transform.localScale = Vector3.one;
				littleGirl.transform.localPosition = Vector3.zero;
				return littleGirl;
			}
		}

		littleGirl = CreateLittleGirlObj();
		littleGirl.GetObj();
		littleGirl.transform.parent = parent;
		littleGirl.transform.localScale = Vector3.one;
		littleGirl.transform.localPosition = Vector3.zero;
		return littleGirl;
	}

	/// <summary>
	/// Uses the same pooling rules as GetLittleGirl, for turtie figures.
	/// </summary>
	public GuildTurtiePoolable GetTurtie(Transform parent)
	{
		GuildTurtiePoolable turtie = null;
		for(int i = 0; i < m_turtiePool.Count; i ++)
		{
			if(m_turtiePool[i].m_isPool)
			{
				turtie = m_turtiePool[i];
				turtie.GetObj();
				turtie.transform.parent = parent;
				turtie.transform.localScale = Vector3.one;
				turtie.transform.localPosition = Vector3.zero;
				return turtie;
			}
		}
		
		turtie = CreateTurtieObj();
		turtie.GetObj();
		turtie.transform.parent = parent;
		turtie.transform.localScale = Vector3.one;
		turtie.transform.localPosition = Vector3.zero;
		return turtie;
	}
	#endregion

	#region Debug
	/// <summary>
	/// Logs the member ids of the current guild. Does nothing without a guild.
	/// </summary>
	private void DebugGuild()
	{
		if(m_playerGuild == null){ return; }
		List<GuildMember> allMembers = m_playerGuild.m_guildMemberList;
		for(int i=0;i<allMembers.Count;i++)
		{
			Debug.Log("Guild member: " + allMembers[i].m_memberId);
		}
	}

	/// <summary>
	/// Logs the text of each chat line through the chat controller.
	/// </summary>
	private void DebugChat()
	{
		if(IsInGuild == false){ return; }
		for(int i=0;i<m_chatQueueController.m_chatObjList.Count;i++){
			Debug.Log(m_chatQueueController.GetText(i));
		}
	}
	#endregion
	#region Conversion
	#region ConvertFromParseObject
	/// <summary>
	/// Emblem data travels as a JSON int array. GetRandomEmblemDesign shows what the four slots
	/// hold.
	/// </summary>
	private int[] ConvertEmblemData(string emblemString)
	{ 
		int[] newData = JsonConvert.DeserializeObject<int[]>(emblemString);
		return newData;
	}

	private string ConvertEmblemDataToString(int[] emblemData)
	{
		string newString = JsonConvert.SerializeObject(emblemData);
		return newString;
	}

	private int[] ConvertDressSkin(string dressString)
	{
		//[0] = head, [1] = body
		int[] newData = JsonConvert.DeserializeObject<int[]>(dressString);
		return newData;
	}

	/// <summary>
	/// Uses the same [0] head, [1] body order as ConvertDressSkin, read from the currently equipped
	/// dresses.
	/// </summary>
	private int[] GetEquippedDressSkins()
	{
		int[] newData = new int[2];
		newData[0] = AvatarManager.Instance.GetEquipDress(DressData.DRESS_TYPE.Head).m_dressData.m_id;
		newData[1] = AvatarManager.Instance.GetEquipDress(DressData.DRESS_TYPE.Body).m_dressData.m_id;
		return newData;
	}


	private string SerializeLightSeedMember(LightSeedMember[] lightSeedMembers)
	{
		string lightSeedString = JsonConvert.SerializeObject(lightSeedMembers);
		return lightSeedString;
	}

	private string ConvertDressSkinToString(int[] dressSkins)
	{
		//[0] = head, [1] = body
		string dressString = JsonConvert.SerializeObject(dressSkins);
		return dressString;
	}

	/// <summary>
	/// Fills a guild from one server row, creating a Guild when none is passed in. Search and
	/// invitation results get a fresh object, while the player's own guild object is updated in
	/// place. The required keys throw KeyNotFoundException if they are absent, and guildTrophyCount
	/// defaults to 0. The light seed pool cap is derived from the member count rather than read
	/// from the row.
	/// </summary>
	private Guild UpdateGuildInfo(Guild guild, Dictionary<string, object> result)
	{
		if(guild == null)
		{
			guild = new Guild();
		}

		guild.m_guildId = result["objectId"].ToString();
		guild.m_guildName = result["guildName"].ToString();
		guild.m_guildGreeting = result["greeting"].ToString();
		guild.m_inviteType = (Guild.INVITE_TYPE)Convert.ToInt32(result["inviteType"]);
		guild.m_memberCount = Convert.ToInt32(result["memberCount"]);
		guild.m_guildActive = (bool)result["guildActive"];
		guild.m_dateCreated = Convert.ToDateTime(result["createdAt"]);
		guild.m_lastActive = ParseUtils.ToDateTime(result["lastActive"]);
		guild.m_emblemData = ConvertEmblemData(result["emblemData"].ToString());
		guild.m_lightSeedMaxPool = CalculationSystem.GetMaxLightSeedPool(guild.m_memberCount);
		guild.m_guildTrophyCount = result.ContainsKey("guildTrophyCount") ? Convert.ToInt32(result["guildTrophyCount"]) : 0;
		return guild;
	}

	/// <summary>
	/// Fills one member from a server row, using a default for every missing key so partial rows
	/// still parse. The defaults are level 1, position 0, dress skin {1,1}, pet damage 120, both
	/// flags true, and server now for dates. A missing objectId or userId is logged and replaced
	/// with a fixed placeholder string.
	/// </summary>
	private void UpdateMemberInfo(GuildMember member, Dictionary<string, object> result)
	{
		if(result.ContainsKey("objectId") == false) { Debug.LogWarning("One of the member do not posses an objectId!?"); }
		if(result.ContainsKey("userId") == false) { Debug.LogWarning("One of the member do not posses an userId!?"); }

		member.m_memberId = result.ContainsKey("objectId") ? result["objectId"].ToString() : "vmzw9bdAaX";
		member.m_userId = result.ContainsKey("userId") ? result["userId"].ToString() : "c61zmZrU5L";
		member.m_level = result.ContainsKey("level") ? Convert.ToInt32(result["level"]) : 1;
		member.m_memberName = result.ContainsKey("memberName") ? result["memberName"].ToString() : "Member";
		member.m_positionType = (GuildMember.POSITION_TYPE)(result.ContainsKey("positionType") ? Convert.ToInt32(result["positionType"]) : 0);
		member.m_totalExpPoints = result.ContainsKey("totalExpPoints") ? Convert.ToInt32(result["totalExpPoints"]) : 0;
		member.m_contributionPoints = result.ContainsKey("contributionPoints") ? Convert.ToInt32(result["contributionPoints"]) : 0;
		// Missing dates fall back to server now, so a member without a record looks freshly
		// active.
		member.m_joinedDate = result.ContainsKey("dateJoined") ? ParseUtils.ToDateTime(result["dateJoined"]) : TimeManager.Instance.ServerUtcTime;
		member.m_lastActive = result.ContainsKey("lastActive") ? ParseUtils.ToDateTime(result["lastActive"]) : TimeManager.Instance.ServerUtcTime;
		member.m_dressSkin = result.ContainsKey("dressSkin") ? ConvertDressSkin(result["dressSkin"].ToString()) : new int[]{1,1};	
		member.m_petSkin = result.ContainsKey("petSkin") ? Convert.ToInt32(result["petSkin"]) : 1;
		member.m_lightSeedPool = result.ContainsKey("lightSeedPool") ? Convert.ToInt32(result["lightSeedPool"]) : 0;
		member.m_lightSeedTime = result.ContainsKey("lightSeedTime") ? ParseUtils.ToDateTime(result["lightSeedTime"]) : TimeManager.Instance.ServerUtcTime;
		member.m_firstTime = result.ContainsKey("firstTime") ? Convert.ToBoolean(result["firstTime"]) : true;
		member.m_claimReward = result.ContainsKey("claimReward") ? Convert.ToBoolean(result["claimReward"]) : true;
		member.m_petSkinCount = result.ContainsKey("petSkinCount") ? Convert.ToInt32(result["petSkinCount"]) : 1;
		member.m_petDamage = result.ContainsKey("petDamage") ? Convert.ToInt32(result["petDamage"]) : 120;
		member.m_battleCount = result.ContainsKey("battleCount") ? Convert.ToInt32(result["battleCount"]) : 0;

		// lightSeedMembers is a JSON string nested inside the row. It lists members with their
		// join dates, and an absent key gives an empty array.
		if(result.ContainsKey("lightSeedMembers"))
		{
			List<Dictionary<string, object>> lightSeedInfo = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result["lightSeedMembers"].ToString());
			member.m_lightSeedMembers = new LightSeedMember[lightSeedInfo.Count];
			for(int j = 0; j < lightSeedInfo.Count; j ++)
			{
				member.m_lightSeedMembers[j].memberId = lightSeedInfo[j]["memberId"].ToString();
				member.m_lightSeedMembers[j].joinedDate = Convert.ToDateTime(lightSeedInfo[j]["joinedDate"]);
				member.m_lightSeedMembers[j].joinedDateString = member.m_lightSeedMembers[j].joinedDate.ToShortDateString();
			}
		}
		else
		{
			member.m_lightSeedMembers = new LightSeedMember[0];
		}

		// senderList is a nested JSON string of affection senders. An absent key gives an empty
		// array, while a string that deserializes to null leaves the previous array in place.
		if(result.ContainsKey("senderList"))
		{
			List<Dictionary<string, object>> affectionSenderList = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result["senderList"].ToString());
			if(affectionSenderList != null)
			{
				member.m_affectionSender = new AffectionSender[affectionSenderList.Count];
				for(int i = 0; i < affectionSenderList.Count; i ++)
				{
					member.m_affectionSender[i].memberId = affectionSenderList[i]["memberId"].ToString();
					member.m_affectionSender[i].dateReceived = Convert.ToDateTime(affectionSenderList[i]["dateReceived"]);
				}
			}
		}
		else
		{
			member.m_affectionSender = new AffectionSender[0];
		}
	}

	/// <summary>
	/// Ranking rows must carry objectId, guildName, emblemData and guildRank. The trophy count
	/// defaults to 0.
	/// </summary>
	private void UpdateGuildRankingInfo(GuildRanking ranking, Dictionary<string, object> result)
	{
		ranking.m_guildId = result["objectId"].ToString();
		ranking.m_guildName = result["guildName"].ToString();
		ranking.m_emblemData = ConvertEmblemData(result["emblemData"].ToString());
		ranking.m_guildRank = Convert.ToInt32(result["guildRank"]);
		ranking.m_guildTrophyCount = result.ContainsKey("guildTrophyCount") ? Convert.ToInt32(result["guildTrophyCount"]) : 0;
	}

	/// <summary>
	/// Routes a season dress row by its saleId: 1 updates the current dress, 2 updates the previous
	/// dress, and any other value is ignored.
	/// </summary>
	private void UpdateSeasonDressInfo(Dictionary<string, object> result)
	{
		int saleId = Convert.ToInt32(result["saleId"]);

		if(saleId == 1)
		{
			m_currentSeasonDress.m_saleId = saleId;
			m_currentSeasonDress.m_dressId = Convert.ToInt32(result["dressId"]);
			m_currentSeasonDress.m_endTime = ParseUtils.ToDateTime(result["endDate"]);
		}
		else if(saleId == 2)
		{
			m_previousSeasonDress.m_saleId = saleId;
			m_previousSeasonDress.m_dressId = Convert.ToInt32(result["dressId"]);
			m_previousSeasonDress.m_endTime = ParseUtils.ToDateTime(result["endDate"]);
		}
	}

	/// <summary>
	/// Join request rows must carry all five keys. dressSkin is a nested JSON array.
	/// </summary>
	private void UpdateRequestInfo(JoinRequest request, Dictionary<string, object> result)
	{
		request.m_guildId = result["guildId"].ToString();
		request.m_userId = result["userId"].ToString();
		request.m_memberName = result["memberName"].ToString();
		request.m_dressSkin = ConvertDressSkin(result["dressSkin"].ToString());
		request.m_petSkin = Convert.ToInt32(result["petSkin"]);
	}
	#endregion
	#region GuildBoss
	/// <summary>
	/// Creates the boss object on first use and then overwrites it from a server row. bossHealth,
	/// nextSpawnDate and memberInCombat are required. Max health defaults to 100000, kill count and
	/// buff level default to 0, and the buff end and decay dates default to server now.
	/// </summary>
	private void UpdateGuildBossInfo(Dictionary<string,object> result)
	{
		if(m_guildBoss == null) {m_guildBoss = new GuildBoss();}

		m_guildBoss.m_bossHealth = Convert.ToInt32(result["bossHealth"]);
		m_guildBoss.m_maxHealth = (ObscuredInt)(result.ContainsKey("bossMaxHealth") ? Convert.ToInt32(result["bossMaxHealth"]) : 100000);
		m_guildBoss.m_bossKillCount = result.ContainsKey("bossKillCount") ? Convert.ToInt32(result["bossKillCount"]) : 0;
		m_guildBoss.m_nextSpawnDate = Convert.ToDateTime(result["nextSpawnDate"]);
		m_guildBoss.m_memberInCombatList = JsonConvert.DeserializeObject<string[]>(result["memberInCombat"].ToString());
		m_guildBoss.m_buffEndDate = result.ContainsKey("guildBuffEndDate") ? Convert.ToDateTime(result["guildBuffEndDate"]) : TimeManager.Instance.ServerUtcTime;
		m_guildBoss.m_buffLevel = result.ContainsKey("guildBuffLevel") ? Convert.ToInt32(result["guildBuffLevel"]) : 0;
		m_guildBoss.m_decayDate = result.ContainsKey("decayDate") ? Convert.ToDateTime(result["decayDate"]) : TimeManager.Instance.ServerUtcTime;
    }
	#region USED ONLY FOR UNIT TEST
	/// <summary>
	/// Fills only the health, the spawn date and a one-entry combat list holding the player's
	/// member id. Requires MyMember.
	/// </summary>
	public void CreateDummyBoss()
	{
		if(m_guildBoss == null) {m_guildBoss = new GuildBoss();}
		
		m_guildBoss.m_bossHealth = 20000;
		m_guildBoss.m_nextSpawnDate = TimeManager.Instance.ServerUtcTime;
		m_guildBoss.m_memberInCombatList = new string[1];
		m_guildBoss.m_memberInCombatList[0] = MyMember.m_memberId;
	}
	#endregion
	#endregion
	#region Chat
	/// <summary>
	/// Adds one chat row unless its objectId is already in the controller's map, so overlapping
	/// fetches do not duplicate lines. The chatType integer is cast straight to CHAT_TYPE.
	/// </summary>
	private void AddChatInfo(Dictionary<string, object> result)
	{
		if(m_chatQueueController == null)
		{
			m_chatQueueController = new ChatQueueController();
		}

		string inputObjId = result["objectId"].ToString();
		if(m_chatQueueController.m_mapChatObjList.ContainsKey(inputObjId)){ return; }
		CHAT_TYPE inputType = (CHAT_TYPE)Convert.ToInt32(result["chatType"]);
		string inputText = result["text"].ToString();
		string inputName = result["memberName"].ToString();
		string inputMemId = result["memberId"].ToString();
		DateTime inputDate = Convert.ToDateTime(result["createdAt"]);
		int inputPosition = Convert.ToInt32(result["positionType"]);

		m_chatQueueController.Add(inputObjId, inputType, inputText, inputMemId, inputName, inputPosition, inputDate);
	}
	#endregion
	#endregion

	private void UpdateGuildInformation()
	{
		if(IsGuildFeatureEnable == false){ return; }
		if(m_playerGuild == null)
		{
			Debug.LogWarning("Guild is not initialize!!");
			return;
		}
	}

	/// <summary>
	/// Makes the next search start again at page 0, even with the same keyword.
	/// </summary>
	public void ResetPagination()
	{
		m_searchPagination = 0;
		m_previousSearchKeyword = string.Empty;
	}

	#region Update By Cloud
	/// <summary>
	/// When offline or without a user id, it marks loading complete while m_guildLoaded stays
	/// false, so IsGuildFeatureEnable stays off. Otherwise, if the guild is not yet loaded, it
	/// creates the ranking slots once and starts LoadGuildInternal.
	/// </summary>
	public void LoadGuild()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable || string.IsNullOrEmpty(CloudSaveManager.Instance.UserId))
		{
			m_loadComplete = true;
			Debug.Log("[GUILD_MANAGER] Can't load guild. Either no internet or no cloud save Id");
			return;
		}

		if(m_guildLoaded == false)
		{
			if(m_guildRanking == null)
			{
				m_guildRanking = new List<GuildRanking>();
				for(int i=0;i<RANKING_MAX_DISPLAY_COUNT;i++)
				{
					GuildRanking ranking = new GuildRanking();
					m_guildRanking.Add(ranking);
				}
			}
			StartCoroutine(LoadGuildInternal());
		}
	}

	/// <summary>
	/// Each public wrapper from here on returns silently while IsGuildFeatureEnable is false, so no
	/// callback fires in that case. Otherwise each one starts its coroutine and returns at once.
	/// </summary>
	public void ReloadGuild()
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(ReloadGuildInternal());
	}

	public void CreateGuild()
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(CreateGuildInternal());
	}

	public void UpdateGuildData()
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(UpdateGuildDataInternal());
	}

	public void ClaimLightSeed(bool bonus, Callback<int> completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(ClaimLightSeedInternal(bonus, completeCallback));
	}

	public void JoinGuild(Guild guild, Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(JoinGuildInternal(guild, completeCallback));
	}

	public void SearchGuild(string keyword, Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(SearchGuildInternal(keyword, completeCallback));
	}

	public void EditGuild(Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(EditGuildInternal(completeCallback));
	}

	public void GetAllGuildRequest(Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(GetAllGuildRequestInternal(completeCallback));
	}



	public void DenyRequest(string userId, Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(DenyRequestInternal(userId, completeCallback));
	}

	public void AcceptRequest(JoinRequest joinRequest, Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(AcceptRequestInternal(joinRequest, completeCallback));
	}

	public void CheckGuildNameExist(string guildName, Callback<bool> completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(CheckGuildNameExistInternal(guildName, completeCallback));
	}

	private void ReloadGuildBossData()
	{
		GetGuildBossData(null);
	}

	/// <summary>
	/// Requires a guild, because it reads m_playerGuild.m_guildId before the coroutine starts.
	/// </summary>
	public void GetGuildBossData(Callback completeCallback = null)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(GetGuildBossDataInternal(m_playerGuild.m_guildId, CloudSaveManager.Instance.UserId, completeCallback));
	}

	public void ClaimGuildBossReward(Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(ClaimGuildBossRewardInternal(completeCallback));
	}

	public void DamageGuildBoss(int damage, Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(DamageGuildBossInternal(damage, completeCallback));
	}

	public void EnterGuildBossFight(Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(EnterGuildBossFightInternal(completeCallback));
	}

	public void GetMemberInCombat(Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(GetMemberInCombatInternal(completeCallback));
	}

	public void LeaveGuild(Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(LeaveGuildInternal(completeCallback));
	}

	public void KickMember(string memberId, Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(KickMemberInternal(memberId, completeCallback));
	}

	/// <summary>
	/// Only a leader starts the pass; for anyone else the call does nothing.
	/// </summary>
	public void PassLeader(string memberId, Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		if(MyMember.m_positionType == GuildMember.POSITION_TYPE.Leader)
		{
			StartCoroutine(PassLeaderInternal(memberId, completeCallback));
		}
	}

	public void GiveAffection(string receiverId, Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(GiveAffectionInternal(receiverId, completeCallback));
	}

	public void ClaimWelcomeLightSeed(Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(ClaimWelcomeLightSeedInternal(completeCallback));
	}

	public void GetSearchedGuildMembers(string guildId, Callback<Guild> completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(GetSearchedGuildMembersInternal(guildId, completeCallback));
	}

	public void SendChat(string text, CHAT_TYPE type, Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(SendChatInternal(text, type, completeCallback));
	}

	public void GetChat()
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(GetChatInternal());
	}

	public void GetGuildRanking(Callback completeCallback)
	{
		if(IsGuildFeatureEnable == false){ return; }
		StartCoroutine(GetGuildRankingInternal(completeCallback));
	}

	#endregion

	#region Helper
	/// <summary>
	/// Gives a two-digit day, the current culture's abbreviated month name, then the year. Day 5 of
	/// month 3 gives 05, then the abbreviated name of the third month, then the year.
	/// </summary>
	public string GetDateFormat(DateTime dateTime)
	{
		string date = string.Format("{0} {1} {2}", dateTime.Day.ToString("00"), DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(dateTime.Month), dateTime.Year);
		return date;
	}

	/// <summary>
	/// Picks the largest unit that fits: seconds under 60 s, minutes under 60 min, hours up to 24
	/// h, then whole days, shown as 99+ from 99 days on. The minute and hour branches use the
	/// TimeSpan components, so 90 minutes shows 1 hour and 30 hours shows 1 day.
	/// </summary>
	public string GetLastActiveFormat(DateTime lastActiveDate)
	{
		TimeSpan countTimeToThis = TimeManager.Instance.ServerUtcTime - lastActiveDate;
		if(countTimeToThis.TotalSeconds > 60f)
		{
			if(countTimeToThis.TotalMinutes > 60f)
			{
				if(countTimeToThis.TotalHours > 24f)
				{
					if(countTimeToThis.TotalDays < 99f)
					{
						return string.Format("{0} {1}", (int)countTimeToThis.TotalDays, Language.Get("ui_text_day", "Game"));
					}
					else
					{
						return string.Format("{0}+ {1}", 99, Language.Get("ui_text_day", "Game"));
					}
				}
				else
				{
					return string.Format("{0} {1}", countTimeToThis.Hours, Language.Get("ui_text_hour", "Game"));
				}
			}
			else
			{
				return string.Format("{0} {1}", countTimeToThis.Minutes, Language.Get("ui_text_min", "Game"));
			}
		}
		else
		{
			return string.Format("{0} {1}", countTimeToThis.Seconds, Language.Get("ui_text_sec", "Game"));
		}
	}

	/// <summary>
	/// Compares the current members with the snapshot taken before an update, passing each member's
	/// id and join date to GuildUtil.Known. The names of members it does not know are appended to
	/// m_newMembersFound.
	/// </summary>
	private void CheckNewMember(LightSeedMember[] knownMembers)
	{
		if(IsInGuild == false){ return; }
		List<GuildMember> allMembers = m_playerGuild.GetAllMembers();
		for(int i=0;i<allMembers.Count;i++)
		{
			// The player is never reported as new.
			if(allMembers[i].m_memberId == MyMember.m_memberId) {continue;}
			if(GuildUtil.Known(knownMembers, allMembers[i].m_memberId, allMembers[i].m_joinedDate) == false)
			{
				m_newMembersFound.Add(allMembers[i].m_memberName);
			}
		}
	}

	public void ClearNewMember()
	{
		m_newMembersFound.Clear();
	}

	/// <summary>
	/// Adds without checking, so a dress id can appear more than once.
	/// </summary>
	public void SetWatchedPromo(int dressId)
	{
		m_watchedPromo.Add(dressId);
	}

	public bool IsWatchedPromoBefore(int dressId)
	{
		return m_watchedPromo.Contains(dressId);
	}

	/// <summary>
	/// True only when every cost entry is covered by the held quantity of its material, for the
	/// chosen column. Every material id in the dress must exist in m_playerMaterials, because the
	/// dictionary indexer throws otherwise.
	/// </summary>
	public bool CheckPurchaseable(DressData guildDress, MATERIAL_CONSUME_TYPE type)
	{
		MaterialCost[] costMapping = guildDress.m_materialCostList;
		for(int i=0;i<costMapping.Length;i++)
		{
			if(type == MATERIAL_CONSUME_TYPE.Craft)
			{
				if((int)m_playerMaterials[costMapping[i].m_materialData.m_id].m_quantity < (int)costMapping[i].m_craftCost)
				{
					return false;
				}
			}
			else if(type == MATERIAL_CONSUME_TYPE.Upgrade)
			{
				if((int)m_playerMaterials[costMapping[i].m_materialData.m_id].m_quantity < (int)costMapping[i].m_upgradeCost)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Deducts each cost through AddMaterial, which floors at 0, so call CheckPurchaseable first.
	/// It then marks m_firstTimeCraft and grants the dress through AvatarManager. With a positive
	/// levelBonus it also raises the dress level and reapplies its stats.
	/// </summary>
	public void CraftDress(DressData guildDress, MATERIAL_CONSUME_TYPE type, int levelBonus = 0)
	{
		MaterialCost[] costMapping = guildDress.m_materialCostList;
		m_firstTimeCraft = true;

		for(int i=0;i<costMapping.Length;i++)
		{
			if(type == MATERIAL_CONSUME_TYPE.Craft)
			{
				AddMaterial(costMapping[i].m_materialData.m_id, -(int)costMapping[i].m_craftCost);
			}
			else if(type == MATERIAL_CONSUME_TYPE.Upgrade)
			{
				AddMaterial(costMapping[i].m_materialData.m_id, -(int)costMapping[i].m_upgradeCost);
			}
		}

		Dress newDress = AvatarManager.Instance.GetNewDress(guildDress.m_id, guildDress.m_dressType, true);
		if(levelBonus > 0)
		{
			newDress.m_level += levelBonus;
			newDress.ActivateStats();
		}
	}

	/// <summary>
	/// Shortfall for one cost entry, never negative: a cost of 8 with 3 held needs 5, and with 10
	/// held needs 0.
	/// </summary>
	public int GetMaterialNeeded(MaterialCost material, MATERIAL_CONSUME_TYPE consumeType)
	{
		int needed = 0;
		if(consumeType == MATERIAL_CONSUME_TYPE.Craft)
		{
			needed = (int)material.m_craftCost - (int)m_playerMaterials[material.m_materialData.m_id].m_quantity;
		}
		else if(consumeType == MATERIAL_CONSUME_TYPE.Upgrade)
		{
			needed = (int)material.m_upgradeCost - (int)m_playerMaterials[material.m_materialData.m_id].m_quantity;
		}
		if(needed < 0){ needed = 0; }
		return needed;
	}

	/// <summary>
	/// Get the lightseed cost of the missing amount of material.
	/// </summary>
	/// <returns>The light seed cost.</returns>
	/// <param name="guildDress">Guild dress.</param>
	/// <param name="consumeType">Consume type.</param>
	public int GetLightSeedCost(DressData guildDress, MATERIAL_CONSUME_TYPE consumeType)
	{
		// Sums the shortfall times that material's LightSeedCost over all cost entries. Example:
		// shortfalls of 5 and 0, priced at 20 and 30 each, cost 5*20 + 0*30 = 100.
		MaterialCost[] costMapping = guildDress.m_materialCostList;
		int price = 0;
		for(int i=0;i<costMapping.Length;i++)
		{
			int id = costMapping[i].m_materialData.m_id;
			int amount = 0;
			if(consumeType == MATERIAL_CONSUME_TYPE.Craft)
			{
				amount = costMapping[i].m_craftCost;
			}
			else if(consumeType == MATERIAL_CONSUME_TYPE.Upgrade)
			{
				amount = costMapping[i].m_upgradeCost;
			}

			int remains = amount - (int)m_playerMaterials[id].m_quantity;

			if(remains < 0)
			{
				remains = 0;
			}

			price += costMapping[i].m_materialData.LightSeedCost * remains;
		}
		return price;
	}

	/// <summary>
	/// Shortens the guild refresh cooldown by amount, only while in a guild. GiveAffectionInternal
	/// passes 50.
	/// </summary>
	public void DecreaseUpdateTime(float amount)
	{
		if(m_playerGuild != null)
		{
			m_guildUpdateCooldown.DecreaseDuration(amount);
		}
	}

	/// <summary>
	/// Searches m_myRequest in order. GetMyRequestRoutine and JoinGuildInternal keep that list
	/// current.
	/// </summary>
	public bool RequestToJoinBefore(string guildId)
	{
		for(int i=0;i<m_myRequest.Count;i++)
		{
			if(m_myRequest[i].m_guildId == guildId){ return true; }
		}
		return false;
	}
	#endregion

	#region Internal Domain
	#region Load Config
	/// <summary>
	/// Fetches the guild tuning values. Every server call in this class uses the same pattern: call
	/// a cloud function, yield each frame until the task completes or the 30 s timeout passes, then
	/// let ParseUtils.CheckTaskSuccess decide the outcome. Here a failure sets m_loadComplete,
	/// which LoadGuildInternal reads as the signal to stop. Every key is required, so a missing one
	/// throws during parsing.
	/// </summary>
	private IEnumerator LoadGuildConfig()
	{
		Debug.Log("[GUILD_MANAGER] LOADING GUILD CONFIGS...");
		Task<string> task = ParseCloud.CallFunctionAsync<string>("loadGuildConfigs", null);
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("loadGuildConfigs", task, timeout);
		if(success == false){
			m_loadComplete = true;
			yield break;
		}

		Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
		m_guildCreateCost = Convert.ToInt32(result["guildCreateCost"]);
		m_guildCreateReward = Convert.ToInt32(result["guildCreateReward"]);
		m_guildJoinReward = Convert.ToInt32(result["guildJoinReward"]);
		m_guildMaxLevel = Convert.ToInt32(result["guildMaxLevel"]);
		m_guildMaxAffection = Convert.ToInt32(result["guildMaxAffection"]);
		m_guildMaxFightAgainToken = Convert.ToInt32(result["guildMaxFightAgainToken"]);
		m_guildAffectionRefreshTime = Convert.ToSingle(result["guildAffectionRefreshTime"]);
		m_guildAffectionReward = Convert.ToInt32(result["guildAffectionReward"]);
		m_guildLeavePenaltyTime = Convert.ToSingle(result["guildLeavePenaltyTime"]);
		m_guildBossRespawnTime = Convert.ToSingle(result["guildBossRespawnTime"]);
		m_guildBossFightCooldown = Convert.ToSingle(result["guildBossFightCooldown"]);
		m_guildFightAgainBaseCost = Convert.ToInt32(result["guildFightAgainBaseCost"]);
		m_guildBossFightTime = Convert.ToSingle(result["guildBossFightTime"]);
		m_guildChatUpdateTime = Convert.ToSingle(result["guildChatUpdateTime"]);
		m_guildChatLimit = Convert.ToInt32(result["guildChatLimit"]);
		Debug.Log("[GUILD_MANAGER] LOADING GUILD CONFIG COMPLETE!");
	}
	#endregion
	#region Load Guild
	/// <summary>
	/// Loads in a fixed order: configs, then guild and members, then boss data if in a guild, then
	/// the player's join requests, then an affection catch-up once server time syncs. A failed step
	/// sets m_loadComplete, and the next check ends the routine with m_guildLoaded still false.
	/// Only full success sets m_guildLoaded, which enables every public call.
	/// </summary>
	private IEnumerator LoadGuildInternal()
	{
		Debug.Log("[GUILD_MANAGER] LOADING GUILD...");
		m_loadComplete = false;
		m_guildLoaded = false;

		string userId = CloudSaveManager.Instance.UserId;
		Debug.Log("[GUILD_MANAGER] Loading userId: " + userId);

		if(string.IsNullOrEmpty(userId)){
			m_loadComplete = true;
			Debug.LogWarning("[GUILD_MANAGER] Cloud User Id is null or empty!!");
			yield break;
		}

		yield return StartCoroutine(LoadGuildConfig());

		// LoadGuildConfig sets m_loadComplete only when it fails, so a true value here means the
		// configs did not load.
		if(m_loadComplete){
			Debug.LogWarning("[GUILD_MANAGER] Fail to load guild configs!!");
			yield break;
		}

		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", userId);

		Task<string> task = ParseCloud.CallFunctionAsync<string>("loadGuildData", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("loadGuildData", task, timeout);
		if(success == false){
			m_loadComplete = true;
			Debug.LogWarning("[GUILD_MANAGER] Fail to load guild data!!");
			yield break;
		}

		// In the reply, row 0 is the guild, and an empty objectId there means no guild; rows 1
		// onward are members. Rows are copied into the guild's existing member slots in order, and
		// slots without a row are cleared. A reply with five member rows fills slots 0 to 4 and
		// clears the rest.
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		if(!string.IsNullOrEmpty(result[0]["objectId"].ToString()))
		{
			m_playerGuild = UpdateGuildInfo(m_playerGuild, result[0]);
			List<GuildMember> memberList = m_playerGuild.m_guildMemberList;
			int startIndex = 1;
			for(int i=0;i<memberList.Count;i++)
			{
				if(startIndex < result.Count)
				{
					UpdateMemberInfo(memberList[i], result[startIndex]);
					// The player's own slot is found by matching the cloud user id, not by its
					// position.
					if(CloudSaveManager.Instance.UserId == result[startIndex]["userId"].ToString())
					{
						m_playerGuild.m_myMember = memberList[i];
					}
				}
				else
				{
					memberList[i].ClearInfo();
				}
				startIndex ++;
			}
			Debug.Log("[GUILD_MANAGER] GUILD EXIST ID: " + m_playerGuild.m_guildId);
		}
		else
		{
			Debug.Log("[GUILD_MANAGER] NO GUILD FOUND!");
		}

		// Boss data is needed only when the player is in a guild. Its failure aborts the load like
		// any other step.
		if(IsInGuild)
		{
			yield return StartCoroutine(GetGuildBossDataRoutine(m_playerGuild.m_guildId, userId, delegate(bool getGuildBossSuccess, string errorMsg) 
			{
				if(getGuildBossSuccess == false)
				{
					m_loadComplete = true;
				}
			}));

			// Each later step reports failure by setting m_loadComplete from its callback, and
			// checks like this one stop the load there.
			if(m_loadComplete){ yield break; }
		}

		yield return StartCoroutine(GetMyRequestRoutine(userId, delegate(bool getMyRequestSuccess) 
		{
			if(getMyRequestSuccess == false)
			{
				m_loadComplete = true;
			}
		}));

		if(m_loadComplete){ yield break; }

		yield return StartCoroutine(InitAffectionRegenInternal(delegate(bool initAffectionSuccess) 
		{
			if(initAffectionSuccess == false)
			{
				m_loadComplete = true;
			}
		}));

		if(m_loadComplete){ yield break; }


		m_guildLoaded = true;
		m_loadComplete = true;
		Debug.Log("[GUILD_MANAGER] MY REQUEST COUNT: " + m_myRequest.Count);
		Debug.Log("[GUILD_MANAGER] LOADING GUILD COMPLETE!!");
	}

	/// <summary>
	/// Runs for the leader only, and at most once per session. It replaces any pending notification
	/// under id 3 with one scheduled LN_NOTIFICATION_TIME days ahead of local time. Both platform
	/// branches do the same thing; other platforms schedule nothing, but the once-per-session flag
	/// is still set.
	/// </summary>
	private void UpdateLeaderLocalNotification()
	{
		if(MyMember.m_positionType != GuildMember.POSITION_TYPE.Leader){ return; }
		if(m_updateLeaderNotification){ return; }

		m_updateLeaderNotification = true;
		if(GameSystem.m_currPlatform == GameSystem.PLATFORM.Android)
		{
			PluginAgent.Instance.clearNotification(3);
			DateTime dt = DateTime.Now;
			dt = dt.AddDays(LN_NOTIFICATION_TIME);

			PluginAgent.Instance.setNotification(
				Language.Get("notification_leadermiss_title","Guild"),
				Language.Get("notification_leadermiss_desc","Guild"),
				dt, LN_MISSING_LEADER, 3, "icon_not");
		}
		else if(GameSystem.m_currPlatform == GameSystem.PLATFORM.iPhonePlayer)
		{
			PluginAgent.Instance.clearNotification(3);
			DateTime dt = DateTime.Now;
			dt = dt.AddDays(LN_NOTIFICATION_TIME);
			
			PluginAgent.Instance.setNotification(
				Language.Get("notification_leadermiss_title","Guild"),
				Language.Get("notification_leadermiss_desc","Guild"),
				dt, LN_MISSING_LEADER, 3, "icon_not");
		}
	}
	#endregion
	#region Guild Boss
	/// <summary>
	/// Refreshes only the combat list and buff level of a boss that is already loaded, so
	/// m_guildBoss must be set. Failures are logged and the callback is skipped.
	/// </summary>
	private IEnumerator GetMemberInCombatInternal(Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GET MEMBER IN COMBAT...");
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("gameVersion", 87);

		Task<string> task = ParseCloud.CallFunctionAsync<string>("getMemberInCombat", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getMemberInCombat", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to load combatant!!");
			yield break;
		}
		
		Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);

		m_guildBoss.m_memberInCombatList = JsonConvert.DeserializeObject<string[]>(result["memberInCombat"].ToString());
		m_guildBoss.m_buffLevel = result.ContainsKey("guildBuffLevel") ? Convert.ToInt32(result["guildBuffLevel"]) : 0;

		if(completeCallback != null)
		{
			completeCallback();
		}
		Debug.Log("[GUILD_MANAGER] GET MEMBER IN COMBAT COMPLETE!!");
	}

	/// <summary>
	/// On success the callback runs, the refresh throttle is lifted so the next update is allowed,
	/// and the game is saved. On failure it shows the server error, or the timeout popup when there
	/// is no exception.
	/// </summary>
	private IEnumerator ClaimGuildBossRewardInternal(Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] CLAIM BOSS REWARD...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");

		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("claimGuildBossReward", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("claimGuildBossReward", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to claim reward!!");
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, "Loading");
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			yield break;
		}

		if(completeCallback != null)
		{
			completeCallback();
		}
		Debug.Log("[GUILD_MANAGER] CLAIM BOSS REWARD COMPLETE...");
		m_canUpdateGuildData = true;
		SaveSystem.SaveGame(true);
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, "Loading");
	}

	/// <summary>
	/// Shows the blocker across the whole sequence: boss data first, then member ranking, whose
	/// result is ignored, then the reward status. After the UI event and the callback, if the
	/// player entered a fight after crafting, ShopManager may start the guild pack. A pending
	/// reward then shows the victory popup, with SwitchKeep style when the pack started and Stack
	/// otherwise. A failure on boss data stops everything after the error is shown.
	/// </summary>
	private IEnumerator GetGuildBossDataInternal(string guildId, string userId, Callback completeCallback)
	{
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		bool success = false;
		yield return StartCoroutine(GetGuildBossDataRoutine(guildId, userId, delegate(bool getGuildBossSuccess, string errorMsg) 
		{
			success = getGuildBossSuccess;
			if(success == false)
			{
				DisplayError(errorMsg);
			}
		}));

		if(success == false)
		{
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, "Loading");
			yield break;
		}

		yield return StartCoroutine(GetMemberRankingRoutine(guildId, delegate(bool getMemberRankingSuccess, string errorMsg) 
		{
			
		}));

		bool giveReward = false;
		yield return StartCoroutine(GetClaimRewardStatusRoutine(guildId, userId,delegate(bool getClaimRewardStatus) 
		{
			giveReward = getClaimRewardStatus;
		}));

		if(m_onUpdateGuildBossUI != null)
		{
			m_onUpdateGuildBossUI();
		}

		if(completeCallback != null)
		{
			completeCallback();
		}

		bool guildPackEligible = false;
		if(m_clickFightBoss && m_firstTimeCraft)
		{
			guildPackEligible = ShopManager.Instance.StartGuildPack1();
		}

		if(giveReward == true)
		{
			if(guildPackEligible)
			{
				StageManagerUI.Instance.DisplayGuildBossVictoryPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
			}
			else
			{
				StageManagerUI.Instance.DisplayGuildBossVictoryPopUp(StageManagerUI.POP_STYLE.Stack);
			}
		}
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, "Loading");
	}

	/// <summary>
	/// Reports true only when the reply's id is nonzero. Id 0 and any failure report false.
	/// </summary>
	private IEnumerator GetClaimRewardStatusRoutine(string guildId, string userId, Callback<bool> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GET BOSS CLAIM REWARD...");
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", userId);
		requestParams.Add("guildId", guildId);
		

		Task<string> task = ParseCloud.CallFunctionAsync<string>("getClaimRewardStatus", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getClaimRewardStatus", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to get claim reward status!!");
			if(completeCallback != null)
			{
				completeCallback(false);
			}
			yield break;
		}
		
		Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
		int resultId = Convert.ToInt32(result["id"]);
		if(resultId == 0)
		{
			Debug.Log("[GUILD_MANAGER] No reward");
			if(completeCallback != null)
			{
				completeCallback(false);
			}
		}
		else
		{
			if(completeCallback != null)
			{
				completeCallback(true);
			}
		}
		Debug.Log("[GUILD_MANAGER] GET BOSS CLAIM REWARD COMPLETE!!");
	}

	/// <summary>
	/// Fetches boss state for the guild and applies it with UpdateGuildBossInfo. The callback gets
	/// the success flag plus the first inner exception message, which is empty on a timeout.
	/// </summary>
	private IEnumerator GetGuildBossDataRoutine(string guildId, string userId, Callback<bool,string> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] LOADING GUILD BOSS...");
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", userId);
		requestParams.Add("guildId", guildId);
		requestParams.Add("gameVersion", 87);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("getGuildBossData", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getGuildBossData", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to load guild boss data!!");
			if(completeCallback != null)
			{
				string errorMsg = string.Empty;
				if(task.Exception != null)
				{
					errorMsg = task.Exception.InnerExceptions[0].Message;
				}
				completeCallback(false, errorMsg);
			}
			yield break;
		}
		Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
		UpdateGuildBossInfo(result);
		Debug.Log("[GUILD_MANAGER] LOADING GUILD BOSS COMPLETE");
		if(completeCallback != null)
		{
			completeCallback(true, string.Empty);
		}
	}

	/// <summary>
	/// Rebuilds m_memberRanking from the reply, one entry per row with id, name and boss damage.
	/// </summary>
	private IEnumerator GetMemberRankingRoutine(string guildId, Callback<bool,string> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] LOADING MEMBER RANKING...");
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", guildId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("getMemberRanking", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getMemberRanking", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to load member ranking");
			if(completeCallback != null)
			{
				string errorMsg = string.Empty;
				if(task.Exception != null)
				{
					errorMsg = task.Exception.InnerExceptions[0].Message;
				}
				completeCallback(false, errorMsg);
			}
			yield break;
		}
		
		m_memberRanking.Clear();
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		for(int i=0;i<result.Count;i++)
		{
			MemberRanking ranking = new MemberRanking();
			ranking.m_id = result[i]["objectId"].ToString();
			ranking.m_name = result[i]["memberName"].ToString();
			ranking.m_totalDamage = Convert.ToInt32(result[i]["guildBossDamage"]);
			m_memberRanking.Add(ranking);
		}
		Debug.Log("[GUILD_MANAGER] LOADING MEMBER RANKING COMPLETE!");
	}
	#endregion
	#region Join and Leave Handlers
	/// <summary>
	/// Replaces m_myRequest with the player's pending join requests. On failure it shows the
	/// generic server popup, because an empty string falls to the default case of DisplayError, and
	/// it reports false.
	/// </summary>
	private IEnumerator GetMyRequestRoutine(string userId, Callback<bool> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] LOADING MY REQUEST...");
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", userId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("getMyRequest", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getMyRequest", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to load my requests!!");
			DisplayError(string.Empty);
			if(completeCallback != null)
			{
				completeCallback(false);
			}
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		m_myRequest.Clear();
		if(result.Count > 0)
		{
			for(int i=0;i<result.Count;i++)
			{
				JoinRequest request = new JoinRequest();
				UpdateRequestInfo(request, result[i]);
				m_myRequest.Add(request);
			}
		}
		Debug.Log("[GUILD_MANAGER] LOADING MY REQUEST COMPLETE!");
		if(completeCallback != null)
		{
			completeCallback(true);
		}
	}

	/// <summary>
	/// Waits up to 30 s for TimeManager to sync server time before catching up affection, because
	/// the regeneration math uses server time.
	/// </summary>
	private IEnumerator InitAffectionRegenInternal(Callback<bool> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] INIT AFFECTION...");
		Timeout guildLoadingTimeOut = TimeoutHelper.CreateTimeout(30f);
		while(true)
		{
			if(TimeManager.Instance.IsServerTimeSync)
			{
				InitAffectionRegen();
				break;
			}
			else if(guildLoadingTimeOut.HasReached)
			{
				Debug.LogWarning("[GUILD_MANAGER] Couldn't sync server time!");
				if(completeCallback != null)
				{
					completeCallback(false);
				}
				yield break;
			}
			yield return null;
		}
		Debug.Log("[GUILD_MANAGER] INIT AFFECTION COMPLETE");
		if(completeCallback != null)
		{
			completeCallback(true);
		}
	}

	/// <summary>
	/// Creates a guild with a default greeting, automatic invites and a random emblem, plus the
	/// player's name, dress and pet stats. Reply id 1 means the guild was created: row 1 is the
	/// guild and row 2 is the creator, placed in slot 0 with every other slot cleared. Any other id
	/// shows an invitation popup built from row 1.
	/// </summary>
	private IEnumerator CreateGuildInternal()
	{
		Debug.Log("[GUILD_MANAGER] CREATING GUILD...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");

		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("greeting", "Welcome to our Guild!");
		requestParams.Add("inviteType", Guild.INVITE_TYPE.Automatic);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("memberName", PlayerManager.Instance.m_name);
		requestParams.Add("emblemData", ConvertEmblemDataToString(GetRandomEmblemDesign()));
		requestParams.Add("dressSkin", ConvertDressSkinToString(GetEquippedDressSkins()));
		requestParams.Add("petSkin", PetManager.Instance.m_currEquipSkin.m_petData.m_id);
		requestParams.Add("petSkinCount", PetManager.Instance.SkinOwned);
		requestParams.Add("petDamage", PetManager.Instance.TotalPetDamage);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("createGuild", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("createGuild", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		int resultId = Convert.ToInt32(result[0]["id"]);
		if(resultId == 1)
		{
			m_playerGuild = UpdateGuildInfo(m_playerGuild, result[1]);
			List<GuildMember> memberList = m_playerGuild.m_guildMemberList;
			for(int i=0;i<memberList.Count;i++)
			{
				if(i == 0)
				{
					UpdateMemberInfo(memberList[i], result[2]);
					if(CloudSaveManager.Instance.UserId == result[2]["userId"].ToString())
					{
						m_playerGuild.m_myMember = memberList[i];
					}
				}
				else
				{
					memberList[i].ClearInfo();
				}
			}
			
			// On success the refresh is allowed right away so the new guild's data can load. The
			// gem cost is deducted locally only here, after the server confirms.
			m_canUpdateGuildData = true;
			PlayerManager.Instance.AddGems(-(int)m_guildCreateCost, true);

			SaveSystem.SaveGame(true);
			
			StageManagerUI.Instance.m_guildButtonUI.UpdateGuildButton();
			StageManagerUI.Instance.DisplayGuildMainUI(GuildMainUI.PAGE_TYPE.MainPage, GuildManager.Instance.m_playerGuild, StageManagerUI.POP_STYLE.Switch);
			StageManagerUI.Instance.DisplayGuildEditPopUp(StageManagerUI.POP_STYLE.Stack);
			AnalyticsManager.Instance.CreateGuild();

			Debug.Log("[GUILD_MANAGER] GUILD CREATE COMPLETE! GUILD_ID: " + m_playerGuild.m_guildId);
		}
		else
		{
			Guild guild = UpdateGuildInfo(null, result[1]);
			StageManagerUI.Instance.DisplayGuildInvitationPopUp(guild, StageManagerUI.POP_STYLE.Stack);
		}
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
	}
	
	/// <summary>
	/// Periodic refresh. It first snapshots the current members so CheckNewMember can report who is
	/// new, then reparses the guild and its members. Success starts the REFRESH_TIMER cooldown with
	/// m_canUpdateGuildData false and schedules the leader notification. The blocker comes down
	/// after the promotion log step. Boss data, season dress, shop bundle and chat are then fetched
	/// one after another without blocking, and success is reused only as a scratch flag.
	/// </summary>
	private IEnumerator UpdateGuildDataInternal()
	{
		Debug.Log("[GUILD_MANAGER] UPDATE GUILD DATA...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");

		LightSeedMember[] knownLightSeedMembers = m_playerGuild.GetAllMemberAsLightSeedMember();
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("gameVersion", 87);
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("memberId", MyMember.m_memberId);
		requestParams.Add("memberName", PlayerManager.Instance.m_name);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("lightSeedMembers", SerializeLightSeedMember(knownLightSeedMembers));
		requestParams.Add("dressSkin", ConvertDressSkinToString(GetEquippedDressSkins()));
		requestParams.Add("petSkin", PetManager.Instance.m_currEquipSkin.m_petData.m_id);
		requestParams.Add("petSkinCount", PetManager.Instance.SkinOwned);
		requestParams.Add("petDamage", PetManager.Instance.TotalPetDamage);


		Task<string> task = ParseCloud.CallFunctionAsync<string>("updateGuildData", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("updateGuildData", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}

		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		if(!string.IsNullOrEmpty(result[0]["objectId"].ToString()))
		{
			m_playerGuild = UpdateGuildInfo(m_playerGuild, result[0]);
			List<GuildMember> memberList = m_playerGuild.m_guildMemberList;
			int startIndex = 1;
			for(int i=0;i<memberList.Count;i++)
			{
				if(startIndex < result.Count)
				{
					UpdateMemberInfo(memberList[i], result[startIndex]);
					if(CloudSaveManager.Instance.UserId == result[startIndex]["userId"].ToString())
					{
						m_playerGuild.m_myMember = memberList[i];
					}
				}
				else
				{
					memberList[i].ClearInfo();
				}
				startIndex ++;
			}
			// Blocks further automatic refreshes until the cooldown callback runs.
			m_canUpdateGuildData = false;
			m_guildUpdateCooldown.Refresh(REFRESH_TIMER);
			UpdateLeaderLocalNotification();
		}

		// Runs even when the reply had no guild, comparing against the snapshot taken before the
		// request.
		CheckNewMember(knownLightSeedMembers);
		
		if(m_onUpdateGuildInfoUI != null)
		{
			m_onUpdateGuildInfoUI();
		}
		
		if(m_onUpdateMemberInfoUI != null)
		{
			m_onUpdateMemberInfoUI();
		}

		// A successful log fetch shows the promotion notice, at most once, because the popup
		// resets the stored value.
		yield return StartCoroutine(GetGuildMemberPromotionLogRoutine(delegate(bool getLogSuccess, string errorMsg) 
		{
			success = getLogSuccess;
		}));

		if(success == true)
		{
			DisplayMemberPromotionLogPopUp();
		}

		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);

		// Boss data refreshes the boss UI only on success.
		yield return StartCoroutine(GetGuildBossDataRoutine(m_playerGuild.m_guildId, CloudSaveManager.Instance.UserId, delegate(bool getGuildBossSuccess, string errorMsg) 
		{
			success = getGuildBossSuccess;
		}));

		if(success == true && m_onUpdateGuildBossUI != null)
		{
			m_onUpdateGuildBossUI();
		}

		yield return StartCoroutine(GetSeasonDressRoutine(delegate(bool getSeasonDressSuccess, string errorMsg) 
		{
			success = getSeasonDressSuccess;
		}));

		yield return StartCoroutine(GetGuildShopMatBundleIAPRoutine(delegate(bool getGuildShopIAPSuccess, string errorMsg) 
		{
			success = getGuildShopIAPSuccess;
		}));

		yield return StartCoroutine(GetChatRoutine(null));

		Debug.Log("[GUILD_MANAGER] UPDATE GUILD DATA COMPLETE!!");
	}

	/// <summary>
	/// Claims the player's share of the light seed pool. With bonus, the ad bonus is added before
	/// crediting, so analytics and the callback see the total. The pool and cap values from the
	/// server replace the local ones.
	/// </summary>
	private IEnumerator ClaimLightSeedInternal(bool bonus, Callback<int> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] CLAIM LIGHTSEED...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");

		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("memberId", MyMember.m_memberId);
		requestParams.Add("guildId", m_playerGuild.m_guildId);

		Task<string> task = ParseCloud.CallFunctionAsync<string>("claimLightSeed", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("claimLightSeed", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}

		Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
		
		int lightSeedGained = Convert.ToInt32(result["lightSeedGained"]);

		if(bonus)
		{
			lightSeedGained += CalculationSystem.GetBonusLightSeedFromWatchAd(lightSeedGained);
		}

		AddLightSeed(lightSeedGained);
		AnalyticsManager.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.LightSeed, lightSeedGained, "Guild", "LightSeedPool");
		MyMember.m_lightSeedPool = Convert.ToInt32(result["lightSeedPool"]);
		m_playerGuild.m_lightSeedMaxPool = Convert.ToInt32(result["maxLightSeedPool"]);
		
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		
		if(m_onUpdateMemberInfoUI != null)
		{ 
			m_onUpdateMemberInfoUI();
		}

		if(completeCallback != null)
		{
			completeCallback(lightSeedGained);
		}

		SaveSystem.SaveGame(true);

		Debug.Log("[GUILD_MANAGER] CLAIM LIGHTSEED COMPLETE!!");
	}

	/// <summary>
	/// Sends the join request with member data, plus the target guild's current members as known
	/// light seed members. Reply id 0 shows an invitation popup for the guild in row 1. Id 1 means
	/// joined, with the guild in row 1 and members from row 2. Id 2 replaces m_myRequest with the
	/// rows from 1 onward. Only ids 1 and 2 call the callback, and the game is saved in every case.
	/// </summary>
	private IEnumerator JoinGuildInternal(Guild guild, Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] JOIN GUILD...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");

		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		string userId = CloudSaveManager.Instance.UserId;
		requestParams.Add("userId", userId);
		requestParams.Add("guildId", guild.m_guildId);
		requestParams.Add("memberName", PlayerManager.Instance.m_name);
		requestParams.Add("dressSkin", ConvertDressSkinToString(GetEquippedDressSkins()));
		requestParams.Add("petSkin", PetManager.Instance.m_currEquipSkin.m_petData.m_id);
		requestParams.Add("petSkinCount", PetManager.Instance.SkinOwned);
		requestParams.Add("petDamage", PetManager.Instance.TotalPetDamage);
		requestParams.Add("lightSeedMembers", SerializeLightSeedMember(guild.GetAllMemberAsLightSeedMember()));

		Task<string> task = ParseCloud.CallFunctionAsync<string>("joinGuild", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("joinGuild", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		int resultId = Convert.ToInt32(result[0]["id"]);
		if(resultId == 0)
		{
			Guild newGuild = UpdateGuildInfo(null, result[1]);
			StageManagerUI.Instance.DisplayGuildInvitationPopUp(newGuild, StageManagerUI.POP_STYLE.Stack);
			AnalyticsManager.Instance.JoinGuild();
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		}
		else if(resultId == 1)
		{
			m_playerGuild = UpdateGuildInfo(m_playerGuild, result[1]);
			List<GuildMember> memberList = m_playerGuild.m_guildMemberList;
			int startIndex = 2;
			for(int i=0;i<memberList.Count;i++)
			{
				if(startIndex < result.Count)
				{
					UpdateMemberInfo(memberList[i], result[startIndex]);
					if(CloudSaveManager.Instance.UserId == result[startIndex]["userId"].ToString())
					{
						m_playerGuild.m_myMember = memberList[i];
					}
				}
				else
				{
					memberList[i].ClearInfo();
				}
				startIndex ++;
			}
			// The refresh is allowed so the joined guild's full data loads next.
			m_canUpdateGuildData = true;
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			if(completeCallback != null)
			{
				completeCallback();
			}
			AnalyticsManager.Instance.JoinGuild();
		}
		else if(resultId == 2)
		{
			m_myRequest.Clear();
			for(int i=1;i<result.Count;i++)
			{
				JoinRequest request = new JoinRequest();
				UpdateRequestInfo(request, result[i]);
				m_myRequest.Add(request);
			}

			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			if(completeCallback != null)
			{
				completeCallback();
			}
		}
		SaveSystem.SaveGame(true);
		Debug.Log("[GUILD_MANAGER] JOIN GUILD COMPLETE!");
	}

	/// <summary>
	/// Reloads guild data after an error popup. If a guild comes back, it is reparsed and the main
	/// page opens, or the edit page when the guild is not active. If no guild comes back, local
	/// guild state is cleared, popups are closed and the search opens.
	/// </summary>
	private IEnumerator ReloadGuildInternal()
	{
		Debug.Log("[GUILD_MANAGER] RELOAD GUILD...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");

		string userId = CloudSaveManager.Instance.UserId;
		Debug.Log("[GUILD_MANAGER] Loading userId: " + userId);
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", userId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("loadGuildData", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("loadGuildData", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to load guild data!!");
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		if(!string.IsNullOrEmpty(result[0]["objectId"].ToString()))
		{
			Debug.Log("IS NULL OR EMPTY");
			m_playerGuild = UpdateGuildInfo(m_playerGuild, result[0]);
			List<GuildMember> memberList = m_playerGuild.m_guildMemberList;
			int startIndex = 1;
			for(int i=0;i<memberList.Count;i++)
			{
				
				if(startIndex < result.Count)
				{
					UpdateMemberInfo(memberList[i], result[startIndex]);
					if(CloudSaveManager.Instance.UserId == result[startIndex]["userId"].ToString())
					{
						m_playerGuild.m_myMember = memberList[i];
					}
				}
				else
				{
					memberList[i].ClearInfo();
				}
				startIndex ++;
			}
			Debug.Log("[GUILD_MANAGER] Successful load guild: " + m_playerGuild.m_guildId);
			
			if(m_playerGuild.m_guildActive)
			{
				m_canUpdateGuildData = true;
				StageManagerUI.Instance.m_guildButtonUI.UpdateGuildButton();
				StageManagerUI.Instance.DisplayGuildMainUI(GuildMainUI.PAGE_TYPE.MainPage, m_playerGuild, StageManagerUI.POP_STYLE.Switch);
			}
			else
			{
				StageManagerUI.Instance.m_guildButtonUI.UpdateGuildButton();
				StageManagerUI.Instance.DisplayGuildMainUI(GuildMainUI.PAGE_TYPE.EditPage, m_playerGuild, StageManagerUI.POP_STYLE.Switch);
			}
		}
		else
		{
			Debug.Log("TRY TO CLOSE ALL POP UP");
			StageManagerUI.Instance.m_guildButtonUI.UpdateGuildButton();
			ResetToNewMember();
			StageManagerUI.Instance.CloseAllPopUp();
			StageManagerUI.Instance.DisplayGuildSearchUI(true, StageManagerUI.POP_STYLE.Stack);
		}
		
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] RELOAD GUILD COMPLETE!!");
	}

	/// <summary>
	/// Replaces m_myRequest with the reloadRequest reply, under the blocker.
	/// </summary>
	private IEnumerator ReloadAllRequestInternal()
	{
		Debug.Log("[GUILD_MANAGER] RELOAD ALL REQUEST...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		string userId = CloudSaveManager.Instance.UserId;
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", userId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("reloadRequest", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("reloadRequest", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		m_myRequest.Clear();
		if(result.Count > 0)
		{
			for(int i=0;i<result.Count;i++)
			{
				JoinRequest request = new JoinRequest();
				UpdateRequestInfo(request, result[i]);
				m_myRequest.Add(request);
			}
		}
		
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] RELOAD ALL REQUEST COMPLETE!");
	}

	/// <summary>
	/// Sends the locally edited name, greeting, emblem and invite type. A non-empty reply is parsed
	/// back into the guild; otherwise the local values stay.
	/// </summary>
	private IEnumerator EditGuildInternal(Callback completeCallback)
	{
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("guildName", m_playerGuild.m_guildName);
		requestParams.Add("greeting", m_playerGuild.m_guildGreeting);
		requestParams.Add("emblemData", ConvertEmblemDataToString(m_playerGuild.m_emblemData));
		requestParams.Add("inviteType", m_playerGuild.m_inviteType);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("editGuild", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("editGuild", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}

		if(!string.IsNullOrEmpty(task.Result))
		{
			Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
			m_playerGuild = UpdateGuildInfo(m_playerGuild, result);
		}
		
		if(completeCallback != null)
		{
			completeCallback();
		}

		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
	}

	/// <summary>
	/// Rebuilds m_guildRequest, skipping requests from users who are already members.
	/// </summary>
	private IEnumerator GetAllGuildRequestInternal(Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GET ALL GUILD REQUEST...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");

		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", m_playerGuild.m_guildId);

		Task<string> task = ParseCloud.CallFunctionAsync<string>("getAllGuildRequest", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getAllGuildRequest", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		m_guildRequest.Clear();
		if(result.Count > 0)
		{
			for(int i=0;i<result.Count;i++)
			{
				if(m_playerGuild.IsGuildMemberExist(result[i]["userId"].ToString()))
				{
					continue;
				}
				JoinRequest request = new JoinRequest();
				UpdateRequestInfo(request, result[i]);
				m_guildRequest.Add(request);
			}
		}
		
		if(completeCallback != null)
		{
			completeCallback();
		}
		Debug.Log("[GUILD_MANAGER] GET ALL GUILD REQUEST COMPLETE!");
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
	}

	/// <summary>
	/// The deny reply is the remaining request list, which replaces m_guildRequest.
	/// </summary>
	private IEnumerator DenyRequestInternal(string userId, Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] DENY REQUEST...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("userId", userId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("denyRequest", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("denyRequest", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		m_guildRequest.Clear();
		for(int i=0;i<result.Count;i++)
		{
			JoinRequest request = new JoinRequest();
			UpdateRequestInfo(request, result[i]);
			m_guildRequest.Add(request);
		}
		StageManagerUI.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_text_requestdenied", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
		
		if(m_onUpdateGuildInfoUI != null)
		{
			m_onUpdateGuildInfoUI();
		}
		
		if(m_onUpdateMemberInfoUI != null)
		{
			m_onUpdateMemberInfoUI();
		}

		if(completeCallback != null)
		{
			completeCallback();
		}
		Debug.Log("[GUILD_MANAGER] DENY REQUEST COMPLETE!");
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
	}

	/// <summary>
	/// Reply id 1 means accepted: row 1 is the guild and members start at row 2. Any other id shows
	/// a popup that names the requester. In both cases the request list is then fetched again with
	/// getAllGuildRequest and replaces m_guildRequest before the UI events fire.
	/// </summary>
	private IEnumerator AcceptRequestInternal(JoinRequest joinRequest, Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] ACCEPT REQUEST...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", joinRequest.m_userId);
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("memberName", joinRequest.m_memberName);
		requestParams.Add("dressSkin", ConvertDressSkinToString(joinRequest.m_dressSkin));
		requestParams.Add("petSkin", joinRequest.m_petSkin);
		requestParams.Add("lightSeedMembers", SerializeLightSeedMember(m_playerGuild.GetAllMemberAsLightSeedMember()));
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("acceptRequest", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("acceptRequest", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		int resultId = Convert.ToInt32(result[0]["id"]);
		if(resultId == 1)
		{
			m_playerGuild = UpdateGuildInfo(m_playerGuild, result[1]);
			List<GuildMember> memberList = m_playerGuild.m_guildMemberList;
			int startIndex = 2;
			for(int i=0;i<memberList.Count;i++)
			{
				if(startIndex < result.Count)
				{
					UpdateMemberInfo(memberList[i], result[startIndex]);
					if(CloudSaveManager.Instance.UserId == result[startIndex]["userId"].ToString())
					{
						m_playerGuild.m_myMember = memberList[i];
					}
				}
				else
				{
					memberList[i].ClearInfo();
				}
				startIndex ++;
			}
			StageManagerUI.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_text_requestaccepted", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
		}
		else
		{
			string guildExistPopUpTxt = string.Format(Language.Get("ui_request_guildexist_format", "Guild"), joinRequest.m_memberName);
			StageManagerUI.Instance.DisplayGuildNotifyPopUp(guildExistPopUpTxt, null, StageManagerUI.POP_STYLE.Stack);
		}
		
		task = ParseCloud.CallFunctionAsync<string>("getAllGuildRequest", SecureUtils.EncryptCloudCodeParams(requestParams));
		timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		success = ParseUtils.CheckTaskSuccess("getAllGuildRequest", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		m_guildRequest.Clear();
		for(int i=0;i<result.Count;i++)
		{
			JoinRequest request = new JoinRequest();
			UpdateRequestInfo(request, result[i]);
			m_guildRequest.Add(request);
		}
		
		//display result based on new guild data
		
		if(m_onUpdateGuildInfoUI != null)
		{
			m_onUpdateGuildInfoUI();
		}
		
		if(m_onUpdateMemberInfoUI != null)
		{
			m_onUpdateMemberInfoUI();
		}

		if(completeCallback != null)
		{
			completeCallback();
		}
		Debug.Log("[GUILD_MANAGER] ACCEPT REQUEST COMPLETE!");
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
	}

	/// <summary>
	/// After the server confirms, local guild state is dropped and the penalty end is set to server
	/// now plus m_guildLeavePenaltyTime seconds. The game is then saved, so the penalty survives a
	/// restart.
	/// </summary>
	private IEnumerator LeaveGuildInternal(Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] LEAVE GUILD...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("memberId", MyMember.m_memberId);
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		

		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("leaveGuild", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("leaveGuild", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		ResetToNewMember();
		m_leavingPenaltyTime = TimeManager.Instance.ServerUtcTime.AddSeconds(GuildManager.Instance.m_guildLeavePenaltyTime);
		SaveSystem.SaveGame(true);

		if(completeCallback != null)
		{
			completeCallback();
		}

		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] LEAVE GUILD COMPLETE!!");
	}

	/// <summary>
	/// Error code 1017 gets the kicked member's name passed into its popup. A reply whose row 0
	/// carries a guild objectId is reparsed like a load, with members from row 1.
	/// </summary>
	private IEnumerator KickMemberInternal(string memberId, Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] KICK MEMBER FROM GUILD...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("memberId", memberId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("kickMember", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("kickMember", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				string errorResult = task.Exception.InnerExceptions[0].Message;
				if(GetErrorCode(errorResult) == "1017")
				{
					DisplayError(errorResult, m_playerGuild.GetMember(memberId).m_memberName);
				}
				else
				{
					DisplayError(task.Exception.InnerExceptions[0].Message);
				}
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		if(!string.IsNullOrEmpty(result[0]["objectId"].ToString()))
		{
			m_playerGuild = UpdateGuildInfo(m_playerGuild, result[0]);
			List<GuildMember> memberList = m_playerGuild.m_guildMemberList;
			int startIndex = 1;
			for(int i=0;i<memberList.Count;i++)
			{
				if(startIndex < result.Count)
				{
					UpdateMemberInfo(memberList[i], result[startIndex]);
					if(CloudSaveManager.Instance.UserId == result[startIndex]["userId"].ToString())
					{
						m_playerGuild.m_myMember = memberList[i];
					}
				}
				else
				{
					memberList[i].ClearInfo();
				}
				startIndex ++;
			}
		}

		StageManagerUI.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_popup_notify_memberkicked", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
		
		if(m_onUpdateGuildInfoUI != null)
		{
			m_onUpdateGuildInfoUI();
		}
		
		if(m_onUpdateMemberInfoUI != null)
		{
			m_onUpdateMemberInfoUI();
		}

		if(completeCallback != null)
		{
			completeCallback();
		}
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] KICK MEMBER COMPLETE!");
	}

	/// <summary>
	/// The reply holds member rows only, starting at row 0 with no guild row, so each member maps
	/// to the slot with the same index.
	/// </summary>
	private IEnumerator PassLeaderInternal(string memberId, Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] PASS LEADER..");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("leaderId", MyMember.m_memberId);
		requestParams.Add("memberId", memberId);
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("passLeader", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("passLeader", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		List<GuildMember> memberList = m_playerGuild.m_guildMemberList;
		for(int i=0;i<memberList.Count;i++)
		{
			if(i < result.Count)
			{
				UpdateMemberInfo(memberList[i], result[i]);
				if(CloudSaveManager.Instance.UserId == result[i]["userId"].ToString())
				{
					m_playerGuild.m_myMember = memberList[i];
				}
			}
			else
			{
				memberList[i].ClearInfo();
			}
		}
		
		StageManagerUI.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_popup_notify_passleader", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
		
		if(m_onUpdateGuildInfoUI != null)
		{
			m_onUpdateGuildInfoUI();
		}
		
		if(m_onUpdateMemberInfoUI != null)
		{
			m_onUpdateMemberInfoUI();
		}
		
		if(completeCallback != null)
		{
			completeCallback();
		}
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] PASS LEADER COMPLETE!!");
	}

	/// <summary>
	/// After the server accepts, the returned row updates the receiving member. When affection was
	/// full, the regeneration clock starts now, because it does not advance at max. Then one point
	/// is spent and the refresh cooldown is shortened by 50 s.
	/// </summary>
	private IEnumerator GiveAffectionInternal(string receiverId, Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GIVE AFFECTION...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("senderId", MyMember.m_memberId);
		requestParams.Add("receiverId", receiverId);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("giveAffection", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("giveAffection", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}

		Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
		string memberId = result["objectId"].ToString();
		GuildMember member = m_playerGuild.GetMember(memberId);

		UpdateMemberInfo(member, result);
		if((int)m_currAffectionPoints == (int)m_guildMaxAffection)
		{
			m_firstAffectionRegenTime = TimeManager.Instance.ServerUtcTime;
		}
		m_currAffectionPoints --;
		DecreaseUpdateTime(50f);

		SaveSystem.SaveGame(true);

		if(m_onUpdateMemberInfoUI != null)
		{
			m_onUpdateMemberInfoUI();
		}
		
		if(m_onUpdateAffectionUI != null)
		{
			m_onUpdateAffectionUI();
		}
		
		if(completeCallback != null)
		{
			completeCallback();
		}
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] GIVE AFFECTION COMPLETE!");
	}

	/// <summary>
	/// Only clears the member's first-time flag locally, after the server call succeeds.
	/// </summary>
	private IEnumerator ClaimWelcomeLightSeedInternal(Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] ClAIM WELCOME LIGHTSEED...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("memberId", MyMember.m_memberId);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("claimWelcomeLightSeed", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("claimWelcomeLightSeed", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}

		MyMember.m_firstTime = false;
		
		if(completeCallback != null)
		{
			completeCallback();
		}
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] ClAIM WELCOME LIGHTSEED COMPLETE!");
	}

	/// <summary>
	/// Builds a separate Guild for viewing another guild, leaving m_playerGuild untouched. Reply id
	/// 1 gives the guild in row 1 and members from row 2. Any other id shows an invitation popup
	/// for row 1 instead and skips the callback.
	/// </summary>
	private IEnumerator GetSearchedGuildMembersInternal(string guildId, Callback<Guild> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GET SEARCHED GUILDMEMBERS DATA...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", guildId);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("getSearchedGuildMembers", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getSearchedGuildMembers", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		int resultId = Convert.ToInt32(result[0]["id"]);
		if(resultId == 1)
		{
			int startIndex = 2;
			Guild searchedGuild = new Guild();
			searchedGuild = UpdateGuildInfo(searchedGuild, result[1]);
			for (int i = 0; i < searchedGuild.m_guildMemberList.Count; i++)
			{
				if(startIndex < result.Count)
				{
					UpdateMemberInfo(searchedGuild.m_guildMemberList[i], result[startIndex]);
				}
				else
				{
					searchedGuild.m_guildMemberList[i].ClearInfo();
				}
				startIndex ++;
			}
			
			if(completeCallback != null)
			{
				completeCallback(searchedGuild);
			}
		}
		else
		{
			Guild guild = UpdateGuildInfo(null, result[1]);
			StageManagerUI.Instance.DisplayGuildInvitationPopUp(guild, StageManagerUI.POP_STYLE.Switch);
		}
		Debug.Log("[GUILD_MANAGER] GET SEARCHED GUILDMEMBERS DATA COMPLETE!");
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
	}

	/// <summary>
	/// Sends the text with the current chat cursor, and applies the reply exactly as GetChatRoutine
	/// does. Empty text stops before any request is made.
	/// </summary>
	private IEnumerator SendChatInternal(string inputText, CHAT_TYPE inputType, Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] SEND CHAT");
		
		if(string.IsNullOrEmpty(inputText))
		{
			Debug.Log("[GUILD_MANAGER] Null or empty text is prohibited!");
			yield break;
		}
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("text", inputText);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("memberId", MyMember.m_memberId);
		requestParams.Add("chatLastObjectId", m_chatQueueController.m_chatLastObjectId);
		requestParams.Add("chatType", inputType);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("sendChat", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("sendChat", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		for(int i=result.Count - 1;i>=0;i--)
		{
			AddChatInfo(result[i]);
			if(i == 0)
			{
				m_chatQueueController.m_chatLastObjectId = result[i]["objectId"].ToString();
			}
		}
		
		if(m_onUpdateChatUI != null)
		{
			m_onUpdateChatUI();
		}
		
		if(completeCallback != null)
		{
			completeCallback();
		}
		Debug.Log("[GUILD_MANAGER] SEND CHAT COMPLETE!");
	}

	/// <summary>
	/// Skips the fetch when the player is not in a guild.
	/// </summary>
	private IEnumerator GetChatInternal()
	{
		if(IsInGuild == false){ yield break; }
		yield return StartCoroutine(GetChatRoutine(null));
	}

	/// <summary>
	/// Fetches chat newer than the cursor. Rows are added from the last index down to 0, so row 0
	/// is added last and its objectId becomes the new cursor. A failure with code 1009 shows its
	/// popup; other failures are only reported to the callback.
	/// </summary>
	private IEnumerator GetChatRoutine(Callback<bool, string> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GET CHAT");

		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("chatLastObjectId", m_chatQueueController.m_chatLastObjectId);

		Task<string> task = ParseCloud.CallFunctionAsync<string>("getChat", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getChat", task, timeout);
		if(success == false){
			Debug.Log("[GUILD_MANAGER] fail to get chat");
			string errorMsg = string.Empty;
			if(task.Exception != null)
			{
				errorMsg = task.Exception.InnerExceptions[0].Message;
				if(GetErrorCode(errorMsg) == "1009")
				{
					DisplayError(errorMsg);
				}
			}
			if(completeCallback != null)
			{
				completeCallback(false, errorMsg);
			}
			yield break;
		}

		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		string previousChatLastObjId = m_chatQueueController.m_chatLastObjectId;
		for(int i=result.Count - 1;i>=0;i--)
		{
			AddChatInfo(result[i]);
			if(i == 0)
			{
				m_chatQueueController.m_chatLastObjectId = result[i]["objectId"].ToString();
			}
		}

		// The first successful fetch only sets m_initChatFirstTime. Later fetches flag an update
		// when the cursor moved, and only once the guild load has finished. ChatFetchRoutine reads
		// that flag to reset its back-off.
		if(m_chatQueueController.m_initChatFirstTime)
		{
			if(m_guildLoaded) //Hack agar force update chat tidak tertrigger saat awal2 run
			{
				if(m_chatQueueController.m_chatLastObjectId != previousChatLastObjId)
				{
					m_chatQueueController.m_isUpdateExist = true;
				}
			}
		}
		else
		{
			m_chatQueueController.m_initChatFirstTime = true;
		}
		
		if(m_onUpdateChatUI != null)
		{
			m_onUpdateChatUI();
		}
		
		if(completeCallback != null)
		{
			completeCallback(true, string.Empty);
		}
		Debug.Log("[GUILD_MANAGER] GET CHAT COMPLETE!!!");
	}

	/// <summary>
	/// Keeps fetching new chat in its own routine, with a delay that grows while no new chat arrives.
	/// This is kept apart so it does not conflict with the guild update coroutine.
	/// </summary>
	public void StartInternalChatFetch()
	{
		// A new poller starts only when none is running and the player is in a guild.
		if(m_internalChatFetchRoutine == null){
			if(GuildManager.Instance.IsInGuild == false) {return;}
			m_internalChatFetchRoutine = StartCoroutine(ChatFetchRoutine()); 
		}
	}

	/// <summary>
	/// Clears the handle even when nothing was running, so StartInternalChatFetch can start a new
	/// poller.
	/// </summary>
	public void StopInternalChatFetch()
	{
		if(m_internalChatFetchRoutine != null){
			StopCoroutine(m_internalChatFetchRoutine);
		}
		m_internalChatFetchRoutine = null;
	}

	/// <summary>
	/// With the token at 1, the next ChatFetchRoutine fetches immediately and then polls at the
	/// shortest delay.
	/// </summary>
	public void ResetToken()
	{
		m_chatTokenDelay = 1;
	}

	/// <summary>
	/// Polls until stopped. A fetch that brings a new message resets the token to 1. A quiet fetch
	/// raises it by one, up to m_maxDelayToken. A failed fetch leaves it unchanged and retries
	/// after the same delay.
	/// </summary>
	private IEnumerator ChatFetchRoutine()
	{
		// A fresh or reset poller fetches once right away, before its first wait.
		if(m_chatTokenDelay == 1)
		{
			yield return StartCoroutine(GetChatRoutine(null));
		}

		while(true)
		{
			float delay = CalculateChatDelay(m_chatTokenDelay);
			yield return new WaitForSeconds(delay);
			bool isFuncSuccess = false;
			yield return StartCoroutine(GetChatRoutine(delegate(bool success, string error) 
			{
				isFuncSuccess = success;
			}));
			if(isFuncSuccess == false){
				yield return null;
				continue;
			}

			if(IsChatUpdateExist)
			{
				m_chatTokenDelay = 1;
			}
			else
			{
				m_chatTokenDelay ++;
				if(m_chatTokenDelay > m_maxDelayToken)
				{
					m_chatTokenDelay = m_maxDelayToken;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// The delay grows by 10 seconds every five tokens: 10 * floor((4 + tokens) / 5). Tokens 1 to 5
	/// give 10 s, tokens 6 to 10 give 20 s, and the cap of 30 gives floor(34 / 5) = 6, so 60 s.
	/// </summary>
	public float CalculateChatDelay(int tokenCount)
	{
		float baseRate = 10f * Mathf.Floor(((float)(4 + tokenCount)/5f));
		return baseRate;
	}

	/// <summary>
	/// Refreshes the player's own requests first so RequestToJoinBefore is current, and stops if
	/// that refresh fails.
	/// </summary>
	private IEnumerator SearchGuildInternal(string keyword, Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] SEARCH GUILD...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		bool success = false;
		yield return StartCoroutine(GetMyRequestRoutine(CloudSaveManager.Instance.UserId, delegate(bool getMyRequestSuccess) 
		{
			success = getMyRequestSuccess;
		}));

		if(success == false)
		{
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		Debug.Log("[GUILD_MANAGER] MY REQUEST: " + m_myRequest.Count);

		// Searching the same keyword again moves forward a page: the current page number is sent,
		// then incremented for the next call.
		if(m_previousSearchKeyword != keyword)
		{
			m_previousSearchKeyword = keyword;
			m_searchPagination = 0;
		}

		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("keyword", keyword);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams = new Dictionary<string, object>();
		requestParams.Add("keyword", keyword);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("pagination", m_searchPagination);
		m_searchPagination ++;

		Task<string> task = ParseCloud.CallFunctionAsync<string>("searchGuild", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		success = ParseUtils.CheckTaskSuccess("searchGuild", task, timeout);
		if(success == false){
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}

		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		// Id 1 carries a status row followed by guild rows. A reply with only the status row
		// resets paging to 0 and shows the no-result notice, and the list is still cleared. Id 0
		// instead shows an invitation popup for the guild in row 1.
		int resultId = Convert.ToInt32(result[0]["id"]);
		if(resultId == 1)
		{
			if(result.Count == 1) //no result do not display on blank
			{
				m_searchPagination = 0;
				StageManagerUI.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_search_noresult", "Guild"),null, StageManagerUI.POP_STYLE.Stack); 
			}

			m_searchedGuild.Clear();
			for(int i=1;i<result.Count;i++)
			{
				SearchGuild guild = new SearchGuild();
				guild.m_guildId = result[i]["objectId"].ToString();
				guild.m_guildName = result[i]["guildName"].ToString();
				guild.m_guildGreeting = result[i]["greeting"].ToString();
				guild.m_memberCount = Convert.ToInt32(result[i]["memberCount"]);
				guild.m_dateCreated = Convert.ToDateTime(result[i]["createdAt"]);
				guild.m_emblemData = ConvertEmblemData(result[i]["emblemData"].ToString());
				guild.m_lastActive = ParseUtils.ToDateTime(result[i]["lastActive"]);
				guild.m_inviteType = (Guild.INVITE_TYPE)Convert.ToInt32(result[i]["inviteType"]);
				m_searchedGuild.Add(guild);
			}
			if(completeCallback != null)
			{
				completeCallback();
			}
			TutorialManager.Instance.CheckGuildSearchUI();
		}
		else if(resultId == 0)
		{
			Guild guild = UpdateGuildInfo(null, result[1]);
			StageManagerUI.Instance.DisplayGuildInvitationPopUp(guild, StageManagerUI.POP_STYLE.Switch);
		}
		
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] SEARCH GUILD COMPLETE...");
	}

	private IEnumerator SetEmblemIconInternal(Callback completeCallback)
	{
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("iconId", 1);
		requestParams.Add("frameId", 1);
		requestParams.Add("backgroundColorId", 1);
		requestParams.Add("iconColorId", 1);
		
		yield return null;
		
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
	}

	/// <summary>
	/// Reports true only when the reply string is "1". A failure skips the callback.
	/// </summary>
	private IEnumerator CheckGuildNameExistInternal(string guildName, Callback<bool> completeCallback)
	{
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildName", guildName);
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		
		Task<string> checkGuildNameExistTask = ParseCloud.CallFunctionAsync<string>("checkGuildNameExist", requestParams);
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !checkGuildNameExistTask.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("checkGuildNameExist", checkGuildNameExistTask, timeout);
		if(success == false){
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			yield break;
		}
		
		string existCode = JsonConvert.DeserializeObject<string>(checkGuildNameExistTask.Result);
		bool exist = existCode == "1" ? true : false;
		
		if(completeCallback != null)
		{
			completeCallback(exist);
		}
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
	}

	//GUILD BOSS
	private IEnumerator DamageGuildBossInternal(int damage, Callback completeCallback)
	{
		// Reply rows are 0 for the guild, 1 for the boss and 2 for the player's member. Unlike
		// most calls, a failure here still invokes the callback, so the fight flow continues
		// without an update.
		Debug.Log("[GUILD_MANAGER] DAMAGE BOSS...");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("memberId", MyMember.m_memberId);
		requestParams.Add("damage", damage);
		requestParams.Add("gameVersion", 87);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("damageGuildBoss", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("damageGuildBoss", task, timeout);
		if(success == false){
			if(completeCallback != null)
			{
				completeCallback();
			}
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		UpdateGuildInfo(m_playerGuild, result[0]);
		UpdateGuildBossInfo(result[1]);
		UpdateMemberInfo(MyMember, result[2]);

		if(!m_enterWithDiamonds) //Update boss fight timer only when fight using lightseed
		{
			m_fightBossTime = TimeManager.Instance.ServerUtcTime.AddSeconds(m_guildBossFightCooldown);
		}
		else
		{
			m_enterWithDiamonds = false;
		}

		SaveSystem.SaveGame(true);

		if(m_onUpdateGuildBossUI != null)
		{
			m_onUpdateGuildBossUI();
		}

		if(completeCallback != null)
		{
			completeCallback();
		}
		Debug.Log("[GUILD_MANAGER] DAMAGE BOSS COMPLETE...");
	}

	/// <summary>
	/// Applies the returned boss state and saves. When the player has crafted, it records the fight
	/// entry that GetGuildBossDataInternal checks before offering the guild pack.
	/// </summary>
	private IEnumerator EnterGuildBossFightInternal(Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] ENTER GUILD BOSS FIGHT...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");

		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("memberId", MyMember.m_memberId);
		requestParams.Add("gameVersion", 87);

		Task<string> task = ParseCloud.CallFunctionAsync<string>("enterGuildBossFight", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("enterGuildBossFight", task, timeout);
		if(success == false){
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			yield break;
		}
		
		Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
		UpdateGuildBossInfo(result);
		SaveSystem.SaveGame(true);

		if(completeCallback != null)
		{
			completeCallback();
		}
		if(m_firstTimeCraft)
		{
			m_clickFightBoss = true;
		}
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] ENTER GUILD BOSS FIGHT COMPLETE!!");
	}

	/// <summary>
	/// Fills the ranking slots in order and empties the rest; rows beyond RANKING_MAX_DISPLAY_COUNT
	/// are not stored.
	/// </summary>
	private IEnumerator GetGuildRankingInternal(Callback completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GET GUILD RANKING...");
		StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
		
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		requestParams.Add("guildId", m_playerGuild.m_guildId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("getGuildRanking", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getGuildRanking", task, timeout);
		if(success == false){
			StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
			if(task.Exception != null)
			{
				DisplayError(task.Exception.InnerExceptions[0].Message);
			}
			else
			{
				DisplayError("Timeout:");
			}
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);

		for(int i=0;i<m_guildRanking.Count;i++)
		{

			if(i < result.Count)
			{
				UpdateGuildRankingInfo(m_guildRanking[i], result[i]);
			}
			else
			{
				m_guildRanking[i].SetEmpty();
			}
		}
		m_playerGuildRanking = new GuildRanking();
		// The player's own guild ranking is parsed separately from the last row.
		UpdateGuildRankingInfo(m_playerGuildRanking, result[result.Count - 1]);
		
		StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
		Debug.Log("[GUILD_MANAGER] GET GUILD RANKING COMPLETE!!");
		
		if(completeCallback != null)
		{
			completeCallback();
		}
	}
	#region Season Dress
	/// <summary>
	/// Applies each season dress row and raises m_onUpdateSeasonDress.
	/// </summary>
	private IEnumerator GetSeasonDressRoutine(Callback<bool,string> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GET SEASON DRESS...");
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("userId", CloudSaveManager.Instance.UserId);
		
		Task<string> task = ParseCloud.CallFunctionAsync<string>("getSeasonDress", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getSeasonDress", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to get season dress!!");
			if(completeCallback != null)
			{
				string errorMsg = string.Empty;
				if(task.Exception != null)
				{
					errorMsg = task.Exception.InnerExceptions[0].Message;
				}
				completeCallback(false, errorMsg);
			}
			yield break;
		}
		
		List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(task.Result);
		for(int i=0;i<result.Count;i++)
		{
			UpdateSeasonDressInfo(result[i]);
		}
		
		Debug.Log("[GUILD_MANAGER] GET SEASON DRESS COMPLETE!!");

		if(m_onUpdateSeasonDress != null)
		{
			m_onUpdateSeasonDress();
		}

		if(completeCallback != null)
		{
			completeCallback(true, string.Empty);
		}
	}
	#endregion
	#region Mat Bundle IAP
	/// <summary>
	/// A raw reply of 1016 clears the bundle id, which hides the offer. Otherwise the end date and
	/// bundle list are replaced, and ShopManager is told only when the offer's objectId differs
	/// from the stored one.
	/// </summary>
	private IEnumerator GetGuildShopMatBundleIAPRoutine(Callback<bool,string> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GET GUILD SHOP MATERIAL BUNDLE IAP...");
		Dictionary<string, object> requestParams = new Dictionary<string, object>();

		Task<string> task = ParseCloud.CallFunctionAsync<string>("getGuildShopMatBundleIap", SecureUtils.EncryptCloudCodeParams(requestParams));
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getGuildShopMatBundleIap", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to get material bundle IAP!!");
			if(completeCallback != null)
			{
				string errorMsg = string.Empty;
				if(task.Exception != null)
				{
					errorMsg = task.Exception.InnerExceptions[0].Message;
				}
				completeCallback(false, errorMsg);
			}
			yield break;
		}

		string taskResult = task.Result;


		if(taskResult == "1016"){
			m_guildShopBundleIAPObjectId = string.Empty;
		}else{
			Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Result);
			string objectId = result["objectId"].ToString();
			m_guildShopMatBundleIAPEndTime = ParseUtils.ToDateTime(result["endDate"]);
			List<Dictionary<string, object>> valueContent = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result["valueContent"].ToString());
			
			m_guildShopMaterialBundleIAPList.Clear();
			for(int i=0;i<valueContent.Count;i++)
			{
				GuildShopMaterialBundleIAP guildShopIAP = new GuildShopMaterialBundleIAP(valueContent[i]);
				m_guildShopMaterialBundleIAPList.Add(guildShopIAP);
			}
			
			if(m_guildShopBundleIAPObjectId != objectId)
			{
				m_guildShopBundleIAPObjectId = objectId;
				ShopManager.Instance.UpdateSpecialDailyPack();
			}
			
			Debug.Log("[GUILD_MANAGER] GET GUILD SHOP MATERIAL BUNDLE IAP COMPLETE!");
			if(completeCallback != null)
			{
				completeCallback(true, string.Empty);
			}
		}
	}
	#endregion

	/// <summary>
	/// Returns a plain int through CallFunctionAsync&lt;int&gt;, which is stored for
	/// DisplayMemberPromotionLogPopUp.
	/// </summary>
	private IEnumerator GetGuildMemberPromotionLogRoutine(Callback<bool,string> completeCallback)
	{
		Debug.Log("[GUILD_MANAGER] GET GUILD MEMBER PROMOTION LOG!");
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams.Add("memberId", MyMember.m_memberId);
		requestParams.Add("guildId", MyGuild.m_guildId);
		
		Task<int> task = ParseCloud.CallFunctionAsync<int>("getGuildMemberPromotionLog", requestParams);
		Timeout timeout = TimeoutHelper.CreateTimeout(30f);
		while( !task.IsCompleted && !timeout.HasReached){ yield return null; }
		bool success = ParseUtils.CheckTaskSuccess("getGuildMemberPromotionLog", task, timeout);
		if(success == false){
			Debug.LogWarning("[GUILD_MANAGER] Fail to get guild member promotion log!!");
			if(completeCallback != null)
			{
				string errorMsg = string.Empty;
				if(task.Exception != null)
				{
					errorMsg = task.Exception.InnerExceptions[0].Message;
				}
				completeCallback(false, errorMsg);
			}
			yield break;
		}
		
		int result = task.Result;
		m_promotionLog = task.Result;

		Debug.Log("[GUILD_MANAGER] GET GUILD MEMBER PROMOTION LOG COMPLETE!");
		if(completeCallback != null)
		{
			completeCallback(true, string.Empty);
		}
	}

	/// <summary>
	/// Shows the promote notice for 1 or the demote notice for -1, then resets the value to 0 so
	/// each result shows only once.
	/// </summary>
	public void DisplayMemberPromotionLogPopUp()
	{
		if(m_promotionLog == 1)
		{
			string notifyPopUp = Language.Get("auto_guild_leader_promote", "Guild");
			StageManagerUI.Instance.DisplayGuildNotifyPopUp(notifyPopUp, null, StageManagerUI.POP_STYLE.Stack);
		}
		else if(m_promotionLog == -1)
		{
			string notifyPopUp = Language.Get("auto_guild_leader_demote", "Guild");
			StageManagerUI.Instance.DisplayGuildNotifyPopUp(notifyPopUp, null, StageManagerUI.POP_STYLE.Stack);
		}
		
		m_promotionLog = 0;
	}
	#endregion
	#endregion

	#region Get Error Code
	/// <summary>
	/// Returns four 1-based indices: icon, frame, icon color and frame color. Random.Range with int
	/// bounds excludes the upper bound, so each index falls between 1 and its array length.
	/// </summary>
	public int[] GetRandomEmblemDesign()
	{
		int[] output = new int[4];
		output[0] = UnityEngine.Random.Range(1, GuildSettings.Instance.m_emblemIconSpriteList.Length + 1);
		output[1] = UnityEngine.Random.Range(1, GuildSettings.Instance.m_emblemFrameSpriteList.Length + 1);
		output[2] = UnityEngine.Random.Range(1, GuildSettings.Instance.m_iconColors.Length + 1);
		output[3] = UnityEngine.Random.Range(1, GuildSettings.Instance.m_frameColors.Length + 1);
		return output;
	}

	public void SetRandomEmblemDesign()
	{
		if(IsInGuild)
		{
			m_playerGuild.m_emblemData = GetRandomEmblemDesign();
		}
	}

	/// <summary>
	/// Returns the text before the first colon. A message without a colon is returned whole.
	/// </summary>
	public string GetErrorCode(string errorMsg)
	{
		string stringCode = errorMsg.Split(':')[0];
		UnityEngine.Debug.Log("stringcode: " + stringCode);
		return stringCode;
	}

	/// <summary>
	/// Maps the code before the first colon to a popup. Codes 1004 and 1009 also block guild
	/// refreshes and offer ReloadGuild. Code 1013 offers a boss data reload. Codes 1005, 9999,
	/// 1010, 1011, 1012 and 1014 only inform. The literal Timeout: that callers pass maps to the
	/// timeout popup, and anything else, including an empty string, maps to the generic server
	/// popup.
	/// </summary>
	public void DisplayError(string taskResult)
	{
		string stringCode = taskResult.Split(':')[0];
		switch(stringCode)
		{
		case "1004":
			m_canUpdateGuildData = false;
			StageManagerUI.Instance.DisplayGuildErrorPopUp(stringCode, ReloadGuild, StageManagerUI.POP_STYLE.Stack);
			break;
		case "1009":
			m_canUpdateGuildData = false;
			StageManagerUI.Instance.DisplayGuildErrorPopUp(stringCode, ReloadGuild, StageManagerUI.POP_STYLE.Stack);
			break;
		case "1005":
		case "9999":
		case "1010":
		case "1011":
		case "1012":
			StageManagerUI.Instance.DisplayGuildErrorPopUp(stringCode, null, StageManagerUI.POP_STYLE.Stack);
			break;
		case "1013":
			StageManagerUI.Instance.DisplayGuildErrorPopUp(stringCode, ReloadGuildBossData, StageManagerUI.POP_STYLE.Stack);
			break;
		case "1014":
			StageManagerUI.Instance.DisplayGuildErrorPopUp(stringCode, null, StageManagerUI.POP_STYLE.Stack);
			break;
		case "Timeout":
			StageManagerUI.Instance.DisplayGuildErrorPopUp("timeout", null, StageManagerUI.POP_STYLE.Stack);
			break;
		default:
			StageManagerUI.Instance.DisplayGuildErrorPopUp("server", null, StageManagerUI.POP_STYLE.Stack);
			break;
		}
	}

	/// <summary>
	/// Variant that passes one text argument to the popup, used for code 1017. Other codes fall
	/// back to the timeout popup or the generic server popup.
	/// </summary>
	public void DisplayError(string taskResult, string input1)
	{
		string stringCode = taskResult.Split(':')[0];
		switch(stringCode)
		{
		case "1017":
			StageManagerUI.Instance.DisplayGuildErrorPopUp(stringCode, input1, null, StageManagerUI.POP_STYLE.Stack);
			break;
		case "Timeout":
			StageManagerUI.Instance.DisplayGuildErrorPopUp("timeout", null, StageManagerUI.POP_STYLE.Stack);
			break;
		default:
			StageManagerUI.Instance.DisplayGuildErrorPopUp("server", null, StageManagerUI.POP_STYLE.Stack);
			break;
		}
	}
	#endregion

	#region V5.8 Feature
	/// <summary>
	/// Sets m_firstTimeCraft when the player owns any listed dress as a body or a head. The loop
	/// stops at the first match.
	/// </summary>
	public void CheckDressCrafted()
	{
		//Prestige Guild Dress IDs
		int[] prestigeDressIDs = new int[10]{5, 9, 36, 37, 44, 43, 42, 45, 4, 10};

		for(int i = 0; i < prestigeDressIDs.Length; i++)
		{
			if(AvatarManager.Instance.IsOwnedDress(prestigeDressIDs[i], DressData.DRESS_TYPE.Body) ||
				AvatarManager.Instance.IsOwnedDress(prestigeDressIDs[i], DressData.DRESS_TYPE.Head))
			{
				m_firstTimeCraft = true;
				break;
			}
		}
	}

	/// <summary>
	/// Level times 4 percent; level 3 gives 12.
	/// </summary>
	public float CalculateTotalGuildBuffBoost(int buffLevel)
	{
		return (float)buffLevel * GuildBuffPercentPerLevel;
	}

	/// <summary>
	/// The placeholders are reordered so each number follows its color code: {2} then the base pet
	/// damage, and {3} then the buff bonus.
	/// </summary>
	public string GetPetBuffDamageTxtFormat()
	{
		string format = string.Format("Damage {2}{0} + {3}{1}", ManagerBase<PetManager>.Instance.TotalPetDamage, GuildManager.Instance.GetPetDamageBoost(ManagerBase<PetManager>.Instance.TotalPetDamage, GuildBuffLevel), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue));
		return format;
	}

	/// <summary>
	/// Shows the percent bonus as an int after the localized stat label and a color code; level 3
	/// shows +12%.
	/// </summary>
	public string GetBuffDamageTxtFormat()
	{
		int buffPercent = (int)CalculateTotalGuildBuffBoost(GuildBuffLevel);
		return string.Format("{1} {2}+{0}%", buffPercent, Language.Get("stat_pet_damage_shortdesc", "Stats"), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.QuestObjBlue));
	}

	/// <summary>
	/// Extra pet damage from the guild buff, with a negative percentage treated as 0. Example:
	/// damage 250 at level 3 gives 250 * 12 / 100 = 30.
	/// </summary>
	public int GetPetDamageBoost(int petDamage, int buffLevel) 
	{
		float buffed = (float)petDamage;
		float boostPercentage = CalculateTotalGuildBuffBoost(buffLevel);
		if(boostPercentage < 0f){
			boostPercentage = 0f;
		}
		// Rounded to the nearest whole point; 250 at level 1 gives 10.
		buffed = Mathf.RoundToInt(buffed * boostPercentage / 100f);
		return Mathf.RoundToInt(buffed);
	}

	#region Tutorial
	/// <summary>
	/// First of three tutorial steps. It spawns the light seed above the monster spawn point and
	/// bobs it with an endless yoyo tween. WaitForClickLightSeed and FlyToGuildIcon both use
	/// m_tutLightSeedObj, so they must run after this step.
	/// </summary>
	public void SpawnLightSeedForTutorial()
	{
		GameObject prefab = Resources.Load("Objects/TutLightSeed") as GameObject;
		m_tutLightSeedObj = GameObject.Instantiate(prefab) as GameObject;
		m_tutLightSeedObj.transform.position = MonsterManager.Instance.m_spawnInsidePoint.position + Vector3.up * 0.3f;
		m_tutLightSeedObj.transform.DOLocalMoveY(transform.position.y + 0.2f, 1f).SetLoops(-1, LoopType.Yoyo);
	}

	/// <summary>
	/// Moves the seed to the highlight position, points at it and waits for a tap.
	/// </summary>
	public IEnumerator WaitForClickLightSeed()
	{
		Vector3 oldPos = m_tutLightSeedObj.transform.position;
		m_tutLightSeedObj.transform.position = TutorialManager.Instance.GetPosForHighlight(oldPos);
		TutorialPointer pointer = TutorialManager.Instance.GetPointer();
		pointer.Point(m_tutLightSeedObj.transform.position, true, true);

		tk2dUIItem uiItem = m_tutLightSeedObj.GetComponent<tk2dUIItem>();
		yield return new WaitForClick(uiItem);
		pointer.Deactivate();
	}

	/// <summary>
	/// Stops the bobbing tween and flies the seed along a curve to where the guild button will
	/// appear, with a looping sound. It then destroys the seed, shows the button, and after 1 s
	/// points at the button until it is tapped. The button's position is restored at the end
	/// because it was moved to the highlight position.
	/// </summary>
	public IEnumerator FlyToGuildIcon()
	{
		GameObject guildButtonGO = StageManagerUI.Instance.m_guildButtonUI.gameObject;
		Vector3 endPoint = StageManagerUI.Instance.m_leftPanel.GetNextEmergePosition(guildButtonGO);
		Vector3[] path = new Vector3[2];
		path[0] = new Vector3(0f, 0.5f, m_tutLightSeedObj.transform.position.z);
		path[1] = new Vector3(endPoint.x, endPoint.y, m_tutLightSeedObj.transform.position.z);

		bool completeAnimation = false;

		LoopAudioSource loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.FAIRY_SPAWN, 0, false);

		m_tutLightSeedObj.transform.DOKill();
		// The completion handler plays the pickup sound, returns the looping sound and releases
		// the wait loop below.
		m_tutLightSeedObj.transform.DOPath(path, 1.5f, PathType.CatmullRom, PathMode.Full3D, 10, null).SetEase(Ease.OutSine).OnComplete(delegate() 
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP, 0);
			ManagerBase<AudioManager>.Instance.ReturnAudioObject(loopAudioSource, false);
			completeAnimation = true;
			return;
		});

		while(completeAnimation == false){ yield return null; }

		m_tutLightSeedObj.transform.DOKill();
		GameObject.Destroy(m_tutLightSeedObj);
		StageManagerUI.Instance.DisplayGuildButtonUI(true, true);
		
		yield return new WaitForSeconds(1f);

		Transform uiButtonTrans = StageManagerUI.Instance.m_guildButtonUI.transform;
		Vector3 oldPos = uiButtonTrans.position;
		uiButtonTrans.position = TutorialManager.Instance.GetPosForHighlight(uiButtonTrans.position);
		TutorialPointer pointer = TutorialManager.Instance.GetPointer();
		pointer.Point(uiButtonTrans.position, true , true);

		yield return new WaitForClick(StageManagerUI.Instance.m_guildButtonUI.m_tk2dUIItem);
		pointer.Deactivate();

		uiButtonTrans.position = oldPos;
	}
	#endregion
	#endregion

	#region Saveload
	/// <summary>
	/// Fresh-player values: no light seeds, full affection, and past times so that no fight
	/// cooldown or leave penalty applies.
	/// </summary>
	public void LoadDefaultData()
	{
		m_lightSeed = 0;
		m_displayLightSeed = 0;
		m_currAffectionPoints = m_guildMaxAffection;
		m_firstTimeCraft = false;
		m_fightBossTime = DateTime.MinValue;
		m_leavingPenaltyTime = DateTime.MinValue;
		m_watchedPromo.Clear();
	}
	
	/// <summary>
	/// Serializes the currencies, the affection clock, the timers, the craft flag, the watched
	/// promos and every material quantity by id. Guild data itself is not saved; it is loaded from
	/// the server.
	/// </summary>
	public string GetSaveGameData()
	{
		GuildManagerSaveData saveData = new GuildManagerSaveData();
		saveData.m_lightSeed = m_lightSeed;
		saveData.m_currAffectionPoints = m_currAffectionPoints;
		saveData.m_firstAffectionRegenTime = m_firstAffectionRegenTime;
		saveData.m_fightBossTime = m_fightBossTime;
		saveData.m_leavingPenaltyTime = m_leavingPenaltyTime;
		saveData.m_firstTimeCraft = m_firstTimeCraft;
		for(int i=0;i<m_watchedPromo.Count;i++)
		{
			saveData.m_watchedPromo.Add(m_watchedPromo[i]);
		}
		
		foreach(KeyValuePair<int, GuildMaterial> material in m_playerMaterials)
		{
			GuildManagerSaveData.MaterialSave matSave = new GuildManagerSaveData.MaterialSave();
			matSave.m_id = material.Value.m_data.m_id;
			matSave.m_quantity = material.Value.m_quantity;
			saveData.m_materialSaveList.Add(matSave);
		}
		return JsonConvert.SerializeObject(saveData);
	}
	
	/// <summary>
	/// Restores the same fields, with the display counter set equal to the real balance. Watched
	/// promos are appended to the current list. Saved materials whose id is no longer configured
	/// are skipped. Only version 23 sets the dress craft check for StartManager.
	/// </summary>
	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		GuildManagerSaveData saveData = JsonConvert.DeserializeObject<GuildManagerSaveData>(dataString);
		m_lightSeed = saveData.m_lightSeed;
		m_displayLightSeed = m_lightSeed;
		m_currAffectionPoints = saveData.m_currAffectionPoints;
		m_firstAffectionRegenTime = saveData.m_firstAffectionRegenTime;
		m_leavingPenaltyTime = saveData.m_leavingPenaltyTime;
		m_fightBossTime = saveData.m_fightBossTime;
		m_firstTimeCraft = saveData.m_firstTimeCraft;
		for(int i=0;i<saveData.m_watchedPromo.Count;i++)
		{
			m_watchedPromo.Add(saveData.m_watchedPromo[i]);
		}
		
		for(int i=0;i<saveData.m_materialSaveList.Count;i++)
		{
			GuildManagerSaveData.MaterialSave matSave = saveData.m_materialSaveList[i];
			if(m_playerMaterials.ContainsKey(matSave.m_id))
			{
				m_playerMaterials[matSave.m_id].m_quantity = matSave.m_quantity;
			}
		}
		
		if(versionNumber > 22 && versionNumber < 24)
		{
			m_v58CheckDressCraft = true;
		}
	}
	#endregion
}
