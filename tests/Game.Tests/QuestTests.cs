/*
 * Checks quest and tutorial flows through the UI: the quest map, the cottage found at stage 10
 * with its gem reward and next quest, the first chest tutorial in the shop, a tutorial mission
 * kept across a save, and the story comics. FindTheCottage and ReadComic are the shared drivers.
 * Each loops on timed engine runs and clicks whatever the current step shows. Each has a cap on
 * rounds, so a stuck flow fails an assert instead of hanging.
 */
using UnityEngine;
using Xunit;

public class QuestTests
{
    [Fact]
    public void FindingTheCottageCompletesTheSecondQuestAndTheMapShowsTheNext()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        QuestMapUI map = ManagerBase<StageManagerUI>.Instance.m_questMapUI;

        // the quest button opens the map at the current quest
        tutorial.m_currQuestId = 2;
        // The quest id set just above decides which quest the map opens at; titles are compared
        // with QuestSettings rather than fixed text.
        Play.Click("StageManagerUI/m_questButtonUI");
        Engine.Run(2f);
        Assert.True(Play.Shows("StageManagerUI/m_questMapUI"));
        Assert.Equal(QuestSettings.Instance.GetQuestMissionById(2).Title, map.m_objectivePanel.m_titleTxt.text);
        Play.Click("StageManagerUI/m_questMapUI", "OnClickClose");
        Engine.Run(2f);
        Assert.False(Play.Shows("StageManagerUI/m_questMapUI"));

        // reaching stage 10 finds the cottage: the quest's 10 gems, and the next quest starts on the map
        FindTheCottage(tutorial);
        // Quest 3 becomes current, and the 10 gems assume the fresh save held none.
        Assert.Equal(3, tutorial.m_currQuestId);
        Assert.Equal(10, (int)ManagerBase<PlayerManager>.Instance.m_gem);
        Assert.True(Play.Shows("StageManagerUI/m_questStartPopUp"));
        // The start popup needs 3 s before its objective text is checked; after OK, 6 s bring the
        // map back, now at quest 3.
        Engine.Run(3f);
        Assert.Equal(QuestSettings.Instance.GetQuestMissionById(3).Title, ManagerBase<StageManagerUI>.Instance.m_questStartPopUp.m_objectiveTxt.text);
        Play.Click("StageManagerUI/m_questStartPopUp", "OnClickOK");
        Engine.Run(6f);
        Assert.True(Play.Shows("StageManagerUI/m_questMapUI"));
        Assert.Equal(QuestSettings.Instance.GetQuestMissionById(3).Title, map.m_objectivePanel.m_titleTxt.text);
        Play.NoErrors();
    }

    [Fact]
    public void TheCottageTutorialTalksPlaysItsComicAndPointsAtTheCottageButton()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        tutorial.m_currQuestId = 2;

        bool pointed = false;
        // The callback runs after each engine step of FindTheCottage; |= latches true once the
        // avatar button shows while the tutorial runs and no dialog item is up.
        FindTheCottage(tutorial, () => pointed |= Play.Shows("StageManagerUI/m_avatarButtonUI") && tutorial.m_tutorialIsRunning && !Play.Shows("TutorialManager/m_tutorialPopUp/m_uiItem"));
        Assert.True(pointed);
        Assert.True(tutorial.m_cottageFound);
        // When the cottage is found the tutorial has ended and Comic4 is unlocked.
        Assert.False(tutorial.m_tutorialIsRunning);
        Assert.Contains(COMIC_TYPE.Comic4, ManagerBase<ComicManager>.Instance.m_unlockComic);
        Play.NoErrors();
    }

    [Fact]
    public void TheFirstChestTutorialsPressesOpenTheFreeChestAndTheTutorialGoesOn()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // The chest tutorial is left undone with the cottage already found at progress 141; saving
        // and restarting let it start from the loaded state.
        ManagerBase<TutorialManager>.Instance.m_unlockFirstChest = false;
        ManagerBase<TutorialManager>.Instance.m_cottageFound = true;
        ManagerBase<PlayerManager>.Instance.m_progress = 141;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        // Taps until the tutorial shows this line, up to 200 taps; the dialog text is compared
        // with the key string as it stands.
        Play.TapUntilTheTutorialSays("tutorial_unlockfirstchest1", 200);
        Engine.Run(5f);
        Play.Click("StageManagerUI/m_shopBtnUI");
        Engine.Run(1f);

        // Claiming the free daily chest, then claiming in its popup, leads after 6 s to the
        // discover popup and the tutorial's fourth line.
        Play.Click("StageManagerUI/m_shopUI/m_chestShopUI/m_chestDailyShopItem/m_claimButton");
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_chestPopUp/m_claimButton");
        Engine.Run(6f);
        Assert.True(Play.Shows("StageManagerUI/m_chestDiscoverPopUp"));
        Assert.Equal("tutorial_unlockfirstchest4", tutorial.m_tutorialPopUp.m_dialogTxt.text);
        Play.NoErrors();
    }

    [Fact]
    public void ATutorialMissionKeptInTheSaveTracksFairyLevelsAndItsRewardStartsTheNext()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        // A mission with id 1 is stored in the save; after the restart the manager is fetched
        // again, because the test checks the reloaded instance.
        tutorial.m_currTutorialMission = new TutorialMission();
        tutorial.m_currTutorialMission.Init(1);
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        tutorial = ManagerBase<TutorialManager>.Instance;
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        Assert.Equal(1, tutorial.m_currTutorialMission.m_data.m_id);

        // the first mission: bring the fairy to level 10 for 100 gold
        player.AddGold(100000, true);
        // Nine clicks take the fairy from level 1 to 10, 0.3 s apart; the 100000 gold added covers
        // the upgrades.
        for (int level = 1; level < 10; level++)
        {
            Play.Click("StageManagerUI/m_menuUI/m_playerCreatureUI/m_upgradeButtonUI/m_mainBtn");
            Engine.Run(0.3f);
        }
        Assert.Equal(10, (int)tutorial.m_currTutorialMission.m_achieveValue);
        Engine.Run(3f);
        Assert.True(Play.Shows("StageManagerUI/m_tutorialMissionRewardUI"));
        // Gold is read just before confirming, so the assert isolates the mission's reward of 100.
        BigNumber gold = player.m_gold;
        Play.Click("StageManagerUI/m_tutorialMissionRewardUI", "OnClickConfirm");
        Engine.Run(1f);
        Assert.True((BigNumber)player.m_gold == gold + 100);
        Assert.False(Play.Shows("StageManagerUI/m_tutorialMissionRewardUI"));
        Assert.Equal(2, tutorial.m_currTutorialMission.m_data.m_id);
        Play.NoErrors();
    }

    [Fact]
    public void TheTalesPanelAndTheStorySummaryPlayTheStoryComics()
    {
        Play.StartPastTheTutorial(Play.NewSave());

        // Settings, then the tale panel, plays Comic1.
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OpenTalePanel");
        Engine.Run(1f);
        ReadComic("Comic1(Clone)");

        // A stacked story summary with Comic1 and Comic2; See Story plays them in order and ends
        // on the quest map.
        ManagerBase<StageManagerUI>.Instance.DisplayStorySummaryPopUp(StageManagerUI.POP_STYLE.Stack, COMIC_TYPE.Comic1, COMIC_TYPE.Comic2);
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_storySummonPopUp", "OnClickSeeStory");
        Engine.Run(1f);
        ReadComic("Comic1(Clone)");
        Engine.Run(1f);
        ReadComic("Comic2(Clone)");
        Assert.True(Play.Shows("StageManagerUI/m_questMapUI"));
        Play.NoErrors();
    }

    /// <summary>
    /// Requires the comic to be showing; each round waits 2.2 s and clicks the input collider if
    /// the comic is still up, for at most 20 rounds, then asserts it closed.
    /// </summary>
    static void ReadComic(string comic)
    {
        Assert.True(Play.Shows(comic));
        for (int i = 0; i < 20 && Play.Shows(comic); i++)
        {
            Engine.Run(2.2f);
            if (Play.Shows(comic))
            {
                Play.Click(comic + "/m_inputCollider");
            }
        }
        Assert.False(Play.Shows(comic));
    }

    // plays from stage 10 through the cottage tutorial: its lines, its comic, the dress rewards and the cottage button it points at
    static void FindTheCottage(TutorialManager tutorial, System.Action each = null)
    {
        // Clears the found flag and sets progress 90 so that play reaches stage 10 again; at most
        // 80 rounds of 1.2 s.
        tutorial.m_cottageFound = false;
        ManagerBase<PlayerManager>.Instance.m_progress = 90;
        for (int i = 0; i < 80 && !tutorial.m_cottageFound; i++)
        {
            Engine.Run(1.2f);
            // The callback sees the screen as the engine run left it, before this round's click.
            if (each != null)
            {
                each();
            }
            // Only one action per round, in priority order: the comic, the dialog item, the dress
            // reward, the avatar button only while the tutorial runs, and otherwise a tap to keep
            // fighting.
            if (Play.Shows("Comic4(Clone)"))
            {
                Play.Click("Comic4(Clone)/m_inputCollider");
            }
            else if (Play.Shows("TutorialManager/m_tutorialPopUp/m_uiItem"))
            {
                Play.Click("TutorialManager/m_tutorialPopUp/m_uiItem");
            }
            else if (Play.Shows("StageManagerUI/m_avatarRewardUI"))
            {
                Play.Click("StageManagerUI/m_avatarRewardUI", "OnClickClose");
            }
            else if (tutorial.m_tutorialIsRunning && Play.Shows("StageManagerUI/m_avatarButtonUI"))
            {
                Play.Click("StageManagerUI/m_avatarButtonUI");
            }
            else
            {
                Play.Tap(0, 1);
            }
        }
        Assert.True(tutorial.m_cottageFound);
    }
}
