// Stand-in for 2D Toolkit's tk2dUIItem: a pressable UI item that the host or a test presses (SimulateDown/SimulateUp/SimulateClick).
using System;
using UnityEngine;

public struct tk2dUITouch
{
    public int fingerId;
}

public class tk2dUIItem : MonoBehaviour
{
    // The scene data names it where the scene sent a press to another object (the scene stand-in fills no stand-in's fields).
    public GameObject sendMessageTarget;
    public string SendMessageOnDownMethodName = "";
    public string SendMessageOnUpMethodName = "";
    public string SendMessageOnClickMethodName = "";
    public string SendMessageOnReleaseMethodName = "";

    public event Action OnDown, OnUp, OnClick, OnRelease;
    public event Action<tk2dUIItem> OnDownUIItem, OnUpUIItem, OnClickUIItem, OnReleaseUIItem;

    bool m_isPressed;
    tk2dUITouch m_touch;

    public bool IsPressed { get { return m_isPressed; } }
    public tk2dUITouch Touch { get { return m_touch; } }

    // An item is pressable when it is active and enabled and its collider, if it has one, is enabled.
    bool CanPress
    {
        get
        {
            Collider c = GetComponent<Collider>();
            return enabled && gameObject.activeInHierarchy && (c == null || c.enabled);
        }
    }

    // A finger touches the item.
    public void SimulateDown()
    {
        if (m_isPressed || !CanPress)
        {
            return;
        }
        m_isPressed = true;
        m_touch = new tk2dUITouch { fingerId = 0 };
        OnDown?.Invoke();
        OnDownUIItem?.Invoke(this);
        Send(SendMessageOnDownMethodName);
    }

    // The finger lifts over the item: up, then click (if the item is still pressable), then release.
    public void SimulateUp()
    {
        if (!m_isPressed)
        {
            return;
        }
        m_isPressed = false;
        OnUp?.Invoke();
        OnUpUIItem?.Invoke(this);
        Send(SendMessageOnUpMethodName);
        if (CanPress)
        {
            OnClick?.Invoke();
            OnClickUIItem?.Invoke(this);
            Send(SendMessageOnClickMethodName);
        }
        OnRelease?.Invoke();
        OnReleaseUIItem?.Invoke(this);
        Send(SendMessageOnReleaseMethodName);
    }

    public void SimulateClick()
    {
        SimulateDown();
        SimulateUp();
    }

    void Send(string methodName)
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
        {
            sendMessageTarget.SendMessage(methodName, this);
        }
    }
}
