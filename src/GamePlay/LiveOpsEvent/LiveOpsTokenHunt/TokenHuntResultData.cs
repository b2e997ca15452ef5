/*
 * Describes the outcome of a finished token hunt, read from a server dictionary, where the reward
 * item is parsed from a nested JSON string and can later be replaced by UpdateResultRewardItem.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class TokenHuntResultData
{
	public int m_rankId;
	public string m_completedEventId;
	public TokenHuntRewardItem m_resultRewardItem;
	
	public TokenHuntResultData(Dictionary<string,object> result)
	{
		m_rankId = System.Convert.ToInt32(result["rankId"]);
		m_completedEventId = result["completedEventId"].ToString();
		
		// Without rewardResult the field keeps the default struct, with all numbers zero.
		if(result.ContainsKey("rewardResult"))
		{
			// rewardResult holds JSON text, which is deserialized into a dictionary before the
			// struct is built.
			Dictionary<string,object> rewardData = JsonConvert.DeserializeObject<Dictionary<string,object>>(result["rewardResult"].ToString());
			m_resultRewardItem = new TokenHuntRewardItem(rewardData);
		}
	}
	
	public void UpdateResultRewardItem(Dictionary<string,object> result)
	{
		// Parses the same way as the constructor; when the key is absent, the previous reward
		// stays unchanged.
		if(result.ContainsKey("rewardResult"))
		{
			Dictionary<string,object> rewardData = JsonConvert.DeserializeObject<Dictionary<string,object>>(result["rewardResult"].ToString());
			m_resultRewardItem = new TokenHuntRewardItem(rewardData);
		}
	}
}
