/// <summary>
/// Lists the monster kinds, with values from 0 for Normal to 11 for TowerOfLight.
/// </summary>
public enum MONSTER_TYPE
{
    Normal,
    Golden,
    MiniBoss,
    Boss,
    GoldenBoss,
    DailyBoss,
    CorruptedLumi,
    CottageObject,
    MerchantFey,
    TurtieObject,
    ErebusTurtie,
    TowerOfLight
}
