/*
 * Base overlay with Init, Open and Close; IsActive reads gameObject.activeSelf.
 */
using UnityEngine;

public abstract class OverlayBase : MonoBehaviour
{
    public abstract void Init();
    public abstract void Open();
    public abstract void Close();

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
    }
}
