/*
 * Shows the daily material bundle that is sold through an in-app store purchase. Init must run
 * before UpdateDetails, because it sets up the button and looks up the store item whose price is
 * shown. UpdateDetails fills one icon and amount slot for each bundle entry from GuildManager,
 * shows the store's formatted price, and starts a coroutine that refreshes the remaining-time
 * text. OnClickBuy asks ShopManager for the purchase and sends business analytics with the receipt
 * data when ShopManager calls back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopMatBundleIAPItemUI : MonoBehaviour
{
    public MaterialShopPage m_materialShopPage;
    public tk2dSprite[] m_matIconSprites;
    public IconText[] m_iconTxt;
    public tk2dTextMesh m_timeTxt;
    public tk2dTextMesh m_priceTxt;
    public ButtonBase m_buyButton;

    ShopItem m_shopItem;

    public void Init()
    {
        m_buyButton.Init();
        m_shopItem = ManagerBase<ShopManager>.Instance.FindItem("com.evmevan.lightaway.specialdailypack");
    }

    public void UpdateDetails()
    {
        List<GuildShopMaterialBundleIAP> shopDataList = ManagerBase<GuildManager>.Instance.m_guildShopMaterialBundleIAPList;
        // An empty bundle list hides the row, and the loop below then runs zero times.
        if (shopDataList.Count == 0)
            gameObject.SetActive(false);

        for (int i = 0; i < shopDataList.Count; i++)
        {
            // Entry i fills icon slot i and text slot i, so both arrays need at least as many
            // slots as there are entries; the material type is cast to the enum and paired with
            // the entry's rarity.
            MaterialData matData = MaterialDataSettings.Instance.GetMaterialByType((MaterialData.TYPE_ID)shopDataList[i].m_matType, shopDataList[i].m_rarity);
            m_matIconSprites[i].SetSprite(matData.m_spriteData.SpriteName);
            m_iconTxt[i].SetText(shopDataList[i].m_amount.ToString());
        }

        m_priceTxt.text = m_shopItem.FormattedPrice;
        StartCoroutine(TimeRoutine());
    }

    public void OnClickBuy()
    {
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_shopItem, receiptValidationData, ShopCartType.GuildShopSpecialDailyPack);
        });
    }

    IEnumerator TimeRoutine()
    {
        // The timer text is pulled from GuildManager once a second; Unity stops the coroutine when
        // this GameObject is deactivated.
        while (true)
        {
            m_timeTxt.text = ManagerBase<GuildManager>.Instance.GuildShopMatBundleIAPTimerFormatTxt;
            yield return new WaitForSeconds(1f);
        }
    }
}
