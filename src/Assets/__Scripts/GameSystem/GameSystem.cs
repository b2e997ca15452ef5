using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSystem : MonoBehaviour
{
    public enum PLATFORM
    {
        Android,
        iOS,
        iPhonePlayer = iOS
    }

    public static PLATFORM m_currPlatform;

    private static GameSystem m_instance;

    public static GameSystem Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<GameSystem>();

                if (m_instance == null)
                {
                    Debug.LogError("Missing GameSystem");
                }
            }

            return m_instance;
        }
    }

    void Awake()
    {
        m_instance = this;
        m_currPlatform = Application.platform == RuntimePlatform.IPhonePlayer ? PLATFORM.iOS : PLATFORM.Android;
        // the account switch turns saving off until the restart: the restarted game saves again
        SaveSystem.IsSaveEnabled = true;
    }

    void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    // coroutines of classes that are no MonoBehaviour run on the GameSystem
    public static Coroutine RunStaticClassCoroutine(IEnumerator routine)
    {
        return Instance.StartCoroutine(routine);
    }

    public static void StopStaticCoroutine(Coroutine routine)
    {
        if (routine != null && m_instance != null)
        {
            m_instance.StopCoroutine(routine);
        }
    }

    // the callers save (or load a cloud save) before they ask for a restart
    public void RestartGame()
    {
        SceneManager.LoadScene(0);
    }
}
