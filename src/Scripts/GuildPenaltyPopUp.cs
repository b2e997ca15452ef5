/*
 * Popup showing how long the guild penalty has left, refreshed once a second while open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildPenaltyPopUp : PopUpBase
{
	public tk2dTextMesh m_timeTxt;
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

		// Activation comes first because Unity cannot start coroutines on an inactive object.
		StartCoroutine(DisplayTimeRoutine());		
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

	public void OnClickOK()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	IEnumerator DisplayTimeRoutine()
	{
		while (true)
		{
			// The text is written before the check, so the final value is shown once the penalty
			// ends; the loop then stops.
			m_timeTxt.text = ManagerBase<GuildManager>.Instance.PenaltyTimeTxtFormat;

			if (!ManagerBase<GuildManager>.Instance.IsPenalized)
				break;

			yield return new WaitForSeconds(1f);
		}
	}
}
