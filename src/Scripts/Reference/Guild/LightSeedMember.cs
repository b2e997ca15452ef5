/*
 * A member id and join date, with the date also kept as text.
 */
using System;

public struct LightSeedMember
{
    public string memberId;
    public DateTime joinedDate;
    public string joinedDateString;
}
