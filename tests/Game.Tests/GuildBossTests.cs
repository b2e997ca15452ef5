using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class GuildBossTests
{
    /// <summary>
    /// no trailing slash, so paths below start with "/"
    /// </summary>
    private const string UI = "StageManagerUI";

    // the server's rows: a guild whose leader has already hit its boss (the guild configs' fight lasting 5 s, its cooldown an hour)
    private const string SERVER = @"
 ""Guild"": [ " + GuildTests.LANTERNS + @" ],
 ""GuildMember"": [ { ""objectId"": ""mira"", ""guildId"": ""lanterns"", ""userId"": ""mira"", ""memberName"": ""Mira"", ""positionType"": 0, ""dateJoined"": ""2026-11-01T10:00:00Z"", ""lastActive"": ""2026-12-01T10:00:00Z"", ""dressSkin"": ""[1,1]"", ""petSkin"": 1, ""petDamage"": 120, ""guildBossDamage"": 5000 } ]";

    [Fact]
    public void FightTheBossTapItFightAgainForGemsKillItAndClaimTheChest()
    {
        // the fight lasts 5 s, so the waits below cover it
        string save = GuildTests.SaveWithServer(SERVER, bossFightTime: 5);
        Play.StartPastTheTutorial(save);
        GuildTests.JoinAndRestart(save, "lanterns", 1, new Dictionary<string, object> { { "objectId", "anya" } });
        ManagerBase<PlayerManager>.Instance.m_prestigeLevel = 1;
        // past the guild's own tutorial (its fight never reaches the server), and a guild dress already crafted
        GuildTests.PastTheGuildsTutorial();
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        guild.m_firstTimeCraft = true;
        GuildBossManager boss = ManagerBase<GuildBossManager>.Instance;
        // the test edits and reads this same row as the server's, so changes made here are what
        // the game sees
        Dictionary<string, object> bossRow = ParseServer.Objects("GuildBoss").Single();

        // the guild's boss button: the boss and the member ranking; fight
        Play.Click(UI + "/m_guildButtonUI");
        Play.Click(UI + "/m_guildMainUI/m_guildDefaultPage", "OnClickGuildBoss");
        // Mira's 5000 damage ranks her above Anya's none
        Assert.Equal(new[] { "Mira", "Anya" }, guild.m_memberRanking.Select(r => r.m_name));
        Play.Click(UI + "/m_guildBossPopUp/m_alivePanel/m_fightButton");
        // 11 s for the intro before the fight starts
        Engine.Run(11f);
        Assert.Equal(MainCameraSystem.CAMERA_TYPE.GuildBoss, MainCameraSystem.CurrCamType);
        Assert.True(boss.m_start);

        // taps on the boss: the player's turtie rays; Mira's turtie fires on its own; time's up, the damage goes to the server
        Vector3 at = boss.m_tapCollider.transform.position;
        Play.Tap(at.x, at.y);
        Assert.Contains(boss.m_lightRayPool, r => r.gameObject.activeSelf);
        Play.Tap(at.x, at.y);
        // 12 s cover the 5 s fight and its end
        Engine.Run(12f);
        Assert.Equal(2, boss.m_totalTaps);
        // more than two of the player's base hits, since Mira's turtie adds its own
        Assert.True(boss.m_totalDamage > 2 * PetManager.BASE_TURTIE_DMG);
        // the boss starts at 100000, so 300 damage would leave 99700
        Assert.Equal(100000 - boss.m_totalDamage, Convert.ToInt32(bossRow["bossHealth"]));
        Assert.Equal(boss.m_totalDamage.ToString(), ManagerBase<StageManagerUI>.Instance.m_guildBossDamagePopUp.m_totalDamageTxt.text);
        // kept, to be added to the second fight's damage for the ranking
        int damage = boss.m_totalDamage;
        Play.Click(UI + "/m_guildBossDamagePopUp", "OnClickClose");
        Engine.Run(3f);
        Assert.Equal(MainCameraSystem.CAMERA_TYPE.Main, MainCameraSystem.CurrCamType);

        // meanwhile Mira has all but felled it; back at the boss after a fight (a guild dress crafted), the limited-time guild pack starts;
        // the fight cooldown runs, so the player fights again for gems and fells it
        bossRow["bossHealth"] = 50L;
        ManagerBase<PlayerManager>.Instance.AddGems(100, true);
        int gems = ManagerBase<PlayerManager>.Instance.m_gem;
        Play.Click(UI + "/m_guildButtonUI");
        Play.Click(UI + "/m_guildMainUI/m_guildDefaultPage", "OnClickGuildBoss");
        Assert.True(ManagerBase<ShopManager>.Instance.IsThisLimitedIAPStarted("GUILD_PACK1_2019"));
        Assert.True(Play.Shows(UI + "/m_guildBossPopUp/m_alivePanel/m_fightAgainButton"));
        Play.Click(UI + "/m_guildBossPopUp", "OnClickFightAgain");
        // fighting again during the cooldown costs 20 gems
        Assert.Equal(gems - 20, (int)ManagerBase<PlayerManager>.Instance.m_gem);
        Engine.Run(11f);
        Play.Tap(at.x, at.y);
        Engine.Run(8f);
        // the trophy panel records the kill: the guild's trophy count becomes 1
        Play.Click(UI + "/m_guildBossDamagePopUp", "OnClickTrophyPanel");
        Engine.Run(2f);
        Assert.Equal(0, Convert.ToInt32(bossRow["bossHealth"]));
        Assert.Equal(1L, ParseServer.Objects("Guild").Single()["guildTrophyCount"]);
        damage += boss.m_totalDamage;
        Play.Click(UI + "/m_guildBossDamagePopUp", "OnClickClose");
        Engine.Run(3f);

        // back in the guild: the boss is down, the ranking has the player's damage, the victory chest waits
        Play.Click(UI + "/m_guildButtonUI");
        Play.Click(UI + "/m_guildMainUI/m_guildDefaultPage", "OnClickGuildBoss");
        // the ranking holds the sum of both fights
        Assert.Equal(damage, guild.m_memberRanking.Single(r => r.m_name == "Anya").m_totalDamage);
        Assert.True(Play.Shows(UI + "/m_guildBossVictoryPopUp"));
        int materials = guild.m_playerMaterials.Values.Sum(m => (int)m.m_quantity);
        Play.Click(UI + "/m_guildBossVictoryPopUp", "OnClickClaim");
        Engine.Run(5f);
        Assert.False(ManagerBase<StageManagerUI>.Instance.m_guildChestRewardUI.m_isChestRewardAnimating);
        // the chest gives at least 75 materials
        Assert.True(guild.m_playerMaterials.Values.Sum(m => (int)m.m_quantity) >= materials + 75);
        Assert.Equal(true, ParseServer.Objects("GuildMember").Single(m => Equals(m["objectId"], "anya"))["claimReward"]);
        Play.NoErrors();
    }

    [Fact]
    public void ABossFelledDuringTheFightCountsNoDamageAndItsPopUpShowsNoHitPointsOrFight()
    {
        string save = GuildTests.SaveWithServer(SERVER, bossFightTime: 5);
        GuildTests.PastTheFirstPrestige(save, true);
        GuildTests.JoinAndRestart(save, "lanterns", 1, new Dictionary<string, object> { { "objectId", "anya" }, { "firstTime", false } });
        Play.Click(UI + "/m_guildButtonUI");
        Play.Click(UI + "/m_guildMainUI/m_guildDefaultPage", "OnClickGuildBoss");
        Play.Click(UI + "/m_guildBossPopUp", "OnClickFight");
        Engine.Run(11f);

        // Mira fells the boss while the player fights it: the player's taps count nothing
        Dictionary<string, object> bossRow = ParseServer.Objects("GuildBoss").Single();
        // changed after the fight began, so the game only finds the boss felled when the damage is
        // sent
        bossRow["bossHealth"] = 0L;
        bossRow["nextSpawnDate"] = ParseServer.Now.AddDays(1);
        Vector3 at = ManagerBase<GuildBossManager>.Instance.m_tapCollider.transform.position;
        Play.Tap(at.x, at.y);
        Engine.Run(12f);
        // the fight itself still counts damage; only the ranking drops it
        Assert.True(ManagerBase<GuildBossManager>.Instance.m_totalDamage > 0);
        Play.Click(UI + "/m_guildBossDamagePopUp", "OnClickClose");
        Engine.Run(3f);

        // back at the boss: felled, with no hit points and no fight to press; the player's damage is not in the ranking
        Play.Click(UI + "/m_guildButtonUI");
        Play.Click(UI + "/m_guildMainUI/m_guildDefaultPage", "OnClickGuildBoss");
        GuildBossPopUp popUp = ManagerBase<StageManagerUI>.Instance.m_guildBossPopUp;
        Assert.True(Play.Shows(UI + "/m_guildBossPopUp/m_defeatedPanel"));
        Assert.False(popUp.m_bossHpTxt.gameObject.activeInHierarchy);
        Assert.False(popUp.m_fightButton.gameObject.activeInHierarchy);
        Assert.False(popUp.m_fightAgainButton.gameObject.activeInHierarchy);
        Assert.Equal(0, ManagerBase<GuildManager>.Instance.m_memberRanking.Single(r => r.m_name == "Anya").m_totalDamage);
        Play.NoErrors();
    }
}
