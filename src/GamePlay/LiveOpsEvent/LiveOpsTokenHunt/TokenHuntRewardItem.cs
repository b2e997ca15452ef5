/*
 * Reward tier for one rank, built from a server dictionary whose eight keys are all required; its
 * properties produce the localized rank name, the requirement text and the medal sprite name.
 */
using System.Collections.Generic;

public struct TokenHuntRewardItem
{
	public int m_rankId; 
	public TokenHuntDataSettings.TokenHuntData.TOKEN_GOAL_TYPE m_tokenGoalType;
	public int m_tokenNeeded;
	public int m_staff;
	public int m_lightstone;
	public int m_commonMat;
	public int m_rareMat; 
	public int m_lightseed;

	public TokenHuntRewardItem(Dictionary<string,object> data)
	{
		m_rankId = System.Convert.ToInt32(data["rankId"]); 
		// The integer is cast to the enum without a range check, so a value matching neither goal
		// type gives empty requirement text.
		m_tokenGoalType = (TokenHuntDataSettings.TokenHuntData.TOKEN_GOAL_TYPE)System.Convert.ToInt32(data["tokenGoalType"]); 
		m_tokenNeeded = System.Convert.ToInt32(data["tokenNeeded"]); 
		
		m_staff = System.Convert.ToInt32(data["staff"]); 
		m_lightstone = System.Convert.ToInt32(data["lightstone"]); 
		m_commonMat = System.Convert.ToInt32(data["commonMat"]); 
		m_rareMat = System.Convert.ToInt32(data["rareMat"]); 
		m_lightseed = System.Convert.ToInt32(data["lightseed"]);
	}
	
	public string RankName { get {
			// Rank 3 looks up the key rank_name_3 in the LiveOpsTokenHunt table.
			string tempLangKey = "rank_name_"+m_rankId;
			return Language.Get(tempLangKey, "LiveOpsTokenHunt");
		}
	}
	
	public string RankRequirementDesc { get {
			// Challenge goals pass m_tokenNeeded through the top-percentage format, so 10 is
			// inserted into top_textformat; participation goals show the bare count, so 500
			// becomes "500".
			if(m_tokenGoalType == TokenHuntDataSettings.TokenHuntData.TOKEN_GOAL_TYPE.TokenChallenge) {
				return string.Format(Language.Get("top_textformat", "LiveOpsTokenHunt"), m_tokenNeeded);
			}
			else if(m_tokenGoalType == TokenHuntDataSettings.TokenHuntData.TOKEN_GOAL_TYPE.TokenParticipation) {
				return m_tokenNeeded.ToString();
			}
			return string.Empty;
		}
	}

	public string RankSpriteName { get {
			string retVal = string.Empty;
			
			// Pads the same way as TokenHuntMember.RankSpriteName: rank 5 maps to
			// icon_live_ops_medal_05.
			if(m_rankId < 10) {
				retVal = "icon_live_ops_medal_0"+m_rankId;
			} else {
				retVal = "icon_live_ops_medal_"+m_rankId;
			}
			return retVal;
		}
	}
}
