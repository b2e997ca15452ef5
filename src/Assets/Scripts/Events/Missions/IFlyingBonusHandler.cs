/// <summary>
/// Lets an object react to a click through one parameterless OnClick method.
/// </summary>
public interface IFlyingBonusHandler
{
    void OnClick();
}
