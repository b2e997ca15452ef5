/*
 * Two event tests that set up their event directly instead of through EventTests.StartWithEvent,
 * with the same server dates: started a day ago, grace in seven days, end in nine. Each saves at
 * progress 100 and restarts, then adds 10 progress and calls IsProgress with one engine step so
 * the event's creature can be clicked. It then clicks the intro and works on the event's mission
 * fetched from EventMissionManager.
 */
using System.Collections.Generic;
using Parse;
using UnityEngine;
using Xunit;

public class EventBoostTests
{
    const string UI = "StageManagerUI/";

    [Fact]
    public void RamadanAdPopUpWatchedMakesTheBirdDropTenStars()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        ParseServer.Add("GameEvent", new Dictionary<string, object> { { "eventCode", "RAMADAN_2019" }, { "startDate", ParseServer.Now.AddDays(-1) }, { "graceDate", ParseServer.Now.AddDays(7) }, { "endDate", ParseServer.Now.AddDays(9) } });
        ManagerBase<PlayerManager>.Instance.m_progress = 100;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        const string Bird = "RamadanBirdContainer/RamadanBird(Clone)";
        ManagerBase<PlayerManager>.Instance.m_progress += 10;
        // Raising m_progress alone is not followed here; IsProgress and one Step come before the
        // creature is clicked.
        ManagerBase<PlayerManager>.Instance.IsProgress();
        Engine.Step();
        Play.Click(Bird, "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_ramadanIntroOverlay", "OnClickPanel");
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRamadanCollectStars, out mission);
        EvtRamadanCollectStars ramadan = (EvtRamadanCollectStars)mission;
        // One short of SPAWN_AD, so the next visit after the 20-second run is the one that brings
        // the ads popup.
        ramadan.m_spawnRamadanBirdCount = EvtRamadanCollectStars.SPAWN_AD - 1;

        Engine.Run(20f);
        Play.Click(Bird, "OnClick");
        Assert.True(Play.Shows(UI + "m_ramadanAdsUI"));
        Play.Click(UI + "m_ramadanAdsUI", "OnClickWatchAds");
        Engine.Run(3f);
        Play.Click(UI + "m_ramadanAdsUI", "OnClickOk");
        // The 2 seconds after the ok let the stars land before the popup and count are checked.
        Engine.Run(2f);
        Assert.False(Play.Shows(UI + "m_ramadanAdsUI"));
        // 11 is the star count after the arrival visit and the ad visit together; the ads popup
        // must also be gone.
        Assert.Equal(11, (int)ramadan.m_collectedStars);
        Play.NoErrors();
    }

    [Fact]
    public void HalloweenPumpkinChestOpensInTheChestDiscoverPopUpAndCloses()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        ParseServer.Add("GameEvent", new Dictionary<string, object> { { "eventCode", "HALLOWEEN_2019" }, { "startDate", ParseServer.Now.AddDays(-1) }, { "graceDate", ParseServer.Now.AddDays(7) }, { "endDate", ParseServer.Now.AddDays(9) } });
        ManagerBase<PlayerManager>.Instance.m_progress = 100;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        ManagerBase<PlayerManager>.Instance.m_progress += 10;
        ManagerBase<PlayerManager>.Instance.IsProgress();
        Engine.Step();
        Play.Click("PumpkinBatContainer/HalloweenBat(Clone)", "OnClick");
        Engine.Run(3f);
        Play.Click(UI + "m_halloweenIntroOverlay", "OnClickPanel");
        Engine.Run(5f);
        EventMission mission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin, out mission);
        ((EvtHalloweenCollectPumpkin)mission).m_collectedPumpkin = 300;

        Play.Click(UI + "m_halloweenButtonUI", "OnClick");
        Play.Click(UI + "m_halloweenCollectPumpkinPopUp", "OnClickClaimChest");
        // The pumpkin animation must appear inside the chest discover popup, not just the popup
        // itself.
        Assert.True(Play.Shows(UI + "m_chestDiscoverPopUp/HalloweenPumpkinAnim(Clone)"));
        Engine.Run(10f);
        Play.Click(UI + "m_chestDiscoverPopUp", "OnClickClose");
        Assert.False(Play.Shows(UI + "m_chestDiscoverPopUp"));
        // Closing the discover popup leaves the collect pumpkin popup still shown.
        Assert.True(Play.Shows(UI + "m_halloweenCollectPumpkinPopUp"));
        Play.NoErrors();
    }
}
