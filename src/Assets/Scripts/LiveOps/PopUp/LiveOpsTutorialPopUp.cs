/*
 * Static tutorial pop-up that only toggles its GameObject and plays a close sound when closed.
 */
using UnityEngine;

public class LiveOpsTutorialPopUp : PopUpBase
{
    public override void Init()
    {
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

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE, 0);

        return true;
    }

    #region Button function
    public void OnClickClose()
    {
        // Goes through the UI manager's pop-up stack, which in turn calls Close.
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
    #endregion
}
