/*
 * A popup that explains how to unlock guilds. Open builds two localized lines, each prefixed with
 * a dash; the first is formatted with two more localized strings. OK closes the popup through
 * StageManagerUI.
 */
using UnityEngine;

public class GuildUnlockPopUp : PopUpBase {
    public tk2dTextMesh m_descTxt1;
    public tk2dTextMesh m_descTxt2;
    public ButtonBase m_okButton;

	public override void Init() {
        m_okButton.Init();
		gameObject.SetActive(false);
	}

	public override void Open() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive(true);
        string alertText = string.Empty;
        string followTxt = Language.Get("ui_popup_followus_facebook", "Game");
        alertText = Language.Get("ui_popup_googleplay_title", "Game");

        // alertText and followTxt fill format arguments 0 and 1 of the first description string.
        m_descTxt1.text = "-" + string.Format(Language.Get("ui_popup_guildunlock_desc1", "Guild"), alertText, followTxt);
        m_descTxt2.text = "-" + Language.Get("ui_popup_guildunlock_desc2", "Guild");
    }

	public override void Focus() {
	}

	public override bool Close() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		gameObject.SetActive(false);
		return true;
	}

	public void OnClickOk() {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
}
