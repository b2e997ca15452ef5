/*
 * Fills one row of the guild member list and handles that row's actions. SetMember hides rows
 * whose position type is None, which returns their pooled little girl and turtie actors to
 * GuildManager. Visible rows fetch these actors on demand and fill in texts, skins and buttons.
 * Settings appear only when the local player leads and the row is not the leader, while the row's
 * own member gets a receive button and every other member gets a love button. Pass leader and kick
 * first show a prompt, which receives PassLeader or KickMember as its callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Item UI of the member when listed out.
/// </summary>
public class GuildMemberItemUI : MonoBehaviour
{
    /// <summary>
    /// Owning list UI, used to coordinate the settings buttons, play the affection particle and
    /// supply the light seed icon as a target.
    /// </summary>
    public GuildMemberUI m_guildMemberUI;

    public GameObject m_leaderIcon;
    public Text m_nameTxt;
    public AffectionPanelUI m_affectionPanelUI;
    public tk2dTextMesh m_lightSeedTxt;
    public tk2dTextMesh m_dateJoinedTxt;
    public IconText m_lastActiveTxt;

    public Transform m_littleGirlContainer;
    public Transform m_turtieContainer;

    public Transform m_affectionEffectPoint;

    /// <summary>
    /// Pooled actors, held only while the row is active and set to null once returned.
    /// </summary>
    private GuildLittleGirlPoolable m_littleGirl;
    private GuildTurtiePoolable m_turtie;

    public GameObject m_btnContainer;
    public ButtonBase m_settingsBtn;
    public ButtonBase m_loveBtn;
    public ButtonBase m_receiveBtn;
    public ButtonBase m_passLeaderBtn;
    public ButtonBase m_kickMemberBtn;

    //CACHE
    public GuildMember m_member;
    private float m_fillbarMax;

    /// <summary>
    /// Initialize variables if needed.
    /// </summary>
    public void Init()
    {
        m_settingsBtn.Init();
        m_loveBtn.Init();
        m_receiveBtn.Init();
        m_passLeaderBtn.Init();
        m_kickMemberBtn.Init();
    }

    /// <summary>
    /// Sets the member requested. This method does NOT do the culling job.
    /// If you want to cull, do it outside this class.
    /// </summary>
    /// <param name="member">Member.</param>
    public void SetMember(GuildMember member)
    {
        m_member = member;
        // Only the leader viewing a non-leader row gets the settings button.
        if (ManagerBase<GuildManager>.Instance.MyMember.m_positionType == GuildMember.POSITION_TYPE.Leader
            &&  m_member.m_positionType != GuildMember.POSITION_TYPE.Leader)
        {
            m_settingsBtn.gameObject.SetActive(true);
        }
        else
        {
            m_settingsBtn.gameObject.SetActive(false);
        }

        // POSITION_TYPE.None marks an empty slot, which is hidden instead of populated.
        if (member.m_positionType != GuildMember.POSITION_TYPE.None)
        {
            // SetActive(true) must come before PopulateInfo, because it supplies the actors that
            // PopulateInfo skins.
            SetActive(true);

            //Leader
            if (member.m_positionType == GuildMember.POSITION_TYPE.Leader)
            {
                m_leaderIcon.SetActive(true);
            }
            else
            {
                m_leaderIcon.SetActive(false);
            }
            PopulateInfo();
        }
        else
        {
            SetActive(false);
        }
    }

    /// <summary>
    /// Sets the active. If false, it will return display actors to the pool to improve performance.
    /// </summary>
    /// <param name="flag">If set to <c>true</c> flag.</param>
    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
        if (flag)
        {
            // Both actors are fetched and released together, so checking m_turtie alone decides
            // whether both are already held.
            if (m_turtie == null)
            {
                m_turtie = ManagerBase<GuildManager>.Instance.GetTurtie(m_turtieContainer);
                m_littleGirl = ManagerBase<GuildManager>.Instance.GetLittleGirl(m_littleGirlContainer);
            }
            // Showing a row always collapses its button container, so an open settings panel does
            // not carry over to a new member.
            m_btnContainer.SetActive(false);
        }
        else
        {
            if (m_turtie != null)
            {
                m_turtie.ReturnObj();
                m_turtie = null;
            }

            if (m_littleGirl != null)
            {
                m_littleGirl.ReturnObj();
                m_littleGirl = null;
            }
        }
    }

    /// <summary>
    /// Populates the info. Set the UI to display data.
    /// </summary>
    private void PopulateInfo()
    {
        m_leaderIcon.SetActive(m_member.m_positionType == GuildMember.POSITION_TYPE.Leader);
        m_nameTxt.text = m_member.m_memberName;
        m_affectionPanelUI.SetData(m_member);

        // The player's own row gets the receive button and every other row gets the love button.
        m_receiveBtn.gameObject.SetActive(ManagerBase<GuildManager>.Instance.MyMember == m_member);
        m_loveBtn.gameObject.SetActive(!(ManagerBase<GuildManager>.Instance.MyMember == m_member));

        m_lightSeedTxt.text = m_member.LightSeedTxtFormat;
        m_dateJoinedTxt.text = m_member.JoinedDateTxtFormat;
        m_lastActiveTxt.SetText(m_member.LastActiveTxtFormat, true, false);
        m_lightSeedTxt.text = m_member.LightSeedTxtFormat;

        m_loveBtn.gameObject.SetActive(!(ManagerBase<GuildManager>.Instance.MyMember == m_member));

        //little girl actor
        m_littleGirl.SetSkin(m_member.HeadSkinId, m_member.BodySkinId);
        m_littleGirl.PlayAnimation("idle", true);

        //pet actor
        m_turtie.SetSkin(m_member.PetSkinId);
        m_turtie.PlayAnimation("idle", true);
    }

    #region Callbacks
    /// <summary>
    /// Raises the click settings event.
    /// </summary>
    public void OnClickSettings()
    {
        //Close settings button from other instance of the Member UI item
        m_guildMemberUI.OnClickSettingBtn(this);
    }

    public void OnClickPassLeader()
    {
        // The localized warning is formatted with the member's name and a color code from
        // FontColorManager.
        string message = string.Format(Language.Get("passleader_warning", "Guild"), m_member.m_memberName, FontColorManager.GetColorCodeUnity(FONT_COLOR_TYPE.FairyBlue));
        ManagerBase<StageManagerUI>.Instance.DisplayGuildPromptPopUp(message, PassLeader, StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickKickMember()
    {
        string message = string.Format(Language.Get("kickmember_warning", "Guild"), m_member.m_memberName, FontColorManager.GetColorCodeUnity(FONT_COLOR_TYPE.FairyBlue));
        ManagerBase<StageManagerUI>.Instance.DisplayGuildPromptPopUp(message, KickMember, StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickLove()
    {
        // Without affection available, the player sees the no-hearts notice instead and no request
        // is sent.
        if (ManagerBase<GuildManager>.Instance.CanGiveAffection)
        {
            // Sound, light seed reward, particles, analytics and saving all run inside the
            // callback, after GiveAffection reports back.
            ManagerBase<GuildManager>.Instance.GiveAffection(m_member.m_memberId, new Callback(() =>
            {
                m_guildMemberUI.PlayParticle(this);
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.GUILD_GIVE_AFFECTION);
                // The reward amount is cast to int and used the same way for the balance, the
                // particle count argument and the analytics value.
                ManagerBase<GuildManager>.Instance.AddLightSeed((int)ManagerBase<GuildManager>.Instance.m_guildAffectionReward, false);

                // Particles start from the love button's x and y.
                Vector3 screenPos = m_loveBtn.transform.position;
                //Fix particle position z-axis issue
                screenPos.z = m_guildMemberUI.m_lightSeedIcon.position.z - 5f;
                ManagerBase<GuildManager>.Instance.SpawnLightSeedParticle((int)ManagerBase<GuildManager>.Instance.m_guildAffectionReward, 5, screenPos, m_guildMemberUI.m_lightSeedIcon);
                ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.LightSeed,
                    (int)ManagerBase<GuildManager>.Instance.m_guildAffectionReward, "Guild", "GiveAffection");
                SaveSystem.SaveGame(true);

            }));
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_text_nohearts", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
        }
    }

    public void OnClickReceive()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayGuildAffectionSenderPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    #endregion

    private void KickMember()
    {
        // No callback is given, so this row changes nothing itself after the kick request.
        ManagerBase<GuildManager>.Instance.KickMember(m_member.m_memberId, null);
    }

    private void PassLeader()
    {
        ManagerBase<GuildManager>.Instance.PassLeader(m_member.m_memberId, new Callback(() =>
        {
            // After leadership passes, the button container is hidden because this player no
            // longer leads.
            m_btnContainer.SetActive(false);
        }));
    }

}
