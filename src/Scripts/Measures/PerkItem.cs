/*
 * Describes a purchasable perk: its power-up, price, enable check and analytics tags. Description
 * and Price are virtual so subclasses can compute them.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PerkItem
{
	public PowerUp m_powerUp;
	public ObscuredInt m_price;

	public Func<bool> m_enableDelegate;

	public string m_analyticItemType;
	public string m_analyticItemId;

	public string m_zeroPriceTxt = "-";

	public virtual string Description {
		get{ return m_powerUp.m_powerUpSettings.Description; }
	}

	public string GetUnlockDesc{ get{
			// The level is derived from a fixed progress value, then formatted into the localized
			// unlock text.
			int requiredLevel = CalculationSystem.GetLevelFromProgress (41);
			return string.Format (Language.Get ("ui_textformat_unlockbyprogress_2lines", "Game"), requiredLevel);
		}
	}

	public virtual int Price
	{
		get { return m_price; }
	}
}
