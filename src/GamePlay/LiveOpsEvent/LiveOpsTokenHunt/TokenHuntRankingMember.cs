/*
 * Ranking row for another player, created with default values, filled from a server dictionary by
 * InsertInfo and cleared for reuse by Reset.
 */
using Newtonsoft.Json;

public class TokenHuntRankingMember
{
	public string m_playerName;
	public int[] m_dressSkinIds;
	/// <summary>
	/// DressBodyId reads index 0 and DressHeadId reads index 1, so m_dressSkinIds needs at least
	/// two entries.
	/// </summary>
	public int DressBodyId { get { return m_dressSkinIds[0]; }}
	public int DressHeadId { get { return m_dressSkinIds[1]; }}
	public int m_tokenScore;
	public string m_objId = string.Empty;

	public TokenHuntRankingMember()
	{
		m_playerName = string.Empty;
		m_dressSkinIds = new int[2] {1,1};
		m_tokenScore = 0;
	}

	public void InsertInfo(System.Collections.Generic.Dictionary<string,object> result)
	{
		// Each key falls back to its own default, so a partial dictionary still yields a usable
		// row.
		m_objId = result.ContainsKey("objectId") ? result["objectId"].ToString() : string.Empty;
		m_playerName = result.ContainsKey("playerName") ? result["playerName"].ToString() : "Little Girl";
		// dressSkin arrives as JSON text such as [3,5] and is parsed into a new array; without the
		// key it becomes {1,1}.
		m_dressSkinIds = result.ContainsKey("dressSkin") ? JsonConvert.DeserializeObject<int[]>(result["dressSkin"].ToString()) : new int[]{1,1};
		m_tokenScore = result.ContainsKey("token") ? System.Convert.ToInt32(result["token"]) : 0;
	}

	public void Reset()
	{
		m_objId = string.Empty;
		m_playerName = string.Empty;
		// Overwrites the two slots of the existing array in place instead of allocating a new one.
		m_dressSkinIds[0] = 1;
		m_dressSkinIds[1] = 1;
		m_tokenScore = 0;
	}
}
