/*
 * Asset describing one golden bird bonus: its bonus kind, selection weight, analytics names, timer
 * and repeat flags, ad location and icon. Its localized texts come from the Fairy sheet. Each text
 * property builds a key of the form fairy_{shortKey}_{suffix} and fetches it on every access, with
 * no caching.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GoldenBirdBonus", menuName = "GoldenBird/GoldenBirdBonusData")]
public class GoldenBirdBonusData : ScriptableObject
{
    private const string LOCALIZATION_SHEET_NAME = "Fairy";


    public BirdManager.GoldenBirdBonus bonus;
    public int weight;
    public string shortKey;
    public string analyticsName;
    public bool hasTimer;
    public bool canAppearConsecutively;
    public AnalyticsAdsLocation analyticsAdsLocation;
    public tk2dSpriteData icon;


    public string InfoTextFormat
    {
        get {
            // A shortKey of gold gives fairy_gold_text.
            string key = string.Format("fairy_{0}_{1}", shortKey, "text");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string AdTitle
    {
        get
        {
            string key = string.Format("fairy_{0}_{1}", shortKey, "adtitle");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string AdDescriptionFormat
    {
        get
        {
            string key = string.Format("fairy_{0}_{1}", shortKey, "addescription");
            return Language.Get(key, LOCALIZATION_SHEET_NAME); 
        }
    }
}
