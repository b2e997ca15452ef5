/*
 * Shows the icon and an "x" amount for a material looked up by id in GuildManager. An amount of
 * zero or less leaves the text empty.
 */
using UnityEngine;

public class MaterialPurchaseItemUI : MonoBehaviour
{
    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_amountTxt;

    public void SetMaterial(int id, int amount)
    {
        var data = ManagerBase<GuildManager>.Instance.GetMaterial(id).m_data;

        m_iconSprite.SetSprite(data.m_spriteData.SpriteName);

        if(amount <= 0)
        {
            m_amountTxt.text = string.Empty;
        }
        else
        {
            m_amountTxt.text = $"x{amount}";
        }
    }
}
