/*
 * One tile in the guild search results. Init stores the guild data and fills in the name, member
 * count, last-active text and emblem. A click fetches that guild's members, and the callback
 * stores the fetched guild and switches the guild main UI to the other-guild info page.
 */
using UnityEngine;

public class GuildSearchItemUI : MonoBehaviour {
    public tk2dTextMesh m_guildNameTxt;
    public tk2dTextMesh m_guildMemberCountTxt;
    public tk2dTextMesh m_guildLastActiveTxt;
    public GuildEmblemIcon m_emblemIcon;
    private Guild m_searchGuildData;

    public void Init(Guild searchGuildData) {
        m_searchGuildData = searchGuildData;
        PopulateDetails();
    }

    private void PopulateDetails() {
        m_guildNameTxt.text = m_searchGuildData.m_guildName;
        m_guildMemberCountTxt.text = m_searchGuildData.MemberCountTxtFormat;
        m_guildLastActiveTxt.text = m_searchGuildData.LastActiveTxtShortFormat;
        int[] emblemData = m_searchGuildData.m_emblemData;
        // The emblem data must hold at least four ints, which are read in order.
        m_emblemIcon.Init(emblemData[0], emblemData[1], emblemData[2], emblemData[3]);
    }

    public void OnClick() {
        ManagerBase<GuildManager>.Instance.GetSearchedGuildMembers(m_searchGuildData.m_guildId, new Callback<Guild>((Guild guild) => {
            // The fetched guild replaces the search entry, so the info page and any later click
            // use the fuller data.
            m_searchGuildData = guild;
            ManagerBase<StageManagerUI>.Instance.DisplayGuildMainUI(GuildMainUI.PAGE_TYPE.OtherGuildInfoPage, m_searchGuildData, StageManagerUI.POP_STYLE.Switch);
        }));
    }
}
