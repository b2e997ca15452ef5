/*
 * One material in an event shop, showing how many more can be bought. Init stores the bought-count
 * record and a buy callback, and UpdateItem derives the remaining stock. A click hands the record
 * to the callback, which does the buying.
 */
using UnityEngine;

public class EventMaterialItemUI : MonoBehaviour
{
    public tk2dSprite m_icon;
    public IconText m_priceIconTxt;
    public tk2dTextMesh m_leftTxt;
    public GameObject m_soldOutGO;
    public ButtonBase m_buttonBase;

    private EventMaterialBought m_material;
    private Callback<EventMaterialBought> m_onClickBuy;

    public void Init(EventMaterialBought material, int price, Callback<EventMaterialBought> buyCallback)
    {
        m_material = material;
        m_onClickBuy = buyCallback;

        m_buttonBase.Init();
        m_icon.SetSprite(m_material.m_matData.m_spriteData.SpriteName);
        m_priceIconTxt.SetText(price.ToString(), true, false);
    }

    // Shows how many of this material the event shop still sells, by its rarity's stock
    public void UpdateItem(int maxEpic, int maxRare, int maxNormal)
    {
        // Any rarity other than Epic or Rare uses the normal limit.
        int max = maxNormal;
        if (m_material.m_matData.m_rarity == MaterialData.RARITY.Epic)
        {
            max = maxEpic;
        }
        else if (m_material.m_matData.m_rarity == MaterialData.RARITY.Rare)
        {
            max = maxRare;
        }

        // Clamped at zero: a Rare limit of 5 with 2 bought leaves 3, while 7 bought leaves 0 and
        // shows sold out.
        int left = Mathf.Max(0, max - m_material.m_bought);
        m_leftTxt.text = string.Format(Language.Get("ui_textformat_left", "Game"), left);
        m_soldOutGO.SetActive(left == 0);
        m_priceIconTxt.gameObject.SetActive(left > 0);
    }

    public void OnClickItemUI()
    {
        if (m_onClickBuy != null)
        {
            m_onClickBuy(m_material);
        }
    }
}
