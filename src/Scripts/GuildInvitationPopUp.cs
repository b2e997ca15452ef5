/*
 * SetGuild must run before Open, because Open reads the stored guild's emblem data and name. OK
 * closes the popup and only then asks the guild manager to reload.
 */
using UnityEngine;

// the guild the player turned out to be in already (a request accepted meanwhile): OK loads it
public class GuildInvitationPopUp : PopUpBase
{
    public GuildEmblemIcon m_emblemIcon;
    public IconText m_guildNameIconTxt;
    public ButtonBase m_okBtn;

    Guild m_guild;

    public override void Init()
    {
        m_okBtn.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);

        // m_guild has no setter other than SetGuild, so it must already hold a guild when Open
        // runs.
        m_emblemIcon.Init(m_guild.m_emblemData);
        m_guildNameIconTxt.SetText(m_guild.m_guildName);
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);
        return true;
    }

    public void SetGuild(Guild guild)
    {
        m_guild = guild;
    }

    public void OnClickOk()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        ManagerBase<GuildManager>.Instance.ReloadGuild();
    }
}
