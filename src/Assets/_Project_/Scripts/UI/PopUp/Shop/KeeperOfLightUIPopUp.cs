/*
 * Purchase pop-up for the KeepersOfTheLight premium item: Init caches the item and its name, and
 * Open, Focus and the purchase callback all call RefreshButtonState, which swaps the buy button
 * for an empty placeholder once CreatureManager reports the item owned. Purchasing goes through
 * ShopManager with the cloud-save user id, and in-app purchases also send the receipt data to
 * analytics.
 */
using UnityEngine;

public class KeeperOfLightUIPopUp : PopUpBase
{
    public CommonButton m_commonButton;

    public GameObject m_emptyButton;

    public tk2dTextMesh m_priceTxt;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_descriptionTxt;

    PremiumShopItem m_item;

    public override void Init()
    {
        m_item = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.KeepersOfTheLight);
        m_nameTxt.text = m_item.Name;

        m_commonButton.Init();

        // Hidden before the first refresh, so the button state and price are already set while the
        // pop-up is not yet shown.
        this.gameObject.SetActive(false);
        RefreshButtonState();
    }

    public override void Open()
    {
        this.gameObject.SetActive(true);
        RefreshButtonState();
    }

    public override void Focus()
    {
        RefreshButtonState();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        this.gameObject.SetActive(false);

        return true;
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickPurchase()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);

        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_item, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            if (m_item.isIAP)
            {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_item, receiptValidationData, ShopCartType.PremiumItemPurchase);
            }
            RefreshButtonState();
        });
    }

    void RefreshButtonState()
    {
        bool isPurchased = ManagerBase<CreatureManager>.Instance.PurchasedKeepersOfTheLight;

        if (isPurchased)
        {
            m_commonButton.gameObject.SetActive(false);
            m_emptyButton.SetActive(true);
        }
        else
        {
            m_commonButton.gameObject.SetActive(true);
            m_emptyButton.SetActive(false);
        }

        // The price is looked up by identifier on every refresh instead of read from the cached
        // item, and is set in both branches.
        m_priceTxt.text = ManagerBase<ShopManager>.Instance.FindItem(m_item.identifier).FormattedPrice;
    }
}
