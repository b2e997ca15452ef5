/*
 * A one-button error popup. The caller sets the text from a guild error code, optionally with one
 * value formatted into it, and stores a callback. The OK button closes the popup and then runs
 * that callback.
 */
using UnityEngine;

public class GuildErrorPopUp : PopUpBase
{
    public tk2dTextMesh m_errorTxt;
    public ButtonBase m_okBtn;

    Callback m_onClickOk = null;

    public override void Init()
    {
        m_okBtn.Init();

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

    // errDesc is the server's error code (or "timeout", "server"); the text is "guilderr_<code>" of the Guild sheet
    public void SetErrorText(string errDesc, Callback callback)
    {
        m_errorTxt.text = Language.Get("guilderr_" + errDesc, "Guild");
        m_onClickOk = callback;
    }

    public void SetErrorText(string errDesc, string input1, Callback callback)
    {
        // The localized text is used as the format string, so a {0} placeholder in it receives
        // input1.
        m_errorTxt.text = string.Format(Language.Get("guilderr_" + errDesc, "Guild"), input1);
        m_onClickOk = callback;
    }

    public void OnClickOk()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        // With no callback stored, OK only closes the popup. The callback is not cleared after it
        // runs, and the next SetErrorText call replaces it.
        if (m_onClickOk != null)
        {
            m_onClickOk();
        }
    }
}
