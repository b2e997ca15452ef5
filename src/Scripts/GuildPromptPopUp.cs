/*
 * A yes/no prompt: SetVariables sets the text and the yes action before the popup opens. Both
 * buttons close the popup, and only yes then runs the stored action. With no action stored, yes
 * just closes.
 */
using System;
using UnityEngine;

public class GuildPromptPopUp : PopUpBase
{
    public tk2dTextMesh m_promptTxt;
    public ButtonBase m_yesBtn;
    public ButtonBase m_noBtn;

    /// <summary>
    /// The action is not cleared after it runs; each SetVariables call replaces it.
    /// </summary>
    Action m_onClickYes = null;

    public override void Init()
    {
        m_yesBtn.Init();
        m_noBtn.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);
        return true;
    }

    public void SetVariables(string text, Action callback)
    {
        m_promptTxt.text = text;
        m_onClickYes = callback;
    }

    public void OnClickYes()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        if (m_onClickYes != null)
        {
            m_onClickYes();
        }
    }

    public void OnClickNo()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
