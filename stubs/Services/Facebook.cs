// Stand-in for the Facebook SDK for Unity (Facebook.Unity): logging in succeeds with this device's local Facebook
// account, whose user id is made once and kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public class AccessToken
    {
        public string UserId { get; private set; }
        public string TokenString { get; private set; }

        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }
    }

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
    }

    public static class FB
    {
        private const string USER_ID_KEY = "FB.UserId";

        private class LoginResult : ILoginResult
        {
            public AccessToken AccessToken { get; set; }
        }

        /// <summary>
        /// The permissions are ignored and no login dialog is shown: the callback runs at once,
        /// before this returns, unlike the SDK.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (!PlayerPrefs.HasKey(USER_ID_KEY))
            {
                PlayerPrefs.SetString(USER_ID_KEY, new System.Random().Next(100000000, int.MaxValue).ToString());
                PlayerPrefs.Save();
            }
            string userId = PlayerPrefs.GetString(USER_ID_KEY);
            callback(new LoginResult { AccessToken = new AccessToken(userId, "token." + userId + "." + Guid.NewGuid().ToString("N")) });
        }
    }
}
