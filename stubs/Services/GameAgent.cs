// Stand-in for the studio's native game-service bridge (GameAgent: Google Play Games on Android, Game Center on iOS).
// The player is signed out until connect is called; connecting signs in this device's local account, whose id is made once
// and kept in PlayerPrefs. Reported achievements are recorded; the achievements screen is printed to standard output.
using System;
using System.Collections.Generic;
using UnityEngine;

// result code of the studio's sign-in bridges (GameAgent, SiwaAgent)
public enum GSCode
{
    SUCCESS
}

public class GameAgent
{
    private const string ACCOUNT_ID_KEY = "GameAgent.AccountId";

    private static GameAgent s_instance;

    private bool m_isInitialized;
    private bool m_isLogined;
    private Action<GSCode> m_extraLoginCallback;

    // achievement id -> progress reported (1 = unlocked)
    public readonly Dictionary<string, float> Achievements = new Dictionary<string, float>();

    public static GameAgent Instance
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
            s_instance = new GameAgent();
        }
    }

    // a new process: the bridge starts again signed out, without the login callbacks of the last run (tests start the game many times in one process)
    public static void ResetForTest()
    {
        s_instance = null;
    }

    public static bool getIsInitialized()
    {
        return s_instance != null && s_instance.m_isInitialized;
    }

    public void setupClient()
    {
        m_isInitialized = true;
    }

    public void addExtraLoginCallback(Action<GSCode> callback)
    {
        m_extraLoginCallback += callback;
    }

    public void connect(Action<GSCode> callback)
    {
        m_isInitialized = true;
        m_isLogined = true;
        if (callback != null)
        {
            callback(GSCode.SUCCESS);
        }
        if (m_extraLoginCallback != null)
        {
            m_extraLoginCallback(GSCode.SUCCESS);
        }
    }

    public bool isLogined()
    {
        return m_isLogined;
    }

    public string getAccountId()
    {
        if (!m_isLogined)
        {
            return string.Empty;
        }
        if (!PlayerPrefs.HasKey(ACCOUNT_ID_KEY))
        {
            PlayerPrefs.SetString(ACCOUNT_ID_KEY, "g" + Guid.NewGuid().ToString("N"));
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString(ACCOUNT_ID_KEY);
    }

    public void showAchievementUI()
    {
        Console.WriteLine("[GameAgent] Achievements of " + (m_isLogined ? getAccountId() : "nobody (signed out)") + ": " + Achievements.Count + " reported");
    }

    public void reportAchievement(string achievementId, float progress)
    {
        if (m_isLogined)
        {
            Achievements[achievementId] = progress;
        }
    }
}
