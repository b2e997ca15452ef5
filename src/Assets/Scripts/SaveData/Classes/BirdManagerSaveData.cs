using System;

public class BirdManagerSaveData
{
    /// <summary>
    /// Cooldown for blue bird. <see cref="BirdData.FATE_COOLDOWN_RATE"/>
    /// </summary>
    public DateTime m_blueBirdCd = new DateTime();

    public DateTime m_nextBlueBirdTime = new DateTime();
}
