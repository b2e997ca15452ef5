/*
 * Holds the player's own token hunt standing as a struct, filled from a server dictionary by
 * UpdateData and turned into display strings for the top percentage and the medal sprite name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public struct TokenHuntMember
{
	public int m_rankId;
	public int m_token;
	public int m_topPercentage;
	public int m_tokenCollectedRank;
	public int m_prevTokenHuntToken;
	
	public void UpdateData(Dictionary<string,object> data)
	{
		// The rankId, token and topPercentage keys are required, since the dictionary indexer
		// throws when a key is missing.
		m_rankId = System.Convert.ToInt32(data["rankId"]);
		m_token = System.Convert.ToInt32(data["token"]); 
		m_topPercentage = System.Convert.ToInt32(data["topPercentage"]); 
		
		// Defaults to 101 and is replaced only when the server sends tokenCollectedRank.
		m_tokenCollectedRank = 101;
		if(data.ContainsKey("tokenCollectedRank"))
			m_tokenCollectedRank = System.Convert.ToInt32(data["tokenCollectedRank"]);
	}

	public string CurrTopPercentage { get {
			// A zero or negative percentage yields an empty string instead of formatted text.
			if(m_topPercentage > 0) {
				return string.Format(Language.Get("top_textformat", "LiveOpsTokenHunt"), m_topPercentage);
			}
			return string.Empty;
		}
	}

	public string RankSpriteName { get {
			string retVal = string.Empty;
			
			// Ids below 10 get a leading zero: rank 7 gives icon_live_ops_medal_07, rank 12 gives
			// icon_live_ops_medal_12.
			if(m_rankId < 10) {
				retVal = "icon_live_ops_medal_0"+m_rankId;
			} else {
				retVal = "icon_live_ops_medal_"+m_rankId;
			}
			return retVal;
		}
	}
}
