/*
 * Runs the guild screen pop-up, which shows the member tree, and over it either the player's own
 * guild page, the unlock page, or a panel about another guild. Callers set the page type, and the
 * guild data for another guild, before Open. OpenPage reads them on Open and again on each Focus.
 * OpenPage always clears the previous page first, so only one page is live at a time. Joining from
 * the other-guild panel goes through GuildManager.JoinGuild. Its callback then reopens the screen
 * on the player's guild, or refreshes the panel if the request is still pending.
 */
using UnityEngine;

// the guild screen: the tree with the members' turtles, and over it the page of the kind asked for
public class GuildMainUI : PopUpBase
{
    /// <summary>
    /// EditPage only lasts one opening: OpenPage turns it into MainPage after it shows the edit
    /// pop-up.
    /// </summary>
    public enum PAGE_TYPE
    {
        MainPage,
        UnlockPage,
        OtherGuildInfoPage,
        EditPage,
    }

    public GuildTreePage m_guildTreePage;
    public GuildDefaultPage m_guildDefaultPage;
    public GuildUnlockPage m_guildUnlockPage;

    [Header("Other Guild Info Page")]
    public GameObject m_otherGuildInfoPanel;
    public GuildEmblemIcon m_otherGuildEmblemIcon;
    public IconText m_otherGuildNameIconTxt;
    public tk2dTextMesh m_otherGuildGreetingTxt;
    public tk2dTextMesh m_otherGuildMemberCountTxt;
    public tk2dTextMesh m_otherGuildInviteTypeTxt;
    public ButtonBase m_joinButton;
    public GameObject m_requestedGO;

    /// <summary>
    /// Kept between calls, so Focus reopens whichever page was last chosen.
    /// </summary>
    private PAGE_TYPE m_pageType;
    /// <summary>
    /// Holds the guild shown on the other-guild panel; the main-page path replaces it with
    /// GuildManager's MyGuild.
    /// </summary>
    private Guild m_guildData;
    /// <summary>
    /// The page opened last, or null when none is open (unlock aside, the other-guild panel and the
    /// not-in-guild case leave it null).
    /// </summary>
    private IGuildUI m_currentPage;

    public override void Init()
    {
        m_guildTreePage.Init();
        m_guildDefaultPage.Init();
        m_guildUnlockPage.Init();
        m_joinButton.Init();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Set this before Open or Focus; OpenPage reads it then.
    /// </summary>
    public void SetPageType(PAGE_TYPE pageType)
    {
        m_pageType = pageType;
    }

    /// <summary>
    /// Needed before opening OtherGuildInfoPage, whose path reads the members, name and id from it.
    /// </summary>
    public void SetGuildData(Guild guildData)
    {
        m_guildData = guildData;
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        OpenPage();
    }

    public override void Focus()
    {
        OpenPage();
    }

    /// <summary>
    /// Always returns true, so this pop-up never refuses to close; the turtles are hidden along
    /// with the page.
    /// </summary>
    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ClosePage();
        m_guildTreePage.HideTurtles();

        gameObject.SetActive(false);
        return true;
    }

    /// <summary>
    /// Runs at the start of every OpenPage, so switching types never leaves the old page or the
    /// other-guild panel visible.
    /// </summary>
    private void ClosePage()
    {
        if (m_currentPage != null)
        {
            m_currentPage.Close();
            m_currentPage = null;
        }
        m_otherGuildInfoPanel.SetActive(false);
    }

    private void OpenPage()
    {
        ClosePage();

        // The unlock page hides the whole tree, turtles included, and skips every guild-data step
        // below.
        if (m_pageType == PAGE_TYPE.UnlockPage)
        {
            m_guildTreePage.HideTurtles();
            m_guildTreePage.gameObject.SetActive(false);
            m_currentPage = m_guildUnlockPage;
            m_currentPage.Open();
            return;
        }

        // Every type except UnlockPage shows the tree.
        m_guildTreePage.gameObject.SetActive(true);

        if (m_pageType == PAGE_TYPE.OtherGuildInfoPage)
        {
            m_guildTreePage.SetGuildMembers(m_guildData.m_guildMemberList, false);
            m_guildTreePage.DisplayTurtles();
            PopulateOtherGuildInfo();
            return;
        }

        // the main page of the player's guild; a guild not yet active opens on its edit pop up
        if (!ManagerBase<GuildManager>.Instance.IsInGuild)
        {
            // Without a guild the tree stays active but no page opens and m_currentPage stays
            // null.
            return;
        }

        m_guildData = ManagerBase<GuildManager>.Instance.MyGuild;
        m_guildTreePage.SetGuildMembers(m_guildData.m_guildMemberList, true);
        m_guildTreePage.DisplayTurtles();
        m_currentPage = m_guildDefaultPage;
        m_currentPage.Open();

        if (m_pageType == PAGE_TYPE.EditPage)
        {
            // Reset first so that a later Focus, after the edit pop-up closes, opens the plain
            // main page instead of stacking the edit pop-up again.
            m_pageType = PAGE_TYPE.MainPage;
            ManagerBase<StageManagerUI>.Instance.DisplayGuildEditPopUp(StageManagerUI.POP_STYLE.Stack);
            return;
        }

        // Reached only on the plain main page; the edit path returns before the tutorial check.
        ManagerBase<TutorialManager>.Instance.CheckGuildMainUI();
    }

    private void PopulateOtherGuildInfo()
    {
        m_otherGuildInfoPanel.SetActive(true);
        m_otherGuildEmblemIcon.Init(m_guildData.m_emblemData);
        m_otherGuildNameIconTxt.SetText(m_guildData.m_guildName);
        m_otherGuildGreetingTxt.text = m_guildData.m_guildGreeting;
        m_otherGuildMemberCountTxt.text = m_guildData.MemberCountTxtFormat;
        m_otherGuildInviteTypeTxt.text = m_guildData.InvitationTypeTxtFormat;

        // Exactly one of the join button and the requested marker is shown, depending on whether a
        // request to this guild was already sent.
        bool requested = ManagerBase<GuildManager>.Instance.RequestToJoinBefore(m_guildData.m_guildId);
        m_joinButton.gameObject.SetActive(!requested);
        m_requestedGO.SetActive(requested);
    }

    public void OnClickJoin()
    {
        // Checked again at click time, so a guild already requested sends no second join request.
        if (ManagerBase<GuildManager>.Instance.RequestToJoinBefore(m_guildData.m_guildId))
        {
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        ManagerBase<GuildManager>.Instance.JoinGuild(m_guildData, OnJoinGuild);
    }

    // joined at once (automatic guild), or the request waits for the leader
    private void OnJoinGuild()
    {
        // The guild button is refreshed first, whichever way the join turned out.
        ManagerBase<StageManagerUI>.Instance.m_guildButtonUI.UpdateGuildButton();

        if (ManagerBase<GuildManager>.Instance.IsInGuild)
        {
            // The page type is switched so that this OpenPage, and any later Focus, shows the
            // player's own guild.
            m_pageType = PAGE_TYPE.MainPage;
            OpenPage();
        }
        else
        {
            // Still not in a guild: the panel is refilled so the join button and requested marker
            // follow the new request state.
            PopulateOtherGuildInfo();
        }
    }

    public void OnClickBack()
    {
        // Goes back to the guild search screen, replacing this pop-up in Switch style.
        ManagerBase<StageManagerUI>.Instance.DisplayGuildSearchUI(false, StageManagerUI.POP_STYLE.Switch);
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
