/*
 * Pairs a guild material's data with the quantity held, which is kept obscured.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class GuildMaterial
{
    public MaterialData m_data;
    public ObscuredInt m_quantity;
}
