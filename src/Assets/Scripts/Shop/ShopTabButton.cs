/*
 * A tab button that sizes its collider to its background sprite and swaps that background between
 * the enabled and disabled sprites.
 */
using UnityEngine;

public class ShopTabButton : ButtonBase
{
    public tk2dTextMesh m_titleTxt;
    public tk2dSpriteData m_enableSprite;
    public tk2dSpriteData m_disableSprite;
    public tk2dSlicedSprite m_backgroundSprite;

    public override void Init()
    {
        base.Init();

        // The sprite dimensions are in pixels and are divided by pixels per meter to get world
        // units. For example, 200×50 at 100 gives a 2×0.5 collider centered at (1, -0.25), which
        // covers the area right of and below the pivot.
        float ppu = MainCameraSystem.PixelPerMeter;

        float w = m_backgroundSprite.dimensions.x / ppu;
        float h = m_backgroundSprite.dimensions.y / ppu;

        SetBoxColliderCenter(w * 0.5f, -h * 0.5f);
        SetBoxColliderSize(w, h);
    }

    public void SetText(string text)
    {
        m_titleTxt.text = text;
    }

    public void Enable(bool flag)
    {
        if (flag)
        {
            m_backgroundSprite.SetSprite(m_enableSprite.SpriteName);
        }
        else
        {
            m_backgroundSprite.SetSprite(m_disableSprite.SpriteName);
        }
    }
}
