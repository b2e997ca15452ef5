/*
 * Follows a new player from the first tutorial line to the quest map, checking dialog text, shown
 * panels, the creature level and the registered name along the way. PlayUntil moves the tutorial
 * on by clicking its popup when shown and otherwise tapping the field, and fails the test if its
 * condition never holds.
 */
using System;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void ANewPlayerIsLedThroughTheFirstUpgradeAndTheNameToTheQuestMap()
    {
        Play.Start(Play.NewSave());
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;

        // The dialog is compared with raw keys, so the texts checked here are keys rather than
        // translated lines.
        Assert.Equal("tutorial_prefix_firstfairy1", tutorial.m_tutorialPopUp.m_dialogTxt.text);
        Assert.True(ManagerBase<MonsterManager>.Instance.CurrentMonster != null);

        Play.FirstFairyIntroduction();
        Engine.Run(2f);

        Assert.Equal("tutorial_prefix_firstumbra1", tutorial.m_tutorialPopUp.m_dialogTxt.text);
        Assert.True(Play.Shows("StageManagerUI/m_currencyUI"));
        Assert.True(Play.Shows("StageManagerUI/m_stageIndicatorUI"));

        // the first umbra falls, then the gold buys the first upgrade through the creature tab
        PlayUntil(() => tutorial.m_tutorialPopUp.m_dialogTxt.text == "tutorial_prefix_firstumbra5");
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_menuUI/TabCreature");
        Engine.Run(1.5f);
        Play.Click("StageManagerUI/m_menuUI/m_playerCreatureUI/m_upgradeButtonUI/m_mainBtn");
        Engine.Run(1f);
        // The first upgrade raises the creature to level 2 and moves the dialog to firstumbra7.
        Assert.Equal(2, ManagerBase<CreatureManager>.Instance.GetCreatureLevel());
        Assert.Equal("tutorial_prefix_firstumbra7", tutorial.m_tutorialPopUp.m_dialogTxt.text);

        // at the first boss the name input opens: an empty name is refused, a real one registered
        PlayUntil(() => Play.Shows("StageManagerUI/m_nameInputUI"));
        NameInputUI nameInput = ManagerBase<StageManagerUI>.Instance.m_nameInputUI;
        // A single space counts as empty, so the input must stay open.
        nameInput.m_inputField.text = " ";
        Play.Click("StageManagerUI/m_nameInputUI/m_confirmButton");
        Engine.Run(1f);
        Assert.True(Play.Shows("StageManagerUI/m_nameInputUI"));

        nameInput.m_inputField.text = "Aria";
        Play.Click("StageManagerUI/m_nameInputUI/m_confirmButton");
        Engine.Run(1f);
        Assert.False(Play.Shows("StageManagerUI/m_nameInputUI"));
        Assert.Equal("Aria", ManagerBase<PlayerManager>.Instance.m_name);
        // Once registered, the name is inserted into the dialog line.
        Assert.Equal("Aria, an Umbra is near! Tap it!", tutorial.m_tutorialPopUp.m_dialogTxt.text);

        // the boss falls, its comic is read page by page, and the quest map is found
        PlayUntil(() => Play.Shows("Comic2(Clone)"));
        // The comic has two pages, each clicked after 2.2 seconds.
        for (int page = 0; page < 2; page++)
        {
            Engine.Run(2.2f);
            Play.Click("Comic2(Clone)/m_inputCollider");
        }
        Engine.Run(1.2f);
        PlayUntil(() => Play.Shows("StageManagerUI/m_questStartPopUp"));
        Engine.Run(3f);
        Play.Click("StageManagerUI/m_questStartPopUp/m_overlayUIItem");
        Engine.Run(6f);
        Assert.True(Play.Shows("StageManagerUI/m_questMapUI"));
        Assert.True(tutorial.m_prefixFirstBossIntro);
        Play.NoErrors();
    }

    // answers the tutorial's lines and taps the field until the condition holds
    static void PlayUntil(Func<bool> done)
    {
        // At most 300 rounds of 1.2 or 0.3 seconds each, so the wait is capped at 300 × 1.2 = 360
        // seconds of engine time.
        for (int i = 0; i < 300 && !done(); i++)
        {
            if (Play.Shows("TutorialManager/m_tutorialPopUp/m_uiItem"))
            {
                Engine.Run(1.2f);
                Play.Click("TutorialManager/m_tutorialPopUp/m_uiItem");
            }
            else
            {
                Play.Tap(0, 1);
                Engine.Run(0.3f);
            }
        }
        // Checked again after the loop, so using up the 300 rounds fails the test.
        Assert.True(done());
    }
}
