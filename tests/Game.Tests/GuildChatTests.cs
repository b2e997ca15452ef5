using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GuildChatTests
{
    private const string UI = "StageManagerUI";
    /// <summary>
    /// The guild's main UI and its default page, the path most clicks in these tests start from.
    /// </summary>
    private const string MAIN = UI + "/m_guildMainUI";
    private const string PAGE = MAIN + "/m_guildDefaultPage";
    private const string CHAT = UI + "/m_guildChatPopUp";

    // the server's rows: three guilds with their trophies, Mira leading the Lantern Keepers, and the guild's first chat line
    private const string SERVER = @"
 ""Guild"": [
   { ""objectId"": ""lanterns"", ""guildName"": ""Lantern Keepers"", ""greeting"": ""Everyone is welcome!"", ""inviteType"": 0, ""emblemData"": ""[1,1,1,1]"", ""guildActive"": true, ""lastActive"": ""2026-12-01T10:00:00Z"", ""guildTrophyCount"": 4 },
   { ""objectId"": ""moonlit"", ""guildName"": ""Moonlit Grove"", ""greeting"": ""Ask and we will see."", ""inviteType"": 1, ""emblemData"": ""[2,2,2,2]"", ""guildActive"": true, ""lastActive"": ""2026-12-01T10:00:00Z"", ""guildTrophyCount"": 9 },
   { ""objectId"": ""embers"", ""guildName"": ""Ember Court"", ""greeting"": ""Warm hearts."", ""inviteType"": 0, ""emblemData"": ""[3,3,3,3]"", ""guildActive"": true, ""lastActive"": ""2026-12-01T10:00:00Z"", ""guildTrophyCount"": 1 } ],
 ""GuildMember"": [
   { ""objectId"": ""mira"", ""guildId"": ""lanterns"", ""userId"": ""mira"", ""memberName"": ""Mira"", ""positionType"": 0, ""dateJoined"": ""2026-11-01T10:00:00Z"", ""lastActive"": ""2026-12-01T10:00:00Z"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1, ""firstTime"": false } ],
 ""GuildChat"": [
   { ""guildId"": ""lanterns"", ""memberId"": ""mira"", ""memberName"": ""Mira"", ""positionType"": 0, ""chatType"": 1, ""text"": ""Welcome, Anya!"" } ]";

    // a player past the guild's own tutorial, in the Lantern Keepers at that position (0 leader, 1 member), the game restarted
    private static void StartInTheGuild(int positionType, Dictionary<string, object> extra = null)
    {
        // The save's server config sets guildChatUpdateTime to 10 seconds, which the chat fetch
        // below depends on.
        string save = GuildTests.SaveWithServer(SERVER);
        GuildTests.PastTheFirstPrestige(save, pastTheGuildsTutorial: true);
        // The guild must have one leader, so when the player leads, Mira's row is made a plain
        // member.
        if (positionType == 0)
        {
            ParseServer.Objects("GuildMember").Single(m => Equals(m["objectId"], "mira"))["positionType"] = 1L;
        }
        // The caller's fields are kept, but the id, last-active time and first-time flag below
        // always override them.
        Dictionary<string, object> member = extra ?? new Dictionary<string, object>();
        // A fixed id lets the tests find the player's row again on the server.
        member["objectId"] = "anya";
        // Three days back, so the update on opening visibly moves lastActive to now.
        member["lastActive"] = ParseServer.Now.AddDays(-3);
        // Without this the welcome pop-up would open over the page and the page check below would
        // fail.
        member["firstTime"] = false;
        GuildTests.JoinAndRestart(save, "lanterns", positionType, member);
        Play.Click(UI + "/m_guildButtonUI");
        // One second lets the guild's opening load finish before the page is checked.
        Engine.Run(1f);
        Assert.True(Play.Shows(PAGE));
    }

    [Fact]
    public void TheChatShowsTheGuildsLinesSendsOnlyWhatItsChecksLetThroughAndFetchesNewOnes()
    {
        StartInTheGuild(1);
        Play.Click(PAGE, "OnClickChat");
        Assert.True(Play.Shows(CHAT));
        // Chat lines render as "name: text", and only the server's one line is there yet.
        Assert.Equal("Mira: Welcome, Anya!", Engine.Find(CHAT + "/m_container/m_chatItemSample(Clone)").GetComponent<tk2dTextMesh>().text);

        // the field drops the keys the chat does not take; a line of nothing is not sent
        InputField field = ManagerBase<StageManagerUI>.Instance.m_guildChatPopUp.m_chatField;
        // Every one of these keys is dropped, so the field stays empty and the send adds no row.
        field.SimulateTyping("#@<>");
        Play.Click(CHAT, "OnClickSend");
        Assert.Single(ParseServer.Objects("GuildChat"));
        field.SimulateTyping("Thanks <3, Mira!");
        // The '<' is dropped while typing, so the field holds "Thanks 3, Mira!" before anything is
        // sent.
        Assert.Equal("Thanks 3, Mira!", field.text);
        Play.Click(CHAT, "OnClickSend");
        Dictionary<string, object> sent = ParseServer.Objects("GuildChat").Last();
        Assert.Equal("Thanks 3, Mira!", sent["text"]);
        Assert.Equal("anya", sent["memberId"]);
        // A successful send clears the field.
        Assert.Equal(string.Empty, field.text);

        // another member's line comes with the chat's next fetch
        ParseServer.Add("GuildChat", new Dictionary<string, object>
        {
            { "guildId", "lanterns" }, { "memberId", "mira" }, { "memberName", "Mira" }, { "positionType", 0 }, { "chatType", 1 }, { "text", "Boss at noon." }
        });
        // Eleven seconds is past the 10-second fetch interval, so at least one fetch runs.
        Engine.Run(11f);
        List<string> lines = ManagerBase<StageManagerUI>.Instance.m_guildChatPopUp.m_container.GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text).ToList();
        // The lines stay in order: the loaded one, the player's own, then the fetched one.
        Assert.Equal(new[] { "Mira: Welcome, Anya!", "Anya: Thanks 3, Mira!", "Mira: Boss at noon." }, lines);
        Play.NoErrors();
    }

    [Fact]
    public void OpeningTheGuildUpdatesItsDataAndTheLeadersNoticeThenTheRankingAndTheHelpPopUps()
    {
        // a reminder the leader's last session set comes due soon
        PluginAgent.Instance.setNotification("old", "old", DateTime.Now.AddDays(1), "GUILD_MISSING_LEADER", 3, "icon_not");
        // A pending promotionLog of 1 makes the opening show the notice once and reset it to 0.
        StartInTheGuild(0, new Dictionary<string, object> { { "promotionLog", 1 } });
        GuildManager guild = ManagerBase<GuildManager>.Instance;

        // the update: the member's row is active now, the promotion is told once, the reminder is set anew twelve days on
        Dictionary<string, object> row = ParseServer.Objects("GuildMember").Single(m => Equals(m["objectId"], "anya"));
        Assert.True((DateTime)row["lastActive"] > ParseServer.Now.AddMinutes(-1));
        Assert.Equal(0L, row["promotionLog"]);
        Assert.True(Play.Shows(UI + "/m_guildNotifyPopUp"));
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        // Twelve days from the set time is at most twelve days from now, and the 0.1-day slack
        // allows for the run's elapsed time.
        Assert.InRange(PluginAgent.Instance.Notifications[3].m_date, DateTime.Now.AddDays(11.9), DateTime.Now.AddDays(12));
        // Once cleared, a reopening does not fetch again until the update cooldown completes.
        Assert.False(guild.m_canUpdateGuildData);

        // the ranking: most trophies first, the player's own guild with its rank
        Play.Click(PAGE, "OnClickRanking");
        Engine.Run(0.5f);
        Assert.True(Play.Shows(UI + "/m_guildRankingPopUp"));
        // Trophies 9, 4 and 1 give this order.
        Assert.Equal(new[] { "Moonlit Grove", "Lantern Keepers", "Ember Court" }, guild.m_guildRanking.Take(3).Select(r => r.m_guildName));
        // The Lantern Keepers' 4 trophies put them second.
        Assert.Equal(2, guild.m_playerGuildRanking.m_guildRank);
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        // the guild page's help
        Play.Click(PAGE, "OnClickHelp");
        Assert.True(Play.Shows(UI + "/m_guildHelpPopUp"));
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        // Mira leads again: the page asks the server only once its refresh time is over (skipped here), then the player hears of it
        Play.Click(MAIN, "OnClickClose");
        ParseServer.Objects("GuildMember").Single(m => Equals(m["objectId"], "mira"))["positionType"] = 0L;
        row["positionType"] = 1L;
        // A promotionLog of -1 marks a demotion for the notice to report.
        row["promotionLog"] = -1L;
        Play.Click(UI + "/m_guildButtonUI");
        Engine.Run(1f);
        // The server now says otherwise, but the cooldown is still running, so the local position
        // stands.
        Assert.Equal(GuildMember.POSITION_TYPE.Leader, guild.MyMember.m_positionType);
        Play.Click(MAIN, "OnClickClose");
        // Completing the cooldown forces the next opening to fetch the rows changed above.
        guild.m_guildUpdateCooldown.ForceComplete();
        Play.Click(UI + "/m_guildButtonUI");
        Engine.Run(1f);
        Assert.Equal(GuildMember.POSITION_TYPE.NormalMember, guild.MyMember.m_positionType);
        Assert.True(Play.Shows(UI + "/m_guildNotifyPopUp"));
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        // the member list's help
        Play.Click(PAGE, "OnClickMember");
        Play.Click(UI + "/m_guildMemberUI", "OnClickHelp");
        Assert.True(Play.Shows(UI + "/m_guildMemberHelpPopUp"));
        Play.NoErrors();
    }
}
