/*
 * Shows a message popup with one OK button; SetVariables sets the text and an optional callback
 * before it opens.
 */
using UnityEngine;

public class GuildNotifyPopUp : PopUpBase
{
	public tk2dTextMesh m_notifyTxt;
	public ButtonBase m_okBtn;

	Callback m_onClickOk = null;

	public override void Init() 
	{	
		m_okBtn.Init();

		gameObject.SetActive(false);
	}

	public override void Open()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		gameObject.SetActive(true);
	}

	public override void Focus()
	{
	}

	public override bool Close()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

		gameObject.SetActive(false);
		return true;
	}

	public void SetVariables(string txt, Callback callback = null)
	{
		m_notifyTxt.text = txt;
		m_onClickOk = callback;
	}

	/// <summary>
	/// The popup closes before the callback runs, and the callback stays stored until the next
	/// SetVariables.
	/// </summary>
	public void OnClickOk()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();

		if (m_onClickOk != null)
		{
			m_onClickOk();
		}
	}	
}
