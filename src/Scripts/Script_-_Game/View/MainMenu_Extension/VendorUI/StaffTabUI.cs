/*
 * Tab button whose collider is sized from its sliced sprite and whose background and text colours
 * switch between enabled and disabled pairs.
 */
using UnityEngine;

public class StaffTabUI : ButtonBase {
    //=========Properties==========
    public Color m_bgEnableColor;
    public Color m_bgDisableColor;
    public Color m_fontEnableColor;
    public Color m_fontDisableColor;

    public tk2dSlicedSprite m_mainSprite;
    public tk2dTextMesh m_tabTxt;



    //==========Methods===========
    public override void Init() {
        base.Init();

        float ppm = MainCameraSystem.PixelPerMeter;
        // Sprite dimensions are in pixels; dividing by pixels per meter gives world units.
        float width = m_mainSprite.dimensions.x / ppm;
        float height = m_mainSprite.dimensions.y / ppm;

        // The centre sits half the width right and half the height down. For example, a 200×80 px
        // sprite at 100 ppm gives a 2×0.8 box centred at (1, −0.4).
        SetBoxColliderCenter(width * 0.5f, -(height * 0.5f));
        SetBoxColliderSize(width, height);

    }

    public void Enable(bool flag) {
        if(flag == true) {
            m_mainSprite.color = m_bgEnableColor;
            m_tabTxt.color = m_fontEnableColor;
        } else {
            m_mainSprite.color = m_bgDisableColor;
            m_tabTxt.color = m_fontDisableColor;
        }
    }
}
