/// <summary>
/// Prestige kinds; CreatureSlot has separate resets for normal and super prestige.
/// </summary>
public enum PRESTIGE_TYPE
{
    NormalPrestige,
    SuperPrestige,
    Player,
    Soft
}
