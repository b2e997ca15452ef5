/// <summary>
/// Creature kinds; PlayerFairy treats TypeA as the red fairy and offsets its hover by the value.
/// </summary>
public enum CREATURE_TYPE
{
    None,
    TypeA,
    TypeB,
    TypeC,
    Global,
    INVALID_TYPE
}
