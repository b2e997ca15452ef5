/*
 * Stores prestige tier tuning in one ScriptableObject: unlock and reroll costs, chances, colours,
 * frames and per-tier bonus lists. GetPrestigeBonus maps a PrestigeBonusData to its configured
 * PrestigeBonus by tier and stat type. PrestigeBonus exposes the data it wraps through read-only
 * properties. PrestigeBonusData carries the bonus values along with localized text and a formatted
 * amount.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PrestigeSettings", menuName = "PrestigeSettings")]
public class PrestigeSettings : ScriptableObject {
	public int tier2UnlockCost;
	public int tier3UnlockCost;

	public List<int> tier1Chances;
	public List<int> tier2Chances;
	public List<int> tier3Chances;

	public List<int> tier1RerollCost;
	public List<int> tier2RerollCost;
	public List<int> tier3RerollCost;

	public List<PrestigeBonus> tier1BonusList;
	public List<PrestigeBonus> tier2BonusList;
	public List<PrestigeBonus> tier3BonusList;

	public Color tier1Color;
	public Color tier2Color;
	public Color tier3Color;

	// Frames and Fame colors.
	public tk2dSpriteData tier1Frame;
	public tk2dSpriteData tier2Frame;
	public tk2dSpriteData tier3Frame;

	// Prestige shards key
	public List<string> rarityKey;

	public int superPrestigeCost;

	/// <summary>
	/// Searches only the list for data.tierIndex and returns the first entry whose stat type
	/// matches. When nothing matches, or the tier is not 1 to 3, it returns the first tier-3 bonus
	/// instead of null.
	/// </summary>
	public PrestigeBonus GetPrestigeBonus(PrestigeBonusData data) {
		if (data.tierIndex == 1) {
			for (int i = 0; i < tier1BonusList.Count; i++) {
				if (tier1BonusList[i].prestigeStatType == data.prestigeStatType) {
					return tier1BonusList[i];
				}
			}
		} else if (data.tierIndex == 2) {
			for (int i = 0; i < tier2BonusList.Count; i++) {
				if (tier2BonusList[i].prestigeStatType == data.prestigeStatType) {
					return tier2BonusList[i];
				}
			}
		} else if (data.tierIndex == 3) {
			for (int i = 0; i < tier3BonusList.Count; i++) {
				if (tier3BonusList[i].prestigeStatType == data.prestigeStatType) {
					return tier3BonusList[i];
				}
			}
		}

		return tier3BonusList[0];
	}
}

[System.Serializable]
public class PrestigeBonus {
	/// <summary>
	/// Every property below reads through this field, so it must be set before any of them is used.
	/// </summary>
	public PrestigeBonusData prestigeBonusData;
	public tk2dSpriteData prestigeBonusIcon;

	public Stat.Type prestigeStatType {
		get {
			return prestigeBonusData.prestigeStatType;
		}
	}

	public int minModifier {
		get {
			return prestigeBonusData.minModifier;
		}
	}

	public int maxModifier {
		get {
			return prestigeBonusData.maxModifier;
		}
	}

	public bool isUnique {
		get {
			return prestigeBonusData.isUnique;
		}
	}

	public int buffAmount {
		get {
			return prestigeBonusData.buffAmount;
		}
	}

	public int tierIndex {
		get {
			return prestigeBonusData.tierIndex;
		}
	}
}

[System.Serializable]
public class PrestigeBonusData {
	#region constants
	public const string LOCALIZATION_SHEET_NAME = "Blessings";
	#endregion

	public Stat.Type prestigeStatType;
	public int minModifier;
	public int maxModifier;
	public bool isUnique;
	public int buffAmount;
	public int tierIndex;
	public string prestigeBonusID;
	public bool isPercentageType;

	public PrestigeBonusData() { }

	/// <summary>
	/// Copies each field one by one, so the new object can be changed without touching the source.
	/// </summary>
	public PrestigeBonusData(PrestigeBonusData data) {
		this.prestigeStatType = data.prestigeStatType;
		this.minModifier = data.minModifier;
		this.maxModifier = data.maxModifier;
		this.isUnique = data.isUnique;
		this.buffAmount = data.buffAmount;
		this.tierIndex = data.tierIndex;
		this.isPercentageType = data.isPercentageType;
		this.prestigeBonusID = data.prestigeBonusID;
	}

	/// <summary>
	/// Two bonuses count as the same when stat type and tier agree; modifiers, amount and id are
	/// ignored.
	/// </summary>
	public bool IsSameBonus (PrestigeBonusData data) {
		return (prestigeStatType == data.prestigeStatType && tierIndex == data.tierIndex);
	}

	public string Description {
		get {
			// The key comes from prestigeBonusID, so an id of abc gives blessing_abc_desc, which
			// is looked up in the Blessings sheet.
			string key = string.Format("blessing_{0}_desc", prestigeBonusID);
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string ShortDescription {
		get {
			string key = string.Format("blessing_{0}_shortdesc", prestigeBonusID);
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string GetAmountFormat {
		get {
			string amount = string.Empty;
			// Percentage bonuses show buffAmount itself, with PrestigeStartProgress scaled down
			// tenfold, so 25 becomes 2.5. Other bonuses show 100 plus buffAmount, so 20 becomes
			// 120.
			if (isPercentageType) {
				float percentageValue = buffAmount;
				if (prestigeStatType == Stat.Type.PrestigeStartProgress) {
					percentageValue /= 10;
				}
				amount = string.Format(Stat.GetTypeAmountFormat(prestigeStatType), percentageValue);
			} else {
				amount = string.Format(Stat.GetTypeAmountFormat(prestigeStatType), 100 + buffAmount);
			}

			return amount;
		}
	}
}
