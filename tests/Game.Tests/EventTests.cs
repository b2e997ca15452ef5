/*
 * Shared event-test steps, plus one test per event. StartWithEvent builds a save at ten times the
 * stage in progress, with a GameEvent row added through ParseServer. The event's creature appears
 * only after Progress, and TheBirdBringsTheEvent clicks it and its intro. Mission fetches the
 * event's mission from EventMissionManager, so tests read and set its points directly instead of
 * collecting them. Each test then checks a buy that asks for gems, a mini chest claim with the
 * points set high enough, an IAP purchase ending in the error popup, and finally
 * EndsWithTheLastChance, which saves, moves the server clock eight days and restarts.
 */
using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class EventTests
{
    /// <summary>
    /// Root of the stage UI; every popup and button path in these tests is built under it.
    /// </summary>
    const string UI = "StageManagerUI/";

    // a player past the tutorial at the given stage (and past the cottage where the test says so), with the event on the server since yesterday:
    // played for a week, then two days of last chance
    internal static string StartWithEvent(string eventCode, int stage, bool cottageFound = false)
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        ParseServer.Add("GameEvent", new Dictionary<string, object> { { "eventCode", eventCode }, { "startDate", ParseServer.Now.AddDays(-1) }, { "graceDate", ParseServer.Now.AddDays(7) }, { "endDate", ParseServer.Now.AddDays(9) } });
        // Progress is ten per stage, so stage 10 starts at 100 and one Progress call later the
        // player is at 110.
        ManagerBase<PlayerManager>.Instance.m_progress = stage * 10;
        if (cottageFound)
        {
            ManagerBase<TutorialManager>.Instance.m_cottageFound = true;
        }
        // Saved before Play.Start so the restart loads the progress and cottage flag set above;
        // the returned save name is what BackAfterTheGraceDate later restarts from.
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        return save;
    }

    // the player reaches the next stage
    internal static void Progress()
    {
        ManagerBase<PlayerManager>.Instance.m_progress += 10;
        // IsProgress is called after m_progress is raised, and one Step follows; most tests click
        // the creature right after this returns, while the Christmas test runs one more second
        // first.
        ManagerBase<PlayerManager>.Instance.IsProgress();
        Engine.Step();
    }

    // the event's bird stays away until the player reaches the next stage; then it brings the event: its intro, then its buttons
    internal static void TheBirdBringsTheEvent(string bird, string intro, params string[] buttons)
    {
        // The 20-second run with the bird still absent checks that time alone does not bring it,
        // only the Progress below.
        Engine.Run(20f);
        Assert.False(Play.Shows(bird));
        Progress();
        Play.Click(bird, "OnClick");
        Engine.Run(3f);
        Play.Click(intro, "OnClickPanel");
        Engine.Run(5f);
        // Each listed button must show; callers pass the IAP button as well for events that have
        // one.
        foreach (string button in buttons)
        {
            Assert.True(Play.Shows(button));
        }
    }

    // the event's mission
    internal static T Mission<T>(EventMissionManager.EVENT_MISSION_TYPE type) where T : EventMission
    {
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(type, out mission);
        // The cast throws InvalidCastException if type names a mission of another class than T.
        return (T)mission;
    }

    // gems enough, the main popup's upgrade pressed, then its popup's upgrade twice
    internal static void UpgradeTwiceForGems(string mainPopUp, string method, string upgradePopUp)
    {
        // 100 gems are added before the first press, and callers then check the upgraded level as
        // 2.
        ManagerBase<PlayerManager>.Instance.AddGems(100);
        Play.Click(mainPopUp, method);
        Play.Click(upgradePopUp, "OnClickUpgrade");
        Play.Click(upgradePopUp, "OnClickUpgrade");
    }

    // the game comes back after the event's grace date
    internal static void BackAfterTheGraceDate(string save)
    {
        // Saved first so that what the test bought survives the restart.
        SaveSystem.SaveGame(false);
        // The 8-day offset passes the grace date at 7 days but stays before the end at 9, so the
        // restart lands in the last-chance window that StartWithEvent set up.
        ParseServer.ClockOffset = System.TimeSpan.FromDays(8);
        Play.Start(save, false);
    }

    // closing the event's main popup shows the last chance, whose yes takes the event's buttons away
    internal static void TheLastChanceTakesAway(string mainPopUp, params string[] buttons)
    {
        Play.Click(mainPopUp, "OnClickClose");
        // The last chance popup must come from closing the main popup, and its yes is what hides
        // the buttons checked below.
        Play.Click(UI + "m_eventLastChancePopUp", "OnClickYes");
        foreach (string button in buttons)
        {
            Assert.False(Play.Shows(button));
        }
    }

    // the game comes back after the event's grace date: closing its main popup shows the last chance, whose yes takes the event's buttons away
    internal static void EndsWithTheLastChance(string save, string mainPopUp, string button, string iapButton)
    {
        BackAfterTheGraceDate(save);
        // Both the event button and the IAP button must be gone.
        TheLastChanceTakesAway(mainPopUp, button, iapButton);
        Play.NoErrors();
    }

    /// <summary>
    /// Eggs: the visit after 20 seconds brings the count to 2, one more than the arrival gave.
    /// </summary>
    [Fact]
    public void EasterBirdDropsEggsForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("EASTER_2019", 10);
        const string Bird = "EasterBirdContainer/EasterBird(Clone)";
        TheBirdBringsTheEvent(Bird, UI + "m_easterIntroOverlay", UI + "m_easterCollectEggButtonUI", UI + "m_easterIAPButtonUI");

        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Engine.Run(2f);
        EvtEasterCollectEgg easter = Mission<EvtEasterCollectEgg>(EventMissionManager.EVENT_MISSION_TYPE.EvtEasterCollectEggs);
        Assert.Equal(2, (int)easter.m_collectedEggs);

        Play.Click(UI + "m_easterCollectEggButtonUI", "OnClick");
        // Complete now is pressed twice with no gems and must end at the not enough gem popup.
        Play.Click(UI + "m_easterCollectEggPopUp", "OnClickCompleteNowChestButton");
        Play.Click(UI + "m_easterCollectEggPopUp", "OnClickCompleteNowChestButton");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        // 300 eggs are set directly; the claim takes all of them, as the 0 asserted below shows.
        easter.m_collectedEggs = 300;
        Play.Click(UI + "m_easterCollectEggPopUp", "OnClickClaimChest");
        Assert.Equal(1, easter.m_miniChestBought);
        Assert.Equal(0, (int)easter.m_collectedEggs);
        Engine.Run(10f);

        Play.Click(UI + "m_easterIAPButtonUI", "OnClick");
        Play.Click(UI + "m_easterIAPPopUp", "OnClickPurchaseChest");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        // The bundle flag staying false confirms that the failed purchase granted nothing.
        Assert.False((bool)easter.m_easterBundle2019Purchased);
        Play.NoErrors();

        // The egg popup plays the part of the main popup that is closed to reach the last chance.
        EndsWithTheLastChance(save, UI + "m_easterCollectEggPopUp", UI + "m_easterCollectEggButtonUI", UI + "m_easterIAPButtonUI");
    }

    /// <summary>
    /// The same flow as Easter with the bat and pumpkins, except that the pumpkins left after the
    /// claim are not checked.
    /// </summary>
    [Fact]
    public void HalloweenBatDropsPumpkinsForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("HALLOWEEN_2019", 10);
        const string Bat = "PumpkinBatContainer/HalloweenBat(Clone)";
        TheBirdBringsTheEvent(Bat, UI + "m_halloweenIntroOverlay", UI + "m_halloweenButtonUI", UI + "m_halloweenIAPButtonUI");

        Engine.Run(20f);
        Play.Click(Bat, "OnClick");
        Engine.Run(2f);
        EvtHalloweenCollectPumpkin halloween = Mission<EvtHalloweenCollectPumpkin>(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin);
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
        // The bundle is bought from the IAP popup itself, and m_chest2019Purchased must stay
        // false.
        Play.Click(UI + "m_halloweenIAPPopUp", "OnClickBundle2019");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False(halloween.m_chest2019Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, UI + "m_halloweenCollectPumpkinPopUp", UI + "m_halloweenButtonUI", UI + "m_halloweenIAPButtonUI");
    }

    /// <summary>
    /// The rocket plays the bird's part; after the gem popup the points are set to
    /// GetMiniChestPrice, and the main popup is closed and reopened before the claim.
    /// </summary>
    [Fact]
    public void CnyRocketDropsPacketsForTheMiniChestAndUpgradesForGemsAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("CNY_2020", 10);
        const string Rocket = "CnyFireRocketContainer/CnyFireRocket(Clone)";
        const string Main = UI + "m_cnyEventMainPopUp";
        TheBirdBringsTheEvent(Rocket, UI + "m_cnyIntroOverlay", UI + "m_cnyButtonUI", UI + "m_cnyIAPButtonUI");

        Engine.Run(20f);
        Play.Click(Rocket, "OnClick");
        Engine.Run(2f);
        EvtCnyCollectPackets cny = Mission<EvtCnyCollectPackets>(EventMissionManager.EVENT_MISSION_TYPE.EvtCnyCollectPackets);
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

        // The rocket is upgraded through OnClickUpgradeCookie, the same handler name the Christmas
        // popup uses, and its level must reach 2.
        UpgradeTwiceForGems(Main, "OnClickUpgradeCookie", UI + "m_cnyRocketUpgradePopUp");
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
        // Christmas finds its creature by type, FairyCookie, instead of by path, so it repeats
        // TheBirdBringsTheEvent's steps here with one extra second after Progress before the
        // click.
        Assert.Null(Object.FindObjectOfType<FairyCookie>());
        Progress();
        Engine.Run(1f);
        Object.FindObjectOfType<FairyCookie>().OnClick();
        Engine.Run(3f);
        Play.Click(UI + "m_christmasIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        Assert.True(Play.Shows(UI + "m_christmasButtonUI"));
        Assert.True(Play.Shows(UI + "m_christmasIAPButtonUI"));
        EvtChristmasCollectCookie christmas = Mission<EvtChristmasCollectCookie>(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie);
        // Only the arrival's single cookie is counted, as no second visit is played.
        Assert.Equal(1, (int)christmas.m_cookiePoints);

        Play.Click(UI + "m_christmasButtonUI", "OnClick");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        // Points are set to exactly the price, and the popup is reopened before the claim as in
        // the Chinese New Year test.
        christmas.m_cookiePoints = christmas.GetMiniChestPrice();
        Play.Click(Main, "OnClickClose");
        Play.Click(UI + "m_christmasButtonUI", "OnClick");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickClaim");
        Assert.Equal(1, (int)christmas.m_miniChestBought);
        Engine.Run(10f);

        UpgradeTwiceForGems(Main, "OnClickUpgradeCookie", UI + "m_christmasCookieUpgradePopUp");
        Assert.Equal(2, (int)christmas.m_cookieLvl);
        Engine.Run(5f);

        Play.Click(UI + "m_christmasIAPButtonUI", "OnClick");
        Play.Click(UI + "m_christmasIAPPopUp/m_bundle", "OnClickPurchase");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False(christmas.m_christmasChest2018Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, Main, UI + "m_christmasButtonUI", UI + "m_christmasIAPButtonUI");
    }

    /// <summary>
    /// Rio gets no second visit, so the feathers stay at the 1 from the arrival; the first buy goes
    /// through a dress detail popup, where a single press already shows the gem popup.
    /// </summary>
    [Fact]
    public void RioBirdDropsFeathersForTheMiniChestAndUpgradesForGemsAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("RIO_CARNIVAL_2019", 10);
        const string Bird = "RioCarnivalBirdContainer/RioBird(Clone)";
        const string Main = UI + "m_rioCarnivalMainPopUp";
        TheBirdBringsTheEvent(Bird, UI + "m_rioCarnivalIntroOverlay", UI + "m_rioCarnivalButtonUI", UI + "m_rioCarnivalIAPButtonUI");
        EvtRioCarnival rio = Mission<EvtRioCarnival>(EventMissionManager.EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers);
        Assert.Equal(1, (int)rio.m_featherPoints);

        Play.Click(UI + "m_rioCarnivalButtonUI", "OnClick");
        Play.Click(Main + "/m_container/m_rioCarnivalItemUISample(Clone)", "OnClickDressPanel");
        Play.Click(UI + "m_rioCarnivalDetailUI", "OnClickBuyNow");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        rio.m_featherPoints = rio.GetMiniChestPrice();
        // The mini chest buy button is pressed twice; with points equal to the price, one chest is
        // bought and the points drop to 0.
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyButton");
        Play.Click(Main + "/m_miniChestItemUI", "OnClickBuyButton");
        Assert.Equal(1, rio.m_miniChestBought);
        Assert.Equal(0, (int)rio.m_featherPoints);
        Engine.Run(10f);

        UpgradeTwiceForGems(Main, "OnClickUpgradeRioBird", UI + "m_rioBirdUpgradePopUp");
        Assert.Equal(2, (int)rio.m_rioBirdLvl);
        Engine.Run(5f);

        Play.Click(UI + "m_rioCarnivalIAPButtonUI", "OnClick");
        Play.Click(UI + "m_rioCarnivalIAPPopUp", "OnClickPurchaseChest");
        Assert.True(Play.Shows(UI + "m_errorPopUp"));
        Assert.False((bool)rio.m_rioCarnivalChest2019Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, Main, UI + "m_rioCarnivalButtonUI", UI + "m_rioCarnivalIAPButtonUI");
    }

    /// <summary>
    /// Stars follow the count-then-claim pattern on the main popup itself, which holds both the
    /// complete now and claim buttons.
    /// </summary>
    [Fact]
    public void RamadanBirdDropsStarsForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("RAMADAN_2019", 10);
        const string Bird = "RamadanBirdContainer/RamadanBird(Clone)";
        const string Main = UI + "m_ramadanMainPopUp";
        TheBirdBringsTheEvent(Bird, UI + "m_ramadanIntroOverlay", UI + "m_ramadanEventButtonUI", UI + "m_ramadanIAPButtonUI");

        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Engine.Run(2f);
        EvtRamadanCollectStars ramadan = Mission<EvtRamadanCollectStars>(EventMissionManager.EVENT_MISSION_TYPE.EvtRamadanCollectStars);
        Assert.Equal(2, (int)ramadan.m_collectedStars);

        Play.Click(UI + "m_ramadanEventButtonUI", "OnClick");
        Play.Click(Main, "OnClickCompleteNowChestButton");
        Play.Click(Main, "OnClickCompleteNowChestButton");
        Assert.True(Play.Shows(UI + "m_notEnoughGemPopUp"));
        Play.Click(UI + "m_notEnoughGemPopUp", "OnClickClose");
        // Points equal to the price, so the 0 asserted after the claim shows that the chest took
        // exactly that.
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

    /// <summary>
    /// Mooncake points follow the Ramadan pattern on the main popup, with the same 2 after one
    /// visit and 0 after the claim.
    /// </summary>
    [Fact]
    public void MidAutumnBirdDropsMooncakesForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("MID_AUTUMN_2019", 10);
        const string Bird = "MidAutumnBirdContainer/MidAutumnBird(Clone)";
        const string Main = UI + "m_midAutumnMainPopUp";
        TheBirdBringsTheEvent(Bird, UI + "m_midAutumnIntroOverlay", UI + "m_midAutumnEventButtonUI", UI + "m_midAutumnIAPButtonUI");

        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Engine.Run(2f);
        EvtMidAutumnCollectMooncake midAutumn = Mission<EvtMidAutumnCollectMooncake>(EventMissionManager.EVENT_MISSION_TYPE.EvtMidAutumnCollectMooncake);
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

    /// <summary>
    /// One handler, OnClickPurchaseMiniChest, serves both cases: pressed without points it shows
    /// the gem popup, and pressed again with points equal to the price it buys the chest and leaves
    /// 0.
    /// </summary>
    [Fact]
    public void ThanksGivingBirdDropsStarsForTheMiniChestAndTheEventEndsWithTheLastChance()
    {
        string save = StartWithEvent("THANKS_GIVING_2019", 10);
        const string Bird = "ThanksGivingBirdContainer/ThanksGivingBird(Clone)";
        const string Main = UI + "m_thanksGivingMainPopUp";
        TheBirdBringsTheEvent(Bird, UI + "m_thanksGivingIntroOverlay", UI + "m_thanksGivingButtonUI", UI + "m_thanksGivingIAPButtonUI");

        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Engine.Run(2f);
        EvtThanksGivingCollectStar thanksGiving = Mission<EvtThanksGivingCollectStar>(EventMissionManager.EVENT_MISSION_TYPE.EvtThanksGivingCollectStar);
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
        // m_chest2019Purchased must stay false after the bundle's error popup.
        Assert.False((bool)thanksGiving.m_chest2019Purchased);
        Play.NoErrors();

        EndsWithTheLastChance(save, Main, UI + "m_thanksGivingButtonUI", UI + "m_thanksGivingIAPButtonUI");
    }
}
