/*
 * Shows and buys the carnival mini chest for the main popup. Init takes the popup's event mission,
 * and UpdateUI fills the level and reward labels from the mission's chest data. Buying takes two
 * calls of OnClickBuyButton: the first swaps the buy button for the confirm button, and the second
 * asks the mission to purchase. UpdateButtonUI returns to the buy state and sets whether buying is
 * enabled.
 */
using DG.Tweening;
using UnityEngine;

public class RioMiniChestItemUI : MonoBehaviour
{
    public UpgradeButton m_buyButton;
    public ButtonBase m_confirmButton;
    public tk2dTextMesh m_miniChestTxt;
    public IconText m_reward1Txt;
    public IconText m_reward2Txt;

    EvtRioCarnival m_eventMission;
    RioCarnivalMainPopUp m_mainPopUp;
    bool m_waitingConfirmation;
    /// <summary>
    /// The setter keeps exactly one of the buy and confirm buttons visible to match the flag.
    /// </summary>
    protected bool WaitingConfirmation
    {
        get { return m_waitingConfirmation; }
        set
        {
            if (value)
            {
                m_buyButton.gameObject.SetActive(false);
                m_confirmButton.gameObject.SetActive(true);
            }
            else
            {
                m_buyButton.gameObject.SetActive(true);
                m_confirmButton.gameObject.SetActive(false);
            }

            m_waitingConfirmation = value;
        }
    }

    public void Init(RioCarnivalMainPopUp mainPopUp)
    {
        m_mainPopUp = mainPopUp;
        // Reads the mission from the popup, so the popup must resolve it before calling Init.
        m_eventMission = mainPopUp.m_eventMission;
        m_buyButton.Init();
        UpdateUI();
    }

    public void UpdateButtonUI()
    {
        WaitingConfirmation = false;
        // Enabled only when the feather count, cast to int, is at least the current chest price.
        m_buyButton.EnableButton((int)m_eventMission.m_featherPoints >= m_eventMission.GetMiniChestPrice());
        m_buyButton.SetPriceText(m_eventMission.GetMiniChestPrice().ToString());
    }

    void UpdateUI()
    {
        ChestShopItem shopChestItem = m_eventMission.GetMiniChestData();
        string levelStr = string.Empty;
        // At max level, the max label is appended in parentheses after the level number.
        if (m_eventMission.IsMaxMiniChestLvl)
            levelStr = string.Format("{0}({1})", m_eventMission.m_miniChestLvl, Language.Get("ui_text_max", "Game"));
        else
            levelStr = m_eventMission.m_miniChestLvl.ToString();
        m_miniChestTxt.text = string.Format("{0} Lv.{1}", Language.Get("event_carnival_unlimitedchest", "Events"), levelStr);

        string formatText = "{0} {1}";
        // Each reward line is hidden when its quantity is zero or less.
        m_reward1Txt.gameObject.SetActive(shopChestItem.m_staffQuantity > 0);
        if (shopChestItem.m_staffQuantity > 0)
        {
            m_reward1Txt.SetText(string.Format(formatText, shopChestItem.m_staffQuantity, Language.Get("ui_text_staves", "Game")));
        }
        m_reward2Txt.gameObject.SetActive(shopChestItem.m_orbQuantity > 0);
        if (shopChestItem.m_orbQuantity > 0)
        {
            m_reward2Txt.SetText(string.Format(formatText, shopChestItem.m_orbQuantity, Language.Get("ui_text_lightstones", "Game")));
        }
    }

    public void OnClickBuyButton()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);

        // The first call only arms confirmation, and the purchase happens on the next call while
        // armed.
        if (!WaitingConfirmation)
        {
            WaitingConfirmation = true;
            return;
        }

        // UpdateUI is handed to PurchaseMiniChest as its callback, and the popup's feather label
        // is refreshed right after the call.
        m_eventMission.PurchaseMiniChest(UpdateUI);
        m_mainPopUp.UpdateFeatherTxt();
    }
}
