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
    //                  A new guild has no name and is inactive until its leader's first edit; searches list active guilds only.
    //   "GuildMember"  one row per member { guildId, userId, memberName, positionType (0 leader, 1 member), dateJoined, lastActive,
    //                    dressSkin (JSON text "[head,body]"), petSkin, petSkinCount, petDamage, lightSeedMembers (JSON text) } and, as they
    //                    come, the other fields GuildManager.UpdateMemberInfo reads (level, lightSeedPool, lightSeedTime, firstTime, claimReward,
    //                    senderList, battleCount, guildBossDamage...); its objectId is the member id. A row is answered as it is.
    //   "GuildRequest" { guildId, userId, memberName, dressSkin, petSkin }: a request to join a guild that takes requests.
    //   "GuildMember" fields that giveAffection, claimLightSeed and claimWelcomeLightSeed write: totalExpPoints, level, senderList (JSON text
    //                  "[{memberId,dateReceived}]"), lightSeedPool, lightSeedTime, firstTime (a row without it has its welcome light seeds to claim).
    //   "GuildSeasonDress"   { saleId (1 this season, 2 the last), dressId, endDate }.
    //   "GuildShopMatBundle" { endDate, valueContent (JSON text "[{matType,rarity,amount}]") }: the guild shop's material pack until its end.
    //   "GuildBoss"    one row per guild { guildId, bossHealth, bossMaxHealth, bossKillCount, nextSpawnDate, memberInCombat: [member ids] },
    //                  made with GuildConfig's guildBossMaxHealth the first time the guild's boss is asked for; its fight, damage, ranking and
    //                  reward (and the members' guildBossDamage, battleCount, claimReward) in GuildBossCloudCode.cs.
    //   "GuildChat"    one row per chat line { guildId, memberId, memberName, positionType, chatType (GuildManager.CHAT_TYPE), text }.
    //   GuildMember's  promotionLog (1 made leader, -1 no longer leader) is told once by getGuildMemberPromotionLog; a Guild's
    //                  guildTrophyCount orders getGuildRanking.
    // Results go back as plain JSON texts (the callers deserialize them as they come); lists of rows start with { id } where the caller reads one.
    internal static class GuildCloudCode
    {
        private const int SEARCH_PAGE = 12;
        private const int RANKING_PAGE = 100;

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
                    .Where(g => Equals(g["guildActive"], true) && ((string)g["guildName"]).IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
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
                return Join((string)guild["objectId"], values);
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

            // the leader's edit (name, greeting, emblem, invitation; a guild becomes active and searchable once edited), kicking, passing the lead
            // and the join requests. A name is taken when another guild bears it (any case). reloadRequest is not answered: nothing in the game calls it.
            ParseServer.RegisterFunction("editGuild", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> guild = ParseServer.Save("Guild", (string)values["guildId"], new Dictionary<string, object>
                {
                    { "guildName", values["guildName"] }, { "greeting", values["greeting"] }, { "emblemData", values["emblemData"] },
                    { "inviteType", values["inviteType"] }, { "guildActive", true }
                });
                return JsonConvert.SerializeObject(Guild(guild));
            });
            ParseServer.RegisterFunction("checkGuildNameExist", p =>
            {
                string guildName = (string)p["guildName"];
                bool exist = ParseServer.Objects("Guild").Any(g => !Equals(g["objectId"], p["guildId"])
                    && string.Equals((string)g["guildName"], guildName, StringComparison.OrdinalIgnoreCase));
                return JsonConvert.SerializeObject(exist ? "1" : "0");
            });
            ParseServer.RegisterFunction("kickMember", p =>
            {
                string memberId = (string)CloudCode.Decrypt(p)["memberId"];
                Dictionary<string, object> member = ParseServer.Objects("GuildMember").Find(m => Equals(m["objectId"], memberId));
                if (member == null)
                {
                    throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
                }
                ParseServer.Objects("GuildMember").Remove(member);
                return JsonConvert.SerializeObject(GuildWithMembers((string)member["guildId"]));
            });
            ParseServer.RegisterFunction("passLeader", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                string guildId = (string)values["guildId"];
                Dictionary<string, object> leader = Members(guildId).FirstOrDefault(m => Equals(m["objectId"], values["leaderId"]));
                Dictionary<string, object> member = Members(guildId).FirstOrDefault(m => Equals(m["objectId"], values["memberId"]));
                if (leader == null || member == null || Convert.ToInt32(leader["positionType"]) != 0)
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Not the leader of this guild");
                }
                ParseServer.Save("GuildMember", (string)leader["objectId"], new Dictionary<string, object> { { "positionType", 1 } });
                ParseServer.Save("GuildMember", (string)member["objectId"], new Dictionary<string, object> { { "positionType", 0 } });
                return JsonConvert.SerializeObject(Members(guildId));
            });
            ParseServer.RegisterFunction("getAllGuildRequest", p =>
            {
                return JsonConvert.SerializeObject(RequestsTo((string)CloudCode.Decrypt(p)["guildId"]));
            });
            // the player joins the leader's guild unless another guild took them meanwhile ({ id: 0 }); their other requests go
            ParseServer.RegisterFunction("acceptRequest", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                string userId = (string)values["userId"];
                string guildId = (string)FindGuild((string)values["guildId"])["objectId"];
                if (MemberOf(userId) != null)
                {
                    ParseServer.Objects("GuildRequest").RemoveAll(r => Equals(r["userId"], userId) && Equals(r["guildId"], guildId));
                    return JsonConvert.SerializeObject(new List<object> { Id(0) });
                }
                if (Members(guildId).Count() >= 20)
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Guild is full");
                }
                return Join(guildId, values);
            });
            ParseServer.RegisterFunction("denyRequest", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                string guildId = (string)values["guildId"];
                ParseServer.Objects("GuildRequest").RemoveAll(r => Equals(r["userId"], values["userId"]) && Equals(r["guildId"], guildId));
                return JsonConvert.SerializeObject(RequestsTo(guildId));
            });

            // chat, ranking and the periodic update (GuildManager's SendChat/GetChat, GetGuildRanking, UpdateGuildData)
            ParseServer.RegisterFunction("sendChat", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> member = ChatMember(values);
                ParseServer.Add("GuildChat", new Dictionary<string, object>
                {
                    { "guildId", member["guildId"] }, { "memberId", member["objectId"] }, { "memberName", member["memberName"] },
                    { "positionType", member["positionType"] }, { "chatType", values["chatType"] }, { "text", values["text"] }
                });
                return JsonConvert.SerializeObject(ChatsAfter((string)member["guildId"], (string)values["chatLastObjectId"]));
            });
            ParseServer.RegisterFunction("getChat", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> member = ChatMember(values);
                return JsonConvert.SerializeObject(ChatsAfter((string)member["guildId"], (string)values["chatLastObjectId"]));
            });
            // the guilds by trophies, most first, each with its rank; the caller's guild with its own rank comes last
            ParseServer.RegisterFunction("getGuildRanking", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                List<Dictionary<string, object>> ranked = ParseServer.Objects("Guild")
                    .OrderByDescending(g => Convert.ToInt32(g.GetValueOrDefault("guildTrophyCount") ?? 0))
                    .Select((g, i) => new Dictionary<string, object>(g) { { "guildRank", i + 1 } }).ToList();
                var result = ranked.Take(RANKING_PAGE).Cast<object>().ToList();
                result.Add(ranked.First(g => Equals(g["objectId"], values["guildId"])));
                return JsonConvert.SerializeObject(result);
            });
            // the member's row takes what the game sends (name, dress, pet, known members) and both it and the guild are active now;
            // the guild and its members come back, or { objectId: "" } for a player no longer in that guild
            ParseServer.RegisterFunction("updateGuildData", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> member = MemberOf((string)values["userId"]);
                if (member == null || !Equals(member["guildId"], values["guildId"]))
                {
                    return JsonConvert.SerializeObject(new List<object> { new Dictionary<string, object> { { "objectId", string.Empty } } });
                }
                ParseServer.Save("GuildMember", (string)member["objectId"], new Dictionary<string, object>
                {
                    { "memberName", values["memberName"] }, { "lightSeedMembers", values["lightSeedMembers"] }, { "dressSkin", values["dressSkin"] },
                    { "petSkin", values["petSkin"] }, { "petSkinCount", values["petSkinCount"] }, { "petDamage", values["petDamage"] }, { "lastActive", ParseServer.Now }
                });
                ParseServer.Save("Guild", (string)member["guildId"], new Dictionary<string, object> { { "lastActive", ParseServer.Now } });
                return JsonConvert.SerializeObject(GuildWithMembers((string)member["guildId"]));
            });
            // the member's promotion log (1 made leader, -1 no longer leader, 0 nothing), told once; its parameters come plain
            ParseServer.RegisterFunction("getGuildMemberPromotionLog", p =>
            {
                Dictionary<string, object> member = ParseServer.Objects("GuildMember").Find(m => Equals(m["objectId"], p["memberId"]) && Equals(m["guildId"], p["guildId"]));
                if (member == null)
                {
                    throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
                }
                int log = Convert.ToInt32(member.GetValueOrDefault("promotionLog") ?? 0);
                ParseServer.Save("GuildMember", (string)member["objectId"], new Dictionary<string, object> { { "promotionLog", 0 } });
                return log;
            });

            // light seeds and affection: a heart is one affection point on the receiver's row, which goes up a level at each
            // 100 x level points (CalculationSystem's rule), and names its sender for the day; the pool (lightSeedPool, capped at
            // 100 + 100 x members, CalculationSystem.GetMaxLightSeedPool) is what the row holds and is emptied when claimed
            ParseServer.RegisterFunction("giveAffection", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> receiver = Members((string)values["guildId"]).FirstOrDefault(m => Equals(m["objectId"], values["receiverId"]));
                if (receiver == null)
                {
                    throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
                }
                int points = Convert.ToInt32(receiver.GetValueOrDefault("totalExpPoints", 0)) + 1;
                int level = Convert.ToInt32(receiver.GetValueOrDefault("level", 1));
                while (level < Convert.ToInt32(Config("guildMaxLevel")) && points >= level * (level + 1) / 2 * 100)
                {
                    level++;
                }
                var senders = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>((string)receiver.GetValueOrDefault("senderList", "[]"));
                senders.Add(new Dictionary<string, object> { { "memberId", values["senderId"] }, { "dateReceived", ParseServer.Now } });
                return JsonConvert.SerializeObject(ParseServer.Save("GuildMember", (string)receiver["objectId"], new Dictionary<string, object>
                {
                    { "totalExpPoints", points }, { "level", level }, { "senderList", JsonConvert.SerializeObject(senders) }
                }));
            });
            ParseServer.RegisterFunction("claimLightSeed", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> member = MemberOf((string)values["userId"]);
                if (member == null || !Equals(member["objectId"], values["memberId"]) || !Equals(member["guildId"], values["guildId"]))
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Not a member of this guild");
                }
                int maxPool = 100 + 100 * Members((string)member["guildId"]).Count();
                int gained = Math.Min(Convert.ToInt32(member.GetValueOrDefault("lightSeedPool", 0)), maxPool);
                ParseServer.Save("GuildMember", (string)member["objectId"], new Dictionary<string, object> { { "lightSeedPool", 0 }, { "lightSeedTime", ParseServer.Now } });
                return JsonConvert.SerializeObject(new Dictionary<string, object> { { "lightSeedGained", gained }, { "lightSeedPool", 0 }, { "maxLightSeedPool", maxPool } });
            });
            ParseServer.RegisterFunction("claimWelcomeLightSeed", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> member = MemberOf((string)values["userId"]);
                if (member == null || !Equals(member["objectId"], values["memberId"]))
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Not a member of this guild");
                }
                return JsonConvert.SerializeObject(ParseServer.Save("GuildMember", (string)member["objectId"], new Dictionary<string, object> { { "firstTime", false } }));
            });
            // the season's dresses (saleId 1 this season, 2 the last) and the guild shop's material pack that has not ended yet, or "1016"
            ParseServer.RegisterFunction("getSeasonDress", p =>
            {
                return JsonConvert.SerializeObject(ParseServer.Objects("GuildSeasonDress"));
            });
            ParseServer.RegisterFunction("getGuildShopMatBundleIap", p =>
            {
                Dictionary<string, object> bundle = ParseServer.Objects("GuildShopMatBundle").FirstOrDefault(b => (DateTime)b["endDate"] > ParseServer.Now);
                return bundle == null ? "1016" : JsonConvert.SerializeObject(bundle);
            });
        }

        // the calling member of the chat's guild; one who is no longer in it gets the game's "not a member" error (1009)
        private static Dictionary<string, object> ChatMember(Dictionary<string, object> values)
        {
            Dictionary<string, object> member = MemberOf((string)values["userId"]);
            if (member == null || !Equals(member["guildId"], values["guildId"]))
            {
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, "1009: Not a member of this guild");
            }
            return member;
        }

        // the guild's chats after the one the game has last (all when it has none), newest first, at most the guild's chat limit
        private static List<Dictionary<string, object>> ChatsAfter(string guildId, string lastObjectId)
        {
            List<Dictionary<string, object>> chats = ParseServer.Objects("GuildChat").Where(c => Equals(c["guildId"], guildId)).ToList();
            int last = chats.FindIndex(c => Equals(c["objectId"], lastObjectId));
            int limit = Convert.ToInt32(Config("guildChatLimit"));
            return chats.Skip(last + 1).Reverse().Take(limit).ToList();
        }

        // a number of the guild configs row
        internal static object Config(string key)
        {
            return ParseServer.Objects("GuildConfig").First()[key];
        }

        private static Dictionary<string, object> Id(int id)
        {
            return new Dictionary<string, object> { { "id", id } };
        }

        internal static Dictionary<string, object> MemberOf(string userId)
        {
            return ParseServer.Objects("GuildMember").Find(m => Equals(m["userId"], userId));
        }

        internal static IEnumerable<Dictionary<string, object>> Members(string guildId)
        {
            return ParseServer.Objects("GuildMember").Where(m => Equals(m["guildId"], guildId));
        }

        private static List<Dictionary<string, object>> RequestsOf(string userId)
        {
            return ParseServer.Objects("GuildRequest").Where(r => Equals(r["userId"], userId)).ToList();
        }

        private static List<Dictionary<string, object>> RequestsTo(string guildId)
        {
            return ParseServer.Objects("GuildRequest").Where(r => Equals(r["guildId"], guildId)).ToList();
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
        internal static Dictionary<string, object> Guild(Dictionary<string, object> row)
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

        // the player becomes a member and their requests go; answers { id: 1 }, the guild and its members
        private static string Join(string guildId, Dictionary<string, object> values)
        {
            AddMember(guildId, 1, values);
            ParseServer.Objects("GuildRequest").RemoveAll(r => Equals(r["userId"], values["userId"]));
            var result = new List<object> { Id(1) };
            result.AddRange(GuildWithMembers(guildId));
            return JsonConvert.SerializeObject(result);
        }

        private static Dictionary<string, object> AddMember(string guildId, int positionType, Dictionary<string, object> values)
        {
            DateTime now = ParseServer.Now;
            var member = new Dictionary<string, object>
            {
                { "guildId", guildId }, { "userId", values["userId"] }, { "memberName", values["memberName"] }, { "positionType", positionType },
                { "dateJoined", now }, { "lastActive", now }, { "dressSkin", values["dressSkin"] }, { "petSkin", values["petSkin"] }
            };
            // an accepted request brings no pet counts (the game then reads its defaults); a leader's accept brings the light seed members
            foreach (string key in new[] { "petSkinCount", "petDamage", "lightSeedMembers" })
            {
                object value;
                if (values.TryGetValue(key, out value))
                {
                    member[key] = value;
                }
            }
            return ParseServer.Add("GuildMember", member);
        }

        // the guild's boss as it is now: made the first time it is asked for; a killed one back at full health (and the damages cleared) once its spawn date has come
        internal static Dictionary<string, object> BossOf(string guildId)
        {
            FindGuild(guildId);
            Dictionary<string, object> boss = ParseServer.Objects("GuildBoss").Find(b => Equals(b["guildId"], guildId));
            if (boss == null)
            {
                object health = Config("guildBossMaxHealth");
                boss = ParseServer.Add("GuildBoss", new Dictionary<string, object>
                {
                    { "guildId", guildId }, { "bossHealth", health }, { "bossMaxHealth", health }, { "bossKillCount", 0 },
                    { "nextSpawnDate", ParseServer.Now }, { "memberInCombat", new List<object>() }
                });
            }
            else if (Convert.ToInt32(boss["bossHealth"]) <= 0 && (DateTime)boss["nextSpawnDate"] <= ParseServer.Now)
            {
                ParseServer.Save("GuildBoss", (string)boss["objectId"], new Dictionary<string, object> { { "bossHealth", boss["bossMaxHealth"] }, { "memberInCombat", new List<object>() } });
                foreach (Dictionary<string, object> member in Members(guildId).ToList())
                {
                    ParseServer.Save("GuildMember", (string)member["objectId"], new Dictionary<string, object> { { "guildBossDamage", 0 } });
                }
            }
            return boss;
        }
    }
}
