/*
 * Turns one parsed key/value result into a typed material bundle entry with a material type,
 * rarity and amount.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;


public class GuildShopMaterialBundleIAP
{
	/// <summary>
	/// The matType, rarity and amount keys must all be present, and the rarity integer is cast
	/// straight to the enum.
	/// </summary>
	public GuildShopMaterialBundleIAP(Dictionary<string, object> result)
	{
		m_matType = Convert.ToInt32(result["matType"]);
		m_rarity = (MaterialData.RARITY)Convert.ToInt32(result["rarity"]);
		m_amount = (ObscuredInt)Convert.ToInt32(result["amount"]);
	}

	public int m_matType;
	public MaterialData.RARITY m_rarity;
	public ObscuredInt m_amount;
}
