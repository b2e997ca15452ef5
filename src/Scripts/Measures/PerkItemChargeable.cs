/*
 * A perk whose price falls as its charge builds toward a maximum, and which is ready once fully
 * charged.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PerkItemChargeable : PerkItem
{
	public int m_currCharge;
	public int m_maxCharge = 100;
	public int m_baseCost = 200;

	public override int Price{
		get{ 
			float charge = m_currCharge;
			float max = m_maxCharge;
			// Cost scales with the missing charge: 50 of 100 at base 200 gives ceil(50*200/100) =
			// 100, and full charge gives 0.
			int nextCost = (int)Mathf.Ceil ((max - charge) * m_baseCost / m_maxCharge);
			if (nextCost < 0) {
				nextCost = 0;
			}
			return nextCost; 
		} 
	}

	public bool IsReady{ get{ return m_currCharge >= m_maxCharge; } }

	public bool IsStillActive{ get { return m_powerUp.m_activationTime.GetDuration() > 0; } }

	public void AddCharge(int chargeCount){
		m_currCharge += chargeCount;
		// Caps the charge at the maximum, so Price reaches 0 here rather than going negative.
		if (m_currCharge > m_maxCharge) {
			m_currCharge = m_maxCharge;
		}
	}
}
