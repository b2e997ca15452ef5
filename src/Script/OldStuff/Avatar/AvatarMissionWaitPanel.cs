/*
 * Shows the countdown to the next mission and a one-time notify button while the popup is in the
 * wait state. Open reads the stored notify flag from the mission manager and starts a coroutine.
 * The coroutine waits for server time to sync, then refreshes the remaining time every second.
 * IsNotified keeps the button's label and collider in step with the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AvatarMissionWaitPanel : MonoBehaviour
{
    public AvatarMissionPopUp m_avatarMissionPopUp;
    public CommonButton m_notifyBtn;
    public tk2dTextMesh m_timeLeftTxt;

    private bool m_isNotified;

    public bool IsNotified
    {
        get
        {
            return m_isNotified; 
        }
        set
        {
            // Once notified, the collider is turned off so the button can't be pressed again;
            // false turns it back on and shows the notify-me label.
            if (value == true)
            {
                m_notifyBtn.EnableButton(true);
                m_notifyBtn.m_boxCollider.enabled = false;
                m_notifyBtn.SetText(Language.Get("ui_popup_mission_notifyconfirm", "Game"));
            }
            else
            {
                m_notifyBtn.EnableButton(false);
                m_notifyBtn.m_boxCollider.enabled = true;
                m_notifyBtn.SetText(Language.Get("ui_popup_mission_notifyme", "Game"));
            }
            m_isNotified = value;
        }
    }

    public void Init()
    {
        m_notifyBtn.Init();
    }

    public void Open()
    {
        gameObject.SetActive(true);
        // Setting the property rather than the field also updates the button to match the stored
        // flag.
        IsNotified = ManagerBase<AvatarMissionManager>.Instance.m_notified;
        StartCoroutine(UpdateTime());
    }

    public void OnClickNotify()
    {
        // Repeat taps do nothing once notified, so SetNotification runs only on the first tap.
        if (m_isNotified == false)
        {
            IsNotified = true;
            ManagerBase<AvatarMissionManager>.Instance.SetNotification();
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        }
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    private IEnumerator UpdateTime()
    {
        // Until server time syncs, shows the syncing text and polls once per frame.
        if(!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            m_timeLeftTxt.text = Language.Get("ui_text_syncing", "Game");
            while(true)
            {
                if(MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
                    break;
                yield return null;
            }
        }

        // Runs until the coroutine stops, for example when the GameObject is deactivated. Each
        // pass formats the remaining span as two-digit hours, minutes and seconds, so 1 h 5 min 9
        // s shows as 01:05:09.
        while (true)
        {
            System.TimeSpan dt = ManagerBase<AvatarMissionManager>.Instance.GetNextMissionRemainingTime();
            string timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
            m_timeLeftTxt.text = timeStr;
            yield return new WaitForSeconds(1.0f);
        }
    }
}
