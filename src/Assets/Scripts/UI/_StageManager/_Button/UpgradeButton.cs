/*
 * An upgrade button with a background that switches between enabled and disabled looks, plus a
 * title, a second line and a price.
 */
using UnityEngine;

public class UpgradeButton : ButtonBase
{
    public tk2dBaseSprite m_bgSprite;
    public tk2dSpriteData m_bgEnableSpriteData;
    public tk2dSpriteData m_bgDisableSpriteData;

    public IconText m_priceTxt;
    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_subTxt;

    [HideInInspector]
    public bool m_isEnable = true;

    /// <summary>
    /// Unless affectCollider is true, only the look and m_isEnable change; the collider, and with
    /// it clicks, stay as they were.
    /// </summary>
    public void EnableButton(bool flag, bool affectCollider = false)
    {
        m_isEnable = flag;

        if (affectCollider)
        {
            m_boxCollider.enabled = flag;
        }

        m_bgSprite.SetSprite(flag ? m_bgEnableSpriteData : m_bgDisableSpriteData);
    }

    // Index 0 is the button's title, 1 its second line
    public void SetText(string text, int index = 0)
    {
        if (index == 0)
        {
            m_titleTxt.text = text;
        }
        else
        {
            m_subTxt.text = text;
        }
    }

    public void SetPriceText(string text)
    {
        // The price text goes through IconText with the fixed flags true and false.
        m_priceTxt.SetText(text, true, false);
    }
}
