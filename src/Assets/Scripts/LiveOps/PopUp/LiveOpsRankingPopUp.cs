/*
 * Token hunt ranking pop-up. It lists one row per reward tier, and the player's tier is shown with
 * a separate player-row variant. Init creates the player row and one normal row per reward item.
 * Open swaps the player row into the slot for the player's rank, fills every row, and after a
 * short delay stacks the rows vertically and refits the scroll area. A coroutine refreshes the
 * remaining-time text each second. A requirement panel appears while the player's token count is
 * below the ranking threshold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LiveOpsRankingPopUp : PopUpBase
{
    [SerializeField] private tk2dUIScrollableArea m_scrollableArea;
    [SerializeField] private LiveOpsRankingRowUI m_rankRowUISample;
    [SerializeField] private LiveOpsRankingRowUI m_playerRankRowUISample;
    [SerializeField] private tk2dTextMesh m_timeLeftTxt;
    [SerializeField] private IconText m_tokenCollectedTxt;
    [SerializeField] private float m_yGap;

    [SerializeField] private GameObject m_requirementPanel;
    [SerializeField] private tk2dTextMesh m_requirementTxt;
    [SerializeField] private string m_requirementIconEmptySpace;

    [Header("Parent content")]
    public GameObject m_promoContent;
    public SpriteRenderer m_promoSprite;
    
    public GameObject m_leaderBoardContent;

    public ButtonBase m_topRankingButton;
    public ButtonBase m_infoButton;


    const string LOCALIZE_KEY_REQUIREMENT = "ui_lockpanel_desc";
    const string LOCALIZE_SHEET_LIVE_OPS = "LiveOpsTokenHunt";

    /// <summary>
    /// Rows in display order. Slot j shows reward item Count-1-j, so the reward list is displayed
    /// in reverse.
    /// </summary>
    List<LiveOpsRankingRowUI> m_liveOpsRankingItemUIList = new List<LiveOpsRankingRowUI>();

    /// <summary>
    /// Slot currently holding m_playerRankRowUI, or -1 when the normal row fills every slot.
    /// </summary>
    int m_playerRankIndex;
    WaitForSeconds m_timeLeftWaitForSeconds;

    LiveOpsRankingRowUI m_playerRankRowUI;

    /// <summary>
    /// The first normal row created. It is taken out of the list while the player row is shown and
    /// put back into the player's slot when the rank becomes 0. m_normalRankIndex is the slot it
    /// last held.
    /// </summary>
    LiveOpsRankingRowUI m_normalRankRowUI;
    int m_normalRankIndex;
    
    bool m_canClickContinue = false;

    public override void Init()
    {
        m_timeLeftWaitForSeconds = new WaitForSeconds(1f);
        // InitRow has to run before PopulateItemUI, because both instantiate into the same content
        // container and InitRow resets m_playerRankIndex.
        InitRow();

        PopulateItemUI();

        m_topRankingButton.Init();
        m_infoButton.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        m_requirementPanel.SetActive(false);

        // Rows are created on Open if the reward list was not yet populated when Init ran.
        if (m_liveOpsRankingItemUIList.Count == 0 && ManagerBase<LiveOpsTokenHunt>.Instance.IsRewardListPopulated)
            PopulateItemUI();

        m_leaderBoardContent.SetActive(true);
        m_promoContent.SetActive(false);

        UpdateUIItem();

        m_tokenCollectedTxt.SetText(ManagerBase<LiveOpsTokenHunt>.Instance.MyMember.m_token.ToString(), true, false);

        CheckRequirement();


        StartCoroutine(UpdateTimeLeftCoroutine());
        // The layout runs 0.1 s after Open, so positions are taken from each row's height after
        // UpdateUIItem has filled the rows.
        StartCoroutine(TestContentMeasurement());
    }

    IEnumerator TestContentMeasurement()
    {
        yield return new WaitForSeconds(0.1f);
        ArrangeUIItem();
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        gameObject.SetActive(false);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE, 0);

        return true;
    }

    #region Button Function
    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickTopPlayerRanking()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(true, "Loading");
        ManagerBase<LiveOpsTokenHunt>.Instance.GetTokenHuntRanking((success) =>
        {
            ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(false, "Loading");

            if (success)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayTokenHuntLeaderboardPopUp(StageManagerUI.POP_STYLE.Stack);
            }
            else
            {
                ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsErrorPopUp(LiveOpsTokenHunt.ERROR_TYPE.GetRankingFail, StageManagerUI.POP_STYLE.Stack);
            }
        });
    }

    public void DisplayTutorialPopup()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsTutorialPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void ScrollToPlayerRankRow()
    {
        // Scrolls to whichever row sits at m_playerRankIndex in the list.
        m_scrollableArea.ScrollTo(m_liveOpsRankingItemUIList[m_playerRankIndex].transform, 0f);
    }
    #endregion

    #region Init
    void InitRow()
    {
        m_playerRankIndex = -1;

        m_rankRowUISample.gameObject.SetActive(false);
        m_playerRankRowUISample.gameObject.SetActive(false);

        // A single player row is created up front and kept hidden until the player has a rank.
        m_playerRankRowUI = Instantiate(m_playerRankRowUISample, m_scrollableArea.contentContainer.transform);
        m_playerRankRowUI.gameObject.SetActive(false);
    }

    void PopulateItemUI()
    {
        if (!ManagerBase<LiveOpsTokenHunt>.Instance.IsRewardListPopulated)
            return;

        for (int i = 0; i < ManagerBase<LiveOpsTokenHunt>.Instance.m_tokenHuntRewardItemList.Count; ++i)
        {
            LiveOpsRankingRowUI item = Instantiate(m_rankRowUISample, m_scrollableArea.contentContainer.transform);
            item.gameObject.SetActive(true);

            if(i == 0)
            {
                m_normalRankIndex = 0;
                m_normalRankRowUI = item;
            }
            m_liveOpsRankingItemUIList.Add(item);
        }
    }

    void UpdateUIItem()
    {
        if (m_liveOpsRankingItemUIList.Count == 0)
            return;

        var rankID = ManagerBase<LiveOpsTokenHunt>.Instance.MyMember.m_rankId;

        // A rank ID of 0 is treated as the player having no rank, so the normal row is returned to
        // the player's slot.
        if (rankID == 0)
        {
            if (m_playerRankIndex != -1)
            {
                m_playerRankRowUI.gameObject.SetActive(false);

                m_liveOpsRankingItemUIList[m_playerRankIndex] = m_normalRankRowUI;
                m_normalRankRowUI.gameObject.SetActive(true);
                m_normalRankIndex = m_playerRankIndex;
                m_playerRankIndex = -1;
            }

            int j = 0;
            // Fills slots front to back from the reward list back to front. For example, with 5
            // items, slot 0 gets item 4 and slot 4 gets item 0.
            for (int i = m_liveOpsRankingItemUIList.Count - 1; i > -1; i--)
            {
                m_liveOpsRankingItemUIList[j].Init(ManagerBase<LiveOpsTokenHunt>.Instance.m_tokenHuntRewardItemList[i], false);
                j++;
            }
        }
        else
        {
            // Stays at slot 0 if no reward item matches the player's rank ID.
            var foundIndex = 0;

            if (m_playerRankIndex == -1)
            {
                m_normalRankRowUI.gameObject.SetActive(false);

                // The player row takes the place of the normal row that was taken out. The swap
                // below then moves it to the player's tier.
                m_liveOpsRankingItemUIList[m_normalRankIndex] = m_playerRankRowUI;
                m_playerRankRowUI.gameObject.SetActive(true);
                m_playerRankIndex = m_normalRankIndex;
            }


            for (int i = m_liveOpsRankingItemUIList.Count - 1; i > -1; i--)
            {
                if (rankID == ManagerBase<LiveOpsTokenHunt>.Instance.m_tokenHuntRewardItemList[i].m_rankId)
                {
                    // Turns the reward index into a display slot. With 5 items and a match at i =
                    // 1, the slot is 5-1-1 = 3.
                    foundIndex = m_liveOpsRankingItemUIList.Count - 1 - i;
                    break;
                }
            }

            // The player row and the row at the target slot trade places, so each slot still holds
            // exactly one row.
            var temp = m_liveOpsRankingItemUIList[foundIndex];
            m_liveOpsRankingItemUIList[foundIndex] = m_liveOpsRankingItemUIList[m_playerRankIndex];
            m_liveOpsRankingItemUIList[m_playerRankIndex] = temp;
            m_playerRankIndex = foundIndex;


            int j = 0;
            for (int i = m_liveOpsRankingItemUIList.Count - 1; i > -1; i--)
            {
                m_liveOpsRankingItemUIList[j].Init(ManagerBase<LiveOpsTokenHunt>.Instance.m_tokenHuntRewardItemList[i], false);
                j++;
            }
        }
    }

    void ArrangeUIItem()
    {
        // refit the scroll container
        AdjustUIItemPosition();

        m_scrollableArea.CalculateContentLength();
    }

    void AdjustUIItemPosition()
    {
        var itemPosition = Vector3.zero;
        for (int i = 0; i < m_liveOpsRankingItemUIList.Count; i++)
        {
            // Rows are stacked downward from the sample row's world position, each moved down by
            // the height of the row above plus m_yGap. With heights of 1.0 and a gap of 0.2, the
            // rows sit at 0, -1.2 and -2.4.
            m_liveOpsRankingItemUIList[i].transform.position = m_rankRowUISample.transform.position + itemPosition;
            itemPosition += Vector3.down * (m_liveOpsRankingItemUIList[i].GetBoundsHeight() + m_yGap);
        }
    }
    #endregion

    #region Requirement
    void CheckRequirement()
    {
        var temp = ManagerBase<LiveOpsTokenHunt>.Instance.GetRankingTokenRequirement;
        // The panel is shown while the token count is below the requirement and hidden once it is
        // reached.
        var check = ManagerBase<LiveOpsTokenHunt>.Instance.MyMember.m_token >= temp;

        if (!check)
            m_requirementTxt.text = string.Format(Language.Get(LOCALIZE_KEY_REQUIREMENT, LOCALIZE_SHEET_LIVE_OPS), temp + this.m_requirementIconEmptySpace);

        m_requirementPanel.SetActive(!check);
    }

    #endregion

    #region Coroutine
    IEnumerator UpdateTimeLeftCoroutine()
    {
        // Unity stops a coroutine when its GameObject is deactivated, so Close ends this loop and
        // each Open starts a new one.
        while (true)
        {
            m_timeLeftTxt.text = ManagerBase<LiveOpsTokenHunt>.Instance.RemainingTimeTxtFormat;

            yield return m_timeLeftWaitForSeconds;
        }
    }
    #endregion

    #region Button Function
    public void OnClickContinue()
    {
        if (!m_canClickContinue)
        {
            return;
        }
        m_promoContent.SetActive(false);
        m_leaderBoardContent.SetActive(true);
    }
    #endregion
}
