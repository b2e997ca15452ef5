/*
 * Lost-connection pop-up: Open and Close only toggle the object, Close always reports success, and
 * confirming plays the cancel sound and asks StageManagerUI to close the pop-up.
 */
using UnityEngine;

public class NoInternetPopUp : PopUpBase 
{
    public CommonButton m_confirmButton;

	public override void Init()
	{
		m_confirmButton.Init ();
		gameObject.SetActive (false);
	}

	public override void Open ()
	{
		gameObject.SetActive (true);
	}

	public override void Focus ()
	{
		
	}

	public override bool Close ()
	{
		gameObject.SetActive (false);
		return true;
	}

	public void OnClickConfirm()
	{
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);
        ManagerBase<StageManagerUI>.Instance.ClosePopUp ();
	}
}
