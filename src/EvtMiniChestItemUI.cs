/*
 * Drives one chest row of an event shop: it shows the chest's level and two reward amounts,
 * progress toward the chest's point cost, and either a claim button or a buy-now button paid in
 * gems. UpdateContent stores the points and costs, fills the texts, clears any pending buy
 * confirmation and picks a state by comparing points with the chest cost. SetState then switches
 * which button is visible and writes the progress text from those stored fields. Both click
 * handlers report back through the callback given to Init: true for a gem purchase, false for a
 * claim, so Init must run before any click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvtMiniChestItemUI : MonoBehaviour
{
    [Header("General")]
    public tk2dTextMesh m_reward1Txt;
    public tk2dTextMesh m_reward2Txt;
    public tk2dTextMesh m_levelTxt;
    public IconText m_progressIconTxt;
    public ButtonBase m_claimButton;
    public ComboButton m_buyNowButton;

    private int m_collectedPoints;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_diamondCost;
    private int m_chestCost;

    public string m_chestStringKey = "event_christmascollection_chest_lvl";
    public Callback<bool> m_onClickPurchased;
    private bool m_buyNowConfirmation;

    public enum STATE
    {
        Purchaseable,
        Claimable
    }

    /// <summary>
    /// The setter passes the flag to the buy-now button's EnableButton, so the button's state
    /// follows the confirmation flag.
    /// </summary>
    public bool BuyNowConfirmation
    {
        get { return m_buyNowConfirmation; }
        set
        {
            m_buyNowConfirmation = value;
            m_buyNowButton.EnableButton(m_buyNowConfirmation);
        }
    }

    public void Init(Callback<bool> onClickPurchased)
    {
        m_buyNowButton.Init();
        m_claimButton.Init();

        m_onClickPurchased = onClickPurchased;
        // Starting unconfirmed means the first buy-now click only arms the purchase.
        BuyNowConfirmation = false;
    }

    /// <summary>
    /// Example: points 40 and chestCost 50 give Purchaseable with progress "40/50"; points 50 or
    /// more give Claimable.
    /// </summary>
    public void UpdateContent(int points, int diamondCost, int chestCost, int chestLevel, ChestShopItem shopItem)
    {
        // A staff quantity of 3 is shown as "x 3".
        string currencyFormat = "x {0}";

        m_collectedPoints = points;


        m_collectedPoints = points;
        m_diamondCost = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)diamondCost;
        m_chestCost = chestCost;
        // The localized string takes the chest level as its {0} argument.
        m_levelTxt.text = string.Format(Language.Get(m_chestStringKey, "Events"), chestLevel);

        m_reward1Txt.text = string.Format(currencyFormat, shopItem.m_staffQuantity);

        m_reward2Txt.text = string.Format(currencyFormat, shopItem.m_orbQuantity);

        // Clears a half-finished confirmation left over from the previous content.
        BuyNowConfirmation = false;

        // Equal points already count as enough to claim.
        if (points >= chestCost)
        {
            SetState(STATE.Claimable);
        }
        else
        {
            SetState(STATE.Purchaseable);
        }
    }

    /// <summary>
    /// Reads the fields set in UpdateContent; called before it, the progress shows zeros.
    /// </summary>
    public void SetState(STATE state)
    {
        switch (state)
        {
            case STATE.Purchaseable:
                m_claimButton.gameObject.SetActive(false);
                m_buyNowButton.gameObject.SetActive(true);

                m_progressIconTxt.gameObject.SetActive(true);
                m_progressIconTxt.SetText(string.Format("{0}/{1}", m_collectedPoints, m_chestCost));

                m_buyNowButton.SetText1(m_collectedPoints + "");
                m_buyNowButton.SetText2(m_diamondCost + "");

                break;

            // Progress is shown in this state as well, next to the claim button.
            case STATE.Claimable:
                m_progressIconTxt.gameObject.SetActive(true);
                m_progressIconTxt.SetText(string.Format("{0}/{1}", m_collectedPoints, m_chestCost));

                m_claimButton.gameObject.SetActive(true);
                m_buyNowButton.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Buying takes two clicks: the first only sets the confirmation flag and plays a sound, the
    /// second checks gems and buys.
    /// </summary>
    public void OnClickBuyNow()
    {
        if (!BuyNowConfirmation)
        {
            BuyNowConfirmation = true;
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
            return;
        }

        // Example: 20 gems against a cost of 30 opens the not-enough-gems popup with
        // GetGemNeeded(30), and confirmation stays set.
        if (ManagerBase<PlayerManager>.Instance.m_gem < m_diamondCost)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(ManagerBase<PlayerManager>.Instance.GetGemNeeded(m_diamondCost), StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

        if (m_onClickPurchased != null)
            m_onClickPurchased(true);
    }

    /// <summary>
    /// Claiming needs no confirmation and no gem check.
    /// </summary>
    public void OnClickClaim()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);
        if (m_onClickPurchased != null)
            m_onClickPurchased(false);
    }
}
