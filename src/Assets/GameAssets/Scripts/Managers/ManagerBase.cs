/*
 * Generic singleton base for scene managers. Instance finds the component on first use if Awake
 * has not registered it yet, and the m_isInit guard lets InitManager run once whichever of the two
 * paths comes first. StartManager is driven from Unity's Start.
 */
using UnityEngine;

public abstract class ManagerBase<T> : MonoBehaviour where T : ManagerBase<T>
{
    protected static T m_instance;
    protected bool m_isInit;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                // FindObjectOfType searches only active objects, so a disabled manager logs the
                // error and Instance returns null.
                m_instance = FindObjectOfType<T>();

                if (m_instance == null)
                {
                    Debug.LogError("Missing ManagerBase: " + typeof(T));
                }
                else
                {
                    m_instance.Init();
                }
            }

            return m_instance;
        }
    }

    protected virtual void Awake()
    {
        // A later Awake replaces the static reference, so when two managers of one type exist, the
        // newest one wins.
        m_instance = this as T;
        Init();
    }

    protected virtual void Start()
    {
        StartManager();
    }

    // a manager asked for before its own Awake is initialised at once
    private void Init()
    {
        if (m_isInit)
        {
            return;
        }

        m_isInit = true;
        InitManager();
    }

    protected virtual void InitManager()
    {
    }

    protected virtual void StartManager()
    {
    }

    protected virtual void OnDestroy()
    {
        // Only the registered instance clears the reference, so destroying a stale duplicate
        // leaves the current one in place.
        if (m_instance == this)
        {
            m_instance = null;
        }
    }
}
