/*
 * Drives one upgrade row: a main button and a sub menu holding two sub buttons. The Set*Content
 * calls store each button's price, and the level for the sub buttons, and fill in their labels.
 * UpdateButtonPurchaseable greys out the buttons the displayed gold can't cover. A click goes
 * through Purchase, which checks the gold again and passes the stored level and price to the
 * matching callback. Init has to run first, since it adds the click handlers and closes the sub
 * menu.
 */
using UnityEngine;

public class UpgradeButtonUI : MonoBehaviour
{
    public UpgradeButton m_mainBtn;
    public SubUpgradeButton m_subBtn1;
    public SubUpgradeButton m_subBtn2;
    public ButtonBase m_subMenuBtn;
    public GameObject m_subMenu;

    /// <summary>
    /// Fired only when the sub menu opens, not when it closes.
    /// </summary>
    public Callback m_onSubMenuOpen;
    /// <summary>
    /// The three click callbacks receive (level, price); the main button always passes level 1.
    /// </summary>
    public Callback<int, BigNumber> m_onClickMainBtn;
    public Callback<int, BigNumber> m_onClickSubBtn1;
    public Callback<int, BigNumber> m_onClickSubBtn2;

    [HideInInspector]
    public bool m_subMenuOpened;
    [HideInInspector]
    public bool m_subMenuLock;

    /// <summary>
    /// These prices and levels are whatever the last Set*Content call stored;
    /// UpdateButtonPurchaseable and the clicks both read them.
    /// </summary>
    private BigNumber m_mainPrice;
    private BigNumber m_sub1Price;
    private BigNumber m_sub2Price;
    private int m_sub1Level;
    private int m_sub2Level;

    public void Init()
    {
        m_mainBtn.Init();
        m_subBtn1.Init();
        m_subBtn2.Init();
        m_subMenuBtn.Init();

        m_mainBtn.m_tk2dUIItem.OnClick += OnClickMainBtn;
        m_subBtn1.m_tk2dUIItem.OnClick += OnClickSubBtn1;
        m_subBtn2.m_tk2dUIItem.OnClick += OnClickSubBtn2;
        m_subMenuBtn.m_tk2dUIItem.OnClick += OnClickSubMenuBtn;

        m_subMenuOpened = false;
        m_subMenu.SetActive(false);
    }

    /// <summary>
    /// Updates the price and the second line; the title keeps its last value.
    /// </summary>
    public void SetMainButtonContent(BigNumber cost, string gainTxt)
    {
        m_mainPrice = cost;
        m_mainBtn.SetPriceText(CalculationSystem.ValueToString(cost));
        m_mainBtn.SetText(gainTxt, 1);
    }

    /// <summary>
    /// The title is set here, then the two-argument overload handles the price and the gain text.
    /// </summary>
    public void SetMainButtonContent(BigNumber cost, string titleTxt, string gainTxt)
    {
        m_mainBtn.SetText(titleTxt, 0);
        SetMainButtonContent(cost, gainTxt);
    }

    public void OpenSubOptionButtons(bool sub1, bool sub2)
    {
        m_subBtn1.gameObject.SetActive(sub1);
        m_subBtn2.gameObject.SetActive(sub2);
    }

    public void SetSubButton1Content(BigNumber cost, int level, bool isMax = false)
    {
        m_sub1Price = cost;
        m_sub1Level = level;
        SetSubButtonContent(m_subBtn1, cost, level, isMax);
    }

    public void SetSubButton2Content(BigNumber cost, int level, bool isMax = false)
    {
        m_sub2Price = cost;
        m_sub2Level = level;
        SetSubButtonContent(m_subBtn2, cost, level, isMax);
    }

    /// <summary>
    /// The level label reads "x" plus the level, so 10 gives "x10"; isMax picks the max-level style
    /// for that label.
    /// </summary>
    private void SetSubButtonContent(SubUpgradeButton button, BigNumber cost, int level, bool isMax)
    {
        button.SetPriceText(CalculationSystem.ValueToString(cost));

        if (isMax)
        {
            button.SetAsMaxLevelText("x" + level);
        }
        else
        {
            button.SetFixLevelText("x" + level);
        }
    }

    /// <summary>
    /// This only changes the look. The &gt;= test means gold exactly equal to a price enables that
    /// button, and a disabled button can still be clicked, because Purchase repeats the check.
    /// </summary>
    public void UpdateButtonPurchaseable()
    {
        BigNumber gold = ManagerBase<PlayerManager>.Instance.m_displayGold;

        m_mainBtn.EnableButton(gold >= m_mainPrice);
        m_subBtn1.EnableButton(gold >= m_sub1Price);
        m_subBtn2.EnableButton(gold >= m_sub2Price);
    }

    public void OnClickSubMenuBtn()
    {
        if (m_subMenuLock)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);
            return;
        }

        // Each allowed click flips the menu between open and closed.
        m_subMenuOpened = !m_subMenuOpened;
        m_subMenu.SetActive(m_subMenuOpened);

        if (m_subMenuOpened && m_onSubMenuOpen != null)
        {
            m_onSubMenuOpen();
        }
    }

    public void OnClickMainBtn()
    {
        Purchase(m_onClickMainBtn, 1, m_mainPrice);
    }

    public void OnClickSubBtn1()
    {
        Purchase(m_onClickSubBtn1, m_sub1Level, m_sub1Price);
    }

    public void OnClickSubBtn2()
    {
        Purchase(m_onClickSubBtn2, m_sub2Level, m_sub2Price);
    }

    private void Purchase(Callback<int, BigNumber> callback, int level, BigNumber price)
    {
        BigNumber gold = ManagerBase<PlayerManager>.Instance.m_displayGold;
        // Not enough displayed gold plays the can't-buy sound and the callback is skipped. Nothing
        // in this method takes gold away; that is left to the callback.
        if (gold < price)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        if (callback != null)
        {
            callback(level, price);
        }
    }
}
