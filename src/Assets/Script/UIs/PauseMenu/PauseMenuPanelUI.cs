/*
 * Base class for pause-menu sub-panels. Init stores the owning PauseMenuUI and hides the panel,
 * and OpenPanel shows it. ClosePanel hands control back through ShowPausePanel before hiding.
 * PauseMenuUI uses panelType to pick the panel to open.
 */
using UnityEngine;

public class PauseMenuPanelUI : MonoBehaviour
{
    public PausePanelType panelType;
    public tk2dTextMesh m_titleTxt;
    protected PauseMenuUI _mainPauseUI;

    public virtual void Init(PauseMenuUI mainUI)
    {
        _mainPauseUI = mainUI;
        gameObject.SetActive(false);
    }

    public virtual void OpenPanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
    }

    public virtual void ClosePanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        _mainPauseUI.ShowPausePanel();
        gameObject.SetActive(false);
    }
}
