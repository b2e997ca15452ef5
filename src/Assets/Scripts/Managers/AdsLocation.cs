// Where an interstitial ad is shown
public enum AdsLocation
{
    PAUSE_MENU
}
