/*
 * Popup that lists the contents of one GiftData and lets the player claim it. SetData must be
 * called before Open, because Open and Focus rebuild the text from m_currentGiftData. Claiming
 * hands that gift to GiftManager and then closes the popup.
 */
using UnityEngine;

public class GiftUIPopUp : PopUpBase
{
    public GiftData m_currentGiftData;
    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_messageTxt;
    public tk2dTextMesh m_giftTxt;
    public ButtonBase m_claimButton;

    public override void Init()
    {
        m_claimButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }

    public void SetData(GiftData data)
    {
        m_currentGiftData = data;
    }

    public void PopulateInfo()
    {
        m_messageTxt.text = m_currentGiftData.m_messageKey;

        // GiftManager parses the stored gift string into items, and each item becomes one line:
        // for example, a Gem item with amount 5 gives the localized gem word followed by " x5" and
        // a newline.
        GiftItemData[] dataList = ManagerBase<GiftManager>.Instance.ConvertStringToGiftItemData((string)m_currentGiftData.m_giftData);
        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        for (int i = 0; i < dataList.Length; ++i)
        {
            builder.Append(GetText(dataList[i].m_type));
            builder.Append(" x" + dataList[i].m_amount + "\n");
        }

        m_giftTxt.text = builder.ToString();
    }

    /// <summary>
    /// Only Gem has a localized word; every other type shows the literal "NAN".
    /// </summary>
    string GetText(GiftData.GIFT_TYPE type)
    {
        string displayWord = "NAN";

        switch (type)
        {
            case GiftData.GIFT_TYPE.Gem:
                displayWord = Language.Get("ui_text_gem", "Game");
                break;
        }

        return displayWord;
    }

    public void OnClickClaim()
    {
        ManagerBase<GiftManager>.Instance.ConfirmClaim(m_currentGiftData);
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
