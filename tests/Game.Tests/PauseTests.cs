/*
 * Checks the pause menu: an achievement reached by kills and claimed, the statistics panel's
 * figures, and the opening and closing of each panel. The menu is opened through the settings
 * button, and its panels are opened and closed by sending their handler names to the menu object.
 * Back simulates the Escape key for the last test.
 */
using UnityEngine;
using Xunit;

public class PauseTests
{
    const string Pause = "StageManagerUI/m_pauseMenuUIPopUp";

    [Fact]
    public void AKillReachesAnAchievementWhoseClaimGivesGemsAndReportsToTheGameService()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        // The all-time kill statistic is put just short of the 100 that the tap loop below waits
        // for.
        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills, 99);
        int gems = player.m_gem;

        // signed in through the pause menu's game-service button
        Play.Click("StageManagerUI/m_settingsBtnUI");
        // Opening the game-service panel must leave GameAgent signed in. The achievement report
        // checked later is read from that same agent.
        Play.Click(Pause, "OpenGooglePlayPanel");
        Assert.True(GameAgent.Instance.isLogined());
        Play.Click(Pause, "OnClickClose");

        // At most 20 taps, each followed by 0.2 s, until the count reaches 100. The achievement
        // button's reminder must then be lit.
        for (int i = 0; i < 20 && ManagerBase<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills) < 100; i++)
        {
            Play.Tap(0, 1);
            Engine.Run(0.2f);
        }
        Assert.True(ManagerBase<StageManagerUI>.Instance.m_achievementBtnUI.m_reminder.gameObject.activeSelf);

        Play.Click("StageManagerUI/m_achievementBtnUI");
        PauseAchievementItemUI item = ManagerBase<StageManagerUI>.Instance.m_achievementUI.m_achievementItemSample;
        Assert.True(Play.Shows("StageManagerUI/m_achievementUI"));
        Assert.Equal("100 / 100", item.progressBarText.text);
        // Claiming must give 5 gems, report progress 1 for monsterkills_1, and move the item on to
        // a tier whose reward reads x10.
        item.SendMessage("OnClaimButtonClick");
        Assert.Equal(gems + 5, (int)player.m_gem);
        Assert.Equal(1f, GameAgent.Instance.Achievements["monsterkills_1"]);
        Assert.Equal("x10", item.rewardText.text.text);
        Play.Click("StageManagerUI/m_achievementUI", "OnClickClose");

        // the pause menu's list shows the next level
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click(Pause, "OpenAchievementPanel");
        PauseAchievementUIPanel panel = (PauseAchievementUIPanel)ManagerBase<StageManagerUI>.Instance.m_pauseMenuUIPopUp.GetPauseMenuPanel(PausePanelType.ACHIEVEMENTS);
        Assert.True(panel.gameObject.activeInHierarchy);
        // The list's first item must now measure the kills against the next tier's target, shown
        // as 1K.
        Assert.Equal("100 / 1K", panel.achievementItemList[0].progressBarText.text);
        Assert.Equal("x10", panel.achievementItemList[0].rewardText.text.text);
        Play.NoErrors();
    }

    [Fact]
    public void TheStatisticsPanelShowsTheAllTimeFigures()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        int taps = 0;
        while (taps < 20 && ManagerBase<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills) < 1)
        {
            Play.Tap(0, 1);
            Engine.Run(0.2f);
            taps++;
        }
        // an hour and forty minutes played: the hours are counted, not rounded
        ManagerBase<PlayerManager>.Instance.m_totalPlayTime = System.TimeSpan.FromMinutes(100) - (TimeManager.Instance.ServerUtcTime - ManagerBase<PlayerManager>.Instance.m_gameStartTime);

        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click(Pause, "OpenStatisticPanel");
        PauseStatisticUIPanel panel = (PauseStatisticUIPanel)ManagerBase<StageManagerUI>.Instance.m_pauseMenuUIPopUp.GetPauseMenuPanel(PausePanelType.STATISTICS);
        Assert.True(panel.gameObject.activeInHierarchy);
        // The taps label must equal the taps the loop made, with one umbra and no boss counted.
        Assert.Equal(taps.ToString(), panel.totalTapsText.text);
        Assert.Equal("1", panel.totalUmbrasExpelledText.text);
        Assert.Equal("0", panel.totalBossesExpelledText.text);
        Assert.StartsWith("01:40:", panel.playtimeText.text);
        Play.NoErrors();
    }

    [Fact]
    public void TheSettingsButtonOpensThePauseMenuWhosePanelsOpenAndCloseAndBackClosesIt()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PauseMenuUI pause = ManagerBase<StageManagerUI>.Instance.m_pauseMenuUIPopUp;

        Play.Click("StageManagerUI/m_settingsBtnUI");
        Assert.True(Play.Shows(Pause));
        // the panels of their own (tales and quests open the comic and the quest map)
        string[] opens = { "OpenSettingsPanel", "OpenAchievementPanel", "OpenMailPanel", "OpenStatisticPanel", "OpenHelpPanel", "OpenCreditsPanel", "OpenFollowUsPanel", "OpenLanguagesPanel" };
        // The two arrays pair by index: each method must open the panel at the same position.
        // Closing it must return to the menu with that panel hidden.
        PausePanelType[] types = { PausePanelType.SETTINGS, PausePanelType.ACHIEVEMENTS, PausePanelType.MAIL, PausePanelType.STATISTICS, PausePanelType.HELP, PausePanelType.CREDITS, PausePanelType.FOLLOW_US, PausePanelType.LANGUAGES };
        for (int i = 0; i < opens.Length; i++)
        {
            Play.Click(Pause, opens[i]);
            Assert.True(pause.GetPauseMenuPanel(types[i]).gameObject.activeSelf, opens[i]);
            Play.Click(Pause, "OnClickClose");
            Assert.True(Play.Shows(Pause));
            Assert.False(pause.GetPauseMenuPanel(types[i]).gameObject.activeSelf, opens[i]);
        }

        // back closes the open panel, then the menu
        Play.Click(Pause, "OpenStatisticPanel");
        Back();
        Assert.True(Play.Shows(Pause));
        Assert.False(pause.GetPauseMenuPanel(PausePanelType.STATISTICS).gameObject.activeSelf);
        Back();
        Assert.False(Play.Shows(Pause));
        Play.NoErrors();
    }

    static void Back()
    {
        // Simulates the Escape key, then steps two frames.
        Input.SimulateKey(KeyCode.Escape);
        Engine.Step();
        Engine.Step();
    }
}
