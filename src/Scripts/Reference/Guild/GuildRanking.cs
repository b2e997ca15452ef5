/// <summary>
/// Holds one guild's leaderboard entry; SetEmpty blanks id, name, trophies and rank but leaves the
/// emblem values unchanged.
/// </summary>
public class GuildRanking {

	public string m_guildId;
	public string m_guildName;
	public int m_guildRank;
	public int m_guildTrophyCount;
	public int[] m_emblemData = new int[4];	

	public GuildRanking() {

	}

	public void SetEmpty()
	{
		m_guildId = string.Empty;
		m_guildName = string.Empty;
		m_guildTrophyCount = 0;
		m_guildRank = 0;
	}
}
