/*
 * Changes scenes behind an overlay. LoadScene centres the overlay on the camera and closes it. The
 * close callback then loads the target scene and starts a coroutine. That coroutine waits until
 * the target scene is active and updates the current and previous scene. It then holds while a
 * loading task is assigned, pauses, and opens the overlay. Callbacks registered through
 * SetOnCompleteLoading run once when the overlay finishes opening. Init must run before LoadScene,
 * because it creates the overlay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public static class SceneTransitionSystem 
{
    public static SCENE CurrentScene 
    {
        get
        {
            return m_currentScene;
        }
    }

    public static SCENE PreviousScene
    {
        get
        {
            return m_previousScene;
        }
    }

    // Initialize class variables
    public static void Init()
    {
        // SCENE values are treated as build indices here and again when casting back to int in
        // OnCompleteClose and LoadingSceneRoutine.
        m_currentScene     = (SCENE)SceneManager.GetActiveScene().buildIndex;
        m_previousScene    = SCENE.None;

        // Every loads has overlay on top to transition them
        InitOverlay();
    }

    // Initialize overlay
    public static void InitOverlay()
    {
        GameObject overlayObj  = (GameObject)Resources.Load("General/DefaultOverlay");       
        GameObject overlayInst = GameObject.Instantiate(overlayObj);

        // Initialize callbacks
        m_overlayController = overlayInst.GetComponent<OverlayController>();
        m_overlayController.SetCallbackOpen(OnCompleteOpen);
        m_overlayController.SetCallbackClose(OnCompleteClose);
    }

    public static void LoadScene(SCENE scene)
    {
        // Set overlay's position in centre of main camera
        m_overlayController.transform.position = MainCameraSystem.MainCameraPos(-450f);
        m_overlayController.InitLoadingAnimations();

        m_enteringScene       = scene;

        m_overlayController.Close();
    }

    /// <summary>
    /// A scene sets this while loading to keep the overlay closed until AssignedTaskComplete runs;
    /// as a single bool, two assignments are cleared by one completion.
    /// </summary>
    public static void AssignLoadingTask()
    {
        m_taskAssigned = true;
    }

    public static void AssignedTaskComplete()
    {
        m_taskAssigned = false;
    }

    public static void SetOnCompleteLoading(Callback callback)
    {
        // Callbacks accumulate with += and are all cleared after the next overlay open.
        m_onCompleteTransition += callback;
    }

    // Callbacks
    private static void OnCompleteClose()
    {
        SceneManager.LoadScene((int)m_enteringScene);
        // Continue loading scene
        GameSystem.RunStaticClassCoroutine(LoadingSceneRoutine());
    }

    private static void OnCompleteOpen()
    {
        if(m_onCompleteTransition != null)
        {
            m_onCompleteTransition();

            m_onCompleteTransition = null;
        }
    }

    private static IEnumerator LoadingSceneRoutine()
    {
        // Wait until next scene is being loaded
        while(true)
        {
            Scene currScene = SceneManager.GetActiveScene();

            // The new scene becomes active only after SceneManager.LoadScene finishes on a later
            // frame, so this polls once per frame.
            if ((int)m_enteringScene == currScene.buildIndex)
            {
                break;
            }
            
            yield return null;
        }

        // Set overlay's position in centre of main camera
        m_overlayController.transform.position = MainCameraSystem.MainCameraPos(-450f);

        m_previousScene    = m_currentScene;
        m_currentScene     = m_enteringScene;

        m_enteringScene    = SCENE.None;

        // Wait until target scene done with loading tasks
        while (m_taskAssigned)
        {
            yield return null;
        }

        // A fixed 1.5 second pause after tasks finish, before the overlay starts opening.
        yield return new WaitForSeconds(1.5f);

        m_overlayController.EndLoadingAnimations();        

        m_overlayController.Open();
    }

    // SCENE
    private static SCENE m_currentScene = 0;
    private static SCENE m_previousScene;
    private static SCENE m_enteringScene;

    // OVERLAYS
    private static OverlayController m_overlayController;

    // Task
    private static bool m_taskAssigned = false;

    // Callbacks on complete loading scene
    private static Callback m_onCompleteTransition;
}
