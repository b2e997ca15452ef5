/*
 * Builds and refreshes the shop page's item rows. Init creates every row once from the template
 * samples while the page is briefly active, hides the templates, then hides the page. Open shows
 * the page, shows or hides the IAP bundle row using GuildManager, refreshes all rows, and then
 * stacks the scrollable rows beneath the bundle. Close only hides the page.
 */
using UnityEngine;

public partial class MaterialShopPage : MonoBehaviour, IGuildShop
{
    /// <summary>
    /// Normal Initialization
    /// </summary>
    public void Init()
    {
        this.gameObject.SetActive(true);

        m_shopMatBundleIAPItemUI.Init();

        PopulateMaterialItemUI();
        PopulateLightSeedItemUI();

        // The templates are hidden only after populating, so the clones are made from active
        // templates and start active.
        m_shopMaterialItemUISample.SetActive(false);
        m_shopRandomMaterialItemUISample.SetActive(false);
        m_shopLightSeedItemUISample.SetActive(false);

        this.gameObject.SetActive(false);
    }

    public void Open()
    {
        this.gameObject.SetActive(true);

        if (ManagerBase<GuildManager>.Instance.CanShowGuildShopMatBundleIAP)
        {
            m_shopMatBundleIAPItemUI.gameObject.SetActive(true);
            m_shopMatBundleIAPItemUI.UpdateDetails();
        }
        else
        {
            m_shopMatBundleIAPItemUI.gameObject.SetActive(false);
        }

        UpdateMaterialItemUI();
        UpdateLightSeedItemUI();
        // Runs last so the layout reflects whether the bundle row was just shown or hidden.
        ArrangeBottomItemUI();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    void ArrangeBottomItemUI()
    {
        var currPos = m_shopMatBundleIAPItemUI.transform.position;

        // With the bundle shown, the first row sits one gap below it; otherwise it takes the
        // bundle's slot. For example, with the bundle at y=0 and a gap of 1.5, the first rows go
        // at -1.5 and -3.0.
        if(ManagerBase<GuildManager>.Instance.CanShowGuildShopMatBundleIAP)
        {
            currPos.y -= m_lsYGap;
        }

        for (int i = 0; i < m_shopRandomMaterialUIList.Count; i++)
        {
            m_shopRandomMaterialUIList[i].transform.position = currPos;
            currPos.y -= m_lsYGap;
        }

        for (int i = 0; i < m_lightSeedItemUIList.Count; i++)
        {
            m_lightSeedItemUIList[i].transform.position = currPos;
            currPos.y -= m_lsYGap;
        }

        // The content length is measured again after the rows move, so the scroll range covers
        // them.
        m_lightSeedScrollableArea.ContentLength = m_lightSeedScrollableArea.MeasureContentLength();
    }

}
