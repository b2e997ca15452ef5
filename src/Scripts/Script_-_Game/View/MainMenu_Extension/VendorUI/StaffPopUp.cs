/*
 * Shows one vendor staff item and lets the player buy it with gems. SetData must be called before
 * Open, because Open and Focus read m_vendorItem and look up the matching Staff by its Id. Open
 * subscribes UpdateButtonPurchasable to the player's gem event and Close unsubscribes it, so the
 * purchase button tracks the gem balance only while the popup is visible. UpdateMainContent builds
 * the level, count and stat text as tk2d colour-coded strings in reused StringBuilders.
 * OnClickPurchase checks stock and then gems before handing the purchase to VendorManager; it does
 * not redraw the popup itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class StaffPopUp : PopUpBase {
    //============Properties===============
    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_staffLevelTxt;
    public tk2dTextMesh m_staffCount;
    public tk2dTextMesh m_primaryStatTxt;
    public tk2dTextMesh m_secondaryStatTxt;
    public ShopButton m_purchaseButton;

    /// <summary>
    /// The builders are kept and cleared by setting Length to 0 before each rebuild, so each
    /// refresh reuses the same buffers.
    /// </summary>
    private StringBuilder m_primaryStrBuilder = new StringBuilder();
    private StringBuilder m_secondaryStrBuilder = new StringBuilder();
    private StringBuilder m_countStrBuilder = new StringBuilder();

    public VendorItemStaff m_vendorItem;



    //=============Methods=================
    public override void Init() {
        //==Initialize purchase button==
        m_purchaseButton.Init();
        
        // Starts hidden; only Open shows it.
        gameObject.SetActive(false);
    }

    public override void Open() {
        gameObject.SetActive(true);

        //===Register gem changed callback====
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateButtonPurchasable;

        UpdateMainContent();

        //==for performance improvement with button spam==
        StartCoroutine(ButtonDelay());
    }

    public override void Focus() {
        // Rebuilds all text and the button state from the current staff data.
        UpdateMainContent();
    }

    public override bool Close() {

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);

        //===Unregister gem changed callback===
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateButtonPurchasable;

        return true;
    }

    public void OnClickClose() {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void SetData(VendorItemStaff vendorItem) {
        m_vendorItem = vendorItem;
    }


    #region //==========Private Methods==========
    /// <summary>
    /// Turns off the purchase collider for 0.5 s after opening, so taps landing right as the popup
    /// appears cannot trigger a purchase.
    /// </summary>
    private IEnumerator ButtonDelay() {
        m_purchaseButton.m_boxCollider.enabled = false;
        yield return new WaitForSeconds(0.5f);
        m_purchaseButton.m_boxCollider.enabled = true;
    }

    private void UpdateMainContent() {
        //==Main content==
        m_nameTxt.text = m_vendorItem.Name;
        m_iconSprite.SetSprite(m_vendorItem.SpriteIconName);

        Staff staff = ManagerBase<StaffManager>.Instance.GetStaff(m_vendorItem.Id);

        m_primaryStrBuilder.Length = 0;
        m_secondaryStrBuilder.Length = 0;
        string levelStr = string.Empty;

        // A staff at max level shows the localized max label instead of its level number.
        if (staff.IsMaxLevel) {
            levelStr = Language.Get("ui_text_max", "Game");
        } else {
            levelStr = staff.m_level.ToString();
        }

        // The localized template receives the level text, then the blue colour code, then the
        // white code, as its three format arguments.
        m_staffLevelTxt.text = string.Format(Language.Get("ui_text_currentlv_colored", "Game"),
            levelStr,
            FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue),
            Color.white.ToTk2dTextColorCode()
        );

        //==staff count==
        m_staffCount.text = GetDisplayCount((int)staff.m_level, (int)staff.m_staffCount);

        //==current status==
        if (staff.m_level > 0) { //lv1 above

            // From level 1 up, the primary line reads: current damage multiplier in blue, the
            // per-count bonus for the current level in green, then the white stat label. The
            // secondary line shows the ability's current description.
            m_primaryStrBuilder.Append(FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue));
            m_primaryStrBuilder.Append(staff.m_activeDamageMultiplier + "% ");

            m_primaryStrBuilder.Append(FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen));
            m_primaryStrBuilder.Append("(+" + CalculationSystem.GetStaffMultiplierPerStaffCount((int)staff.m_level) + "%) ");

            m_primaryStrBuilder.Append(Color.white.ToTk2dTextColorCode());
            m_primaryStrBuilder.Append(Language.Get("stat_11_shortdesc", "Stats"));

            m_secondaryStrBuilder.Append(
                staff.m_staffAbility.GetColoredDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffBlue), FontColorManager.GetColor(FONT_COLOR_TYPE.Default))
            );

        } else {
            //==Lv 0, the first glance display==

            m_primaryStrBuilder.Append(FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen));
            // At level 0, only the bonus for level 1 (level + 1) is shown, and the secondary line
            // uses the ability's next-level description, previewing what a purchase grants.
            m_primaryStrBuilder.Append("(+" + CalculationSystem.GetStaffMultiplierPerStaffCount((int)staff.m_level+1)+ "%) ");
            m_primaryStrBuilder.Append(Color.white.ToTk2dTextColorCode());
            m_primaryStrBuilder.Append(Language.Get("stat_11_shortdesc", "Stats"));

            m_secondaryStrBuilder.Append(
                staff.m_staffAbility.GetNextColoredDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default))
            );
        }

        m_primaryStatTxt.text = m_primaryStrBuilder.ToString();
        m_secondaryStatTxt.text = m_secondaryStrBuilder.ToString();

        m_purchaseButton.SetText(m_vendorItem.m_price.ToString());

        // Sets the button state now, because the gem event only fires on later changes.
        UpdateButtonPurchasable();
    }

    private void UpdateButtonPurchasable() {
        // Affordable when displayed gems are at least the price; a balance exactly equal to the
        // price enables the button.
        if (ManagerBase<PlayerManager>.Instance.m_displayGem < m_vendorItem.m_price) {
            m_purchaseButton.EnableButton(false);
        } else {
            //==can buy==
            m_purchaseButton.EnableButton(true);
        }
    }
    #endregion


    //onclick from purchase button
    public void OnClickPurchase() {
        // Stock is checked before gems, so a sold-out item plays the can't-buy sound even when the
        // player could afford it.
        if (ManagerBase<VendorManager>.Instance.IsOutofStock(m_vendorItem) == true) {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        if (ManagerBase<PlayerManager>.Instance.m_displayGem < m_vendorItem.m_price) {
            //==some sfx can't buy==
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);

            // Always positive here because this branch needs gems below the price, e.g. price 50
            // with 30 gems gives 20.
            int diffGem = m_vendorItem.m_price - ManagerBase<PlayerManager>.Instance.m_displayGem;
            //==not enough gem pop up==
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diffGem, StageManagerUI.POP_STYLE.SwitchKeep);
            return;
        }

        //==some sfx purchase success==
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

        //==do buy==
        ManagerBase<VendorManager>.Instance.BoughtStaffFromVendor(m_vendorItem);

        //==analytic==
        ManagerBase<AnalyticsManager>.Instance.ReportVendorStaffPurchased(m_vendorItem);
    }


    #region //======Public Methods======
    /// <summary>
    /// Shows progress within the current level's count band as "count+1 /bandSize", wrapped in
    /// colour codes. Level 0 is treated as level 1. The band runs from GetCountReq(level) to
    /// GetCountReq(level + 1). For example, with requirements of 3 and 7 at level 2 and 5 staff
    /// owned, currStaffCount is 5 − 3 = 2 and the band size is 7 − 3 = 4, giving "2+1 /4".
    /// </summary>
    public string GetDisplayCount(int staffLevel, int staffCount) {

        int currLv = staffLevel;
        if(currLv == 0) {
            currLv = 1;
        }

        int reqNumToLvUp = StaffSettings.Instance.GetCountReq(currLv);

        int nextUpperBound = StaffSettings.Instance.GetCountReq(currLv + 1);
        int maxNumInLv = nextUpperBound - reqNumToLvUp;

        int currStaffCount = staffCount - reqNumToLvUp;

        m_countStrBuilder.Length = 0;
        // At level 10 or above, the band size is replaced by "-".
        if (staffLevel < 10) {
            m_countStrBuilder.Append(FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue));
            m_countStrBuilder.Append(currStaffCount.ToString());
            m_countStrBuilder.Append(FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen));
            m_countStrBuilder.Append("+1 " + Color.white.ToTk2dTextColorCode() + "/" + maxNumInLv);
        } else {
            m_countStrBuilder.Append(FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue));
            m_countStrBuilder.Append(currStaffCount.ToString());
            m_countStrBuilder.Append(FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen));
            m_countStrBuilder.Append("+1 " + Color.white.ToTk2dTextColorCode() + "/-");
        }
        return m_countStrBuilder.ToString();
    }
    #endregion
}
