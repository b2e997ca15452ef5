/*
 * One guild-member slot in the affection popup: the member's name, an affection panel, a pooled
 * turtie showing the member's pet skin, and buttons to send affection or view senders. SetData
 * shows full info for members with a position and an empty-slot icon for the rest, taking a turtie
 * from GuildManager's pool or returning it. Giving affection goes through GuildManager; its
 * callback plays effects through the owning popup, credits light seeds, logs analytics and saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildAffectionItemUI : MonoBehaviour
{
    public GuildAffectionPopUp m_affectionPopUp;

    [Header("General")]
    public Color m_defaultFillColor;
    public Color m_maxLevelFillColor;
    public tk2dBaseSprite m_backgroundSprite;
    public GameObject m_turtieBgIconGO;

    [Header("Info Settings")]
    public GameObject m_infoPanel;
    public AffectionPanelUI m_affectionPanelUI;
    public Text m_nameTxt;
    public tk2dTextMesh m_expGainedTxt;
    public ButtonBase m_loveBtn;
    public ButtonBase m_receiveBtn;
    public Transform m_turtieContainer;
    public Transform m_particleEffectPoint;

    GuildTurtiePoolable m_turtie;
    public GuildMember m_member;

    public void Init()
    {
        m_loveBtn.Init();
        m_receiveBtn.Init();
    }

    public void SetData(GuildMember member)
    {
        gameObject.SetActive(true);
        m_member = member;

        // Members whose position type is None are shown as an empty slot.
        if (m_member.m_positionType != GuildMember.POSITION_TYPE.None)
        {
            SetActive(true);
            PopulateInfo();
        }
        else
        {
            SetActive(false);
        }
    }

    public void SetActive(bool flag)
    {
        if (flag)
        {
            m_infoPanel.SetActive(true);
            m_turtieBgIconGO.SetActive(false);

            // A turtie is fetched only when none is held, so repeated SetData calls on a filled
            // slot reuse the same pooled object.
            if (m_turtie == null)
            {
                m_turtie = ManagerBase<GuildManager>.Instance.GetTurtie(m_turtieContainer);
            }
        }
        else
        {
            m_infoPanel.SetActive(false);
            m_turtieBgIconGO.SetActive(true);

            if (m_turtie != null)
            {
                // The turtie goes back to the pool and the reference is dropped, so the next
                // SetActive(true) fetches a fresh one.
                m_turtie.ReturnObj();
                m_turtie = null;
            }
        }
    }

    void PopulateInfo()
    {
        m_nameTxt.text = m_member.m_memberName;
        m_affectionPanelUI.SetData(m_member);

        // This is a reference comparison with GuildManager.MyMember. The player's own slot gets a
        // different background and shows the receive button in place of the love button.
        bool isMyMember = ManagerBase<GuildManager>.Instance.MyMember == m_member;

        if (isMyMember)
        {
            m_backgroundSprite.SetColor(29f, 42f, 55f, 1f);
        }
        else
        {
            m_backgroundSprite.SetColor(56f, 63f, 76f, 1f);
        }

        m_loveBtn.gameObject.SetActive(!isMyMember);
        m_receiveBtn.gameObject.SetActive(isMyMember);

        // Relies on SetActive(true) having fetched m_turtie, which SetData does first.
        m_turtie.SetSkin(m_member.PetSkinId);
        m_turtie.PlayAnimation("idle", true);
    }

    public void OnClickLove()
    {
        if (ManagerBase<GuildManager>.Instance.CanGiveAffection)
        {
            ManagerBase<GuildManager>.Instance.GiveAffection(m_member.m_memberId, () =>
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.GUILD_GIVE_AFFECTION);

                Vector3 spawnPos = m_loveBtn.transform.position;
                // The light-seed particles start from the love button, offset 5 units along -z.
                spawnPos.z -= 5f;

                m_affectionPopUp.PlayAffectionParticle(this);

                // The reward is GuildManager's affection reward cast to int. The same value feeds
                // the balance, the 5-particle burst toward the popup's light seed icon, and
                // analytics.
                int reward = (int)ManagerBase<GuildManager>.Instance.m_guildAffectionReward;
                ManagerBase<GuildManager>.Instance.AddLightSeed(reward, false);
                ManagerBase<GuildManager>.Instance.SpawnLightSeedParticle(reward, 5, spawnPos, m_affectionPopUp.m_lightSeedIcon);
                ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.LightSeed, reward, "Guild", "GiveAffection");

                SaveSystem.SaveGame(true);
            });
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
}
