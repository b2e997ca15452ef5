using System;
using Parse;
using UnityEngine;
using Xunit;

public class SystemTests
{
    /// <summary>
    /// Path of the settings panel, which is both clicked into and checked for visibility.
    /// </summary>
    const string Settings = "StageManagerUI/m_pauseMenuUIPopUp/SettingsPanel";

    [Fact]
    public void NoInternetAccountSyncErrorBlockerAndRestartPopUpsShow()
    {
        string save = Play.NewSave();
        // Cleared in finally so that the rest of the test, which needs the network, runs online
        // even if an assertion inside throws.
        Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
        try
        {
            // started offline: no account; signing in says there is no internet
            Play.StartPastTheTutorial(save);
            Assert.False(MonoSingleton<CloudSaveManager>.Instance.IsUserLoggedIn);
            Play.Click("StageManagerUI/m_settingsBtnUI");
            Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OpenSettingsPanel");
            Play.Click(Settings, "OnClickFacebook");
            Assert.True(Play.Shows("StageManagerUI/m_noInternetPopUp"));
            Play.Click("StageManagerUI/m_noInternetPopUp", "OnClickConfirm");
            Assert.False(Play.Shows("StageManagerUI/m_noInternetPopUp"));
            Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OnClickClose");
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
        }

        // back online but signed out: the guild asks for a synced account and leads to the settings
        StageManagerUI ui = ManagerBase<StageManagerUI>.Instance;
        // The guild button is only made visible after a prestige level is set, so the guild path
        // is reachable.
        ManagerBase<PlayerManager>.Instance.m_prestigeLevel = 1;
        ui.DisplayGuildButtonUI(true);
        Play.Click("StageManagerUI/m_guildButtonUI");
        Assert.True(Play.Shows("StageManagerUI/m_accSyncNeededPopUp"));
        Play.Click("StageManagerUI/m_accSyncNeededPopUp", "OnClickGoSync");
        Assert.True(Play.Shows(Settings));

        // the blocker stands while the sign-in goes on; a save of another account asks for a restart
        MonoSingleton<CloudSaveManager>.Instance.CloudSaveID = "another-account";
        Play.Click(Settings, "OnClickFacebook");
        Assert.Equal(Language.Get("ui_text_syncing"), ui.m_requestBlockerUI.m_text);
        Assert.False(Play.Shows("StageManagerUI/m_requestBlockerUI"));
        Assert.True(Play.Shows("StageManagerUI/m_restartPromptUI"));
        Play.Click("StageManagerUI/m_restartPromptUI", "OnClickConfirm");
        Engine.Run(1f);
        // The restart builds a new StageManagerUI, so every later lookup goes through
        // ManagerBase<StageManagerUI>.Instance instead of the stale ui reference.
        Assert.NotSame(ui, ManagerBase<StageManagerUI>.Instance);
        Assert.False(Play.Shows("StageManagerUI/m_restartPromptUI"));

        // an unpaid purchase: the error with its code
        Play.Click("StageManagerUI/m_shopBtnUI");
        Play.Click("StageManagerUI/m_shopUI", "OnClickGemTab");
        Play.Click("StageManagerUI/m_shopUI/m_gemShopUI/m_contentContainer/m_gemShopItemUISample(Clone)", "OnClickPurchase");
        Assert.True(Play.Shows("StageManagerUI/m_errorPopUp"));
        // The description must end with a newline followed by digits, which is the error code.
        Assert.Matches("\n[0-9]+$", ManagerBase<StageManagerUI>.Instance.m_errorPopUp.m_descTxt.text);
        Play.NoErrors();
    }

    [Fact]
    public void TheServersClockMovesWithTheGamesAndARestartGoesOnFromTheTimeItReached()
    {
        string save = Play.NewSave();
        Play.Start(save);
        DateTime start = ParseServer.Now;
        // Ten minutes of game time; the server clock must advance by the same amount, give or take
        // a second.
        Engine.Run(600f);
        DateTime reached = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        Assert.InRange((ParseServer.Now - start).TotalSeconds, 599, 601);
        Assert.InRange((reached - ParseServer.Now).TotalSeconds, -1, 1);

        // a new process on the same save folder: the server goes on from there
        Play.Start(save);
        Assert.True(MonoSingleton<TimeManager>.Instance.ServerUtcTime >= reached);
        Play.NoErrors();
    }

    [Fact]
    public void TimeSyncsWithTheServerClockAndPushStarts()
    {
        // Both the push log and the server are cleared first, so the assertions below see only
        // this start-up.
        OneSignal.Calls.Clear();
        ParseServer.Reset();
        // With a three-day offset, the server's clock is far from the local one, so staying within
        // 60 seconds of it shows the time came from the server.
        ParseServer.ClockOffset = TimeSpan.FromDays(3);
        Play.Start(Play.NewSave(), false);
        TimeManager time = MonoSingleton<TimeManager>.Instance;
        Assert.True(time.IsServerTimeSync);
        Assert.InRange((time.ServerUtcTime - ParseServer.Now).TotalSeconds, -60, 60);
        Assert.Contains(OneSignal.Calls, call => (string)call[0] == "EndInit");
        Play.NoErrors();
    }
}
