/*
 * Tests guild membership by clicking through the game against in-memory server rows: creating a
 * guild, kicking a member and passing the lead, viewing members, and handling join requests.
 * OpenTheCoveAsItsLeader builds the shared start by joining the player to "cove" as its leader and
 * opening the guild page. Item picks one component by a test on its fields. Each test checks both
 * the UI and the server's rows, so a change must land in the store as well as on screen.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;
using Xunit;

public class GuildMemberTests
{
    private const string UI = "StageManagerUI";
    private const string MAIN = UI + "/m_guildMainUI";
    private const string SEARCH = UI + "/m_guildSearchUI";
    private const string EDIT = UI + "/m_guildEditPopUp";
    private const string MEMBERS = UI + "/m_guildMemberUI";
    /// <summary>
    /// Without an index, a click here reaches whichever member item the list shows first.
    /// </summary>
    private const string MEMBER_ITEM = MEMBERS + "/m_container/m_guildMemberItemUISample(Clone)";
    private const string PROMPT = UI + "/m_guildPromptPopUp";

    // the server's rows: an open guild, and the approving guild "cove" whose leader the player becomes where a test says so,
    // with two members and two players asking to join
    private const string SERVER = @"
 ""Guild"": [
   " + GuildTests.LANTERNS + @",
   { ""objectId"": ""cove"", ""guildName"": ""Turtle Cove"", ""greeting"": ""Ask first."", ""inviteType"": 1, ""emblemData"": ""[2,2,2,2]"", ""guildActive"": true, ""lastActive"": ""2026-12-01T10:00:00Z"" } ],
 ""GuildMember"": [
   " + GuildTests.MIRA + @",
   { ""guildId"": ""cove"", ""userId"": ""oren"", ""memberName"": ""Oren"", ""positionType"": 1, ""dateJoined"": ""2026-11-02T10:00:00Z"", ""lastActive"": ""2026-12-01T10:00:00Z"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1 },
   { ""guildId"": ""cove"", ""userId"": ""lia"", ""memberName"": ""Lia"", ""positionType"": 1, ""dateJoined"": ""2026-11-03T10:00:00Z"", ""lastActive"": ""2026-12-01T10:00:00Z"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1 } ],
 ""GuildRequest"": [
   { ""guildId"": ""cove"", ""userId"": ""kai"", ""memberName"": ""Kai"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1 },
   { ""guildId"": ""cove"", ""userId"": ""zoe"", ""memberName"": ""Zoe"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1 } ]";

    // the player leads "cove" (joined first) and opens its main page
    private static GuildManager OpenTheCoveAsItsLeader()
    {
        string save = GuildTests.SaveWithServer(SERVER);
        GuildTests.PastTheFirstPrestige(save);
        // Position 0 makes the player leader. The dateJoined is earlier than both other members',
        // matching the order Anya, Oren, Lia checked later, and firstTime false skips the welcome
        // pop-up.
        GuildTests.JoinAndRestart(save, "cove", 0, new Dictionary<string, object> { { "dateJoined", "2026-11-01T10:00:00Z" }, { "firstTime", false } });
        Play.Click(UI + "/m_guildButtonUI");
        // The page is already open; callers use the manager to check state.
        return ManagerBase<GuildManager>.Instance;
    }

    private static T Item<T>(string path, System.Func<T, bool> which) where T : UnityEngine.Component
    {
        // Finds the object at path and returns the one child component of type T that which
        // accepts; Single throws when none or several match, so each call also asserts there is
        // exactly one.
        return UnityEngine.Engine.Find(path).GetComponentsInChildren<T>().Single(which);
    }

    [Fact]
    public void CreateAGuildForGemsThenNameItGreetAndPickItsEmblemATakenNameIsRefused()
    {
        Play.StartPastTheTutorial(GuildTests.SaveWithServer(SERVER));
        ManagerBase<PlayerManager>.Instance.m_prestigeLevel = 1;
        // 600 gems cover the 500 the config charges for a guild.
        ManagerBase<PlayerManager>.Instance.AddGems(600, false);
        int gems = ManagerBase<PlayerManager>.Instance.m_gem;
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        StageManagerUI ui = ManagerBase<StageManagerUI>.Instance;

        Play.Click(UI + "/m_guildButtonUI");
        Play.Click(SEARCH, "OnClickAwakenButton");
        // Two clicks on the same button; the gem check after them expects a single charge of
        // exactly 500, guildCreateCost.
        Play.Click(SEARCH, "OnClickAwakenButton");
        Assert.Equal(gems - 500, (int)ManagerBase<PlayerManager>.Instance.m_gem);
        Assert.True(guild.IsInGuild);
        Assert.Equal(GuildMember.POSITION_TYPE.Leader, guild.MyMember.m_positionType);
        // A new guild opens its edit pop-up at once.
        Assert.True(Play.Shows(EDIT));

        // a name another guild bears
        ui.m_guildEditPopUp.m_guildNameField.text = "lantern keepers";
        // "lantern keepers" differs from the existing "Lantern Keepers" only in letter case. The
        // save is still refused with a notify pop-up, and the guild keeps an empty name.
        Play.Click(EDIT, "OnClickSave");
        Assert.True(Play.Shows(UI + "/m_guildNotifyPopUp"));
        Assert.Equal(string.Empty, guild.GuildName);
        // Closing the notice leaves the edit pop-up open for the second try.
        ui.ClosePopUp();

        ui.m_guildEditPopUp.m_guildNameField.text = "Shell Squad";
        ui.m_guildEditPopUp.m_greetingField.text = "Slow and steady.";
        // the emblem: the third icon, the second frame, the second icon colour, the third frame colour
        EmblemSpriteItemUI[] sprites = ui.m_guildEditPopUp.GetComponentsInChildren<EmblemSpriteItemUI>();
        EmblemColorItemUI[] colors = ui.m_guildEditPopUp.GetComponentsInChildren<EmblemColorItemUI>();
        // EmblemData is ordered icon, frame, icon colour, frame colour, so these four clicks give
        // [3, 2, 2, 3].
        sprites.Single(i => i.m_type == EmblemSpriteItemUI.TYPE.Icon && i.m_id == 3).SendMessage("OnClick");
        sprites.Single(i => i.m_type == EmblemSpriteItemUI.TYPE.Frame && i.m_id == 2).SendMessage("OnClick");
        colors.Single(i => i.m_type == EmblemColorItemUI.TYPE.Icon && i.m_id == 2).SendMessage("OnClick");
        colors.Single(i => i.m_type == EmblemColorItemUI.TYPE.Frame && i.m_id == 3).SendMessage("OnClick");
        // One click on the invite type; the saved row then holds 1, the value the approving guilds
        // in these tests use.
        Play.Click(EDIT, "OnClickInviteType");
        Play.Click(EDIT, "OnClickSave");
        Assert.False(Play.Shows(EDIT));
        // The row is found by the id the game gave the new guild.
        Dictionary<string, object> row = ParseServer.Objects("Guild").Single(g => Equals(g["objectId"], guild.MyGuild.m_guildId));
        Assert.Equal("Shell Squad", row["guildName"]);
        Assert.Equal("Slow and steady.", row["greeting"]);
        // The store keeps whole numbers as longs, so 1L is compared.
        Assert.Equal(1L, row["inviteType"]);
        Assert.Equal(new[] { 3, 2, 2, 3 }, guild.EmblemData);
        // The row holds the emblem as a JSON array string, parsed back to match the manager.
        Assert.Equal(guild.EmblemData, Newtonsoft.Json.JsonConvert.DeserializeObject<int[]>((string)row["emblemData"]));
        Assert.True(guild.IsGuildActive);
        Assert.Equal("Shell Squad", guild.GuildName);
        Play.NoErrors();
    }

    [Fact]
    public void TheLeaderKicksAMemberAndPassesTheLeadOn()
    {
        GuildManager guild = OpenTheCoveAsItsLeader();
        Play.Click(MAIN + "/m_guildDefaultPage", "OnClickMember");
        // Only the leader sees the request button, so its absence at the end shows the lead has
        // passed.
        Assert.True(Play.Shows(MEMBERS + "/m_requestButton"));

        // the leader's own row has no settings: the first shown is Oren's
        Play.Click(MEMBER_ITEM + "/m_settingsBtn");
        Play.Click(MEMBER_ITEM + "/m_btnContainer/m_kickMemberBtn");
        // Kicking first asks through the prompt pop-up, which names the member.
        Assert.Contains("Oren", ManagerBase<StageManagerUI>.Instance.m_guildPromptPopUp.m_promptTxt.text);
        Play.Click(PROMPT, "OnClickYes");
        Assert.DoesNotContain(ParseServer.Objects("GuildMember"), m => Equals(m["userId"], "oren"));
        Assert.Equal(2, guild.MyGuild.m_memberCount);
        // Three members become two, shown against a cap of 20.
        Assert.Equal("2/20", ManagerBase<StageManagerUI>.Instance.m_guildMemberUI.m_memberCountTxt.text);
        Play.Click(UI + "/m_guildNotifyPopUp", "OnClickOk");

        // Lia now shows in Oren's row; its leader options close by themselves after three seconds
        UnityEngine.Engine.Run(3f);
        Play.Click(MEMBER_ITEM + "/m_settingsBtn");
        Play.Click(MEMBER_ITEM + "/m_btnContainer/m_passLeaderBtn");
        Assert.Contains("Lia", ManagerBase<StageManagerUI>.Instance.m_guildPromptPopUp.m_promptTxt.text);
        Play.Click(PROMPT, "OnClickYes");
        // Lia's server row becomes leader (0), and the player's member becomes NormalMember.
        Assert.Equal(0L, ParseServer.Objects("GuildMember").Single(m => Equals(m["userId"], "lia"))["positionType"]);
        Assert.Equal(GuildMember.POSITION_TYPE.NormalMember, guild.MyMember.m_positionType);
        Assert.False(Play.Shows(MEMBERS + "/m_requestButton"));
        Play.NoErrors();
    }

    [Fact]
    public void TheMembersAndAMembersDetailThenTheLeaderApprovesOneRequestAndDeniesTheOther()
    {
        GuildManager guild = OpenTheCoveAsItsLeader();
        // Oren's turtle on the main page is found by its name label and clicked directly.
        Item<GuildTurtleObj>(MAIN, t => t.m_nameTxt.text == "Oren").SendMessage("OnClick");
        Assert.Equal("Oren", ManagerBase<StageManagerUI>.Instance.m_guildMemberDetailPopUp.m_nameTxt.text);
        Play.Click(UI + "/m_guildMemberDetailPopUp", "OnClickClose");

        Play.Click(MAIN + "/m_guildDefaultPage", "OnClickMember");
        // The list order matches the members' dateJoined values.
        Assert.Equal(new[] { "Anya", "Oren", "Lia" }, ManagerBase<StageManagerUI>.Instance.m_guildMemberUI.GetComponentsInChildren<GuildMemberItemUI>().Select(i => i.m_nameTxt.text));
        Play.Click(MEMBERS, "OnClickRequest");
        // Both requests on the server, Kai and Zoe, are listed.
        Assert.Equal(2, ManagerBase<StageManagerUI>.Instance.m_guildRequestPopUp.GetComponentsInChildren<GuildRequestItemUI>().Length);

        // Approving writes a GuildMember row for Kai in cove and raises the count from 3 to 4.
        Item<GuildRequestItemUI>(UI + "/m_guildRequestPopUp", i => i.m_nameTxt.text == "Kai").SendMessage("OnClickApprove");
        Assert.Equal("cove", ParseServer.Objects("GuildMember").Single(m => Equals(m["userId"], "kai"))["guildId"]);
        Assert.Equal(4, guild.MyGuild.m_memberCount);
        Play.Click(UI + "/m_guildNotifyPopUp", "OnClickOk");
        Item<GuildRequestItemUI>(UI + "/m_guildRequestPopUp", i => i.m_nameTxt.text == "Zoe").SendMessage("OnClickDeny");
        // Denying Zoe removes her request without adding a member row; Kai's went on approval, so
        // none remain on the server or in the manager.
        Assert.Empty(ParseServer.Objects("GuildRequest"));
        Assert.Empty(guild.m_guildRequest);
        Assert.DoesNotContain(ParseServer.Objects("GuildMember"), m => Equals(m["userId"], "zoe"));

        // a request withdrawn on the server leaves the list when the members page opens again
        ParseServer.Add("GuildRequest", new Dictionary<string, object> { { "guildId", "cove" }, { "userId", "mia" }, { "memberName", "Mia" }, { "dressSkin", "[1,1]" }, { "petSkin", 1 } });
        Play.Click(MAIN + "/m_guildDefaultPage", "OnClickMember");
        // Reopening the members page reloads the requests, so Mia's new row shows.
        Assert.Single(guild.m_guildRequest);
        ParseServer.Objects("GuildRequest").Clear();
        Play.Click(MAIN + "/m_guildDefaultPage", "OnClickMember");
        // Once the server's list is emptied, the next open drops Mia's request too.
        Assert.Empty(guild.m_guildRequest);
        Play.NoErrors();
    }
}
