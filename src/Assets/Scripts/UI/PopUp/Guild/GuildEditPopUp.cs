/*
 * Edits the guild's name, greeting, invite type and emblem in the pop-up's own fields. Open loads
 * them from the player's guild. The emblem picker items call the Select methods and UpdateEmblem
 * to change the local emblem ids. OnClickSave checks the name's length and then its uniqueness
 * before writing everything to the guild manager and sending it. Init builds the picker rows once
 * from GuildSettings and must run before Open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// the leader edits the guild's name, greeting, invitation type and emblem; saving sends them to the server
public class GuildEditPopUp : PopUpBase
{
    public GuildEmblemIcon m_emblemIcon;
    public InputField m_guildNameField;
    public InputField m_greetingField;
    public tk2dTextMesh m_inviteTypeTxt;
    public ButtonBase m_saveButton;
    public ButtonBase m_randomButton;
    public ButtonBase m_inviteTypeButton;

    [Header("Emblem Items")]
    public GameObject m_iconItemSample;
    public GameObject m_frameItemSample;
    public GameObject m_iconColorItemSample;
    public GameObject m_frameColorItemSample;
    public float m_xGap = 0.6f;

    private List<EmblemSpriteItemUI> m_spriteItemUIList = new List<EmblemSpriteItemUI>();
    /// <summary>
    /// Emblem ids in fixed slots: 0 icon, 1 frame, 2 icon colour, 3 frame colour. The Select
    /// methods, UpdateEmblem and save all use this order.
    /// </summary>
    private int[] m_emblemData = new int[4];
    private Guild.INVITE_TYPE m_inviteType;

    public override void Init()
    {
        m_saveButton.Init();
        m_randomButton.Init();
        m_inviteTypeButton.Init();
        // Returning '\0' from onValidateInput makes the InputField drop the typed character, so
        // rejected letters never enter the text.
        m_guildNameField.onValidateInput += OnValidateName;
        m_greetingField.onValidateInput += OnValidateGreeting;

        GuildSettings settings = GuildSettings.Instance;
        PopulateSpriteItems(m_iconItemSample, settings.m_emblemIconSpriteList.Length);
        PopulateSpriteItems(m_frameItemSample, settings.m_emblemFrameSpriteList.Length);
        PopulateColorItems(m_iconColorItemSample, settings.m_iconColors.Length);
        PopulateColorItems(m_frameColorItemSample, settings.m_frameColors.Length);

        gameObject.SetActive(false);
    }

    // one item per emblem sprite / colour of the settings, ids from 1
    private void PopulateSpriteItems(GameObject sample, int count)
    {
        sample.SetActive(true);
        for (int i = 0; i < count; i++)
        {
            GameObject itemGO = Instantiate(sample, sample.transform.parent);
            // Clones are laid out in a row to the right of the sample, m_xGap apart. With a gap of
            // 0.6, the third item sits 1.2 to the right.
            itemGO.transform.position = sample.transform.position + Vector3.right * m_xGap * i;
            EmblemSpriteItemUI itemUI = itemGO.GetComponent<EmblemSpriteItemUI>();
            itemUI.Init(this, i + 1);
            // Sprite items are kept so UpdateEmblem can recolour them. Colour items are not kept.
            m_spriteItemUIList.Add(itemUI);
        }
        sample.SetActive(false);
    }

    private void PopulateColorItems(GameObject sample, int count)
    {
        sample.SetActive(true);
        for (int i = 0; i < count; i++)
        {
            GameObject itemGO = Instantiate(sample, sample.transform.parent);
            itemGO.transform.position = sample.transform.position + Vector3.right * m_xGap * i;
            itemGO.GetComponent<EmblemColorItemUI>().Init(this, i + 1);
        }
        sample.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        Guild guild = ManagerBase<GuildManager>.Instance.MyGuild;
        // Copies the values into the pop-up's own array, so picking does not alter the guild's
        // emblem before save.
        Array.Copy(guild.m_emblemData, m_emblemData, m_emblemData.Length);
        m_inviteType = guild.m_inviteType;
        m_guildNameField.text = guild.m_guildName;
        m_greetingField.text = guild.m_guildGreeting;

        // The invite text and emblem preview are refreshed from the values just loaded.
        UpdateInviteTypeTxt();
        UpdateEmblem();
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

    private char OnValidateName(string text, int charIndex, char addedChar)
    {
        if (!ManagerBase<GuildManager>.Instance.CheckNameValidation(addedChar))
        {
            // Same rejection as the name field, but the greeting uses the chat letter check.
            addedChar = '\0';
        }
        return addedChar;
    }

    private char OnValidateGreeting(string text, int charIndex, char addedChar)
    {
        if (!ManagerBase<GuildManager>.Instance.CheckChatLetterValidation(addedChar))
        {
            addedChar = '\0';
        }
        return addedChar;
    }

    public void SelectIcon(int id)
    {
        m_emblemData[0] = id;
    }

    public void SelectFrame(int id)
    {
        m_emblemData[1] = id;
    }

    public void SelectIconColor(int id)
    {
        m_emblemData[2] = id;
    }

    public void SelectFrameColor(int id)
    {
        m_emblemData[3] = id;
    }

    public void UpdateEmblem()
    {
        m_emblemIcon.Init(m_emblemData);
        // Icon items take the chosen icon colour and every other sprite item takes the frame
        // colour, so the picker previews shapes in the current colours.
        for (int i = 0; i < m_spriteItemUIList.Count; i++)
        {
            if (m_spriteItemUIList[i].m_type == EmblemSpriteItemUI.TYPE.Icon)
            {
                m_spriteItemUIList[i].SetColor(m_emblemData[2]);
            }
            else
            {
                m_spriteItemUIList[i].SetColor(m_emblemData[3]);
            }
        }
    }

    private void UpdateInviteTypeTxt()
    {
        // The localisation key ends with the invite type's numeric value.
        m_inviteTypeTxt.text = Language.Get("join_invite_type_" + (int)m_inviteType, "Guild");
    }

    public void OnClickRandom()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        // Replaces the whole array with a random design. Later Select calls write into that new
        // array.
        m_emblemData = ManagerBase<GuildManager>.Instance.GetRandomEmblemDesign();
        UpdateEmblem();
    }

    public void OnClickInviteType()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        // LeaderApproval becomes Automatic and Automatic becomes LeaderApproval. Any other value
        // becomes Automatic.
        m_inviteType = m_inviteType == Guild.INVITE_TYPE.Automatic ? Guild.INVITE_TYPE.LeaderApproval : Guild.INVITE_TYPE.Automatic;
        UpdateInviteTypeTxt();
    }

    public void OnClickSave()
    {
        // Trimmed before the length check, so leading and trailing spaces do not count toward
        // MIN_LETTER_GUILDNAME.
        string guildName = m_guildNameField.text.Trim();
        if (guildName.Length < GuildManager.MIN_LETTER_GUILDNAME)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_popup_notify_minletters", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        // The name check answers through a callback. Nothing is written unless it reports the name
        // as free.
        ManagerBase<GuildManager>.Instance.CheckGuildNameExist(guildName, (bool exist) =>
        {
            if (exist)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_popup_notify_nameexist", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
                return;
            }

            GuildManager guildManager = ManagerBase<GuildManager>.Instance;
            // The manager and guild are updated locally before EditGuild sends them. The pop-up
            // closes only when EditGuild calls back.
            guildManager.GuildName = guildName;
            guildManager.GuildGreeting = m_greetingField.text.Trim();
            guildManager.MyGuild.ChangeEmblemIcon(m_emblemData[0]);
            guildManager.MyGuild.ChangeEmblemFrame(m_emblemData[1]);
            guildManager.MyGuild.ChangeEmblemIconColor(m_emblemData[2]);
            guildManager.MyGuild.ChangeEmblemFrameColor(m_emblemData[3]);
            guildManager.MyGuild.m_inviteType = m_inviteType;

            guildManager.EditGuild(() =>
            {
                ManagerBase<StageManagerUI>.Instance.ClosePopUp();
            });
        });
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
