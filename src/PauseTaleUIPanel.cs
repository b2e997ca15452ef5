/*
 * Opens the first comic instead of a panel and returns to the main pause view when the comic ends;
 * Init only stores the pause UI and skips the base setup.
 */
using UnityEngine;

public class PauseTaleUIPanel : PauseMenuPanelUI
{
    public override void Init(PauseMenuUI _pauseUI) {
        _mainPauseUI = _pauseUI;
    }

    public override void OpenPanel () {
        AudioManager.Instance.PlaySFX (AudioDefination.ICON_OPEN);
        ComicManager.Instance.SpawnComic (COMIC_TYPE.Comic1, ClosePanel);
    }

    public override void ClosePanel () {
        AudioManager.Instance.PlaySFX (AudioDefination.ICON_CLOSE);
        _mainPauseUI.ShowPausePanel ();
    }
}
