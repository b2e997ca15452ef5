/*
 * SetData supplies the dress and whether the cost is for crafting or upgrading, and must come
 * before Open. PopulateInfo fills one item row per material cost, hides the remaining rows, and
 * prices the button from the guild manager's light seed cost. Buying adds each missing amount of
 * material and deducts the light seed price. It then reports a sink to analytics, saves and closes
 * the popup.
 */
using UnityEngine;

// the materials a guild dress still lacks; the missing ones can be bought with light seeds
public class NotEnoughMaterialPopUp : PopUpBase
{
    public NotEnoughMaterialItemUI[] m_itemUIList;
    public ShopButton m_buyButton;

    DressData m_dressData;
    GuildManager.MATERIAL_CONSUME_TYPE m_consumeType;

    public override void Init()
    {
        m_buyButton.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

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

    public void SetData(DressData dressData, GuildManager.MATERIAL_CONSUME_TYPE consumeType)
    {
        m_dressData = dressData;
        m_consumeType = consumeType;
    }

    void PopulateInfo()
    {
        MaterialCost[] costList = m_dressData.m_materialCostList;
        for (int i = 0; i < m_itemUIList.Length; i++)
        {
            if (i < costList.Length)
            {
                // The consume type picks the cost column: Craft uses the craft cost, and any other
                // type uses the upgrade cost.
                int cost = m_consumeType == GuildManager.MATERIAL_CONSUME_TYPE.Craft ? (int)costList[i].m_craftCost : (int)costList[i].m_upgradeCost;
                m_itemUIList[i].Init(costList[i].m_materialData, cost);
            }
            else
            {
                // Rows past the cost list are hidden; for example, 4 rows and 3 costs hide row 3.
                m_itemUIList[i].gameObject.SetActive(false);
            }
        }

        int price = ManagerBase<GuildManager>.Instance.GetLightSeedCost(m_dressData, m_consumeType);
        m_buyButton.SetText(price.ToString(), true);
        // A price of 0 or less disables the button, and OnClickBuy checks the same condition
        // again.
        m_buyButton.EnableButton(price > 0);
    }

    public void OnClickBuy()
    {
        // The price is computed again at the click instead of being read from the button text.
        int price = ManagerBase<GuildManager>.Instance.GetLightSeedCost(m_dressData, m_consumeType);
        if (price <= 0)
        {
            return;
        }

        if ((int)ManagerBase<GuildManager>.Instance.m_lightSeed < price)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            // Stack style opens the light seed popup on top, leaving this popup in place.
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughLightSeedPopUp(StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

        MaterialCost[] costList = m_dressData.m_materialCostList;
        for (int i = 0; i < costList.Length; i++)
        {
            // Only materials still short are added, each by the amount the manager reports as
            // needed.
            int needed = ManagerBase<GuildManager>.Instance.GetMaterialNeeded(costList[i], m_consumeType);
            if (needed > 0)
            {
                ManagerBase<GuildManager>.Instance.AddMaterial(costList[i].m_materialData.m_id, needed);
            }
        }

        // Passing the price as a negative amount deducts it from the light seeds.
        ManagerBase<GuildManager>.Instance.AddLightSeed(-price, true);
        ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.LightSeed, price, "Guild", "BuyMissingMaterial");
        SaveSystem.SaveGame(true);

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
