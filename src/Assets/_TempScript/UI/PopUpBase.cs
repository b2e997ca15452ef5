/*
 * Common contract for popups driven by StageManagerUI: Init, Open, Focus and Close, plus a
 * back-button flag and a pop style.
 */
using UnityEngine;

public abstract class PopUpBase : MonoBehaviour
{
    public abstract void Init();
    public abstract void Open();
    public abstract void Focus();
    public abstract bool Close();

    public bool m_backBtnEnable = true;

    [HideInInspector]
    public StageManagerUI.POP_STYLE m_popUpState;
}
