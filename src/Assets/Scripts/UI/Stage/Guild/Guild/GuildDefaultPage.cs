/*
 * Runs the guild home page between Open and Close. Open subscribes to five guild manager UI
 * events, fills every panel and starts a boss cooldown timer that ticks once a second. When
 * IsGuildFuncResumable holds, it also asks for fresh guild and chat data if the manager allows it.
 * Close removes the subscriptions and stops chat fetching and the timer. Some buttons open their
 * pop-up at once, and others only after a guild manager fetch calls back. The highlight helpers
 * move a button, point at it and wait for its click.
 */
using System.Collections;
using UnityEngine;

// the guild's home page: light seeds, the member's light seed pool, hearts, and the doors to the boss, members, chat, shop and ranking
public class GuildDefaultPage : MonoBehaviour, IGuildUI
{
    [Header("Guild Info")]
    public GuildEmblemIcon m_emblemIcon;
    public IconText m_guildNameIconTxt;
    public tk2dTextMesh m_lightSeedTxt;
    public Transform m_lightSeedTxtPivot;

    [Header("Buttons")]
    public ButtonBase m_lightSeedPoolButton;
    public tk2dTextMesh m_lightSeedPoolTxt;
    public GameObject m_lightSeedPoolFullGO;
    public ButtonBase m_affectionButton;
    public tk2dTextMesh m_affectionTxt;
    public ButtonBase m_guildBossButton;
    public tk2dTextMesh m_guildBossTimerTxt;
    public ButtonBase m_memberButton;
    public ReminderUIScript m_memberReminder;
    public ButtonBase m_chatButton;
    public ReminderUIScript m_chatReminder;
    public ButtonBase m_shopButton;
    public ButtonBase m_rankingButton;
    public ButtonBase m_helpButton;

    /// <summary>
    /// Handle to the running timer so Close can stop it. Null while the page is closed.
    /// </summary>
    private Coroutine m_timerRoutine;
    /// <summary>
    /// Never reset, so this page instance offers the welcome pop-up at most once, even if Open runs
    /// again while m_firstTime is still set.
    /// </summary>
    private bool m_welcomeShown;

    public void Init()
    {
        m_lightSeedPoolButton.Init();
        m_affectionButton.Init();
        m_guildBossButton.Init();
        m_memberButton.Init();
        m_chatButton.Init();
        m_shopButton.Init();
        m_rankingButton.Init();
        m_helpButton.Init();
        m_memberReminder.DeactivateReminder();
        m_chatReminder.DeactivateReminder();

        // The page starts hidden. Open shows it.
        gameObject.SetActive(false);
    }

    public void Open()
    {
        GuildManager guildManager = ManagerBase<GuildManager>.Instance;
        // Close removes exactly these handlers, so Open and Close must alternate. Two Opens in a
        // row would subscribe each handler twice.
        guildManager.m_onUpdateLightSeedUI += UpdateLightSeed;
        guildManager.m_onUpdateMemberInfoUI += OnUpdateMemberInfo;
        guildManager.m_onUpdateAffectionUI += UpdateAffection;
        guildManager.m_onUpdateGuildInfoUI += PopulateInfo;
        guildManager.m_onUpdateChatUI += UpdateChatReminder;

        gameObject.SetActive(true);

        // Runs before PopulateInfo, whose light seed text reads m_displayLightSeed.
        guildManager.MatchDisplayLightSeed();
        PopulateInfo();
        // Started after SetActive(true), because Unity cannot start a coroutine on an inactive
        // object.
        m_timerRoutine = StartCoroutine(TimerRoutine());

        // the server is asked again once the refresh cooldown is over; the guild tutorial runs without it
        if (ManagerBase<TutorialManager>.Instance.IsGuildFuncResumable)
        {
            if (guildManager.m_canUpdateGuildData)
            {
                guildManager.UpdateGuildData();
            }
            if (guildManager.m_canUpdateChatData)
            {
                guildManager.StartInternalChatFetch();
            }
        }

        if (guildManager.MyMember.m_firstTime && !m_welcomeShown)
        {
            m_welcomeShown = true;
            ManagerBase<StageManagerUI>.Instance.DisplayGuildWelcomePopUp(StageManagerUI.POP_STYLE.Stack);
        }
    }

    public void Close()
    {
        GuildManager guildManager = ManagerBase<GuildManager>.Instance;
        guildManager.m_onUpdateLightSeedUI -= UpdateLightSeed;
        guildManager.m_onUpdateMemberInfoUI -= OnUpdateMemberInfo;
        guildManager.m_onUpdateAffectionUI -= UpdateAffection;
        guildManager.m_onUpdateGuildInfoUI -= PopulateInfo;
        guildManager.m_onUpdateChatUI -= UpdateChatReminder;
        // Chat fetching is stopped even if Open never started it.
        guildManager.StopInternalChatFetch();

        if (m_timerRoutine != null)
        {
            StopCoroutine(m_timerRoutine);
            m_timerRoutine = null;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes every panel, and also serves as the handler for guild info updates.
    /// </summary>
    private void PopulateInfo()
    {
        m_emblemIcon.Init(ManagerBase<GuildManager>.Instance.EmblemData);
        m_guildNameIconTxt.SetText(ManagerBase<GuildManager>.Instance.GuildName);

        UpdateLightSeed();
        UpdateLightSeedPoolButton();
        UpdateAffection();
        UpdateMemberReminder();
        UpdateChatReminder();
    }

    private void UpdateLightSeed()
    {
        m_lightSeedTxt.text = ManagerBase<GuildManager>.Instance.m_displayLightSeed.ToString();
    }

    public void UpdateLightSeedPoolButton()
    {
        GuildMember member = ManagerBase<GuildManager>.Instance.MyMember;
        m_lightSeedPoolTxt.text = member.LightSeedPoolTxtFormat;
        m_lightSeedPoolFullGO.SetActive(member.IsLightSeedPoolFull);
    }

    private void UpdateAffection()
    {
        m_affectionTxt.text = ManagerBase<GuildManager>.Instance.CurrAffectionPointFormat;
    }

    private void UpdateMemberReminder()
    {
        GuildManager guildManager = ManagerBase<GuildManager>.Instance;
        // Pending join requests count only for the leader. New members count for everyone.
        bool requestWaiting = guildManager.MyMember.m_positionType == GuildMember.POSITION_TYPE.Leader && guildManager.GuildRequestAvailable;
        if (requestWaiting || guildManager.NewMembersAvailable)
        {
            m_memberReminder.ActivateReminder();
        }
        else
        {
            m_memberReminder.DeactivateReminder();
        }
    }

    private void UpdateChatReminder()
    {
        if (ManagerBase<GuildManager>.Instance.IsChatUpdateExist)
        {
            m_chatReminder.ActivateReminder();
        }
        else
        {
            m_chatReminder.DeactivateReminder();
        }
    }

    // members who joined since the last visit are welcomed when this page is on top
    private void OnUpdateMemberInfo()
    {
        UpdateLightSeedPoolButton();
        UpdateMemberReminder();

        StageManagerUI stageManagerUI = ManagerBase<StageManagerUI>.Instance;
        // The pop-up is stacked only while the guild main UI is the current pop-up, so it never
        // opens over another one.
        if (ManagerBase<GuildManager>.Instance.NewMembersAvailable && stageManagerUI.CheckCurrentPopUp(stageManagerUI.m_guildMainUI))
        {
            stageManagerUI.DisplayGuildNewMemberPopUp(StageManagerUI.POP_STYLE.Stack);
        }
    }

    private IEnumerator TimerRoutine()
    {
        // Loops until Close stops it or the object is disabled. The cooldown text is hidden while
        // the boss can be fought, and otherwise updated each second.
        while (true)
        {
            bool canFight = ManagerBase<GuildManager>.Instance.CanFightBoss;
            m_guildBossTimerTxt.gameObject.SetActive(!canFight);
            if (!canFight)
            {
                m_guildBossTimerTxt.text = ManagerBase<GuildManager>.Instance.FightBossCooldownTxtFormat;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public void OnClickLightSeedPool()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayGuildLightSeedPoolPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickAffection()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayGuildAffectionPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickGuildBoss()
    {
        // When IsGuildFuncResumable is false, the boss pop-up opens at once without a fetch.
        // Otherwise it waits for GetGuildBossData to call back.
        if (!ManagerBase<TutorialManager>.Instance.IsGuildFuncResumable)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildBossPopUp(StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<GuildManager>.Instance.GetGuildBossData(() =>
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildBossPopUp(StageManagerUI.POP_STYLE.Stack);
        });
    }

    public void OnClickMember()
    {
        // Other members open the member UI at once. Only the leader waits for the join request
        // list first.
        if (ManagerBase<GuildManager>.Instance.MyMember.m_positionType != GuildMember.POSITION_TYPE.Leader)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildMemberUI(StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<GuildManager>.Instance.GetAllGuildRequest(() =>
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildMemberUI(StageManagerUI.POP_STYLE.Stack);
        });
    }

    public void OnClickChat()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayGuildChatPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickShop()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayGuildShopPopUp(GuildShopPopUp.PAGE.Material, StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickRanking()
    {
        // The ranking pop-up opens only after the ranking fetch calls back.
        ManagerBase<GuildManager>.Instance.GetGuildRanking(() =>
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildRankingPopUp(StageManagerUI.POP_STYLE.Stack);
        });
    }

    public void OnClickHelp()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayGuildHelpPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public IEnumerator HighLightGuildButton()
    {
        // Returns the enumerator without starting it, so the caller must run it, for example with
        // yield return or StartCoroutine.
        return HighlightButton(m_guildBossButton);
    }

    public IEnumerator HighlightLightSeedPoolButton()
    {
        return HighlightButton(m_lightSeedPoolButton);
    }

    public IEnumerator HighlightAffectionButton()
    {
        return HighlightButton(m_affectionButton);
    }

    private IEnumerator HighlightButton(ButtonBase button)
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        // The button is moved to the tutorial highlight position and moved back only after its own
        // item is clicked.
        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point(button.transform.position, true, true);
        yield return new WaitForClick(button.m_tk2dUIItem);
        button.transform.position = oldPos;
        pointer.Deactivate();
    }
}
