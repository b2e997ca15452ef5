/// <summary>
/// Ten panel kinds, SETTINGS to LANGUAGES, valued 0 to 9.
/// </summary>
public enum PausePanelType
{
    SETTINGS,
    ACHIEVEMENTS,
    MAIL,
    STATISTICS,
    TALES,
    QUEST,
    HELP,
    CREDITS,
    FOLLOW_US,
    LANGUAGES
}
