/*
 * Event tests for bird-driven events whose missions hold tokens, plus steps that
 * Event2020MoreTests also calls. TheBirdBringsTheEventAndTokens builds on
 * EventTests.TheBirdBringsTheEvent, lets the caller adjust the mission before the ad visit, and
 * returns the mission. Tests then set m_tokenPoints directly to the sum of the prices they mean to
 * spend, so each purchase is checked by what is left. The Insta Dress test ends with leftover
 * tokens turned into light seeds, and the Forest Day and Evmevan tests end with the last chance
 * alone. The Covid test instead checks rewards earned from ads and that the mask button stays gone
 * after a restart.
 */
using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class Event2020Tests
{
    const string UI = "StageManagerUI/";

    // the event's bird brings it (its intro and buttons named from the event's UI prefix, with its IAP button where it has one) and a token; its next visits,
    // one in so many seconds, bring more tokens, the one after what the test sets up first with the ads popup, whose ad brings more still: then the mission holds that many
    internal static T TheBirdBringsTheEventAndTokens<T>(EventMissionManager.EVENT_MISSION_TYPE type, string bird, string ui, bool iap, Action<T> beforeTheAd, float visit, int tokens) where T : EventMission
    {
        // The IAP button is added to the expected buttons only when iap is true, so events without
        // one still pass the check.
        EventTests.TheBirdBringsTheEvent(bird, UI + ui + "IntroOverlay", iap ? new[] { UI + ui + "ButtonUI", UI + ui + "IAPButtonUI" } : new[] { UI + ui + "ButtonUI" });
        T mission = EventTests.Mission<T>(type);
        // The arrival itself must leave exactly 1 token before anything else is played.
        Assert.Equal(1, Tokens(mission));
        // The caller's action runs before the wait, for example moving the ad counter so that the
        // next visit is the ads visit.
        beforeTheAd(mission);
        Engine.Run(visit);
        Play.Click(bird, "OnClick");
        // The visit after the wait must open the ads popup; if the caller's setup does not bring
        // the counter to the ad visit, this assert fails.
        Assert.True(Play.Shows(UI + ui + "AdsUI"));
        Play.Click(UI + ui + "AdsUI", "OnClickWatchAds");
        // There are 3 seconds for the ad, then the ok, then 2 more seconds before the total is
        // read.
        Engine.Run(3f);
        Play.Click(UI + ui + "AdsUI", "OnClickOk");
        Engine.Run(2f);
        // tokens is the caller's expected total: 9 for Insta Dress after three plain visits and
        // the ad visit, and 11 for Forest Day and Evmevan.
        Assert.Equal(tokens, Tokens(mission));
        return mission;
    }

    // the tokens of an event's mission (each event's mission class has its own m_tokenPoints, no base class shares it)
    internal static int Tokens(EventMission mission)
    {
        // dynamic resolves m_tokenPoints at run time, so a mission class without that member
        // throws a RuntimeBinderException here rather than failing to compile.
        return (int)((dynamic)mission).m_tokenPoints;
    }

    // the event's button opens its main popup past its story: the item's buy now, pressed twice, asks for gems the player lacks
    internal static void BuyNowWantsGems(string button, string mainPopUp, string item, float wait)
    {
        Play.Click(button, "OnClick");
        Engine.Run(wait);
        Play.Click(mainPopUp, "OnClickContinue");
        Play.Click(item, "OnClickBuyNow");
        Play.Click(item, "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
    }

    // the dress set claimed: both of its pieces shown, the dress owned
    static void ClaimTheDressSet(string item, int dressId, DressData.DRESS_TYPE type)
    {
        // The reward popup is closed twice, once for each piece, with 5 seconds before each close.
        Play.Click(item, "OnClickClaim");
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        // Ownership is checked only for the piece type the caller passes.
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(dressId, type));
    }

    // the event's material shop: its first material's detail, bought
    internal static void BuyTheFirstMaterial(string shop, string detailPopUp)
    {
        // The first cloned sample item in the shop container is the one opened; the tests that
        // check the price expect it to cost the epic material price.
        Play.Click(shop + "/m_container/m_shopMaterialItemUISample(Clone)", "OnClickItemUI");
        Play.Click(detailPopUp, "OnClickBuy");
    }

    // the bought material's discover popup, closed after a while, then its detail popup
    internal static void CloseTheMaterialPopUps(string detailPopUp, float wait)
    {
        Engine.Run(wait);
        // The discover popup is closed first, and the detail popup only after it.
        Play.Click(UI + "m_guildMaterialDiscoverPopUp", "OnClickClose");
        Play.Click(detailPopUp, "OnClickClose");
    }

    // the event's IAP button offers its bundle, which the store fails to sell
    static void TheBundleFailsToBuy(string iapButton, string bundle)
    {
        Play.Click(iapButton, "OnClick");
        Play.Click(bundle, "OnClickPurchase");
        // Only the error popup is checked here; callers assert that the mission's bundle flag
        // stayed false.
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
    }

    // the game comes back after the event's grace date: closing its main popup shows the last chance, whose yes takes the event's button away
    // and offers the tokens left for so many light seeds
    internal static void EndsWithTheLastChanceAndTheTokensForLightSeeds(string save, string mainPopUp, string button, int tokens, int lightSeeds)
    {
        EventTests.BackAfterTheGraceDate(save);
        // Light seeds are read after the restart and before the last chance, so the assert below
        // measures only what the conversion adds, for example 10 tokens giving 10 for Insta Dress.
        int lightSeed = ManagerBase<GuildManager>.Instance.m_lightSeed;
        EventTests.TheLastChanceTakesAway(mainPopUp, button);
        // The conversion popup must show the exact number of tokens being converted.
        Assert.Equal(tokens.ToString(), Text(UI + "m_eventConvertTokenPopup/m_tokenTxt"));
        Play.Click(UI + "m_eventConvertTokenPopup", "OnClickClose");
        // The new total must equal the earlier one plus lightSeeds, for example 4 tokens giving
        // 100 in Event2020MoreTests.
        Assert.Equal(lightSeed + lightSeeds, (int)ManagerBase<GuildManager>.Instance.m_lightSeed);
        Assert.True(Play.Shows(UI + "m_lightSeedDiscoverPopUp"));
        Play.NoErrors();
    }

    // the text a text mesh shows
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<tk2dTextMesh>().text;
    }

    /// <summary>
    /// The EventFavDress row on the server gives dress 12 an owned count of 6 before this player
    /// claims it.
    /// </summary>
    [Fact]
    public void InstaDressCamBirdDropsCamPointsForDressesChestAndMaterialsUpgradesForGemsAndTheEventEndsWithTheConversionToLightSeeds()
    {
        string save = EventTests.StartWithEvent("INSTA_DRESS_2020", 10);
        const string Bird = "CamBirdContainer/CamBird(Clone)";
        const string Main = UI + "m_instaDressUI";
        ParseServer.Add("EventFavDress", new Dictionary<string, object> { { "eventCode", "INSTA_DRESS_2020" }, { "dressId", 12 }, { "dressType", 0 }, { "ownedCount", 6 } });
        // three more visits of the bird before the one with the ad
        EvtInstaDress insta = TheBirdBringsTheEventAndTokens<EvtInstaDress>(EventMissionManager.EVENT_MISSION_TYPE.EvtInstaDress, Bird, "m_instaDress", false, _ =>
        {
            // Each plain visit waits the same 16 seconds as the later ad visit; 9 is the total
            // after the arrival, these visits and the ad.
            for (int i = 0; i < 3; i++)
            {
                Engine.Run(16f);
                Play.Click(Bird, "OnClick");
            }
        }, 16f, 9);

        // DressSet12 is the item with the same dress id 12 as the server row.
        BuyNowWantsGems(UI + "m_instaDressButtonUI", Main, Main + "/DressSet12", 3f);
        // Exactly the dress set's cost; the popup is closed and reopened before the claim.
        insta.m_tokenPoints = insta.DressSetTokenCost;
        Play.Click(Main, "OnClickClose");
        Play.Click(UI + "m_instaDressButtonUI", "OnClick");
        ClaimTheDressSet(Main + "/DressSet12", 12, DressData.DRESS_TYPE.Body);
        Play.Click(Main, "OnClickClose");
        Play.Click(UI + "m_instaDressButtonUI", "OnClick");
        // 7 is the server's owned count of 6 plus this player's own claim.
        Assert.Equal("7", Text(Main + "/DressSet12FavCount/text"));

        // Points are set again to exactly the mini chest price for the premium tab's claim.
        insta.m_tokenPoints = insta.GetMiniChestPrice();
        Play.Click(Main, "OnClickPremiumTab");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, insta.m_miniChestBought);
        Engine.Run(10f);
        Play.Click(UI + "m_chestDiscoverPopUp", "OnClickClose");

        EventTests.UpgradeTwiceForGems(Main, "OnClickUpgradeWand", UI + "m_instaDressCamUpgradePopUp");
        Assert.Equal(2, (int)insta.m_tokenLevel);
        Engine.Run(5f);

        // The epic price plus 10, so the 10 left after the buy show that the first material cost
        // exactly the epic price; those 10 are also what the end converts.
        insta.m_tokenPoints = insta.EpicMaterialTokenPrice + 10;
        BuyTheFirstMaterial(Main + "/m_evtMaterialShopPanel", UI + "m_instaMaterialDetailPopUp");
        Assert.Equal(10, (int)insta.m_tokenPoints);
        // The bought material's id comes from the mission's bought list, and the guild must now
        // hold exactly one of it.
        Assert.Equal(1, (int)ManagerBase<GuildManager>.Instance.GetMaterial(insta.GetEventMaterialBoughtList()[0].m_matData.m_id).m_quantity);
        CloseTheMaterialPopUps(UI + "m_instaMaterialDetailPopUp", 3f);

        Play.Click(Main + "/m_eventBundleItemUI", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)insta.m_eventBundlePurchased);
        Play.NoErrors();

        // Here 10 tokens become 10 light seeds, one each, while the events in Event2020MoreTests
        // give 25 each.
        EndsWithTheLastChanceAndTheTokensForLightSeeds(save, Main, UI + "m_instaDressButtonUI", 10, 10);
    }

    [Fact]
    public void ForestDayBirdDropsAcornsForTheDressSetAndTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = EventTests.StartWithEvent("FOREST_DAY_2020", 10);
        const string Bird = "ForestDayBirdContainer/ForestDayBird(Clone)";
        const string Main = UI + "m_forestDayMainPopUp";
        // One short of SpawnAdEveryTokenClaim, so the first visit after 16 seconds is the ad visit
        // and the tokens reach 11.
        EvtForestDayCollectAcorn forest = TheBirdBringsTheEventAndTokens<EvtForestDayCollectAcorn>(EventMissionManager.EVENT_MISSION_TYPE.EvtForestDayCollectAcorn, Bird, "m_forestDay", true,
            m => m.m_spawnTokenTimes = m.SpawnAdEveryTokenClaim - 1, 16f, 11);

        BuyNowWantsGems(UI + "m_forestDayButtonUI", Main, Main + "/m_dressSetItemUI", 3f);
        // The dress set plus the mini chest, so buying both leaves the 0 asserted below.
        forest.m_tokenPoints = forest.DressSetTokenCost + forest.GetMiniChestPrice();
        // Forest Day's dress is id 67 and is owned as a head piece.
        ClaimTheDressSet(Main + "/m_dressSetItemUI", 67, DressData.DRESS_TYPE.Head);
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, forest.m_miniChestBought);
        Assert.Equal(0, (int)forest.m_tokenPoints);
        Engine.Run(10f);
        Play.Click(UI + "m_chestDiscoverPopUp", "OnClickClose");
        // The main popup is closed before the IAP button is used.
        Play.Click(Main, "OnClickClose");

        TheBundleFailsToBuy(UI + "m_forestDayIAPButtonUI", UI + "m_forestDayIAPPopUp/m_bundle");
        Assert.False((bool)forest.m_eventBundlePurchased);
        Play.NoErrors();

        EventTests.EndsWithTheLastChance(save, Main, UI + "m_forestDayButtonUI", UI + "m_forestDayIAPButtonUI");
    }

    [Fact]
    public void EvmevanDayBirdDropsTokensForTheDressSetTheMiniChestAndMaterialsAndTheEventEndsWithTheLastChance()
    {
        string save = EventTests.StartWithEvent("EVMEVAN_DAY_2020", 10);
        const string Bird = "EvmevanDayBirdContainer/EvmevanDayBird(Clone)";
        const string Main = UI + "m_evmevanDayMainPopUp";
        EvtEvmevanDayCollectToken evmevan = TheBirdBringsTheEventAndTokens<EvtEvmevanDayCollectToken>(EventMissionManager.EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken, Bird, "m_evmevanDay", true,
            m => m.m_spawnTokenTimes = m.SpawnAdEveryTokenClaim - 1, 16f, 11);

        BuyNowWantsGems(UI + "m_evmevanDayButtonUI", Main, Main + "/m_dressSetItemUI", 3f);
        // The epic price is added too; the 0 left after the material buy shows that the first shop
        // item costs exactly that.
        evmevan.m_tokenPoints = evmevan.DressSetTokenCost + evmevan.GetMiniChestPrice() + evmevan.EpicMaterialTokenPrice;
        ClaimTheDressSet(Main + "/m_dressSetItemUI", 69, DressData.DRESS_TYPE.Head);
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, evmevan.m_miniChestBought);
        Engine.Run(10f);
        Play.Click(UI + "m_chestDiscoverPopUp", "OnClickClose");

        BuyTheFirstMaterial(Main + "/m_materialShop", UI + "m_evmevanDayMaterialDetailPopUp");
        Assert.Equal(0, (int)evmevan.m_tokenPoints);
        // The first epic in the material settings is taken as the bought one: the guild holds 1,
        // and the mission's remaining stock for it is one below MaxEpicMaterialStockCount.
        int epic = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Epic)[0].m_id;
        Assert.Equal(1, (int)ManagerBase<GuildManager>.Instance.GetMaterial(epic).m_quantity);
        Assert.Equal(evmevan.MaxEpicMaterialStockCount - 1, evmevan.GetRemainingMaterialCount(epic));
        CloseTheMaterialPopUps(UI + "m_evmevanDayMaterialDetailPopUp", 3f);
        Play.Click(Main, "OnClickClose");

        TheBundleFailsToBuy(UI + "m_evmevanDayIAPButtonUI", UI + "m_evmevanDayIAPPopUp/m_bundle");
        Assert.False((bool)evmevan.m_eventBundlePurchased);
        Play.NoErrors();

        EventTests.EndsWithTheLastChance(save, Main, UI + "m_evmevanDayButtonUI", UI + "m_evmevanDayIAPButtonUI");
    }

    [Fact]
    public void FightCovidBirdShowsTheMaskButtonAndWatchedAdsEarnTheMaskThenTheDress()
    {
        // Stage 14; the bird stays absent through 5 seconds until Progress, and here it is clicked
        // without an intro overlay.
        string save = EventTests.StartWithEvent("COVID_19", 14);
        const string Bird = "BirdContainer/CovidBird(Clone)";
        const string Main = UI + "m_covidMaskMainPopUp";
        Engine.Run(5f);
        Assert.False(Play.Shows(Bird));
        EventTests.Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_covidMaskButtonUI"));
        EvtFightCovid covid = EventTests.Mission<EvtFightCovid>(EventMissionManager.EVENT_MISSION_TYPE.EvtFightCovid);

        // Three vendor refresh ads count toward both rewards, giving the mask 3 of 3 and the dress
        // 3 of 6.
        WatchVendorRefreshAds(3);
        Play.Click(UI + "m_covidMaskButtonUI", "OnClick");
        Assert.Equal("3/3", Text(Main + "/m_maskProgressTxt"));
        Assert.Equal("3/6", Text(Main + "/m_dressProgressTxt"));
        Play.Click(Main, "OnClickClaimDress");
        // With only 3 of 6 the dress claim does nothing, and the mask claim then gives the head
        // piece of covid.DressId.
        Assert.False(covid.DressClaimed);
        Play.Click(Main, "OnClickClaimMask");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(covid.DressId, DressData.DRESS_TYPE.Head));
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Play.Click(Main, "OnClickClose");
        // The mask button stays while the dress is unclaimed.
        Assert.True(Play.Shows(UI + "m_covidMaskButtonUI"));

        // Three more ads bring the dress to 6 of 6; its claim gives the body piece of the same
        // DressId and removes the mask button.
        WatchVendorRefreshAds(3);
        Play.Click(UI + "m_covidMaskButtonUI", "OnClick");
        Play.Click(Main, "OnClickClaimDress");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(covid.DressId, DressData.DRESS_TYPE.Body));
        Assert.False(Play.Shows(UI + "m_covidMaskButtonUI"));
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Play.Click(Main, "OnClickClose");

        // Saved and restarted to check that the button stays hidden after a reload.
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        Engine.Run(5f);
        Assert.False(Play.Shows(UI + "m_covidMaskButtonUI"));
        Play.NoErrors();
    }

    // ads watched to refresh the vendor's items in the shop
    static void WatchVendorRefreshAds(int count)
    {
        // The shop is opened once for all the ads and closed after them.
        Play.Click(UI + "m_shopBtnUI");
        for (int i = 0; i < count; i++)
        {
            // Each ad needs the refresh press and then the watch ads press, in that order.
            Play.Click(UI + "m_shopUI/m_vendorShopUI", "OnClickRefresh");
            Play.Click(UI + "m_refreshPromptPopUp", "OnClickWatchAds");
        }
        Play.Click(UI + "m_shopUI", "OnClickClose");
    }
}
