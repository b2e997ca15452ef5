/// <summary>
/// Three slot kinds, numbered 0 to 2 in declared order.
/// </summary>
public enum SLOT_TYPE
{
    White,
    Green,
    Blue
}
