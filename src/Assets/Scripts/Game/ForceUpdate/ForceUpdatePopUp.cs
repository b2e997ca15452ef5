/*
 * Initializes the confirm button on Awake; tapping it opens a fixed store page URL.
 */
using UnityEngine;

public class ForceUpdatePopUp : MonoBehaviour
{
    public CommonButton m_confirmButton;

    private void Awake()
    {
        this.m_confirmButton.Init();
    }

    public void OnClickConfirm()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.evmevan.lightaway");
    }
}
