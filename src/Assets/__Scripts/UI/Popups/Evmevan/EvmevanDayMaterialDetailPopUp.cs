/*
 * Event shop popup that trades collected event tokens for one guild material in a chosen quantity.
 * Init looks up the Evmevan Day collect-token mission once. SetMaterialData and SetTokenCost must
 * run before Open, which resets the quantity to 1 and refreshes icon, owned count, stock and buy
 * button. The plus and minus buttons wrap the quantity within 1 and the remaining stock, and the
 * max button jumps to what the tokens and stock allow. Buying adds the material to the guild,
 * records the purchase on the mission, shows a discover popup and saves.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class EvmevanDayMaterialDetailPopUp : PopUpBase
{
    public tk2dSprite m_previousIcon;
    public tk2dTextMesh m_previousOwnedTxt;
    public tk2dTextMesh m_upgradeAmountTxt;

    public GameObject m_upgradePanel;
    public ButtonBase m_plusBtn;
    public ButtonBase m_minusBtn;
    public ButtonBase m_maxBtn;
    public ShopButton m_buyButton;
    public GameObject m_notEnoughMatGO;
    public tk2dTextMesh m_matLeftTxt;
    public IconText m_ownTokenTxt;

    private MaterialData m_matData;
    private EvtEvmevanDayCollectToken m_eventMission;
    private int m_tokenCost;

    private ObscuredInt m_upgradeQuantity;

    public override void Init()
    {
        m_plusBtn.Init();
        m_minusBtn.Init();
        m_maxBtn.Init();
        m_buyButton.Init();

        EventMission eventMission;
        // If the mission is not found, m_eventMission stays null, and the populate and buy paths
        // dereference it.
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken, out eventMission))
        {
            m_eventMission = eventMission as EvtEvmevanDayCollectToken;
        }

        gameObject.SetActive(false);
    }

    public void SetMaterialData(MaterialData matData)
    {
        m_matData = matData;
    }

    public void SetTokenCost(int cost)
    {
        m_tokenCost = cost;
    }

    public void QuantityInputFieldOnEndEdit()
    {
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        m_upgradeQuantity = 1;
        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);

        return true;
    }

    private void UpdateLightSeed()
    {
        UpdateBuyButton();
    }

    private void PopulateInfo()
    {
        m_upgradePanel.SetActive(true);

        m_previousIcon.SetSprite(m_matData.m_spriteData.SpriteName);
        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();

        UpdateOwnedTxt();
        UpdatePriceTxt();
        UpdateBuyButton();
        UpdateStockLeft();

        m_ownTokenTxt.SetText(m_eventMission.m_tokenPoints.ToString());
    }

    private void UpdateBuyButton()
    {
        // Total price is per-item cost times quantity, for example 100 tokens times 3 gives 300.
        int cost = m_tokenCost * m_upgradeQuantity;

        bool isMatEnough = m_eventMission.m_tokenPoints >= cost;

        // Exactly one of the buy button and the not-enough object is visible; price text is set
        // only when affordable.
        m_buyButton.gameObject.SetActive(isMatEnough);
        m_notEnoughMatGO.SetActive(!isMatEnough);

        if (isMatEnough)
        {
            m_buyButton.EnableButton(isMatEnough);
            m_buyButton.SetText(cost.ToString());
        }
        
    }

    private void UpdatePriceTxt()
    {
    }

    private void UpdateOwnedTxt()
    {
        GuildMaterial guildMat = ManagerBase<GuildManager>.Instance.GetMaterial(m_matData.m_id);
        // Owned count comes from GuildManager, not the event mission; the mission only tracks
        // stock left.
        m_previousOwnedTxt.text = Language.Get("ui_text_owned") + ": " + guildMat.m_quantity;
    }

    private void UpdateStockLeft()
    {
        m_matLeftTxt.SetText(string.Format( Language.Get("ui_textformat_left"), m_eventMission.GetRemainingMaterialCount(m_matData.m_id)));
    }


    public void OnClickPlus()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        {
            // Stepping past the remaining stock wraps back to 1; with 5 left, 5 becomes 6 and then
            // 1.
            m_upgradeQuantity += 1;

            if (m_upgradeQuantity > m_eventMission.GetRemainingMaterialCount(m_matData.m_id))
            {
                //min quantity = 1 -- to prevent buying 0。
                m_upgradeQuantity = 1;
            }
        }

        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
        UpdateBuyButton();

    }

    public void OnClickMinus()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        {
            m_upgradeQuantity -= 1;

            if (m_upgradeQuantity < 1)
            {
                // Stepping below 1 wraps to the remaining stock, so minus from 1 with 5 left gives
                // 5.
                m_upgradeQuantity = m_eventMission.GetRemainingMaterialCount(m_matData.m_id);
            }
        }

        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();

        UpdateBuyButton();

    }

    public void OnClickMax()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        UpdateMaxUpgradeQuantity();
    }

    private void UpdateMaxUpgradeQuantity()
    {
        // Integer division of tokens by unit cost, capped by stock; 250 tokens at 100 each with 5
        // left gives 2.
        m_upgradeQuantity = Mathf.Min((int)(m_eventMission.m_tokenPoints / m_tokenCost), m_eventMission.GetRemainingMaterialCount(m_matData.m_id));
        // Floors the result at 1, so 50 tokens at 100 each still shows 1, and the buy button then
        // shows not enough.
        m_upgradeQuantity = Mathf.Max(1, (int)m_upgradeQuantity);

        m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();

        UpdateBuyButton();
    }

    //Buy then add
    public void OnClickBuy()
    {
        int cost = m_tokenCost * m_upgradeQuantity;

        // Affordability is checked again here, since the button state could be stale; if it fails,
        // nothing happens.
        if (m_eventMission.m_tokenPoints >= cost)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

            ManagerBase<GuildManager>.Instance.AddMaterial(m_matData.m_id, m_upgradeQuantity);

            // The guild receives the material before the mission records the purchase that lowers
            // its remaining stock.
            m_eventMission.PurchaseMaterial(m_matData.m_id, m_upgradeQuantity);

            GuildPurchasedMaterial[] newMat = new GuildPurchasedMaterial[1];
            newMat[0] = new GuildPurchasedMaterial();
            newMat[0].m_data = m_matData;
            newMat[0].m_amount = m_upgradeQuantity;

            // Closes when stock runs out, because recomputing the maximum would otherwise force
            // the quantity back up to 1 on an empty stock.
            if (m_eventMission.GetRemainingMaterialCount(m_matData.m_id) <= 0)
            {
                OnClickClose();
            }
            else
            {
                // After a purchase, the quantity resets to the new affordable maximum rather than
                // keeping the previous choice.
                UpdateMaxUpgradeQuantity();
            }

            ManagerBase<AnalyticsManager>.Instance.EventItemExchange(m_matData.AnalyticName, cost, "EVMEVAN_DAY_2020");

            ManagerBase<StageManagerUI>.Instance.DisplayGuildMaterialDiscoverPopUp(newMat);

            //manual save
            SaveSystem.SaveGame(true);
        }
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
