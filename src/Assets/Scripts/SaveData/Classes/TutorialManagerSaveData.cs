/*
 * Saves tutorial progress: the current prefix step, a tutorial version number, one bool per
 * tutorial moment, and the current quest id.
 */
using System;

public class TutorialManagerSaveData
{
    public TutorialManager.TUTORIAL_PREFIX_STEP m_currStep;
    public int m_tutorialVersion;

    // Flags
    public bool m_prefixRedFairyIntro;
    /// <summary>
    /// Every flag defaults to false, so a freshly built object has none of them set.
    /// </summary>
    public bool m_prefixFirstUmbraIntro;
    public bool m_prefixFirstFairyUpgrade;
    public bool m_prefixFirstBossIntro;
    public bool m_prefixAwakenFairy;
    public bool m_prefixLumiCatch;
    public bool m_prefixLumiEnd;
    public bool m_learnAuraFirstTime;
    public bool m_failToKillBossInTime;
    public bool m_cottageFound;
    public bool m_learnFirstMagicSkill;
    public bool m_promptFirstTalent;
    public bool m_learnFirstTalent;
    public bool m_learnAboutPhoenix;
    public bool m_upgradeReminder;
    public bool m_introToFirstPerk;
    public bool m_learnFirstRune;
    public bool m_unlockFirstChest;
    public bool m_unlockFirstLightStone;
    public bool m_learnAboutBluePhoenix;
    public bool m_unlockFirstStaff;
    public bool m_slotOrbFirstTime;
    public bool m_firstRuneConnection;
    public bool m_firstLightUpReady;
    public bool m_firstLightUpBuffs;
    public bool m_introduceDailyDungeon;
    public bool m_introduceDailyMonster;
    public bool m_introducePet;
    public bool m_introduceTapperFairy;
    public bool m_firstLightEnergy;
    public bool m_introStardustLantern;
    public bool m_turtieEatenByErebus;
    public bool m_saveTurtie;
    public bool m_introTowerOfLight;
    public bool m_shownMissingDress;
    public bool m_introGuildLightSeed;
    public bool m_introGuildFirstTime;
    public bool m_introJoinGuild;
    public bool m_guildBossAttacks;
    public bool m_introLightSeedPool;
    public bool m_introGuildAffection;
    public bool m_introTokenHuntPhase1;
    public bool m_spawningTheBulby;
    public bool m_introBulbySpawn;
    public bool m_introTokenHuntRanking;
    public bool m_introFirstRune;

    /// <summary>
    /// New saves start at quest id 1 rather than 0.
    /// </summary>
    public int m_currQuestId = 1;
    /// <summary>
    /// Marked Obsolete, so any code that reads or writes this field gets a compiler warning, yet
    /// the field stays public and is still part of the object.
    /// </summary>
    [Obsolete] public int m_missionId;
    [Obsolete] public int m_missionAchieveValue;
}
