/*
 * One row in a talent list that shows a talent's icon, name and description. Locking shows an
 * overlay. Selecting recolors the background and name and shows a highlight. A click hands the row
 * to AbilityDetailUI, which decides the selection.
 */
using UnityEngine;

public class TalentItemUI : MonoBehaviour
{
	public Color m_selectedBgColor;
	public Color m_unselectedBgColor;

	public AbilityDetailUI m_abilityDetailUI;

	public tk2dSprite m_iconSprite;
	public tk2dBaseSprite m_bgSprite;

	public tk2dTextMesh m_talentNameTxt;
	public tk2dTextMesh m_descriptionTxt;

	public GameObject m_overlay;
	public GameObject m_highlight;

	public bool IsLocked
	{
		get{ return m_isLocked; }
		set
		{
			m_isLocked = value;
			m_overlay.SetActive(m_isLocked);
		}
	}

	public bool IsSelected
	{
		get{ return m_isSelected; }
		set
		{
			// The field must be set before SetColorState, because the highlight reads m_isSelected
			// while the colors use the argument.
			m_isSelected = value;
			SetColorState(value);
		}
	}

	private bool m_isLocked;
	private bool m_isSelected;

	public PowerUpSettings.TalentData m_data;

	public void Init()
	{
		// Rows start unselected, which applies the unselected colors and hides the highlight.
		IsSelected = false;
	}

	public void UpdateInformation(PowerUpSettings.TalentData data)
	{
		m_data = data;

		//icon 설정
		m_iconSprite.SetSprite(data.m_iconSprite.SpriteName);

		//name 설정
		m_talentNameTxt.text = data.Name;

		//description 설정
		m_descriptionTxt.text = data.Description;
	}

	/// <summary>
	/// Selection is not changed here; the detail UI receives the row and sets the selection.
	/// </summary>
	public void OnClick()
	{
		m_abilityDetailUI.SelectedItem( this );
	}

	/// <summary>
	/// Called directly with a value other than m_isSelected, the colors follow the argument while
	/// the highlight follows the stored flag.
	/// </summary>
	public void SetColorState(bool selected)
	{
		if(selected)
		{
			m_bgSprite.color = m_selectedBgColor;
			m_talentNameTxt.color = FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen);
		}
		else
		{
			m_bgSprite.color = m_unselectedBgColor;
			m_talentNameTxt.color = FontColorManager.GetColor(FONT_COLOR_TYPE.StatYellow);
		}

		m_highlight.SetActive(m_isSelected);
	}
}
