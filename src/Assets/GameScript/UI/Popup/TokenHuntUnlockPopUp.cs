/*
 * Popup that shows two localized description lines and, on OK, opens the pause menu's settings
 * panel.
 */
using UnityEngine;

public class TokenHuntUnlockPopUp : PopUpBase
{
    public tk2dTextMesh m_descTxt1;
    public tk2dTextMesh m_descTxt2;
    public ButtonBase m_okButton;

    public override void Init ()
	{
        // The button is initialized here, before the object is deactivated, so it is ready on the
        // first Open.
        m_okButton.Init();
        this.gameObject.SetActive (false);
	}

    /******************
     * override the open
     ******************/
    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        this.gameObject.SetActive(true);

        var facebookLikeHttpUrl = string.Empty;
        var twitterFollowHttp = Language.Get("ui_popup_followus_facebook", "Game");
        facebookLikeHttpUrl = Language.Get("ui_popup_googleplay_title", "Game");

        // The Guild template's first placeholder gets the ui_popup_googleplay_title string and the
        // second gets ui_popup_followus_facebook, both from the Game table; each line starts with
        // a dash.
        m_descTxt1.text = "-" + string.Format(Language.Get("ui_popup_guildunlock_desc1", "Guild"), facebookLikeHttpUrl, twitterFollowHttp);
        m_descTxt2.text = "-" + Language.Get("ui_popup_guildunlock_desc2", "Guild");
    }

    /******************
     * override the focus
     ******************/
    public override void Focus()
    {
 
    }

    /******************
     * override the close
     ******************/
    public override bool Close()
    {
        this.gameObject.SetActive(false);
        return true;
    }

    #region OnClick Events

    public void OnClickOk()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayPauseMenuPopUp(PausePanelType.SETTINGS, StageManagerUI.POP_STYLE.Switch);

    }
    #endregion
}
