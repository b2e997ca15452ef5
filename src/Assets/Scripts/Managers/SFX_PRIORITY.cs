/// <summary>
/// Sound effect priority; each value owns one one-shot source and a Unity priority.
/// </summary>
public enum SFX_PRIORITY
{
    LOW,
    MEDIUM
}
