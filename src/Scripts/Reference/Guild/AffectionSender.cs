using System;

public struct AffectionSender
{
    public string memberId;
    public DateTime dateReceived;

    // an affection counts for the day it was given
    public bool IsExpired
    {
        get { return (MonoSingleton<TimeManager>.Instance.ServerUtcTime - dateReceived).TotalDays >= 1d; }
    }
}
