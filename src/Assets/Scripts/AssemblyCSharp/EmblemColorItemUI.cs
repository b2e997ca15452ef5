/*
 * A single colour swatch in the guild edit popup. Init stores the popup and id and tints the
 * swatch with the icon or frame colour for that id. A click sends the id to the popup's matching
 * select method, then asks the popup to redraw the emblem.
 */
using UnityEngine;

public class EmblemColorItemUI : MonoBehaviour
{
    public enum TYPE
    {
        Icon,
        Frame
    }

    private GuildEditPopUp m_guildEditUI;
    public TYPE m_type;
    public tk2dSprite m_iconSprite;
    public int m_id;

    public void Init(GuildEditPopUp guildEditUI,int id)
    {
        m_guildEditUI = guildEditUI;
        m_id = id;
        if (m_type == TYPE.Icon)
        {
            m_iconSprite.color = GuildSettings.Instance.GetIconColor(id);
        }
        else if(m_type == TYPE.Frame)
        {
            m_iconSprite.color = GuildSettings.Instance.GetFrameColor(id);
        }
    }

    public void OnClick()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        if (m_type == TYPE.Icon)
            m_guildEditUI.SelectIconColor(m_id);
        else if (m_type == TYPE.Frame)
            m_guildEditUI.SelectFrameColor(m_id);

        m_guildEditUI.UpdateEmblem();
    }
}
