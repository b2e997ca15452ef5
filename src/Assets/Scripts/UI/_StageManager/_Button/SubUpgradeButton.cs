/*
 * Sub-upgrade button view. It swaps its background between an enabled and a disabled sprite, shows
 * a price through an IconText, and switches between two level-text layouts.
 */
using UnityEngine;

public class SubUpgradeButton : ButtonBase
{
    public tk2dBaseSprite m_bgSprite;
    public tk2dSpriteData m_bgEnableSpriteData;
    public tk2dSpriteData m_bgDisableSpriteData;

    public IconText m_iconText;

    public tk2dTextMesh m_maxTxt;

    public tk2dTextMesh m_maxLvlCountTxt;

    public tk2dTextMesh m_fixLvlCountTxt;

    public override void Init()
    {
        base.Init();
    }

    public void EnableButton(bool flag)
    {
        if (flag)
        {
            // Only the background sprite changes, using the sprite name stored in the assigned
            // sprite data.
            m_bgSprite.SetSprite(m_bgEnableSpriteData.SpriteName);
        }
        else
        {
            m_bgSprite.SetSprite(m_bgDisableSpriteData.SpriteName);
        }
    }

    public void SetPriceText(string text)
    {
        m_iconText.SetText(text, true, false);
    }

    /// <summary>
    /// The max layout shows the MAX label with its count and hides the fixed count; SetFixLevelText
    /// does the reverse, so only one layout is visible at a time.
    /// </summary>
    public void SetAsMaxLevelText(string text)
    {
        m_maxTxt.gameObject.SetActive(true);
        m_maxLvlCountTxt.gameObject.SetActive(true);
        m_fixLvlCountTxt.gameObject.SetActive(false);
        m_maxLvlCountTxt.text = text;
    }

    public void SetFixLevelText(string text)
    {
        m_maxTxt.gameObject.SetActive(false);
        m_maxLvlCountTxt.gameObject.SetActive(false);
        m_fixLvlCountTxt.gameObject.SetActive(true);
        m_fixLvlCountTxt.text = text;
    }
}
