/*
 * Tab button whose sprite and label tint switch between inspector-set enable and disable color
 * pairs; only colors change here, and the label text is set separately.
 */
using UnityEngine;

public class TabButton : ButtonBase
{
	public Color m_spriteEnableColor;
	public Color m_spriteDisableColor;
	public Color m_textEnableColor;
	public Color m_textDisableColor;

	public tk2dBaseSprite m_sprite;
	public tk2dTextMesh m_text;

	public void EnableButton(bool flag)
	{
		if(flag)
		{
			m_sprite.color = m_spriteEnableColor;
			m_text.color = m_textEnableColor;
		}
		else
		{
			m_sprite.color = m_spriteDisableColor;
			m_text.color = m_textDisableColor;
		}
	}

	public void SetText(string text)
	{
		m_text.text = text; 
	}
}
