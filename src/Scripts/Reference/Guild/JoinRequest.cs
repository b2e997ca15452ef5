/// <summary>
/// A guild join request. m_dressSkin index 0 gives the head skin and index 1 the body skin; a
/// shorter array throws.
/// </summary>
public class JoinRequest
{
    public string m_guildId;
    public string m_userId;
    public string m_memberName;
    public int[] m_dressSkin;
    public int m_petSkin;

    public int HeadSkinId
    {
        get { return m_dressSkin[0]; }
    }

    public int BodySkinId
    {
        get { return m_dressSkin[1]; }
    }
}
