/*
 * Shows one material's icon and its cost. When m_displayStock is set it shows owned/cost, and the
 * text turns red whenever the player owns less than the cost.
 */
using UnityEngine;

public class MaterialCostItemUI : MonoBehaviour
{
    #region Editor Class
    
    public tk2dSprite                       m_icon;
    public tk2dTextMesh                     m_displayTxt;
    public bool                             m_displayStock;

    #endregion

    #region Data

    MaterialData                            m_data;

    #endregion

    #region Unity Callback
    #endregion

    #region Getter
    #endregion

    #region Main Method

    public void Init(MaterialData data, int cost)
    {
        this.gameObject.SetActive(true);

        m_data = data;
        m_icon.SetSprite(m_data.m_spriteData.SpriteName);

        // The stored quantity is cast to int before it is compared and shown.
        int currentAmount = (int)ManagerBase<GuildManager>.Instance.GetMaterial(m_data.m_id).m_quantity;

        if(m_displayStock)
        {
            m_displayTxt.text = $"{currentAmount}/{cost}";
        }
        else
        {
            m_displayTxt.text = cost.ToString();
        }

        // For example, owning 3 against a cost of 5 shows "3/5" (or "5") in red, and owning 5
        // shows it in white.
        if (currentAmount < cost)
        {
            SetCostTextColor(Color.red);
        }
        else
        {
            SetCostTextColor(Color.white);
        }
    }

    void SetCostTextColor(Color color)
    {
        m_displayTxt.color = color;
    }

    #endregion
}
