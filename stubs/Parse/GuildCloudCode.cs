// Stand-in for the game's Parse cloud code of the guild: guilds, members, join requests and the guild boss kept in the server stand-in's store.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Parse
{
    // The store (classes and fields; rows also carry objectId, createdAt, updatedAt; dates UTC; JSON texts as the game sends them):
    //   "GuildConfig"  one row, the numbers loadGuildConfigs gives the game: guildCreateCost, guildCreateReward, guildJoinReward,
    //                  guildMaxLevel, guildMaxAffection, guildMaxFightAgainToken, guildAffectionRefreshTime (s), guildAffectionReward,
    //                  guildLeavePenaltyTime (s), guildBossRespawnTime (s), guildBossFightCooldown (s), guildFightAgainBaseCost,
    //                  guildBossFightTime (s), guildChatUpdateTime (s), guildChatLimit; and guildBossMaxHealth, a new guild boss's hit points.
    //   "Guild"        { guildName, greeting, inviteType (0 automatic, 1 leader approval), emblemData (JSON text "[icon,frame,iconColor,frameColor]"),
    //                    guildActive, lastActive, guildTrophyCount }; its objectId is the guild id; memberCount is counted from its members.
    //   "GuildMember"  one row per member { guildId, userId, memberName, positionType (0 leader, 1 member), dateJoined, lastActive,
    //                    dressSkin (JSON text "[head,body]"), petSkin, petSkinCount, petDamage, lightSeedMembers (JSON text) } and, as they
    //                    come, the other fields GuildManager.UpdateMemberInfo reads (level, lightSeedPool, lightSeedTime, firstTime, claimReward,
    //                    senderList, battleCount, guildBossDamage...); its objectId is the member id. A row is answered as it is.
    //   "GuildRequest" { guildId, userId, memberName, dressSkin, petSkin }: a request to join a guild that takes requests.
    //   "GuildBoss"    one row per guild { guildId, bossHealth, bossMaxHealth, bossKillCount, nextSpawnDate, memberInCombat: [member ids] },
    //                  made with GuildConfig's guildBossMaxHealth the first time the guild's boss is asked for.
    // Results go back as plain JSON texts (the callers deserialize them as they come); lists of rows start with { id } where the caller reads one.
    internal static class GuildCloudCode
    {
        private const int SEARCH_PAGE = 12;

        internal static void Register()
        {
            ParseServer.RegisterFunction("loadGuildConfigs", p =>
            {
                Dictionary<string, object> config = ParseServer.Objects("GuildConfig").FirstOrDefault();
                if (config == null)
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "No guild configs");
                }
                return JsonConvert.SerializeObject(config);
            });
            ParseServer.RegisterFunction("loadGuildData", p =>
            {
                Dictionary<string, object> member = MemberOf((string)CloudCode.Decrypt(p)["userId"]);
                var result = new List<object>();
                if (member == null)
                {
                    result.Add(new Dictionary<string, object> { { "objectId", string.Empty } });
                }
                else
                {
                    result.AddRange(GuildWithMembers((string)member["guildId"]));
                }
                return JsonConvert.SerializeObject(result);
            });
            ParseServer.RegisterFunction("getMyRequest", p =>
            {
                return JsonConvert.SerializeObject(RequestsOf((string)CloudCode.Decrypt(p)["userId"]));
            });
            ParseServer.RegisterFunction("searchGuild", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                List<object> inGuild = InGuild((string)values["userId"]);
                if (inGuild != null)
                {
                    return JsonConvert.SerializeObject(inGuild);
                }
                string keyword = (string)values["keyword"];
                var result = new List<object> { Id(1) };
                result.AddRange(ParseServer.Objects("Guild")
                    .Where(g => ((string)g["guildName"]).IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Skip(Convert.ToInt32(values["pagination"]) * SEARCH_PAGE).Take(SEARCH_PAGE).Select(Guild));
                return JsonConvert.SerializeObject(result);
            });
            ParseServer.RegisterFunction("getSearchedGuildMembers", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                List<object> inGuild = InGuild((string)values["userId"]);
                if (inGuild != null)
                {
                    return JsonConvert.SerializeObject(inGuild);
                }
                var result = new List<object> { Id(1) };
                result.AddRange(GuildWithMembers((string)values["guildId"]));
                return JsonConvert.SerializeObject(result);
            });
            ParseServer.RegisterFunction("createGuild", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                string userId = (string)values["userId"];
                List<object> inGuild = InGuild(userId);
                if (inGuild != null)
                {
                    return JsonConvert.SerializeObject(inGuild);
                }
                Dictionary<string, object> guild = ParseServer.Add("Guild", new Dictionary<string, object>
                {
                    { "guildName", string.Empty }, { "greeting", values["greeting"] }, { "inviteType", values["inviteType"] },
                    { "emblemData", values["emblemData"] }, { "guildActive", false }, { "lastActive", ParseServer.Now }, { "guildTrophyCount", 0 }
                });
                Dictionary<string, object> leader = AddMember((string)guild["objectId"], 0, values);
                return JsonConvert.SerializeObject(new List<object> { Id(1), Guild(guild), leader });
            });
            ParseServer.RegisterFunction("joinGuild", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                string userId = (string)values["userId"];
                List<object> inGuild = InGuild(userId);
                if (inGuild != null)
                {
                    return JsonConvert.SerializeObject(inGuild);
                }
                Dictionary<string, object> guild = FindGuild((string)values["guildId"]);
                if (Members((string)guild["objectId"]).Count() >= 20)
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Guild is full");
                }
                if (Convert.ToInt32(guild["inviteType"]) == 1)
                {
                    if (!RequestsOf(userId).Any(r => Equals(r["guildId"], guild["objectId"])))
                    {
                        ParseServer.Add("GuildRequest", new Dictionary<string, object>
                        {
                            { "guildId", guild["objectId"] }, { "userId", userId }, { "memberName", values["memberName"] },
                            { "dressSkin", values["dressSkin"] }, { "petSkin", values["petSkin"] }
                        });
                    }
                    var requested = new List<object> { Id(2) };
                    requested.AddRange(RequestsOf(userId));
                    return JsonConvert.SerializeObject(requested);
                }
                AddMember((string)guild["objectId"], 1, values);
                ParseServer.Objects("GuildRequest").RemoveAll(r => Equals(r["userId"], userId));
                var result = new List<object> { Id(1) };
                result.AddRange(GuildWithMembers((string)guild["objectId"]));
                return JsonConvert.SerializeObject(result);
            });
            // the leaver's row goes; a leader who leaves others behind passes the lead to the longest-serving of them; the last one closes the guild
            ParseServer.RegisterFunction("leaveGuild", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> member = MemberOf((string)values["userId"]);
                if (member == null || !Equals(member["guildId"], values["guildId"]))
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Not a member of this guild");
                }
                ParseServer.Objects("GuildMember").Remove(member);
                string guildId = (string)member["guildId"];
                Dictionary<string, object> next = Members(guildId).OrderBy(m => (DateTime)m["dateJoined"]).FirstOrDefault();
                if (next == null)
                {
                    ParseServer.Objects("Guild").RemoveAll(g => Equals(g["objectId"], guildId));
                    ParseServer.Objects("GuildRequest").RemoveAll(r => Equals(r["guildId"], guildId));
                }
                else if (Convert.ToInt32(member["positionType"]) == 0)
                {
                    ParseServer.Save("GuildMember", (string)next["objectId"], new Dictionary<string, object> { { "positionType", 0 } });
                }
                return JsonConvert.SerializeObject(Id(1));
            });
            ParseServer.RegisterFunction("getGuildBossData", p =>
            {
                return JsonConvert.SerializeObject(BossOf((string)CloudCode.Decrypt(p)["guildId"]));
            });
        }

        private static Dictionary<string, object> Id(int id)
        {
            return new Dictionary<string, object> { { "id", id } };
        }

        private static Dictionary<string, object> MemberOf(string userId)
        {
            return ParseServer.Objects("GuildMember").Find(m => Equals(m["userId"], userId));
        }

        private static IEnumerable<Dictionary<string, object>> Members(string guildId)
        {
            return ParseServer.Objects("GuildMember").Where(m => Equals(m["guildId"], guildId));
        }

        private static List<Dictionary<string, object>> RequestsOf(string userId)
        {
            return ParseServer.Objects("GuildRequest").Where(r => Equals(r["userId"], userId)).ToList();
        }

        private static Dictionary<string, object> FindGuild(string guildId)
        {
            Dictionary<string, object> guild = ParseServer.Objects("Guild").Find(g => Equals(g["objectId"], guildId));
            if (guild == null)
            {
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
            }
            return guild;
        }

        // a guild row as the game reads it: its fields and the count of its members
        private static Dictionary<string, object> Guild(Dictionary<string, object> row)
        {
            var guild = new Dictionary<string, object>(row);
            guild["memberCount"] = Members((string)row["objectId"]).Count();
            return guild;
        }

        private static List<object> GuildWithMembers(string guildId)
        {
            var result = new List<object> { Guild(FindGuild(guildId)) };
            result.AddRange(Members(guildId));
            return result;
        }

        // a player already in a guild (a request accepted meanwhile) gets { id: 0 } and that guild instead
        private static List<object> InGuild(string userId)
        {
            Dictionary<string, object> member = MemberOf(userId);
            return member == null ? null : new List<object> { Id(0), Guild(FindGuild((string)member["guildId"])) };
        }

        private static Dictionary<string, object> AddMember(string guildId, int positionType, Dictionary<string, object> values)
        {
            DateTime now = ParseServer.Now;
            var member = new Dictionary<string, object>
            {
                { "guildId", guildId }, { "userId", values["userId"] }, { "memberName", values["memberName"] }, { "positionType", positionType },
                { "dateJoined", now }, { "lastActive", now }, { "dressSkin", values["dressSkin"] }, { "petSkin", values["petSkin"] },
                { "petSkinCount", values["petSkinCount"] }, { "petDamage", values["petDamage"] }
            };
            object lightSeedMembers;
            if (values.TryGetValue("lightSeedMembers", out lightSeedMembers))
            {
                member["lightSeedMembers"] = lightSeedMembers;
            }
            return ParseServer.Add("GuildMember", member);
        }

        private static Dictionary<string, object> BossOf(string guildId)
        {
            FindGuild(guildId);
            Dictionary<string, object> boss = ParseServer.Objects("GuildBoss").Find(b => Equals(b["guildId"], guildId));
            if (boss == null)
            {
                object health = ParseServer.Objects("GuildConfig").First()["guildBossMaxHealth"];
                boss = ParseServer.Add("GuildBoss", new Dictionary<string, object>
                {
                    { "guildId", guildId }, { "bossHealth", health }, { "bossMaxHealth", health }, { "bossKillCount", 0 },
                    { "nextSpawnDate", ParseServer.Now }, { "memberInCombat", new List<object>() }
                });
            }
            return boss;
        }
    }
}
