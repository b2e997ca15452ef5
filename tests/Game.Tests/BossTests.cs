/*
 * Plays through the first boss: taps up to progress 10 bring the mini boss with its timer and boss
 * button, the timer running out leaves the player in limbo facing normal monsters, and the boss
 * button brings the boss back. One test restarts from the save during the fight and in limbo;
 * another fills the charge bar by tapping and checks the charge attack's damage. Every tap loop
 * has a cap, so a test that never reaches its goal stops and fails its asserts.
 */
using UnityEngine;
using Xunit;

public class BossTests
{
    const string BossTimer = "StageManagerUI/m_bossTimerUI";
    const string BossButton = "StageManagerUI/m_winCountUI/m_bossButtonUI";

    // from limbo, the boss button brings the boss back with its timer
    static void TheBossButtonBringsTheBossBack(PlayerManager player, MonsterManager monsters)
    {
        Play.Click(BossButton);
        Engine.Run(3f);

        Assert.False(player.IsInLimbo);
        Assert.Equal(MONSTER_TYPE.MiniBoss, monsters.CurrentMonster.m_monsterType);
        Assert.True(Play.Shows(BossTimer));
    }

    [Fact]
    public void TheBossComesWithItsTimerAndAfterTheTimeRunsOutTheBossButtonRetriesIt()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        MonsterManager monsters = ManagerBase<MonsterManager>.Instance;
        // At most 300 taps; the asserts after three seconds expect the mini boss once progress
        // reaches 10.
        for (int i = 0; i < 300 && player.m_progress < 10; i++)
        {
            Play.Tap(0, 1);
        }
        Engine.Run(3f);

        Assert.Equal(MONSTER_TYPE.MiniBoss, monsters.CurrentMonster.m_monsterType);
        Assert.True(Play.Shows(BossTimer) && Play.Shows(BossButton));

        // Thirty seconds outlasts the boss timer, as the limbo asserts show.
        Engine.Run(30f);

        Assert.True(player.IsInLimbo);
        Assert.False(Play.Shows(BossTimer));
        Assert.Equal(MONSTER_TYPE.Normal, monsters.CurrentMonster.m_monsterType);

        TheBossButtonBringsTheBossBack(player, monsters);

        // Beating the boss moves the player from stage 1 to 2, and then neither the timer nor the
        // boss button shows.
        for (int i = 0; i < 300 && player.Stage == 1; i++)
        {
            Play.Tap(0, 1);
        }

        Assert.Equal(2, player.Stage);
        Assert.False(Play.Shows(BossTimer) || Play.Shows(BossButton));
        Play.NoErrors();
    }

    [Fact]
    public void ARestartInTheBossFightOrInLimboComesBackAsTheSaveLeftIt()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        for (int i = 0; i < 300 && player.m_progress < 10; i++)
        {
            Play.Tap(0, 1);
        }
        Engine.Run(3f);
        SaveSystem.SaveGame(false);

        Play.Start(save, false);
        Assert.Equal(MONSTER_TYPE.MiniBoss, ManagerBase<MonsterManager>.Instance.CurrentMonster.m_monsterType);
        Assert.True(Play.Shows(BossTimer) && Play.Shows(BossButton));

        // the timer runs out, then the autosave: the next start is in limbo
        Engine.Run(65f);
        Play.Start(save, false);
        // The managers are fetched again after the restart, so the checks read those of the new
        // start.
        player = ManagerBase<PlayerManager>.Instance;
        MonsterManager monsters = ManagerBase<MonsterManager>.Instance;
        Assert.True(player.IsInLimbo);
        Assert.Equal(MONSTER_TYPE.Normal, monsters.CurrentMonster.m_monsterType);

        TheBossButtonBringsTheBossBack(player, monsters);
        Play.NoErrors();
    }

    [Fact]
    public void TapsFillTheChargeBarAndTheChargeAttackHitsTheMonster()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // the light stone of the first chest: from then on the charge bar is unlocked at the start
        ManagerBase<OrbManager>.Instance.GetSpecificOrb(OrbSettings.Instance.GetOrbData(1));
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        CreatureManager creatures = ManagerBase<CreatureManager>.Instance;
        MenuUI menu = ManagerBase<StageManagerUI>.Instance.m_menuUI;
        for (int i = 0; i < 3000 && !creatures.m_chargeAttackReady; i++)
        {
            Play.Tap(0, 1);
        }
        Engine.Run(3f);

        // A full bar is 1, the top of the progress bar's clamped 0 to 1 range.
        Assert.Equal(1f, menu.m_chargeBar.Value);

        BigNumber hit = BigNumber.ZERO;
        // The handler overwrites hit on each damage, so the assert compares the last hit within
        // the two seconds with the total charge damage.
        ManagerBase<MonsterManager>.Instance.m_onMonsterDamaged += damage => hit = damage;
        Play.Click("StageManagerUI/m_menuUI/m_chargeIcon");
        Engine.Run(2f);

        Assert.Equal(0f, menu.m_chargeBar.Value);
        Assert.Equal(creatures.m_totalChargeDamage, hit);
        Play.NoErrors();
    }
}
