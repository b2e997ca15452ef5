
/*
 * Shows the previous token hunt's final standings: a scrollable list with one row per ranked
 * member, avatars for the top three, the event date range and the player's own placement. Rows are
 * built once in Init from LiveOpsTokenHunt's previous ranking list, so that list must be filled
 * before Init runs, and later changes to its length add or remove no rows. Each Open re-reads the
 * player's score and rank and refreshes every row and top entry from the member data bound at
 * build time.
 */
using UnityEngine;
using DG.Tweening;

using System;
using System.Collections.Generic;

using Spine;
using Spine.Unity;

using UnityEngine.UI;

public class TokenHuntPrevLeaderboardPopUp : PopUpBase
{
    public TokenHuntLeaderboardItemUI m_playerTopPlacementItemUI;
    public tk2dTextMesh m_dateTxt;
    public tk2dUIScrollableArea m_scrollableArea;
    /// <summary>
    /// Template row cloned for each member; it is hidden after building and its position anchors
    /// the first row.
    /// </summary>
    public GameObject m_tokenHuntLeaderboardItemUISample;

    [HideInInspector]
    public List<TokenHuntLeaderboardItemUI> m_tokenHuntLeaderboardItemUIList = new List<TokenHuntLeaderboardItemUI>();

    public List<TopPlacementItemUI> m_topPlacementItemUIList = new List<TopPlacementItemUI>();

    /// <summary>
    /// World-space vertical distance between consecutive rows.
    /// </summary>
    public float m_yGap = 1f;


    #region Override Functions
    /******************
     * when init call Init on bases that attached on this window (may be different)
     ******************/
	public override void Init ()
	{
        PopulateItemUI();
		this.gameObject.SetActive (false);
	}

    /******************
     * override the open
     ******************/
    public override void Open()
    {
        this.gameObject.SetActive(true);
        UpdateContent();
    }

    /******************
     * override the focus
     ******************/
    public override void Focus()
    {
 
    }

    /******************
     * override the close
     ******************/
    public override bool Close()
    {
        this.gameObject.SetActive(false);
        return true;
    }
    #endregion

    /******************
     * First time popluating the item UI base on the leaderboard data (Before this calling this function, the leaderboard data has to be valid)
     ******************/
    private void PopulateItemUI()
    {
        // The popup is active while rows are created and measured; Init hides it again right
        // after.
        gameObject.SetActive(true);

        for(int i = 0; i< ManagerBase<LiveOpsTokenHunt>.Instance.m_tokenHuntPrevRankingMemberList.Count; ++i)
        {
            TokenHuntRankingMember rankMember = ManagerBase<LiveOpsTokenHunt>.Instance.m_tokenHuntPrevRankingMemberList[i];

            GameObject g = Instantiate(m_tokenHuntLeaderboardItemUISample, m_scrollableArea.contentContainer.transform);
            TokenHuntLeaderboardItemUI itemUI = g.GetComponent<TokenHuntLeaderboardItemUI>();

            // Ranks are 1-based: the member at index 0 is shown as rank 1.
            itemUI.Init(rankMember, i + 1);

            if(i < 3)
            {
                // The first three members also bind to the top entries, so the inspector list
                // needs at least three entries once three or more members exist.
                m_topPlacementItemUIList[i].Init(rankMember);
            }

            m_tokenHuntLeaderboardItemUIList.Add(itemUI);
        }
        m_tokenHuntLeaderboardItemUISample.SetActive(false);

        ArrangeItemUI();
    }

    /******************
     * Reposition the items so it align properly with the scrollable area
     ******************/
    private void ArrangeItemUI()
    {
        for(int i = 0; i < m_tokenHuntLeaderboardItemUIList.Count; ++i)
        {
            // Row i sits m_yGap times i below the template; with m_yGap 1, the third row (i = 2)
            // is 2 units lower.
            m_tokenHuntLeaderboardItemUIList[i].transform.position = m_tokenHuntLeaderboardItemUISample.transform.position + Vector3.down * (m_yGap * i);
        }

        if (m_tokenHuntLeaderboardItemUIList.Count > 0)
        {
            // Scroll length is only re-measured when at least one row exists.
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
        }
    }

    #region Updating Content
    /******************
     * Update all relevant content to be correct. Including the the player placement top item ui and the normal ui list
     ******************/
    private void UpdateContent()
    {
        int playerScore = ManagerBase<LiveOpsTokenHunt>.Instance.MyMember.m_prevTokenHuntToken;
        string playerName = ManagerBase<PlayerManager>.Instance.m_name;
        // Dates use the short "d" format, so their layout follows the current culture.
        m_dateTxt.SetText("(" + ManagerBase<LiveOpsTokenHunt>.Instance.m_prevTokenHuntStartDate.ToString("d") 
                            + " - " + ManagerBase<LiveOpsTokenHunt>.Instance.m_prevTokenHuntEndDate.ToString("d") 
                            + ")", true);
        // A score above zero shows the player's previous rank, where -1 prints as 50+; otherwise
        // both score and rank show a dash.
        if(playerScore > 0)
        {
            m_playerTopPlacementItemUI.InitSelf(playerName, playerScore, ManagerBase<LiveOpsTokenHunt>.Instance.GetPrevLeaderboardRank);
        }else
        {
            m_playerTopPlacementItemUI.InitSelf(playerName, "-", "-");
        }


        for(int i = 0; i < m_topPlacementItemUIList.Count; ++i)
        {
            m_topPlacementItemUIList[i].UpdateContent();
        }

        for(int i = 0; i< m_tokenHuntLeaderboardItemUIList.Count; ++i)
        {
            m_tokenHuntLeaderboardItemUIList[i].UpdateContent();
        }
    }
    #endregion

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    [Serializable]
    public class TopPlacementItemUI
    {
        public SkeletonAnimation m_dressSpine;
        public Text m_nameTxt;

        private TokenHuntRankingMember m_rankingMember;

        /******************
         * Init the top placement item UI to be this ranking member
         ******************/
        public void Init(TokenHuntRankingMember member)
        {
            m_rankingMember = member;
        }

        /******************
         * Update content base on the inited Ranking Member
         * Required initing the the top palcement item UI
         ******************/
        public void UpdateContent()
        {
            // An empty object id marks an unfilled place; its avatar and name are hidden and the
            // dress lookup is skipped.
            if(m_rankingMember.m_objId == string.Empty)
            {
                m_dressSpine.gameObject.SetActive(false);
                m_nameTxt.gameObject.SetActive(false);
                return;
            }

            m_dressSpine.gameObject.SetActive(true);
            m_nameTxt.gameObject.SetActive(true);

            m_nameTxt.text = m_rankingMember.m_playerName;

            DressData headDressData = ManagerBase<AvatarManager>.Instance.GetDress(m_rankingMember.DressHeadId, DressData.DRESS_TYPE.Head).m_dressData;
            DressData bodyDressData = ManagerBase<AvatarManager>.Instance.GetDress(m_rankingMember.DressBodyId, DressData.DRESS_TYPE.Body).m_dressData;

            ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_dressSpine, headDressData, bodyDressData);
            // Removing the staff attachment leaves the avatar showing head and body dress only.
            m_dressSpine.Skeleton.FindSlot("staff").Attachment = null;

            return;
        }
    }

}
