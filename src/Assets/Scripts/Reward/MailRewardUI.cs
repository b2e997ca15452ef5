/*
 * Fills a mail entry with a gift's title, description and reward items, and handles claiming it.
 * Init stores the gift, gets its message and item list from the GiftManager, and clones the sample
 * item UI once per item into a seven-column grid. It then hides the sample and grows the layout
 * height by one row step for each row past the first. OnClaimClick sends the stored gift to the
 * global or the user claim path according to its flag, and ClaimReward turns the button into a
 * disabled claimed state.
 */
using UnityEngine;
using DG.Tweening;
using Parse;

public class MailRewardUI : MonoBehaviour
{
    #region Editor Class
    [Header("Reference")]
    [SerializeField] tk2dUILayout                       m_mailUILayout;
    [SerializeField] tk2dSlicedSprite                   m_frame;
    [SerializeField] CommonButton                       m_claimBtn;
    [SerializeField] CommonItemUI                       m_mailItemSample;
    [SerializeField] tk2dTextMesh                       m_title;
    [SerializeField] tk2dTextMesh                       m_desc;

    [Header("Reward Layout Settings")]
    [SerializeField] float                              m_defaultFrameYDimension;
    [SerializeField] float                              m_xOffset;
    [SerializeField] float                              m_yOffset;
    [SerializeField] float                              m_yDimensionIncreasePerRow;

    #endregion

    #region Data
    /// <summary>
    /// Set by Init and read by OnClaimClick, so Init must run before a claim.
    /// </summary>
    public GiftData                                     m_gift;

    const int COLUMN_COUNT = 7;

    #endregion

    #region Getter
    public tk2dUILayout UILayout
    {
        get
        {
            return m_mailUILayout;
        }
    }
    #endregion

    #region Unity Callback
    #endregion

    public void Init(GiftData gift)
    {
        m_gift = gift;

        m_claimBtn.Init();

        var giftMessage = ManagerBase<GiftManager>.Instance.ConvertStringToGiftMessage(gift.m_messageKey);
        m_title.text = giftMessage.m_title;
        m_desc.text = giftMessage.m_desc;

        int line;
        var items = ManagerBase<GiftManager>.Instance.ConvertStringToGiftItemData((string)gift.m_giftData);

        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            var itemUI = GameObject.Instantiate(m_mailItemSample, transform);

            //Update position
            var pos = m_mailItemSample.transform.localPosition;
            pos.x += (i % COLUMN_COUNT) * m_xOffset;
            // Row number counting from one; for example i = 8 gives column 1 and row ceil(9/7) =
            // 2, so that clone moves one xOffset right and one yOffset down.
            line = Mathf.CeilToInt((float)(i + 1) / COLUMN_COUNT);
            if(i >= COLUMN_COUNT)
            {
                pos.y -= (line - 1) * m_yOffset;
            }
            
            itemUI.transform.localPosition = pos;

            //Update display
            var giftSetting = ManagerBase<GiftManager>.Instance.GetGiftSettingData(item.m_type);
            if(giftSetting.HasValue)
            {
                itemUI.Setup(giftSetting.Value.m_spriteData, $"x{item.m_amount}");
            }
        }

        //Update layout
        line = Mathf.CeilToInt((float)items.Length / COLUMN_COUNT);
        // Hidden only after cloning, so the clones, copied while the sample was active, stay
        // visible.
        m_mailItemSample.gameObject.SetActive(false);

        // Grows from the layout's current height, not from m_defaultFrameYDimension.
        m_mailUILayout.SetBoundsHeight(m_mailUILayout.GetBoundsHeight() + ((line - 1) * m_yDimensionIncreasePerRow));
    }

    public void OnClaimClick()
    {
        if(m_gift.m_isGlobalGift)
        {
            ManagerBase<GiftManager>.Instance.ClaimGlobalGift(m_gift);
        }
        else
        {
            ManagerBase<GiftManager>.Instance.ClaimUserGift(m_gift);
        }
    }

    public void ClaimReward()
    {
        m_claimBtn.EnableButton(false, true);
        m_claimBtn.SetText(Language.Get("ui_text_claimed", "Game"), 0);
    }
}
