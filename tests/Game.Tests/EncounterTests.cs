/*
 * Two encounter tests, each building a save past the tutorial, setting tutorial flags and player
 * progress on the managers, saving, and restarting from that save so the game loads the prepared
 * state. Each then drives the UI with clicks, taps and timed engine runs. The first follows a
 * boss's relic into the player's count and, only after a delay, into the relic panel. The second
 * follows the merchant fey's visit through its tutorial dialog to the shop button.
 */
using UnityEngine;
using Xunit;

public class EncounterTests
{
    [Fact]
    public void TheRelicOfTheFirstRunesBossIsPickedUpIntoTheRelicCounter()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        tutorial.m_learnFirstRune = false;
        tutorial.m_cottageFound = tutorial.m_turtieEatenByErebus = tutorial.m_saveTurtie = tutorial.m_introStardustLantern = true;
        ManagerBase<CreatureManager>.Instance.UpgradeCreature(300);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        player.m_progress = 440;
        player.m_bossFight = player.m_fightingBoss = true;
        // Flags and progress are written before SaveGame, so the restart below picks them up from
        // the save.
        SaveSystem.SaveGame(false);
        Play.Start(save, false);

        // The player is read again after the restart rather than reusing the reference taken
        // before it.
        player = ManagerBase<PlayerManager>.Instance;
        MenuPanelUI relicPanel = ManagerBase<StageManagerUI>.Instance.m_menuUI.m_relicPanel;
        Assert.True(ManagerBase<MonsterManager>.Instance.CurrentMonster.IsBoss);
        // The panel must read 0 before the fight, so the later 1 can only come from this boss.
        Assert.Equal("0", relicPanel.m_iconTxt.text.text);

        Play.Click("TutorialManager/m_tutorialPopUp/m_uiItem");
        // Taps until the relic arrives, bounded at 20 so that a relic that never drops fails the
        // assert below instead of looping forever.
        for (int i = 0; i < 20 && player.m_relic == 0; i++)
        {
            Play.Tap(0, 1);
        }
        Assert.Equal(1, (int)player.m_relic);
        // The counted relic is already 1 while the displayed one is still 0; only the 5-second run
        // brings the display and the panel text to 1.
        Assert.Equal(0, (int)player.m_displayRelic);
        Engine.Run(5f);

        Assert.Equal(1, (int)player.m_displayRelic);
        Assert.Equal("1", relicPanel.m_iconTxt.text.text);
    }

    [Fact]
    public void AtStage15TheMerchantFeyComesAndFliesToTheShopButton()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        tutorial.m_unlockFirstChest = false;
        tutorial.m_cottageFound = true;
        ManagerBase<PlayerManager>.Instance.m_progress = 141;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        Engine.Run(2f);

        Assert.IsType<MerchantFey>(ManagerBase<MonsterManager>.Instance.CurrentMonster);
        // The dialog key shown after the 2-second run ties the fey's arrival to the first-chest
        // tutorial, which was set back to false above.
        Assert.Equal("tutorial_unlockfirstchest1", ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_dialogTxt.text);

        Play.Click("TutorialManager/m_tutorialPopUp/m_uiItem");
        Play.Click("TutorialManager/m_tutorialPopUp/m_uiItem");
        Engine.Run(5f);

        // After two dialog clicks and 5 seconds, the fey reference is cleared and the shop button
        // shows instead.
        Assert.True(ManagerBase<MonsterManager>.Instance.m_merchantFey == null);
        Assert.True(Play.Shows("StageManagerUI/m_shopBtnUI"));
        Play.NoErrors();
    }
}
