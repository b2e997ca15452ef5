/*
 * Shows one leaderboard member's name, token score and dressed avatar in a popup. Open only
 * activates the object; the content comes from SetData, so it keeps the last member's data until
 * SetData is called again.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public class TokenHuntLeaderboardDetailPopUp : PopUpBase
{
    public Text m_playerNameTxt;
    public SkeletonAnimation m_dressSpine;
    public IconText m_tokenIconTxt;

    private TokenHuntRankingMember m_rankMember;

    #region Override Functions
    /******************
     * when init call Init on bases that attached on this window (may be different)
     ******************/
	public override void Init ()
	{
		this.gameObject.SetActive (false);
	}

    /******************
     * override the open
     ******************/
    public override void Open()
    {
        this.gameObject.SetActive(true);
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

    public void SetData(TokenHuntRankingMember rankMember)
    {
        m_rankMember = rankMember;
        m_playerNameTxt.text = m_rankMember.m_playerName;
        m_tokenIconTxt.SetText(rankMember.m_tokenScore.ToString(), true);


        // Head and body dress ids from the member are resolved through AvatarManager and applied
        // to the spine avatar together.
        DressData headDressData = ManagerBase<AvatarManager>.Instance.GetDress(m_rankMember.DressHeadId, DressData.DRESS_TYPE.Head).m_dressData;
        DressData bodyDressData = ManagerBase<AvatarManager>.Instance.GetDress(m_rankMember.DressBodyId, DressData.DRESS_TYPE.Body).m_dressData;

        ManagerBase<AvatarManager>.Instance.UpdateCustomSkin(m_dressSpine, headDressData, bodyDressData);
        // Clearing the staff slot's attachment leaves the avatar drawn without that item.
        m_dressSpine.Skeleton.FindSlot("staff").Attachment = null;

    }

    public void OnClickClose()
    {
        // Closing goes through the stage UI manager instead of calling Close directly.
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
