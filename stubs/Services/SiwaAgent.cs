// Stand-in for the studio's native Sign in with Apple bridge (SiwaAgent): supported on iOS only, like the real one.
// The player is signed out until Login is called; signing in succeeds with this device's local Apple ID, whose user id
// is made once and kept in PlayerPrefs.
using System;
using UnityEngine;

public enum SiwaCredentialState
{
    Authorized,
    NotFound
}

public class SiwaAgent
{
    private const string USER_ID_KEY = "SiwaAgent.UserId";

    private static SiwaAgent s_instance;

    private bool m_isLogined;

    public static SiwaAgent Instance
    {
        get
        {
            createInstanceIfNeed();
            return s_instance;
        }
    }

    public static void createInstanceIfNeed()
    {
        if (s_instance == null)
        {
            s_instance = new SiwaAgent();
        }
    }

    public bool isSupported()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public void Login(Action<GSCode, string> callback)
    {
        m_isLogined = true;
        callback(GSCode.SUCCESS, GetUserId());
    }

    public string GetUserId()
    {
        if (!m_isLogined)
        {
            return string.Empty;
        }
        if (!PlayerPrefs.HasKey(USER_ID_KEY))
        {
            PlayerPrefs.SetString(USER_ID_KEY, "000000." + Guid.NewGuid().ToString("N") + ".0000");
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString(USER_ID_KEY);
    }

    // the identity token Apple signs for the user
    public string GetIdToken()
    {
        return m_isLogined ? "idtoken." + GetUserId() : string.Empty;
    }

    // the one-time authorization code of the last sign-in
    public string GetAuthData()
    {
        return m_isLogined ? "code." + GetUserId() : string.Empty;
    }

    public void CheckCredential(string userId, Action<SiwaCredentialState> callback)
    {
        callback(m_isLogined && userId == GetUserId() ? SiwaCredentialState.Authorized : SiwaCredentialState.NotFound);
    }
}
