// Stand-in for the game's Parse cloud code of the live-ops token hunt (LiveOpsTokenHunt, TokenHuntDataSettings): answered from the store and its clock.
//
// Store classes (dates UTC):
//   "TokenHunt"        { eventCode, startDate, endDate }: a hunt (its objectId is the game's eventId); it runs from its start to its end.
//                      The game loads the latest hunt of its code that has started (an ended one too, for its result).
//   "TokenHuntReward"  { rankId, tokenGoalType, tokenNeeded, staff, lightstone, commonMat, rareMat, lightseed }: the reward tiers,
//                      as the designers upload them (uploadTokenHuntData replaces them); tokenGoalType is TOKEN_GOAL_TYPE's number:
//                      0 TokenGained and 2 TokenParticipation are met with tokenNeeded tokens, 1 TokenChallenge within the top tokenNeeded percent.
//   "TokenHuntScore"   { user, eventId, eventCode, token, claimed, [playerName], [dressSkin] }: a player's tokens in a hunt, made and added to
//                      by the player's uploads; claimed once the reward is taken. Other players are the rows the store holds (name and dress optional).
// A player's rank in a hunt: the players with tokens sorted by tokens; rankId is the highest tier met (0 without a token).
// A hunt's rows in a data file name it by an objectId the file gives it. Only an upload is encrypted ({ values: ISec(JSON) }); results are
// plain JSON texts, or the game's codes: "2000" the hunt is not running (an upload), "2001" no such player or reward, "2002" no hunt.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Parse
{
    internal static class TokenHuntCloudCode
    {
        internal static void Register()
        {
            ParseServer.RegisterFunction("loadLiveOpsEvt", p =>
            {
                Dictionary<string, object> hunt = ParseServer.Objects("TokenHunt").Where(h => Equals(h["eventCode"], p["eventCode"]) && Start(h) <= ParseServer.Now)
                    .OrderByDescending(Start).FirstOrDefault();
                if (hunt == null)
                {
                    return "2002";
                }
                return JsonConvert.SerializeObject(new Dictionary<string, object> { { "objectId", hunt["objectId"] }, { "eventCode", hunt["eventCode"] }, { "startDate", Start(hunt) }, { "endDate", End(hunt) } });
            });
            ParseServer.RegisterFunction("getTokenHuntRewardData", p => JsonConvert.SerializeObject(Rewards()));
            ParseServer.RegisterFunction("uploadTokenHuntData", p =>
            {
                var tiers = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>((string)p["uploadData"]);
                ParseServer.Objects("TokenHuntReward").Clear();
                foreach (Dictionary<string, object> tier in tiers)
                {
                    ParseServer.Add("TokenHuntReward", tier.ToDictionary(f => f.Key.Substring(2, 1).ToLowerInvariant() + f.Key.Substring(3), f => f.Value));
                }
                return "true";
            });
            ParseServer.RegisterFunction("getTokenHuntMemberData", p => JsonConvert.SerializeObject(Member(Hunt(p["eventId"]), (string)p["userId"])));
            ParseServer.RegisterFunction("uploadTokenHuntScore", p =>
            {
                Dictionary<string, object> values = CloudCode.Decrypt(p);
                Dictionary<string, object> hunt = Hunt(values["eventId"]);
                string user = (string)values["userId"];
                if (string.IsNullOrEmpty(user))
                {
                    return "2001";
                }
                if (hunt == null || ParseServer.Now < Start(hunt) || End(hunt) < ParseServer.Now)
                {
                    return "2000";
                }
                Dictionary<string, object> score = Score(hunt, user);
                if (score == null)
                {
                    ParseServer.Add("TokenHuntScore", new Dictionary<string, object> { { "user", user }, { "eventId", hunt["objectId"] }, { "eventCode", hunt["eventCode"] }, { "token", 0 }, { "claimed", false } });
                    score = Score(hunt, user);
                }
                ParseServer.Save("TokenHuntScore", (string)score["objectId"], new Dictionary<string, object> { { "token", Convert.ToInt64(score["token"]) + Convert.ToInt64(values["score"]) } });
                return JsonConvert.SerializeObject(Member(hunt, user));
            });
            ParseServer.RegisterFunction("getTokenHuntResult", p =>
            {
                string user = (string)p["userId"];
                Dictionary<string, object> hunt = ParseServer.Objects("TokenHunt").Where(h => End(h) < ParseServer.Now && Unclaimed(h, user)).OrderByDescending(End).FirstOrDefault();
                var result = new Dictionary<string, object> { { "rankId", 0 }, { "completedEventId", string.Empty } };
                if (hunt != null)
                {
                    int rankId = Member(hunt, user).rankId;
                    result["rankId"] = rankId;
                    result["completedEventId"] = hunt["objectId"];
                    result["rewardResult"] = Reward(rankId);
                }
                return JsonConvert.SerializeObject(result);
            });
            ParseServer.RegisterFunction("claimTokenHuntRewards", p =>
            {
                string user = (string)p["userId"];
                Dictionary<string, object> hunt = Hunt(p["eventId"]);
                int rankId = Member(hunt, user).rankId;
                if (hunt == null || ParseServer.Now <= End(hunt) || !Unclaimed(hunt, user) || rankId == 0)
                {
                    return "2001";
                }
                ParseServer.Save("TokenHuntScore", (string)Score(hunt, user)["objectId"], new Dictionary<string, object> { { "claimed", true } });
                return JsonConvert.SerializeObject(new Dictionary<string, object> { { "rewardResult", Reward(rankId) } });
            });
            ParseServer.RegisterFunction("getTokenHuntRanking", p =>
            {
                Dictionary<string, object> hunt = Hunt(p["eventId"]);
                if (hunt == null)
                {
                    throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
                }
                return JsonConvert.SerializeObject(Ranking(hunt).Select(RankingRow));
            });
            ParseServer.RegisterFunction("getPrevTokenHuntRanking", p =>
            {
                Dictionary<string, object> hunt = ParseServer.Objects("TokenHunt").Where(h => Equals(h["eventCode"], p["eventCode"]) && End(h) < ParseServer.Now)
                    .OrderByDescending(End).FirstOrDefault();
                if (hunt == null)
                {
                    throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No previous token hunt");
                }
                return JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "startDate", Start(hunt) }, { "endDate", End(hunt) }, { "token", Member(hunt, ParseUser.CurrentUser.ObjectId).token },
                    { "rank", Ranking(hunt).Select(RankingRow) }
                });
            });
        }

        private class MemberData
        {
            public int rankId;
            public long token;
            public int topPercentage;
            public int tokenCollectedRank;
        }

        private static DateTime Start(Dictionary<string, object> hunt)
        {
            return (DateTime)hunt["startDate"];
        }

        private static DateTime End(Dictionary<string, object> hunt)
        {
            return (DateTime)hunt["endDate"];
        }

        private static Dictionary<string, object> Hunt(object eventId)
        {
            return ParseServer.Objects("TokenHunt").Find(h => Equals(h["objectId"], eventId));
        }

        private static List<Dictionary<string, object>> Rewards()
        {
            return ParseServer.Objects("TokenHuntReward").OrderBy(r => Convert.ToInt32(r["rankId"])).Select(r =>
                new[] { "rankId", "tokenGoalType", "tokenNeeded", "staff", "lightstone", "commonMat", "rareMat", "lightseed" }.ToDictionary(f => f, f => r[f])).ToList();
        }

        private static Dictionary<string, object> Reward(int rankId)
        {
            return Rewards().Find(r => Convert.ToInt32(r["rankId"]) == rankId);
        }

        private static Dictionary<string, object> Score(Dictionary<string, object> hunt, string user)
        {
            return ParseServer.Objects("TokenHuntScore").Find(s => Equals(s["eventId"], hunt["objectId"]) && (string)s["user"] == user);
        }

        private static bool Unclaimed(Dictionary<string, object> hunt, string user)
        {
            Dictionary<string, object> score = Score(hunt, user);
            return score != null && !Equals(score.GetValueOrDefault("claimed"), true);
        }

        // the players with tokens in the hunt, most first
        private static List<Dictionary<string, object>> Ranking(Dictionary<string, object> hunt)
        {
            return ParseServer.Objects("TokenHuntScore").Where(s => Equals(s["eventId"], hunt["objectId"]) && Convert.ToInt64(s["token"]) > 0)
                .OrderByDescending(s => Convert.ToInt64(s["token"])).ToList();
        }

        private static Dictionary<string, object> RankingRow(Dictionary<string, object> score)
        {
            var row = new Dictionary<string, object> { { "objectId", score["user"] }, { "token", score["token"] } };
            foreach (string field in new[] { "playerName", "dressSkin" })
            {
                if (score.ContainsKey(field))
                {
                    row[field] = score[field];
                }
            }
            return row;
        }

        private static MemberData Member(Dictionary<string, object> hunt, string user)
        {
            var member = new MemberData { tokenCollectedRank = 101 };
            if (hunt == null)
            {
                return member;
            }
            List<Dictionary<string, object>> ranking = Ranking(hunt);
            int position = ranking.FindIndex(s => (string)s["user"] == user) + 1;
            if (position == 0)
            {
                return member;
            }
            member.token = Convert.ToInt64(ranking[position - 1]["token"]);
            member.topPercentage = (int)Math.Ceiling(position * 100.0 / ranking.Count);
            member.tokenCollectedRank = Math.Min(position, 101);
            foreach (Dictionary<string, object> reward in Rewards())
            {
                bool met = Convert.ToInt32(reward["tokenGoalType"]) == 1 ? member.topPercentage <= Convert.ToInt32(reward["tokenNeeded"]) : member.token >= Convert.ToInt64(reward["tokenNeeded"]);
                if (met)
                {
                    member.rankId = Math.Max(member.rankId, Convert.ToInt32(reward["rankId"]));
                }
            }
            return member;
        }
    }
}
