/// <summary>
/// Which CreatureSlot subclass a slot is; stored in CreatureSlot.m_slotType.
/// </summary>
public enum CREATURE_SLOT_TYPE
{
    PlayerCreature,
    AutoCreature
}
