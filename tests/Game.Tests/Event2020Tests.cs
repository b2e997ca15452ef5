using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class Event2020Tests
{
    const string UI = "StageManagerUI/";

    // the game comes back after the event's grace date: closing its main popup shows the last chance, whose yes takes the event's buttons away
    // and offers the tokens left for light seeds
    static void EndsWithTheLastChanceAndTheTokensForLightSeeds(string save, string mainPopUp, string button, int tokens)
    {
        SaveSystem.SaveGame(false);
        ParseServer.ClockOffset = System.TimeSpan.FromDays(8);
        Play.Start(save, false);
        int lightSeed = ManagerBase<GuildManager>.Instance.m_lightSeed;
        Play.Click(mainPopUp, "OnClickClose");
        Play.Click(UI + "m_eventLastChancePopUp", "OnClickYes");
        Assert.False(Play.Shows(button));
        Assert.Equal(tokens.ToString(), Text(UI + "m_eventConvertTokenPopup/m_tokenTxt"));
        Play.Click(UI + "m_eventConvertTokenPopup", "OnClickClose");
        Assert.Equal(lightSeed + tokens, (int)ManagerBase<GuildManager>.Instance.m_lightSeed);
        Assert.True(Play.Shows(UI + "m_lightSeedDiscoverPopUp"));
        Play.NoErrors();
    }

    // the text a text mesh shows
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<tk2dTextMesh>().text;
    }

    [Fact]
    public void InstaDressCamBirdDropsCamPointsForDressesChestAndMaterialsUpgradesForGemsAndTheEventEndsWithTheConversionToLightSeeds()
    {
        string save = EventTests.StartWithEvent("INSTA_DRESS_2020", 10);
        const string Bird = "CamBirdContainer/CamBird(Clone)";
        const string Main = UI + "m_instaDressUI";
        ParseServer.Add("EventFavDress", new Dictionary<string, object> { { "eventCode", "INSTA_DRESS_2020" }, { "dressId", 12 }, { "dressType", 0 }, { "ownedCount", 6 } });
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        EventTests.Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_instaDressIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_instaDressButtonUI"));
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtInstaDress, out mission);
        EvtInstaDress insta = (EvtInstaDress)mission;
        Assert.Equal(1, (int)insta.m_tokenPoints);
        for (int i = 0; i < 3; i++)
        {
            Engine.Run(16f);
            Play.Click(Bird, "OnClick");
        }
        Engine.Run(16f);
        Play.Click(Bird, "OnClick");
        Assert.True(Play.Shows(UI + "m_instaDressAdsUI"));
        Play.Click(UI + "m_instaDressAdsUI", "OnClickWatchAds");
        Engine.Run(3f);
        Play.Click(UI + "m_instaDressAdsUI", "OnClickOk");
        Engine.Run(2f);
        Assert.Equal(9, (int)insta.m_tokenPoints);

        Play.Click(UI + "m_instaDressButtonUI", "OnClick");
        Engine.Run(3f);
        Play.Click(Main, "OnClickContinue");
        Play.Click(Main + "/DressSet12", "OnClickBuyNow");
        Play.Click(Main + "/DressSet12", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        insta.m_tokenPoints = insta.DressSetTokenCost;
        Play.Click(Main, "OnClickClose");
        Play.Click(UI + "m_instaDressButtonUI", "OnClick");
        Play.Click(Main + "/DressSet12", "OnClickClaim");
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(12, DressData.DRESS_TYPE.Body));
        Play.Click(Main, "OnClickClose");
        Play.Click(UI + "m_instaDressButtonUI", "OnClick");
        Assert.Equal("7", Text(Main + "/DressSet12FavCount/text"));

        insta.m_tokenPoints = insta.GetMiniChestPrice();
        Play.Click(Main, "OnClickPremiumTab");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, insta.m_miniChestBought);
        Engine.Run(10f);
        Play.Click(UI + "m_chestDiscoverPopUp", "OnClickClose");

        ManagerBase<PlayerManager>.Instance.AddGems(100);
        Play.Click(Main, "OnClickUpgradeWand");
        Play.Click(UI + "m_instaDressCamUpgradePopUp", "OnClickUpgrade");
        Play.Click(UI + "m_instaDressCamUpgradePopUp", "OnClickUpgrade");
        Assert.Equal(2, (int)insta.m_tokenLevel);
        Engine.Run(5f);

        insta.m_tokenPoints = insta.EpicMaterialTokenPrice + 10;
        Play.Click(Main + "/m_evtMaterialShopPanel/m_container/m_shopMaterialItemUISample(Clone)", "OnClickItemUI");
        Play.Click(UI + "m_instaMaterialDetailPopUp", "OnClickBuy");
        Assert.Equal(10, (int)insta.m_tokenPoints);
        Assert.Equal(1, (int)ManagerBase<GuildManager>.Instance.GetMaterial(insta.GetEventMaterialBoughtList()[0].m_matData.m_id).m_quantity);
        Engine.Run(3f);
        Play.Click(UI + "m_guildMaterialDiscoverPopUp", "OnClickClose");
        Play.Click(UI + "m_instaMaterialDetailPopUp", "OnClickClose");

        Play.Click(Main + "/m_eventBundleItemUI", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)insta.m_eventBundlePurchased);
        Play.NoErrors();

        EndsWithTheLastChanceAndTheTokensForLightSeeds(save, Main, UI + "m_instaDressButtonUI", 10);
    }

    [Fact]
    public void ForestDayBirdDropsAcornsForTheDressSetAndTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = EventTests.StartWithEvent("FOREST_DAY_2020", 10);
        const string Bird = "ForestDayBirdContainer/ForestDayBird(Clone)";
        const string Main = UI + "m_forestDayMainPopUp";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        EventTests.Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_forestDayIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_forestDayButtonUI"));
        Assert.True(Play.Shows(UI + "m_forestDayIAPButtonUI"));
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtForestDayCollectAcorn, out mission);
        EvtForestDayCollectAcorn forest = (EvtForestDayCollectAcorn)mission;
        Assert.Equal(1, (int)forest.m_tokenPoints);
        forest.m_spawnTokenTimes = forest.SpawnAdEveryTokenClaim - 1;
        Engine.Run(16f);
        Play.Click(Bird, "OnClick");
        Assert.True(Play.Shows(UI + "m_forestDayAdsUI"));
        Play.Click(UI + "m_forestDayAdsUI", "OnClickWatchAds");
        Engine.Run(3f);
        Play.Click(UI + "m_forestDayAdsUI", "OnClickOk");
        Engine.Run(2f);
        Assert.Equal(11, (int)forest.m_tokenPoints);

        Play.Click(UI + "m_forestDayButtonUI", "OnClick");
        Engine.Run(3f);
        Play.Click(Main, "OnClickContinue");
        Play.Click(Main + "/m_dressSetItemUI", "OnClickBuyNow");
        Play.Click(Main + "/m_dressSetItemUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        forest.m_tokenPoints = forest.DressSetTokenCost + forest.GetMiniChestPrice();
        Play.Click(Main + "/m_dressSetItemUI", "OnClickClaim");
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(67, DressData.DRESS_TYPE.Head));
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, forest.m_miniChestBought);
        Assert.Equal(0, (int)forest.m_tokenPoints);
        Engine.Run(10f);
        Play.Click(UI + "m_chestDiscoverPopUp", "OnClickClose");
        Play.Click(Main, "OnClickClose");

        Play.Click(UI + "m_forestDayIAPButtonUI", "OnClick");
        Play.Click(UI + "m_forestDayIAPPopUp/m_bundle", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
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
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        EventTests.Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_evmevanDayIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_evmevanDayButtonUI"));
        Assert.True(Play.Shows(UI + "m_evmevanDayIAPButtonUI"));
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken, out mission);
        EvtEvmevanDayCollectToken evmevan = (EvtEvmevanDayCollectToken)mission;
        Assert.Equal(1, (int)evmevan.m_tokenPoints);
        evmevan.m_spawnTokenTimes = evmevan.SpawnAdEveryTokenClaim - 1;
        Engine.Run(16f);
        Play.Click(Bird, "OnClick");
        Assert.True(Play.Shows(UI + "m_evmevanDayAdsUI"));
        Play.Click(UI + "m_evmevanDayAdsUI", "OnClickWatchAds");
        Engine.Run(3f);
        Play.Click(UI + "m_evmevanDayAdsUI", "OnClickOk");
        Engine.Run(2f);
        Assert.Equal(11, (int)evmevan.m_tokenPoints);

        Play.Click(UI + "m_evmevanDayButtonUI", "OnClick");
        Engine.Run(3f);
        Play.Click(Main, "OnClickContinue");
        Play.Click(Main + "/m_dressSetItemUI", "OnClickBuyNow");
        Play.Click(Main + "/m_dressSetItemUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        evmevan.m_tokenPoints = evmevan.DressSetTokenCost + evmevan.GetMiniChestPrice() + evmevan.EpicMaterialTokenPrice;
        Play.Click(Main + "/m_dressSetItemUI", "OnClickClaim");
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(69, DressData.DRESS_TYPE.Head));
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, evmevan.m_miniChestBought);
        Engine.Run(10f);
        Play.Click(UI + "m_chestDiscoverPopUp", "OnClickClose");

        Play.Click(Main + "/m_materialShop/m_container/m_shopMaterialItemUISample(Clone)", "OnClickItemUI");
        Play.Click(UI + "m_evmevanDayMaterialDetailPopUp", "OnClickBuy");
        Assert.Equal(0, (int)evmevan.m_tokenPoints);
        int epic = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Epic)[0].m_id;
        Assert.Equal(1, (int)ManagerBase<GuildManager>.Instance.GetMaterial(epic).m_quantity);
        Assert.Equal(evmevan.MaxEpicMaterialStockCount - 1, evmevan.GetRemainingMaterialCount(epic));
        Engine.Run(3f);
        Play.Click(UI + "m_guildMaterialDiscoverPopUp", "OnClickClose");
        Play.Click(UI + "m_evmevanDayMaterialDetailPopUp", "OnClickClose");
        Play.Click(Main, "OnClickClose");

        Play.Click(UI + "m_evmevanDayIAPButtonUI", "OnClick");
        Play.Click(UI + "m_evmevanDayIAPPopUp/m_bundle", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)evmevan.m_eventBundlePurchased);
        Play.NoErrors();

        EventTests.EndsWithTheLastChance(save, Main, UI + "m_evmevanDayButtonUI", UI + "m_evmevanDayIAPButtonUI");
    }

    [Fact]
    public void FightCovidBirdShowsTheMaskButtonAndWatchedAdsEarnTheMaskThenTheDress()
    {
        string save = EventTests.StartWithEvent("COVID_19", 14);
        const string Bird = "BirdContainer/CovidBird(Clone)";
        const string Main = UI + "m_covidMaskMainPopUp";
        Engine.Run(5f);
        Assert.False(Play.Shows(Bird));
        EventTests.Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_covidMaskButtonUI"));
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtFightCovid, out mission);
        EvtFightCovid covid = (EvtFightCovid)mission;

        WatchVendorRefreshAds(3);
        Play.Click(UI + "m_covidMaskButtonUI", "OnClick");
        Assert.Equal("3/3", Text(Main + "/m_maskProgressTxt"));
        Assert.Equal("3/6", Text(Main + "/m_dressProgressTxt"));
        Play.Click(Main, "OnClickClaimDress");
        Assert.False(covid.DressClaimed);
        Play.Click(Main, "OnClickClaimMask");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(covid.DressId, DressData.DRESS_TYPE.Head));
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Play.Click(Main, "OnClickClose");
        Assert.True(Play.Shows(UI + "m_covidMaskButtonUI"));

        WatchVendorRefreshAds(3);
        Play.Click(UI + "m_covidMaskButtonUI", "OnClick");
        Play.Click(Main, "OnClickClaimDress");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(covid.DressId, DressData.DRESS_TYPE.Body));
        Assert.False(Play.Shows(UI + "m_covidMaskButtonUI"));
        Engine.Run(5f);
        Play.Click(UI + "m_avatarRewardUI", "OnClickClose");
        Play.Click(Main, "OnClickClose");

        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        Engine.Run(5f);
        Assert.False(Play.Shows(UI + "m_covidMaskButtonUI"));
        Play.NoErrors();
    }

    // ads watched to refresh the vendor's items in the shop
    static void WatchVendorRefreshAds(int count)
    {
        Play.Click(UI + "m_shopBtnUI");
        for (int i = 0; i < count; i++)
        {
            Play.Click(UI + "m_shopUI/m_vendorShopUI", "OnClickRefresh");
            Play.Click(UI + "m_refreshPromptPopUp", "OnClickWatchAds");
        }
        Play.Click(UI + "m_shopUI", "OnClickClose");
    }
}
