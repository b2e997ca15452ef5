/*
 * Drives the fairy menu through clicks and simulated time on fresh saves: it buys levels with the
 * upgrade buttons, awakens the green and blue fairies during the tutorial once the third stage is
 * reached, and opens and closes each detail popup. Where a test changes a manager's state before
 * play, it saves and restarts on the same save so the change is loaded, and then reads the manager
 * instances again. Every test ends by checking that no errors were raised.
 */
using UnityEngine;
using Xunit;

public class FairyTests
{
    /// <summary>
    /// the path of the menu's fairy panel, used as a prefix, and the path of the first cloned item
    /// in Lumi's list
    /// </summary>
    const string Fairies = "StageManagerUI/m_menuUI/m_playerCreatureUI/";
    const string Lumi = "StageManagerUI/m_menuUI/m_autoCreatureUI/m_contentContainer/m_autoCreatureItemUISample(Clone)";

    [Fact]
    public void TheUpgradeButtonsSpendGoldOnFairyLevelsAndRefuseWithoutIt()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        CreatureManager creatures = ManagerBase<CreatureManager>.Instance;
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        // taken before any upgrade, so the comparison below shows that the level-up raised it
        BigNumber damage = creatures.m_averageDamage;

        // a new save has no gold, so this click leaves the level at 1
        Play.Click(Fairies + "m_upgradeButtonUI/m_mainBtn");
        Engine.Run(0.5f);
        Assert.Equal(1, creatures.GetCreatureLevel());

        player.AddGold(100000, true);
        Play.Click(Fairies + "m_upgradeButtonUI/m_mainBtn");
        Engine.Run(0.5f);
        Assert.Equal(2, creatures.GetCreatureLevel());
        Assert.True(creatures.m_averageDamage > damage);
        // gold is read as a BigNumber to compare it; being under the 100000 added means the level
        // was paid for
        Assert.True((BigNumber)player.m_gold < 100000);

        // the bulk buttons stay hidden until the sub-menu button opens them
        Assert.False(Play.Shows(Fairies + "m_upgradeButtonUI/m_subMenu/m_subBtn1"));
        Play.Click(Fairies + "m_upgradeButtonUI/m_subMenuBtn");
        // taken after opening the sub-menu, so the drop checked below is the bulk buy's own cost
        BigNumber gold = player.m_gold;
        Play.Click(Fairies + "m_upgradeButtonUI/m_subMenu/m_subBtn1");
        Engine.Run(0.5f);
        // from level 2, this means at least ten levels were bought in one click
        Assert.True(creatures.GetCreatureLevel() >= 12);
        Assert.True((BigNumber)player.m_gold < gold);
        // the level text wraps the level number in the same markup on both sides
        Assert.Equal("^CFFFFFFFFLv. " + creatures.GetCreatureLevel() + "^CFFFFFFFF", ManagerBase<StageManagerUI>.Instance.m_menuUI.m_playerCreatureUI.m_levelTxt.text);
        Play.NoErrors();
    }

    [Fact]
    public void TheGreenAndBlueFairiesAwakenWhenTheThirdStageIsReached()
    {
        string save = Play.NewSave();
        Play.Start(save);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        // marks the four earlier tutorial prefixes done and puts the tutorial at its awaken step;
        // at progress 20, one more cleared stage brings progress to 21, which the loop below waits
        // for
        tutorial.m_prefixRedFairyIntro = tutorial.m_prefixFirstUmbraIntro = tutorial.m_prefixFirstFairyUpgrade = tutorial.m_prefixFirstBossIntro = true;
        tutorial.m_currStep = TutorialManager.TUTORIAL_PREFIX_STEP.AwakenFairy;
        ManagerBase<PlayerManager>.Instance.m_progress = 20;
        SaveSystem.SaveGame(false);
        // restarting on the same save loads these values, and the managers are new objects, so
        // they are read again below
        Play.Start(save, false);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        tutorial = ManagerBase<TutorialManager>.Instance;
        Assert.Equal(1, player.GetFairyUnlockCount());

        // up to 300 taps of 0.1 s each, which is 30 simulated seconds, stopping once progress
        // reaches 21
        for (int i = 0; i < 300 && player.m_progress < 21; i++)
        {
            Play.Tap(0, 1);
            Engine.Run(0.1f);
        }
        // gives the tutorial popup time to show its first line
        Engine.Run(1.2f);
        Assert.Equal("tutorial_prefix_awakenFairy1", tutorial.m_tutorialPopUp.m_dialogTxt.text);
        Play.Click("TutorialManager/m_tutorialPopUp/m_uiItem");
        Play.Click("TutorialManager/m_tutorialPopUp/m_uiItem");
        Play.Click("StageManagerUI/m_menuUI/TabCreature");
        Engine.Run(0.5f);
        // opening the tab alone unlocks nothing
        Assert.Equal(1, player.GetFairyUnlockCount());
        Play.Click(Fairies + "m_awakenButton");
        Engine.Run(1f);

        Assert.Equal(3, player.GetFairyUnlockCount());
        Assert.True(Play.Shows("PlayerManager/GreenFairy") && Play.Shows("PlayerManager/BlueFairy"));
        Assert.True(Play.Shows(Fairies + "m_upgradeButtonUI/m_mainBtn"));
        // three clicks finish the awakening dialog, after which the tutorial has moved on to its
        // Lumi step
        for (int i = 0; i < 3; i++)
        {
            Play.Click("TutorialManager/m_tutorialPopUp/m_uiItem");
        }
        Assert.Equal(TutorialManager.TUTORIAL_PREFIX_STEP.LumiCatch, tutorial.m_currStep);
        Play.NoErrors();
    }

    [Fact]
    public void TheDetailPopupsOpenWithTheCurrentValuesAndClose()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // assigns prestige bonus 1 and then saves and restarts, so the skill detail below has a
        // buff to list
        ManagerBase<PrestigeManager>.Instance.AssigNewPrestigeBonus(1);
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        StageManagerUI ui = ManagerBase<StageManagerUI>.Instance;

        // the second argument names the handler to call on the object at that path
        Play.Click(Fairies + "m_playerCreatureItemUI", "OnClickIcon");
        Assert.True(Play.Shows("StageManagerUI/m_playerFairyDetailUI"));
        Assert.Equal("Red Fairy", ui.m_playerFairyDetailUI.m_fairyName.text);
        Assert.Equal(ui.m_menuUI.m_playerCreatureUI.m_playerCreatureItemUI.m_dmgTxt.text, ui.m_playerFairyDetailUI.m_damageText.text);
        Play.Click("StageManagerUI/m_playerFairyDetailUI", "OnClickClose");
        Assert.False(Play.Shows("StageManagerUI/m_playerFairyDetailUI"));

        // the trimmed prefix names the fairy panel itself, which holds the girl profile handler
        Play.Click(Fairies.TrimEnd('/'), "OnClickGirlProfile");
        Assert.Equal("Lv.1", ui.m_playerSkilDetailUI.m_levelTxt.text);
        Assert.False(Play.Shows("StageManagerUI/m_playerSkilDetailUI/m_noBuffText"));
        Play.Click("StageManagerUI/m_playerSkilDetailUI/m_buffPanelTemplate", "OnClickBlessing");
        // the first stat line shows entry 1 of the bonus list, the same index that was assigned
        // above
        Assert.Equal(ManagerBase<PrestigeManager>.Instance.GetPrestigeBonusDataList()[1].ShortDescription, ui.m_playerSkilDetailUI.m_statName1.text);
        Play.Click("StageManagerUI/m_playerSkilDetailUI", "ClosePlayerSkillDetail");
        Assert.False(Play.Shows("StageManagerUI/m_playerSkilDetailUI"));

        Play.Click("StageManagerUI/m_menuUI/TabAutoCreature");
        // 1000 gold pays for Lumi's first level; its detail text reads "Lv. 1" with a space, while
        // the girl profile's reads "Lv.1" without one
        ManagerBase<PlayerManager>.Instance.AddGold(1000, true);
        Play.Click(Lumi + "/m_upgradeButtonUI/m_mainBtn");
        Engine.Run(3f);
        Play.Click(Lumi, "DisplayDetailInfo");
        Assert.Equal("Lv. 1", ui.m_autoCreatureDetailUI.m_levelTxt.text);
        Assert.Equal(Engine.Find(Lumi).GetComponent<AutoCreatureItemUI>().m_slot.BaseSettings.Name, ui.m_autoCreatureDetailUI.m_nameTxt.text);
        Play.Click("StageManagerUI/m_autoCreatureDetailUI", "CloseUI");
        Assert.False(Play.Shows("StageManagerUI/m_autoCreatureDetailUI"));

        Play.Click("StageManagerUI/m_menuUI/m_autoCreatureUI", "ClickQueenyProfile");
        Assert.Equal("1", ui.m_queenyDetailUI.m_buddyUnlockText.text);
        // the total DPS is compared with the text on the auto creature detail that was closed
        // above
        Assert.Equal(ui.m_autoCreatureDetailUI.m_dpsTxt.text.text, ui.m_queenyDetailUI.m_totalDPSText.text);
        Play.Click("StageManagerUI/m_queenyDetailUI", "OnClickClose");
        Assert.False(Play.Shows("StageManagerUI/m_queenyDetailUI"));
        Play.NoErrors();
    }
}
