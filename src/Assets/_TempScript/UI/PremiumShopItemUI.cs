/*
 * Shows one premium shop entry with a background color, icon, name, description and either a
 * normal or a promo price. The shop UI calls Init once, then UpdateButtonContent on each refresh.
 * That call may swap the item for its promo version and start a per-second countdown, then picks
 * the normal group, the promo group or the purchased panel. A purchase request marks the entry
 * purchased in its callback.
 */
using UnityEngine;
using System.Collections;

public class PremiumShopItemUI : MonoBehaviour
{
    /// <summary>
    /// Indexed by the colorId passed to Init, so it needs an entry for each id used.
    /// </summary>
    public tk2dSpriteData[] m_bgSpriteDatas;
    public PremiumShopUI m_premiumShopUI;
    public tk2dBaseSprite m_bgSprite;
    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_descriptionTxt;

    public tk2dTextMesh m_priceTxt;

    [Header("Promo Settings")]
    public tk2dTextMesh m_promoPriceTxt;
    public tk2dTextMesh m_promoTimerTxt;
    public tk2dTextMesh m_oriPriceTxt;
    public CommonButton m_purchaseButton;
    public GameObject m_purchasePanel;
    public GameObject m_normalGroup;
    public GameObject m_promoGroup;

    /// <summary>
    /// May be replaced by its promo counterpart in ChangeToPromoOffer; later checks and purchases
    /// then use the promo item.
    /// </summary>
    PremiumShopItem m_item;
    TimerCooldown m_promoItemTimer;
    LimitedTimeIAP m_limitedTimeIAP;

    public bool IsLock
    {
        get
        {
            // An item without an unlock delegate is never locked.
            if (m_item.m_unlockEnableDelegate == null)
                return false;

            return !m_item.m_unlockEnableDelegate();
        }
    }

    public void Init(PremiumShopItem item, int colorId = 0)
    {

        m_item = item;
        m_purchaseButton.Init();
        m_bgSprite.SetSprite(m_bgSpriteDatas[colorId].SpriteName);
        UpdateMainContent();
    }

    public void SetActive(bool flag)
    {
        this.gameObject.SetActive(flag);
    }

    void UpdateMainContent()
    {
        m_iconSprite.SetSprite(m_item.spriteName);
        m_nameTxt.text = m_item.Name;
        m_descriptionTxt.text = m_item.Description;
    }

    void UpdatePromoTimer()
    {
        m_promoTimerTxt.text = m_promoItemTimer.DisplayHourType();
    }

    void UpdateCompletePromoTimer()
    {
        m_promoTimerTxt.text = Language.Get("ui_text_lastchance", "Game");
    }

    void ChangeToPromoOffer()
    {
        if(m_item.m_discountEnabledDelegate != null && m_item.m_discountEnabledDelegate())
        {
            // After this swap, later calls check the promo item's discount delegate rather than
            // the original's.
            m_item = ManagerBase<ShopManager>.Instance.GetPremiumPromoShopItem(m_item.m_premiumType);
            m_limitedTimeIAP = ManagerBase<ShopManager>.Instance.GetLimitedTimeIAP(m_item);
            StartCoroutine(UpdateTimerRoutine());
        }

    }

    IEnumerator UpdateTimerRoutine()
    {
        
        while (true)
        {
            // The countdown stops once the timer completes, leaving the last-chance text on
            // screen.
            if (m_limitedTimeIAP.m_timerDuration.IsComplete())
            {
                UpdateCompletePromoTimer();
                break;
            }
            else
            {
                m_promoTimerTxt.text = m_limitedTimeIAP.m_timerDuration.DisplayHourType();
            }

            yield return new WaitForSeconds(1f);
        }


    }

    public void UpdateButtonContent()
    {

        ChangeToPromoOffer();

        m_normalGroup.SetActive(!m_item.m_isPromoItem);
        m_promoGroup.SetActive(m_item.m_isPromoItem);

        //normal item

        if (!m_item.m_isPromoItem)
        {
            m_priceTxt.text = m_item.FormattedPrice;
        }
        else
        {
            m_promoPriceTxt.text = m_item.FormattedPrice;
            // The struck-through original price comes from the regular item of the same premium
            // type.
            m_oriPriceTxt.text = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(m_item.m_premiumType).FormattedPrice;
        }


        // The purchase delegate is invoked without a null check, so every item needs one. A false
        // result shows the purchased panel instead of a price.
        if (m_item.m_purchaseEnableDelegate.Invoke())
        {
            m_purchasePanel.gameObject.SetActive(false);

            if (m_item.m_isPromoItem)
            {
                m_promoGroup.SetActive(true);
            }
            else
            {
                m_normalGroup.SetActive(true);
            }
        }
        else
        {
            SetAsPurchased();
        }
    }

    void SetAsPurchased()
    {
        m_normalGroup.SetActive(false);
        m_promoGroup.SetActive(false);
        m_purchasePanel.gameObject.SetActive(true);
    }

    public void OnClickPurchase()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_item, MonoSingleton<CloudSaveManager>.Instance.UserId, delegate (string[] receiptValidationData) {
            // Business analytics are sent only for real-money items, but every successful purchase
            // marks the entry purchased.
            if (m_item.isIAP)
            {
                ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_item, receiptValidationData, ShopCartType.ShopPurchase);
            }
            SetAsPurchased();
        });
    }

}
