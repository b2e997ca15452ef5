using System;
using UnityEngine;
using Xunit;

public class Event2020MoreTests
{
    const string UI = "StageManagerUI/";

    // a player past the tutorial and the cottage at stage 10, the event on the server since yesterday; its bird brings it, then tokens, the one after the mission's
    // ad count with its ads popup, whose ad makes that many; the main popup's mini chest asks for gems the player lacks; the event's upgrade for gems where it has one;
    // with tokens enough the event tab's mini chest, the dress set and a material from the shop for the 75 left; the premium tab's bundle fails to buy;
    // then the game back after the grace date turns the 4 tokens left into 25 light seeds each
    // (the events' mission classes share these members by name only, no base class: the mission is used as dynamic)
    static void BirdTokensShopAndEnd<T>(string eventCode, EventMissionManager.EVENT_MISSION_TYPE type, string bird, string ui, int tokensAfterTheAd, int dressId, string materialDetail,
        string upgradePopUp = null, string upgradeDiscover = null, Func<T, int> upgradeLevel = null) where T : EventMission
    {
        string save = EventTests.StartWithEvent(eventCode, 10, cottageFound: true);
        string main = UI + ui + "MainPopUp";
        // the three missions share these members by name only, so the counter is set through
        // dynamic
        dynamic mission = Event2020Tests.TheBirdBringsTheEventAndTokens<T>(type, bird, ui, false, m =>
        {
            dynamic counter = m;
            // the counter set to the ad's turn: the bird's next visit brings the ads popup
            counter.m_spawnTokenTimes = counter.SpawnAdEveryTokenClaim;
        }, 20f, tokensAfterTheAd);

        Event2020Tests.BuyNowWantsGems(UI + ui + "ButtonUI", main, main + "/m_miniChestItemUI", 2f);
        // only events with an upgrade pass its level reader; the May event passes none
        if (upgradeLevel != null)
        {
            EventTests.UpgradeTwiceForGems(main, "OnClickUpgradeWand", UI + upgradePopUp);
            // the cast gives the level reader the mission's own type, since it is held as dynamic
            Assert.Equal(2, upgradeLevel((T)mission));
            Assert.True(Play.Shows(UI + upgradeDiscover));
            Engine.Run(5f);
            Play.Click(UI + upgradeDiscover, "OnClickClose");
        }

        // tokens for the mini chest, the dress set and 75 more: after both buys 75 are left, and
        // the first material takes all of them, as the 0 below checks
        mission.m_tokenPoints = mission.GetMiniChestPrice() + mission.DressSetTokenCost + 75;
        Play.Click(main, "OnClickEventTab");
        Play.Click(main + "/m_miniChestItemUI", "OnClickClaim");
        // the casts turn dynamic members into plain values so the assertion's overload can be
        // picked
        Assert.Equal(1, (int)mission.m_miniChestBought);
        Engine.Run(10f);
        Play.Click(main + "/m_dressSetItemUI", "OnClickClaim");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(dressId, DressData.DRESS_TYPE.Body));
        Engine.Run(10f);

        Event2020Tests.BuyTheFirstMaterial(main + "/m_evtMaterialShopPanel", UI + materialDetail);
        Assert.Equal(0, (int)mission.m_tokenPoints);
        Assert.True(Play.Shows(UI + "m_guildMaterialDiscoverPopUp"));
        Event2020Tests.CloseTheMaterialPopUps(UI + materialDetail, 5f);

        Play.Click(main, "OnClickPremiumTab");
        Play.Click(main + "/m_eventBundleItemUI", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)mission.m_eventBundlePurchased);
        Play.Click(UI + "m_errorPopUp", "OnClickConfirm");
        Play.NoErrors();

        // 4 tokens left at the end, converted at 25 light seeds each: 100 light seeds
        mission.m_tokenPoints = 4;
        Event2020Tests.EndsWithTheLastChanceAndTheTokensForLightSeeds(save, main, UI + ui + "ButtonUI", 4, 4 * 25);
        // the mission is looked up again and must hold no tokens after the conversion
        Assert.Equal(0, Event2020Tests.Tokens(EventTests.Mission<T>(type)));
    }

    [Fact]
    public void MayCovidBirdDropsTokensForTheShopAndTheEventEndsConvertingThemToLightSeeds()
    {
        BirdTokensShopAndEnd<EvtMayCovidCollectHearts>("MAY_COVID_19", EventMissionManager.EVENT_MISSION_TYPE.EvtMayCovidCollectHearts,
            "MayCovidBirdContainer/MayCovidBird(Clone)", "m_mayCovid", 11, 72, "m_mayCovidMaterialShopDetailPopUp");
    }

    [Fact]
    public void FairyDayBirdDropsTokensTheWandUpgradesForGemsAndTheEventEndsConvertingThemToLightSeeds()
    {
        BirdTokensShopAndEnd<EvtFairyDayCollectWand>("FAIRY_DAY_2020", EventMissionManager.EVENT_MISSION_TYPE.EvtFairyDayCollectWand,
            "FairyDayBirdContainer/FairyDayBird(Clone)", "m_fairyDay", 6, 78, "m_fairyDayMaterialShopDetailPopUp",
            "m_fairyDayWandUpgradePopUp", "m_fairyDayWandUpgDiscoverPopUp", fairyDay => fairyDay.m_wandLvl);
    }

    [Fact]
    public void SummerDayBirdDropsTokensTheTokenUpgradesForGemsAndTheEventEndsConvertingThemToLightSeeds()
    {
        BirdTokensShopAndEnd<EvtSummerCollectFruit>("SUMMER_2020", EventMissionManager.EVENT_MISSION_TYPE.EvtSummerCollectFruit,
            "SummerDayBirdContainer/SummerDayBird(Clone)", "m_summerDay", 6, 84, "m_summerDayMaterialDetailPopUp",
            "m_summerTokenUpgradePopUp", "m_summerTokenUpgDiscoverPopUp", summerDay => summerDay.m_tokenLevel);
    }
}
