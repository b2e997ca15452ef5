/*
 * Sends the game's purchases, resource flows and gameplay milestones to GameAnalytics as business,
 * resource and design events. AnalyticsManager plugs into the ManagerBase singleton pattern, but
 * both lifecycle overrides are empty, so it keeps no state and each public method only builds an
 * event id and calls the SDK. Design event ids are colon-separated paths built by string
 * concatenation, and enums and ints are appended through their ToString form. Seasonal methods
 * hardcode the event name, while the generic Event methods take it as a string and build the same
 * "GameEvent:<name>:..." shape, so either form gives matching ids.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;

public class AnalyticsManager : ManagerBase <AnalyticsManager>
{
    // Item types and ids of resource events
    public static class Parameter
    {
        public enum Sink
        {
            Phoenix
        }
    }

    public enum ChapterId
    {
        PhoenixDiamondReward
    }

    /// <summary>
    /// Empty, like StartManager below, so no SDK setup happens in this class and every method
    /// relies on GameAnalytics being ready when it is called.
    /// </summary>
    protected override void InitManager()
    {

    }

    protected override void StartManager()
    {

    }

    /// <summary>
    /// Reports a real-money Google Play purchase. It skips the editor, logs and drops the call when
    /// there is no receipt data, then sends the price in minor currency units with the cart type's
    /// enum name as the cart label.
    /// </summary>
    public void SendBusinessAnalytics(ShopItem shopItem, string[] receiptValidationData, ShopCartType cartType)
    {
        // Editor sessions have no store receipt, so nothing is reported there.
        if (Application.isEditor)
        {
            return;
        }

        if (receiptValidationData == null)
        {
            Debug.LogError("[Analytics] Missing Validation Data");
            return;
        }

        // The price is scaled to cents and rounded away from zero, so 4.99 gives 499 and 0.125
        // gives 13 rather than 12.
        int amount = Convert.ToInt32(Math.Round(shopItem.Price * 100, MidpointRounding.AwayFromZero));
        // The first two entries of receiptValidationData fill the SDK's receipt and signature
        // parameters in that order. An array with fewer than two entries throws here, because only
        // null is checked above.
        GameAnalytics.NewBusinessEventGooglePlay(shopItem.CurrencyCode, amount, shopItem.analyticsItemType, shopItem.analyticsItemId, cartType.ToString(), receiptValidationData[0], receiptValidationData[1]);
    }

    /// <summary>
    /// Maps the game's flow enum onto the SDK's and sends one resource event, with the currency
    /// enum's name as the currency string.
    /// </summary>
    public void SendResourceAnalytic(ResourceFlowType flowType, ResourceCurrency currency, float amount, string itemType, string itemId)
    {
        // Source is the starting value, so a flow type matched by neither case is reported as a
        // source.
        GAResourceFlowType analyticFlowType = GAResourceFlowType.Source;
        switch (flowType)
        {
            case ResourceFlowType.Source:
                analyticFlowType = GAResourceFlowType.Source;
                break;
            case ResourceFlowType.Sink:
                analyticFlowType = GAResourceFlowType.Sink;
                break;
        }

        GameAnalytics.NewResourceEvent(analyticFlowType, currency.ToString(), amount, itemType, itemId);
    }

    /// <summary>
    /// Produces ids such as "StageCleared:12" for stage 12. TrackFirstTimeProgress adds a
    /// "FirstTime" level, so the two stay separate.
    /// </summary>
    public void TrackProgress(int stage)
    {
        GameAnalytics.NewDesignEvent("StageCleared:" + stage, 1f);
    }

    public void TrackFirstTimeProgress(int stage)
    {
        GameAnalytics.NewDesignEvent("StageCleared:FirstTime:" + stage, 1f);
    }

    public void ReportErebusKilled()
    {
        GameAnalytics.NewDesignEvent("DailyMonster:Killed", 1f);
    }

    /// <summary>
    /// None means there is no location to report, so nothing is sent. ReportAdsClicked below
    /// applies the same guard.
    /// </summary>
    public void ReportAdsShown(AnalyticsAdsLocation adLoc)
    {
        if (adLoc == AnalyticsAdsLocation.None)
        {
            return;
        }
        // For a location enum member L this sends "Ads:L:Shown".
        GameAnalytics.NewDesignEvent("Ads:" + adLoc + ":Shown", 1f);
    }

    public void ReportAdsClicked(AnalyticsAdsLocation adLoc)
    {
        if (adLoc == AnalyticsAdsLocation.None)
            return;
        GameAnalytics.NewDesignEvent("Ads:" + adLoc + ":Clicked", 1f);
    }

    public void ReportAuraLearned(PlayerRandomSkillData rSkillData)
    {
        // The aura's Name goes into the id unchanged, so a colon in it would add an extra level to
        // the path.
        GameAnalytics.NewDesignEvent("Aura:" + rSkillData.Name + ":Learned", 1f);
    }

    public void ReportSpellTalentLearned(PowerUp power, PowerUpSettings.TalentData talent)
    {
        // Built from the trimmed names of the power-up settings and the talent, giving
        // "Spell:<power>:<talent>:Learned".
        GameAnalytics.NewDesignEvent("Spell:" + power.m_powerUpSettings.TrimmedName + ":" + talent.TrimmedName + ":Learned", 1f);
    }

    public void ReportDailyChestOpened()
    {
        GameAnalytics.NewDesignEvent("Chest:DailyChest:Opened", 1f);
    }

    public void ReportChestPurchased(ChestShopItem item)
    {
        GameAnalytics.NewDesignEvent("Chest:" + item.Name + ":Purchased", 1f);
    }

    public void ReportVendorStaffPurchased(VendorItemStaff item)
    {
        GameAnalytics.NewDesignEvent("Vendor:Staff:" + item.Name + ":Purchased", 1f);
    }

    public void ReportVendorOrbPurchased(VendorItemOrb item)
    {
        GameAnalytics.NewDesignEvent("Vendor:Lightstone:" + item.Name + ":Purchased", 1f);
    }

    public void ClaimDailyLumiBottle()
    {
        GameAnalytics.NewDesignEvent("LumiBottle:Claim", 1f);

    }

    public void WatchAdLumiBottle()
    {
        GameAnalytics.NewDesignEvent("LumiBottle:WatchAd", 1f);

    }

    /// <summary>
    /// No separator is placed between the prefix and the id, so id 3 gives
    /// "TutorialMission3:Completed". QuestMissionComplete builds its id the same way.
    /// </summary>
    public void TutorialMissionComplete(int id)
    {
        GameAnalytics.NewDesignEvent("TutorialMission" + id + ":Completed", 1f);
    }

    public void QuestMissionComplete(int id)
    {
        GameAnalytics.NewDesignEvent("QuestMission" + id + ":Completed", 1f);
    }

    public void ReportLightUp()
    {
        GameAnalytics.NewDesignEvent("Lightup:Completed", 1f);
    }

    public void ReportSuperLightUp()
    {
        GameAnalytics.NewDesignEvent("SuperLightup:Completed", 1f);
    }

    /// <summary>
    /// A gem count of 0 counts as a normal activation. Any other count sends GemActivate plus, for
    /// 1 to 200, one range event. For example, 75 gems sends "TapperFairy:GemActivate" and then
    /// "TapperFairy:GemActivate:50 - 100". A count below 1 or above 200, other than 0, sends only
    /// the general GemActivate event.
    /// </summary>
    public void AcivateTapperFairy(int gems)
    {
        if (gems == 0)
        {
            GameAnalytics.NewDesignEvent("TapperFairy:NormalActivate", 1f);
        }
        else
        {
            GameAnalytics.NewDesignEvent("TapperFairy:GemActivate", 1f);
            // The four ranges are 1-49, 50-100, 101-149 and 150-200, with no gaps or overlaps
            // between them.
            if (gems > 0 && gems < 50)
            {
                GameAnalytics.NewDesignEvent("TapperFairy:GemActivate:1 - 49", 1f);
            }
            else if (gems > 49 && gems < 101)
            {
                GameAnalytics.NewDesignEvent("TapperFairy:GemActivate:50 - 100", 1f);
            }
            else if (gems > 100 && gems < 150)
            {
                GameAnalytics.NewDesignEvent("TapperFairy:GemActivate:101 - 149", 1f);
            }
            else if (gems > 149 && gems < 201)
            {
                GameAnalytics.NewDesignEvent("TapperFairy:GemActivate:150 - 200", 1f);
            }
        }
    }

    /// <summary>
    /// The ids share the "Mission&lt;id&gt;" prefix with the completion and failure methods below,
    /// so one mission's events group together.
    /// </summary>
    public void EnterDressMission(int missionId)
    {
        GameAnalytics.NewDesignEvent("Mission" + missionId + ":Entered", 1f);
    }

    public void CompleteWithoutDiamonds(int missionId)
    {
        GameAnalytics.NewDesignEvent("Mission" + missionId + ":Completed", 1f);
    }

    /// <summary>
    /// Only the Success and Fail states send anything. Success is recorded as
    /// "UseDiamond:InProgress" and Fail as "UseDiamond:LastChance", and any other state sends no
    /// event.
    /// </summary>
    public void CompleteWithDiamonds(int missionId, DressMission.MISSION_STATE state)
    {
		if (state == DressMission.MISSION_STATE.Success)
        {
            GameAnalytics.NewDesignEvent("Mission" + missionId + ":UseDiamond:InProgress", 1f);
        }

		else if( state == DressMission.MISSION_STATE.Fail)
        {
            GameAnalytics.NewDesignEvent("Mission" + missionId + ":UseDiamond:LastChance", 1f);
        }
    }

    public void FailMissions(int missionId, DRESS_MISSION_TYPE objectiveType)
    {
        // The objective type enum's name becomes the last segment, for example
        // "Mission5:Fail:<objective>".
        GameAnalytics.NewDesignEvent("Mission" + missionId + ":Fail:" + objectiveType, 1f);
    }

    public void EnterEasterEvent()
    {
        GameAnalytics.NewDesignEvent("GameEvent:EASTER_2019:Enter", 1f);
    }


    /// <summary>
    /// Reports a dress paid for with diamonds during the hardcoded Easter event.
    /// </summary>
    public void BoughtEasterDress(int dressId, DressData.DRESS_TYPE type)
    {
        // The dress type name and the id are joined without a separator, so type T and id 4 give
        // ":T4". The other dress methods build their dressInfo the same way.
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:EASTER_2019" + dressInfo + ":UseDiamonds", 1f);
    }

    public void CompleteEasterDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:EASTER_2019" + dressInfo + ":Complete", 1f);
    }

    public void FirstEasterDressObtained()
    {
        GameAnalytics.NewDesignEvent("GameEvent:EASTER_2019:FirstDressObtained", 1f);
    }

    public void BoughtEasterMiniChest()
    {
        GameAnalytics.NewDesignEvent("GameEvent:EASTER_2019:MiniChest", 1f);
    }

    public void EnterInstaDressEvent()
    {
        GameAnalytics.NewDesignEvent("GameEvent:INSTA_DRESS_2020:Enter", 1f);
    }

    public void CompleteInstaDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:INSTA_DRESS_2020" + dressInfo + ":Complete", 1f);
    }

    public void BoughtInstaDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:INSTA_DRESS_2020" + dressInfo + ":UseDiamonds", 1f);
    }

    /// <summary>
    /// The level is appended directly to the segment, so level 2 gives "UpgradeCamBirdLevel2".
    /// </summary>
    public void UpgradeCamBird(int camLvl)
    {
        GameAnalytics.NewDesignEvent("GameEvent:INSTA_DRESS_2020:UpgradeCamBirdLevel" + camLvl, 1f);
    }


    public void EnterHalloweenEvent()
    {
        GameAnalytics.NewDesignEvent("GameEvent:HALLOWEEN_2019:Enter", 1f);
    }

    public void BuyHalloweenPumpkinHead()
    {
        GameAnalytics.NewDesignEvent("GameEvent:HALLOWEEN_2019:BuyPumpkinHead", 1f);
    }

    public void CompleteHalloweenPumpkinHead()
    {
        GameAnalytics.NewDesignEvent("GameEvent:HALLOWEEN_2019:CompletePumpkinHead", 1f);
    }

    public void BuyHalloweenMummySet()
    {
        GameAnalytics.NewDesignEvent("GameEvent:HALLOWEEN_2019:BuyMummySet", 1f);
    }

    public void CompleteHalloweenMummySet()
    {
        GameAnalytics.NewDesignEvent("GameEvent:HALLOWEEN_2019:CompleteMummySet", 1f);
    }

    /// <summary>
    /// Despite the Buy name, the event id uses "ObtainMiniChest_" followed by the level.
    /// </summary>
    public void BuyHalloweenMiniChest(int level)
    {
        GameAnalytics.NewDesignEvent("GameEvent:HALLOWEEN_2019:ObtainMiniChest_" + level, 1f);
    }


    public void EnterCNYEvent()
    {
        GameAnalytics.NewDesignEvent("GameEvent:CNY_2020:Enter", 1f);
    }


    public void FirstCnyDressObtained()
    {
        GameAnalytics.NewDesignEvent("GameEvent:CNY_2020:FirstDressObtained", 1f);
    }

    public void CompleteCnyDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:CNY_2020" + dressInfo + ":Complete", 1f);
    }

    public void BoughtCnyDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:CNY_2020" + dressInfo + ":UseDiamonds", 1f);
    }

    /// <summary>
    /// The parameter is only the level number appended to "UpgradeRocketLevel".
    /// </summary>
    public void UpgradeCnyRocket(int camLvl)
    {
        GameAnalytics.NewDesignEvent("GameEvent:CNY_2020:UpgradeRocketLevel" + camLvl, 1f);
    }

    public void BoughtCnyMiniChest()
    {
        GameAnalytics.NewDesignEvent("GameEvent:CNY_2020:MiniChest", 1f);
    }

    public void BoughtAllCnyDress()
    {
        GameAnalytics.NewDesignEvent("GameEvent:CNY_2020:BoughtAllDress", 1f);
    }

    public void EnterRioCarnivalEvent()
    {
        GameAnalytics.NewDesignEvent("GameEvent:RIO_CARNIVAL_2019:Enter", 1f);
    }
    public void FirstRioCarnivalDressObtained()
    {
        GameAnalytics.NewDesignEvent("GameEvent:RIO_CARNIVAL_2019:FirstDressObtained", 1f);
    }

    public void CompleteRioCarnivalDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:RIO_CARNIVAL_2019" + dressInfo + ":Complete", 1f);
    }

    public void BoughtRioCarnivalDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:RIO_CARNIVAL_2019" + dressInfo + ":UseDiamonds", 1f);
    }
    public void UpgradeRioCarnivalBird(int level)
    {
        GameAnalytics.NewDesignEvent("GameEvent:RIO_CARNIVAL_2019:UpgradeBirdLevel" + level, 1f);
    }
    public void BoughtRioCarnivalMiniChest()
    {
        GameAnalytics.NewDesignEvent("GameEvent:RIO_CARNIVAL_2019:MiniChest", 1f);
    }

    public void BoughtAllRioCarnivalDress()
    {
        GameAnalytics.NewDesignEvent("GameEvent:RIO_CARNIVAL_2019:BoughtAllDress", 1f);
    }

    public void EnterRamadanEvent()
    {
        GameAnalytics.NewDesignEvent("GameEvent:RAMADAN_2019:Enter", 1f);

    }

    public void BoughtRamadanDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:RAMADAN_2019" + dressInfo + ":UseDiamonds", 1f);
    }

    public void CompleteRamadanDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:RAMADAN_2019" + dressInfo + ":Complete", 1f);
    }

    public void FirstRamadanDressObtained()
    {
        GameAnalytics.NewDesignEvent("GameEvent:RAMADAN_2019:FirstDressObtained", 1f);
    }

    public void BoughtRamadanMiniChest()
    {
        GameAnalytics.NewDesignEvent("GameEvent:RAMADAN_2019:MiniChest", 1f);
    }

    public void EnterMidAutumnEvent()
    {
        GameAnalytics.NewDesignEvent("GameEvent:MID_AUTUMN_2019:Enter", 1f);

    }

    public void BoughtMidAutumnDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:MID_AUTUMN_2019" + dressInfo + ":UseDiamonds", 1f);
    }

    public void CompleteMidAutumnDress(int dressId, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:MID_AUTUMN_2019" + dressInfo + ":Complete", 1f);
    }

    public void FirstMidAutumnDressObtained()
    {
        GameAnalytics.NewDesignEvent("GameEvent:MID_AUTUMN_2019:FirstDressObtained", 1f);
    }

    public void BoughtMidAutumnMiniChest()
    {
        GameAnalytics.NewDesignEvent("GameEvent:MID_AUTUMN_2019:MiniChest", 1f);
    }

    /// <summary>
    /// Generic form of the seasonal Enter methods above, with the event name supplied by the caller
    /// instead of hardcoded.
    /// </summary>
    public void EnterEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent("GameEvent:"+eventName+":Enter", 1f);

    }

    /// <summary>
    /// Produces "GameEvent:&lt;event&gt;:&lt;type&gt;&lt;id&gt;:UseDiamonds", the same shape as the
    /// seasonal BoughtXDress methods, so generic and seasonal reports line up.
    /// </summary>
    public void BuyEventDress(int dressId, string eventName, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:" + eventName + dressInfo + ":UseDiamonds", 1f);
    }

    public void CompleteEventDress(int dressId, string eventName, DressData.DRESS_TYPE type)
    {
        string dressInfo = ":" + type + dressId;
        GameAnalytics.NewDesignEvent("GameEvent:" + eventName + dressInfo + ":Complete", 1f);
    }

    public void FirstEventDressObtained(string eventName)
    {
        GameAnalytics.NewDesignEvent("GameEvent:"+eventName+":FirstDressObtained", 1f);
    }

    /// <summary>
    /// Mini-chest purchase and completion ids share the "_&lt;level&gt;" suffix, so each chest
    /// level gets its own event.
    /// </summary>
    public void BuyMiniChest(int level, string eventName)
    {
        GameAnalytics.NewDesignEvent("GameEvent:" + eventName + ":BuyMiniChest_" + level, 1f);
    }
    public void CompleteMiniChest(int level, string eventName)
    {
        GameAnalytics.NewDesignEvent("GameEvent:" + eventName + ":CompleteMiniChest_" + level, 1f);
    }

    /// <summary>
    /// The level is appended after "UpgradeCurrency_", so each upgrade level is a separate event.
    /// </summary>
    public void UpgradeEventCurrency(int level, string eventName)
    {
        GameAnalytics.NewDesignEvent("GameEvent:" + eventName + ":UpgradeCurrency_" + level, 1f);
    }

    /// <summary>
    /// Sends two events: one counts the exchanged item under its own name, and the other carries
    /// tokenCost as its value, so token totals sum across all items.
    /// </summary>
    public void EventItemExchange(string itemName, int tokenCost, string eventName)
    {
        GameAnalytics.NewDesignEvent("GameEvent:" + eventName + ":ItemExchanged:" + itemName, 1f);
        // This is the only call in the class whose design event value is not 1; the int cost is
        // passed as the event's float value.
        GameAnalytics.NewDesignEvent("GameEvent:" + eventName + ":TokenExchanged", tokenCost);
    }

    /// <summary>
    /// Guild creation and guild joining are separate events under the "Guild" prefix.
    /// </summary>
    public void CreateGuild()
    {
        GameAnalytics.NewDesignEvent("Guild:CreateGuild", 1f);
    }

    public void JoinGuild()
    {
        GameAnalytics.NewDesignEvent("Guild:JoinGuild", 1f);
    }

    /// <summary>
    /// Each rank id gets its own event, for example "LopTokenHunt:rank_3" for rank 3.
    /// </summary>
    public void TokenHuntUpdateRank(int rankId)
    {
        GameAnalytics.NewDesignEvent("LopTokenHunt:rank_" + rankId, 1f);
    }
    /// <summary>
    /// The ad-boost methods report the pop-up separately from the watched ad. Comparing the two
    /// counts gives how many players watch after seeing the prompt.
    /// </summary>
    public void TokenHuntBulbyBoostAdPopUp()
    {
        GameAnalytics.NewDesignEvent("LopTokenHunt:BulbyBoostAdPopUp", 1f);
    }
    public void TokenHuntBulbyBoostAdWatched()
    {
        GameAnalytics.NewDesignEvent("LopTokenHunt:BulbyBoostAdWatched", 1f);
    }
    /// <summary>
    /// The gem-boost methods pair the pop-up with the paid event in the same way as the ad-boost
    /// ones.
    /// </summary>
    public void TokenHuntBulbyBoostGemPopUp()
    {
        GameAnalytics.NewDesignEvent("LopTokenHunt:BulbyBoostGemPopUp", 1f);
    }
    public void TokenHuntBulbyBoostGemPaid()
    {
        GameAnalytics.NewDesignEvent("LopTokenHunt:BulbyBoostGemPaid", 1f);
    }
}
