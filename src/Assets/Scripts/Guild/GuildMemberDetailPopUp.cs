/*
 * Pop-up showing one guild member's details: leader badge, name, affection panel, light seed text,
 * join date, last active text, and a pet actor and a girl actor dressed in that member's skins.
 * SetMember must be called before Open. Open fetches both actors from GuildManager into their
 * containers and fills the UI, Focus refills it, and Close releases the actors and clears the
 * fields. The love button shows only for other members and, once GuildManager accepts the
 * affection, plays effects, adds the reward, logs analytics and saves. The receive button shows
 * only for the player's own member and opens the affection sender pop-up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GuildMemberDetailPopUp : PopUpBase
{
    public GameObject m_leaderIcon;
    public Text m_nameTxt;
    public tk2dTextMesh m_genlightSeedTxt;
    public tk2dTextMesh m_dateJoinedTxt;
    public IconText m_lastActiveTxt;

    public Transform m_littleGirlContainer;
    public Transform m_turtieContainer;

    public ParticleSystem m_loveParticle;
    public Transform m_lightSeedIconTrans;

    public AffectionPanelUI m_affectionPanelUI;

    public ButtonBase m_loveBtn;
    public ButtonBase m_receiveBtn;

    private GuildLittleGirlPoolable m_littleGirl;
    private GuildTurtiePoolable m_turtie;

    //Cache
    private GuildMember m_member;

    #region Flow

    /// <summary>
    /// Called in start. Initialize values.
    /// </summary>
    public override void Init()
    {
        m_loveBtn.Init();
        m_receiveBtn.Init();
        // Starts hidden; Open activates it.
        gameObject.SetActive(false);
    }

    public void SetMember(GuildMember member)
    {
        m_member = member;
    }

    /// <summary>
    /// Opens this instance.
    /// </summary>
    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        //First call to create turtie
        if (m_turtie == null)
        {
            // Fetched only while null; Close nulls both actors, so each Open after a Close gets
            // new ones.
            m_turtie = ManagerBase<GuildManager>.Instance.GetTurtie(m_turtieContainer);
        }

        if (m_littleGirl == null)
        {
            m_littleGirl = ManagerBase<GuildManager>.Instance.GetLittleGirl(m_littleGirlContainer);
        }

        PopulateInfo();
    }

    /// <summary>
    /// Focus this instance. Called whenever this pop up is refocus.
    /// </summary>
    public override void Focus()
    {
        PopulateInfo();
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        // Nulling the actors lets the next Open fetch new ones and lets a pending love callback
        // see that the pop-up has closed.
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

        gameObject.SetActive(false);
        return true;
    }
    #endregion

    /// <summary>
    /// Needs m_member set and both actors present, which holds only between Open and Close.
    /// </summary>
    private void PopulateInfo()
    {
        m_leaderIcon.SetActive(m_member.m_positionType == GuildMember.POSITION_TYPE.Leader);
        m_nameTxt.text = m_member.m_memberName;
        m_affectionPanelUI.SetData(m_member);
        m_genlightSeedTxt.text = m_member.LightSeedTxtFormat;
        m_dateJoinedTxt.text = m_member.JoinedDateTxtFormat;
        m_lastActiveTxt.SetText(m_member.LastActiveTxtFormat, true, false);
        m_genlightSeedTxt.text = m_member.LightSeedTxtFormat;

        // A reference comparison with GuildManager.MyMember, so exactly one of the love and
        // receive buttons is visible.
        bool isViewingSelf = (ManagerBase<GuildManager>.Instance.MyMember == m_member);
        m_loveBtn.gameObject.SetActive(!isViewingSelf);
        m_receiveBtn.gameObject.SetActive(isViewingSelf);

        //pet actor
        m_turtie.SetSkin(m_member.PetSkinId);
        m_turtie.PlayAnimation("idle", true);

        //little girl actor
        m_littleGirl.SetSkin(m_member.HeadSkinId, m_member.BodySkinId);
        m_littleGirl.PlayAnimation("idle", true);
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    /// <summary>
    /// Raises the click love event.
    /// </summary>
    public void OnClickLove()
    {
        if (ManagerBase<GuildManager>.Instance.CanGiveAffection)
        {
            // Effects, reward, analytics and saving run only in this callback, after GiveAffection
            // completes.
            ManagerBase<GuildManager>.Instance.GiveAffection(m_member.m_memberId, new Callback(() =>
            {
                m_loveParticle.Play();
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.GUILD_GIVE_AFFECTION);
                ManagerBase<GuildManager>.Instance.AddLightSeed((int)ManagerBase<GuildManager>.Instance.m_guildAffectionReward, false);

                // The particles start at the love button and take the light seed icon transform,
                // with the reward amount as their value.
                Vector3 screenPos = m_loveBtn.transform.position;
                //Fix particle position z-axis issue
                screenPos.z = m_lightSeedIconTrans.transform.position.z - 5f;
                ManagerBase<GuildManager>.Instance.SpawnLightSeedParticle((int)ManagerBase<GuildManager>.Instance.m_guildAffectionReward, 5, screenPos, m_lightSeedIconTrans);
                ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.LightSeed,
                    (int)ManagerBase<GuildManager>.Instance.m_guildAffectionReward, "Guild", "GiveAffection");

                // The callback can arrive after Close has nulled the actors, and PopulateInfo
                // would then dereference null, so the refresh is skipped.
                if (m_turtie != null && m_littleGirl != null)
                {
                    PopulateInfo();
                }
                // Saved after the light seed reward is added, so the reward is kept in the save.
                SaveSystem.SaveGame(true);
    
            }));
        }
        else
        {
            // Without affection to give, no request is made; a localized notice is stacked on top
            // instead.
            ManagerBase<StageManagerUI>.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_text_nohearts", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
        }
    }

    public void OnClickReceive()
    {
        // Stacked over this pop-up, which stays open beneath it.
        ManagerBase<StageManagerUI>.Instance.DisplayGuildAffectionSenderPopUp(StageManagerUI.POP_STYLE.Stack);
    }
}
