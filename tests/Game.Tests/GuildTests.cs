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

    // the open guild the players of the guild tests meet, and its member Mira
    internal const string LANTERNS = @"{ ""objectId"": ""lanterns"", ""guildName"": ""Lantern Keepers"", ""greeting"": ""Everyone is welcome!"", ""inviteType"": 0, ""emblemData"": ""[1,1,1,1]"", ""guildActive"": true, ""lastActive"": ""2026-12-01T10:00:00Z"" }";
    /// <summary>
    /// Mira leads the Lantern Keepers, and her row has no objectId.
    /// </summary>
    internal const string MIRA = @"{ ""guildId"": ""lanterns"", ""userId"": ""mira"", ""memberName"": ""Mira"", ""positionType"": 0, ""dateJoined"": ""2026-11-01T10:00:00Z"", ""lastActive"": ""2026-12-01T10:00:00Z"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1 }";

    // the server's rows: two guilds, one that takes anyone and one whose leader approves requests
    private const string SERVER = @"
 ""Guild"": [
   " + LANTERNS + @",
   { ""objectId"": ""moonlit"", ""guildName"": ""Moonlit Grove"", ""greeting"": ""Ask and we will see."", ""inviteType"": 1, ""emblemData"": ""[2,2,2,2]"", ""guildActive"": true, ""lastActive"": ""2026-12-01T10:00:00Z"" } ],
 ""GuildMember"": [
   " + MIRA + @",
   { ""guildId"": ""moonlit"", ""userId"": ""oren"", ""memberName"": ""Oren"", ""positionType"": 0, ""dateJoined"": ""2026-11-01T10:00:00Z"", ""lastActive"": ""2026-12-01T10:00:00Z"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1 } ]";

    // a new save whose server data file holds the guild configs (the guild boss's fight lasting that many seconds) and the test's rows
    internal static string SaveWithServer(string rows, int bossFightTime = 30)
    {
        string save = Play.NewSave();
        Directory.CreateDirectory(save);
        // The rows are spliced in after the config's "],", so they must be one or more JSON
        // members with no leading or trailing comma.
        File.WriteAllText(Path.Combine(save, "server.json"), @"{
 ""GuildConfig"": [ { ""guildCreateCost"": 500, ""guildCreateReward"": 50, ""guildJoinReward"": 20, ""guildMaxLevel"": 10, ""guildMaxAffection"": 5,
   ""guildMaxFightAgainToken"": 3, ""guildAffectionRefreshTime"": 3600, ""guildAffectionReward"": 5, ""guildLeavePenaltyTime"": 86400,
   ""guildBossRespawnTime"": 86400, ""guildBossFightCooldown"": 3600, ""guildFightAgainBaseCost"": 20, ""guildBossFightTime"": " + bossFightTime + @",
   ""guildChatUpdateTime"": 10, ""guildChatLimit"": 50, ""guildBossMaxHealth"": 100000 } ]," + rows + @"
}");
        return save;
    }

    // the save's signed-in player past the tutorial and the first prestige (and past the guild's own tutorial where the test says so), saved so
    internal static void PastTheFirstPrestige(string save, bool pastTheGuildsTutorial = false)
    {
        Play.StartPastTheTutorial(save);
        ManagerBase<PlayerManager>.Instance.m_prestigeLevel = 1;
        if (pastTheGuildsTutorial)
        {
            PastTheGuildsTutorial();
        }
        // Saving lets the restart in JoinAndRestart load the prestige level and the tutorial
        // flags.
        SaveSystem.SaveGame(false);
    }

    // the guild's own tutorial is over: its boss's attacks, its light seed pool, its affection
    internal static void PastTheGuildsTutorial()
    {
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        tutorial.m_guildBossAttacks = tutorial.m_introLightSeedPool = tutorial.m_introGuildAffection = true;
    }

    // the signed-in player joins that guild at that position (0 leader, 1 member) and the game restarts: the store's row for it, Anya's with the test's fields over them
    internal static Dictionary<string, object> JoinAndRestart(string save, string guildId, int positionType, Dictionary<string, object> fields = null)
    {
        // Dates come from the server's clock, so they compare with the server's other times.
        DateTime now = ParseServer.Now;
        var member = new Dictionary<string, object>
        {
            { "guildId", guildId }, { "userId", MonoSingleton<CloudSaveManager>.Instance.UserId }, { "memberName", "Anya" }, { "positionType", positionType },
            { "dateJoined", now }, { "lastActive", now }, { "dressSkin", "[1,1]" }, { "petSkin", 1 }
        };
        // The test's fields override the defaults, including guildId and positionType.
        foreach (var pair in fields ?? new Dictionary<string, object>())
        {
            member[pair.Key] = pair.Value;
        }
        // Tests change the server's data by editing this returned row.
        Dictionary<string, object> row = ParseServer.Add("GuildMember", member);
        // The restart makes the game load the guild and the member from the server.
        Play.Start(save, false);
        return row;
    }

    [Fact]
    public void TheGuildButtonOpensTheUnlockPageNoInternetAccountSyncSearchMainPageOrPenalty()
    {
        string save = SaveWithServer(SERVER);
        // The variable is cleared in the finally block, so a failure here cannot leave later steps
        // offline.
        Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
        try
        {
            Play.StartPastTheTutorial(save);
            Play.Click(UI + "/m_guildButtonUI");
            // At prestige level 0 the button only shows the unlock page.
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
        // Both of SERVER's guilds are listed.
        Assert.Equal(2, ManagerBase<GuildManager>.Instance.m_searchedGuild.Count);
        Play.Click(SEARCH, "OnClickClose");

        // a member of a guild: its main page
        JoinAndRestart(save, "lanterns", 1);
        Play.Click(UI + "/m_guildButtonUI");
        Assert.True(Play.Shows(MAIN + "/m_guildDefaultPage"));
        Assert.Equal("Lantern Keepers", ManagerBase<GuildManager>.Instance.GuildName);
        // Mira plus the player makes two.
        Assert.Equal(2, ManagerBase<GuildManager>.Instance.MyGuild.m_memberCount);
        Play.Click(MAIN, "OnClickClose");

        // left it: the penalty
        ManagerBase<GuildManager>.Instance.LeaveGuild(null);
        Play.Click(UI + "/m_guildButtonUI");
        Assert.True(Play.Shows(UI + "/m_guildPenaltyPopUp"));
        // Leaving removes the player's member row from the server.
        Assert.DoesNotContain(ParseServer.Objects("GuildMember"), m => Equals(m["userId"], MonoSingleton<CloudSaveManager>.Instance.UserId));
        Play.NoErrors();
    }

    [Fact]
    public void SearchPreviewAskToJoinAnApprovingGuildAndJoinAnOpenOne()
    {
        Play.StartPastTheTutorial(SaveWithServer(SERVER));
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
        // After asking, the join button hides so a second request cannot be sent.
        Assert.False(Play.Shows(MAIN + "/m_otherGuildInfoPanel/m_joinButton"));
        Assert.False(guild.IsInGuild);
        Assert.Equal("moonlit", ParseServer.Objects("GuildRequest").Single()["guildId"]);

        // the open guild: joined at once, its main page
        Play.Click(MAIN, "OnClickBack");
        ManagerBase<StageManagerUI>.Instance.m_guildSearchUI.m_guildSearchField.text = "Lantern";
        Play.Click(SEARCH, "OnClickSearch");
        Play.Click(SEARCH + "/m_guildSearchContainer/m_guildSearchItemUISample(Clone)", "OnClick");
        // Mira alone against the cap of 20.
        Assert.Equal("1/20", ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_otherGuildMemberCountTxt.text);
        Play.Click(MAIN, "OnClickJoin");
        Assert.True(guild.IsInGuild);
        Assert.Equal("Lantern Keepers", guild.GuildName);
        Assert.Equal(2, guild.MyGuild.m_memberCount);
        Assert.Equal(GuildMember.POSITION_TYPE.NormalMember, guild.MyMember.m_positionType);
        Assert.True(Play.Shows(MAIN + "/m_guildDefaultPage"));
        // Joining the open guild also removes the earlier request to Moonlit Grove.
        Assert.Empty(ParseServer.Objects("GuildRequest"));
        Play.NoErrors();
    }

    [Fact]
    public void TheWelcomePopUpShowsOnceOverTheGuildPage()
    {
        string save = SaveWithServer(SERVER);
        PastTheFirstPrestige(save, true);
        JoinAndRestart(save, "lanterns", 1);
        Play.Click(UI + "/m_guildButtonUI");
        Assert.True(Play.Shows(UI + "/m_guildWelcomePopUp"));

        // the back key closes it over the page, which shows without it; the guild button, pressed again, opens the page
        UnityEngine.Input.SimulateKey(UnityEngine.KeyCode.Escape);
        // A short run lets the key press be handled.
        UnityEngine.Engine.Run(0.1f);
        Assert.False(Play.Shows(UI + "/m_guildWelcomePopUp"));
        Assert.True(Play.Shows(MAIN + "/m_guildDefaultPage"));
        Play.Click(UI + "/m_guildButtonUI");
        // The welcome shows only once, because its flag is cleared after the first visit.
        Assert.False(Play.Shows(UI + "/m_guildWelcomePopUp"));
        Assert.True(Play.Shows(MAIN + "/m_guildDefaultPage"));
        Play.NoErrors();
    }

    [Fact]
    public void TheShopsPackOfCottonShowsAndAMailedGiftOfFlowersIsGiven()
    {
        string save = SaveWithServer(SERVER);
        PastTheFirstPrestige(save, true);
        // today's pack of three common cottons (material type 1), and a gift of four common flowers (gift type 10)
        ParseServer.Add("GuildShopMatBundle", new Dictionary<string, object>
        {
            { "endDate", ParseServer.Now.AddHours(5) }, { "valueContent", "[{\"matType\":1,\"rarity\":0,\"amount\":3}]" }
        });
        ParseServer.Add("UserGift", new Dictionary<string, object> { { "user", MonoSingleton<CloudSaveManager>.Instance.UserId }, { "message", "{\"m_title\":\"Flowers\",\"m_desc\":\"\"}" }, { "giftData", "[{\"m_type\":10,\"m_amount\":4}]" } });
        // A firstTime of false keeps the welcome pop-up from opening over the shop.
        JoinAndRestart(save, "lanterns", 1, new Dictionary<string, object> { { "firstTime", false } });
        Play.Click(UI + "/m_guildButtonUI");
        Play.Click(MAIN + "/m_guildDefaultPage", "OnClickShop");
        ShopMatBundleIAPItemUI pack = ManagerBase<StageManagerUI>.Instance.m_guildShopPopUp.m_materialShopPage.m_shopMatBundleIAPItemUI;
        // The pack's first icon shows the bundle's amount of 3.
        Assert.Equal("3", pack.m_iconTxt[0].text.text);
        // The pack's single material is cotton, from the bundle row's matType 1.
        Assert.Equal(MaterialData.TYPE_ID.Cotton, ((MaterialPackShopItem)ManagerBase<ShopManager>.Instance.FindItem("com.evmevan.lightaway.specialdailypack")).m_materialDict.Keys.Single().m_typeId);
        Play.Click(UI + "/m_guildShopPopUp", "OnClickClose");
        Play.Click(MAIN, "OnClickClose");

        Play.Click(UI + "/m_settingsBtnUI");
        Play.Click(UI + "/m_pauseMenuUIPopUp", "OpenMailPanel");
        ManagerBase<StageManagerUI>.Instance.m_pauseMenuUIPopUp.GetComponentsInChildren<MailRewardUI>().Single().SendMessage("OnClaimClick");
        // Four seconds let the claimed gift reach the guild's materials.
        UnityEngine.Engine.Run(4f);
        // Gift type 10 becomes material 10, the flower.
        GuildMaterial flowers = ManagerBase<GuildManager>.Instance.GetMaterial(10);
        Assert.Equal(MaterialData.TYPE_ID.Flower, flowers.m_data.m_typeId);
        Assert.Equal(4, (int)flowers.m_quantity);
        Play.NoErrors();
    }
}
