/*
 * Purchase pop-up for the LumiCrownLantern premium item. It fetches the shop item once in Init.
 * Each time it opens, gains focus or completes a purchase, it swaps the buy button for a
 * placeholder once the lantern is owned and refreshes the price text.
 */
using UnityEngine;

public class LumiLanternPremiumUIPopUp : PopUpBase
{
    public CommonButton m_commonButton;
    public GameObject m_emptyButton;
    public tk2dTextMesh m_priceTxt;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_descriptionTxt;

    PremiumShopItem m_item;

    public override void Init()
    {
        // Fetched once and reused for the name, the purchase request and the price lookup.
        m_item = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.LumiCrownLantern);

        m_nameTxt.text = m_item.Name;

        m_commonButton.Init();

        gameObject.SetActive(false);

        RefreshButtonState();
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        RefreshButtonState();
    }

    public override void Focus()
    {
        RefreshButtonState();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE, 0);
        gameObject.SetActive(false);
        return true;
    }

    #region Button function
    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickPurchase()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM, 0);

        // The callback sends business analytics only for in-app purchases, then refreshes the
        // buttons so an owned lantern hides the buy button.
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_item, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>
        {
            if (m_item.isIAP)
            {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_item, receiptValidationData, ShopCartType.PremiumItemPurchase);
            }
            RefreshButtonState();
        });
    }
    #endregion

    void RefreshButtonState()
    {
        // Ownership is read from CreatureManager, not from the shop.
        if (ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern)
        {
            m_commonButton.gameObject.SetActive(false);
            m_emptyButton.SetActive(true);
        }
        else
        {
            m_commonButton.gameObject.SetActive(true);
            m_emptyButton.SetActive(false);
        }
        // Price is looked up again by identifier on every refresh.
        m_priceTxt.text = ManagerBase<ShopManager>.Instance.FindItem(m_item.identifier).FormattedPrice;
    }
}
