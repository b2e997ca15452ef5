/*
 * Drives the skill tab buttons, the ability menu, the tapper fairy popup and the perk shop through
 * Play, and reads the results from AbilityManager, GlobalStatsManager, PlayerManager and
 * MonsterManager. A skill button's state moves between Locked, Normal, Activating and Cooldown,
 * and the Skill helper reads it by button name. Several tests change manager fields, save and
 * restart from the same save so start-up sees the change, then act on the reloaded singletons.
 * Perk items share one clone path, so later items are reached by index in the perk list.
 */
using UnityEngine;
using Xunit;

// The fairy's skills, the tapper fairy, the perk shop and the special power-ups.
public class SkillTests
{
    const string SkillTab = "StageManagerUI/m_skillTabUI/";
    const string AbilityItem = "StageManagerUI/m_menuUI/m_abilityUI/m_abilityItemUISample";
    const string AbilityDetail = "StageManagerUI/m_abilityDetailUI";
    const string TapperFairy = "StageManagerUI/m_tapperFairyTabUI/m_tapperFairyButtonUI";
    const string TapperFairyPopUp = "StageManagerUI/m_tapperFairyUIPopUp";
    const string Perk = "StageManagerUI/m_shopUI/m_perkShopUI/m_perkContainer/m_perkShopItemUISample(Clone)";
    const string PerkPopUp = "StageManagerUI/m_perkShopPopUp";

    /// <summary>
    /// SkillTab ends in a slash, so name is the child's name under the skill tab; Engine.Find and
    /// GetComponent must both succeed or the caller fails.
    /// </summary>
    static SkillButtonUI Skill(string name)
    {
        return Engine.Find(SkillTab + name).GetComponent<SkillButtonUI>();
    }

    /// <summary>
    /// Reads the tk2dTextMesh text at a full scene path.
    /// </summary>
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<tk2dTextMesh>().text;
    }

    [Fact]
    public void SkillsAreCastFromTheSkillTabTakeEffectAndCoolDown()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        AbilityManager abilities = ManagerBase<AbilityManager>.Instance;
        GlobalStatsManager stats = ManagerBase<GlobalStatsManager>.Instance;
        // One upgrade of each main power-up readies every skill, so all the buttons below can be
        // cast.
        foreach (PowerUp skill in abilities.m_mainPowerUps)
        {
            abilities.UpgradePowerUp(skill);
        }

        Enemy umbra = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        Play.Click(SkillTab + "Nuke");
        Engine.Run(2f);
        Assert.True(umbra.m_currHp < umbra.m_maxHp);
        // Once cast, Nuke must sit in Cooldown after two seconds.
        Assert.Equal(SkillButtonUI.STATE.Cooldown, Skill("Nuke").m_currentState);

        umbra = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        // The five skills are cast back to back, and each must show Activating right after its own
        // click.
        string[] skills = { "AutoSpawn", "Critical", "ExtraLumi", "ExtraFairy", "Gold" };
        foreach (string skill in skills)
        {
            Play.Click(SkillTab + skill);
            Assert.Equal(SkillButtonUI.STATE.Activating, Skill(skill).m_currentState);
        }
        Play.Tap(0, 1);
        Engine.Run(1f);
        Assert.True(umbra.m_currHp < umbra.m_maxHp);
        // While the skills are active, the stats must carry these boosts: 20, 50 and 100.
        Assert.Equal(20, stats.m_allCreatureCriticalChanceIncrease);
        Assert.Equal(50, stats.m_allAutoCreatureCriticalExtraDamage);
        Assert.Equal(100, stats.m_allPlayerCreatureSkillDamageIncrease);

        BigNumber gold = ManagerBase<PlayerManager>.Instance.m_gold;
        // Thirty seconds must outlast every skill's active time; after it each skill is inactive
        // and cooling down, the three boosts are back to 0, and gold has grown.
        Engine.Run(30f);
        foreach (string skill in skills)
        {
            Assert.False(Skill(skill).m_powerUp.IsActivate);
            Assert.Equal(SkillButtonUI.STATE.Cooldown, Skill(skill).m_currentState);
        }
        Assert.Equal(0, stats.m_allCreatureCriticalChanceIncrease + stats.m_allAutoCreatureCriticalExtraDamage + stats.m_allPlayerCreatureSkillDamageIncrease);
        Assert.True(ManagerBase<PlayerManager>.Instance.m_gold > gold);

        // A skill in Cooldown must not activate when clicked again.
        Play.Click(SkillTab + "Critical");
        Assert.False(abilities.m_criticalPowerUp.IsActivate);
        Play.NoErrors();
    }

    [Fact]
    public void TheGoldSkillsFishGrowsAFinEveryTenthTap()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        AbilityManager abilities = ManagerBase<AbilityManager>.Instance;
        abilities.UpgradePowerUp(abilities.m_goldPowerUp);
        Play.Click(SkillTab + "Gold");
        // Twenty taps 0.2 seconds apart: at one fin every tenth tap, the two fin roots' growth
        // indices add up to 2.
        for (int i = 0; i < 20; i++)
        {
            Play.Tap(0, 1);
            Engine.Run(0.2f);
        }
        FishFinScript fish = abilities.m_goldPowerUp.m_fishFinScript;
        Assert.Equal(2, fish.m_finRootList[0].growthIndex + fish.m_finRootList[1].growthIndex);
        Play.NoErrors();
    }

    [Fact]
    public void ASkillIsUnlockedAndUpgradedWithGoldAndLearnsATalent()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PowerUp nuke = ManagerBase<AbilityManager>.Instance.m_nukePowerUp;
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        player.AddGold(10000, true);
        ManagerBase<CreatureManager>.Instance.UpgradeCreature(9);

        Play.Click("StageManagerUI/m_menuUI/TabAbility");
        Assert.Equal(SkillButtonUI.STATE.Locked, Skill("Nuke").m_currentState);
        Play.Click(AbilityItem, "OnClickUnlock");
        Assert.Equal(SkillButtonUI.STATE.Normal, Skill("Nuke").m_currentState);
        Play.Click(AbilityItem, "OnClickUpgrade");
        Play.Click(AbilityItem, "OnClickUpgrade");
        Assert.Equal(3, (int)nuke.m_level);
        Assert.Equal("Lv. 3", Text(AbilityItem + "/m_levelTxt"));
        // The test expects 500 for the unlock and 1000 and 1600 for the two upgrades, leaving
        // 10000 - 3100 = 6900 gold; the cast makes the comparison a BigNumber one.
        Assert.True((BigNumber)player.m_gold == 10000 - 500 - 1000 - 1600);

        Play.Click(AbilityItem, "OnClickTalent");
        Assert.Equal("Weaken", Text(AbilityDetail + "/Talent3/m_talentNameTxt"));
        // Talent3 is selected and then learned, after which the skill button's main sprite must be
        // that talent's icon.
        Play.Click(AbilityDetail + "/Talent3", "OnClick");
        Play.Click(AbilityDetail, "OnClickLearn");
        Assert.Equal(PowerUp.TALENT_TYPE.Talent3, nuke.GetTalentId());
        Assert.Equal(nuke.m_powerUpSettings.GetTalentData(3).m_iconSprite.SpriteName, Skill("Nuke").m_mainSprite.CurrentSprite.name);

        Play.Click(SkillTab + "Nuke");
        Engine.Run(0.5f);
        // With the Weaken talent learned, half a second after a cast the monsters take 50 extra
        // damage.
        Assert.Equal(50, ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg);
        Play.NoErrors();
    }

    [Fact]
    public void TheTapperFairyTapsByItselfAndWhenEmptyIsChargedForGems()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // Both intro flags are set and saved before the restart, so the reloaded game starts with
        // them set.
        ManagerBase<TutorialManager>.Instance.m_introduceTapperFairy = true;
        ManagerBase<PetManager>.Instance.m_introToGetTapperFairy = true;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        AbilityManager abilities = ManagerBase<AbilityManager>.Instance;
        PlayerManager player = ManagerBase<PlayerManager>.Instance;

        // Filling the charge to its maximum, then clicking the button and tapping starts the auto
        // tap, which must raise progress within five seconds.
        abilities.GainTapperFairyCharge(abilities.m_tapperFairyPerk.m_maxCharge);
        Play.Click(TapperFairy);
        Play.Tap(0, 0);
        Assert.True(abilities.m_autoTapPowerUp.IsActivate);
        int progress = player.m_progress;
        Engine.Run(5f);
        Assert.True(player.m_progress > progress);

        // After 600 seconds the charge has run out and the auto tap stopped; the popup then shows
        // 0 of 100 charges.
        Engine.Run(600f);
        Assert.False(abilities.m_autoTapPowerUp.IsActivate);
        Play.Click(TapperFairy);
        Play.Tap(0, 0);
        Assert.Equal("0/100", Text(TapperFairyPopUp + "/m_chargeCollectedTxt"));
        player.AddGems(200);
        // The refill must take the whole gem balance to 0, close the popup and start the auto tap
        // again.
        Play.Click(TapperFairyPopUp, "OnClickPurchase");
        Assert.Equal(0, (int)player.m_gem);
        Assert.False(Play.Shows(TapperFairyPopUp));
        Assert.True(abilities.m_autoTapPowerUp.IsActivate);
    }

    [Fact]
    public void StardustRainIsBoughtWithGemsInThePerkShop()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // Progress is set to 300 and saved before the restart, so the reloaded game starts at that
        // progress.
        ManagerBase<PlayerManager>.Instance.m_progress = 300;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        player.AddGems(60);

        Play.Click("StageManagerUI/m_shopBtnUI");
        Play.Click(Perk, "OnClickPurchase");
        // The rain amount is computed before buying, so the same value checks both the description
        // text and the gold added.
        BigNumber rain = ManagerBase<AbilityManager>.Instance.m_massiveGoldPowerUp.CalculateGoldAmount();
        Assert.Equal("Stardust Rain", Text(PerkPopUp + "/m_perkNameTxt"));
        Assert.Equal("Gives " + CalculationSystem.ValueToString(rain) + " stardust at once.", Text(PerkPopUp + "/m_perkDescTxt"));
        BigNumber gold = player.m_gold + rain;
        Play.Click(PerkPopUp, "OnClickPurchase");
        // 60 gems less the price leaves 10, so the rain costs 50.
        Assert.Equal(10, (int)player.m_gem);
        Assert.True((BigNumber)player.m_gold == gold);
        Assert.False(Play.Shows(PerkPopUp));

        Engine.Run(2f);
        Play.Click("StageManagerUI/m_shopBtnUI");
        Play.Click(Perk, "OnClickPurchase");
        // A second purchase with 10 gems must change nothing and open the not-enough-gems popup.
        Play.Click(PerkPopUp, "OnClickPurchase");
        Assert.Equal(10, (int)player.m_gem);
        Assert.True((BigNumber)player.m_gold == gold);
        Assert.True(Play.Shows("StageManagerUI/m_notEnoughGemPopUp"));
    }

    [Fact]
    public void RenewalAndGoldenCallTakeEffectWhenGranted()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        AbilityManager abilities = ManagerBase<AbilityManager>.Instance;
        abilities.UpgradePowerUp(abilities.m_nukePowerUp);
        ManagerBase<PlayerManager>.Instance.AddGems(50);
        Play.Click(SkillTab + "Nuke");
        Engine.Run(3f);
        Assert.Equal(SkillButtonUI.STATE.Cooldown, Skill("Nuke").m_currentState);

        Play.Click("StageManagerUI/m_shopBtnUI");
        // Perk rows share one clone path, so the row at index 1 is reached through the perk list
        // instead of a path.
        ManagerBase<StageManagerUI>.Instance.m_shopUI.m_perkShopUI.m_perkShopItemUIList[1].OnClickPurchase();
        Play.Click(PerkPopUp, "OnClickPurchase");
        Engine.Run(1.5f);
        // Granting this perk ends Nuke's cooldown, returning it to Normal.
        Assert.Equal(SkillButtonUI.STATE.Normal, Skill("Nuke").m_currentState);

        // in the fight, the golden call turns the umbra golden
        Play.Tap(0, 1);
        Engine.Run(0.5f);
        Play.Click("StageManagerUI/m_shopBtnUI");
        ManagerBase<StageManagerUI>.Instance.m_shopUI.m_perkShopUI.m_perkShopItemUIList[2].OnClickPurchase();
        Play.Click(PerkPopUp, "OnClickPurchase");
        Engine.Run(3f);
        Assert.Equal(0, (int)ManagerBase<PlayerManager>.Instance.m_gem);
        // The 50 gems cover both perks, leaving 0; the golden call raises the golden monster
        // chance by 400 and turns the current monster golden.
        Assert.Equal(400, ManagerBase<GlobalStatsManager>.Instance.m_goldenMonsterChanceIncrease);
        Assert.True(ManagerBase<AbilityManager>.Instance.m_goldenMonsterBoostPowerUp.IsActivate);
        Assert.Equal(MONSTER_TYPE.Golden, ManagerBase<MonsterManager>.Instance.CurrentMonster.m_monsterType);
        Play.NoErrors();
    }
}
