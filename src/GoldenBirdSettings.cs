/*
 * Asset that groups golden bird bonus data into basic, normal and premium pools. It also holds the
 * spawn interval range, premium chance, gold multipliers, gem amounts and offer fairy tuning. It
 * only stores values and defines no selection logic.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GoldenBirdSettings", menuName = "GoldenBird/GoldenBirdSettings")]
public class GoldenBirdSettings : ScriptableObject
{
    public GoldenBirdBonusData[] basicBonuses;
    public GoldenBirdBonusData[] normalBonuses;
    public GoldenBirdBonusData[] premiumBonuses;


    /// <summary>
    /// Per the header, both interval bounds are in seconds.
    /// </summary>
    [Header("Timer (seconds)")]
    public float minInterval;
    public float maxInterval;

    [Header("Show Ads Bonus (%)")]
    public int premiumChance;

    /// <summary>
    /// The obscured types keep these amounts masked in memory while still reading as plain ints.
    /// </summary>
    [Header("Gold")]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt smallGoldMultiplier;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt largeGoldMultiplier;

    [Header("Gem")]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt smallGemAmount;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt largeGemAmount;

    [Header("Offer fairys")]
    public int offerFairyBaseChance;
    public float offerFairyCooldown;
    public float offerFairyMaxUnseenTime;
    public int offerFairyUnlockProgressRequirement;


}
