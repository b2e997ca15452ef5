/// <summary>
/// Names the five menu tabs; MenuUI matches tab buttons and contents by it.
/// </summary>
public enum MENU_TYPE
{
    Creature,
    AutoCreature,
    Ability,
    Mutation,
    Staff
}
