// Stand-in for the game's Parse cloud code: the functions the server stand-in answers, each from its store and clock.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evmevan.Security;
using Newtonsoft.Json;

namespace Parse
{
    internal static class CloudCode
    {
        // the pass phrase of the game's SecureUtils (CIPHER_PASS): parameters come as { values: ISec(JSON) }, results go back as ISec(JSON)
        private const string CIPHER_PASS = "<CIPHER_PASSWORD>";

        internal static void Register()
        {
            ParseServer.RegisterFunction("getServerUtcDateTime", p => ParseServer.Now.ToString("o", CultureInfo.InvariantCulture));

            // Gifts: "GlobalGift" rows { message, giftData, claimedBy: [user ids] } for everyone,
            // "UserGift" rows { user: user id, message, giftData, claimed } for one user; message and giftData are the game's JSON texts.
            ParseServer.RegisterFunction("getGlobalGifts", p => Encrypt(ParseServer.Objects("GlobalGift").Where(g => !ClaimedBy(g, ParseUser.CurrentUser.ObjectId)).Select(Gift)));
            ParseServer.RegisterFunction("getUserGifts", p =>
            {
                string user = (string)Decrypt(p)["userPtr"];
                return Encrypt(ParseServer.Objects("UserGift").Where(g => (string)g["user"] == user && !Equals(g.GetValueOrDefault("claimed"), true)).Select(Gift));
            });
            ParseServer.RegisterFunction("claimGlobalGift", p =>
            {
                Dictionary<string, object> gift = Find("GlobalGift", Decrypt(p));
                string user = ParseUser.CurrentUser.ObjectId;
                if (ClaimedBy(gift, user))
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Gift already claimed");
                }
                List<object> claimedBy = (List<object>)gift.GetValueOrDefault("claimedBy") ?? new List<object>();
                claimedBy.Add(user);
                ParseServer.Save("GlobalGift", (string)gift["objectId"], new Dictionary<string, object> { { "claimedBy", claimedBy } });
                return true;
            });
            ParseServer.RegisterFunction("claimUserGift", p =>
            {
                Dictionary<string, object> gift = Find("UserGift", Decrypt(p));
                if ((string)gift["user"] != ParseUser.CurrentUser.ObjectId || Equals(gift.GetValueOrDefault("claimed"), true))
                {
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Gift already claimed");
                }
                ParseServer.Save("UserGift", (string)gift["objectId"], new Dictionary<string, object> { { "claimed", true } });
                return true;
            });

            // Events: "GameEvent" rows { eventCode, startDate, graceDate, endDate } (dates UTC): an event is on from its start to its end;
            // the game plays it until its grace date and then offers the last chance until the end.
            ParseServer.RegisterFunction("getActiveEvents", p => Encrypt(ParseServer.Objects("GameEvent").Where(On)));
            ParseServer.RegisterFunction("checkEventStatus", p => ParseServer.Objects("GameEvent").Any(e => Equals(e["eventCode"], p["eventCode"]) && On(e)));

            // Favourite event dresses: "EventFavDress" rows { eventCode, dressId, dressType, ownedCount }, how many players own each dress;
            // the game sends its parameters plain and reads plain JSON back.
            ParseServer.RegisterFunction("getEventFavDressOwnedCount", p => JsonConvert.SerializeObject(ParseServer.Objects("EventFavDress").Where(d => Equals(d["eventCode"], p["eventCode"])).Select(FavDress)));
            ParseServer.RegisterFunction("addOwnedCountEventFavDress", p =>
            {
                Dictionary<string, object> dress = ParseServer.Objects("EventFavDress").Find(d => Equals(d["eventCode"], p["eventCode"]) && Equals(d["dressId"], p["dressId"]) && Equals(d["dressType"], p["dressType"]))
                    ?? ParseServer.Add("EventFavDress", new Dictionary<string, object> { { "eventCode", p["eventCode"] }, { "dressId", p["dressId"] }, { "dressType", p["dressType"] }, { "ownedCount", 0 } });
                dress = ParseServer.Save("EventFavDress", (string)dress["objectId"], new Dictionary<string, object> { { "ownedCount", (long)dress["ownedCount"] + 1 } });
                return JsonConvert.SerializeObject(FavDress(dress));
            });

            GuildCloudCode.Register();
            GuildBossCloudCode.Register();
            TokenHuntCloudCode.Register();
        }

        private static Dictionary<string, object> FavDress(Dictionary<string, object> row)
        {
            return new Dictionary<string, object> { { "dressId", row["dressId"] }, { "dressType", row["dressType"] }, { "ownedCount", row["ownedCount"] } };
        }

        private static bool On(Dictionary<string, object> gameEvent)
        {
            return (System.DateTime)gameEvent["startDate"] <= ParseServer.Now && ParseServer.Now <= (System.DateTime)gameEvent["endDate"];
        }

        internal static Dictionary<string, object> Decrypt(IDictionary<string, object> parameters)
        {
            string json;
            if (!new ISec(CIPHER_PASS).TryDecryptS(parameters["values"] as string, out json))
            {
                throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid parameters");
            }
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        }

        private static string Encrypt(object result)
        {
            return new ISec(CIPHER_PASS).EncryptS(JsonConvert.SerializeObject(result));
        }

        private static Dictionary<string, object> Find(string className, Dictionary<string, object> values)
        {
            string id = (string)values["giftId"];
            Dictionary<string, object> gift = ParseServer.Objects(className).Find(g => (string)g["objectId"] == id);
            if (gift == null)
            {
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
            }
            return gift;
        }

        private static bool ClaimedBy(Dictionary<string, object> gift, string user)
        {
            object claimedBy;
            return gift.TryGetValue("claimedBy", out claimedBy) && ((List<object>)claimedBy).Contains(user);
        }

        private static Dictionary<string, object> Gift(Dictionary<string, object> row)
        {
            return new Dictionary<string, object> { { "objectId", row["objectId"] }, { "message", row["message"] }, { "giftData", row["giftData"] } };
        }
    }
}
