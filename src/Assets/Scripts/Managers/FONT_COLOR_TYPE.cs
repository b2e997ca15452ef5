/// <summary>
/// Eleven font colour kinds, from Default at 0 to FairyBlue at 10.
/// </summary>
public enum FONT_COLOR_TYPE
{
    Default,
    Description,
    StatYellow,
    StatSolidYellow,
    StatBuffGreen,
    StatBuffBlue,
    StatBuffToffie,
    QuestObjBlue,
    FairyRed,
    FairyGreen,
    FairyBlue
}
