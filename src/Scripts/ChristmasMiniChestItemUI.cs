/*
 * Draws the mini chest row: its level, up to two reward lines and a buy button that changes to a
 * confirm button on the first click. Init takes the cookie mission from the main popup, which must
 * already have fetched it. UpdateUI reads the mission's chest data and prices, and it always
 * returns the row to the buy state.
 */
using UnityEngine;

public class ChristmasMiniChestItemUI : MonoBehaviour
{
    public UpgradeButton m_buyButton;
    public ButtonBase m_confirmButton;

    public tk2dTextMesh m_miniChestTxt;
    public IconText m_reward1Txt;
    public IconText m_reward2Txt;

    EvtChristmasCollectCookie m_eventMission;
    ChristmasMainPopUp m_mainPopUp;

    bool m_waitingConfirmation;
    /// <summary>
    /// The setter swaps which of the buy and confirm buttons is visible, so exactly one of them
    /// shows.
    /// </summary>
    protected bool WaitingConfirmation
    {
        get
        {
            return m_waitingConfirmation;
        }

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

    public void Init(ChristmasMainPopUp mainPopUp)
    {
        m_mainPopUp = mainPopUp;
        m_eventMission = mainPopUp.m_eventMission;

        m_buyButton.Init();
    }

    public void UpdateUI()
    {
        WaitingConfirmation = false;

        ChestShopItem data = m_eventMission.GetMiniChestData();
        string miniChestLvl = string.Empty;
        // At max level the suffix is appended, e.g. level 5 shows as "5(" + max text + ")".
        if (m_eventMission.IsMaxMiniChestLvl)
        {
            miniChestLvl = string.Format("{0}({1})", m_eventMission.m_miniChestLvl, Language.Get("ui_text_max", "Game"));
        } else
        {
            miniChestLvl = m_eventMission.m_miniChestLvl.ToString();
        }

        m_miniChestTxt.text = string.Format("{0} Lv.{1}", Language.Get("event_christmas_unlimitedchest", "Events"), miniChestLvl);

        string rewardTxt = "{0} {1}";
        // Each reward line is hidden when its quantity is zero or less.
        m_reward1Txt.gameObject.SetActive(data.m_staffQuantity > 0);
        if (data.m_staffQuantity > 0)
        {
            m_reward1Txt.SetText(string.Format(rewardTxt, data.m_staffQuantity, Language.Get("ui_text_staves", "Game")));
        }

        m_reward2Txt.gameObject.SetActive(data.m_orbQuantity > 0);
        if (data.m_orbQuantity > 0)
        {
            m_reward2Txt.SetText(string.Format(rewardTxt, data.m_orbQuantity, Language.Get("ui_text_lightstones", "Game")));
        }

        // Enabled only when the cookie points, truncated to int, cover the chest price.
        m_buyButton.EnableButton((int)m_eventMission.m_cookiePoints >= m_eventMission.GetMiniChestPrice());
        m_buyButton.SetPriceText(m_eventMission.GetMiniChestPrice().ToString());
    }

    public void OnClickBuyButton()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
        // The first click only arms confirmation. A second click calls UpdateUI, which puts the
        // buy button back.
        if (!WaitingConfirmation)
        {
            WaitingConfirmation = true;
        } else
        {
            UpdateUI();
        }
    }
}
