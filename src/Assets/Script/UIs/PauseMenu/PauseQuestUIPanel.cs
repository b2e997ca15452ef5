/*
 * Quest entry that has no view of its own: opening it stacks the quest map pop-up and polls each
 * frame until that pop-up's object is inactive, then returns to the main pause panel. Init keeps
 * this object active, unlike the base class, because StartCoroutine needs an active GameObject.
 */
using UnityEngine;

public class PauseQuestUIPanel : PauseMenuPanelUI
{
    private PopUpBase m_popUp;

    public override void Init(PauseMenuUI _pauseUI)
    {
        _mainPauseUI = _pauseUI;
        gameObject.SetActive(true);
    }
    
    public override void OpenPanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        ManagerBase<StageManagerUI>.Instance.DisplayQuestMapUI(StageManagerUI.POP_STYLE.Stack, QuestMapUI.DISPLAY_STATE.Normal);
        // Captures the pop-up that is current right after the quest map is displayed, and the
        // coroutine watches that object.
        m_popUp = ManagerBase<StageManagerUI>.Instance.GetCurrentPopUp();

        StartCoroutine(CheckMapPopUpClose());
    }

    /// <summary>
    /// Unlike the base version, this does not deactivate the object, so the panel stays ready for
    /// the next opening.
    /// </summary>
    public override void ClosePanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        _mainPauseUI.ShowPausePanel();
    }

    private System.Collections.IEnumerator CheckMapPopUpClose()
    {
        while(m_popUp.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        ClosePanel();
    }
}
