/*
 * Modal error popup. The caller fills title and text with SetData, and the popup stack opens it.
 * The confirm button plays a cancel sound and asks the UI manager to close the current popup.
 */
using UnityEngine;

public class ErrorPopUp : PopUpBase
{
    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_descTxt;

    public CommonButton m_confirmButton;

    public override void Init()
    {
        m_confirmButton.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }

    public void SetData(string title, string errorTxt)
    {
        m_titleTxt.text = title;
        m_descTxt.text = errorTxt;
    }

    public void OnClickConfirm()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
