// Stand-in for the game's Parse cloud code of the guild boss: entering a fight, the damage sent, the members in combat, the member ranking and the kill's reward.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Parse
{
    // The store: the "GuildBoss" rows and the "GuildMember" fields guildBossDamage (the member's damage to the boss, added up),
    // battleCount (fights sent) and claimReward (false while a kill's reward waits for the member) — see GuildCloudCode.cs.
    // A kill: bossHealth 0, bossKillCount + 1, a trophy for the guild, nextSpawnDate after guildBossRespawnTime, and every member who
    // damaged the boss may claim the reward; the boss comes back at full health (and the damages start again) when it is next asked for after that date.
    internal static class GuildBossCloudCode
    {
        internal static void Register()
        {
            // the member joins the fight: in combat until the damage comes
            ParseServer.RegisterFunction("enterGuildBossFight", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> boss = GuildCloudCode.BossOf((string)values["guildId"]);
                List<object> inCombat = InCombat(boss);
                if (!inCombat.Contains(values["memberId"]))
                {
                    inCombat.Add(values["memberId"]);
                }
                ParseServer.Save("GuildBoss", (string)boss["objectId"], new Dictionary<string, object> { { "memberInCombat", inCombat } });
                return JsonConvert.SerializeObject(boss);
            });
            // the boss's hit points fall by the damage sent; the member's damage adds up (none once the boss is felled); answers [guild, boss, member]
            ParseServer.RegisterFunction("damageGuildBoss", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                string guildId = (string)values["guildId"];
                Dictionary<string, object> boss = GuildCloudCode.BossOf(guildId);
                Dictionary<string, object> member = Member(guildId, (string)values["memberId"]);
                int health = Convert.ToInt32(boss["bossHealth"]);
                int damage = health > 0 ? Convert.ToInt32(values["damage"]) : 0;
                ParseServer.Save("GuildMember", (string)member["objectId"], new Dictionary<string, object>
                {
                    { "guildBossDamage", Number(member, "guildBossDamage") + damage }, { "battleCount", Number(member, "battleCount") + 1 }
                });
                List<object> inCombat = InCombat(boss);
                inCombat.Remove(values["memberId"]);
                var bossChanges = new Dictionary<string, object> { { "bossHealth", Math.Max(health - damage, 0) }, { "memberInCombat", inCombat } };
                Dictionary<string, object> guild = ParseServer.Objects("Guild").Find(g => Equals(g["objectId"], guildId));
                if (health > 0 && health <= damage)
                {
                    bossChanges["bossKillCount"] = Number(boss, "bossKillCount") + 1;
                    bossChanges["nextSpawnDate"] = ParseServer.Now.AddSeconds(Convert.ToDouble(GuildCloudCode.Config("guildBossRespawnTime")));
                    ParseServer.Save("Guild", guildId, new Dictionary<string, object> { { "guildTrophyCount", Number(guild, "guildTrophyCount") + 1 } });
                    foreach (Dictionary<string, object> fighter in GuildCloudCode.Members(guildId).Where(m => Number(m, "guildBossDamage") > 0).ToList())
                    {
                        ParseServer.Save("GuildMember", (string)fighter["objectId"], new Dictionary<string, object> { { "claimReward", false } });
                    }
                }
                ParseServer.Save("GuildBoss", (string)boss["objectId"], bossChanges);
                return JsonConvert.SerializeObject(new List<object> { GuildCloudCode.Guild(guild), boss, member });
            });
            ParseServer.RegisterFunction("getMemberInCombat", p =>
            {
                return JsonConvert.SerializeObject(GuildCloudCode.BossOf((string)CloudCode.Decrypt(p)["guildId"]));
            });
            // the guild's members by their damage to the boss, the most first
            ParseServer.RegisterFunction("getMemberRanking", p =>
            {
                return JsonConvert.SerializeObject(GuildCloudCode.Members((string)CloudCode.Decrypt(p)["guildId"])
                    .OrderByDescending(m => Number(m, "guildBossDamage"))
                    .Select(m => new Dictionary<string, object> { { "objectId", m["objectId"] }, { "memberName", m["memberName"] }, { "guildBossDamage", Number(m, "guildBossDamage") } }));
            });
            // { id: 1 } while a kill's reward waits for the member, else { id: 0 }
            ParseServer.RegisterFunction("getClaimRewardStatus", p =>
            {
                return JsonConvert.SerializeObject(new Dictionary<string, object> { { "id", RewardWaits(CloudCode.Decrypt(p)) ? 1 : 0 } });
            });
            ParseServer.RegisterFunction("claimGuildBossReward", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                if (!RewardWaits(values))
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "No reward to claim");
                }
                Dictionary<string, object> member = GuildCloudCode.MemberOf((string)values["userId"]);
                ParseServer.Save("GuildMember", (string)member["objectId"], new Dictionary<string, object> { { "claimReward", true } });
                return JsonConvert.SerializeObject(new Dictionary<string, object> { { "id", 1 } });
            });
        }

        private static Dictionary<string, object> Member(string guildId, string memberId)
        {
            Dictionary<string, object> member = GuildCloudCode.Members(guildId).FirstOrDefault(m => Equals(m["objectId"], memberId));
            if (member == null)
            {
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Not a member of this guild");
            }
            return member;
        }

        private static bool RewardWaits(Dictionary<string, object> values)
        {
            Dictionary<string, object> member = GuildCloudCode.MemberOf((string)values["userId"]);
            return member != null && Equals(member["guildId"], values["guildId"]) && Equals(member.GetValueOrDefault("claimReward"), false);
        }

        private static List<object> InCombat(Dictionary<string, object> boss)
        {
            return ((IEnumerable<object>)boss["memberInCombat"]).ToList();
        }

        private static int Number(Dictionary<string, object> row, string field)
        {
            object value;
            return row.TryGetValue(field, out value) ? Convert.ToInt32(value) : 0;
        }
    }
}
