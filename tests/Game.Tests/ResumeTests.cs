using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class ResumeTests
{
    [Fact]
    public void GoldEarnedAwayIsOfferedOnReturnCollectedAndRaisedByTheAd()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        CreatureManager creatures = ManagerBase<CreatureManager>.Instance;
        creatures.UpgradeAutoCreature(creatures.m_autoCreatureSlots[0].m_id, 1);
        SaveSystem.SaveGame(false);

        // an hour away: the button offers the gold, collecting adds it
        ParseServer.ClockOffset = TimeSpan.FromHours(1);
        Play.Start(save, false);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        BigNumber offered = player.m_uncollectedOfflineGold;
        Assert.True(offered > BigNumber.ZERO);
        Play.Click("StageManagerUI/m_returnGoldBtnUI");
        Assert.Equal(CalculationSystem.ValueToString(offered), ManagerBase<StageManagerUI>.Instance.m_returnGoldUI.m_goldTxt.text.text);
        Play.Click("StageManagerUI/m_returnGoldUI", "OnClickGoldCollect");
        Assert.Equal(offered.ToString(), ((BigNumber)player.m_gold).ToString());
        Assert.False(Play.Shows("StageManagerUI/m_returnGoldBtnUI"));

        // another hour away: the watched ad adds half again
        ParseServer.ClockOffset = TimeSpan.FromHours(2);
        Play.Start(save, false);
        player = ManagerBase<PlayerManager>.Instance;
        BigNumber gold = player.m_gold;
        offered = player.m_uncollectedOfflineGold;
        Play.Click("StageManagerUI/m_returnGoldBtnUI");
        Play.Click("StageManagerUI/m_returnGoldUI", "OnClickWatchAd");
        Play.Click("StageManagerUI/m_returnGoldUI", "OnClickAdGoldCollect");
        Assert.Equal((gold + offered * 1.5f).ToString(), ((BigNumber)player.m_gold).ToString());

        // five hours on, the vendor's new stock saves before the time away is counted, and the app is killed at once: the next start offers the same time away
        ParseServer.ClockOffset = TimeSpan.FromHours(7);
        Play.Start(save, false);
        offered = ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold;
        Play.Start(save, false);
        Assert.True(ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold < offered * 1.1f);
        Play.NoErrors();
    }

    [Fact]
    public void GoldStageAndUpgradesSurviveTheAutosaveAndTheBackKeyQuit()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        for (int i = 0; i < 120; i++)
        {
            Play.Tap(0, 1);
            Engine.Run(0.2f);
        }
        Play.Click("StageManagerUI/m_menuUI/TabCreature");
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_menuUI/m_playerCreatureUI/m_upgradeButtonUI/m_mainBtn");
        Engine.Run(31f);
        string played = State();
        Assert.EndsWith("fairy level 2", played);

        // the app is killed: the autosave kept it
        Play.Start(save, false);
        Assert.Equal(played, State());

        // more play, then the back key: the quit dialog (answered OK) saves and quits
        for (int i = 0; i < 30; i++)
        {
            Play.Tap(0, 1);
            Engine.Run(0.2f);
        }
        Engine.Run(3f);
        played = State();
        Input.SimulateKey(KeyCode.Escape);
        Engine.Step();
        Assert.True(Engine.QuitRequested);
        Play.Start(save, false);
        Assert.Equal(played, State());
        Play.NoErrors();
    }

    [Fact]
    public void TheAppGoingToTheBackgroundSavesAndComingBackCountsTheTimeAway()
    {
        GuildLightSeedTests.StartInTheGuild(new Dictionary<string, object>());
        string save = Engine.DataPath;
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        for (int i = 0; i < 20; i++)
        {
            Play.Tap(0, 1);
            Engine.Run(0.2f);
        }
        // two hearts left, one more an hour: the app then stays three hours and a half in the background, its frames stopped
        guild.m_currAffectionPoints = 2;
        guild.m_firstAffectionRegenTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddHours(-3.5);
        string played = State();

        Engine.Pause(true);
        Engine.Pause(false);
        Assert.Equal(5, (int)guild.m_currAffectionPoints);

        // the phone ended the app in the background, before the autosave: the save on the way there kept the play
        Play.Start(save, false);
        Assert.Equal(played, State());
        Play.NoErrors();
    }

    static string State()
    {
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        return "gold " + (BigNumber)player.m_gold + " progress " + player.m_progress + " fairy level " + ManagerBase<CreatureManager>.Instance.GetCreatureLevel();
    }
}
