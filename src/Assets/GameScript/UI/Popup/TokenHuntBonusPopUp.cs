using UnityEngine;
using UnityEngine.UI;
using System;

public class TokenHuntBonusPopUp : PopUpBase
{
    public tk2dTextMesh m_descTxt;
    public ButtonBase m_cancelBtn;
    public ShopButton m_buyBtn;
    public ButtonBase m_watchAdBtn;

    private LiveOpsTokenHunt.BONUS_TYPE m_bonusType;
    #region Override Functions
    /******************
     * when init call Init on bases that attached on this window (may be different)
     ******************/
	public override void Init ()
	{
        m_cancelBtn.Init();
        m_buyBtn.Init();
        m_watchAdBtn.Init();
		this.gameObject.SetActive (false);
	}

    /******************
     * Set Bonus Type of Token Per Tap when player try to get new bonus from hit Bulby
     ******************/
    public void SetBonusType(LiveOpsTokenHunt.BONUS_TYPE type)
    {
        m_bonusType = type;
    }

    /******************
     * override the open
     ******************/
    public override void Open()
    {
        this.gameObject.SetActive(true);
        PopulateInfo();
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
     * Populate/Update the description text and button
     ******************/
    public void PopulateInfo()
    {
        if(m_bonusType == LiveOpsTokenHunt.BONUS_TYPE.Gem)
        {
            m_descTxt.text = ManagerBase<LiveOpsTokenHunt>.Instance.GetPerTapBonusDescGemTxtFormat;
            m_buyBtn.gameObject.SetActive(true);
            m_watchAdBtn.gameObject.SetActive(false);
            m_buyBtn.SetText(ManagerBase<LiveOpsTokenHunt>.Instance.BonusTapGemCost.ToString(), true);
        }
        else if(m_bonusType == LiveOpsTokenHunt.BONUS_TYPE.WatchAd)
        {
            m_descTxt.text = ManagerBase<LiveOpsTokenHunt>.Instance.GetPerTapBonusDescWatchAdTxtFormat;
            m_buyBtn.gameObject.SetActive(false);
            m_watchAdBtn.gameObject.SetActive(true);
        }
    }

    /******************
     * OnClick cancel button
     * Close the popup and reset the Bulby bonus gained flag to false
     ******************/
    public void OnClickCancel()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        ManagerBase<LiveOpsTokenHunt>.Instance.CancelForBulbyBonus();
    }

    /******************
     * OnClick Buy button
     * Close the popup
     * Purchase the Bulby Bonus
     ******************/
    public void OnClickBuy()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        ManagerBase<LiveOpsTokenHunt>.Instance.PurchaseBulbyBonus();
    }

    /******************
     * OnClick Watch Ad button
     * Close the popup
     * Play Ads to get the Bulby Bonus
     ******************/
    public void OnClickWatchAds()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        ManagerBase<LiveOpsTokenHunt>.Instance.WatchAdsForBulbyBonus();
    }
}
