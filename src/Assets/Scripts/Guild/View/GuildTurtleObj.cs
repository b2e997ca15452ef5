/*
 * Shows one guild member as a named little girl riding a turtle. Pooled actors are borrowed from
 * GuildManager when the object is shown and returned when it is hidden. Clicks pass the member to
 * the guild tree page.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildTurtleObj : MonoBehaviour
{
    public GuildTreePage m_guildTreePage;
    public Text m_nameTxt;
    public Transform m_littleGirlContainer;
    public Transform m_turtieContainer;

    private GuildMember m_member;
    private GuildLittleGirlPoolable m_littleGirl;
    private GuildTurtiePoolable m_turtie;

    /// <summary>
    /// A member with position None hides the object and returns its actors to the pool. Otherwise
    /// SetActive(true) must run first, so the actors exist before skins and idle animations are
    /// applied.
    /// </summary>
    public void Init(GuildMember member)
    {
        m_member = member;
        if (member.m_positionType == GuildMember.POSITION_TYPE.None)
        {
            SetActive(false);
            return;
        }

        SetActive(true);
        m_nameTxt.text = member.m_memberName;

        m_littleGirl.SetSkin(member.HeadSkinId, member.BodySkinId);
        m_littleGirl.PlayAnimation("idle", true);

        m_turtie.SetSkin(member.PetSkinId);
        m_turtie.PlayAnimation("idle", true);
    }

    // hidden turtles give their actors back to the pools
    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
        if (flag)
        {
            // Both actors are taken together only when none is held, so repeated shows do not take
            // extra actors from the pool.
            if (m_turtie == null)
            {
                m_turtie = ManagerBase<GuildManager>.Instance.GetTurtie(m_turtieContainer);
                m_littleGirl = ManagerBase<GuildManager>.Instance.GetLittleGirl(m_littleGirlContainer);
            }
        }
        else if (m_turtie != null)
        {
            // Both references are cleared after returning them, so the next show takes fresh
            // actors.
            m_turtie.ReturnObj();
            m_turtie = null;
            m_littleGirl.ReturnObj();
            m_littleGirl = null;
        }
    }

    public void OnClick()
    {
        m_guildTreePage.OnClickTurtie(m_member);
    }
}
