/*
 * Settings panel of the pause menu. It binds two tk2d scrollbars to the audio manager's music and
 * effects volumes, shows the player's name, cloud user ID and build version, and runs account
 * sign-in and linking through the cloud save manager. Init wires the buttons and slider events
 * once. OpenPanel refreshes the labels and subscribes to the player manager's rename event, and
 * ClosePanel removes that subscription again. Each sign-in button saves the game and raises a
 * request blocker; the login or link callbacks lower it, report errors and call UpdateSyncButtons,
 * which decides per platform which provider buttons appear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PauseSettingUIPanel : PauseMenuPanelUI
{
    public UnityEngine.UI.Text m_nameText;
	public tk2dTextMesh m_idText;
    public tk2dTextMesh m_versionText;

    [Header("Sync Button")]
    public ButtonBase m_siwaLoginButton;
    public ButtonBase m_gameCenterLoginButton;
    public ButtonBase m_googlePlayLoginButton;
    public ButtonBase m_facebookLoginButton;

    [Header("Connected Objects")]
    public GameObject m_siwaButton;
    public GameObject m_gameCenterButton;
    public GameObject m_googlePlayButton;
    public GameObject m_facebookButton;

    [Header("Rename")]
    public ButtonBase m_renameButton;
    public ButtonBase m_copyButton;

    [Header("SFX & BGM")]
    public tk2dUIScrollbar m_bgmVolumeSlider;
    public tk2dUIScrollbar m_sfxVolumeSlider;

    public NameInputUI nameInputUI;

    public override void Init(PauseMenuUI _pauseUI)
    {
        base.Init(_pauseUI);

		m_titleTxt.text = Language.Get ("ui_popup_settings_title");

        m_siwaLoginButton.Init();
        m_gameCenterLoginButton.Init();
        m_googlePlayLoginButton.Init();
        m_facebookLoginButton.Init();
        m_renameButton.Init();
        m_copyButton.Init();

        // Slider values are set before the scroll handlers below are attached, so writing them
        // here cannot reach the volume setters in this class.
        UpdateSlider ();
        m_bgmVolumeSlider.OnScroll += BgmVolumeSliderChanged;
        m_sfxVolumeSlider.OnScroll += SfxVolumeSliderChanged;
        // Volumes change live on every scroll step, but settings are saved only when the thumb or
        // the bar of either slider is released, so a whole drag writes the setting once.
        m_bgmVolumeSlider.thumbBtn.OnRelease += SliderReleased;
        m_bgmVolumeSlider.barUIItem.OnRelease += SliderReleased;
        m_sfxVolumeSlider.thumbBtn.OnRelease += SliderReleased;
        m_sfxVolumeSlider.barUIItem.OnRelease += SliderReleased;

        UpdateVersionText();
        UpdateUserName();
        UpdateUserID();
        UpdateSyncButtons();

        nameInputUI.Init();
    }

    private void BgmVolumeSliderChanged(tk2dUIScrollbar slider) {
        AudioManager.Instance.SetBGMVolume (slider.Value);
    }

    private void SfxVolumeSliderChanged(tk2dUIScrollbar slider) {
        AudioManager.Instance.SetSFXVolume (slider.Value);
    }

    private void SliderReleased() {
        AudioManager.Instance.SaveSetting ();
    }

    private void UpdateSlider() {
        m_bgmVolumeSlider.Value = AudioManager.Instance.m_masterBgmVolume;
        m_sfxVolumeSlider.Value = AudioManager.Instance.m_masterSfxVolume;
    }

    public override void OpenPanel ()
    {
        base.OpenPanel ();

        // Keeps the shown name in step with renames made while the panel is open; ClosePanel
        // removes this handler when the panel itself closes.
        PlayerManager.Instance.m_renamePlayer += UpdateUserName;

        UpdateUserID();
        UpdateUserName();
        UpdateSyncButtons();
    }

    public override void ClosePanel ()
    {
        // While the name input popup is showing, a close request only dismisses that popup, and
        // the settings panel stays open with its rename subscription in place.
        if (nameInputUI.gameObject.activeInHierarchy) {
            AudioManager.Instance.PlaySFX (AudioDefination.ICON_CLOSE);
            nameInputUI.Close ();
        } else {
            base.ClosePanel ();

            PlayerManager.Instance.m_renamePlayer -= UpdateUserName;
        }
    }

    public void OnClickSiwa() {
        // The game is saved before any sign-in request is sent. The blocker raised next is lowered
        // by LoginCompleteCallback or LinkCompleteCallback.
        SaveSystem.SaveGame (false);
        StageManagerUI.Instance.DisplayRequestBlockerUI(true, Language.Get("ui_text_syncing"));

        // A player with no account logs in with SIWA; a player already logged in some other way
        // gets SIWA linked to that account instead.
        if (!CloudSaveManager.Instance.IsUserSiwaLinked)
        {
            if (!CloudSaveManager.Instance.IsUserLoggedIn)
            {
                CloudSaveManager.Instance.LoginWithSiwa(LoginCompleteCallback);
            }
            else
            {
                CloudSaveManager.Instance.LinkWithSiwa(LinkCompleteCallback);
            }
        }
    }

    public void OnClickGameService() {
        SaveSystem.SaveGame (false);
        StageManagerUI.Instance.DisplayRequestBlockerUI(true, Language.Get("ui_text_syncing"));

        if (!CloudSaveManager.Instance.IsUserGameServiceLinked)
        {
            if (!CloudSaveManager.Instance.IsUserLoggedIn)
            {
                CloudSaveManager.Instance.LoginWithGameService(LoginCompleteCallback);
            }
            else
            {
                CloudSaveManager.Instance.LinkWithGameService(LinkCompleteCallback);
            }
        }
        else
        {
            // Already linked: the account the game service is signed into now is compared with the
            // linked ID. On a match, the panel fills an empty CloudSaveID with the username,
            // refreshes the buttons and lowers the blocker.
            if (GameAgent.Instance.isLogined()) {
                if (GameAgent.Instance.getAccountId() == CloudSaveManager.Instance.UserGameServiceId) {
                    if (string.IsNullOrEmpty (CloudSaveManager.Instance.CloudSaveID)) {
                        CloudSaveManager.Instance.CloudSaveID = CloudSaveManager.Instance.Username;
                    }
                    UpdateSyncButtons ();
                    StageManagerUI.Instance.DisplayRequestBlockerUI(false, Language.Get("ui_text_syncing"));
                } else {
                    // A different game service account is signed in on the device. Cloud saving is
                    // switched off and the user is logged out. After a successful logout, local
                    // saving is disabled and local data cleared, then the game service login runs
                    // and a restart is prompted whatever its result.
                    CloudSaveManager.Instance.IsCloudSaveEnabled = false;
                    CloudSaveManager.Instance.Logout ((CloudSaveManager.CloudResult logoutResult) => {
                        if (logoutResult == CloudSaveManager.CloudResult.SUCCESS) {
                            SaveSystem.IsSaveEnabled = false;
                            SaveSystem.ClearSaveData ();

                            CloudSaveManager.Instance.LoginWithGameService (loginResult => {
                                StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
                                StageManagerUI.Instance.DisplayRestartPromptUI ();
                            });
                        } else if (logoutResult == CloudSaveManager.CloudResult.NO_INTERNET) {
                            StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
                            StageManagerUI.Instance.DisplayNoInternetPopUp (StageManagerUI.POP_STYLE.Stack);
                        } else {
                            StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
                            StageManagerUI.Instance.DisplayErrorPopUp ((int)logoutResult, StageManagerUI.POP_STYLE.Stack);
                        }
                    });
                }
            } else {
                // The game service is not signed in on the device, so the link request is sent
                // again and LinkCompleteCallback handles the result.
                CloudSaveManager.Instance.LinkWithGameService(LinkCompleteCallback);
            }
        }
    }
    public void OnClickFacebook() {
        SaveSystem.SaveGame (false);

        // Here the blocker is raised only when a request is actually sent, so tapping while
        // already linked does nothing beyond the save.
        if (!CloudSaveManager.Instance.IsUserLoggedIn)
        {
            StageManagerUI.Instance.DisplayRequestBlockerUI(true, Language.Get("ui_text_syncing"));
            CloudSaveManager.Instance.LoginWithFacebook(LoginCompleteCallback);
        }
        else if (!CloudSaveManager.Instance.IsUserFacebookLinked)
        {
            StageManagerUI.Instance.DisplayRequestBlockerUI(true, Language.Get("ui_text_syncing"));
            CloudSaveManager.Instance.LinkWithFacebook(LinkCompleteCallback);
        }
    }

    public void RenamePlayer() {

        AudioManager.Instance.PlaySFX (AudioDefination.ICON_OPEN);
        nameInputUI.Open ();
    }

    public void CopyPlayerID() {
        if(CloudSaveManager.Instance.IsUserLoggedIn)
        {
            // Copies the cloud user ID; with no login the clipboard is set to an empty string.
            UniPasteBoard.SetClipBoardString(CloudSaveManager.Instance.UserId);
        }
        else
        {
            UniPasteBoard.SetClipBoardString(string.Empty);
        }
    }

    public void AdjustSFX() {

    }

    public void AdjustMusic() {

    }

   public  void UpdateUserName() {
        m_nameText.text = PlayerManager.Instance.m_name;
    }

    void UpdateUserID()
    {
        if(CloudSaveManager.Instance.IsUserLoggedIn)
        {
            // The localized format takes the ID as its only argument, and "-" fills it when the
            // player is not logged in.
            m_idText.SetText(string.Format(Language.Get("ui_textformat_userid"), CloudSaveManager.Instance.UserId));
        }
        else
        {
            m_idText.SetText(string.Format(Language.Get("ui_textformat_userid"), "-"));
        }
    }

    void UpdateVersionText()
    {
        m_versionText.SetText("Version " + UnityEngine.Application.version);
    }

    void LoginCompleteCallback(CloudSaveManager.CloudResult result)
    {
        StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);

        // REQUIRE_RESTART counts as a successful login: the labels refresh and cloud save is
        // enabled in both cases, and the restart prompt is added on top.
        if(result == CloudSaveManager.CloudResult.SUCCESS || result == CloudSaveManager.CloudResult.REQUIRE_RESTART) {
			UpdateUserID();
            UpdateSyncButtons();
            CloudSaveManager.Instance.IsCloudSaveEnabled = true;

			if (result == CloudSaveManager.CloudResult.REQUIRE_RESTART) {
                StageManagerUI.Instance.DisplayRestartPromptUI();
			}

        } else if (result == CloudSaveManager.CloudResult.NO_INTERNET) {
            StageManagerUI.Instance.DisplayNoInternetPopUp (StageManagerUI.POP_STYLE.Stack);
        } else {
            StageManagerUI.Instance.DisplayErrorPopUp ((int)result, StageManagerUI.POP_STYLE.Stack);
        }
    }

    void LinkCompleteCallback(CloudSaveManager.CloudResult linkResult)
    {
        // The blocker is lowered first for every result, before the outcome is shown.
        StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);

        Debug.Log("LINK RESULT: " + linkResult);

        if(linkResult == CloudSaveManager.CloudResult.SUCCESS)
        {
            UpdateUserID();
            UpdateSyncButtons();
        }
        else if (linkResult == CloudSaveManager.CloudResult.REQUIRE_RESTART)
        {
            // A link that needs a restart only shows the prompt; the ID label and buttons are not
            // refreshed on this path.
            StageManagerUI.Instance.DisplayRestartPromptUI();
        }
        else if (linkResult == CloudSaveManager.CloudResult.ACCOUNT_ALREADY_LINKED) {
            // An account already tied to another user gets localized title and description text
            // rather than a numeric error code.
            StageManagerUI.Instance.DisplayErrorPopUp (Language.Get ("ui_popup_loginexisterror_title"), Language.Get ("ui_popup_loginexisterror_desc"), StageManagerUI.POP_STYLE.Stack);
        }
        else if (linkResult == CloudSaveManager.CloudResult.NO_INTERNET)
        {
            StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
            StageManagerUI.Instance.DisplayNoInternetPopUp(StageManagerUI.POP_STYLE.Stack);
        }
        else
        {
            StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
            // Any other failure passes the result's numeric value to the error popup.
            StageManagerUI.Instance.DisplayErrorPopUp((int)linkResult, StageManagerUI.POP_STYLE.Stack);
        }
    }

    void UpdateSyncButtons()
    {
        // Each provider has a login button, shown while not linked, and a connected marker, shown
        // once linked, so only one of the pair is active for a provider in use.
        if(GameSystem.m_currPlatform == GameSystem.PLATFORM.iOS)
        {
            m_googlePlayLoginButton.gameObject.SetActive(false);
            m_googlePlayButton.SetActive(false);

            // On iOS the SIWA pair replaces the Game Center pair when SiwaAgent reports support;
            // otherwise Game Center is used and both SIWA objects are hidden.
            if (SiwaAgent.Instance.isSupported ()) {
                m_gameCenterLoginButton.gameObject.SetActive (false);
                m_gameCenterButton.SetActive (false);

                m_siwaLoginButton.gameObject.SetActive (!CloudSaveManager.Instance.IsUserSiwaLinked);
                m_siwaButton.SetActive (CloudSaveManager.Instance.IsUserSiwaLinked);
            } else {
                m_siwaLoginButton.gameObject.SetActive (false);
                m_siwaButton.SetActive (false);

                m_gameCenterLoginButton.gameObject.SetActive(!CloudSaveManager.Instance.IsUserGameCenterLinked);
                m_gameCenterButton.SetActive(CloudSaveManager.Instance.IsUserGameCenterLinked);
            }
        }
        else if(GameSystem.m_currPlatform == GameSystem.PLATFORM.Android)
        {
            // Android shows only the Google Play pair. On any other platform the platform buttons
            // keep whatever state they already had.
            m_siwaLoginButton.gameObject.SetActive(false);
            m_siwaButton.SetActive(false);

            m_gameCenterLoginButton.gameObject.SetActive(false);
            m_gameCenterButton.SetActive(false);
            
            m_googlePlayLoginButton.gameObject.SetActive(!CloudSaveManager.Instance.IsUserGooglePlayLinked);
            m_googlePlayButton.SetActive(CloudSaveManager.Instance.IsUserGooglePlayLinked);
        }

        // The Facebook pair is updated on every platform and on each call.
        m_facebookLoginButton.gameObject.SetActive(!CloudSaveManager.Instance.IsUserFacebookLinked);
        m_facebookButton.SetActive(CloudSaveManager.Instance.IsUserFacebookLinked);
    }
}
