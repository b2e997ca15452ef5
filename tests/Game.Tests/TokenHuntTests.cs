/*
 * Runs the token hunt against a local Parse server. Helpers write a save, reward tiers and hunt
 * rows, then restart the game so it loads them. The tests drive Bulby's visits, the bonus offers,
 * both leaderboards and the stage-25 intro through clicks and engine time. Server rows are written
 * before Play.Start, and a hunt added afterwards shows after another start, as the live ops button
 * test checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class TokenHuntTests
{
    /// <summary>
    /// Path prefix of the stage UI objects the tests click and look up.
    /// </summary>
    const string UI = "StageManagerUI/";
    /// <summary>
    /// Name of the spawned Bulby object whose OnClickLumi the tests call.
    /// </summary>
    const string Bulby = "RainbowLumi(Clone)";

    // a player past the tutorial who has met the token hunt (its intro played), the hunt's reward tiers on the server, and the hunt itself if running
    static string StartHuntPlayer(bool running)
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        // The chained assignment sets all four intro flags true, so the restart plays no hunt
        // intro.
        tutorial.m_introTokenHuntPhase1 = tutorial.m_spawningTheBulby = tutorial.m_introBulbySpawn = tutorial.m_introTokenHuntRanking = true;
        // Saved before the restart so the flags load back.
        SaveSystem.SaveGame(false);
        AddRewards();
        if (running)
        {
            AddHunt();
        }
        Play.Start(save, false);
        return save;
    }

    // three reward tiers: 1, 11 and 21 tokens
    static void AddRewards()
    {
        for (int rank = 1; rank <= 3; rank++)
        {
            // Tier r needs (r - 1) * 10 + 1 tokens and pays r lightstones, r common and r - 1 rare
            // materials and 5r light seeds: tier 2 needs 11 tokens and pays 10 seeds.
            ParseServer.Add("TokenHuntReward", new Dictionary<string, object> { { "rankId", rank }, { "tokenGoalType", 0 }, { "tokenNeeded", (rank - 1) * 10 + 1 }, { "staff", 0 }, { "lightstone", rank }, { "commonMat", rank }, { "rareMat", rank - 1 }, { "lightseed", rank * 5 } });
        }
    }

    // a hunt on the server from yesterday for a week
    static void AddHunt()
    {
        // The end six days ahead is why the end-of-event notification checked later falls more
        // than five days out.
        ParseServer.Add("TokenHunt", new Dictionary<string, object> { { "eventCode", "LOP_TOKEN_HUNT" }, { "startDate", ParseServer.Now.AddDays(-1) }, { "endDate", ParseServer.Now.AddDays(6) } });
    }

    [Fact]
    public void TheLiveOpsButtonAppearsOnlyWithAHuntRunning()
    {
        string save = StartHuntPlayer(false);
        Engine.Run(1f);
        // With no hunt on the server the button stays hidden after a second of play.
        Assert.False(Play.Shows(UI + "m_liveOpsButtonUI"));

        AddHunt();
        // The restart picks up the hunt added since, and the button shows.
        Play.Start(save, false);
        Assert.True(Play.Shows(UI + "m_liveOpsButtonUI"));
        Play.NoErrors();
    }

    [Fact]
    public void BulbyFedByTapsAndTimeDropsBeansAndTheScoreIsUploaded()
    {
        // Clears notification 2 so the check at the end sees the one this run schedules.
        PluginAgent.Instance.clearNotification(2);
        StartHuntPlayer(true);
        LiveOpsTokenHunt hunt = ManagerBase<LiveOpsTokenHunt>.Instance;
        LiveOpsMiniGame game = hunt.m_miniGame;
        float charge = game.ChargeProgress;
        for (int i = 0; i < 10; i++)
        {
            Play.Tap(0f, 1f);
        }
        // The ten taps together add at least 10 charge.
        Assert.True(game.ChargeProgress >= charge + 10f);
        // Time fills the rest: after 50 seconds the game is playable, and 2 more seconds pass
        // before the first click.
        Engine.Run(50f);
        Assert.True(game.IsGamePlayable);
        Engine.Run(2f);

        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        BigNumber gold = player.m_gold;
        Vector3 start = game.BulbyTrans.position;
        Play.Click(Bulby, "OnClickLumi");
        // One click drops one bean; by 0.6 seconds later Bulby has moved and gold has risen.
        Assert.Single(game.GetComponentsInChildren<Bean>());
        Engine.Run(0.6f);
        Assert.NotEqual(start, game.BulbyTrans.position);
        Assert.True(player.m_gold > gold);
        // Four more clicks make five in all, each worth one token.
        for (int i = 0; i < 4; i++)
        {
            Play.Click(Bulby, "OnClickLumi");
            Engine.Run(0.6f);
        }
        Engine.Run(2f);
        Assert.Empty(game.GetComponentsInChildren<Bean>());

        Engine.Run(8f);
        // Eight seconds on, the visit is over; its five tokens are in the member record, in the
        // single uploaded score row as a long, and on the counter.
        Assert.False(game.IsGamePlayable);
        Assert.Equal(5, hunt.MyMember.m_token);
        Assert.Equal(5L, ParseServer.Objects("TokenHuntScore").Single()["token"]);
        Assert.Equal("5", Engine.Find(UI + "m_tokenHuntCounter/m_counterText").GetComponent<tk2dTextMesh>().text);
        // Notification 2 now holds the event-end key, dated past five days from now.
        Assert.Equal("LIVE_OPS_EVENT_END", PluginAgent.Instance.Notifications[2].m_key);
        Assert.True(PluginAgent.Instance.Notifications[2].m_date > System.DateTime.Now.AddDays(5));
        Play.NoErrors();
    }

    [Fact]
    public void BulbysBonusPopUpSellsMoreBeansATapForGemsOrAnAdOrIsCancelled()
    {
        const string Bonus = UI + "m_tokenHuntBonusPopUp";
        StartHuntPlayer(true);
        LiveOpsMiniGame game = ManagerBase<LiveOpsTokenHunt>.Instance.m_miniGame;
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        // 100 gems; the gem offer below leaves 80, so it costs 20.
        player.AddGems(100, false);
        // Bulby called in at once, visit after visit, until a visit offers the bonus (two of every six from the third on) and waits for the answer
        int visits = 0;
        while (!Play.Shows(Bonus))
        {
            Assert.True(++visits < 9, "no bonus offered");
            game.ForceStartGame();
            Engine.Run(2.5f);
            Play.Click(Bulby, "OnClickLumi");
            Engine.Run(Play.Shows(Bonus) ? 0f : 11f);
        }
        // The popup holds the visit's countdown until it is answered.
        Assert.False(game.m_gameplayTimer.CountDownStarted);
        Play.Click(Bonus, "OnClickCancel");
        Assert.False(Play.Shows(Bonus));
        // After cancelling, a click drops the usual single bean.
        Play.Click(Bulby, "OnClickLumi");
        Assert.Single(game.GetComponentsInChildren<Bean>());
        Engine.Run(11f);

        // the offer drawn at random is shown as SpawnBonusPopUp shows it: the gem offer, then the ad offer
        game.ForceStartGame();
        Engine.Run(2.5f);
        // Calls the display directly with the gem offer, which hides the ad button.
        ManagerBase<StageManagerUI>.Instance.DisplayTokenHuntBonusPopUp(LiveOpsTokenHunt.BONUS_TYPE.Gem, StageManagerUI.POP_STYLE.Stack);
        Assert.False(Play.Shows(Bonus + "/m_watchAdBtn"));
        Play.Click(Bonus, "OnClickBuy");
        // Buying spends 20 gems, and the next click drops five beans.
        Assert.Equal(80, (int)player.m_gem);
        Play.Click(Bulby, "OnClickLumi");
        Assert.Equal(5, game.GetComponentsInChildren<Bean>().Length);
        Engine.Run(11f);

        game.ForceStartGame();
        Engine.Run(2.5f);
        ManagerBase<StageManagerUI>.Instance.DisplayTokenHuntBonusPopUp(LiveOpsTokenHunt.BONUS_TYPE.WatchAd, StageManagerUI.POP_STYLE.Stack);
        // The ad offer hides the buy button; after the ad the click drops two beans.
        Assert.False(Play.Shows(Bonus + "/m_buyBtn"));
        Play.Click(Bonus, "OnClickWatchAds");
        Play.Click(Bulby, "OnClickLumi");
        Assert.Equal(2, game.GetComponentsInChildren<Bean>().Length);
        Engine.Run(11f);
        // Tokens: one per earlier visit (visits - 1), one for the click after cancelling, then 5
        // and 2; a bonus on visit 3 gives 2 + 1 + 5 + 2 = 10.
        Assert.Equal(visits - 1 + 1 + 5 + 2L, ParseServer.Objects("TokenHuntScore").Single()["token"]);
        Play.NoErrors();
    }

    [Fact]
    public void TheButtonShowsTheRankingAndLastHuntsRewardChestTheLeaderboardsShowThePlayers()
    {
        string save = StartHuntPlayer(false);
        // The player's own Parse user id, used as the user of one score row.
        string me = MonoSingleton<CloudSaveManager>.Instance.UserId;
        // last week's hunt, where Oren got 30 tokens and the player 15 (the second tier, unclaimed), and this week's, where Mira has 20
        ParseServer.Add("TokenHunt", new Dictionary<string, object> { { "objectId", "last" }, { "eventCode", "LOP_TOKEN_HUNT" }, { "startDate", ParseServer.Now.AddDays(-8) }, { "endDate", ParseServer.Now.AddDays(-1) } });
        ParseServer.Add("TokenHunt", new Dictionary<string, object> { { "objectId", "this" }, { "eventCode", "LOP_TOKEN_HUNT" }, { "startDate", ParseServer.Now.AddHours(-1) }, { "endDate", ParseServer.Now.AddDays(6) } });
        ParseServer.Add("TokenHuntScore", new Dictionary<string, object> { { "user", "oren" }, { "eventId", "last" }, { "token", 30 }, { "playerName", "Oren" }, { "dressSkin", "[2,2]" } });
        // The player's 15 tokens in last week's hunt pass tier 2's 11 but not tier 3's 21.
        ParseServer.Add("TokenHuntScore", new Dictionary<string, object> { { "user", me }, { "eventId", "last" }, { "token", 15 } });
        ParseServer.Add("TokenHuntScore", new Dictionary<string, object> { { "user", "mira" }, { "eventId", "this" }, { "token", 20 }, { "playerName", "Mira" }, { "dressSkin", "[3,3]" } });
        Play.Start(save, false);

        // the button: this week's ranking, and over it last week's reward
        Play.Click(UI + "m_liveOpsButtonUI");
        // One press shows both this week's ranking and last week's unclaimed reward.
        Assert.True(Play.Shows(UI + "m_liveOpsLeaderboardPopup"));
        Assert.True(Play.Shows(UI + "m_liveOpsCollectRewardPopup"));
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        int seeds = guild.m_lightSeed;
        int materials = guild.m_playerMaterials.Values.Sum(m => (int)m.m_quantity);
        // Collecting opens the chest and pays tier 2: 10 light seeds (2 * 5) and materials up by
        // 3, matching its commonMat 2 plus rareMat 1; the player's score row is marked claimed.
        Play.Click(UI + "m_liveOpsCollectRewardPopup", "CollectReward");
        Assert.True(Play.Shows(UI + "m_liveOpsChestDiscoverUI"));
        Assert.Equal(seeds + 10, (int)guild.m_lightSeed);
        Assert.Equal(materials + 3, guild.m_playerMaterials.Values.Sum(m => (int)m.m_quantity));
        Assert.Equal(true, ParseServer.Objects("TokenHuntScore").Single(r => (string)r["user"] == me)["claimed"]);
        // The chest runs 6 seconds before its close is clicked.
        Engine.Run(6f);
        Play.Click(UI + "m_liveOpsChestDiscoverUI", "OnClickClose");
        Assert.False(Play.Shows(UI + "m_liveOpsChestDiscoverUI"));

        // the top players of this week, Mira first, and her detail
        Play.Click(UI + "m_liveOpsButtonUI");
        // With the reward claimed, the second press opens no reward popup.
        Assert.False(Play.Shows(UI + "m_liveOpsCollectRewardPopup"));
        Play.Click(UI + "m_liveOpsLeaderboardPopup", "OnClickTopPlayerRanking");
        const string Board = UI + "m_tokenHuntLeaderboardPopUp/";
        // The only scored player of this week is first; the player, with no score this week, reads
        // "50+".
        Assert.Equal("Mira", Engine.Find(Board + "TopPlacementName1").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("50+", Engine.Find(Board + "m_playerTopPlacementItemUI/m_rankTxt").GetComponent<tk2dTextMesh>().text);
        // The cloned list item opens that player's detail popup.
        Play.Click(Board + "m_scrollableArea/Content/m_tokenHuntLeaderboardItemUISample(Clone)", "OnClickItemUIPanel");
        Assert.Equal("Mira", Engine.Find(UI + "m_tokenHuntLeaderboardDetailPopUp/m_playerNameTxt").GetComponent<UnityEngine.UI.Text>().text);
        ManagerBase<StageManagerUI>.Instance.CloseAllPopUp();

        // last week's leaderboard from the pause menu: Oren first, the player second with 15
        Play.Click(UI + "m_settingsBtnUI");
        Play.Click(UI + "m_pauseMenuUIPopUp", "OpenTokenHuntLeaderboard");
        const string Prev = UI + "m_tokenHuntPrevLeaderboardPopUp/";
        Assert.Equal("Oren", Engine.Find(Prev + "TopPlacementName1").GetComponent<UnityEngine.UI.Text>().text);
        // Last week's board ranks the player second, behind the 30-token score.
        Assert.Equal("2", Engine.Find(Prev + "m_playerTopPlacementItemUI/m_rankTxt").GetComponent<tk2dTextMesh>().text);
        Play.NoErrors();
    }

    // a player at stage 25, the earlier stages' finds made, with the hunt running and its intro not yet played
    static void StartNewToTheHunt()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // Progress 241 is stage (241 - 1) / 10 + 1 = 25.
        ManagerBase<PlayerManager>.Instance.m_progress = 241;
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        tutorial.m_cottageFound = tutorial.m_turtieEatenByErebus = true;
        SaveSystem.SaveGame(false);
        AddRewards();
        // Rewards and the hunt are on the server before the start, and the hunt intro flags stay
        // false.
        AddHunt();
        Play.Start(save, false);
    }

    [Fact]
    public void AtStage25TheHuntIsIntroducedWithTheUnlockOrPromoPopUpThenBulbyAndTheRankingTutorial()
    {
        const string Dialog = "TutorialManager/m_tutorialPopUp/";
        TutorialManager tutorial;
        // a player who never signed in (the game started offline): when the network is back and the hunt loaded, the next monster felled starts the intro
        Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
        try
        {
            StartNewToTheHunt();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
        }
        Play.Click(UI + "m_avatarMissionPopUp", "OnClickClose");
        // After 121 seconds of play IsProgress is called directly, and the hunt dialog is expected
        // with no frame run between.
        Engine.Run(121f);
        ManagerBase<PlayerManager>.Instance.IsProgress();
        Assert.Equal("Anya, a Token Hunt has begun!", Engine.Find(Dialog + "m_dialogTxt").GetComponent<tk2dTextMesh>().text);
        Play.Click(Dialog + "m_uiItem");
        Engine.Run(3.5f);
        Assert.True(Play.Shows(UI + "m_liveOpsButtonUI"));
        Play.Click(Dialog + "m_uiItem");
        // The offline player's unlock popup text leaves out the guild.
        Assert.DoesNotContain("guild", ManagerBase<StageManagerUI>.Instance.m_tokenHuntUnlockPopUp.m_descTxt1.text);
        // OK leaves the pause menu's settings panel open and the unlock popup closed.
        Play.Click(UI + "m_tokenHuntUnlockPopUp", "OnClickOk");
        Assert.True(Play.Shows(UI + "m_pauseMenuUIPopUp/SettingsPanel"));
        Assert.False(Play.Shows(UI + "m_tokenHuntUnlockPopUp"));

        // signed in: the promo, then Bulby called in to be caught, then the button points at the ranking and the tutorial popup closes the intro
        StartNewToTheHunt();
        tutorial = ManagerBase<TutorialManager>.Instance;
        Play.Click(Dialog + "m_uiItem");
        Engine.Run(3.5f);
        // After the first dialog step and 3.5 seconds the promo popup shows.
        Assert.True(Play.Shows(UI + "m_liveOpsPromoPopup"));
        Engine.Run(2f);
        Play.Click(UI + "m_liveOpsPromoPopup", "OnClickClose");
        Play.Click(UI + "m_avatarMissionPopUp", "OnClickClose");
        Play.Click(UI + "m_dailyLootRewardUI", "OnClickClose");
        // With the three popups closed, IsProgress and 3 seconds set the spawning flag.
        ManagerBase<PlayerManager>.Instance.IsProgress();
        Engine.Run(3f);
        Assert.True(tutorial.m_spawningTheBulby);
        Play.Click(Dialog + "m_uiItem");
        Engine.Run(1f);
        // Five clicks two seconds apart catch Bulby, and the next dialog step sets the spawn-intro
        // flag.
        for (int i = 0; i < 5; i++)
        {
            Play.Click(Bulby, "OnClickLumi");
            Engine.Run(2f);
        }
        Engine.Run(1f);
        Play.Click(Dialog + "m_uiItem");
        Assert.True(tutorial.m_introBulbySpawn);
        // The button opens the leaderboard; two dialog steps and its close bring up the tutorial
        // popup with the ranking flag set.
        Play.Click(UI + "m_liveOpsButtonUI");
        Engine.Run(1.5f);
        Assert.True(Play.Shows(UI + "m_liveOpsLeaderboardPopup"));
        Play.Click(Dialog + "m_uiItem");
        Play.Click(Dialog + "m_uiItem");
        Play.Click(UI + "m_liveOpsLeaderboardPopup", "OnClickClose");
        Engine.Run(0.5f);
        Assert.True(Play.Shows(UI + "m_liveOpsTutorialPopup"));
        Assert.True(tutorial.m_introTokenHuntRanking);
        Play.NoErrors();
    }
}
