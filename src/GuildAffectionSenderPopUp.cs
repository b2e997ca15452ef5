/*
 * Popup that lists guild members who sent affection to the local player, using 19 pre-made rows
 * stacked m_yGap apart. Init clones the rows from a sample. Open fills them from MyMember's sender
 * array and resizes the scroll area.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildAffectionSenderPopUp : PopUpBase
{
    public tk2dUIScrollableArea m_scrollableArea;
    public Transform m_container;
    public GameObject m_affectionSenderItemUISample;
    public float m_yGap = 1f;

    List<GuildAffectionSenderItemUI> m_affectionSenderItemUIList = new List<GuildAffectionSenderItemUI>();

    public override void Init()
    {
        PopulateItemUI();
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

    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    void PopulateItemUI()
    {
        // Row i sits m_yGap × i below the sample, so row 0 is at the sample's own position.
        for (int i = 0; i < 19; ++i)
        {
            GameObject itemGO = Instantiate(m_affectionSenderItemUISample, m_container);
            itemGO.transform.position = m_affectionSenderItemUISample.transform.position + Vector3.down * (m_yGap * i);

            GuildAffectionSenderItemUI itemUI = itemGO.GetComponent<GuildAffectionSenderItemUI>();
            itemUI.SetActive(false);
            m_affectionSenderItemUIList.Add(itemUI);
        }

        m_affectionSenderItemUISample.SetActive(false);
    }

    void PopulateInfo()
    {
        AffectionSender[] senders = ManagerBase<GuildManager>.Instance.MyMember.m_affectionSender;
        // Copied into a list so that entries can be removed without touching the member's own
        // array.
        List<AffectionSender> senderList = new List<AffectionSender>();

        for (int i = 0; i < senders.Length; ++i)
        {
            senderList.Add(senders[i]);
        }

        bool hasSender = false;

        for (int i = 0; i < m_affectionSenderItemUIList.Count; ++i)
        {
            // A sender that is past the list's end or expired hides slot i in place. Expired
            // entries are not removed, so later senders keep their indices.
            if (i < senderList.Count && !senderList[i].IsExpired)
            {
                GuildMember member = ManagerBase<GuildManager>.Instance.MyGuild.GetMember(senderList[i].memberId);

                if (member == null)
                {
                    // A sender not found in the guild is dropped and i is run again, so the next
                    // sender shifts into this slot. For example, senders A, missing B and C show
                    // as A and C.
                    senderList.RemoveAt(i);
                    i--;
                    continue;
                }

                m_affectionSenderItemUIList[i].SetName(member.m_memberName);
                hasSender = true;
                continue;
            }

            m_affectionSenderItemUIList[i].SetActive(false);
        }

        if (hasSender)
        {
            // The content length is measured again only when at least one row is shown.
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
        }
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
