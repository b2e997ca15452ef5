/*
 * Pairs material data with an ObscuredInt price and an integer m_bought value.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class EventMaterialBought
{
	public MaterialData m_matData;

	public ObscuredInt m_price;

	public int m_bought;
}
