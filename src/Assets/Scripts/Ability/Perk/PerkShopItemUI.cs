/*
 * Shows one perk in the shop. Init stores the perk and fills in its icon, name and price, and a
 * click opens that perk's popup stacked on the current one. UpdatePerkContent starts a loop that
 * refreshes the price every half second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PerkShopItemUI : MonoBehaviour
{
    public tk2dSprite m_perkIcon = null;
    public tk2dTextMesh m_perkNameTxt = null;
    public IconText m_priceTxt = null;
    public ButtonBase m_buyButton = null;

    private PerkItem m_perkItem;

    /// <summary>
    /// Must run before a click or a refresh, since both read m_perkItem. A zero price is shown here
    /// as a plain number.
    /// </summary>
    public void Init(PerkItem perkItem)
    {
        m_perkItem = perkItem;
        m_buyButton.Init();

        m_perkIcon.SetSprite(m_perkItem.m_powerUp.m_powerUpSettings.m_iconSprite.SpriteName);
        m_perkNameTxt.text = m_perkItem.m_powerUp.m_powerUpSettings.Name;
        m_priceTxt.SetText(m_perkItem.Price.ToString(), true, false);
    }

    public void OnClickPurchase()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        ManagerBase<StageManagerUI>.Instance.DisplayPerkShopPopUp(m_perkItem, StageManagerUI.POP_STYLE.Stack);
    }

    public void UpdatePerkContent()
    {
        //Check IF UI is active OR when UI open while level running 
        if (gameObject.activeInHierarchy)
            StartCoroutine(CheckRoutine());
    }

    private void UpdateContent()
    {
        // A price of zero or below shows m_zeroPriceTxt and hides the icon.
        if (m_perkItem.Price > 0)
        {
            m_priceTxt.SetText(m_perkItem.Price.ToString(), true, false);
            m_priceTxt.ShowIcon();
        }
        else
        {
            m_priceTxt.SetText(m_perkItem.m_zeroPriceTxt, true, false);
            m_priceTxt.HideIcon();
        }
    }

    private IEnumerator CheckRoutine()
    {
        // Unity stops this loop when the object is deactivated, so UpdatePerkContent must run
        // again to restart it.
        while (true)
        {
            UpdateContent();
            yield return new WaitForSeconds(0.5f);
        }
    }
}
