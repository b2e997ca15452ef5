/*
 * Intro popup that plays sounds and toggles its object; pressing OK hands closing to
 * StageManagerUI.
 */
using UnityEngine;

public class TapperFairyIntroPopUp : PopUpBase
{
	public ButtonBase m_okButton;

	public override void Init()
	{
		m_okButton.Init();

		gameObject.SetActive(false);
	}

	public override void Open()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		gameObject.SetActive(true);
	}

	public override void Focus(){}

	public override bool Close()
	{
		gameObject.SetActive(false);

		return true;
	}

	public void OnClickOk()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		// StageManagerUI decides the closing, which presumably reaches this popup's Close.
		StageManagerUI.Instance.ClosePopUp();
	}
}
