/*
 * Button built from parallel arrays: each sprite in m_sprites takes the enabled or disabled sprite
 * at the same index, and texts are addressed by index.
 */
using UnityEngine;

public class CommonButton : ButtonBase
{
    /// <summary>
    /// Must be at least as long as m_sprites, since the loops index this by sprite index.
    /// </summary>
    public tk2dSpriteData[] m_enableSprites;
    public tk2dSpriteData[] m_disableSprites;
    public tk2dBaseSprite[] m_sprites;
    public tk2dTextMesh[] m_texts;

    /// <summary>
    /// A call with one argument resolves to this overload, which never touches the collider. The
    /// optional default in the second overload is therefore reached only when affectCollider is
    /// passed.
    /// </summary>
    public void EnableButton(bool flag)
    {
        if (flag)
        {
            for (int i = 0; i < m_sprites.Length; i++)
            {
                m_sprites[i].SetSprite(m_enableSprites[i].SpriteName);
            }
        }
        else
        {
            for (int i = 0; i < m_sprites.Length; i++)
            {
                m_sprites[i].SetSprite(m_disableSprites[i].SpriteName);
            }
        }
    }

    public void EnableButton(bool flag, bool affectCollider = false)
    {
        if (affectCollider)
        {
            m_boxCollider.enabled = flag;
        }

        if (flag)
        {
            for (int i = 0; i < m_sprites.Length; i++)
            {
                m_sprites[i].SetSprite(m_enableSprites[i].SpriteName);
            }
        }
        else
        {
            for (int i = 0; i < m_sprites.Length; i++)
            {
                m_sprites[i].SetSprite(m_disableSprites[i].SpriteName);
            }
        }
    }

    /// <summary>
    /// An index past the end of m_texts is ignored without error.
    /// </summary>
    public void SetText(string text, int index = 0)
    {
        if (index < m_texts.Length)
        {
            m_texts[index].text = text;
        }

    }

    public void SetActiveText(bool isActive, int index)
    {
        if (index < m_texts.Length)
        {
            m_texts[index].gameObject.SetActive(isActive);
        }
    }
}
