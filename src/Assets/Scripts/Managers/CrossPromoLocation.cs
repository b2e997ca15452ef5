// Where a cross promotion of the studio's other games is shown
public enum CrossPromoLocation
{
    PAUSE_MENU
}
