/*
 * Account-sync popup: Init prepares its button and hides the popup, Open and Close toggle its
 * GameObject, and the button leads to the settings screen.
 */
using UnityEngine;
using System.Collections;

public class AccSyncNeededPopUp : PopUpBase {
	public ButtonBase m_goSyncButton;
	
	public override void Init() {
		m_goSyncButton.Init();
		gameObject.SetActive(false);
	}

	
	public override void Open() {
		gameObject.SetActive(true);
	}

	public override void Focus() {
	}

	public override bool Close() {
		gameObject.SetActive(false);
		return true;
	}

	public void OnClickGoSync() {
		// Closes the current popup first, then opens the pause menu's settings panel in stacked
		// style.
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
		ManagerBase<StageManagerUI>.Instance.DisplayPauseMenuPopUp(PausePanelType.SETTINGS, StageManagerUI.POP_STYLE.Stack);
	}

}
