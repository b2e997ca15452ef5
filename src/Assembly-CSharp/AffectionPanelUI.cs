/*
 * Shows a guild member's level and an experience bar. Awake records the bar's authored full width.
 * SetData stores the member and redraws the panel, scaling the bar by the member's progress ratio,
 * or filling it in the max-level colour with the "max" text.
 */
using UnityEngine;

public class AffectionPanelUI : MonoBehaviour
{
    public Color m_defaultFillColor;
    public Color m_maxLevelFillColor;
    public tk2dTextMesh m_levelTxt;
    public tk2dSlicedSprite m_expFillBarSprite;
    public tk2dTextMesh m_expGainedTxt;
    public bool m_displayLevelNumberOnly;
    private float m_fillbarMax;
    private GuildMember m_member;

    private void Awake()
    {
        // Captured once, before any resize, so every SetDimensionX call scales from the full
        // width. For example, width 200 with a ratio of 0.25 gives 50.
        m_fillbarMax = m_expFillBarSprite.dimensions.x;
    }

    public void SetData(GuildMember member)
    {
        m_member = member;
        PopulateInfo();
    }

    private void PopulateInfo()
    {
        if (m_displayLevelNumberOnly)
        {
            m_levelTxt.text = m_member.m_level.ToString();         
        }
        else
        {
            m_levelTxt.text = string.Format(Language.Get("speed_level_format", "Guild"), m_member.m_level);
        }

        if (m_member.IsMaxLevel)
        {
            m_expFillBarSprite.SetDimensionX(m_fillbarMax);
            m_expFillBarSprite.color = m_maxLevelFillColor;
            m_expGainedTxt.text = Language.Get("ui_text_max", "Game");
        }
        else
        {
            m_expFillBarSprite.SetDimensionX(m_member.CurrExpToNextRatio * m_fillbarMax);
            m_expFillBarSprite.color = m_defaultFillColor;
            m_expGainedTxt.text = m_member.ExpTxtFormat;
        }
    }
}
