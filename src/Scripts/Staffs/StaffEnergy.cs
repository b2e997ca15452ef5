/*
 * Grants extra gold on each critical tap while the staff ability is active, paying a percentage of
 * the current level's monster gold with coins flying from the wand. Activate sets that percentage
 * from the staff level and subscribes, Deactivate unsubscribes, and Upgrade recomputes it.
 */
using UnityEngine;

public class StaffEnergy : StaffAbility {

	public float m_starDustGainBase;
	public float m_starDustGainPerLvl;

	private float m_totalBuffStardustGain;

	#region methods
	public override void Activate() {
		// The percentage grows linearly with level: base 5 and 2 per level at level 3 gives 11.
		m_totalBuffStardustGain = m_starDustGainBase + (m_starDustGainPerLvl * (int)m_staff.m_level);
		ManagerBase<CreatureManager>.Instance.m_onTapCriticalDmgDealt += OnTapCriticalDamageDealt;
	}

	public override void Deactivate() {
		// Must match the subscription made in Activate, or the handler stays attached.
		ManagerBase<CreatureManager>.Instance.m_onTapCriticalDmgDealt -= OnTapCriticalDamageDealt;
	}
	
	public override void Upgrade() {
		m_totalBuffStardustGain = m_starDustGainBase + (m_starDustGainPerLvl * (int)m_staff.m_level);
	}

	private void OnTapCriticalDamageDealt() {
		BigNumber stardustGain = BigNumber.ZERO;
		Enemy currMonster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
		Transform pos = ManagerBase<PlayerManager>.Instance.m_player.m_wandShineTransform;

		// Gold gain based on stardust bonus
		stardustGain = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold() * m_totalBuffStardustGain / 100f;
		// The paid amount is monster gold times the percentage over 100: 200 gold at 11 gives 22.
		ManagerBase<PlayerManager>.Instance.AddGold(stardustGain, false);
		ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(stardustGain, 1, pos.position, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
	}

	protected override string GetDescription() {
		m_totalBuffStardustGain = m_starDustGainBase + (m_starDustGainPerLvl * (int)m_staff.m_level);
		return string.Format(m_staff.m_data.Description, m_totalBuffStardustGain);
	}

	protected override string GetNextDescription() {
		int nextLvl = (int)m_staff.m_level + 1;
		// Past level 10 there is no next description, so a dash is shown.
		if (nextLvl > 10) {
			return "-";
		}

		float nextBuffStardustGain = m_starDustGainBase + (m_starDustGainPerLvl * nextLvl);

		return string.Format(m_staff.m_data.Description, nextBuffStardustGain);
	}
	#endregion
}
