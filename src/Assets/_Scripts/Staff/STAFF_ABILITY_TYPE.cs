/// <summary>
/// An enum with no named values, so only its default zero exists.
/// </summary>
public enum STAFF_ABILITY_TYPE
{
}
