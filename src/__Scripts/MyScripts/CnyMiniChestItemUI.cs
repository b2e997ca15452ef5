/*
 * Shows one mini chest row for the packet-collection event: its level, its staff and orb rewards,
 * and a buy button priced in packet points. Init must run first, because it takes the mission from
 * the main popup that UpdateUI reads. Buying takes two taps: the first swaps the buy button for a
 * confirm button, and the second spends points through the mission and refreshes the row.
 */
using UnityEngine;

public class CnyMiniChestItemUI : MonoBehaviour
{
    public UpgradeButton m_buyButton;
    public ButtonBase m_confirmButton;
    public tk2dTextMesh m_miniChestTxt;
    public IconText m_reward1Txt, m_reward2Txt;
    EvtCnyCollectPackets m_eventMission = null;
    CnyEventMainPopUp m_mainPopUp = null;
    bool m_waitingConfirmation;

    /// <summary>
    /// Swaps which of the two buttons is visible. UpdateUI resets this to false, so any refresh
    /// returns the row to its buy state.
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
            } else {
                m_buyButton.gameObject.SetActive(true);
                m_confirmButton.gameObject.SetActive(false);
            }

            m_waitingConfirmation = value;
        }
    }

    public void Init(CnyEventMainPopUp mainPopUp)
    {
        m_mainPopUp = mainPopUp;
        m_eventMission = mainPopUp.m_eventMission;
        m_buyButton.Init();
    }

    public void UpdateUI()
    {
        WaitingConfirmation = false;

        ChestShopItem _chestShopItem = m_eventMission.GetMiniChestData();
        string _chestLevel = string.Empty;

        // At max level, the localized max label is added in parentheses right after the level
        // number.
        if (m_eventMission.IsMaxMiniChestLvl)
            _chestLevel = string.Format("{0}({1})", m_eventMission.m_miniChestLvl, Language.Get("ui_text_max", "Game"));
        else
            _chestLevel = m_eventMission.m_miniChestLvl.ToString();

        m_miniChestTxt.text = string.Format("{0} Lv.{1}", Language.Get("event_cny_unlimitedchest", "Events"), _chestLevel);

        string _itemAmountFormat = "{0} {1}";

        // Each reward line is hidden when its quantity is zero or less, and its text is only
        // filled in when the quantity is positive.
        m_reward1Txt.gameObject.SetActive(_chestShopItem.m_staffQuantity > 0);

        if (_chestShopItem.m_staffQuantity > 0)
            m_reward1Txt.SetText(string.Format(_itemAmountFormat, _chestShopItem.m_staffQuantity, Language.Get("ui_text_staves", "Game")), true, false);

        m_reward2Txt.gameObject.SetActive(_chestShopItem.m_orbQuantity > 0);

        if (_chestShopItem.m_orbQuantity > 0)
            m_reward2Txt.SetText(string.Format(_itemAmountFormat, _chestShopItem.m_orbQuantity, Language.Get("ui_text_lightstones", "Game")), true, false);

        // The button is enabled only when points cover the price. For example, 40 points against a
        // price of 50 disables it.
        m_buyButton.EnableButton(m_eventMission.m_packetPoints >= m_eventMission.GetMiniChestPrice(), true);
        m_buyButton.SetPriceText(m_eventMission.GetMiniChestPrice().ToString());
    }

    public void OnClickBuyButton()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);

        if (!WaitingConfirmation)
        {
            WaitingConfirmation = true;
            return;
        }

        m_eventMission.PurchaseMiniChest();
        UpdateUI();
    }
}
