/// <summary>
/// Section names passed to Language.Get, which loads Resources Languages/ plus the name.
/// </summary>
public static class LangSection
{
    public const string Game = "Game";
    public const string Events = "Events";
    public const string Avatar = "Avatar";
}
