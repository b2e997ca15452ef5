/// <summary>
/// The currency of a resource flow; light seeds spent on materials use LightSeed.
/// </summary>
public enum ResourceCurrency
{
    Diamond,
    LightSeed
}
