/// <summary>
/// A member's id, name and total damage, used for a ranking.
/// </summary>
public class MemberRanking
{
    public string m_id;
    public string m_name;
    public int m_totalDamage;
}
