/*
 * Shows Unity Ads placements whose ids are a prefix joined to the name of an enum value. Before
 * any show, the code checks Advertisement.IsReady and either gives up or falls back to another
 * placement. InitManager initialises the SDK with m_gameId and has to run before any of the show
 * methods. The result of a rewarded video goes both to the caller's own callback and to the shared
 * m_onPublicWatchAdCallback.
 */
using UnityEngine.Advertisements;

public class AdManager : ManagerBase<AdManager>
{
    private const string REWARDED_PREFIX = "rewarded_";
    private const string INTERSTITIAL_PREFIX = "interstitial_";
    private const string CROSS_PROMO_PREFIX = "crosspromo_";
    private const string MORE_GAMES_PLACEMENT = CROSS_PROMO_PREFIX + "MORE_GAMES";

    public string m_gameId;

    // Told after every rewarded video whether it was watched to the end
    public Callback<bool> m_onPublicWatchAdCallback;

    protected override void InitManager()
    {
        Advertisement.Initialize(m_gameId);
    }

    // Returns false when no video is ready to play
    public bool ShowVideoAds(VideoAdsLocation location, Callback<bool> callback)
    {
        // Adding an enum to a string uses the member's name, so a location named PAUSE_MENU gives
        // the id "rewarded_PAUSE_MENU".
        string placementId = REWARDED_PREFIX + location;
        if (!Advertisement.IsReady(placementId))
        {
            // On false nothing is shown, and neither the caller's callback nor
            // m_onPublicWatchAdCallback is called.
            return false;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) =>
        {
            // Only Finished counts as a success; Skipped and Failed both report false.
            bool success = result == ShowResult.Finished;

            if (callback != null)
            {
                callback(success);
            }

            if (m_onPublicWatchAdCallback != null)
            {
                m_onPublicWatchAdCallback(success);
            }
        };
        Advertisement.Show(placementId, options);
        return true;
    }

    public void ShowMoreGames(Callback onClose)
    {
        // When the placement isn't ready, onClose still fires at once, so the caller continues the
        // same way whether or not anything was shown.
        if (!Advertisement.IsReady(MORE_GAMES_PLACEMENT))
        {
            if (onClose != null)
            {
                onClose();
            }
            return;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) =>
        {
            if (onClose != null)
            {
                onClose();
            }
        };
        Advertisement.Show(MORE_GAMES_PLACEMENT, options);
    }

    // The cross promotion of our other games when one is ready, otherwise an interstitial ad
    public void SpawnCrossPromoOrInterstitial(CrossPromoLocation crossPromoLocation, AdsLocation adsLocation)
    {
        string placementId = CROSS_PROMO_PREFIX + crossPromoLocation;
        // If the cross promotion isn't ready, the interstitial id replaces it; for example,
        // "crosspromo_PAUSE_MENU" falls back to "interstitial_PAUSE_MENU".
        if (!Advertisement.IsReady(placementId))
        {
            placementId = INTERSTITIAL_PREFIX + adsLocation;
        }

        // If neither placement is ready, nothing is shown, and the caller gets no signal.
        if (Advertisement.IsReady(placementId))
        {
            Advertisement.Show(placementId, null);
        }
    }
}
