/// <summary>
/// Holds a flag for each of four social channels the player followed.
/// </summary>
public class FollowSaveData 
{
    public bool m_followedFacebook;
    public bool m_followedTwitter;
    public bool m_followedInstagram;
    public bool m_followedYoutube;
}
