/*
 * Base for tk2d UI components. Init connects the item's down, up and click events to virtual
 * handlers for subclasses to override.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class UIEvent : MonoBehaviour
{
    [HideInInspector]
    public tk2dUIItem m_tk2dUIItem;

    protected bool m_isInit = false;

    public virtual void Init()
    {
        // Repeated Init calls return early, so the handlers are never added twice.
        if (m_isInit)
        {
            return;
        }

        m_tk2dUIItem = GetComponent<tk2dUIItem>();
        m_tk2dUIItem.OnDownUIItem += OnDownUIItem;
        m_tk2dUIItem.OnUpUIItem += OnUpUIItem;
        m_tk2dUIItem.OnClickUIItem += OnClickUIItem;
        m_isInit = true;
    }

    public virtual void OnDownUIItem(tk2dUIItem tk2dUIItem)
    {
    }

    public virtual void OnUpUIItem(tk2dUIItem tk2dUIItem)
    {
    }

    // An item with no message target sends its click to the button's own OnClick
    public virtual void OnClickUIItem(tk2dUIItem tk2dUIItem)
    {
        // When a message target is set, this handler sends nothing.
        if (tk2dUIItem.sendMessageTarget == null)
        {
            SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }
}
