/*
 * Each sign-in route first asks its provider for an id; Facebook and Apple also supply a token.
 * SignIn then builds a Parse authData map and starts either LinkWithAsync on the current user or
 * LogInWithAsync. A coroutine polls that Task each frame and turns the outcome into a CloudResult
 * for the optional callback. After a successful login the account username is compared with
 * CloudSaveID in PlayerPrefs, and REQUIRE_RESTART is reported when the local save belongs to
 * another account. Link state is read from the keys of the current user's AuthData.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.Unity;
using Parse;
using UnityEngine;

// The player's Parse account: an anonymous one from the first start, which Facebook, the game service
// (Google Play / Game Center) or Sign in with Apple can be linked to or logged in with
public class CloudSaveManager : MonoSingleton<CloudSaveManager>
{
    /// <summary>
    /// NO_INTERNET is also returned for any failed or cancelled provider or Parse step, not only
    /// for a missing connection.
    /// </summary>
    public enum CloudResult
    {
        SUCCESS,
        NO_INTERNET,
        REQUIRE_RESTART,
        ACCOUNT_ALREADY_LINKED
    }

    /// <summary>
    /// These strings are both the keys of ParseUser.AuthData and the provider names sent when
    /// logging in or linking.
    /// </summary>
    private const string AUTH_ANONYMOUS = "anonymous";
    private const string AUTH_FACEBOOK = "facebook";
    private const string AUTH_GOOGLE_PLAY = "google";
    private const string AUTH_GAME_CENTER = "gamecenter";
    private const string AUTH_SIWA = "apple";

    public bool IsCloudSaveEnabled { get; set; }

    public bool IsUserLoggedIn
    {
        get { return ParseUser.CurrentUser != null; }
    }

    public string UserId
    {
        get { return IsUserLoggedIn ? ParseUser.CurrentUser.ObjectId : string.Empty; }
    }

    public string Username
    {
        get { return IsUserLoggedIn ? ParseUser.CurrentUser.Username : string.Empty; }
    }

    // Username of the account the local save belongs to
    public string CloudSaveID
    {
        // Empty when never set. Every set is flushed to disk at once.
        get { return PlayerPrefs.GetString(SaveDataDefination.CLOUD_SAVE_ID, string.Empty); }
        set
        {
            PlayerPrefs.SetString(SaveDataDefination.CLOUD_SAVE_ID, value);
            PlayerPrefs.Save();
        }
    }

    public bool IsUserFacebookLinked { get { return IsLinked(AUTH_FACEBOOK); } }
    public bool IsUserGooglePlayLinked { get { return IsLinked(AUTH_GOOGLE_PLAY); } }
    public bool IsUserGameCenterLinked { get { return IsLinked(AUTH_GAME_CENTER); } }
    public bool IsUserSiwaLinked { get { return IsLinked(AUTH_SIWA); } }
    /// <summary>
    /// Checks Game Center or Google Play depending on the current platform.
    /// </summary>
    public bool IsUserGameServiceLinked { get { return IsLinked(GameServiceAuthType); } }

    public string UserGameServiceId
    {
        // Returns the "id" entry that the platform's game service stored in the current user's
        // AuthData, or empty when that service is not linked.
        get { return IsUserGameServiceLinked ? (string)ParseUser.CurrentUser.AuthData[GameServiceAuthType]["id"] : string.Empty; }
    }

    private string GameServiceAuthType
    {
        // Every platform other than iOS uses the Google Play key.
        get { return GameSystem.m_currPlatform == GameSystem.PLATFORM.iOS ? AUTH_GAME_CENTER : AUTH_GOOGLE_PLAY; }
    }

    protected override void init()
    {
        base.init();

        // A player without an account plays under an anonymous one
        if (!IsUserLoggedIn)
        {
            // The callback is null, so the result of this automatic sign-in is dropped.
            SignInAsAnonymous(null);
        }
    }

    /// <summary>
    /// A new GUID is used as the id each time. This goes through LoginRoutine like any other login,
    /// so a CloudSaveID that already holds another username yields REQUIRE_RESTART and is replaced
    /// by the new anonymous username.
    /// </summary>
    public void SignInAsAnonymous(Callback<CloudResult> callback)
    {
        SignIn(false, AUTH_ANONYMOUS, System.Guid.NewGuid().ToString(), null, callback);
    }

    public void LoginWithFacebook(Callback<CloudResult> callback)
    {
        SignInWithFacebook(false, callback);
    }

    public void LinkWithFacebook(Callback<CloudResult> callback)
    {
        SignInWithFacebook(true, callback);
    }

    public void LoginWithGameService(Callback<CloudResult> callback)
    {
        SignInWithGameService(false, callback);
    }

    public void LinkWithGameService(Callback<CloudResult> callback)
    {
        SignInWithGameService(true, callback);
    }

    public void LoginWithSiwa(Callback<CloudResult> callback)
    {
        SignInWithSiwa(false, callback);
    }

    public void LinkWithSiwa(Callback<CloudResult> callback)
    {
        SignInWithSiwa(true, callback);
    }

    public void Logout(Callback<CloudResult> callback)
    {
        // Refuses when offline. When online it clears the Parse current user, after which
        // IsUserLoggedIn is false.
        if (!NetworkUtils.IsConnectionReachable())
        {
            callback(CloudResult.NO_INTERNET);
            return;
        }

        ParseUser.LogOut();
        callback(CloudResult.SUCCESS);
    }

    private void SignInWithFacebook(bool link, Callback<CloudResult> callback)
    {
        // Only public_profile is requested. A null access token covers a cancelled or failed
        // Facebook login and is reported as NO_INTERNET.
        FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, (ILoginResult result) =>
        {
            if (result.AccessToken == null)
            {
                Finish(callback, CloudResult.NO_INTERNET);
                return;
            }
            // The Facebook user id becomes the Parse auth id, and the token string becomes its
            // token.
            SignIn(link, AUTH_FACEBOOK, result.AccessToken.UserId, result.AccessToken.TokenString, callback);
        });
    }

    private void SignInWithGameService(bool link, Callback<CloudResult> callback)
    {
        // Any GSCode other than SUCCESS ends the flow before Parse is contacted.
        GameAgent.Instance.connect((GSCode code) =>
        {
            if (code != GSCode.SUCCESS)
            {
                Finish(callback, CloudResult.NO_INTERNET);
                return;
            }
            // The game service's account id is sent without a token.
            SignIn(link, GameServiceAuthType, GameAgent.Instance.getAccountId(), null, callback);
        });
    }

    private void SignInWithSiwa(bool link, Callback<CloudResult> callback)
    {
        SiwaAgent.Instance.Login((GSCode code, string message) =>
        {
            if (code != GSCode.SUCCESS)
            {
                Debug.LogWarning("[CLOUD_SAVE] Sign in with Apple failed: " + message);
                Finish(callback, CloudResult.NO_INTERNET);
                return;
            }
            // Apple's user id and identity token are sent to Parse as id and token.
            SignIn(link, AUTH_SIWA, SiwaAgent.Instance.GetUserId(), SiwaAgent.Instance.GetIdToken(), callback);
        });
    }

    // Logs in with (or links to the current user) the account that has this id at the auth provider
    private void SignIn(bool link, string authType, string id, string token, Callback<CloudResult> callback)
    {
        // Checked here because every route ends in this method, including the anonymous sign-in,
        // which has no provider step of its own.
        if (!NetworkUtils.IsConnectionReachable())
        {
            Finish(callback, CloudResult.NO_INTERNET);
            return;
        }

        Dictionary<string, object> authData = new Dictionary<string, object>();
        authData.Add("id", id);
        // A null token leaves only the id in authData, as happens for anonymous and game service
        // sign-in.
        if (token != null)
        {
            authData.Add("token", token);
        }

        if (link)
        {
            // Linking dereferences CurrentUser, so there must be a logged-in user. It adds this
            // provider to that user's AuthData rather than switching accounts.
            StartCoroutine(LinkRoutine(ParseUser.CurrentUser.LinkWithAsync(authType, authData), callback));
        }
        else
        {
            // Logging in replaces CurrentUser with the account tied to this id, which may not be
            // the account now playing.
            StartCoroutine(LoginRoutine(ParseUser.LogInWithAsync(authType, authData), callback));
        }
    }

    private IEnumerator LoginRoutine(Task<ParseUser> task, Callback<CloudResult> callback)
    {
        // Polling the Task from a coroutine keeps the result handling and the PlayerPrefs writes
        // on Unity's main thread.
        while (!task.IsCompleted)
        {
            yield return null;
        }

        CloudResult result = GetResult(task);
        if (result == CloudResult.SUCCESS)
        {
            // The local save belongs to another account: the game restarts as this one
            if (!string.IsNullOrEmpty(CloudSaveID) && CloudSaveID != Username)
            {
                result = CloudResult.REQUIRE_RESTART;
            }
            // Set even when the names match or nothing was stored, so the first login ties the
            // local save to this username.
            CloudSaveID = Username;
        }

        Finish(callback, result);
    }

    private IEnumerator LinkRoutine(Task task, Callback<CloudResult> callback)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }

        Finish(callback, GetResult(task));
    }

    /// <summary>
    /// Success means the Task neither faulted nor was cancelled.
    /// </summary>
    private CloudResult GetResult(Task task)
    {
        if (!task.IsFaulted && !task.IsCanceled)
        {
            return CloudResult.SUCCESS;
        }

        // Task exceptions come wrapped in an AggregateException. Only its first inner exception is
        // checked for Parse's AccountAlreadyLinked code.
        ParseException parseException = task.Exception == null ? null : task.Exception.InnerException as ParseException;
        if (parseException != null && parseException.Code == ParseException.ErrorCode.AccountAlreadyLinked)
        {
            return CloudResult.ACCOUNT_ALREADY_LINKED;
        }

        // A cancelled Task carries no exception, hence the "cancelled" text.
        Debug.LogWarning("[CLOUD_SAVE] Sign in failed: " + (task.Exception == null ? "cancelled" : task.Exception.InnerException.Message));
        return CloudResult.NO_INTERNET;
    }

    private bool IsLinked(string authType)
    {
        // False when there is no current user, so every Is...Linked property reads false after
        // Logout.
        return IsUserLoggedIn && ParseUser.CurrentUser.AuthData.ContainsKey(authType);
    }

    private void Finish(Callback<CloudResult> callback, CloudResult result)
    {
        // Lets every route that ends in Finish accept a null callback.
        if (callback != null)
        {
            callback(result);
        }
    }
}
