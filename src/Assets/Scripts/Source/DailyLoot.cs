/// <summary>
/// One grid slot: its 1-based id, its reward type and whether it has been opened.
/// </summary>
public class DailyLoot
{
    public enum ITEM_TYPE { None, Gem1, Gem2, Gem3, Orb, Staff }

    public int m_id;
    public ITEM_TYPE m_itemType;
    public bool m_claimed;

    public DailyLoot(int id, ITEM_TYPE type)
    {
        m_id = id;
        m_itemType = type;
    }
}
