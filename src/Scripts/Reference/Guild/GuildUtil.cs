using System;

public static class GuildUtil
{
    // a member is known when the same member id with the same join date was seen before (one who left and came back is new)
    public static bool Known(LightSeedMember[] knownMembers, string memberId, DateTime joinedDate)
    {
        for (int i = 0; i < knownMembers.Length; i++)
        {
            if (knownMembers[i].memberId == memberId && knownMembers[i].joinedDate == joinedDate)
            {
                return true;
            }
        }
        return false;
    }
}
