/*
 * A perk whose price is recomputed from a delegate on every read and truncated to int.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class PerkItemDynamicPrice : PerkItem
{
	public Func<double> m_dynamicPriceDelegate;

	public override int Price{ get { return (int)m_dynamicPriceDelegate (); } }
}
