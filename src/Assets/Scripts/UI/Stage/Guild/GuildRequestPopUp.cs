/*
 * A popup listing pending guild join requests. Init builds a fixed pool of 20 request tiles from
 * the sample, laid out in two columns. Each Open fills tiles from GuildManager's m_guildRequest in
 * order and hides the rest, then remeasures the scroll area when there is at least one request.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildRequestPopUp : PopUpBase {
    public GameObject m_guildRequestItemSample;
    public tk2dUIScrollableArea m_scrollableArea;
    public Transform m_container;
    public float m_xGap = 1.0f;
    public float m_yGap = 1.0f;
    private List<GuildRequestItemUI> m_guildRequestItemUIList = new List<GuildRequestItemUI>();

    public override void Init() {
        PopulateItemUI();
        gameObject.SetActive(false);
    }

    public override void Open() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        PopulateRequestInfo();
    }

    public override void Focus() {
    }

    public override bool Close() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    private void PopulateItemUI() {
        int xIdx = 0;
        int yIdx = 0;
        // A fixed 20 tiles in two columns. For example, i = 5 gives xIdx 1 and yIdx 2, so the tile
        // sits one m_xGap right and two m_yGap below the sample.
        for (int i = 0; i < 20; i++) {
            if (xIdx == 2) {
                xIdx = 0;
                yIdx++;
            }

            GameObject guildContributionObj = Instantiate(m_guildRequestItemSample, m_container);
            guildContributionObj.transform.position = m_guildRequestItemSample.transform.position + (Vector3.right * m_xGap * xIdx);
            guildContributionObj.transform.position += (Vector3.down * m_yGap * yIdx);
            GuildRequestItemUI guildContributionItem = guildContributionObj.GetComponent<GuildRequestItemUI>();
            m_guildRequestItemUIList.Add(guildContributionItem);
            xIdx++;
        }
        // The sample is hidden only after cloning, so the clones take the sample's earlier active
        // state.
        m_guildRequestItemSample.SetActive(false);
    }

    public void PopulateRequestInfo() {
        List<JoinRequest> memberList = ManagerBase<GuildManager>.Instance.m_guildRequest;
        for (int i = 0; i < m_guildRequestItemUIList.Count; i++) {
            // Tiles past the request count are hidden. Because the loop is bounded by the tile
            // count, requests beyond the 20th get no tile.
            if (i < memberList.Count) {
                m_guildRequestItemUIList[i].Init(memberList[i]);
            } else {
                m_guildRequestItemUIList[i].SetActive(false);
            }
        }

        // With no requests the scroll length is left as it was.
        if(memberList.Count > 0) {
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
        }
    }

    public void OnClickClose() {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
