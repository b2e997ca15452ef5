/*
 * Confirmation pop-up for leaving the guild. SetPosition must be called before Open or Focus so
 * PopulateInfo can pick the leader or member text; a warning gives the leave penalty in whole
 * hours. Yes asks GuildManager to leave, and on callback closes every pop-up and refreshes the
 * guild button; No closes only this pop-up.
 */
using System;
using UnityEngine;

public class GuildLeavePopUp : PopUpBase
{
    public ButtonBase m_yesButton;
    public ButtonBase m_noButton;
    public tk2dTextMesh m_text1, m_text2, m_warningTxt;

    /// <summary>
    /// Starts at the enum's default. Positions other than the two handled in PopulateInfo leave
    /// m_text1 unchanged.
    /// </summary>
    private GuildMember.POSITION_TYPE m_positionType;

    public override void Init()
    {
        m_yesButton.Init();
        m_noButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    public void SetPosition(GuildMember.POSITION_TYPE positionType) 
    {
        m_positionType = positionType;
    }

    private void PopulateInfo()
    {
        if (m_positionType == GuildMember.POSITION_TYPE.GuildLeader)
        {
            // A leader who is alone in the guild gets the same text as a normal member.
            if (ManagerBase<GuildManager>.Instance.MyGuild.m_memberCount == 1)
            {
                m_text1.text = Language.Get("leaveguild_member", "Guild");
            }
            else
            {
                m_text1.text = Language.Get("leaveguild_leader", "Guild");
            }                
        }
        else if (m_positionType == GuildMember.POSITION_TYPE.NormalMember)
        {
            m_text1.text = Language.Get("leaveguild_member", "Guild");
        }

        m_text2.text = Language.Get("leaveguild_warning1","Guild");
        // The penalty is cast to int before integer division by 3600, so hours truncate: 86400
        // gives 24 and 5400 gives 1.
        int penaltyHour = (int)(float)ManagerBase<GuildManager>.Instance.m_guildLeavePenaltyTime / 3600;
        m_warningTxt.text = String.Format(Language.Get("leaveguild_warning2","Guild"), penaltyHour) ;
    }

    public void OnClickYes()
    {
        ManagerBase<GuildManager>.Instance.LeaveGuild(new Callback(() => 
        {
            ManagerBase<StageManagerUI>.Instance.CloseAllPopUp();
            ManagerBase<StageManagerUI>.Instance.m_guildButtonUI.UpdateGuildButton();
        }));
    }

    public void OnClickNo()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
