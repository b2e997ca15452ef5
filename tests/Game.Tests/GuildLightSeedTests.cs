/*
 * Drives a guild member's light seed earnings and spending by clicking through the running game
 * against an in-memory server. StartInTheGuild builds each starting state: it writes the server
 * rows, restarts the player into Mira's guild with the test's own member fields, then marks the
 * guild intros as seen. The first test follows the welcome reward, a new member's reward, the tree
 * pool and a heart. The second spends light seeds on materials and walks the shop's tabs. Totals
 * are counted from a value read before the clicks, so only the changes the clicks make are
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using Xunit;

public class GuildLightSeedTests
{
    private const string UI = "StageManagerUI";
    private const string MAIN = UI + "/m_guildMainUI";
    /// <summary>
    /// Path of an instantiated copy of the affection pop-up's item sample, as Unity's (Clone)
    /// suffix marks; the heart and receive buttons are reached below it.
    /// </summary>
    private const string AFFECTION = UI + "/m_guildAffectionPopUp/m_container/m_guildAffectionItemUISample(Clone)";

    // the server's rows: a guild led by Mira
    private const string SERVER = @"
 ""Guild"": [ " + GuildTests.LANTERNS + @" ],
 ""GuildMember"": [
   { ""objectId"": ""mira"", ""guildId"": ""lanterns"", ""userId"": ""mira-user"", ""memberName"": ""Mira"", ""positionType"": 0, ""dateJoined"": ""2026-11-01T10:00:00Z"", ""lastActive"": ""2026-12-01T10:00:00Z"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1, ""level"": 1, ""totalExpPoints"": 99 } ]";

    // a signed-in player past the first prestige, a member of Mira's guild: the store's row for it as the test gives it
    internal static Dictionary<string, object> StartInTheGuild(Dictionary<string, object> fields)
    {
        // The save's config sets the rewards checked below, among them guildJoinReward 20,
        // guildAffectionReward 5 and guildMaxAffection 5.
        string save = GuildTests.SaveWithServer(SERVER);
        GuildTests.PastTheFirstPrestige(save);
        // Position 1 joins as an ordinary member, and the test's fields override the default
        // member row. The returned dictionary is the store's own row, so asserts on it after
        // clicks see what the game wrote back.
        Dictionary<string, object> row = GuildTests.JoinAndRestart(save, "lanterns", 1, fields);
        // the guild's own tutorial is over
        GuildTests.PastTheGuildsTutorial();
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        // These flags are set on the game JoinAndRestart started, and the game is not saved
        // afterwards; with the three PastTheGuildsTutorial sets, six guild intro flags are true.
        tutorial.m_introGuildLightSeed = tutorial.m_introGuildFirstTime = tutorial.m_introJoinGuild = true;
        return row;
    }

    [Fact]
    public void WelcomeSeedsThePoolAHeartForAMemberAndWhoSentHearts()
    {
        // The row starts with 150 seeds in the tree pool and one senderList entry, Mira two hours
        // before the server's now, which the sender pop-up lists at the end.
        Dictionary<string, object> me = StartInTheGuild(new Dictionary<string, object>
        {
            { "lightSeedPool", 150 },
            { "senderList", "[{\"memberId\":\"mira\",\"dateReceived\":\"" + ParseServer.Now.AddHours(-2).ToString("o") + "\"}]" }
        });
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        // Every later total is this value plus the rewards collected, so the test does not depend
        // on the starting amount.
        int seeds = guild.m_lightSeed;
        // Oren joined since the guild was loaded
        ParseServer.Add("GuildMember", new Dictionary<string, object>
        {
            { "guildId", "lanterns" }, { "userId", "oren-user" }, { "memberName", "Oren" }, { "positionType", 1 },
            { "dateJoined", ParseServer.Now }, { "lastActive", ParseServer.Now }, { "dressSkin", "[1,1]" }, { "petSkin", 1 }
        });

        // a member's first visit: the welcome light seeds, and the guild's update brings the new member's
        Play.Click(UI + "/m_guildButtonUI");
        Assert.True(Play.Shows(UI + "/m_guildWelcomePopUp"));
        Play.Click(UI + "/m_guildWelcomePopUp", "OnClickCollect");
        // Collecting the welcome adds guildJoinReward: seeds + 20.
        Assert.Equal(seeds + 20, (int)guild.m_lightSeed);
        // The row's firstTime turns false, the same field other tests set to false to start
        // without the welcome.
        Assert.False((bool)me["firstTime"]);
        Assert.False(Play.Shows(UI + "/m_guildWelcomePopUp"));
        // Oren was added to the server after the restart, so his item can only come from the
        // update fetched on this visit; Single fails if any other member is also listed as new.
        Assert.Equal("Oren", ManagerBase<StageManagerUI>.Instance.m_guildNewMemberPopUp.GetComponentsInChildren<GuildNewMemberItemUI>().Single().m_name.text);
        Play.Click(UI + "/m_guildNewMemberPopUp", "OnClickCollect");
        // The new member pays 10 more: 20 + 10 = 30 over the start.
        Assert.Equal(seeds + 30, (int)guild.m_lightSeed);
        Assert.False(Play.Shows(UI + "/m_guildNewMemberPopUp"));

        // the tree's pool
        Play.Click(MAIN + "/m_guildTreePage", "OnClickTreePoolButton");
        // The row's 150 is shown against a cap of 400.
        Assert.Equal("150/400", ManagerBase<StageManagerUI>.Instance.m_guildLightSeedPopUp.m_poolTxt.text);
        Play.Click(UI + "/m_guildLightSeedPopUp", "OnClickCollect");
        // All 150 move to the player, 30 + 150 = 180, and the row's pool empties; the store holds
        // whole numbers as longs, hence 0L.
        Assert.Equal(seeds + 180, (int)guild.m_lightSeed);
        Assert.Equal(0L, me["lightSeedPool"]);
        Assert.False(Play.Shows(UI + "/m_guildLightSeedPopUp"));

        // a heart for Mira: her 100th affection point takes her to level 2, and the giver gets light seeds
        Play.Click(MAIN + "/m_guildDefaultPage", "OnClickAffection");
        Play.Click(AFFECTION + "/m_loveBtn");
        // The giver earns guildAffectionReward: 180 + 5 = 185.
        Assert.Equal(seeds + 185, (int)guild.m_lightSeed);
        // Hearts left drop from guildMaxAffection 5 to 4.
        Assert.Equal(4, (int)guild.m_currAffectionPoints);
        // Mira's row starts at totalExpPoints 99, so this one point reaches 100 and level 2.
        Assert.Equal(2, guild.MyGuild.GetMember("mira").m_level);
        Assert.Contains((string)me["objectId"], (string)ParseServer.Objects("GuildMember").Single(m => Equals(m["objectId"], "mira"))["senderList"]);

        // who sent hearts today
        Play.Click(AFFECTION + "/m_receiveBtn");
        Assert.True(Play.Shows(UI + "/m_guildAffectionSenderPopUp"));
        // The single sender comes from the senderList given at the start.
        Assert.Equal("Mira", ManagerBase<StageManagerUI>.Instance.m_guildAffectionSenderPopUp.GetComponentsInChildren<GuildAffectionSenderItemUI>().Single().m_nameTxt.text);
        Play.NoErrors();
    }

    [Fact]
    public void MaterialsBoughtWithLightSeedsARandomMaterialAndTheShopsTabs()
    {
        StartInTheGuild(new Dictionary<string, object>());
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        // 1000 here plus the 20 the welcome pays below give the 1020 the purchases are counted
        // from.
        guild.AddLightSeed(1000, true);
        // Twelve of material 2, the rare one an epic costs.
        guild.AddMaterial(2, 12);
        // this season's guild dress and today's material pack, as the server holds them
        ParseServer.Add("GuildSeasonDress", new Dictionary<string, object> { { "saleId", 1 }, { "dressId", 3 }, { "endDate", ParseServer.Now.AddDays(3) } });
        // One bundle entry of amount 3, ending five hours after the server's now, which the shop's
        // pack item must show.
        ParseServer.Add("GuildShopMatBundle", new Dictionary<string, object>
        {
            { "endDate", ParseServer.Now.AddHours(5) }, { "valueContent", "[{\"matType\":0,\"rarity\":2,\"amount\":3}]" }
        });
        Play.Click(UI + "/m_guildButtonUI");
        Play.Click(UI + "/m_guildWelcomePopUp", "OnClickCollect");
        Play.Click(MAIN + "/m_guildDefaultPage", "OnClickShop");
        string page = UI + "/m_guildShopPopUp/m_materialShopPage";
        Assert.True(Play.Shows(page + "/m_shopMatBundleIAPItemUI"));
        Assert.Equal(3, (int)guild.m_guildShopMaterialBundleIAPList.Single().m_amount);

        // twice an epic material (the first in the shop) for five rare ones and light seeds
        Play.Click(page + "/m_container/m_shopMaterialItemUISample(Clone)", "OnClickItemUI");
        // One Plus click makes the purchase two.
        Play.Click(UI + "/m_guildMaterialDetailPopUp", "OnClickPlus");
        Play.Click(UI + "/m_guildMaterialDetailPopUp", "OnClickBuy");
        Assert.True(Play.Shows(UI + "/m_guildMaterialDiscoverPopUp"));
        // Two epics cost 2 × 5 = 10 rares, leaving 12 − 10 = 2, and 2 × 150 = 300 light seeds.
        Assert.Equal(2, (int)guild.GetMaterial(3).m_quantity);
        Assert.Equal(2, (int)guild.GetMaterial(2).m_quantity);
        Assert.Equal(1020 - 300, (int)guild.m_lightSeed);
        // Two pop-ups are closed to bring the shop page back before the random item is clicked.
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        // a random material: asked, confirmed, paid
        int owned = guild.m_playerMaterials.Values.Sum(m => (int)m.m_quantity);
        Play.Click(page + "/m_lightSeedScrollableArea/Content/m_shopRandomMaterialItemUISample(Clone)", "OnClickBuy");
        // The first Buy only asks; the seeds stay at 720.
        Assert.Equal(720, (int)guild.m_lightSeed);
        Play.Click(page + "/m_lightSeedScrollableArea/Content/m_shopRandomMaterialItemUISample(Clone)", "OnClickBuy");
        // The second Buy confirms and pays 100.
        Assert.Equal(620, (int)guild.m_lightSeed);
        Assert.Equal(owned + 1, guild.m_playerMaterials.Values.Sum(m => (int)m.m_quantity));
        Assert.True(Play.Shows(UI + "/m_guildMaterialDiscoverPopUp"));
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        // the dress tab with the season's dress, and the pet tab
        Play.Click(UI + "/m_guildShopPopUp", "OnClickDressTab");
        Assert.True(Play.Shows(UI + "/m_guildShopPopUp/m_dressShopPage/m_seasonalCollectionGroup"));
        // The season row's dressId 3, looked up as a body dress, must name the second item of the
        // current season panel.
        Assert.Equal(ManagerBase<AvatarManager>.Instance.GetDress(3, DressData.DRESS_TYPE.Body).m_dressData.Name, ManagerBase<StageManagerUI>.Instance.m_guildShopPopUp.m_dressShopPage.m_currSeasonPanel.m_dressItemUIList[1].m_nameTxt.text);
        // With only this season's row on the server, the previous season panel stays hidden.
        Assert.False(Play.Shows(UI + "/m_guildShopPopUp/m_dressShopPage/m_prevSeasonPanel"));
        // Switching to the dress tab hides the material page.
        Assert.False(Play.Shows(page));
        Play.Click(UI + "/m_guildShopPopUp", "OnClickPetTab");
        Assert.True(Play.Shows(UI + "/m_guildShopPopUp/m_petShopPage"));
        Assert.False(Play.Shows(UI + "/m_guildShopPopUp/m_dressShopPage"));
        Play.NoErrors();
    }
}
