/*
 * A static help popup: opening and closing toggle it with sounds, and the close button asks the
 * stage UI to close the popup.
 */
using UnityEngine;

public class GuildHelpPopUp : PopUpBase
{
    public ButtonBase m_closeBtn;

    public override void Init()
    {
        m_closeBtn.Init();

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

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
