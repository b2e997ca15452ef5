/*
 * Button that shows one random skill's icon and the stat description for a given tier.
 */
using UnityEngine;

public class RandomSkillButtonUI : ButtonBase
{
    [HideInInspector]
    public PlayerRandomSkillData m_data;

    public tk2dSprite m_iconSprite;
    public tk2dSlicedSprite m_tabBtnSprite;
    public tk2dTextMesh m_descriptionTxt;

    private int m_tierLevel;
    private Stat m_statInfo;

    public override void Init()
    {
        base.Init();
        float px = MainCameraSystem.PixelPerMeter;
        float w = m_tabBtnSprite.dimensions.x / px;
        float h = m_tabBtnSprite.dimensions.y / px;

        // The collider extends right and down from the origin. For example, a 200 by 80 pixel
        // sprite at 100 pixels per meter gives a 2 by 0.8 box centred at (1, -0.4).
        SetBoxColliderCenter(w * 0.5f, -h * 0.5f);
        SetBoxColliderSize(w, h);
    }

    public void Init(int id, int tierLevel)
    {
        PlayerRandomSkillData data = CreatureSettings.Instance.GetPlayerRandomSkillData(id);

        m_tierLevel = tierLevel;

        if (data != null)
        {
            m_data = data;
            // tierLevel is 1-based, so tier 1 reads m_tierValues[0]. If the id has no data, the
            // previous m_data and m_statInfo are kept and displayed.
            m_statInfo = new Stat(data.m_bonusStatType, data.m_tierValues[m_tierLevel - 1]);
        }

        UpdateMainContent();
    }

    private void UpdateMainContent()
    {
        m_iconSprite.SetSprite(m_data.m_icon.SpriteName);
        m_descriptionTxt.text = m_statInfo.GetDescription();
    }
}
