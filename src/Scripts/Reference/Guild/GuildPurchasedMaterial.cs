/*
 * A serializable record of a material and the amount bought.
 */
using System;

[Serializable]
public class GuildPurchasedMaterial
{
    public MaterialData m_data;
    public int m_amount;
}
