/*
 * Plays new saves past the tutorial and checks tapping: the health text and floating damage follow
 * the monster's health, the kill pays gold and brings the next monster, and a critical tap with
 * the energy staff equipped goes through with no error logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FightTests
{
    [Fact]
    public void TapsKillTheMonsterItsGoldIsCollectedAndTheNextOneComes()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        StageManagerUI ui = ManagerBase<StageManagerUI>.Instance;
        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        // A fresh save's first monster shows 10 health and the purse shows 0.
        Assert.Equal("10", ui.m_enemyHpUI.m_healthTxt.text);
        Assert.Equal("0", ui.m_currencyUI.m_currencyTxt.text);

        Play.Tap(0, 1);
        Engine.Run(0.5f);
        Assert.True(monster.m_currHp < monster.m_maxHp);
        Assert.Equal(CalculationSystem.ValueToString(monster.m_currHp), ui.m_enemyHpUI.m_healthTxt.text);
        string damage = CalculationSystem.ValueToString(monster.m_maxHp - monster.m_currHp);
        // The dealt damage, formatted the same way, must be the text of one of the meshes in the
        // text pool.
        Assert.Contains(damage, ManagerBase<TextManager>.Instance.m_textPoolContainer.GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text));

        // At most 20 more taps, stopping as soon as the monster's health reaches zero.
        for (int i = 0; i < 20 && monster.m_currHp > BigNumber.ZERO; i++)
        {
            Play.Tap(0, 1);
            Engine.Run(0.2f);
        }
        Engine.Run(3f);

        Assert.True((BigNumber)player.m_gold > BigNumber.ZERO);
        Assert.Equal(CalculationSystem.ValueToString(player.m_gold), ui.m_currencyUI.m_currencyTxt.text);
        Assert.Equal(2, (int)player.m_progress);
        Assert.Equal("10", ui.m_enemyHpUI.m_healthTxt.text);
        Assert.Equal(StageManager.STATE.Idle, ManagerBase<StageManager>.Instance.m_currState);
        StageNodeUI node = ui.m_stageIndicatorUI.GetComponentsInChildren<StageNodeUI>().Single(n => n.m_stageTxt.text == "1");
        Assert.Equal(0.2f, node.m_radialSprite.VisibleAmount, 3);

        // gold past a double's range (10^600) still shows its amount
        player.AddGold((BigNumber)1e300 * 1e300, true);
        Engine.Run(1f);
        // ValueToString divides 10^600 by 1000 two hundred times, leaving 1 and group 200; past
        // the five named units that is index 195, and 195 / 26 = 7 gives 'h' while 195 % 26 = 13
        // gives 'n'.
        Assert.Equal("1hn", ui.m_currencyUI.m_currencyTxt.text);
        Play.NoErrors();
    }

    [Fact]
    public void ACriticalTapWithTheEnergyStaffGoesThroughWhenItsStardustIsUnderHalfAGold()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        CreatureManager creatures = ManagerBase<CreatureManager>.Instance;
        // the first stage's monsters give 2 gold: the staff's 10% of it drops as zero coins
        Play.Click("StageManagerUI/m_staffQuickSlotUI/StaffSlot1", "OnClick");
        Assert.IsType<StaffEnergy>(ManagerBase<StaffManager>.Instance.m_currEquipStaff.m_staffAbility);
        int criticals = 0;
        // Counts critical taps; the loop below stops at the first one, so exactly one is expected.
        creatures.m_onTapCriticalDmgDealt += () => criticals++;
        for (int i = 0; i < 300 && criticals == 0; i++)
        {
            Play.Tap(0, 1);
            Engine.Run(0.5f);
        }

        Assert.Equal(1, criticals);
        Play.NoErrors();
    }
}
