using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class TokenHuntTests
{
    const string UI = "StageManagerUI/";
    const string Bulby = "RainbowLumi(Clone)";

    // a player past the tutorial who has met the token hunt (its intro played), the hunt's reward tiers on the server, and the hunt itself if running
    static string StartHuntPlayer(bool running)
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        tutorial.m_introTokenHuntPhase1 = tutorial.m_spawningTheBulby = tutorial.m_introBulbySpawn = tutorial.m_introTokenHuntRanking = true;
        SaveSystem.SaveGame(false);
        for (int rank = 1; rank <= 3; rank++)
        {
            ParseServer.Add("TokenHuntReward", new Dictionary<string, object> { { "rankId", rank }, { "tokenGoalType", 0 }, { "tokenNeeded", (rank - 1) * 10 + 1 }, { "staff", 0 }, { "lightstone", rank }, { "commonMat", rank }, { "rareMat", rank - 1 }, { "lightseed", rank * 5 } });
        }
        if (running)
        {
            AddHunt();
        }
        Play.Start(save, false);
        return save;
    }

    // a hunt on the server from yesterday for a week
    static void AddHunt()
    {
        ParseServer.Add("TokenHunt", new Dictionary<string, object> { { "eventCode", "LOP_TOKEN_HUNT" }, { "startDate", ParseServer.Now.AddDays(-1) }, { "endDate", ParseServer.Now.AddDays(6) } });
    }

    [Fact]
    public void TheLiveOpsButtonAppearsOnlyWithAHuntRunning()
    {
        string save = StartHuntPlayer(false);
        Engine.Run(1f);
        Assert.False(Play.Shows(UI + "m_liveOpsButtonUI"));

        AddHunt();
        Play.Start(save, false);
        Assert.True(Play.Shows(UI + "m_liveOpsButtonUI"));
        Play.NoErrors();
    }

    [Fact]
    public void BulbyFedByTapsAndTimeDropsBeansAndTheScoreIsUploaded()
    {
        PluginAgent.Instance.clearNotification(2);
        StartHuntPlayer(true);
        LiveOpsTokenHunt hunt = ManagerBase<LiveOpsTokenHunt>.Instance;
        LiveOpsMiniGame game = hunt.m_miniGame;
        float charge = game.ChargeProgress;
        for (int i = 0; i < 10; i++)
        {
            Play.Tap(0f, 1f);
        }
        Assert.True(game.ChargeProgress >= charge + 10f);
        Engine.Run(50f);
        Assert.True(game.IsGamePlayable);
        Engine.Run(2f);

        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        BigNumber gold = player.m_gold;
        Vector3 start = game.BulbyTrans.position;
        Play.Click(Bulby, "OnClickLumi");
        Assert.Single(game.GetComponentsInChildren<Bean>());
        Engine.Run(0.6f);
        Assert.NotEqual(start, game.BulbyTrans.position);
        Assert.True(player.m_gold > gold);
        for (int i = 0; i < 4; i++)
        {
            Play.Click(Bulby, "OnClickLumi");
            Engine.Run(0.6f);
        }
        Engine.Run(2f);
        Assert.Empty(game.GetComponentsInChildren<Bean>());

        Engine.Run(8f);
        Assert.False(game.IsGamePlayable);
        Assert.Equal(5, hunt.MyMember.m_token);
        Assert.Equal(5L, ParseServer.Objects("TokenHuntScore").Single()["token"]);
        Assert.Equal("5", Engine.Find(UI + "m_tokenHuntCounter/m_counterText").GetComponent<tk2dTextMesh>().text);
        Assert.Equal("LIVE_OPS_EVENT_END", PluginAgent.Instance.Notifications[2].m_key);
        Assert.True(PluginAgent.Instance.Notifications[2].m_date > System.DateTime.Now.AddDays(5));
        Play.NoErrors();
    }
}
