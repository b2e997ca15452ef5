/// <summary>
/// Two panel kinds: Gem is 0 and Relic is 1.
/// </summary>
public enum PANEL_TYPE
{
    Gem,
    Relic
}
