/*
 * Shows a vendor orb with its held count and stats and buys it with gems. SetData must come before
 * Open, because Open reads the vendor item to fill the texts. While the popup is open, the player
 * manager's gem obtained event re-checks whether the price is affordable; Open subscribes and
 * Close unsubscribes. A purchase is refused when the item is out of stock or the displayed gems
 * fall short. A gem shortfall also opens the not-enough-gem popup with the missing amount.
 */
using System.Collections;
using UnityEngine;

public class OrbPopUp : PopUpBase
{
    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_descriptionTxt;
    public tk2dTextMesh m_orbCountTxt;
    public tk2dTextMesh[] m_statTxtList;
    public ShopButton m_purchaseButton;

    public VendorItemOrb m_vendorItem;

    public override void Init()
    {
        m_purchaseButton.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateButtonPurchasable;

        UpdateMainContent();

        StartCoroutine(ButtonDelay());
    }

    public override void Focus()
    {
        UpdateMainContent();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);

        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateButtonPurchasable;

        return true;
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void SetData(VendorItemOrb vendorItem)
    {
        m_vendorItem = vendorItem;
    }

    private IEnumerator ButtonDelay()
    {
        // With the collider off, the purchase button takes no clicks for the first 0.5 s after
        // opening.
        m_purchaseButton.m_boxCollider.enabled = false;
        yield return new WaitForSeconds(0.5f);
        m_purchaseButton.m_boxCollider.enabled = true;
    }

    private void UpdateMainContent()
    {
        Orb orb = ManagerBase<OrbManager>.Instance.GetOrb(m_vendorItem.Id);

        m_nameTxt.text = m_vendorItem.Name;
        m_iconSprite.SetSprite(m_vendorItem.SpriteIconName);
        m_descriptionTxt.text = m_vendorItem.m_orbData.Description;
        // The {1} color code is written before the {0} count, so "x " is followed by the count in
        // the blue stat color.
        m_orbCountTxt.text = string.Format("x {1}{0}", orb.m_orbCount, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue));

        Stat[] stats = orb.GetStats();
        // The loop stops at the shorter of the stat array and the text slots.
        for (int i = 0; i < stats.Length && i < m_statTxtList.Length; i++)
        {
            m_statTxtList[i].text = stats[i].GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
        }

        m_purchaseButton.SetText(m_vendorItem.m_price.ToString());

        UpdateButtonPurchasable();
    }

    private void UpdateButtonPurchasable()
    {
        // The button is enabled only when the displayed gems cover the price. An equal amount,
        // such as 300 against a price of 300, is enough.
        m_purchaseButton.EnableButton(ManagerBase<PlayerManager>.Instance.m_displayGem >= m_vendorItem.m_price);
    }

    public void OnClickPurchase()
    {
        if (ManagerBase<VendorManager>.Instance.IsOutofStock(m_vendorItem))
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        if (ManagerBase<PlayerManager>.Instance.m_displayGem < m_vendorItem.m_price)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);

            // This is the shortfall: a price of 300 with 120 displayed gems asks for 180 more.
            int diffGem = m_vendorItem.m_price - ManagerBase<PlayerManager>.Instance.m_displayGem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diffGem, StageManagerUI.POP_STYLE.SwitchKeep);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

        ManagerBase<VendorManager>.Instance.BoughtOrbFromVendor(m_vendorItem);

        ManagerBase<AnalyticsManager>.Instance.ReportVendorOrbPurchased(m_vendorItem);
    }
}
