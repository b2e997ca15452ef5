/// <summary>
/// A material reward given as a material id and an amount.
/// </summary>
public class MaterialRewardObj
{
    public int m_id;
    public int m_amount;
}
