/// <summary>
/// Locked or unlocked state of an item row in the UI.
/// </summary>
public enum ITEM_UI_STATE
{
    LOCKED,
    UNLOCKED
}
