// Stand-in for the Parse SDK's ParseUser: the signed-in user of this device, kept in PlayerPrefs as the SDK keeps it, over
// the users of ParseServer's "_User" class, which are found or made by their third-party auth data (authData.<type>.id).
// The server is in-process, so a user this device keeps is put back in the store when the store no longer has it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        private const string CLASS_NAME = "_User";
        private const string CURRENT_USER_KEY = "Parse.CurrentUser";

        private class StoredUser
        {
            public string objectId;
            public string username;
            public Dictionary<string, Dictionary<string, object>> authData;
        }

        private static ParseUser s_currentUser;
        // the PlayerPrefs file s_currentUser belongs to: a new process (Engine.Reset) or another save reads its own
        private static string s_currentUserFile;

        private ParseUser() : base(CLASS_NAME)
        {
        }

        // null while nobody is signed in
        public static ParseUser CurrentUser
        {
            get
            {
                bool kept = PlayerPrefs.HasKey(CURRENT_USER_KEY);
                if (s_currentUserFile != PlayerPrefs.s_file)
                {
                    s_currentUser = null;
                    s_currentUserFile = PlayerPrefs.s_file;
                }
                if (s_currentUser == null && kept)
                {
                    StoredUser stored = JsonConvert.DeserializeObject<StoredUser>(PlayerPrefs.GetString(CURRENT_USER_KEY));
                    var row = new Dictionary<string, object>();
                    row["objectId"] = stored.objectId;
                    row["username"] = stored.username;
                    row["authData"] = ParseServer.Encode(stored.authData);
                    s_currentUser = new ParseUser();
                    s_currentUser.Load(row);
                }
                return s_currentUser;
            }
        }

        public string Username
        {
            get { return Get<string>("username"); }
        }

        public IDictionary<string, IDictionary<string, object>> AuthData
        {
            get
            {
                var authData = new Dictionary<string, IDictionary<string, object>>();
                foreach (var pair in (Dictionary<string, object>)this["authData"])
                {
                    authData[pair.Key] = new Dictionary<string, object>((Dictionary<string, object>)pair.Value);
                }
                return authData;
            }
        }

        // Signs in the user that has this auth data, or signs up a new one with a random username.
        public static Task<ParseUser> LogInWithAsync(string authType, IDictionary<string, object> data)
        {
            Dictionary<string, object> row = FindByAuthData(authType, data);
            if (row == null)
            {
                var authData = new Dictionary<string, object>();
                authData[authType] = data;
                var fields = new Dictionary<string, object>();
                fields["username"] = Guid.NewGuid().ToString("N").Substring(0, 25);
                fields["authData"] = authData;
                row = ParseServer.Add(CLASS_NAME, fields);
            }
            var user = new ParseUser();
            user.Load(row);
            s_currentUser = user;
            user.Store();
            return Task.FromResult(user);
        }

        // Adds the auth data to this user; fails with AccountAlreadyLinked when another user has it.
        public Task LinkWithAsync(string authType, IDictionary<string, object> data)
        {
            Dictionary<string, object> owner = FindByAuthData(authType, data);
            if (owner != null && (string)owner["objectId"] != ObjectId)
            {
                return Task.FromException(new ParseException(ParseException.ErrorCode.AccountAlreadyLinked, "this auth is already used"));
            }
            Dictionary<string, object> row = ServerRow();
            ((Dictionary<string, object>)row["authData"])[authType] = ParseServer.Encode(data);
            row["updatedAt"] = ParseServer.Now;
            ParseServer.Write();
            Load(row);
            Store();
            return Task.CompletedTask;
        }

        public static void LogOut()
        {
            s_currentUser = null;
            PlayerPrefs.DeleteKey(CURRENT_USER_KEY);
            PlayerPrefs.Save();
        }

        private static Dictionary<string, object> FindByAuthData(string authType, IDictionary<string, object> data)
        {
            string id = Convert.ToString(data["id"]);
            return ParseServer.Objects(CLASS_NAME).FirstOrDefault(row =>
            {
                object authData, auth;
                return row.TryGetValue("authData", out authData) && ((Dictionary<string, object>)authData).TryGetValue(authType, out auth)
                    && Convert.ToString(((Dictionary<string, object>)auth)["id"]) == id;
            });
        }

        private Dictionary<string, object> ServerRow()
        {
            Dictionary<string, object> row = ParseServer.Objects(CLASS_NAME).Find(r => (string)r["objectId"] == ObjectId);
            if (row == null)
            {
                row = new Dictionary<string, object>();
                row["objectId"] = ObjectId;
                row["username"] = Username;
                row["authData"] = ParseServer.Encode(this["authData"]);
                row["createdAt"] = ParseServer.Now;
                row["updatedAt"] = row["createdAt"];
                ParseServer.Objects(CLASS_NAME).Add(row);
            }
            return row;
        }

        private void Store()
        {
            var stored = new StoredUser { objectId = ObjectId, username = Username, authData = new Dictionary<string, Dictionary<string, object>>() };
            foreach (var pair in AuthData)
            {
                stored.authData[pair.Key] = new Dictionary<string, object>(pair.Value);
            }
            PlayerPrefs.SetString(CURRENT_USER_KEY, JsonConvert.SerializeObject(stored));
            PlayerPrefs.Save();
        }
    }
}
