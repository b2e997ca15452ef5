using UnityEngine;

public class GuildEmblemIcon : MonoBehaviour
{
    public tk2dSprite m_iconSprite;
    public tk2dSprite m_frameSprite;

    // emblem data: [0] icon, [1] frame, [2] icon colour, [3] frame colour (ids from 1); all 0 is no emblem, as an empty ranking row has
    public void Init(int[] emblemData)
    {
        gameObject.SetActive(emblemData[0] > 0);
        if (emblemData[0] > 0)
        {
            Init(emblemData[0], emblemData[1], emblemData[2], emblemData[3]);
        }
    }

    public void Init(int iconId, int frameId, int iconColorId, int frameColorId)
    {
        m_iconSprite.SetSprite(GuildSettings.Instance.GetIconSprite(iconId));
        m_iconSprite.color = GuildSettings.Instance.GetIconColor(iconColorId);
        m_frameSprite.SetSprite(GuildSettings.Instance.GetFrameSprite(frameId));
        m_frameSprite.color = GuildSettings.Instance.GetFrameColor(frameColorId);
    }
}
