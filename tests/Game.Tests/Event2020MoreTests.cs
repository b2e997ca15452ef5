using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class Event2020MoreTests
{
    const string UI = "StageManagerUI/";

    // a player past the tutorial and the cottage at stage 10, with the event on the server since yesterday: played for a week, then two days of last chance
    static string StartWithEvent(string eventCode)
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        ParseServer.Add("GameEvent", new Dictionary<string, object> { { "eventCode", eventCode }, { "startDate", ParseServer.Now.AddDays(-1) }, { "graceDate", ParseServer.Now.AddDays(7) }, { "endDate", ParseServer.Now.AddDays(9) } });
        ManagerBase<PlayerManager>.Instance.m_progress = 100;
        ManagerBase<TutorialManager>.Instance.m_cottageFound = true;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        return save;
    }

    static T Mission<T>(EventMissionManager.EVENT_MISSION_TYPE type) where T : EventMission
    {
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(type, out mission);
        return (T)mission;
    }

    // the player reaches stage 11, where the events unlock
    static void Progress()
    {
        ManagerBase<PlayerManager>.Instance.m_progress += 10;
        ManagerBase<PlayerManager>.Instance.IsProgress();
        Engine.Step();
    }

    // the game comes back after the event's grace date with 4 tokens: closing its main popup shows the last chance, whose yes takes the button away and turns the tokens into light seeds
    static void EndsConvertingFourTokens(string save, string mainPopUp, string button)
    {
        SaveSystem.SaveGame(false);
        ParseServer.ClockOffset = System.TimeSpan.FromDays(8);
        Play.Start(save, false);
        int seeds = ManagerBase<GuildManager>.Instance.m_lightSeed;
        Play.Click(mainPopUp, "OnClickClose");
        Play.Click(UI + "m_eventLastChancePopUp", "OnClickYes");
        Assert.False(Play.Shows(button));
        Play.Click(UI + "m_eventConvertTokenPopup", "OnClickClose");
        Assert.True(Play.Shows(UI + "m_lightSeedDiscoverPopUp"));
        Assert.Equal(seeds + 4 * 25, (int)ManagerBase<GuildManager>.Instance.m_lightSeed);
    }

    [Fact]
    public void MayCovidBirdDropsTokensForTheShopAndTheEventEndsConvertingThemToLightSeeds()
    {
        string save = StartWithEvent("MAY_COVID_19");
        const string Bird = "MayCovidBirdContainer/MayCovidBird(Clone)";
        const string Main = UI + "m_mayCovidMainPopUp";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_mayCovidIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_mayCovidButtonUI"));
        EvtMayCovidCollectHearts mayCovid = Mission<EvtMayCovidCollectHearts>(EventMissionManager.EVENT_MISSION_TYPE.EvtMayCovidCollectHearts);
        Assert.Equal(1, (int)mayCovid.m_tokenPoints);

        mayCovid.m_spawnTokenTimes = mayCovid.SpawnAdEveryTokenClaim;
        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Play.Click(UI + "m_mayCovidAdsUI", "OnClickWatchAds");
        Engine.Run(3f);
        Play.Click(UI + "m_mayCovidAdsUI", "OnClickOk");
        Engine.Run(2f);
        Assert.Equal(11, (int)mayCovid.m_tokenPoints);

        Play.Click(UI + "m_mayCovidButtonUI", "OnClick");
        Engine.Run(2f);
        Play.Click(Main, "OnClickContinue");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        mayCovid.m_tokenPoints = mayCovid.GetMiniChestPrice() + mayCovid.DressSetTokenCost + 75;
        Play.Click(Main, "OnClickEventTab");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, mayCovid.m_miniChestBought);
        Engine.Run(10f);
        Play.Click(Main + "/m_dressSetItemUI", "OnClickClaim");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(72, DressData.DRESS_TYPE.Body));
        Engine.Run(10f);

        Play.Click(Main + "/m_evtMaterialShopPanel/m_container/m_shopMaterialItemUISample(Clone)", "OnClickItemUI");
        Play.Click(UI + "m_mayCovidMaterialShopDetailPopUp", "OnClickBuy");
        Assert.Equal(0, (int)mayCovid.m_tokenPoints);
        Assert.True(Play.Shows(UI + "m_guildMaterialDiscoverPopUp"));
        Engine.Run(5f);
        Play.Click(UI + "m_guildMaterialDiscoverPopUp", "OnClickClose");
        Play.Click(UI + "m_mayCovidMaterialShopDetailPopUp", "OnClickClose");

        Play.Click(Main, "OnClickPremiumTab");
        Play.Click(Main + "/m_eventBundleItemUI", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)mayCovid.m_eventBundlePurchased);
        Play.Click(UI + "m_errorPopUp", "OnClickConfirm");
        Play.NoErrors();

        mayCovid.m_tokenPoints = 4;
        EndsConvertingFourTokens(save, Main, UI + "m_mayCovidButtonUI");
        Assert.Equal(0, (int)Mission<EvtMayCovidCollectHearts>(EventMissionManager.EVENT_MISSION_TYPE.EvtMayCovidCollectHearts).m_tokenPoints);
        Play.NoErrors();
    }

    [Fact]
    public void FairyDayBirdDropsTokensTheWandUpgradesForGemsAndTheEventEndsConvertingThemToLightSeeds()
    {
        string save = StartWithEvent("FAIRY_DAY_2020");
        const string Bird = "FairyDayBirdContainer/FairyDayBird(Clone)";
        const string Main = UI + "m_fairyDayMainPopUp";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_fairyDayIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_fairyDayButtonUI"));
        EvtFairyDayCollectWand fairyDay = Mission<EvtFairyDayCollectWand>(EventMissionManager.EVENT_MISSION_TYPE.EvtFairyDayCollectWand);
        Assert.Equal(1, (int)fairyDay.m_tokenPoints);

        fairyDay.m_spawnTokenTimes = fairyDay.SpawnAdEveryTokenClaim;
        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Play.Click(UI + "m_fairyDayAdsUI", "OnClickWatchAds");
        Engine.Run(3f);
        Play.Click(UI + "m_fairyDayAdsUI", "OnClickOk");
        Engine.Run(2f);
        Assert.Equal(6, (int)fairyDay.m_tokenPoints);

        Play.Click(UI + "m_fairyDayButtonUI", "OnClick");
        Engine.Run(2f);
        Play.Click(Main, "OnClickContinue");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        ManagerBase<PlayerManager>.Instance.AddGems(100);
        Play.Click(Main, "OnClickUpgradeWand");
        Play.Click(UI + "m_fairyDayWandUpgradePopUp", "OnClickUpgrade");
        Play.Click(UI + "m_fairyDayWandUpgradePopUp", "OnClickUpgrade");
        Assert.Equal(2, (int)fairyDay.m_wandLvl);
        Assert.True(Play.Shows(UI + "m_fairyDayWandUpgDiscoverPopUp"));
        Engine.Run(5f);
        Play.Click(UI + "m_fairyDayWandUpgDiscoverPopUp", "OnClickClose");

        fairyDay.m_tokenPoints = fairyDay.GetMiniChestPrice() + fairyDay.DressSetTokenCost + 75;
        Play.Click(Main, "OnClickEventTab");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, fairyDay.m_miniChestBought);
        Engine.Run(10f);
        Play.Click(Main + "/m_dressSetItemUI", "OnClickClaim");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(78, DressData.DRESS_TYPE.Body));
        Engine.Run(10f);

        Play.Click(Main + "/m_evtMaterialShopPanel/m_container/m_shopMaterialItemUISample(Clone)", "OnClickItemUI");
        Play.Click(UI + "m_fairyDayMaterialShopDetailPopUp", "OnClickBuy");
        Assert.Equal(0, (int)fairyDay.m_tokenPoints);
        Assert.True(Play.Shows(UI + "m_guildMaterialDiscoverPopUp"));
        Engine.Run(5f);
        Play.Click(UI + "m_guildMaterialDiscoverPopUp", "OnClickClose");
        Play.Click(UI + "m_fairyDayMaterialShopDetailPopUp", "OnClickClose");

        Play.Click(Main, "OnClickPremiumTab");
        Play.Click(Main + "/m_eventBundleItemUI", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)fairyDay.m_eventBundlePurchased);
        Play.Click(UI + "m_errorPopUp", "OnClickConfirm");
        Play.NoErrors();

        fairyDay.m_tokenPoints = 4;
        EndsConvertingFourTokens(save, Main, UI + "m_fairyDayButtonUI");
        Assert.Equal(0, (int)Mission<EvtFairyDayCollectWand>(EventMissionManager.EVENT_MISSION_TYPE.EvtFairyDayCollectWand).m_tokenPoints);
        Play.NoErrors();
    }

    [Fact]
    public void SummerDayBirdDropsTokensTheTokenUpgradesForGemsAndTheEventEndsConvertingThemToLightSeeds()
    {
        string save = StartWithEvent("SUMMER_2020");
        const string Bird = "SummerDayBirdContainer/SummerDayBird(Clone)";
        const string Main = UI + "m_summerDayMainPopUp";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_summerDayIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_summerDayButtonUI"));
        EvtSummerCollectFruit summerDay = Mission<EvtSummerCollectFruit>(EventMissionManager.EVENT_MISSION_TYPE.EvtSummerCollectFruit);
        Assert.Equal(1, (int)summerDay.m_tokenPoints);

        summerDay.m_spawnTokenTimes = summerDay.SpawnAdEveryTokenClaim;
        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Play.Click(UI + "m_summerDayAdsUI", "OnClickWatchAds");
        Engine.Run(3f);
        Play.Click(UI + "m_summerDayAdsUI", "OnClickOk");
        Engine.Run(2f);
        Assert.Equal(6, (int)summerDay.m_tokenPoints);

        Play.Click(UI + "m_summerDayButtonUI", "OnClick");
        Engine.Run(2f);
        Play.Click(Main, "OnClickContinue");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        ManagerBase<PlayerManager>.Instance.AddGems(100);
        Play.Click(Main, "OnClickUpgradeWand");
        Play.Click(UI + "m_summerTokenUpgradePopUp", "OnClickUpgrade");
        Play.Click(UI + "m_summerTokenUpgradePopUp", "OnClickUpgrade");
        Assert.Equal(2, (int)summerDay.m_tokenLevel);
        Assert.True(Play.Shows(UI + "m_summerTokenUpgDiscoverPopUp"));
        Engine.Run(5f);
        Play.Click(UI + "m_summerTokenUpgDiscoverPopUp", "OnClickClose");

        summerDay.m_tokenPoints = summerDay.GetMiniChestPrice() + summerDay.DressSetTokenCost + 75;
        Play.Click(Main, "OnClickEventTab");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, summerDay.m_miniChestBought);
        Engine.Run(10f);
        Play.Click(Main + "/m_dressSetItemUI", "OnClickClaim");
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(84, DressData.DRESS_TYPE.Body));
        Engine.Run(10f);

        Play.Click(Main + "/m_evtMaterialShopPanel/m_container/m_shopMaterialItemUISample(Clone)", "OnClickItemUI");
        Play.Click(UI + "m_summerDayMaterialDetailPopUp", "OnClickBuy");
        Assert.Equal(0, (int)summerDay.m_tokenPoints);
        Assert.True(Play.Shows(UI + "m_guildMaterialDiscoverPopUp"));
        Engine.Run(5f);
        Play.Click(UI + "m_guildMaterialDiscoverPopUp", "OnClickClose");
        Play.Click(UI + "m_summerDayMaterialDetailPopUp", "OnClickClose");

        Play.Click(Main, "OnClickPremiumTab");
        Play.Click(Main + "/m_eventBundleItemUI", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)summerDay.m_eventBundlePurchased);
        Play.Click(UI + "m_errorPopUp", "OnClickConfirm");
        Play.NoErrors();

        summerDay.m_tokenPoints = 4;
        EndsConvertingFourTokens(save, Main, UI + "m_summerDayButtonUI");
        Assert.Equal(0, (int)Mission<EvtSummerCollectFruit>(EventMissionManager.EVENT_MISSION_TYPE.EvtSummerCollectFruit).m_tokenPoints);
        Play.NoErrors();
    }
}
