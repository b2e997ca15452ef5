/*
 * Shows a guild material tile with its icon and the quantity the player owns. The count is read
 * from GuildManager by material id in PopulateInfo and again in OnUpdate. A tap opens that
 * material's detail popup.
 */
using UnityEngine;

public class ShopMaterialItemUI : MonoBehaviour
{
    public tk2dSprite m_icon;
    public tk2dTextMesh m_ownedTxt;
    public ButtonBase m_buttonBase;

    private MaterialData m_data;

    public void Init(MaterialData data)
    {
        m_data = data;

        m_buttonBase.Init();

        PopulateInfo();
    }

    void PopulateInfo()
    {
        m_icon.SetSprite(m_data.m_spriteData.SpriteName);

        // Only the material id is kept, so each refresh reads the current inventory and never
        // relies on a cached quantity.
        GuildMaterial matData = ManagerBase<GuildManager>.Instance.GetMaterial(m_data.m_id);

        m_ownedTxt.text = matData.m_quantity.ToString();
    }

    public void OnUpdate()
    {
        GuildMaterial matData = ManagerBase<GuildManager>.Instance.GetMaterial(m_data.m_id);

        m_ownedTxt.text = matData.m_quantity.ToString();

    }

    #region Callback
    public void OnClickItemUI()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayGuildMaterialDetailPopUp(m_data, StageManagerUI.POP_STYLE.Stack);
    }
    #endregion
}
