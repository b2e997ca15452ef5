/*
 * Name-input screen that is prefilled with the player's current name each time it opens.
 */
using UnityEngine;

public class RenameInputUI : NameInputUI
{
    protected override void OpenInternal()
    {
        m_inputField.text = ManagerBase<PlayerManager>.Instance.m_name;
    }

    public void OnClickClose()
    {
        Close();
    }
}
