/*
 * Shows a token amount and a light-seed amount with a description naming the currency, then runs a
 * one-time callback when closed through its close button. Setup stores both values and fills the
 * description and sprite. Open and Focus redraw the two numbers from those stored values, so Setup
 * must come first or both show zero. Close only hides the popup; it does not run the callback.
 */
using UnityEngine;

public class EventConvertTokenPopUp : PopUpBase
{
    public tk2dTextMesh m_tokenTxt;
    public tk2dTextMesh m_lightSeedTxt;
    public tk2dTextMesh m_descTxt;
    public ButtonBase m_okBtn;
    public tk2dSprite m_tokenSprite;

    private int m_tokenPoint;
    private int m_lightSeed;
    private System.Action m_closeCallback;

    public override void Init()
    {
        m_okBtn.Init();

        // Starts hidden; Open makes it visible.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);

        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);

        return true;
    }

    public void Setup(int tokenPoint, int lightSeed, tk2dSpriteData tokenSpriteData, string currencyName, System.Action closeCallback)
    {
        m_tokenPoint = tokenPoint;
        m_lightSeed = lightSeed;
        m_closeCallback = closeCallback;
        m_descTxt.SetText(string.Format(Language.Get("ui_textformat_converttoken"), currencyName), true);
        m_tokenSprite.SetSprite(tokenSpriteData);
    }

    private void PopulateInfo()
    {
        m_tokenTxt.SetText(m_tokenPoint.ToString(), true);
        m_lightSeedTxt.SetText(m_lightSeed.ToString(), true);
    }

    public void OnClickClose()
    {
        StageManagerUI.Instance.ClosePopUp();

        // Call callback
        if (m_closeCallback != null)
        {
            m_closeCallback();
            // Cleared after the call so a second close does not run it again.
            m_closeCallback = null;
        }
    }
}
