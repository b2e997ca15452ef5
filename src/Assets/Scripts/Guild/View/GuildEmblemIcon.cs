using UnityEngine;

public class GuildEmblemIcon : MonoBehaviour
{
    public tk2dSprite m_iconSprite;
    public tk2dSprite m_frameSprite;

    // emblem data: [0] icon, [1] frame, [2] icon colour, [3] frame colour
    public void Init(int[] emblemData)
    {
        Init(emblemData[0], emblemData[1], emblemData[2], emblemData[3]);
    }

    public void Init(int iconId, int frameId, int iconColorId, int frameColorId)
    {
        m_iconSprite.SetSprite(GuildSettings.Instance.GetIconSprite(iconId));
        m_iconSprite.color = GuildSettings.Instance.GetIconColor(iconColorId);
        m_frameSprite.SetSprite(GuildSettings.Instance.GetFrameSprite(frameId));
        m_frameSprite.color = GuildSettings.Instance.GetFrameColor(frameColorId);
    }
}
