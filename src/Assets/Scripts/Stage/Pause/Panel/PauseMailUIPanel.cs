/*
 * Lists mail rewards in the pause menu as a vertical column of copies of a hidden template, first
 * the user gifts and then the global gifts. Each list is built at most once for the panel's life,
 * the first time it is opened while that kind of gift is available. The static claim events from
 * GiftManager are hooked up in Init and removed in OnDestroy; they mark the matching row as
 * claimed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PauseMailUIPanel : PauseMenuPanelUI
{
    [SerializeField] private MailRewardUI m_mailRewardPanelSample = null;
    [SerializeField] private Transform m_content = null;
    /// <summary>
    /// Vertical gap added between one reward row and the next.
    /// </summary>
    [SerializeField] private float m_mailRewardOffset = 0;
    [SerializeField] tk2dUIScrollableArea m_scrollableArea = null;
    [SerializeField] tk2dTextMesh m_noMailTxt = null;

    private List<MailRewardUI> m_mailRewardList = new List<MailRewardUI> ();
    /// <summary>
    /// These flags stop a second open from making copies of rows that were already built.
    /// </summary>
    private bool m_isGlobalGiftCreated;
    private bool m_isUserGiftCreated;

    public override void Init(PauseMenuUI mainUI)
    {
        base.Init(mainUI);

        // These are static events, so OnDestroy removes the handlers; otherwise they would outlive
        // this panel.
        GiftManager.OnClaimUserGift += GiftManager_OnClaimUserGift;
        GiftManager.OnClaimGlobalGift += GiftManager_OnClaimGlobalGift;

        m_mailRewardPanelSample.gameObject.SetActive(false);
        m_noMailTxt.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        GiftManager.OnClaimUserGift -= GiftManager_OnClaimUserGift;
        GiftManager.OnClaimGlobalGift -= GiftManager_OnClaimGlobalGift;
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        PopulateContent();
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
    }

    /// <summary>
    /// Rows are only ever added here and never removed, so claimed gifts stay in the list until the
    /// panel is destroyed.
    /// </summary>
    private void PopulateContent()
    {
        GiftManager _gm = GiftManager.Instance;

        // Generate User Rewards
        if(_gm.IsUserGiftAvailable && !m_isUserGiftCreated)
        {
            CreateRewards(ref _gm.m_userGiftDataList);
            m_isUserGiftCreated = true;
        }

        // Generate Global Rewards
        if (_gm.IsGlobalGiftAvailable && !m_isGlobalGiftCreated)
        {
            CreateRewards(ref _gm.m_globalGiftDataList);
            m_isGlobalGiftCreated = true;
        }

        if (m_mailRewardList.Count > 0)
        {
            // The scroll length is measured again and the content goes back to the top only when
            // at least one row exists.
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
            m_scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
        }

        m_noMailTxt.gameObject.SetActive(m_mailRewardList.Count == 0);
    }

    /// <summary>
    /// Stacks the new rows downward: each one goes below the previous one by its layout height plus
    /// the offset.
    /// </summary>
    private void CreateRewards(ref List<GiftData> gifts)
    {
        Vector3 _pos = CalculateStartPos();

        for(int i = 0; i < gifts.Count; i ++)
        {
            MailRewardUI _gift = CreateReward(gifts[i], _pos);
            _pos.y -= _gift.UILayout.GetBoundsHeight() + m_mailRewardOffset;
        }
    }

    /// <summary>
    /// Continues below the last existing row, or starts at the template position if there are no
    /// rows. For example, a last row at y = 0 with height 2 and offset 0.5 gives y = -2.5.
    /// </summary>
    private Vector3 CalculateStartPos()
    {
        Vector3 _pos;

        if (m_mailRewardList.Count > 0)
        {
            Vector3 _fromPos = m_mailRewardList[m_mailRewardList.Count - 1].transform.localPosition;
            _pos = new Vector3(_fromPos.x, _fromPos.y - (m_mailRewardList[m_mailRewardList.Count - 1].UILayout.GetBoundsHeight() + m_mailRewardOffset), _fromPos.z);
        }
        else
        {
            _pos = m_mailRewardPanelSample.transform.localPosition;
        }

        return _pos;
    }

    private MailRewardUI CreateReward(GiftData gift, Vector3 pos)
    {
        MailRewardUI _rewardUI = Instantiate(m_mailRewardPanelSample, m_content);
        _rewardUI.gameObject.SetActive(true);
        _rewardUI.transform.localPosition = pos;
        _rewardUI.Init(gift);
        m_mailRewardList.Add(_rewardUI);

        return _rewardUI;
    }

    private void GiftManager_OnClaimGlobalGift(GiftData giftData)
    {
        ClaimGift(giftData, true);
    }

    private void GiftManager_OnClaimUserGift(GiftData giftData)
    {
        ClaimGift(giftData, false);
    }

    /// <summary>
    /// A row matches only if both its global flag and its id match, so the same id in the user and
    /// global lists cannot be mixed up; only the first match is claimed.
    /// </summary>
    private void ClaimGift(GiftData giftData, bool isGlobalGift)
    {
        for (int i = 0; i < m_mailRewardList.Count; i++)
        {
            MailRewardUI _rewardUI = m_mailRewardList[i];
            if (_rewardUI.m_gift.m_isGlobalGift == isGlobalGift && string.Equals(_rewardUI.m_gift.m_id, giftData.m_id))
            {
                _rewardUI.ClaimReward();
                break;
            }
        }
    }
}
