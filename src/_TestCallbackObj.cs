/*
 * Subscribes to _TestCallbacks.m_onUpdate at Start. Each call flips a flag and the box collider's
 * enabled state, both held in a SomeStruct, and logs them.
 */
using UnityEngine;

public class _TestCallbackObj : MonoBehaviour 
{
    // Reference
    public _TestCallbacks m_testCallbacks;
    public _TestCallbackObj2 m_testObj2;
    public BoxCollider m_boxCollider;

    // Data
    private bool m_flag;
    private SomeStruct m_someStruct;

	void Start () 
    {
        m_testCallbacks.m_onUpdate += OnTestCallback;

        m_someStruct = new SomeStruct();
        m_someStruct.m_boxCollider = m_boxCollider;
    }

    void OnTestCallback()
    {
        m_someStruct.m_flag = !m_someStruct.m_flag;
        m_someStruct.m_boxCollider.enabled = !m_someStruct.m_boxCollider.enabled;

        Debug.Log("flag: " + m_someStruct.m_flag);
        Debug.Log("boxCollider: " + m_someStruct.m_boxCollider.enabled);
    }

    void OnDestroy()
    {
        Debug.Log("Destroyed!!");
    }
}

/// <summary>
/// SomeStruct is a class, so m_someStruct holds a reference and the toggles made in OnTestCallback
/// persist between calls.
/// </summary>
internal class SomeStruct
{
    public bool m_flag;
    public BoxCollider m_boxCollider;
}
