/*
 * Item row made of one sprite and one title text, exposed read-only through Icon and Title. The
 * title-only Setup leaves the sprite unchanged.
 */
using UnityEngine;

public class CommonItemUI : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite m_sprite;

    public tk2dSprite Icon { get { return this.m_sprite; } }

    [SerializeField]
    private tk2dTextMesh m_text;

    public tk2dTextMesh Title { get { return this.m_text; } }

    public void Setup(tk2dSpriteData spriteData, string title)
    {
        this.m_sprite.SetSprite(spriteData);
        this.m_text.SetText(title);
    }

    public void Setup(string title)
    {
        this.m_text.SetText(title);
    }
}
