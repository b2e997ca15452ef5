/*
 * Tracks which of four social pages the player has opened from the pause menu and grants a
 * one-time gem reward for each. A click opens the page; the first click for a network sets its
 * flag, adds 20 gems, reports analytics and starts a coroutine. That coroutine waits until
 * OnApplicationPause(false) clears _waitForReturn, then plays the reward particles, hides the
 * free-diamond marker and saves. The flags are stored as FollowSaveData JSON under the key
 * "FOLLOW_SAVE". PauseMenuUI reads IsFreeGemAvailable to decide whether to show its free-gem text.
 */
using UnityEngine;

public class PauseFollowUsUIPanel : PauseMenuPanelUI , ISaveGameDataHandler
{
    private const string facebookURL = "https://facebook.example/gamepage/";
    private const string twitterURL = "https://twitter.example/studio";
    private const string instagramURL = "https://instagram.example/studio/";
    private const string youtubeURL = "https://youtube.example/user/studio";
	private const string discordURL = "https://discord.example/invite";

	[Header("Free Text")]
    public GameObject facebookFreeDiamond;
    public GameObject twitterFreeDiamond;
    public GameObject instagramFreeDiamond;
    public GameObject youtubeFreeDiamond;

    [Header("Buttons")]
    public ButtonBase facebookButton;
    public ButtonBase twitterButton;
    public ButtonBase instagramButton;
    public ButtonBase youtubeButton;
	public ButtonBase discordButton;

    private bool _followedFacebook;
    private bool _followedTwitter;
    private bool _followedInstagram;
    private bool _followedYoutube;

    /// <summary>
    /// Shared by every pending reward: a first-time click sets it, and only a resume event clears
    /// it. If two networks are clicked before the app resumes, both waiting coroutines finish on
    /// that same resume.
    /// </summary>
    private bool _waitForReturn = false;

    public override void Init(PauseMenuUI _pauseUI)
    {
        base.Init(_pauseUI);
        // Registering in Init routes the save system's load, default and save calls for this key
        // to this panel. RefreshFollowUI then shows a marker for each network whose flag is still
        // false at this point.
        SaveSystem.RegisterSaveKey("FOLLOW_SAVE", this);
        RefreshFollowUI();

        m_titleTxt.text = Language.Get("ui_popup_followus_title", "Game");

        facebookButton.Init();
        twitterButton.Init();
        instagramButton.Init();
        youtubeButton.Init();
    }
    
    public void OnClickOnFacebook()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        Application.OpenURL(facebookURL);
        // The reward branch runs once per network. Later clicks still play the sound and open the
        // page but grant nothing. The flag is set before the coroutine starts, so a second click
        // made before returning cannot pay out again.
        if (!_followedFacebook)
        {
            _followedFacebook = true;
            _waitForReturn = true;

            // The gems are credited here, at click time. GiveGem, run after the resume, only
            // spawns the particle effect.
            ManagerBase<PlayerManager>.Instance.AddGems(20, false);
            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(
                ResourceFlowType.Source, 
                ResourceCurrency.Diamond, 
                20f, 
                "PlayerReward",
                "FollowUsFB");

            StartCoroutine(WaitForAppResume());
        }
    }

    public void OnClickOnTwitter()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        Application.OpenURL(twitterURL);
        if (!_followedTwitter)
        {
            _followedTwitter = true;
            _waitForReturn = true;

            ManagerBase<PlayerManager>.Instance.AddGems(20, false);
            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(
                ResourceFlowType.Source,
                ResourceCurrency.Diamond,
                20f,
                "PlayerReward",
                "FollowUsTwitter");

            StartCoroutine(WaitForAppResume());
        }
    }

    public void OnClickOnInstagram()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        Application.OpenURL(instagramURL);
        if (!_followedInstagram)
        {
            _followedInstagram = true;
            _waitForReturn = true;

            ManagerBase<PlayerManager>.Instance.AddGems(20, false);
            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(
                ResourceFlowType.Source,
                ResourceCurrency.Diamond,
                20f,
                "PlayerReward",
                "FollowUsInsta");

            StartCoroutine(WaitForAppResume());
        }
    }

    public void OnClickOnYoutube()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        Application.OpenURL(youtubeURL);
        if (!_followedYoutube)
        {
            _followedYoutube = true;
            _waitForReturn = true;
            ManagerBase<PlayerManager>.Instance.AddGems(20, false);
            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(
                ResourceFlowType.Source,
                ResourceCurrency.Diamond,
                20f,
                "PlayerReward",
                "FollowUsYoutube");

            StartCoroutine(WaitForAppResume());
        }
    }

	/// <summary>
	/// Discord has no followed flag or marker, so clicking it never grants a reward.
	/// </summary>
	public void OnClickDiscord()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		Application.OpenURL(discordURL);
	}

	/// <summary>
	/// Unity calls this with false when the app resumes, for example on returning from the browser
	/// that OpenURL opened. Clearing the flag releases any waiting WaitForAppResume loop.
	/// </summary>
	public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            _waitForReturn = false;
        }
    }

    /// <summary>
    /// Polls once per frame while _waitForReturn is true. After release it shows the particles,
    /// updates the markers and saves, so the followed flags persist past a restart.
    /// </summary>
    private System.Collections.IEnumerator WaitForAppResume()
    {
        while (_waitForReturn)
        {
            yield return null;
        }
        GiveGem();
        RefreshFollowUI();
        SaveSystem.SaveGame(false);
    }

    private void RefreshFollowUI()
    {
        // A marker stays visible only while its network has not been followed.
        facebookFreeDiamond.gameObject.SetActive(!_followedFacebook);
        twitterFreeDiamond.gameObject.SetActive(!_followedTwitter);
        instagramFreeDiamond.gameObject.SetActive(!_followedInstagram);
        youtubeFreeDiamond.gameObject.SetActive(!_followedYoutube);
    }

    private void GiveGem()
    {
        // The particles start at the panel's position offset by Vector3.back. They are sent to the
        // stage menu's panel transform, with 20 matching the reward amount.
        ManagerBase<CurrencyManager>.Instance.CreatePearlParticle(
            15,
            20, //REWARD
            transform.position + Vector3.back,
            ManagerBase<StageManagerUI>.Instance.m_menuUI.m_panelTransform,
            true);
    }

    /// <summary>
    /// True while at least one of the four rewarding networks is unfollowed. Discord is not part of
    /// this check.
    /// </summary>
    public bool IsFreeGemAvailable()
    {
        return !_followedFacebook || !_followedTwitter || !_followedInstagram || !_followedYoutube;
    }

    /// <summary>
    /// Used when no saved data exists, so every network starts unfollowed and every marker is
    /// shown.
    /// </summary>
    public void LoadDefaultData()
    {
        _followedFacebook = false;
        _followedTwitter = false;
        _followedInstagram = false;
        _followedYoutube = false;
    }

    public string GetSaveGameData()
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(new FollowSaveData
        {
            m_followedFacebook = _followedFacebook,
            m_followedTwitter = _followedTwitter,
            m_followedInstagram = _followedInstagram,
            m_followedYoutube = _followedYoutube
        });
    }

    /// <summary>
    /// versionNumber is not read. The four flags are copied straight from the deserialized object,
    /// and the markers are only updated by a later RefreshFollowUI call.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var myDeserializedClass = Newtonsoft.Json.JsonConvert.DeserializeObject<FollowSaveData>(dataString);
        _followedFacebook = myDeserializedClass.m_followedFacebook;
        _followedTwitter = myDeserializedClass.m_followedTwitter;
        _followedInstagram = myDeserializedClass.m_followedInstagram;
        _followedYoutube = myDeserializedClass.m_followedYoutube;
    }
}
