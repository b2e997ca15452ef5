/*
 * Keeps the guild chat lines in arrival order, in a list plus a dictionary keyed by object id, and
 * turns each line into display text. Add appends to both collections and trims from the front of
 * both together, so the two stay in step. Reset clears the lines, the last id and both flags.
 */
using System;
using System.Collections.Generic;

public class ChatQueueController
{
    public class ChatObj
    {
        public string m_objectId;
        public GuildManager.CHAT_TYPE m_type;
        public string m_text;
        public string m_memberId;
        public string m_memberName;
        public GuildMember.POSITION_TYPE m_positionType;
        public DateTime m_date;
    }

    public string m_chatLastObjectId = string.Empty;
    /// <summary>
    /// Cleared by Reset, and also by the chat popup each time it draws the lines.
    /// </summary>
    public bool m_isUpdateExist;
    public bool m_initChatFirstTime;
    public List<ChatObj> m_chatObjList = new List<ChatObj>();
    public Dictionary<string, ChatObj> m_mapChatObjList = new Dictionary<string, ChatObj>();

    // chats come oldest first; the oldest ones leave the queue past the guild's chat limit
    public void Add(string objectId, GuildManager.CHAT_TYPE type, string text, string memberId, string memberName, int positionType, DateTime date)
    {
        ChatObj chat = new ChatObj();
        chat.m_objectId = objectId;
        chat.m_type = type;
        chat.m_text = text;
        chat.m_memberId = memberId;
        chat.m_memberName = memberName;
        chat.m_positionType = (GuildMember.POSITION_TYPE)positionType;
        chat.m_date = date;
        m_chatObjList.Add(chat);
        // If the object id is already queued, Dictionary.Add throws after the line has already
        // been appended to the list.
        m_mapChatObjList.Add(objectId, chat);

        int limit = ManagerBase<GuildManager>.Instance.m_guildChatLimit;
        // A limit of 0 or less keeps every line. With a limit of 3 and 4 lines, the first line is
        // dropped from both collections.
        while (limit > 0 && m_chatObjList.Count > limit)
        {
            m_mapChatObjList.Remove(m_chatObjList[0].m_objectId);
            m_chatObjList.RemoveAt(0);
        }
    }

    public void Reset()
    {
        m_chatLastObjectId = string.Empty;
        m_isUpdateExist = false;
        m_initChatFirstTime = false;
        m_chatObjList.Clear();
        m_mapChatObjList.Clear();
    }

    public string GetText(int index)
    {
        ChatObj chat = m_chatObjList[index];
        if (chat.m_type == GuildManager.CHAT_TYPE.NormalChat)
        {
            // A player's line reads "name: text".
            return string.Format("{0}: {1}", chat.m_memberName, chat.m_text);
        }
        // system lines (joined, left, boss fought...) are texts of the Guild sheet taking the member name and the server's text
        return string.Format(Language.Get("chat_type_" + (int)chat.m_type, "Guild"), chat.m_memberName, chat.m_text);
    }
}
