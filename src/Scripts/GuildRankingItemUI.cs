/*
 * One row of the guild ranking list, filled from a GuildRanking by Init.
 */
using UnityEngine;

public class GuildRankingItemUI : MonoBehaviour
{
	public tk2dSlicedSprite m_bgSprite;
	public tk2dTextMesh m_guildNameTxt;
	public tk2dTextMesh m_guildRankTxt;
	public tk2dTextMesh m_trophyCountIconTxt;
	public tk2dSprite m_rankBgSprite;
	public GuildEmblemIcon m_emblemIcon;

	GuildRanking m_guildRanking;
	private bool m_inTopList = false;

	/// <summary>
	/// inTopList defaults to true; pass false for rows outside the top list.
	/// </summary>
	public void Init(GuildRanking ranking, bool inTopList = true)
	{
		m_guildRanking = ranking;
		m_inTopList = inTopList;
		PopulateDetails();
	}

	void PopulateDetails()
	{
		m_guildNameTxt.text = m_guildRanking.m_guildName;
		m_trophyCountIconTxt.text = m_guildRanking.m_guildTrophyCount.ToString();

		m_emblemIcon.Init(m_guildRanking.m_emblemData);

		// Only top-list rows get a background tint, with a separate tint for the player's own
		// guild; other rows keep their sprite's colour.
		if (m_inTopList)
		{
			if (ManagerBase<GuildManager>.Instance.MyGuild.m_guildId == m_guildRanking.m_guildId)
				m_bgSprite.color = m_bgSprite.color.GetColor255( 255f, 183f, 92f, 255f);
			else
				m_bgSprite.color = m_bgSprite.color.GetColor255(229f, 211f, 188f, 255f);
		}

		// Ranks up to 1000 print as numbers; anything larger shows the capped label.
		if (m_guildRanking.m_guildRank < 1001)
			m_guildRankTxt.text = m_guildRanking.m_guildRank.ToString();
		else
			m_guildRankTxt.text = "999+";

		// Ranks of 3 or less show the medal background, and 1, 2 and 3 each pick their own sprite.
		if (m_guildRanking.m_guildRank > 3)
		{
			m_rankBgSprite.gameObject.SetActive(false);
		}
		else
		{
			m_rankBgSprite.gameObject.SetActive(true);
			if (m_guildRanking.m_guildRank == 1)
			{
				m_rankBgSprite.SetSprite("icon_guild_rank_01");
			}
			else if (m_guildRanking.m_guildRank == 2)
			{
				m_rankBgSprite.SetSprite("icon_guild_rank_02");
			}
			else if (m_guildRanking.m_guildRank == 3)
			{
				m_rankBgSprite.SetSprite("icon_guild_rank_03");
			}
		}
	}
}
