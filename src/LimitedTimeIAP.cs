/*
 * Pairs limited-time offer data with a countdown timer and a bought flag, and exposes a localized
 * time-left label and whether the countdown has completed.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class LimitedTimeIAP
{
    public LimitedTimeIAPData m_data;
    public TimerCooldown m_timerDuration;
    public ObscuredBool m_bought;

    public string TimeLeftFormatTxt
    {
        get
        {
            string formatTxt = string.Format("{0}: {1}", Language.Get("ui_text_timeleft", "Game"), m_timerDuration.DisplayHourType());
            return formatTxt;
        }
    }

    public bool IsTimeEnds
    {
        get
        {
            return m_timerDuration.IsComplete();
        }
    }
}
