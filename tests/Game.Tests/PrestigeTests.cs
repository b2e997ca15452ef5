/*
 * Drives the prestige flow through the game's UI helpers. Each test builds a fresh save, pushes it
 * to the light-up stage and restarts from it. It then clicks prestige or super prestige in the
 * fairy menu and runs the clock until the blessing overlay rolls. The tests check relics, gems,
 * world and stage after awakening, the gem costs of blessing slots, the paid extra slot, the help
 * popup's tier text, and a boss that carries a relic.
 */
using UnityEngine;
using Xunit;

public class PrestigeTests
{
    /// <summary>
    /// Scene paths for Play.Click and Play.Shows; Slot is the first cloned blessing panel under the
    /// overlay's holder, so its clicks reach a panel built at run time.
    /// </summary>
    const string Fairies = "StageManagerUI/m_menuUI/m_playerCreatureUI";
    const string Detail = "StageManagerUI/m_prestigeDetailUI";
    const string Overlay = "StageManagerUI/m_prestigeOverlay";
    const string Slot = Overlay + "/prestigeBonusPanelHolder/prestigeBonusPanelTemplate(Clone)";

    // a player at stage 40 of world 1 who has met the encounters on the way and has lit up before
    static void StartAtTheLightUpStage(string save)
    {
        Play.StartPastTheTutorial(save);
        // The tests take progress 400 as stage 40 of world 1; the super prestige test later
        // asserts that stage 40 is kept.
        ManagerBase<PlayerManager>.Instance.m_progress = 400;
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        tutorial.m_cottageFound = tutorial.m_unlockFirstChest = tutorial.m_turtieEatenByErebus = tutorial.m_saveTurtie = tutorial.m_firstLightUpBuffs = true;
        // Saving, then starting again from the save, makes the test work on the managers as loaded
        // from these edited values.
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
    }

    // the prestige from the fairy menu, up to the blessings' first roll
    static void LightUp(string method)
    {
        Play.Click(Fairies, "OnClickPrestige");
        Play.Click(Detail, method);
        // 14 seconds of game time let the prestige run until the overlay has rolled its first
        // blessing, which the callers read at once.
        Engine.Run(14f);
    }

    [Fact]
    public void PrestigeAndSuperPrestigeResetTheRunForRelicsAndPlayGoesOnInTheNextWorld()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // Just past the tutorial the player is below the light-up stage, so the prestige button
        // must not open the detail panel.
        Play.Click(Fairies, "OnClickPrestige");
        Assert.False(Play.Shows(Detail));

        StartAtTheLightUpStage(save);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        PrestigeManager prestige = ManagerBase<PrestigeManager>.Instance;
        // The 100 gems are all spent by the super prestige, so the assert below expects 0.
        player.AddGems(100, true);
        LightUp("OnClickSuperPrestige");
        Assert.True(Play.Shows(Overlay));
        Assert.Equal(0, (int)player.m_gem);
        Assert.True(prestige.GetPrestigeBonusDataList().ContainsKey(1));
        int relics = prestige.m_totalRelicGain;
        Assert.True(relics > 0);
        // Awakening credits the relics and moves to world 2; unlike the plain prestige below, the
        // super prestige keeps stage 40.
        Play.Click(Overlay, "OnClickAwaken");
        Engine.Run(9f);
        Assert.False(Play.Shows(Overlay));
        Assert.Equal(relics, (int)player.m_relic);
        Assert.Equal(2, player.WorldLevel);
        Assert.Equal(40, player.Stage);
        Assert.Equal("World 2", ManagerBase<StageManagerUI>.Instance.m_menuUI.m_playerCreatureUI.m_rebornLvlTxt.text);

        // No engine time passes before the asserts, so the relics are credited on the click: the
        // same gain again gives 2 * relics, then world 3 at stage 1.
        LightUp("OnClickPrestige");
        Play.Click(Overlay, "OnClickAwaken");
        Assert.Equal(2 * relics, (int)player.m_relic);
        Assert.Equal(3, player.WorldLevel);
        Assert.Equal(1, player.Stage);
        // The awakening popups follow a timeline: relic discovery after 2 s, blessing discovery
        // 1.5 s later, the new world prompt's text after another 1.5 s, and the overlay gone after
        // 4 s more.
        Engine.Run(2f);
        Assert.True(Play.Shows("StageManagerUI/m_prestigeRelicDiscoverUI"));
        Engine.Run(1.5f);
        Assert.True(Play.Shows("StageManagerUI/m_blessingDiscoverUI"));
        Engine.Run(1.5f);
        Assert.Equal("World 3", ManagerBase<StageManagerUI>.Instance.m_newWorldPrompt.m_prestigeTxt.text);
        Engine.Run(4f);
        Assert.False(Play.Shows(Overlay));

        // Taps until progress leaves 1, giving up after 300, so a stalled world fails the assert
        // instead of hanging.
        for (int i = 0; i < 300 && player.m_progress == 1; i++)
        {
            Play.Tap(0, 1);
        }
        Assert.Equal(2, (int)player.m_progress);
        Play.NoErrors();
    }

    [Fact]
    public void BlessingSlotsUnlockAndRerollForGemsAndTheDivineTiaraSlotGoesThroughBilling()
    {
        string save = Play.NewSave();
        StartAtTheLightUpStage(save);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        PrestigeManager prestige = ManagerBase<PrestigeManager>.Instance;
        LightUp("OnClickPrestige");

        // With no gems the unlock opens the not-enough-gems popup and slot 2 stays locked.
        Play.Click(Slot + "/unlockButtonObj");
        Assert.True(Play.Shows("StageManagerUI/m_notEnoughGemPopUp"));
        Assert.False(prestige.IsSlotUnlocked(2));
        Play.Click("StageManagerUI/m_notEnoughGemPopUp", "OnClickClose");

        // From 1000 gems, unlocking slot 2 costs 100 (900 left) and one reroll costs 10 (890),
        // after which slot 1 holds a different blessing.
        player.AddGems(1000, true);
        Play.Click(Slot + "/unlockButtonObj");
        Engine.Run(2f);
        Assert.True(prestige.GetPrestigeBonusDataList().ContainsKey(2));
        Assert.Equal(900, (int)player.m_gem);
        PrestigeBonusData first = prestige.GetPrestigeBonusDataList()[1];
        Play.Click(Slot + "/rerollButtonObj");
        Engine.Run(2f);
        Assert.Equal(890, (int)player.m_gem);
        Assert.False(first.IsSameBonus(prestige.GetPrestigeBonusDataList()[1]));

        // Unpaid, the locked panel's unlock shows the error popup; once the test billing agent
        // marks the product as paid, the same click unlocks the extra slot, which is key 0 in the
        // bonus list.
        Play.Click(Overlay + "/prestigeLockedBonusPanel/unlockButtonObj");
        Assert.True(Play.Shows("StageManagerUI/m_errorPopUp"));
        Assert.False(prestige.unlockedExtraPrestige);
        Play.Click("StageManagerUI/m_errorPopUp", "OnClickConfirm");
        IAPAgent.Instance.SetPaidForTest("com.evmevan.lightaway.divinetiara");
        Play.Click(Overlay + "/prestigeLockedBonusPanel/unlockButtonObj");
        Engine.Run(3f);
        Assert.True(prestige.unlockedExtraPrestige);
        Assert.True(prestige.GetPrestigeBonusDataList().ContainsKey(0));
        Play.NoErrors();
    }

    [Fact]
    public void ThePrestigeHelpShowsTheTiersOfEachSlot()
    {
        StartAtTheLightUpStage(Play.NewSave());
        LightUp("OnClickPrestige");

        Play.Click(Overlay, "OnClickInfoButton");
        PrestigeHelpPopUp help = ManagerBase<StageManagerUI>.Instance.m_prestigeHelpPopup;
        Assert.True(Play.Shows("StageManagerUI/m_prestigeHelpPopup"));
        Assert.Equal("Slot 1", help.m_slots[0].text);
        Assert.Equal("Slot 4 Divine Tiara", help.m_slots[3].text);
        // Slot 1 has three tiers, slot 2 has two, and slot 3 has a single 100% Epic line.
        Assert.Equal(new[] { "70% Common", "25% Rare", "5% Epic" }, System.Array.ConvertAll(help.m_slot1Desc, t => t.text));
        Assert.Equal(new[] { "75% Rare", "25% Epic" }, System.Array.ConvertAll(help.m_slot2Desc, t => t.text));
        Assert.Equal("100% Epic", help.m_slot3Desc[0].text);
        Play.Click("StageManagerUI/m_prestigeHelpPopup", "OnClickClose");
        Assert.False(Play.Shows("StageManagerUI/m_prestigeHelpPopup"));
        Assert.True(Play.Shows(Overlay));
        Play.NoErrors();
    }

    [Fact]
    public void ABossCarriesARelicThatDropsWithThePrompt()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // Prestige level 1 with the rune tutorial flags off; the restart that follows opens the
        // dress mission and daily loot popups, which are closed before play.
        ManagerBase<PlayerManager>.Instance.m_prestigeLevel = 1;
        ManagerBase<TutorialManager>.Instance.m_introFirstRune = ManagerBase<TutorialManager>.Instance.m_learnFirstRune = false;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        MonsterManager monsters = ManagerBase<MonsterManager>.Instance;
        Play.Click("StageManagerUI/m_avatarMissionPopUp", "OnClickClose");
        Play.Click("StageManagerUI/m_dailyLootRewardUI", "OnClickClose");
        // Taps until progress reaches 10, at most 300 taps, then lets 3 s pass for the mini boss
        // to appear with its relic.
        for (int i = 0; i < 300 && player.m_progress < 10; i++)
        {
            Play.Tap(0, 1);
        }
        Engine.Run(3f);

        Assert.Equal(MONSTER_TYPE.MiniBoss, monsters.CurrentMonster.m_monsterType);
        string relic = Engine.PathOf(monsters.CurrentMonster.gameObject) + "/FeySpawnPos/RelicPrefab(Clone)";
        Assert.True(Play.Shows(relic));
        // The tutorial popup about the relic must be dismissed before the boss can be beaten.
        Play.Click("TutorialManager/m_tutorialPopUp/m_uiItem");
        for (int i = 0; i < 300 && player.Stage == 1; i++)
        {
            Play.Tap(0, 1);
        }

        // Beating the boss leaves stage 1 and gives exactly one relic; its prompt shows, then
        // after 3 s neither the prompt nor the relic on the boss remains.
        Assert.Equal(1, (int)player.m_relic);
        Assert.True(Play.Shows("RelicPrompt(Clone)"));
        Engine.Run(3f);
        Assert.False(Play.Shows("RelicPrompt(Clone)") || Play.Shows(relic));
        Play.NoErrors();
    }
}
