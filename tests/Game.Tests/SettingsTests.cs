/*
 * Drives the pause menu's settings, follow-us and link panels end to end through the Play and
 * Engine helpers. Each test starts from a save past the tutorial, opens the settings button and
 * then a panel method on MENU before clicking the panel's children, and checks state held by the
 * singleton managers. Persistence is checked by starting again from the same save and reading the
 * reloaded managers. The first test chains rename, id copy, account linking and an account switch,
 * so each step depends on the state the step before it left.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// MENU is the pause popup's path under StageManagerUI, and SETTINGS nests the settings panel
    /// under it, so a change in that hierarchy only needs these two strings edited.
    /// </summary>
    private const string MENU = "StageManagerUI/m_pauseMenuUIPopUp";
    private const string SETTINGS = MENU + "/SettingsPanel";

    [Fact]
    public void SettingsKeepTheVolumesRenameCopyTheIdAndSwitchingAccountRestarts()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click(MENU, "OpenSettingsPanel");
        // The settings panel is taken as the first entry of the popup's panel list; if another
        // panel type sat first, the cast would give null and the slider lines below would throw.
        PauseSettingUIPanel panel = ManagerBase<StageManagerUI>.Instance.m_pauseMenuUIPopUp.m_panelList[0] as PauseSettingUIPanel;

        // volumes: the sliders set them, releasing keeps them
        panel.m_bgmVolumeSlider.Value = 0.25f;
        // The values are set on the sliders directly, and the thumb click stands in for releasing
        // the slider; the final restart expects 0.25 and 0.5 read back from AudioManager.
        panel.m_sfxVolumeSlider.Value = 0.5f;
        Play.Click(SETTINGS + "/m_sfxVolumeSlider/Thumb");

        // rename: an empty name is refused
        Play.Click(SETTINGS, "RenamePlayer");
        // A name of only spaces counts as empty, so the confirm must leave the name input showing.
        panel.nameInputUI.m_inputField.text = "  ";
        Play.Click(SETTINGS + "/nameInputUI", "OnClickConfirm");
        Assert.True(Play.Shows(SETTINGS + "/nameInputUI"));
        // This 20-character name is accepted in full here; the last restart expects the stored
        // name cut to its first 12 characters.
        panel.nameInputUI.m_inputField.text = "Mira the Brave Fairy";
        Play.Click(SETTINGS + "/nameInputUI", "OnClickConfirm");
        Assert.Equal("Mira the Brave Fairy", panel.m_nameText.text);

        // copy the player id
        Play.Click(SETTINGS, "CopyPlayerID");
        Assert.Equal(MonoSingleton<CloudSaveManager>.Instance.UserId, UniPasteBoard.GetClipBoardString());
        // Also checked against empty, so an empty UserId and an empty clipboard cannot pass the
        // equality above together.
        Assert.NotEqual(string.Empty, UniPasteBoard.GetClipBoardString());

        // a new process: the server keeps the account, and the new one below gets an id of its own
        Play.Start(save);
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click(MENU, "OpenSettingsPanel");

        // link the game service and Facebook to the account
        Play.Click(SETTINGS, "OnClickGameService");
        // Each link click gets a second of engine time so the link can finish before the linked
        // flags are read.
        Engine.Run(1f);
        Play.Click(SETTINGS, "OnClickFacebook");
        Engine.Run(1f);
        Assert.True(MonoSingleton<CloudSaveManager>.Instance.IsUserGameServiceLinked);
        Assert.True(MonoSingleton<CloudSaveManager>.Instance.IsUserFacebookLinked);
        Assert.True(Play.Shows(SETTINGS + "/m_facebookButton"));

        // another game service account on the device: the save is cleared, the restart starts a new player who saves again
        string oldUser = MonoSingleton<CloudSaveManager>.Instance.UserId;
        // A different account id under this PlayerPrefs key makes the next game service click meet
        // another account, which must raise the restart prompt.
        PlayerPrefs.SetString("GameAgent.AccountId", "another-player");
        Play.Click(SETTINGS, "OnClickGameService");
        Engine.Run(1f);
        Assert.True(Play.Shows("StageManagerUI/m_restartPromptUI"));
        Play.Click("StageManagerUI/m_restartPromptUI", "OnClickConfirm");
        Engine.Run(3f);
        Play.NoErrors();
        Assert.NotEqual(oldUser, MonoSingleton<CloudSaveManager>.Instance.UserId);
        // After the cleared save the player carries the default name; registering the long name
        // and saving sets up the length check below.
        Assert.Equal("Anya", ManagerBase<PlayerManager>.Instance.m_name);
        ManagerBase<PlayerManager>.Instance.RegisterName("Mira the Brave Fairy");
        SaveSystem.SaveGame(false);

        // kept, and an over-long name is cut to 12 letters at the next start

        Play.Start(save, false);
        // The test expects the volumes set before the account switch to survive both the cleared
        // save and this restart.
        Assert.Equal(0.25f, ManagerBase<AudioManager>.Instance.m_masterBgmVolume);
        Assert.Equal(0.5f, ManagerBase<AudioManager>.Instance.m_masterSfxVolume);
        Assert.Equal("Mira the Bra", ManagerBase<PlayerManager>.Instance.m_name);
        Play.NoErrors();
    }

    [Fact]
    public void EachFollowUsButtonOpensItsLinkAndGivesItsGemsOnce()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click(MENU, "OpenFollowUsPanel");
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        // Baseline for the reward: the five buttons together must add 80 gems, with no check of
        // how they split.
        int gems = player.m_gem;

        foreach (string click in new[] { "OnClickOnFacebook", "OnClickOnTwitter", "OnClickOnInstagram", "OnClickOnYoutube", "OnClickDiscord" })
        {
            Play.Click(MENU + "/FollowUsPanel", click);
            // After each click the engine is paused, resumed and run for a second before the next
            // button, so whatever follows the return to the game finishes first.
            Engine.Pause(true);
            Engine.Pause(false);
            Engine.Run(1f);
        }
        Assert.Equal(gems + 80, (int)player.m_gem);
        foreach (string site in new[] { "facebook", "twitter", "instagram", "youtube", "discord" })
        {
            // Opened links are seen only through the Play log, so it must record them as "OpenURL:
            // " followed by the address.
            Assert.Contains("OpenURL: https://" + site + ".example", Play.Log.ToString());
        }
        // The free-diamond marker on the facebook button must be hidden once its gems are claimed.
        Assert.False(Play.Shows(MENU + "/FollowUsPanel/facebookFreeDiamond"));

        // After a restart from the same save, clicking facebook again must leave the gems at the
        // same total, so the claim has to be saved.
        Play.Start(save, false);
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click(MENU, "OpenFollowUsPanel");
        Play.Click(MENU + "/FollowUsPanel", "OnClickOnFacebook");
        Assert.Equal(gems + 80, (int)ManagerBase<PlayerManager>.Instance.m_gem);
        Play.NoErrors();
    }

    [Fact]
    public void FeedbackMoreGamesAndGooglePlayOpenTheirLinks()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        Play.Click("StageManagerUI/m_settingsBtnUI");

        Play.Click(MENU, "OpenFeedbackPanel");
        Play.Click(MENU, "OpenMoreGamesPanel");
        Play.Click(MENU, "OpenGooglePlayPanel");
        // The first Google Play click is expected to log in the GameAgent; the second, made while
        // logged in, must produce the "[GameAgent] Achievements of " log line checked below.
        Assert.True(GameAgent.Instance.isLogined());
        Play.Click(MENU, "OpenGooglePlayPanel");

        string log = Play.Log.ToString();
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.app", log);
        // Only log prefixes are matched, so the text that follows them can vary.
        Assert.Contains("[Ads] ", log);
        Assert.Contains("[GameAgent] Achievements of ", log);
        Play.NoErrors();
    }
}
