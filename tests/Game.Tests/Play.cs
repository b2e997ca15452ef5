using System;
using System.IO;
using Parse;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game the way host/ does (a save folder, scene 0, frames) and plays it through the same touches.
public static class Play
{
    /// <summary>
    /// Holds the console output of the current run only. Start replaces it, so NoErrors and log
    /// checks see nothing from before the last Start.
    /// </summary>
    public static StringWriter Log;

    public static string NewSave()
    {
        // A new folder for each call, so no two tests share a save. Start creates it.
        return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    }

    public static void Start(string save, bool resetServer = true)
    {
        // the server stops first, its clock at the time the engine's last run reached
        if (resetServer)
        {
            // Leaving this out keeps the server's clock offset and data, which a restart of the
            // same player relies on.
            ParseServer.Reset();
        }
        Engine.Reset();
        Engine.DataPath = save;
        // a new process: the save's statics as the game starts them
        SaveSystem.m_lastSaveTime = 0f;
        SaveSystem.IsSaveEnabled = true;
        GameAgent.ResetForTest();
        Directory.CreateDirectory(save);
        Log = new StringWriter();
        // Exception text the game writes to the console lands in Log, where NoErrors looks for it.
        Console.SetOut(Log);
        SceneManager.LoadScene(0);
        // Three seconds of frames let scene 0 start its managers before a test reads or presses
        // anything.
        Engine.Run(3f);
    }

    public static void Quit()
    {
        Engine.Quit();
        // One frame so the quit request is handled.
        Engine.Step();
    }

    public static void Click(string path)
    {
        GameObject target = Engine.Find(path);
        Assert.True(target != null && target.activeInHierarchy, "nothing to press at " + path);
        target.GetComponent<tk2dUIItem>().SimulateClick();
        Engine.Step();
    }

    // what the scene's tk2dUIItem sent to the object at that path (the host's "click <path> <method>")
    public static void Click(string path, string method)
    {
        GameObject target = Engine.Find(path);
        Assert.True(target != null && target.activeInHierarchy, "nothing to press at " + path);
        target.SendMessage(method);
        Engine.Step();
    }

    public static void Tap(float x, float y)
    {
        // x and y are world coordinates, turned into screen ones through the main camera. Press
        // and release fall on separate frames so the game sees both.
        Input.SimulatePress(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)));
        Engine.Step();
        Input.SimulateRelease();
        Engine.Step();
    }

    public static bool Shows(string path)
    {
        GameObject target = Engine.Find(path);
        return target != null && target.activeInHierarchy;
    }

    public static void NoErrors()
    {
        // Only logged System exceptions fail this. Other error text passes.
        Assert.DoesNotContain("Error: System.", Log.ToString());
    }

    // a player who has finished the new player's tutorial, as the game saves one
    public static void StartPastTheTutorial(string save)
    {
        Start(save);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        tutorial.m_prefixRedFairyIntro = tutorial.m_prefixFirstUmbraIntro = tutorial.m_prefixFirstFairyUpgrade = tutorial.m_prefixFirstBossIntro = true;
        tutorial.m_prefixAwakenFairy = tutorial.m_prefixLumiCatch = tutorial.m_prefixLumiEnd = true;
        tutorial.m_currStep = TutorialManager.TUTORIAL_PREFIX_STEP.EndOfPrefixTutorial;
        tutorial.ClearAllTutorial();
        // The flags count only once saved: the game is started again from the save, keeping the
        // server, so the test begins from a loaded player.
        SaveSystem.SaveGame(false);
        Start(save, false);
    }

    // taps on the field until the tutorial says that line, then answers it and the next
    public static void TapUntilTheTutorialSays(string line, int taps)
    {
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        // Stops after the given taps even if the line never shows. The two answers are clicked
        // anyway.
        for (int i = 0; i < taps && tutorial.m_tutorialPopUp.m_dialogTxt.text != line; i++)
        {
            Tap(0, 1);
            Engine.Run(0.3f);
        }
        // Lets the popup settle before its two answers.
        Engine.Run(1.2f);
        Click("TutorialManager/m_tutorialPopUp/m_uiItem");
        Click("TutorialManager/m_tutorialPopUp/m_uiItem");
    }

    // the new player's first steps: the red fairy's introduction, then the walk to the first umbra
    public static void FirstFairyIntroduction()
    {
        // There is no cap: this loops until the introduction's flag is set.
        while (!ManagerBase<TutorialManager>.Instance.m_prefixRedFairyIntro)
        {
            Engine.Run(1.2f);
            Click("TutorialManager/m_tutorialPopUp/m_uiItem");
            Click("StageManager/TapCollider");
        }
    }
}
