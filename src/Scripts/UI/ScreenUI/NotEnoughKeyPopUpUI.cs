/*
 * A pop-up that starts hidden after Init, plays a sound whenever it opens or closes, and on
 * confirm asks the stage UI manager to close the pop-up.
 */
using UnityEngine;

public class NotEnoughKeyPopUpUI : PopUpBase {

	public CommonButton m_confirmButton;

	public override void Init()
	{
		m_confirmButton.Init ();
		// Stays hidden until Open is called.
		gameObject.SetActive(false);
	}

	public override void Open ()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive(true);
	}

	public override void Focus()
	{

	}
		
	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		gameObject.SetActive(false);
		return true;
    }

	public void OnClickConfirm()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp ();
	}
}
