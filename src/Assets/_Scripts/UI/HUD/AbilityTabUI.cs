/*
 * Tab button: Init runs the base setup and then fits the collider to the main sprite. Enable(flag)
 * stores the flag and applies either the enabled or the disabled pair of background and text
 * colours.
 */
using UnityEngine;

public class AbilityTabUI : ButtonBase {
	public Color m_bgEnableColor;
	public Color m_bgDisableColor;
	public Color m_fontEnableColor;
	public Color m_fontDisableColor;

	public tk2dSlicedSprite m_mainSprite;
	public tk2dTextMesh m_tabTxt;
	
	private bool m_isEnable = false;

	public override void Init() {
		base.Init();
		FitColliderToSprite(m_mainSprite);
	}

	public void Enable(bool flag) {
		m_isEnable = flag;
		if(flag) {
			m_mainSprite.color = m_bgEnableColor;
			m_tabTxt.color = m_fontEnableColor;
		} else {
			m_mainSprite.color = m_bgDisableColor;
			m_tabTxt.color = m_fontDisableColor;
		}
	}
}
