/// <summary>
/// Four values naming text kinds: normal, critical, dodge and charge.
/// </summary>
public enum TEXT_TYPE
{
    Normal,
    Critical,
    Dodge,
    Charge
}
