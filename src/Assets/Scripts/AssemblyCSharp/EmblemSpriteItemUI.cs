/*
 * A single icon or frame choice in the guild edit popup. Init shows the sprite for its id, and
 * SetColor tints a separate colour layer so the choice previews a colour. A click passes the id to
 * the popup and asks it to redraw the emblem. Init must run before OnClick, since it stores the
 * popup reference.
 */
using UnityEngine;

public class EmblemSpriteItemUI : MonoBehaviour
{
    public enum TYPE
    {
        Icon,
        Frame
    }

    private GuildEditPopUp m_guildEditUI;
    public tk2dSprite m_iconSprite;
    public tk2dSprite m_colorSprite;
    public TYPE m_type;
    public int m_id;

    public void Init(GuildEditPopUp guildEditUI, int id)
    {
        m_guildEditUI = guildEditUI;
        m_id = id;
        if (m_type == TYPE.Icon)
        {
            m_iconSprite.SetSprite(GuildSettings.Instance.GetIconSprite(id));
        }
        else if (m_type == TYPE.Frame)
        {
            m_iconSprite.SetSprite(GuildSettings.Instance.GetFrameSprite(id));
        }
    }

    /// <summary>
    /// This id is a colour id, separate from m_id, which selects the sprite.
    /// </summary>
    public void SetColor(int id)
    {
        if (m_type == TYPE.Icon)
        {
            m_colorSprite.color = GuildSettings.Instance.GetIconColor(id);
        }
        else if (m_type == TYPE.Frame)
        {
            m_colorSprite.color = GuildSettings.Instance.GetFrameColor(id);
        }
    }

    public void OnClick()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        if (m_type == TYPE.Icon)
            m_guildEditUI.SelectIcon(m_id);
        else if (m_type == TYPE.Frame)
            m_guildEditUI.SelectFrame(m_id);

        m_guildEditUI.UpdateEmblem();
    }
}
