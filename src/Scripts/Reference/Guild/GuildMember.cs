/*
 * Holds one guild member's profile, progress, cosmetic skins and light-seed pool, as stored in a
 * Guild's roster slot. ClearInfo turns the object back into a vacant slot by setting its position
 * to None. Progress text and ratios come from CalculationSystem level formulas. Pool limits are
 * read from the GuildManager instance and its current guild, so that manager must exist before
 * those properties or AddLightSeedPool are used.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class GuildMember {
	public enum POSITION_TYPE
	{
		/// <summary>
		/// None marks a vacant roster slot. GuildLeader is an alias of Leader, value 0, and
		/// NormalMember is 1.
		/// </summary>
		None = -1,

		Leader,
		NormalMember,
		GuildLeader = Leader,
	}

	public const int MAX_AFFECTION_POINTS = 5;
	public string m_memberId;
	public string m_memberName;
	public string m_userId;
	public int m_level;
	public int m_totalExpPoints;
	public int m_contributionPoints;
	public POSITION_TYPE m_positionType;
	public DateTime m_joinedDate;
	public DateTime m_lastActive; 
	public ObscuredInt m_petSkinCount = 1;
	public ObscuredInt m_petDamage = 120;
	public ObscuredInt m_battleCount = 0;
	public int[] m_dressSkin;
	public int m_petSkin;
	public int m_lightSeedPool;
	public DateTime m_lightSeedTime;
	public LightSeedMember[] m_lightSeedMembers;
	public AffectionSender[] m_affectionSender;
	public bool m_claimReward;
	public bool m_firstTime;

	public GuildMember() {
	}

	/// <summary>
	/// Resets identity, progress, times, pool and flags, and puts pet skin count back to 1. It
	/// leaves m_petDamage, m_battleCount, m_dressSkin, m_petSkin and both arrays as they were.
	/// </summary>
	public void ClearInfo()
	{
		m_memberId = string.Empty;
		m_memberName = string.Empty;
		m_userId = string.Empty;
		m_level = 0;
		m_totalExpPoints = 0;
		m_contributionPoints = 0;
		m_positionType = POSITION_TYPE.None;
		m_joinedDate = new DateTime();
		m_lastActive = new DateTime();
		m_lightSeedPool = 0;
		m_lightSeedTime = new DateTime();
		m_firstTime = false;
		m_claimReward = false;
		m_petSkinCount = 1;
	}

	public bool IsLightSeedPoolFull
	{
		// Reads the limit from GuildManager.LightSeedMaxPool. LightSeedPoolRatio and
		// AddLightSeedPool instead read m_lightSeedMaxPool of the manager's current guild.
		get { return m_lightSeedPool >= ManagerBase<	GuildManager>.Instance.LightSeedMaxPool; }
	}

	public bool IsMaxLevel
	{
		get {
			return m_level >= ManagerBase<GuildManager>.Instance.m_guildMaxLevel;
		}
	}

	public float CurrExpToNextRatio
	{
		get {
			// CurrExp and NextExp are cast to float so the result is a fraction, such as 0.25 for
			// a quarter of the way to the next level.
			float ratio = (float)CurrExp / (float)NextExp;
			return ratio;
		}
	}

	public float LightSeedPoolRatio
	{
		get{
			float ratio = (float)m_lightSeedPool / (float)ManagerBase<GuildManager>.Instance.MyGuild.m_lightSeedMaxPool;
			return ratio;
		}
	}

	public int NextExp
	{
		get{
			return CalculationSystem.GetNextAffectionPointNeed( m_level );
		}
	}

	/// <summary>
	/// Exp gained within the current level: the total minus the cumulative amount needed to reach
	/// the level below m_level.
	/// </summary>
	public int CurrExp
	{
		get{
			return m_totalExpPoints - CalculationSystem.GetTotalAffectionPointNeeded( m_level -1 );
		}
	}

	public string ExpTxtFormat
	{
		get{
			return string.Format("{0}/{1}", CurrExp, NextExp );
		}
	}

	public string LightSeedPoolTxtFormat
	{
		get{
			return string.Format("{0}/{1}", m_lightSeedPool, ManagerBase<GuildManager>.Instance.MyGuild.m_lightSeedMaxPool );
		}
	}

	public string LightSeedTxtFormat
	{
		get{
			string format = Language.Get("lightseed_gen_format", "Guild");
			return string.Format( format, LightSeedGeneration );
		}
	}

	public string JoinedDateTxtFormat
	{
		get{
			string format = Language.Get("date_joined_format", "Guild");
			return string.Format( format, ManagerBase<GuildManager>.Instance.GetDateFormat(m_joinedDate) );
		}
	}

	/// <summary>
	/// Uses the same seconds, minutes, hours and days buckets, with the 99-day cap and
	/// negative-span clamp, as the Guild's LastActiveTxtFormat.
	/// </summary>
	public string LastActiveTxtFormat
	{
		get{
			string format = Language.Get("last_active_format", "Guild");
			TimeSpan diff = MonoSingleton<TimeManager>.Instance.ServerUtcTime - m_lastActive;


			string dif_str = string.Empty;
			string dif_fm = "{0} {1}";
			if ( diff.TotalSeconds > 60 )
			{
				if ( diff.TotalMinutes > 60 )
				{
					if ( diff.TotalHours > 24 )
					{
						if ( diff.TotalDays < 99 )
						{
							dif_str = string.Format( dif_fm, (int)diff.TotalDays, Language.Get("ui_text_day", "Game") );
						} else {
							dif_str = string.Format( dif_fm, 99, Language.Get("ui_text_day", "Game") );
						}
					} else {
						dif_str = string.Format( dif_fm, diff.Hours, Language.Get("ui_text_hour", "Game") );
					}
				} else {
					dif_str = string.Format( dif_fm, diff.Minutes, Language.Get("ui_text_min", "Game") );
				}
			} else {
				float sec = 0;
				if( diff.Seconds < 0 )
				{
					sec = 0;
				}
				else
				{
					sec = diff.Seconds;
				}
				dif_str = string.Format( dif_fm, sec, Language.Get("ui_text_sec", "Game") );
			}
			return string.Format(format, dif_str);
		}
	}

	public int HeadSkinId
	{	
		// m_dressSkin must be set, with the head at index 0 and the body at index 1, before these
		// are read.
		get { return m_dressSkin[0]; }
	}

	public int BodySkinId
	{	
		get { return m_dressSkin[1]; }
	}	

	public int PetSkinId
	{
		get { return m_petSkin; }
	}

	public int LightSeedGeneration
	{
		get{
			return CalculationSystem.GetLightseedGenerated( m_level );
		}
	}

	/// <summary>
	/// Adds a positive or negative amount and clamps the result to the range from 0 to the current
	/// guild's max. With a max of 200, 190 + 30 ends at 200 and 10 - 25 ends at 0.
	/// </summary>
	public void AddLightSeedPool( int amount )
	{
		m_lightSeedPool += amount;
		if ( m_lightSeedPool > ManagerBase<GuildManager>.Instance.MyGuild.m_lightSeedMaxPool )
		{
			m_lightSeedPool = ManagerBase<GuildManager>.Instance.MyGuild.m_lightSeedMaxPool;
		}
		else if ( m_lightSeedPool < 0 )
		{
			m_lightSeedPool = 0;
		}
	}
}
