/*
 * Models a guild as a fixed roster of 20 member slots, plus its name, greeting, emblem, activity
 * times and invite policy. The constructor fills every slot up front. The averages and the member
 * and id lists count a slot as occupied only when its position is not None. Display properties
 * join these values with localized strings from Language.Get and, for activity times, with the
 * server clock from TimeManager. The emblem is a four-int array whose indexes are written by the
 * ChangeEmblem methods.
 */
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Guild {
	public enum INVITE_TYPE
	{
		Automatic,
		LeaderApproval,
	}
	public string m_guildId;
	public string m_guildName;
	public string m_guildGreeting;
	public int m_memberCount;
	public int m_lightSeedMaxPool = 200;
	/// <summary>
	/// Index 0 is the icon, 1 the frame, 2 the icon color and 3 the frame color, as set by the
	/// ChangeEmblem methods below.
	/// </summary>
	public int[] m_emblemData = new int[4]; 
	public DateTime m_dateCreated;
	public DateTime m_lastActive;
	public int m_guildTrophyCount;
	public List<GuildMember> m_guildMemberList = new List<GuildMember>();

	public ObscuredBool m_guildActive;

	public GuildMember m_myMember;

	public INVITE_TYPE m_inviteType = INVITE_TYPE.Automatic;

	/// <summary>
	/// Pre-creates 20 member objects so the roster always has 20 slots. Other code can then fill or
	/// vacate a slot in place instead of adding or removing entries.
	/// </summary>
	public Guild () {
		m_guildMemberList = new List<GuildMember>();
		for ( int i = 0; i < 20; i++ ) {
			GuildMember member = new GuildMember();
			m_guildMemberList.Add( member );
		}
	}

	public string MemberCountTxtFormat
	{
		get{
			// Uses the stored m_memberCount, not a count of occupied slots, over the fixed
			// capacity, e.g. "7/20".
			return string.Format("{0}/{1}", m_memberCount, 20);
		}
	}

	/// <summary>
	/// Mean level of occupied slots, rounded up: levels 3 and 4 give 3.5, which becomes 4.
	/// </summary>
	public int AverageLvl
	{
		get{
				int sum = 0;
				int count = 0;
				for ( int i = 0; i < m_guildMemberList.Count; i++ ) {
					if ( m_guildMemberList[i].m_positionType != GuildMember.POSITION_TYPE.None ) {
						sum += m_guildMemberList[i].m_level;
						count++;
					}
				}

				return Mathf.CeilToInt( sum / (float)count );
		}
	}

	public string AverageLvlTxtFormat
	{
		get{
			return string.Format( Language.Get("avg_speed_format", "Guild"), AverageLvl );
		}
	}

	/// <summary>
	/// Same averaging as AverageLvl, but over each occupied member's LightSeedGeneration, rounded
	/// up.
	/// </summary>
	public int AverageLightSeedGeneration
	{
		get{
				int sum = 0;
				int count = 0;
				for ( int i = 0; i < m_guildMemberList.Count; i++ ) {
					if ( m_guildMemberList[i].m_positionType != GuildMember.POSITION_TYPE.None ) {
						sum += m_guildMemberList[i].LightSeedGeneration;
						count++;
					}
				}

				return Mathf.CeilToInt( sum / (float)count );
		}
	}

	/// <summary>
	/// Picks the largest unit that fits the time since m_lastActive. Seconds are used up to 60
	/// seconds, then minutes up to 60 minutes, hours up to 24 hours, and whole days capped at 99.
	/// For example, 90 minutes has TotalHours 1.5, so diff.Hours gives "1" with the hour word.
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
				// A last-active time ahead of the server clock gives a negative span, which shows
				// as 0 seconds.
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
	
	/// <summary>
	/// Same unit choice as LastActiveTxtFormat; only the outer localized format key differs.
	/// </summary>
	public string LastActiveTxtShortFormat
	{
		get{
			string format = Language.Get("last_active_short_format", "Guild");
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

	public string AvgLightSeedGenerationTxtFormat
	{
		get{
			string format = Language.Get("lightseed_gen_format", "Guild");
			return string.Format( format, AverageLightSeedGeneration );
		}
	}
	
	public string InvitationTypeTxt
	{
		get{
			// The key ends in the enum's integer value: Automatic reads "join_invite_type_0" and
			// LeaderApproval reads "join_invite_type_1".
			string key = "join_invite_type_" + (int)m_inviteType;
			return Language.Get( key, "Guild" );
		}
	}

	public string InvitationTypeTxtFormat
	{
		get{
			Color _col = new Color(0.3529412f, 0.69411767f, 0.69803923f);
			// The tk2d color code tints the invite type text that follows the label.
			return string.Format("{0}: {1}{2}", Language.Get("ui_text_invitationtype", "Guild"), _col.ToTk2dTextColorCode(), InvitationTypeTxt);
		}
	}

	/// <summary>
	/// Only occupied slots are included, in roster order.
	/// </summary>
	public string[] GetAllMembersId()
	{
		List<string> memberList = new List<string>();
		for ( int i = 0; i < m_guildMemberList.Count; i++ ) {
			if ( m_guildMemberList[i].m_positionType != GuildMember.POSITION_TYPE.None ) {
				memberList.Add( m_guildMemberList[i].m_memberId );
			}
		}
		return memberList.ToArray();
	}

	/// <summary>
	/// Copies the id and join date of each occupied member into a new LightSeedMember. The date is
	/// also stored as a short date string in the current culture.
	/// </summary>
	public LightSeedMember[] GetAllMemberAsLightSeedMember()
	{
		List<LightSeedMember> memberList = new List<LightSeedMember>();
		for ( int i = 0; i < m_guildMemberList.Count; i++ ) {
			if ( m_guildMemberList[i].m_positionType != GuildMember.POSITION_TYPE.None ) {
				LightSeedMember m = new LightSeedMember();
				m.memberId = m_guildMemberList[i].m_memberId;
				m.joinedDate = m_guildMemberList[i].m_joinedDate;
				m.joinedDateString = m_guildMemberList[i].m_joinedDate.ToShortDateString();
				memberList.Add( m );
			}
		}
		return memberList.ToArray();
	}

	/// <summary>
	/// Returns a new list, but the GuildMember objects in it are the roster's own, so changes to
	/// them show in the guild.
	/// </summary>
	public List<GuildMember> GetAllMembers()
	{
		List<GuildMember> memberList = new List<GuildMember>();
		for ( int i = 0; i < m_guildMemberList.Count; i++ ) {
			if ( m_guildMemberList[i].m_positionType != GuildMember.POSITION_TYPE.None ) {
				memberList.Add( m_guildMemberList[i] );
			}
		}
		return memberList;
	}

	/// <summary>
	/// Scans every slot, vacant ones included, and returns the first with a matching m_memberId. If
	/// none matches, it logs a warning and returns null, so callers must check for null.
	/// </summary>
	public GuildMember GetMember( string memberId )
	{
		for ( int i = 0; i < m_guildMemberList.Count; i++ )
		{
			if ( m_guildMemberList[i].m_memberId == memberId )
			{
				return m_guildMemberList[i];
			}
		}

		Debug.LogWarning("No memberId: " + memberId + " found!");
		return null;
	}

	/// <summary>
	/// Matches on m_userId rather than m_memberId, and does not skip slots whose position is None.
	/// </summary>
	public bool IsGuildMemberExist( string userId )
	{
		for ( int i = 0; i < m_guildMemberList.Count; i++ )
		{
			if ( m_guildMemberList[i].m_userId == userId )
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void ChangeEmblemIcon( int id )
	{
		m_emblemData[0] = id;
	}
	
	public void ChangeEmblemIconColor( int id )
	{
		m_emblemData[2] = id;
	}
	
	public void ChangeEmblemFrame( int id )
	{
		m_emblemData[1] = id;
	}
	
	public void ChangeEmblemFrameColor( int id )
	{
		m_emblemData[3] = id;
	}
}
