using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using Xunit;

public class GuildTests
{
    private const string UI = "StageManagerUI";
    private const string MAIN = UI + "/m_guildMainUI";
    private const string SEARCH = UI + "/m_guildSearchUI";

    // the server's data file: the guild configs and two guilds, one that takes anyone and one whose leader approves requests
    private const string SERVER = @"{
 ""GuildConfig"": [ { ""guildCreateCost"": 500, ""guildCreateReward"": 50, ""guildJoinReward"": 20, ""guildMaxLevel"": 10, ""guildMaxAffection"": 5,
   ""guildMaxFightAgainToken"": 3, ""guildAffectionRefreshTime"": 3600, ""guildAffectionReward"": 5, ""guildLeavePenaltyTime"": 86400,
   ""guildBossRespawnTime"": 86400, ""guildBossFightCooldown"": 3600, ""guildFightAgainBaseCost"": 20, ""guildBossFightTime"": 30,
   ""guildChatUpdateTime"": 10, ""guildChatLimit"": 50, ""guildBossMaxHealth"": 100000 } ],
 ""Guild"": [
   { ""objectId"": ""lanterns"", ""guildName"": ""Lantern Keepers"", ""greeting"": ""Everyone is welcome!"", ""inviteType"": 0, ""emblemData"": ""[1,1,1,1]"", ""guildActive"": true, ""lastActive"": ""2026-12-01T10:00:00Z"" },
   { ""objectId"": ""moonlit"", ""guildName"": ""Moonlit Grove"", ""greeting"": ""Ask and we will see."", ""inviteType"": 1, ""emblemData"": ""[2,2,2,2]"", ""guildActive"": true, ""lastActive"": ""2026-12-01T10:00:00Z"" } ],
 ""GuildMember"": [
   { ""guildId"": ""lanterns"", ""userId"": ""mira"", ""memberName"": ""Mira"", ""positionType"": 0, ""dateJoined"": ""2026-11-01T10:00:00Z"", ""lastActive"": ""2026-12-01T10:00:00Z"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1 },
   { ""guildId"": ""moonlit"", ""userId"": ""oren"", ""memberName"": ""Oren"", ""positionType"": 0, ""dateJoined"": ""2026-11-01T10:00:00Z"", ""lastActive"": ""2026-12-01T10:00:00Z"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1 } ]
}";

    private static string SaveWithGuilds()
    {
        string save = Play.NewSave();
        Directory.CreateDirectory(save);
        File.WriteAllText(Path.Combine(save, "server.json"), SERVER);
        return save;
    }

    [Fact]
    public void TheGuildButtonOpensTheUnlockPageNoInternetAccountSyncSearchMainPageOrPenalty()
    {
        string save = SaveWithGuilds();
        Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
        try
        {
            Play.StartPastTheTutorial(save);
            Play.Click(UI + "/m_guildButtonUI");
            Assert.True(Play.Shows(MAIN + "/m_guildUnlockPage"));
            Play.Click(MAIN, "OnClickClose");

            ManagerBase<PlayerManager>.Instance.m_prestigeLevel = 1;
            SaveSystem.SaveGame(false);
            Play.Click(UI + "/m_guildButtonUI");
            Assert.True(Play.Shows(UI + "/m_noInternetPopUp"));
            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
        }
        // the network is back, but the account was never signed in
        Play.Click(UI + "/m_guildButtonUI");
        Assert.True(Play.Shows(UI + "/m_accSyncNeededPopUp"));

        // signed in at the next start, in no guild: the search page lists the guilds
        Play.Start(save, false);
        Play.Click(UI + "/m_guildButtonUI");
        Assert.True(Play.Shows(SEARCH));
        Assert.Equal(2, ManagerBase<GuildManager>.Instance.m_searchedGuild.Count);
        Play.Click(SEARCH, "OnClickClose");

        // a member of a guild: its main page
        ParseServer.Add("GuildMember", new Dictionary<string, object>
        {
            { "guildId", "lanterns" }, { "userId", MonoSingleton<CloudSaveManager>.Instance.UserId }, { "memberName", "Anya" }, { "positionType", 1 },
            { "dateJoined", ParseServer.Now }, { "lastActive", ParseServer.Now }, { "dressSkin", "[1,1]" }, { "petSkin", 1 }
        });
        Play.Start(save, false);
        Play.Click(UI + "/m_guildButtonUI");
        Assert.True(Play.Shows(MAIN + "/m_guildDefaultPage"));
        Assert.Equal("Lantern Keepers", ManagerBase<GuildManager>.Instance.GuildName);
        Assert.Equal(2, ManagerBase<GuildManager>.Instance.MyGuild.m_memberCount);
        Play.Click(MAIN, "OnClickClose");

        // left it: the penalty
        ManagerBase<GuildManager>.Instance.LeaveGuild(null);
        Play.Click(UI + "/m_guildButtonUI");
        Assert.True(Play.Shows(UI + "/m_guildPenaltyPopUp"));
        Assert.DoesNotContain(ParseServer.Objects("GuildMember"), m => Equals(m["userId"], MonoSingleton<CloudSaveManager>.Instance.UserId));
        Play.NoErrors();
    }

    [Fact]
    public void SearchPreviewAskToJoinAnApprovingGuildAndJoinAnOpenOne()
    {
        Play.StartPastTheTutorial(SaveWithGuilds());
        ManagerBase<PlayerManager>.Instance.m_prestigeLevel = 1;
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        Play.Click(UI + "/m_guildButtonUI");

        // the guild that asks: a request waits for its leader
        ManagerBase<StageManagerUI>.Instance.m_guildSearchUI.m_guildSearchField.text = "moon";
        Play.Click(SEARCH, "OnClickSearch");
        Assert.Equal("Moonlit Grove", guild.m_searchedGuild.Single().m_guildName);
        Play.Click(SEARCH + "/m_guildSearchContainer/m_guildSearchItemUISample(Clone)", "OnClick");
        Assert.Equal("Ask and we will see.", ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_otherGuildGreetingTxt.text);
        Play.Click(MAIN, "OnClickJoin");
        Assert.True(Play.Shows(MAIN + "/m_otherGuildInfoPanel/m_requestedGO"));
        Assert.False(Play.Shows(MAIN + "/m_otherGuildInfoPanel/m_joinButton"));
        Assert.False(guild.IsInGuild);
        Assert.Equal("moonlit", ParseServer.Objects("GuildRequest").Single()["guildId"]);

        // the open guild: joined at once, its main page
        Play.Click(MAIN, "OnClickBack");
        ManagerBase<StageManagerUI>.Instance.m_guildSearchUI.m_guildSearchField.text = "Lantern";
        Play.Click(SEARCH, "OnClickSearch");
        Play.Click(SEARCH + "/m_guildSearchContainer/m_guildSearchItemUISample(Clone)", "OnClick");
        Assert.Equal("1/20", ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_otherGuildMemberCountTxt.text);
        Play.Click(MAIN, "OnClickJoin");
        Assert.True(guild.IsInGuild);
        Assert.Equal("Lantern Keepers", guild.GuildName);
        Assert.Equal(2, guild.MyGuild.m_memberCount);
        Assert.Equal(GuildMember.POSITION_TYPE.NormalMember, guild.MyMember.m_positionType);
        Assert.True(Play.Shows(MAIN + "/m_guildDefaultPage"));
        Assert.Empty(ParseServer.Objects("GuildRequest"));
        Play.NoErrors();
    }
}
