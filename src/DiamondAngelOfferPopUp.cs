/*
 * Shows the limited diamond offer pop-up. Open loads the daily gem shop item, fills the price and
 * original-price texts, and subscribes to purchase events; Close removes that subscription. Buying
 * goes through ShopManager with an analytics callback. When the matching item is reported bought
 * while the pop-up is active, it closes itself and opens the daily gem pop-up and a purchase
 * screen. While enabled, the stamp pulses in an endless punch-scale loop.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DiamondAngelOfferPopUp : PopUpBase
{
    public ButtonBase m_buyButton;
    public tk2dTextMesh m_priceTxt;
    public tk2dTextMesh m_oriPriceTxt;
    public GameObject m_stampGO;

    private GemDailyShopItem m_shopItem;

    private void OnEnable()
    {
        // SetLoops(-1) repeats the pulse forever, and OnDisable kills tweens on this transform, so
        // it runs only while the pop-up is enabled.
        m_stampGO.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.5f, 2, 1f).SetLoops(-1);
    }

    private void OnDisable()
    {
        m_stampGO.transform.DOKill();
    }

    public override void Init()
    {
        gameObject.SetActive(false);
        m_buyButton.Init();
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        m_shopItem = ShopManager.Instance.FindItem("com.evmevan.lightaway.dailygem") as GemDailyShopItem;
        // BonusDescription is used as a format string, and its placeholder receives the original
        // daily gem value.
        m_oriPriceTxt.text = string.Format(m_shopItem.BonusDescription, ShopManager.Instance.GetDailyGemOriValue);
        m_priceTxt.text = m_shopItem.FormattedPrice;
        ShopManager.Instance.OnShopItemPurchased += OnShopPurchased;
    }

    public override void Focus()
    {
        
    }

    public override bool Close()
    {
        ShopManager.Instance.OnShopItemPurchased -= OnShopPurchased;
        
        gameObject.SetActive(false);
        return true;
    }

    /// <summary>
    /// Event fire when a shop item is purchased
    /// </summary>
    void OnShopPurchased(ShopItem shopItem)
    {
        // Purchases reported while the pop-up is hidden are ignored, and only the item loaded in
        // Open starts the follow-up screens.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (m_shopItem.shortKey == shopItem.shortKey)
        {
            OnClickClose();

            StageManagerUI.Instance.DisplayDailyGemPopUp(StageManagerUI.POP_STYLE.Stack);

            StageManagerUI.Instance.DisplayShopItemPurchaseDiscoverUI(shopItem, StageManagerUI.POP_STYLE.SwitchKeep);
        }
    }
    
    public void OnClickBuy()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
        ShopManager.Instance.RequestItemPurchase(m_shopItem, CloudSaveManager.Instance.UserId, receiptValidationData =>
        {
            AnalyticsManager.Instance.SendBusinessAnalytics(m_shopItem, receiptValidationData, ShopCartType.ShopPurchase);
        });
    }
    
    public void OnClickClose()
    {
        StageManagerUI.Instance.ClosePopUp();
        StageManagerUI.Instance.DisplayDiamondAngelOfferButton(false, false);

        // Closing while the daily gem is still unbought forces the shop's daily gem reminder on.
        if(!DailyGemManager.Instance.IsPurchased)
        {
            StageManagerUI.Instance.m_shopUI.ForceActivateDailyGemReminder();
        }
    }
}
