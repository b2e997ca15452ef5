using System;
using System.Collections.Generic;

/// <summary>
/// Gift save data.
/// </summary>
public class GiftManagerSaveData
{
    public DateTime m_lastGlobalGiftCheckTime;
    public bool m_preRegisterClaim;
    public List<string> m_globalGiftSaveId = new List<string>();
}

public class GiftSaveData
{
    public string m_id;
    public string m_messageKey; //The message for why u got the gift
    public string m_giftData; //The item data in the gift
}
