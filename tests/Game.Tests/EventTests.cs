using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class EventTests
{
    const string UI = "StageManagerUI/";

    // a player past the tutorial at the given stage, with the event on the server since yesterday: played for a week, then two days of last chance
    internal static string StartWithEvent(string eventCode, int stage)
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        ParseServer.Add("GameEvent", new Dictionary<string, object> { { "eventCode", eventCode }, { "startDate", ParseServer.Now.AddDays(-1) }, { "graceDate", ParseServer.Now.AddDays(7) }, { "endDate", ParseServer.Now.AddDays(9) } });
        ManagerBase<PlayerManager>.Instance.m_progress = stage * 10;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        return save;
    }

    // the player reaches the next stage
    internal static void Progress()
    {
        ManagerBase<PlayerManager>.Instance.m_progress += 10;
        ManagerBase<PlayerManager>.Instance.IsProgress();
        Engine.Step();
    }

    // the game comes back after the event's grace date: closing its main popup shows the last chance, whose yes takes the event's buttons away
    internal static void EndsWithTheLastChance(string save, string mainPopUp, string button, string iapButton)
    {
        SaveSystem.SaveGame(false);
        ParseServer.ClockOffset = System.TimeSpan.FromDays(8);
        Play.Start(save, false);
        Play.Click(mainPopUp, "OnClickClose");
        Play.Click(UI + "m_eventLastChancePopUp", "OnClickYes");
        Assert.False(Play.Shows(button));
        Assert.False(Play.Shows(iapButton));
        Play.NoErrors();
    }

    [Fact]
    public void EasterBirdDropsEggsForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("EASTER_2019", 10);
        const string Bird = "EasterBirdContainer/EasterBird(Clone)";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_easterIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_easterCollectEggButtonUI"));
        Assert.True(Play.Shows(UI + "m_easterIAPButtonUI"));

        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Engine.Run(2f);
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEasterCollectEggs, out mission);
        EvtEasterCollectEgg easter = (EvtEasterCollectEgg)mission;
        Assert.Equal(2, (int)easter.m_collectedEggs);

        Play.Click(UI + "m_easterCollectEggButtonUI", "OnClick");
        Play.Click(UI + "m_easterCollectEggPopUp", "OnClickCompleteNowChestButton");
        Play.Click(UI + "m_easterCollectEggPopUp", "OnClickCompleteNowChestButton");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        easter.m_collectedEggs = 300;
        Play.Click(UI + "m_easterCollectEggPopUp", "OnClickClaimChest");
        Assert.Equal(1, easter.m_miniChestBought);
        Assert.Equal(0, (int)easter.m_collectedEggs);
        Engine.Run(10f);

        Play.Click(UI + "m_easterIAPButtonUI", "OnClick");
        Play.Click(UI + "m_easterIAPPopUp", "OnClickPurchaseChest");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)easter.m_easterBundle2019Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, UI + "m_easterCollectEggPopUp", UI + "m_easterCollectEggButtonUI", UI + "m_easterIAPButtonUI");
    }

    [Fact]
    public void HalloweenBatDropsPumpkinsForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("HALLOWEEN_2019", 10);
        const string Bat = "PumpkinBatContainer/HalloweenBat(Clone)";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bat));
        Progress();
        Play.Click(Bat, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_halloweenIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_halloweenButtonUI"));
        Assert.True(Play.Shows(UI + "m_halloweenIAPButtonUI"));

        Engine.Run(20f);
        Play.Click(Bat, "OnClick");
        Engine.Run(2f);
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin, out mission);
        EvtHalloweenCollectPumpkin halloween = (EvtHalloweenCollectPumpkin)mission;
        Assert.Equal(2, (int)halloween.m_collectedPumpkin);

        Play.Click(UI + "m_halloweenButtonUI", "OnClick");
        Play.Click(UI + "m_halloweenCollectPumpkinPopUp", "OnClickCompleteNowChest");
        Play.Click(UI + "m_halloweenCollectPumpkinPopUp", "OnClickCompleteNowChest");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        halloween.m_collectedPumpkin = 300;
        Play.Click(UI + "m_halloweenCollectPumpkinPopUp", "OnClickClaimChest");
        Assert.Equal(1, (int)halloween.m_miniChestBought);
        Engine.Run(10f);

        Play.Click(UI + "m_halloweenIAPButtonUI", "OnClick");
        Play.Click(UI + "m_halloweenIAPPopUp", "OnClickBundle2019");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False(halloween.m_chest2019Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, UI + "m_halloweenCollectPumpkinPopUp", UI + "m_halloweenButtonUI", UI + "m_halloweenIAPButtonUI");
    }

    [Fact]
    public void CnyRocketDropsPacketsForTheMiniChestAndUpgradesForGemsAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("CNY_2020", 10);
        const string Rocket = "CnyFireRocketContainer/CnyFireRocket(Clone)";
        const string Main = UI + "m_cnyEventMainPopUp";
        Engine.Run(20f);
        Assert.False(Play.Shows(Rocket));
        Progress();
        Play.Click(Rocket, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_cnyIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_cnyButtonUI"));
        Assert.True(Play.Shows(UI + "m_cnyIAPButtonUI"));

        Engine.Run(20f);
        Play.Click(Rocket, "OnClick");
        Engine.Run(2f);
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtCnyCollectPackets, out mission);
        EvtCnyCollectPackets cny = (EvtCnyCollectPackets)mission;
        Assert.Equal(2, (int)cny.m_packetPoints);

        Play.Click(UI + "m_cnyButtonUI", "OnClick");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        cny.m_packetPoints = cny.GetMiniChestPrice();
        Play.Click(Main, "OnClickClose");
        Play.Click(UI + "m_cnyButtonUI", "OnClick");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, (int)cny.m_miniChestBought);
        Engine.Run(10f);

        ManagerBase<PlayerManager>.Instance.AddGems(100);
        Play.Click(Main, "OnClickUpgradeCookie");
        Play.Click(UI + "m_cnyRocketUpgradePopUp", "OnClickUpgrade");
        Play.Click(UI + "m_cnyRocketUpgradePopUp", "OnClickUpgrade");
        Assert.Equal(2, (int)cny.m_fireRocketLvl);
        Engine.Run(5f);

        Play.Click(UI + "m_cnyIAPButtonUI", "OnClick");
        Play.Click(UI + "m_cnyEvtIAPPopUp/m_bundle", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False(cny.m_eventBundlePurchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, Main, UI + "m_cnyButtonUI", UI + "m_cnyIAPButtonUI");
    }

    [Fact]
    public void ChristmasCookieDropsCookiesForTheMiniChestAndUpgradesForGemsAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("CHRISTMAS_2019", 10);
        const string Main = UI + "m_christmasMainPopUp";
        Engine.Run(20f);
        Assert.Null(Object.FindObjectOfType<FairyCookie>());
        Progress();
        Engine.Run(1f);
        Object.FindObjectOfType<FairyCookie>().OnClick();
        Engine.Run(3f);
        Play.Click(UI + "m_christmasIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_christmasButtonUI"));
        Assert.True(Play.Shows(UI + "m_christmasIAPButtonUI"));
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out mission);
        EvtChristmasCollectCookie christmas = (EvtChristmasCollectCookie)mission;
        Assert.Equal(1, (int)christmas.m_cookiePoints);

        Play.Click(UI + "m_christmasButtonUI", "OnClick");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        christmas.m_cookiePoints = christmas.GetMiniChestPrice();
        Play.Click(Main, "OnClickClose");
        Play.Click(UI + "m_christmasButtonUI", "OnClick");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, (int)christmas.m_miniChestBought);
        Engine.Run(10f);

        ManagerBase<PlayerManager>.Instance.AddGems(100);
        Play.Click(Main, "OnClickUpgradeCookie");
        Play.Click(UI + "m_christmasCookieUpgradePopUp", "OnClickUpgrade");
        Play.Click(UI + "m_christmasCookieUpgradePopUp", "OnClickUpgrade");
        Assert.Equal(2, (int)christmas.m_cookieLvl);
        Engine.Run(5f);

        Play.Click(UI + "m_christmasIAPButtonUI", "OnClick");
        Play.Click(UI + "m_christmasIAPPopUp/m_bundle", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False(christmas.m_christmasChest2018Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, Main, UI + "m_christmasButtonUI", UI + "m_christmasIAPButtonUI");
    }

    [Fact]
    public void RioBirdDropsFeathersForTheMiniChestAndUpgradesForGemsAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("RIO_CARNIVAL_2019", 10);
        const string Bird = "RioCarnivalBirdContainer/RioBird(Clone)";
        const string Main = UI + "m_rioCarnivalMainPopUp";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_rioCarnivalIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_rioCarnivalButtonUI"));
        Assert.True(Play.Shows(UI + "m_rioCarnivalIAPButtonUI"));
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers, out mission);
        EvtRioCarnival rio = (EvtRioCarnival)mission;
        Assert.Equal(1, (int)rio.m_featherPoints);

        Play.Click(UI + "m_rioCarnivalButtonUI", "OnClick");
        Play.Click(Main + "/m_container/m_rioCarnivalItemUISample(Clone)", "OnClickDressPanel");
        Play.Click(UI + "m_rioCarnivalDetailUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        rio.m_featherPoints = rio.GetMiniChestPrice();
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyButton");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyButton");
        Assert.Equal(1, rio.m_miniChestBought);
        Assert.Equal(0, (int)rio.m_featherPoints);
        Engine.Run(10f);

        ManagerBase<PlayerManager>.Instance.AddGems(100);
        Play.Click(Main, "OnClickUpgradeRioBird");
        Play.Click(UI + "m_rioBirdUpgradePopUp", "OnClickUpgrade");
        Play.Click(UI + "m_rioBirdUpgradePopUp", "OnClickUpgrade");
        Assert.Equal(2, (int)rio.m_rioBirdLvl);
        Engine.Run(5f);

        Play.Click(UI + "m_rioCarnivalIAPButtonUI", "OnClick");
        Play.Click(UI + "m_rioCarnivalIAPPopUp", "OnClickPurchaseChest");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)rio.m_rioCarnivalChest2019Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, Main, UI + "m_rioCarnivalButtonUI", UI + "m_rioCarnivalIAPButtonUI");
    }

    [Fact]
    public void RamadanBirdDropsStarsForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("RAMADAN_2019", 10);
        const string Bird = "RamadanBirdContainer/RamadanBird(Clone)";
        const string Main = UI + "m_ramadanMainPopUp";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_ramadanIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_ramadanEventButtonUI"));
        Assert.True(Play.Shows(UI + "m_ramadanIAPButtonUI"));

        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Engine.Run(2f);
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRamadanCollectStars, out mission);
        EvtRamadanCollectStars ramadan = (EvtRamadanCollectStars)mission;
        Assert.Equal(2, (int)ramadan.m_collectedStars);

        Play.Click(UI + "m_ramadanEventButtonUI", "OnClick");
        Play.Click(Main, "OnClickCompleteNowChestButton");
        Play.Click(Main, "OnClickCompleteNowChestButton");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        ramadan.m_collectedStars = ramadan.GetMiniChestPrice();
        Play.Click(Main, "OnClickClaimChest");
        Assert.Equal(1, ramadan.m_miniChestBought);
        Assert.Equal(0, (int)ramadan.m_collectedStars);
        Engine.Run(10f);

        Play.Click(UI + "m_ramadanIAPButtonUI", "OnClick");
        Play.Click(UI + "m_ramadanIAPPopUp", "OnClickPurchaseChest");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)ramadan.m_ramadanBundle2019Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, Main, UI + "m_ramadanEventButtonUI", UI + "m_ramadanIAPButtonUI");
    }

    [Fact]
    public void MidAutumnBirdDropsMooncakesForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("MID_AUTUMN_2019", 10);
        const string Bird = "MidAutumnBirdContainer/MidAutumnBird(Clone)";
        const string Main = UI + "m_midAutumnMainPopUp";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_midAutumnIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_midAutumnEventButtonUI"));
        Assert.True(Play.Shows(UI + "m_midAutumnIAPButtonUI"));

        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Engine.Run(2f);
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtMidAutumnCollectMooncake, out mission);
        EvtMidAutumnCollectMooncake midAutumn = (EvtMidAutumnCollectMooncake)mission;
        Assert.Equal(2, (int)midAutumn.m_collectedPoints);

        Play.Click(UI + "m_midAutumnEventButtonUI", "OnClick");
        Play.Click(Main, "OnClickCompleteNowChestButton");
        Play.Click(Main, "OnClickCompleteNowChestButton");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        midAutumn.m_collectedPoints = midAutumn.GetMiniChestPrice();
        Play.Click(Main, "OnClickClaimChest");
        Assert.Equal(1, midAutumn.m_miniChestBought);
        Assert.Equal(0, (int)midAutumn.m_collectedPoints);
        Engine.Run(10f);

        Play.Click(UI + "m_midAutumnIAPButtonUI", "OnClick");
        Play.Click(UI + "m_midAutumnIAPPopUp", "OnClickPurchaseChest");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)midAutumn.m_midAutumnBundle2019Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, Main, UI + "m_midAutumnEventButtonUI", UI + "m_midAutumnIAPButtonUI");
    }

    [Fact]
    public void ThanksGivingBirdDropsStarsForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("THANKS_GIVING_2019", 10);
        const string Bird = "ThanksGivingBirdContainer/ThanksGivingBird(Clone)";
        const string Main = UI + "m_thanksGivingMainPopUp";
        Engine.Run(20f);
        Assert.False(Play.Shows(Bird));
        Progress();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_thanksGivingIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_thanksGivingButtonUI"));
        Assert.True(Play.Shows(UI + "m_thanksGivingIAPButtonUI"));

        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Engine.Run(2f);
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtThanksGivingCollectStar, out mission);
        EvtThanksGivingCollectStar thanksGiving = (EvtThanksGivingCollectStar)mission;
        Assert.Equal(2, (int)thanksGiving.m_collectedPoints);

        Play.Click(UI + "m_thanksGivingButtonUI", "OnClick");
        Play.Click(Main, "OnClickPurchaseMiniChest");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        thanksGiving.m_collectedPoints = thanksGiving.GetMiniChestPrice();
        Play.Click(Main, "OnClickPurchaseMiniChest");
        Assert.Equal(1, thanksGiving.m_miniChestBought);
        Assert.Equal(0, (int)thanksGiving.m_collectedPoints);
        Engine.Run(10f);

        Play.Click(UI + "m_thanksGivingIAPButtonUI", "OnClick");
        Play.Click(UI + "m_thanksGivingIAPPopUp", "OnClickBundle2019");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)thanksGiving.m_chest2019Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, Main, UI + "m_thanksGivingButtonUI", UI + "m_thanksGivingIAPButtonUI");
    }
}
