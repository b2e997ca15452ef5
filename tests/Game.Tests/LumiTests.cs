/*
 * Plays the fairies' auras and the Lumis through UI paths and SendMessage calls. It then checks
 * CreatureManager, PlayerManager and on-screen text against what was played. Each test starts from
 * a fresh save and ends by scanning the captured console log with Play.NoErrors. The Lumi tests
 * work on auto-creature slot 0 and the list row that the Lumi path resolves to.
 */
using UnityEngine;
using Xunit;

// The fairies' auras and the Lumis.
public class LumiTests
{
    const string FairyTab = "StageManagerUI/m_menuUI/m_playerCreatureUI";
    /// <summary>
    /// Engine.Find resolves this to an instance of the list's item sample, and the tests treat it
    /// as the row for slot 0.
    /// </summary>
    const string Lumi = "StageManagerUI/m_menuUI/m_autoCreatureUI/m_contentContainer/m_autoCreatureItemUISample(Clone)";

    [Fact]
    public void TheFairiesLearnAurasWithTheirRandomTalents()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        CreatureManager creatures = ManagerBase<CreatureManager>.Instance;
        ManagerBase<PlayerManager>.Instance.AddGold(1000000, true);
        Play.Click("StageManagerUI/m_menuUI/TabCreature");
        Assert.False(Play.Shows(FairyTab + "/m_auraButton"));

        // The loop makes nine clicks of the main upgrade button. Its variable only counts the
        // clicks and is never compared with the fairies' level.
        for (int level = 1; level < 10; level++)
        {
            Play.Click(FairyTab + "/m_upgradeButtonUI/m_mainBtn");
        }
        // The aura handler is sent straight to the tab object, so the aura button itself is never
        // pressed. The second of run lets the detail popup open before its text is read.
        Play.Click(FairyTab, "OnClickAuraButton");
        Engine.Run(1f);
        // The first offered talent is the one the red aura's label describes. With a first tier
        // value of 5, the label must read "+5%".
        int talent = creatures.m_randomSkillSelection[0];
        BigNumber redDamage = creatures.m_creatureSlotDatas[0].m_finalDamage;
        Assert.Equal("+" + CreatureSettings.Instance.GetPlayerRandomSkillData(talent).m_tierValues[0] + "%", Engine.Find("StageManagerUI/m_auraDetailUI/AuraRed/m_statValueTxt2").GetComponent<tk2dTextMesh>().text);

        // Choosing red and running three seconds must do four things: raise the player skill level
        // to 1, record exactly that talent as learned, raise slot 0's damage above the value read
        // before, and close the popup.
        Play.Click("StageManagerUI/m_auraDetailUI", "OnClickAuraRed");
        Engine.Run(3f);
        Assert.Equal(1, (int)creatures.m_playerSkillLevel);
        Assert.Equal(new[] { talent }, creatures.m_randomSkillLearned.ToArray());
        Assert.True(creatures.m_creatureSlotDatas[0].m_finalDamage > redDamage);
        Assert.False(Play.Shows("StageManagerUI/m_auraDetailUI"));

        // Fifteen more clicks follow, then green is chosen as the second aura, which must take the
        // skill level to 2.
        for (int level = 10; level < 25; level++)
        {
            Play.Click(FairyTab + "/m_upgradeButtonUI/m_mainBtn");
        }
        Play.Click(FairyTab, "OnClickAuraButton");
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_auraDetailUI", "OnClickAuraGreen");
        Engine.Run(3f);
        Assert.Equal(2, (int)creatures.m_playerSkillLevel);
        Play.NoErrors();
    }

    [Fact]
    public void ALumiIsHiredLevelledTaughtAndEvolvedAndAddsItsDamage()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        CreatureManager creatures = ManagerBase<CreatureManager>.Instance;
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        AutoCreatureSlot slot = creatures.m_autoCreatureSlots[0];
        player.AddGold((BigNumber)1e12, true);
        Play.Click("StageManagerUI/m_menuUI/TabAutoCreature");

        Play.Click(Lumi + "/m_upgradeButtonUI/m_mainBtn");
        Assert.Equal(1, (int)slot.m_level);
        Assert.True(player.m_gold < (BigNumber)1e12);
        Assert.True(creatures.m_totalAutoCreatureDPS > 0);
        Assert.True(Play.Shows("AutoCreatureContainer/AutoCreature(Clone)"));
        Assert.True(player.m_queenHive.gameObject.activeInHierarchy);
        // The monster is read before four seconds of run with no taps, so any HP it loses comes
        // from the Lumi alone.
        Enemy umbra = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        BigNumber hp = umbra.m_currHp;
        Engine.Run(4f);
        Assert.True(umbra.m_currHp < hp);

        Play.Click(Lumi + "/m_upgradeButtonUI/m_subMenuBtn");
        // Each pass does one of two things until the evolve button shows. When the skill button is
        // up, it teaches a skill. Otherwise it buys levels through the first sub-menu button and
        // asserts that the total DPS rose.
        while (!Play.Shows(Lumi + "/m_evolveButton"))
        {
            BigNumber dps = creatures.m_totalAutoCreatureDPS;
            if (Play.Shows(Lumi + "/m_skillButton"))
            {
                Play.Click(Lumi, "OnClickSkillUpgrade");
            }
            else
            {
                // the price asked is what the levels bought cost, also where the evolve level cuts them short
                string price = Engine.Find(Lumi + "/m_upgradeButtonUI/m_subBtn1/m_iconText/text").GetComponent<tk2dTextMesh>().text;
                int level = (int)slot.m_level;
                Play.Click(Lumi + "/m_upgradeButtonUI/m_subBtn1");
                Assert.True(creatures.m_totalAutoCreatureDPS > dps);
                BigNumber cost = new BigNumber(0);
                // The loop sums the cost at each level from the old level up to, but not
                // including, the new one. Going from 10 to 20 adds the costs at levels 10 through
                // 19.
                for (int l = level; l < (int)slot.m_level; l++)
                {
                    cost += CalculationSystem.CalculateAutoCreatureUpgradeCost(slot, l);
                }
                Assert.Equal(CalculationSystem.ValueToString(cost), price);
            }
        }
        Assert.Equal(200, (int)slot.m_level);
        Assert.Equal(7, slot.m_skillLevel);

        BigNumber dpsBefore = creatures.m_totalAutoCreatureDPS;
        Play.Click(Lumi, "OnClickEvolve");
        Assert.True(slot.m_isEvolve);
        Assert.True(creatures.m_totalAutoCreatureDPS > dpsBefore);
        Play.NoErrors();
    }

    [Fact]
    public void TheLumiEndTutorialWaitsForTheFirstLumiToBeBought()
    {
        string save = Play.NewSave();
        Play.Start(save);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        // Every earlier tutorial step is marked done except the Lumi end. The current step is set
        // to the Lumi catch and progress to 41. Saving and restarting without a server reset makes
        // the game load that state.
        tutorial.m_prefixRedFairyIntro = tutorial.m_prefixFirstUmbraIntro = tutorial.m_prefixFirstFairyUpgrade = tutorial.m_prefixFirstBossIntro = true;
        tutorial.m_prefixAwakenFairy = tutorial.m_prefixLumiCatch = true;
        tutorial.m_currStep = TutorialManager.TUTORIAL_PREFIX_STEP.LumiCatch;
        tutorial.ClearAllTutorial();
        ManagerBase<PlayerManager>.Instance.m_progress = 41;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        // The manager is fetched again after the restart instead of reusing the reference taken
        // before it.
        tutorial = ManagerBase<TutorialManager>.Instance;
        Play.TapUntilTheTutorialSays("tutorial_prefix_lumicatch4", 100);
        Engine.Run(8f);
        Play.Click("StageManagerUI/m_menuUI/TabAutoCreature");
        Engine.Run(2f);
        // Opening the Lumi tab must show the lumicatch7 line, and the first hire must move the
        // tutorial on to lumicatch8.
        Assert.Equal("tutorial_prefix_lumicatch7", tutorial.m_tutorialPopUp.m_dialogTxt.text);

        Play.Click(Lumi + "/m_upgradeButtonUI/m_mainBtn");
        Assert.Equal(1, (int)ManagerBase<CreatureManager>.Instance.m_autoCreatureSlots[0].m_level);
        Assert.Equal("tutorial_prefix_lumicatch8", tutorial.m_tutorialPopUp.m_dialogTxt.text);
        Play.NoErrors();
    }
}
