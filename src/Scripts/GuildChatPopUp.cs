/*
 * Shows the guild chat as a scrolling list of text lines and sends what the player types. Open
 * subscribes PopulateChat to the guild manager's chat update event and Close unsubscribes it, so
 * the list redraws on updates only while the popup is shown. Open also draws what is already
 * queued, then calls ResetToken and GetChat on the manager. Each typed character must pass the
 * manager's letter check. A message is sent trimmed, and the field is cleared only when the send
 * callback runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GuildChatPopUp : PopUpBase
{
    public InputField m_chatField;
    public ButtonBase m_sendButton;

    public tk2dUIScrollableArea m_scrollableArea;
    public GameObject m_chatItemSample;
    public Transform m_container;
    public float m_yGap = 0.5f;

    private List<tk2dTextMesh> m_chatTxtList = new List<tk2dTextMesh>();

    public override void Init()
    {
        m_sendButton.Init();
        // Every typed character goes through OnValidateInput; returning '\0' there keeps the
        // InputField from adding it.
        m_chatField.onValidateInput += OnValidateInput;
        // The sample line stays hidden and serves only as the template that PopulateChat clones
        // for each chat line.
        m_chatItemSample.SetActive(false);

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        ManagerBase<GuildManager>.Instance.m_onUpdateChatUI += PopulateChat;

        gameObject.SetActive(true);

        PopulateChat();
        ManagerBase<GuildManager>.Instance.ResetToken();
        ManagerBase<GuildManager>.Instance.GetChat();
    }

    public override void Focus()
    {
        PopulateChat();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ManagerBase<GuildManager>.Instance.m_onUpdateChatUI -= PopulateChat;

        gameObject.SetActive(false);
        return true;
    }

    private char OnValidateInput(string text, int charIndex, char addedChar)
    {
        if (!ManagerBase<GuildManager>.Instance.CheckChatLetterValidation(addedChar))
        {
            addedChar = '\0';
        }
        return addedChar;
    }

    // newest line last; reading the chat clears its reminder
    private void PopulateChat()
    {
        ChatQueueController chat = ManagerBase<GuildManager>.Instance.m_chatQueueController;
        int count = chat.m_chatObjList.Count;

        // Rows are created but never destroyed, growing to match the queue size. For example, 3
        // existing rows and 5 chats clone rows 3 and 4, each placed m_yGap times its index below
        // the sample.
        for (int i = m_chatTxtList.Count; i < count; i++)
        {
            GameObject itemGO = Instantiate(m_chatItemSample, m_container);
            itemGO.transform.position = m_chatItemSample.transform.position + Vector3.down * m_yGap * i;
            m_chatTxtList.Add(itemGO.GetComponent<tk2dTextMesh>());
        }

        // Rows past the current count are hidden, not removed, so a shrunk or reset queue reuses
        // them later.
        for (int i = 0; i < m_chatTxtList.Count; i++)
        {
            m_chatTxtList[i].gameObject.SetActive(i < count);
            if (i < count)
            {
                m_chatTxtList[i].text = chat.GetText(i);
            }
        }

        if (count > 0)
        {
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
        }
        chat.m_isUpdateExist = false;
    }

    public void OnClickSend()
    {
        string text = m_chatField.text.Trim();
        // Empty or whitespace-only input sends nothing and plays no sound.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        ManagerBase<GuildManager>.Instance.ResetToken();
        ManagerBase<GuildManager>.Instance.SendChat(text, GuildManager.CHAT_TYPE.NormalChat, () =>
        {
            m_chatField.text = string.Empty;
        });
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
