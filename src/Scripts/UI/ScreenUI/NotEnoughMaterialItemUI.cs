/*
 * Shows one material requirement as "have/cost" from GuildManager's stock. The text is red when
 * short and white otherwise. Have 3 and cost 5 give a red "3/5". A click opens the material's
 * detail pop-up as a stacked pop-up.
 */
using UnityEngine;
using System.Collections;

public class NotEnoughMaterialItemUI : MonoBehaviour 
{
	public tk2dSprite m_icon;
	public tk2dTextMesh m_displayTxt;
	public ButtonBase m_buttonBase;

	MaterialData m_data;

	public void Init(MaterialData data, int cost)
	{
		gameObject.SetActive (true);
		m_data = data;

		m_buttonBase.Init ();

		m_icon.SetSprite (m_data.m_spriteData.SpriteName);

		int have = (int)ManagerBase<GuildManager>.Instance.GetMaterial (m_data.m_id).m_quantity;

        m_displayTxt.text = string.Format("{0}/{1}", have.ToString(), cost.ToString());

		if (have < cost) {
			SetCostTextColor (Color.red);
		} else {
			SetCostTextColor (Color.white);
		}
	}

	void SetCostTextColor(Color color)
	{
		m_displayTxt.color = color;
	}

	public void OnClickUpgrade()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayGuildMaterialDetailPopUp (m_data, StageManagerUI.POP_STYLE.Stack);
	}
}
