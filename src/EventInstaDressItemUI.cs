/*
 * Shows one event dress that can be claimed with collected points or bought with gems, and reports
 * the choice to a callback as a buy-now flag, dress id and dress type. Init applies the skin, name
 * and stat panel and clears the buy-now confirmation. UpdateContent stores points and costs, then
 * picks Purchased when the dress is owned, Claimable when the points reach the cost, and
 * Purchaseable otherwise. Buying takes two clicks: the first only arms the button, and the second
 * checks the gem balance and fires the callback. Every UpdateContent disarms the confirmation
 * again.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine.Unity;
using UnityEngine;

public class EventInstaDressItemUI : MonoBehaviour {

    public enum STATE { Purchaseable, Claimable, Purchased }

    // Settings
    [Header("Settings")]
    public ObscuredInt m_dressId;
    public DressData.DRESS_TYPE m_dressType;
    public SkeletonAnimation m_spine;

    // General
    [Header("General")]
    public tk2dTextMesh m_dressSetNameTxt;
    public IconText m_progressIconTxt;
    public ButtonBase m_claimButton;
    public ComboButton m_buyNowButton;
    public GameObject m_purchasedGO;
    public DressStatIconPanelUI m_dressStatIconPanelUI;

    private int m_collectedPoints;

    private int m_dressCost;

    private ObscuredInt m_diamondCost;

    /// <summary>
    /// Holds the single dress set up in Init.
    /// </summary>
    private Dress[] m_dressSet = new Dress[1];

    public Callback<bool, int, DressData.DRESS_TYPE> m_onClickPurchased;

    // Dynamic
    private bool m_buyNowConfirmation;
    /// <summary>
    /// Setting it also enables or disables the buy-now button to match.
    /// </summary>
    public bool BuyNowConfirmation
    {
        get
        {
            return m_buyNowConfirmation;
        }
        set
        {
            m_buyNowConfirmation = value;
            m_buyNowButton.EnableButton(m_buyNowConfirmation);
        }
    }

    public void Init(Callback<bool, int, DressData.DRESS_TYPE> onClickPuchased)
    {
        Dress dress = AvatarManager.Instance.GetDress(m_dressId, m_dressType);

        AvatarManager.Instance.SetSkin(m_spine, dress.m_dressData);
        m_claimButton.Init();
        m_buyNowButton.Init();

        m_dressSet[0] = dress;
        // Body dresses use a dress_ name key; any other type uses a head_ key.
        string headKeyName = m_dressType == DressData.DRESS_TYPE.Body ? "dress_" + m_dressId + "_name" : "head_" + m_dressId + "_name";
        m_dressSetNameTxt.text = Language.Get(headKeyName, "Avatar");

        int amount = 0;

        amount = m_dressSet[0].m_dressData.m_statList[0].amount;

        // The stat panel is optional and skipped when not assigned.
        if(m_dressStatIconPanelUI != null)
            m_dressStatIconPanelUI.Init(dress, false);

        m_onClickPurchased = onClickPuchased;

        BuyNowConfirmation = false;
    }

    public void UpdateContent(int points, int diamondCost, int dressCost)
    {
        BuyNowConfirmation = false;

        m_dressCost = dressCost;
        m_collectedPoints = points;
        // Stored as an obscured value and compared as an int against the gem balance in
        // OnClickBuyNow.
        m_diamondCost = diamondCost;

        bool isOwned = AvatarManager.Instance.IsOwnedDress(m_dressId, m_dressType);

        // did not buy
        if (!isOwned)
        {
            // enough points
            if (points >= dressCost)
            {
                SetState(STATE.Claimable);
            }
            // from zero to insufficient fund
            else
            {
                SetState(STATE.Purchaseable);
            }
        }
        // claimed
        else
        {
            SetState(STATE.Purchased);
        }
    }

    public void SetState(STATE state)
    {
        switch (state)
        {
            case STATE.Purchaseable:
                m_purchasedGO.SetActive(false);
                m_claimButton.gameObject.SetActive(false);
                m_buyNowButton.gameObject.SetActive(true);
                m_progressIconTxt.gameObject.SetActive(true);
                m_progressIconTxt.SetText(string.Format("{0}/{1}", m_collectedPoints, m_dressCost), true, false);
                // The buy-now button shows the collected points beside the gem price.
                m_buyNowButton.SetText1(m_collectedPoints.ToString());
                m_buyNowButton.SetText2(m_diamondCost.ToString());
                break;
            case STATE.Claimable:
                m_purchasedGO.SetActive(false);
                m_claimButton.gameObject.SetActive(true);
                m_buyNowButton.gameObject.SetActive(false);
                m_progressIconTxt.gameObject.SetActive(true);
                // Shows the same progress label as Purchaseable, but the gem option is hidden.
                m_progressIconTxt.SetText(string.Format("{0}/{1}", m_collectedPoints, m_dressCost), true, false);
                break;
            case STATE.Purchased:
                m_purchasedGO.SetActive(true);
                m_claimButton.gameObject.SetActive(false);
                m_buyNowButton.gameObject.SetActive(false);
                m_progressIconTxt.gameObject.SetActive(false);
                break;
        }
    }

    public void OnClickBuyNow()
    {
        // The first click only arms the confirmation and spends nothing.
        if (!m_buyNowConfirmation)
        {
            AudioManager.Instance.PlaySFX(AudioDefination.BUY_X1);

            BuyNowConfirmation = true;
        } else {
            // Once armed, too few gems open the not-enough-gems popup with the shortfall and leave
            // the confirmation armed.
            if(PlayerManager.Instance.m_gem < (int) m_diamondCost) {
                AudioManager.Instance.PlaySFX(AudioDefination.BUY_X1);
                StageManagerUI.Instance.DisplayNotEnoughGemPopUp(PlayerManager.Instance.GetGemNeeded(m_diamondCost), StageManagerUI.POP_STYLE.Stack);
                return;
            }

            AudioManager.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

            if (m_onClickPurchased != null)
            {
                m_onClickPurchased(true, m_dressId, m_dressType); // initiate buy now instead of claim
            }
        }
    }

    public void OnClickClaim()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

        if (m_onClickPurchased != null)
        {
            // false marks a claim with points rather than a gem purchase.
            m_onClickPurchased(false, m_dressId, m_dressType);
        }
    }
}
