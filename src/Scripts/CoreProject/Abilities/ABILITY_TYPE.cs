/// <summary>
/// Identifies abilities; AbilityManager maps the first six to its main skills and saves the value
/// so it can find each skill again on load.
/// </summary>
public enum ABILITY_TYPE
{
    NukePowerUp,
    AutoSpawnPowerUp,
    CriticalPowerUp,
    ExtraAutoCreaturePowerUp,
    ExtraPlayerCreaturePowerUp,
    GoldPowerUp,
    MassiveGoldSpecialPowerUp,
    RefreshSkillSpecialPowerUp,
    InstantKillSpecialPowerUp,
    AutoTapSpecialPowerUp,
    GoldenMonsterBoostPowerUp,
    MonsterGoldBoostPowerUp,
    StardustStormPowerUp
}
