/*
 * Generic MonoBehaviour base that keeps one instance of T in the static m_Instance. That instance
 * is claimed in Awake, looked up in the scene on first use of Instance, or built on a new
 * GameObject by createInstance, and any later copy destroys its GameObject. init runs once per
 * claimed instance, and the field is cleared on destroy or application quit.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> 
{
    protected static T m_Instance;
    protected bool isInit;

    protected MonoSingleton ()
    {

    }

    public static T Instance 
    {
        get
        {
            if (m_Instance == null)
            {
                // If none exists, an error is logged and Instance returns null.
                m_Instance = (T)FindObjectOfType (typeof(T));

                if (m_Instance == null)
                {
                    Debug.LogError ("Missing MonoSingleton: " + typeof(T));
                }
                else
                {
                    m_Instance.init ();
                }
            }

            return m_Instance;
        }
    }

    public static bool isInstanceReady
    {
        get
        {
            return (m_Instance != null);
        }
    }

    // for non game object base singleton
    public static void createInstance()
    {
        m_Instance = new GameObject (typeof(T).ToString (), typeof(T)).GetComponent<T> ();
        // Adding the component already ran Awake, which claimed and inited it, so this call
        // returns early on isInit.
        m_Instance.init ();
    }

    protected virtual void Awake () 
    {
        if (m_Instance == null) 
        {
            m_Instance = this as T;
            m_Instance.init();
        }
        else if (m_Instance != this) 
        {
            // This removes the whole duplicate GameObject, not just this component.
            Destroy (gameObject);
        }
    }

    //derive this function from children class instead...
    protected virtual void init()
    {
        if (isInit)
        {
            return;
        }

        isInit = true;
    }

    protected virtual void OnApplicationQuit()
    {
        m_Instance = null;
    }

    protected virtual void OnDestroy () 
    {
        if (m_Instance == this) 
        {
            m_Instance = null;
        }
    }

}
