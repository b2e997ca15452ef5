/*
 * A perk whose description is formatted by its power-up on every read.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class PerkItemDynamicDescription : PerkItem
{
	public override string Description{ get { return m_powerUp.GetFormattedShortDescription (); } }
}
