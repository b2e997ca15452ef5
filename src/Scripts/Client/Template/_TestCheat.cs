/*
 * Grants the currency chosen by m_type when OnClick is called. Gold, Gem and Relic each have a
 * branch; Key and Opal fall through and do nothing.
 */
using UnityEngine;

public class _TestCheat : MonoBehaviour
{
	public enum CURR_TYPE
	{
		Gold,
		Gem,
		Relic,
		Key,
		Opal,
	};
	
	public CURR_TYPE m_type = 0;

	public void OnClick()
	{
		if(m_type == CURR_TYPE.Gold)
		{
			AddGold();
		}
		else if(m_type == CURR_TYPE.Gem)
		{
			AddGem();
		}
		else if(m_type == CURR_TYPE.Relic)
		{	
			AddRelic();
		}
	}

	void AddGold()
	{
		var gold = default(BigNumber);
		PlayerManager.Instance.AddGold(gold, true);
	}

	void AddGem()
	{
		// The amount granted is the current gem count doubled plus one, so 7 gems grants 15 more.
		var gem = ((int) PlayerManager.Instance.m_gem) * 2 + 1;
		PlayerManager.Instance.AddGems(gem, true);
	}

	void AddRelic()
	{
		// Same rule as gems: 3 relics grants 7 more.
		var relic = ((int) PlayerManager.Instance.m_relic) * 2 + 1;
		PlayerManager.Instance.AddRelic(relic, true);
	}
}
