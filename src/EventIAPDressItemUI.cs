/*
 * Shows a real-money dress set whose head and body share one id, with its name, combined stat
 * bonus and store price. A purchase click is forwarded as the product identifier and cart type.
 * Init looks up the bundle item and both dresses, so it must run before UpdateContent.
 * UpdateContent uses ownership of the head piece to choose between the buy button and the
 * purchased marker.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class EventIAPDressItemUI : MonoBehaviour
{

    public enum STATE { Purchaseable, Purchased }

    // Settings
    [Header("Settings")]
    public ObscuredInt m_dressId;
    public string m_productIdentifier;
    public ShopCartType m_cartType;

    // General
    [Header("General")]
    public AvatarCustomController m_spine;
    public tk2dTextMesh m_dressSetNameTxt;
    public tk2dTextMesh m_priceTxt;
    public IconText m_statIconTxt;
    public tk2dSprite m_statSprite;
    public ButtonBase m_buyButton;
    public GameObject m_purchasedGO;

    // Private Callback
    private Callback<string, ShopCartType> m_onClickPurchase;
    private BundleShopItem m_dressShopItem;

    public void Init(Callback<string, ShopCartType> onClickPurchase)
    {
        m_onClickPurchase = onClickPurchase;
        m_buyButton.Init();

        string keyString = "dressset_name_" + m_dressId;
        m_dressSetNameTxt.text = Language.Get(keyString, "Avatar");

        m_dressShopItem = ShopManager.Instance.GetBundleItem(m_productIdentifier);
        DressData headData = AvatarManager.Instance.GetDress(m_dressId, DressData.DRESS_TYPE.Head).m_dressData;
        DressData bodyData = AvatarManager.Instance.GetDress(m_dressId, DressData.DRESS_TYPE.Body).m_dressData;

        m_spine.Init(m_dressId);

        int amount = 0;
        // Takes the stat type from the body's first stat and adds the first amounts of body and
        // head, so body 5 and head 3 show "+8%". Both stat lists need at least one entry.
        Stat.Type type = bodyData.m_statList[0].type;

        amount += bodyData.m_statList[0].amount;
        amount += headData.m_statList[0].amount;

        m_statSprite.SetSprite(Stat.GetIconType(type));
        m_statIconTxt.SetText(string.Format("+{0}% {1}", amount, Stat.GetShortDescriptionFormat(type)), true, false); 
    }

    public void UpdateContent()
    {
        // Ownership is judged from the head piece alone.
        if (AvatarManager.Instance.IsOwnedDress(m_dressId, DressData.DRESS_TYPE.Head))
        {
            SetState(STATE.Purchased);
        }
        else
        {
            SetState(STATE.Purchaseable);
        }
    }

    public void SetState(STATE state)
    {
        switch (state)
        {
            case STATE.Purchaseable:
                m_buyButton.gameObject.SetActive(true);
                m_priceTxt.text = m_dressShopItem.FormattedPrice;
                m_purchasedGO.SetActive(false);
                break;
            case STATE.Purchased:
                m_buyButton.gameObject.SetActive(false);
                m_purchasedGO.SetActive(true);
                break;
        }
    }

    public void OnClickPurchase()
    {
        // The sound plays even when no callback is set.
        AudioManager.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);

        if (m_onClickPurchase != null)
        {
            m_onClickPurchase(m_productIdentifier, m_cartType);
        }
    }
}
