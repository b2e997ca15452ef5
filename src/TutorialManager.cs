/*
 * Drives the game's scripted onboarding. This covers a chain of guided story-and-hint sequences, a
 * run of seven tutorial missions with rewards, and the quest progress bar, all steered by
 * persisted done-flags. Manager events subscribed in RegisterEvents land in Check methods; each
 * one tests its flag plus game state and starts a StartTut coroutine. That coroutine takes the
 * m_tutorialIsRunning lock, walks dialogue pop-ups and UI hints, sets its flag, saves and usually
 * calls CheckAllTutorial to find the next sequence. m_tutorialIsRunning is the single lock every
 * Check honours, so at most one sequence normally runs at a time. StartTutorial reads values that
 * InitManager (m_maxId, the pointer pool) and LoadSaveGameData (flags, quest id, saved mission)
 * have set, so those run first.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

/// <summary>
/// Singleton through ManagerBase that registers itself with SaveSystem under TUTORIAL_KEY in
/// InitManager. GetSaveGameData, LoadSaveGameData and LoadDefaultData below build and restore its
/// flags, prefix step, quest id and current mission.
/// </summary>
public class TutorialManager : ManagerBase<TutorialManager>, ISaveGameDataHandler {
    /// <summary>
    /// Named dialog heights. GetTutorialDialogPos turns each into a fixed world y, from Top at 4.67
    /// down to Lower at -1.28, at the active camera's x.
    /// </summary>
    public enum DIALOG_BOX_POS {
        Top,
        Mid,
        LowerMid,
        Btm,
        Lower,
    }

    /// <summary>
    /// Saved marker of how far the opening tutorial got. Only MeetFirstUmbra, AwakenFairy,
    /// LumiCatch and EndOfPrefixTutorial are assigned in this class, each at the end of a prefix
    /// sequence. LoadTutorial treats any value but EndOfPrefixTutorial as an unfinished opening,
    /// and LoadSaveGameData turns this value back into prefix flags for saves of version 12 or
    /// older.
    /// </summary>
    public enum TUTORIAL_PREFIX_STEP {
        RedFairyIntro,
        MeetFirstUmbra,
        AwakenFairy,
        LumiCatch,
        EndOfPrefixTutorial,
    }

    /// <summary>
    /// Written into every save as m_tutorialVersion. LoadSaveGameData branches on the versionNumber
    /// it is handed, not on this constant.
    /// </summary>
    public const int TUTORIAL_VER = 1;

    public const float TUTORIAL_HIGHLIGHT_POS = -600f;
    /// <summary>
    /// Seconds a sequence waits after showing its first line before it starts waiting for a click
    /// on the pop-up. The first line therefore stays up at least 1.1 seconds even if the player is
    /// already tapping.
    /// </summary>
    public const float DIALOG_RESPONSE = 1.1f;

    /// <summary>
    /// Switched on during scripted stretches (waiting for stage states, animations, guided clicks)
    /// and off again whenever a sequence wants free play. Several sequences toggle it more than
    /// once, so each on needs its matching off on every path.
    /// </summary>
    public GameObject m_prefixTutBlocker;
    public tk2dUIItem m_prefixTutUIItem;

    public TutorialUIPopUp m_tutorialPopUp;
    public TutorialMissionUI m_tutorialMissionUI;
    public TreasureStoreOpeningPrompt m_treasureStoreSprite;
    public TapIndicatorUI m_tapIndicator;
    public ParticleSystem m_tutorialAuraBubble;
    public GameObject m_tutorialPointerSample;

    /// <summary>
    /// Lock shared by all sequences. Each StartTut coroutine sets it before its first yield and
    /// clears it near its end, and every Check method returns early while it is true.
    /// StartCoroutine runs a coroutine up to its first yield at once, so the flag is already set
    /// when the call returns. Any later check in the same pass is therefore skipped.
    /// </summary>
    public bool m_tutorialIsRunning;
    public TUTORIAL_PREFIX_STEP m_currStep;
    /// <summary>
    /// Mission id and progress copied from the save. LoadMission rebuilds the mission from them at
    /// StartTutorial; id 0 means no mission was saved.
    /// </summary>
    private int m_tempMissionId;
    private int m_tempMissionAchieve;

    /// <summary>
    /// Active tutorial mission, or null once EndAllMissions has run after mission 7.
    /// GetSaveGameData writes its id and progress only while it is set.
    /// </summary>
    public TutorialMission m_currTutorialMission;

    /// <summary>
    /// Opening-tutorial flags. Each becomes true when its sequence finishes. Every prefix check
    /// after the first also requires the previous flag, which chains them in declaration order from
    /// the red fairy intro to the Lumi end.
    /// </summary>
    public bool m_prefixRedFairyIntro;
    public bool m_prefixFirstUmbraIntro;
    public bool m_prefixFirstFairyUpgrade;
    public bool m_prefixFirstBossIntro;
    public bool m_prefixAwakenFairy;
    public bool m_prefixLumiCatch;
    public bool m_prefixLumiEnd;

    /// <summary>
    /// Done-flags for the later sequences. A Check method only starts its sequence while the
    /// matching flag is false. DisableTutorial sets a subset to true at once, and LoadSaveGameData
    /// may set several together when it migrates older saves.
    /// </summary>
    public bool m_learnAuraFirstTime;
    public bool m_failToKillBossInTime;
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
    public bool m_cottageFound;
    public bool m_introStardustLantern;
    public bool m_turtieEatenByErebus;
    public bool m_saveTurtie;
    public bool m_introTowerOfLight;
    public bool m_shownMissingDress;
    public bool m_introFirstRune;

    /// <summary>
    /// Token hunt chain. Each check after phase 1 needs the previous flag plus
    /// LiveOpsTokenHunt.CanTutorial, so the steps run strictly in this order.
    /// </summary>
    [Header("Live Ops - TokenHunt")]
    public bool m_introTokenHuntPhase1;
    public bool m_spawningTheBulby;
    public bool m_introBulbySpawn;
    public bool m_introTokenHuntRanking;

    /// <summary>
    /// m_introGuildLightSeed and m_introGuildFirstTime are checked on kills and progress. The other
    /// four are checked only when guild screens call CheckGuildSearchUI or CheckGuildMainUI, and
    /// the last three chain through CheckGuildMainUI.
    /// </summary>
    [Header("Guild")]
    public bool m_introGuildLightSeed;
    public bool m_introGuildFirstTime;
    public bool m_introJoinGuild;
    public bool m_guildBossAttacks;
    public bool m_introLightSeedPool;
    public bool m_introGuildAffection;

    /// <summary>
    /// True in the window between the Lumi catch dialogue and the end of the Lumi sequence.
    /// LoadTutorial restores StageManager.m_capturingLumiTime for the same window.
    /// </summary>
    public bool SpawnLumiLantern { get { return m_prefixLumiCatch && !m_prefixLumiEnd; } }
    public bool UnlockQuestInSettingMenu { get { return m_prefixFirstBossIntro; } }
    /// <summary>
    /// True only once the own-guild, light seed pool and affection intros have all finished.
    /// </summary>
    public bool IsGuildFuncResumable { get { return m_guildBossAttacks && m_introLightSeedPool && m_introGuildAffection; } }

    /// <summary>
    /// Pool of pointer objects parented under one container created in PopulatePointers. A pointer
    /// counts as free while its GameObject is inactive.
    /// </summary>
    private GameObject m_tutPointerContainer;
    private List<TutorialPointer> m_tutPointerList = new List<TutorialPointer>();

    public bool m_disableTutorial;
    /// <summary>
    /// Set by CompleteQuest when the quest id advances. UpdateQuestProgressBar skips fills while it
    /// is set, so the new goal is never drawn against the old icon. UpdateQuestProgressState clears
    /// it after resetting the bar.
    /// </summary>
    private bool m_requireResetQuestProgressBar;
    /// <summary>
    /// Guard so InitQuestProgressBar runs its setup only once.
    /// </summary>
    private bool m_isQuestProgressBarInit;

    /// <summary>
    /// One past the last quest id; quest ids start at 1 in LoadDefaultData. CompleteQuest shows the
    /// final quest map once m_currQuestId reaches this value, and CheckQuestMissionEntry uses it to
    /// mark a migrated save as done with quests.
    /// </summary>
    public int m_maxId;
    public int m_currQuestId;

    /// <summary>
    /// Pointer shared by the Bulby intro and its two event handlers. OnBulbyDashComplete replaces
    /// it with a freshly taken pointer, and OnClickBulby deactivates whichever one it currently
    /// holds.
    /// </summary>
    private TutorialPointer m_bulbyPointer;

    #region COMMON
    /// <summary>
    /// Setup runs before any sequence can start. m_maxId is the quest count plus one, so ids 1 to
    /// count are playable. With 8 quests it is 9, and completing quest 8 moves m_currQuestId to 9,
    /// which CompleteQuest treats as the end.
    /// </summary>
    protected override void InitManager()
    {
        m_maxId = QuestSettings.Instance.m_questList.Count + 1;
        // The save key is registered here, so this has to run before saves are loaded for
        // CheckQuestMissionEntry to see a valid m_maxId.
        SaveSystem.RegisterSaveKey("TUTORIAL_KEY", Instance);
        m_tutorialPopUp.Init();
        m_tutorialMissionUI.Init();
        m_tapIndicator.Init();
        m_treasureStoreSprite.Init();

        //make sure every other method doesnt need to initialize the bubble;
        SetBubble(Vector3.zero, false);

        // Pre-fills the pointer pool with three pointers, so early sequences reuse objects instead
        // of instantiating one per hint.
        PopulatePointers();
    }

    protected override void StartManager()
    {
    }

    /// <summary>
    /// Places and shows the single shared pop-up. The caller's z is replaced with the pop-up's own
    /// z, so a point from GetTutorialDialogPos (z 0) only supplies x and y. clickArrow and
    /// enableBlocker go straight to DisplayPopUp. Most sequences then wait for a click on
    /// m_tutorialPopUp.m_uiItem before showing the next line.
    /// </summary>
    public void DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE type, string text, Vector3 position, bool clickArrow = true, bool enableBlocker = true)
    {
        position.z = m_tutorialPopUp.transform.position.z;
        m_tutorialPopUp.m_parentContent.position = position;
        m_tutorialPopUp.DisplayPopUp(type, text, clickArrow, enableBlocker);
    }

    /// <summary>
    /// Returns the same x and y with z set 20 units below the pop-up's z. With the pop-up at z -300
    /// the result sits at z -320. Callers cache the original position first and put it back when
    /// the highlight ends, as the token hunt sequences do with the tap collider and the live ops
    /// button.
    /// </summary>
    public Vector3 GetPosForHighlight(Vector3 pos)
    {
        //moves to be infront of the button during tutorial
        pos.z = m_tutorialPopUp.transform.position.z - 20;
        return pos;
    }

    /// <summary>
    /// Builds a world point at the active camera's x and a fixed y per DIALOG_BOX_POS, with z 0.
    /// Only the main and guild-boss cameras are followed; any other camera type leaves x at 0.
    /// Example: main camera at x 12 with Mid gives (12, 3.49, 0), and DisplayTutorialPopUp then
    /// swaps in the pop-up's z.
    /// </summary>
    public Vector3 GetTutorialDialogPos(DIALOG_BOX_POS type) {
        Vector3 pos = Vector3.zero;

        float camX = 0f;
        if (MainCameraSystem.CurrCamType == MainCameraSystem.CAMERA_TYPE.Main) {
            camX = MainCameraSystem.MainCamera.transform.position.x;
        } else if (MainCameraSystem.CurrCamType == MainCameraSystem.CAMERA_TYPE.GuildBoss) {
            camX = MainCameraSystem.GuildBossCamera.transform.position.x;
        }

        // A value outside these five cases leaves pos at Vector3.zero.
        switch(type) {
            case DIALOG_BOX_POS.Top:
                pos = new Vector3(camX, 4.67f, 0);
                break;
            case DIALOG_BOX_POS.Mid:
                pos = new Vector3(camX, 3.49f, 0);
                break;
            case DIALOG_BOX_POS.LowerMid:
                pos = new Vector3(camX, 2.49f, 0);
                break;
            case DIALOG_BOX_POS.Btm:
                pos = new Vector3(camX, 1.41f, 0);
                break;
            case DIALOG_BOX_POS.Lower:
                pos = new Vector3(camX, -1.28f, 0);
                break;
        }

        return pos;
    }

    /// <summary>
    /// Shows the aura particle effect at pos and restarts it, or hides it. pos is ignored when
    /// hiding. Because the position is set before Play on every show, the effect never starts at a
    /// stale spot.
    /// </summary>
    public void SetBubble(Vector3 pos, bool flag)
    {
        if (flag)
        {
            m_tutorialAuraBubble.transform.position = pos;
            m_tutorialAuraBubble.Play();
        }
        m_tutorialAuraBubble.gameObject.SetActive(flag);
    }

    /// <summary>
    /// The sample is active only while it is being cloned. The copies are made from an active
    /// object, and the sample itself ends up hidden.
    /// </summary>
    private void PopulatePointers()
    {
        m_tutorialPointerSample.SetActive(true);
        m_tutPointerContainer = new GameObject("TutorialPointerPool");
        for(int i = 0; i < 3; i++)
        {
            SpawnTutPointer();
        }
        m_tutorialPointerSample.SetActive(false);
    }

    /// <summary>
    /// Clones the sample under the pool container at local zero and appends it to the list. The
    /// clone's active state is left as is, so GetPointer activates it explicitly before handing it
    /// out.
    /// </summary>
    private TutorialPointer SpawnTutPointer()
    {
        var g = Instantiate(m_tutorialPointerSample);
        g.transform.parent = m_tutPointerContainer.transform;
        g.transform.localPosition = Vector3.zero;
        var tp = g.GetComponent<TutorialPointer>();

        m_tutPointerList.Add(tp);
        return tp;
    }

    /// <summary>
    /// Returns the first inactive pooled pointer after activating it, or grows the pool by one when
    /// every pointer is in use. The caller owns the pointer until it deactivates it, and a pointer
    /// left active is never handed out again.
    /// </summary>
    public TutorialPointer GetPointer()
    {
        for(int i = 0; i < m_tutPointerList.Count; i++)
        {
            if(!m_tutPointerList[i].gameObject.activeSelf)
            {
                m_tutPointerList[i].gameObject.SetActive(true);
                return m_tutPointerList[i];
            }
        }

        var tp = SpawnTutPointer();
        tp.gameObject.SetActive(true);
        return tp;
    }
    #endregion

    #region QUEST
    /// <summary>
    /// Marks a fixed subset of the later sequences as done so their checks never start them. Prefix
    /// flags, the story-event flags (cottage, Erebus, turtle, tower, lantern), token hunt flags and
    /// four of the six guild flags are not touched, and nothing is saved here.
    /// </summary>
    private void DisableTutorial()
    {
        m_learnAuraFirstTime = true;
        m_failToKillBossInTime = true;
        m_learnFirstMagicSkill = true;
        m_promptFirstTalent = true;
        m_learnFirstTalent = true;
        m_learnAboutPhoenix = true;
        m_upgradeReminder = true;
        m_introToFirstPerk = true;
        m_learnFirstRune = true;
        m_unlockFirstChest = true;
        m_unlockFirstLightStone = true;
        m_learnAboutBluePhoenix = true;
        m_unlockFirstStaff = true;
        m_slotOrbFirstTime = true;
        m_firstRuneConnection = true;
        m_firstLightUpReady = true;
        m_firstLightUpBuffs = true;
        m_introduceDailyDungeon = true;
        m_introduceDailyMonster = true;
        m_introducePet = true;
        m_introduceTapperFairy = true;
        m_firstLightEnergy = true;
        m_introGuildLightSeed = true;
        m_introGuildFirstTime = true;
    }

    /// <summary>
    /// Restores scene state implied by the loaded flags before any sequence runs. During an
    /// unfinished opening it hides the whole HUD, then reveals the parts each finished prefix step
    /// had already shown. It also re-arms StageManager spawn flags for story events whose stage is
    /// already reached but whose sequence has not run. Their checks can then fire on the first kill
    /// instead of waiting for the original trigger.
    /// </summary>
    public void LoadTutorial()
    {
        //first fairy intro tutorial;
        if (m_currStep != TUTORIAL_PREFIX_STEP.EndOfPrefixTutorial)
        {
            // Everything is hidden first; the blocks below switch back on only what finished steps
            // unlocked, so this order matters.
            ManagerBase<StageManagerUI>.Instance.m_menuUI.Hide(true);
            ManagerBase<StageManagerUI>.Instance.m_staffQuickSlotUI.Hide(true);
            ManagerBase<StageManagerUI>.Instance.m_skillTabUI.Hide(true);
            ManagerBase<StageManagerUI>.Instance.m_enemyHpUI.Hide(true);
            ManagerBase<StageManagerUI>.Instance.m_stageIndicatorUI.Hide(true);
            ManagerBase<StageManagerUI>.Instance.m_currencyUI.Hide(true);
            ManagerBase<StageManagerUI>.Instance.DisplaySettingsButton(false);
            ManagerBase<StageManagerUI>.Instance.DisplayAchievementButton(false);
            ManagerBase<StageManagerUI>.Instance.m_shopBtnUI.Hide(true);
            ManagerBase<StageManagerUI>.Instance.m_avatarButtonUI.Hide(true);

            if (m_prefixRedFairyIntro)
            {
                ManagerBase<StageManagerUI>.Instance.DisplaySettingsButton(true);
            }

            if (m_prefixFirstUmbraIntro)
            {
                ManagerBase<StageManagerUI>.Instance.m_enemyHpUI.Hide(false);
                ManagerBase<StageManagerUI>.Instance.m_stageIndicatorUI.Hide(false);
                ManagerBase<StageManagerUI>.Instance.m_currencyUI.Hide(false);
            }

            if (m_prefixFirstFairyUpgrade)
            {
                ManagerBase<StageManagerUI>.Instance.m_menuUI.Hide(false);
                ManagerBase<StageManagerUI>.Instance.m_staffQuickSlotUI.Hide(false);
                ManagerBase<StageManagerUI>.Instance.m_skillTabUI.Hide(false);
            }

            // Until the boss intro has finished, MonsterManager is told to spawn the tutorial
            // boss, which StartTutPrefix_FirstBossIntro later turns off.
            if (!m_prefixFirstBossIntro)
            {
                ManagerBase<MonsterManager>.Instance.m_spawnTutorialBoss = true;
            }

            // A save taken after the Lumi catch dialogue but before its end resumes with the
            // capture state on, matching SpawnLumiLantern.
            if (m_prefixLumiCatch && !m_prefixLumiEnd)
            {
                ManagerBase<StageManager>.Instance.m_capturingLumiTime = true;
            }
        }

        // These thresholds use PlayerManager.Stage. The matching Check methods accept either the
        // spawn flag set here or a monster death at their own m_progress threshold outside limbo.
        if(!m_cottageFound && ManagerBase<PlayerManager>.Instance.Stage >= 10)
        {
            ManagerBase<StageManager>.Instance.m_cottageSpawnTime = true;
        }

        if(!m_unlockFirstChest && ManagerBase<PlayerManager>.Instance.Stage >= 15)
        {
            ManagerBase<StageManager>.Instance.m_merchantFeySpawnTime = true;
        }

        if(!m_turtieEatenByErebus && ManagerBase<PlayerManager>.Instance.Stage >= 20)
        {
            ManagerBase<StageManager>.Instance.m_turtieSpawnTime = true;    
        }

        if(!m_saveTurtie && ManagerBase<PlayerManager>.Instance.Stage >= 30)
        {
            ManagerBase<StageManager>.Instance.m_erebusTurtieSpawnTime = true;
        }

        // The tower event also needs the daily monster intro, the same extra condition
        // CheckIntroTowerOfLight applies to its progress-based trigger.
        if(!m_introTowerOfLight && m_introduceDailyMonster && ManagerBase<PlayerManager>.Instance.Stage >= 50)
        {
            ManagerBase<StageManager>.Instance.m_towerOfLightTime = true;
        }

        // A player who already owns a pet skin has the pet intro marked done without seeing it;
        // nothing is saved here.
        if (!m_introducePet && ManagerBase<PetManager>.Instance.m_ownedSkinList.Count > 0)
        {
            m_introducePet = true;
        }
    }

    /// <summary>
    /// Entry point once managers and saves are loaded. It subscribes to game events, sets up the
    /// quest bar, rebuilds any saved mission, then runs every check once. A second call would add
    /// every event handler again, since nothing unsubscribes them.
    /// </summary>
    public void StartTutorial()
    {
        RegisterEvents();
        InitQuestProgressBar();
        LoadMission();
        CheckAllTutorial();
    }

    /// <summary>
    /// Wires manager events to the Check methods. Each handler rechecks the lock and its own flags,
    /// so an event that arrives during a running sequence is dropped, not queued. The next
    /// CheckAllTutorial pass or a later event picks the condition up again.
    /// </summary>
    private void RegisterEvents()
    {
        ManagerBase<PlayerManager>.Instance.m_goldObtained += CheckGold;
        ManagerBase<CreatureManager>.Instance.m_updateCreatureSlots += CheckPlayerCreature;
        ManagerBase<StageManager>.Instance.m_onChangeState += UpdateQuestProgressBar;
        ManagerBase<PlayerManager>.Instance.m_isProgress += CheckProgress;
        ManagerBase<AbilityManager>.Instance.m_updateAbilitySlots += CheckAbility;
        ManagerBase<BirdManager>.Instance.m_onClickBird += CheckBird;
        ManagerBase<OrbManager>.Instance.m_orbObtained += CheckOrb;
        ManagerBase<PlayerManager>.Instance.m_relicObtained += CheckRelic;
        ManagerBase<StaffManager>.Instance.m_staffObtained += CheckStaff;
        ManagerBase<ArtifactManager>.Instance.m_artifactLinkUpdate += CheckArtifactLink;
        ManagerBase<PrestigeManager>.Instance.m_prestigeStart += PrestigeManager_OnPrestigeStart;
        ManagerBase<MonsterManager>.Instance.m_monsterKill += CheckMonsterKill;
        ManagerBase<AbilityManager>.Instance.m_onPowerUpDeactivate += CheckAbilityDeactivate;
        ManagerBase<AvatarManager>.Instance.m_onClickAvatarButtonUI += CheckOnClickAvatarButtonUI;
    }

    /// <summary>
    /// Pays the current quest's reward, logs it and advances m_currQuestId. It also flags the
    /// progress bar for a reset on the next UpdateQuestProgressState. Reward types other than gem
    /// and gold pay nothing here.
    /// </summary>
    public void CompleteQuest() {
        QuestMissionData data = QuestSettings.Instance.GetQuestMissionById(m_currQuestId);
        // The reward value is cast to int, so any fractional part is dropped before paying.
        int reward = (int)data.m_rewardValue;

        if(data.m_rewardType == QuestMissionData.REWARD_TYPE.Gem) {
            ManagerBase<PlayerManager>.Instance.AddGems(reward);
        } else if(data.m_rewardType == QuestMissionData.REWARD_TYPE.Gold) {
            ManagerBase<PlayerManager>.Instance.AddGold(reward);
        }

        ManagerBase<AnalyticsManager>.Instance.QuestMissionComplete(m_currQuestId);

        // Advancing before choosing the pop-up means the check below compares the next id. With
        // m_maxId 9, finishing quest 7 gives 8 and shows the start pop-up, while finishing quest 8
        // gives 9 and shows the final map.
        m_currQuestId++;
        m_requireResetQuestProgressBar = true;

        if(m_currQuestId < m_maxId) {
            ManagerBase<StageManagerUI>.Instance.DisplayQuestStartPopUp(
                StageManagerUI.POP_STYLE.Stack,
                QuestStartPopUp.OPEN_TYPE.QuestStart
            );
        } else {
            ManagerBase<StageManagerUI>.Instance.DisplayQuestMapUI(
                StageManagerUI.POP_STYLE.Stack,
                QuestMapUI.DISPLAY_STATE.FinalComplete
            );
        }
    }

    /// <summary>
    /// Public way to show the bar with the current quest's goal icon. It does not set the fill;
    /// UpdateQuestProgressBar supplies that when the stage next enters Moving.
    /// </summary>
    public void StartQuestProgressBar() {
        QuestProgressBar bar = ManagerBase<StageManagerUI>.Instance.m_questProgressBar;
        QuestMissionData data = QuestSettings.Instance.GetQuestMissionById(m_currQuestId);
        bar.SetTargetIcon(data.m_goalSpriteData.SpriteName);
        bar.ToggleProgressBar(true);
    }

    /// <summary>
    /// One-time setup called from StartTutorial. The bar is visible only after the boss intro,
    /// before the light-up buffs sequence, and for a player who has never prestiged.
    /// </summary>
    private void InitQuestProgressBar() {
        if(!m_isQuestProgressBarInit) {
            ManagerBase<StageManagerUI>.Instance.m_questProgressBar.ToggleProgressBar(
                m_prefixFirstBossIntro &&
                !m_firstLightUpBuffs &&
                ManagerBase<PlayerManager>.Instance.m_prestigeLevel == 0
            );

            // Icon and fill are set whenever the light-up buffs sequence has not run, even while
            // the bar stays hidden, so it is already correct when it first appears.
            if(!m_firstLightUpBuffs) {
                var questData = QuestSettings.Instance.GetQuestMissionById(m_currQuestId);
                ManagerBase<StageManagerUI>.Instance.m_questProgressBar.SetTargetIcon(questData.m_goalSpriteData.SpriteName);
                SetQuestProgress(questData);
            }
            m_isQuestProgressBarInit = true;
        }
    }

    /// <summary>
    /// Called from CheckAllTutorial under the same visibility rules as the initial bar. It applies
    /// a reset left pending by CompleteQuest: the new goal icon, cleared progress, and then the
    /// pending flag dropped so fills resume.
    /// </summary>
    private void UpdateQuestProgressState() {
        if(!m_prefixFirstBossIntro || m_firstLightUpBuffs || ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0) return;

        if(m_requireResetQuestProgressBar) {
            QuestMissionData questData = QuestSettings.Instance.GetQuestMissionById(m_currQuestId);
            ManagerBase<StageManagerUI>.Instance.m_questProgressBar.SetTargetIcon(questData.m_goalSpriteData.SpriteName);
            ManagerBase<StageManagerUI>.Instance.m_questProgressBar.ResetProgress();
            m_requireResetQuestProgressBar = false;
        }
    }

    /// <summary>
    /// Handler for stage state changes. The fill is refreshed only when the stage enters Moving and
    /// no reset is pending. It does not test m_prefixFirstBossIntro, so it can also update the bar
    /// while it is hidden.
    /// </summary>
    private void UpdateQuestProgressBar(StageManager.STATE state) {
        if(m_firstLightUpBuffs || ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0) return;

        if(state == StageManager.STATE.Moving && !m_requireResetQuestProgressBar) {
            SetQuestProgress(QuestSettings.Instance.GetQuestMissionById(m_currQuestId));
        }
    }

    /// <summary>
    /// Fill is the current value placed between the quest's start and goal values by
    /// Mathf.InverseLerp, which clamps to 0..1. Example: start 5, goal 15 and value 10 give 0.5;
    /// value 20 gives 1. If start equals goal, InverseLerp returns 0.
    /// </summary>
    private void SetQuestProgress(QuestMissionData data) {
        float fillAmt = Mathf.InverseLerp(
            data.m_goalStartValue,
            data.m_goalValue,
            GetQuestProgressValue(data)
        );

        ManagerBase<StageManagerUI>.Instance.m_questProgressBar.SetProgress(fillAmt);
    }

    /// <summary>
    /// Reads the live value a quest goal is measured in. Objective types not listed leave it at 0,
    /// so their bar shows whatever InverseLerp gives for 0.
    /// </summary>
    private int GetQuestProgressValue(QuestMissionData data) {
        int value = 0;

        switch(data.m_objectiveType) {
            // Stage number from m_progress: integer division by 10, then plus 1. Progress 57 gives
            // 5 + 1 = 6, and progress 0 gives 1.
            case QuestMissionData.OBJECTIVE_TYPE.ReachStage:
                value = (int)ManagerBase<PlayerManager>.Instance.m_progress / 10 + 1;
                break;
            case QuestMissionData.OBJECTIVE_TYPE.ReachLevel:
                value = ManagerBase<CreatureManager>.Instance.GetCreatureLevel();
                break;
            case QuestMissionData.OBJECTIVE_TYPE.KillUmbras:
                // While no daily monster is active, the value reported is the daily target from
                // the settings; during an active one it is the current progress.
                if(!ManagerBase<DailyMonsterManager>.Instance.isDailyMonsterActive) {
                    value = ManagerBase<DailyMonsterManager>.Instance.dailyMonsterSettings.dailyTarget;
                } else {
                    value = ManagerBase<DailyMonsterManager>.Instance.curProgress;
                }
                break;
        }

        return value;
    }
    #endregion
    #region MISSION
    /// <summary>
    /// Rebuilds the mission saved by GetSaveGameData. Id 0 means none was saved, so nothing is
    /// created and no handlers are attached. Unlike CreateNewMission, it passes the saved progress
    /// to Init and does not unsubscribe a previous mission first.
    /// </summary>
    private void LoadMission()
    {
        if (m_tempMissionId == 0)
            return;

        // Attaching handlers runs the objective's check at once, so a saved mission whose goal was
        // met offline completes immediately.
        TutorialMission tempMission = new TutorialMission();
        tempMission.Init(m_tempMissionId, m_tempMissionAchieve);
        m_currTutorialMission = tempMission;

        m_tutorialMissionUI.SetMission(m_currTutorialMission);
        TutMission_RegisterEvents();
    }

    /// <summary>
    /// Replaces the current mission with a fresh one of the given id. The old handlers are removed
    /// first so the old mission stops counting, then the UI is pointed at the new mission and its
    /// handlers are attached.
    /// </summary>
    private void CreateNewMission(int id)
    {
        if (m_currTutorialMission != null)
            TutMission_UnregisterEvents();

        TutorialMission tempMission = new TutorialMission();
        tempMission.Init(id);
        m_currTutorialMission = tempMission;

        m_tutorialMissionUI.SetMission(m_currTutorialMission);
        TutMission_RegisterEvents();
    }

    /// <summary>
    /// Final step after mission 7: it detaches handlers, clears the mission and closes the mission
    /// UI. TutMission_UnregisterEvents reads the current mission, so this needs
    /// m_currTutorialMission to be set when called.
    /// </summary>
    private void EndAllMissions()
    {
        TutMission_UnregisterEvents();
        m_currTutorialMission = null;
        m_tutorialMissionUI.Close();
    }

    /// <summary>
    /// Subscribes one handler chosen by the mission's objective type, then evaluates once right
    /// away. Level and stage objectives recompute their value from live state, so an already met
    /// goal completes at once. Counting objectives only test the restored or zero count. Objective
    /// types not listed get no handler and no check.
    /// </summary>
    private void TutMission_RegisterEvents()
    {
        Debug.Log("Reg "+m_currTutorialMission.m_data.m_objectiveType);
        switch (m_currTutorialMission.m_data.m_objectiveType)
        {
            case TutorialMissionData.OBJECTIVE_TYPE.LevelUpFairy:
                ManagerBase<CreatureManager>.Instance.m_updateCreatureSlots += TutMission_CheckUpgradeFairy;
                // The handler doubles as the first check here, so the achieve value is refreshed
                // from the current creature level before the completion test.
                TutMission_CheckUpgradeFairy();
                break;

            case TutorialMissionData.OBJECTIVE_TYPE.ReachStage:
                ManagerBase<PlayerManager>.Instance.m_isProgress += TutMission_CheckReachStage;
                TutMission_CheckReachStage();
                break;

            case TutorialMissionData.OBJECTIVE_TYPE.ExpelUmbra:
                ManagerBase<MonsterManager>.Instance.m_monsterKill += TutMission_CheckExpelUmbra;
                // Counting objectives are tested without changing the count, so a restored mission
                // with enough kills completes here.
                CheckCompleteTutorialMission();
                break;

            case TutorialMissionData.OBJECTIVE_TYPE.CatchPhoenix:
                ManagerBase<BirdManager>.Instance.m_onClickBird += TutMission_CheckCatchPhoenix;
                CheckCompleteTutorialMission();
                break;

            case TutorialMissionData.OBJECTIVE_TYPE.CastSpell:
                ManagerBase<AbilityManager>.Instance.m_onAbilityActivate += TutMission_CheckCastSpell;
                CheckCompleteTutorialMission();
                break;
        }
    }

    /// <summary>
    /// Mirror of TutMission_RegisterEvents. Removing a handler that is not subscribed is a no-op
    /// for C# events, so calling this twice for one mission is harmless.
    /// CheckCompleteTutorialMission and CreateNewMission can both call it for the same mission.
    /// </summary>
    private void TutMission_UnregisterEvents()
    {
        switch (m_currTutorialMission.m_data.m_objectiveType)
        {
            case TutorialMissionData.OBJECTIVE_TYPE.LevelUpFairy:
                ManagerBase<CreatureManager>.Instance.m_updateCreatureSlots -= TutMission_CheckUpgradeFairy;
                break;

            case TutorialMissionData.OBJECTIVE_TYPE.ReachStage:
                ManagerBase<PlayerManager>.Instance.m_isProgress -= TutMission_CheckReachStage;
                break;

            case TutorialMissionData.OBJECTIVE_TYPE.ExpelUmbra:
                ManagerBase<MonsterManager>.Instance.m_monsterKill -= TutMission_CheckExpelUmbra;
                break;

            case TutorialMissionData.OBJECTIVE_TYPE.CatchPhoenix:
                ManagerBase<BirdManager>.Instance.m_onClickBird -= TutMission_CheckCatchPhoenix;
                break;

            case TutorialMissionData.OBJECTIVE_TYPE.CastSpell:
                ManagerBase<AbilityManager>.Instance.m_onAbilityActivate -= TutMission_CheckCastSpell;
                break;
        }
    }

    /// <summary>
    /// Level objective: progress is the current creature level, not a count of upgrades made during
    /// the mission.
    /// </summary>
    private void TutMission_CheckUpgradeFairy()
    {
        m_currTutorialMission.m_achieveValue = ManagerBase<CreatureManager>.Instance.GetCreatureLevel();
        m_tutorialMissionUI.UpdateUI();
        CheckCompleteTutorialMission();
    }

    /// <summary>
    /// Stage objective: progress is recomputed from m_progress through
    /// CalculationSystem.GetLevelFromProgress on every progress event, so it can also fall if
    /// m_progress falls.
    /// </summary>
    private void TutMission_CheckReachStage()
    {
        m_currTutorialMission.m_achieveValue = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);
        m_tutorialMissionUI.UpdateUI();
        CheckCompleteTutorialMission();
    }

    /// <summary>
    /// Counting objective: each monster kill event adds one, whatever the monster.
    /// </summary>
    private void TutMission_CheckExpelUmbra()
    {
        m_currTutorialMission.m_achieveValue += 1;
        m_tutorialMissionUI.UpdateUI();
        CheckCompleteTutorialMission();
    }

    /// <summary>
    /// Each bird click adds one; the bird type is not checked here, unlike CheckBird.
    /// </summary>
    private void TutMission_CheckCatchPhoenix(BirdScript bird)
    {
        m_currTutorialMission.m_achieveValue += 1;
        m_tutorialMissionUI.UpdateUI();
        CheckCompleteTutorialMission();
    }

    /// <summary>
    /// Each ability activation event adds one.
    /// </summary>
    private void TutMission_CheckCastSpell()
    {
        m_currTutorialMission.m_achieveValue += 1;
        m_tutorialMissionUI.UpdateUI();
        CheckCompleteTutorialMission();
    }

    /// <summary>
    /// When the goal is met, handlers are detached before the reward routine starts, so further
    /// events cannot complete the same mission twice or start a second reward routine.
    /// </summary>
    private void CheckCompleteTutorialMission()
    {
        if (m_currTutorialMission.IsGoalAchieved)
        {
            ManagerBase<AnalyticsManager>.Instance.TutorialMissionComplete(m_currTutorialMission.m_data.m_id);
            TutMission_UnregisterEvents();
            StartCoroutine(RewardTutorialMissionRoutine());
        }
    }

    /// <summary>
    /// Grants the current mission's reward and returns the sprite to show for it. spriteName stays
    /// empty for any reward type not handled below. Gold, gem and lightstone rewards save at once.
    /// The Aura, Chest, StardustLantern and StardustRain cases hand over to the matching Check
    /// method, which starts its sequence only if the lock and its own conditions allow.
    /// </summary>
    public void GiveMissionReward(out string spriteName)
    {
        // These four types can start a guided sequence, so any open pop-ups are closed first.
        if (m_currTutorialMission.m_data.m_rewardType == TutorialMissionData.REWARD_TYPE.Aura ||
            m_currTutorialMission.m_data.m_rewardType == TutorialMissionData.REWARD_TYPE.Chest ||
             m_currTutorialMission.m_data.m_rewardType == TutorialMissionData.REWARD_TYPE.StardustLantern ||
             m_currTutorialMission.m_data.m_rewardType == TutorialMissionData.REWARD_TYPE.StardustRain) {
            if(!ManagerBase<StageManagerUI>.Instance.IsAllPopUpClear()) {
                ManagerBase<StageManagerUI>.Instance.CloseAllPopUp();
            }
        }

        // Set before the switch so every path assigns the out parameter.
        spriteName = string.Empty;

        switch (m_currTutorialMission.m_data.m_rewardType)
        {
            case TutorialMissionData.REWARD_TYPE.Gold:
                // The reward value is cast to int before it becomes a BigNumber, dropping any
                // fraction.
                BigNumber gold = (int)m_currTutorialMission.m_data.m_rewardValue;
                spriteName = m_currTutorialMission.m_data.RewardSprite;
                ManagerBase<PlayerManager>.Instance.AddGold(gold);

                Vector3 targetPosition = new Vector3(0, 0, -300);
                // Ten coin particles fly from a fixed point at z -300 to the currency icon; the
                // gold is already added before the effect plays.
                ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(gold, 10, targetPosition, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
                SaveSystem.SaveGame();
                break;

            case TutorialMissionData.REWARD_TYPE.Gem:
                int gem = (int)m_currTutorialMission.m_data.m_rewardValue;
                spriteName = m_currTutorialMission.m_data.RewardSprite;
                ManagerBase<PlayerManager>.Instance.AddGems(gem);
                ManagerBase<AbilityManager>.Instance.SpawnDiamondAngel(gem);
                SaveSystem.SaveGame();
                break;

            case TutorialMissionData.REWARD_TYPE.Aura:
                spriteName = m_currTutorialMission.m_data.RewardSprite;
                CheckLearningAuraFirstTime();
                break;

            case TutorialMissionData.REWARD_TYPE.Chest:
                spriteName = m_currTutorialMission.m_data.RewardSprite;
                CheckUnlockFirstChest();
                break;

            case TutorialMissionData.REWARD_TYPE.Lightstone:
                // Lightstone rewards draw a new orb and show that orb's own icon instead of the
                // mission's reward sprite.
                Orb orb = ManagerBase<OrbManager>.Instance.GetNewOrb();
                spriteName = orb.m_data.m_icon.SpriteName;
                SaveSystem.SaveGame();
                break;

            case TutorialMissionData.REWARD_TYPE.StardustLantern:
                spriteName = m_currTutorialMission.m_data.RewardSprite;
                CheckStardustLanternIntro();
                break;

            case TutorialMissionData.REWARD_TYPE.StardustRain:
                spriteName = m_currTutorialMission.m_data.RewardSprite;
                CheckIntroToFirstPerk();
                break;
        }
    }

    /// <summary>
    /// Waits until no sequence is running, plays the mission-complete animation, shows the reward
    /// panel and waits for it to close, then moves to the next mission. The lock is only checked
    /// before the animation; a sequence started later does not pause the rest.
    /// </summary>
    private IEnumerator RewardTutorialMissionRoutine()
    {
        while (m_tutorialIsRunning)
        {
            yield return null;
        }

        // The completion animation runs to its end before the reward panel opens.
        yield return StartCoroutine(m_tutorialMissionUI.UpdateAsComplete());
        ManagerBase<StageManagerUI>.Instance.DisplayTutorialMissionRewardUI(m_currTutorialMission);

        while (ManagerBase<StageManagerUI>.Instance.m_tutorialMissionRewardUI.gameObject.activeSelf)
        {
            yield return null;
        }

        // Called only after the reward panel is closed, so the next mission's handlers are not
        // attached while the reward is still on screen.
        GoToNextMission();
    }

    /// <summary>
    /// Missions run in a fixed chain by id, 1 through 7. After 7 the mission system closes. Any
    /// other id leaves the finished mission in place with its handlers already detached.
    /// </summary>
    private void GoToNextMission()
    {
        if (m_currTutorialMission == null)
            return;

        switch (m_currTutorialMission.m_data.m_id)
        {
            case 1:
                CreateNewMission(2);
                break;

            case 2:
                CreateNewMission(3);
                break;

            case 3:
                CreateNewMission(4);
                break;

            case 4:
                CreateNewMission(5);
                break;

            case 5:
                CreateNewMission(6);
                break;

            case 6:
                CreateNewMission(7);
                break;

            // Last mission: no successor, so the mission and its UI are closed.
            case 7:
                EndAllMissions();
                break;
        }
    }
    #endregion

    #region CHECK
    /// <summary>
    /// Gate used by the event handlers. It is false when tutorials are disabled, while a sequence
    /// runs, or while any pop-up is open.
    /// </summary>
    public bool IsTutorialExecutable {
        get {
            if (m_disableTutorial)
                return false;

            return !m_tutorialIsRunning && ManagerBase<StageManagerUI>.Instance.IsAllPopUpClear();
        }
    }

    /// <summary>
    /// Both calls can run in one pass. The umbra intro also needs the red fairy flag, so on a fresh
    /// start only the first can begin.
    /// </summary>
    private void CheckPrefix()
    {
        if (m_tutorialIsRunning)
            return;

        if (!m_prefixRedFairyIntro)
        {
            CheckPrefixIntroRedFairy();
        }
        if (!m_prefixFirstUmbraIntro)
        {
            CheckPrefixIntroFirstUmbra();
        }
    }

    /// <summary>
    /// Called from CheckAllTutorial before the pop-up gate and from the prestige-start event. The
    /// light-up buffs sequence can therefore start even while pop-ups are open.
    /// </summary>
    private void CheckPrestige()
    {
        if (m_tutorialIsRunning)
            return;

        if (!m_firstLightUpBuffs)
        {
            CheckFirstLightUpBuffs();
        }
    }

    /// <summary>
    /// The prestige type is not read; any prestige start triggers the check.
    /// </summary>
    private void PrestigeManager_OnPrestigeStart(PRESTIGE_TYPE type)
    {
        CheckPrestige();
    }

    /// <summary>
    /// Only a golden bird click can start the phoenix intro.
    /// </summary>
    private void CheckBird(BirdScript birdScript)
    {
        if (!IsTutorialExecutable)
            return;

        if (!m_learnAboutPhoenix)
        {
            if (birdScript.m_type == BirdManager.BIRD_TYPE.Golden)
            {
                CheckLearnAboutPhoenix();
            }
        }
    }

    private void CheckOrb(Orb orb)
    {
        if(!IsTutorialExecutable) {
            return;
        }
    }

    /// <summary>
    /// Both talent checks run on each ability slot update. The prompt and the learned-talent intro
    /// have separate flags, so either can come first.
    /// </summary>
    private void CheckAbility()
    {
        if (!IsTutorialExecutable)
            return;

        if (!m_promptFirstTalent)
        {
            CheckPromptFirstTalent();
        }

        if (!m_learnFirstTalent)
        {
            CheckLearnFirstTalent();
        }
    }

    /// <summary>
    /// Any existing artifact link starts the rune connection intro.
    /// </summary>
    private void CheckArtifactLink()
    {
        if (!IsTutorialExecutable)
            return;

        if (!m_firstRuneConnection)
        {
            CheckFirstRuneConnection();
        }
    }

    /// <summary>
    /// The staff argument is not read, which is why CheckAllTutorial can pass null.
    /// </summary>
    private void CheckStaff(Staff staff)
    {
        if (!IsTutorialExecutable)
            return;

        if (!m_unlockFirstStaff)
        {
            CheckUnlockFirstStaff();
        }
    }

    /// <summary>
    /// Gold gains can start the first fairy upgrade or the first magic skill intro; both compare
    /// displayed gold with a computed price.
    /// </summary>
    private void CheckGold()
    {
        if (!IsTutorialExecutable)
            return;

        if (!m_prefixFirstFairyUpgrade)
        {
            CheckPrefixFirstFairyUpgrade();
        }

        if (!m_learnFirstMagicSkill)
        {
            CheckLearnFirstMagicSkill();
        }
    }

    /// <summary>
    /// Creature slot updates can trigger the aura intro or the magic skill intro, since both depend
    /// on creature level.
    /// </summary>
    private void CheckPlayerCreature()
    {
        if (!IsTutorialExecutable)
            return;

        if (!m_learnAuraFirstTime)
        {
            CheckLearningAuraFirstTime();
        }

        if (!m_learnFirstMagicSkill)
        {
            CheckLearnFirstMagicSkill();
        }
    }

    /// <summary>
    /// Called while m_introFirstRune is false, but it tests m_learnFirstRune. The rune drop
    /// sequence runs only for players who have not learned runes yet, and only while a boss is the
    /// current monster.
    /// </summary>
    private void CheckIntroFirstRune()
    {
        if (m_tutorialIsRunning)
            return;

        if (!m_learnFirstRune)
        {
            // Either m_progress of at least 440 or any past prestige passes this gate.
            if (ManagerBase<PlayerManager>.Instance.m_progress >= 440
                || ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0)     //check for returning players;
            {
                if (ManagerBase<MonsterManager>.Instance.IsCurrentMonsterBossType())
                {
                    StartCoroutine(StartTut_CheckIntroFirstRune());
                }
            }
        }
    }

    /// <summary>
    /// A relic gain can start the first rune lesson; StartTut_CheckIntroFirstRune adds one to
    /// trigger it.
    /// </summary>
    private void CheckRelic()
    {
        if (!IsTutorialExecutable)
            return;

        if (!m_learnFirstRune)
        {
            CheckLearnFirstRune();
        }
    }

    /// <summary>
    /// Main fan-out on progress events. Checks run in this order and the first to start a sequence
    /// takes the lock. When several conditions hold on the same tick, the earlier entries win and
    /// the rest wait for a later event or CheckAllTutorial.
    /// </summary>
    private void CheckProgress()
    {
        if (!IsTutorialExecutable) {
            return;
        }

        if (!m_introFirstRune)
        {
            CheckIntroFirstRune();
        }

        if (!m_firstLightUpReady)
        {
            CheckFirstLightUpReady();
        }

        if (!m_prefixFirstBossIntro)
        {
            CheckPrefixFirstBossIntro();        //but the start = progress 10;
        }

        if (!m_prefixAwakenFairy)
        {
            CheckPrefixAwakenFairy();
        }

        if (!m_failToKillBossInTime)
        {
            CheckFailToKillBossInTime();
        }

        if (!m_learnAuraFirstTime)
        {
            CheckLearningAuraFirstTime();
        }

        if (!m_upgradeReminder)
        {
            CheckUpgradeReminder();
        }

        if (!m_introStardustLantern)
        {
            CheckStardustLanternIntro();
        }

        if (!m_introToFirstPerk)
        {
            CheckIntroToFirstPerk();
        }

        if (!m_introGuildFirstTime)
        {
            CheckIntroGuildFirstTime();
        }

        if(!m_introTokenHuntPhase1) {
            CheckIntroTokenHuntPhase1();
        }
        if(!m_spawningTheBulby) {
            CheckSpawningTheBulby();
        }
        if(!m_introBulbySpawn) {
            CheckIntroBulbySpawn();
        }
        if(!m_introTokenHuntRanking) {
            CheckIntroTokenHuntRanking();
        }
    }

    /// <summary>
    /// Runs on every kill. Many checks here also require the stage state to be MonsterDied and the
    /// player to be outside limbo.
    /// </summary>
    private void CheckMonsterKill()
    {
        if (!IsTutorialExecutable)
            return;

        if (!m_prefixLumiCatch)
        {
            CheckPrefixLumiCatch();
        }

        if (!m_prefixLumiEnd)
        {
            CheckPrefixLumiEnd();
        }

        if (!m_cottageFound)
        {
            CheckCottageFound();
        }

        if (!m_turtieEatenByErebus)
        {
            CheckTurtieEatenByErebus();
        }

        if (!m_saveTurtie)
        {
            CheckSaveTurtie();
        }

        if (!m_unlockFirstChest)
        {
            CheckUnlockFirstChest();
        }

        if (!m_introduceDailyMonster)
        {
            CheckIntroduceDailyMonster();
        }

        if (!m_introTowerOfLight)
        {
            CheckIntroTowerOfLight();
        }

        if (!m_introGuildLightSeed)
        {
            CheckIntroGuildLightSeed();
        }
    }

    /// <summary>
    /// Handler for power-up deactivation. The argument is not read, so CheckAllTutorial passes
    /// null.
    /// </summary>
    public void CheckAbilityDeactivate(PowerUp powerUp)
    {
        if (!IsTutorialExecutable)
            return;

        if(!m_firstLightEnergy)
        {
            CheckFirstLightEnergy();
        }
    }

    /// <summary>
    /// Called from the guild search screen. The early return needs both a running sequence and
    /// tutorials enabled, so with m_disableTutorial set the lock does not stop it.
    /// </summary>
    public void CheckGuildSearchUI()
    {
        if (m_tutorialIsRunning && !m_disableTutorial)
            return;

        if (!m_introJoinGuild)
        {
            CheckIntroJoinGuild();
        }
    }

    /// <summary>
    /// Called from the guild main screen and again at the end of the own-guild and light seed pool
    /// sequences. The three steps chain by their flags. Each step's own lock check means at most
    /// one of them starts per call.
    /// </summary>
    public void CheckGuildMainUI()
    {
        if (m_tutorialIsRunning && !m_disableTutorial)
            return;

        // Guild tutorials here need at least one prestige.
        if (ManagerBase<PlayerManager>.Instance.m_prestigeLevel < 1)
            return;

        // The own-guild sequence also needs an active guild.
        if (!m_guildBossAttacks && ManagerBase<GuildManager>.Instance.IsGuildActive)
        {
            CheckIntroOwnGuild();
        }

        if (m_guildBossAttacks && !m_introLightSeedPool)
        {
            CheckIntroGuildLightSeedPool();
        }

        if (m_introLightSeedPool && !m_introGuildAffection)
        {
            CheckIntroGuildAffection();
        }
    }

    public void CheckOnClickAvatarButtonUI()
    {
        if(m_tutorialIsRunning && !m_disableTutorial)
            return;

        if (!m_shownMissingDress)
        {
            CheckShownMissingDress();
        }
    }

    /// <summary>
    /// Full re-evaluation, called from StartTutorial and after most sequences end to pick the next
    /// one. The wrappers run in a set order; the first to start a sequence sets the lock and the
    /// rest return early.
    /// </summary>
    public void CheckAllTutorial()
    {
        //always start with prestige check to route to prestige tutorial
        CheckPrestige();

        // Everything after the prestige check waits for no running sequence and no open pop-ups.
        if (!IsTutorialExecutable)
            return;

        CheckPrefix();
        CheckRelic();
        CheckMonsterKill();
        CheckGold();
        CheckPlayerCreature();
        UpdateQuestProgressState();
        CheckProgress();
        CheckAbility();
        // CheckStaff and CheckAbilityDeactivate do not read their arguments, so null is passed.
        CheckStaff(null);
        CheckAbilityDeactivate(null);
    }

    /// <summary>
    /// Public way to mark the DisableTutorial subset as done. It does not save by itself.
    /// </summary>
    public void ClearAllTutorial()
    {
        DisableTutorial();
    }

    /// <summary>
    /// No condition beyond the lock; CheckPrefix calls it only while the red fairy flag is false.
    /// </summary>
    private void CheckPrefixIntroRedFairy()
    {
        if (m_tutorialIsRunning)
            return;
        
        StartCoroutine(StartTutPrefix_FirstFairy());
    }

    /// <summary>
    /// Requires the red fairy intro, so the opening runs in order.
    /// </summary>
    private void CheckPrefixIntroFirstUmbra()
    {
        if (m_tutorialIsRunning)
            return;

        if(m_prefixRedFairyIntro)
        {
            StartCoroutine(StartTutPrefix_FirstUmbra());
        }
    }

    /// <summary>
    /// Fires after the first Umbra intro once displayed gold covers the upgrade cost computed from
    /// the current creature level.
    /// </summary>
    private void CheckPrefixFirstFairyUpgrade()
    {
        if (m_tutorialIsRunning)
            return;

        if(m_prefixFirstUmbraIntro && ManagerBase<PlayerManager>.Instance.m_displayGold >= CalculationSystem.CalculatePlayerCreatureUpgradeCost(ManagerBase<CreatureManager>.Instance.GetCreatureLevel()))
        {
            StartCoroutine(StartTutPrefix_FirstFairyUpgrade());
        }
    }

    /// <summary>
    /// Exact match on m_progress, so the boss intro starts only on a check where progress equals
    /// 10, and at no other value.
    /// </summary>
    private void CheckPrefixFirstBossIntro()
    {
        if (m_tutorialIsRunning)
            return;

        if(m_prefixFirstFairyUpgrade && ManagerBase<PlayerManager>.Instance.m_progress == 10)
        {
            StartCoroutine(StartTutPrefix_FirstBossIntro());
        }
    }

    /// <summary>
    /// Same exact-match rule, at progress 21, after the boss intro.
    /// </summary>
    private void CheckPrefixAwakenFairy()
    {
        if (m_tutorialIsRunning)
            return;

        if(m_prefixFirstBossIntro && ManagerBase<PlayerManager>.Instance.m_progress == 21)
        {
            StartCoroutine(StartTutPrefix_AwakenFairy());
        }
    }

    /// <summary>
    /// Requires the awaken intro, a monster that has just died, progress exactly 40 and a player
    /// outside limbo.
    /// </summary>
    private void CheckPrefixLumiCatch()
    {
        if (m_tutorialIsRunning)
            return;

        if(m_prefixAwakenFairy && ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.MonsterDied && ManagerBase<PlayerManager>.Instance.m_progress == 40 && !ManagerBase<PlayerManager>.Instance.TrapInLimbo)
        {
            StartCoroutine(StartTutPrefix_LumiCatch());
        }
    }

    /// <summary>
    /// Needs the Lumi catch dialogue done, the capture state cleared and progress exactly 41.
    /// </summary>
    private void CheckPrefixLumiEnd()
    {
        if (m_tutorialIsRunning)
            return;

        if (m_prefixLumiCatch && !ManagerBase<StageManager>.Instance.m_capturingLumiTime && ManagerBase<PlayerManager>.Instance.m_progress == 41)
        {
            StartCoroutine(StartTutPrefix_LumiEnd());
        }
    }

    /// <summary>
    /// Starts when m_randomSkillSelection is not empty or progress is above 32; also reached from
    /// GiveMissionReward's Aura case.
    /// </summary>
    private void CheckLearningAuraFirstTime()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<CreatureManager>.Instance.m_randomSkillSelection.Count > 0 || ManagerBase<PlayerManager>.Instance.m_progress > 32)
        {
            StartCoroutine(StartTut_CheckLearningAuraFirstTime());
        }
    }

    /// <summary>
    /// The price is the NukePowerUp cost for the next level of main power-up 0, and the unlock
    /// requirement comes from that same power-up's settings. The sequence needs the creature level
    /// to meet it and displayed gold to cover the price. Example: a power-up at level 3 is priced
    /// for level 4.
    /// </summary>
    private void CheckLearnFirstMagicSkill()
    {
        if (m_tutorialIsRunning)
            return;

        // m_level is cast to int before the next level is taken.
        BigNumber firstMagicPrice = CalculationSystem.CalculatePowerUpUpgradeCost(ABILITY_TYPE.NukePowerUp, (int)ManagerBase<AbilityManager>.Instance.m_mainPowerUps[0].m_level + 1);
        int firstMagicUnlockReq = ManagerBase<AbilityManager>.Instance.m_mainPowerUps[0].m_powerUpSettings.m_unlockRequirement;
        if (ManagerBase<CreatureManager>.Instance.GetCreatureLevel() >= firstMagicUnlockReq)
        {
            BigNumber displaygold = ManagerBase<PlayerManager>.Instance.m_displayGold;
            Debug.Log("DISPLAY GOLD: " + CalculationSystem.ValueToString(displaygold));
            Debug.Log("PRICE GOLD: " + CalculationSystem.ValueToString(firstMagicPrice));

            if (ManagerBase<PlayerManager>.Instance.m_displayGold >= firstMagicPrice)
            {
                StartCoroutine(StartTut_CheckLearnFirstMagicSkill());
            }
        }
    }

    /// <summary>
    /// Starts when the player is in limbo, but not when a daily monster was summoned.
    /// </summary>
    private void CheckFailToKillBossInTime()
    {
        if (m_tutorialIsRunning)
            return;

        if(ManagerBase<PlayerManager>.Instance.TrapInLimbo && !ManagerBase<DailyMonsterManager>.Instance.summonedDailyMonster)
        {
            StartCoroutine(StartTut_CheckFailToKillBossInTime());
        }
    }

    /// <summary>
    /// Picks the first main power-up with level above 2 and talent id 0, and passes it on so the
    /// sequence points at that power-up's talent button.
    /// </summary>
    private void CheckPromptFirstTalent()
    {
        if (m_tutorialIsRunning)
            return;

        PowerUp[] mainPowerUps = ManagerBase<AbilityManager>.Instance.m_mainPowerUps;
        PowerUp firstPowerUp = null;
        for(int i = 0; i < mainPowerUps.Length; i++)
        {
            if(mainPowerUps[i].m_level > 2 && mainPowerUps[i].GetTalentId() == 0)
            {
                firstPowerUp = mainPowerUps[i];
                break;
            }
        }

        if(firstPowerUp != null)
        {
            StartCoroutine(StartTut_CheckPromptFirstTalent(firstPowerUp));
        }
    }

    /// <summary>
    /// Any main power-up with a non-zero talent id starts the intro; the break stops a second start
    /// from the same loop.
    /// </summary>
    private void CheckLearnFirstTalent()
    {
        if (m_tutorialIsRunning)
            return;

        PowerUp[] mainPowerUps = ManagerBase<AbilityManager>.Instance.m_mainPowerUps;
        for (int i = 0; i < mainPowerUps.Length; i++)
        {
            if (mainPowerUps[i].GetTalentId() != 0)
            {
                StartCoroutine(StartTut_CheckLearnFirstTalent());
                break;
            }
        }
    }

    /// <summary>
    /// Called only for golden birds by CheckBird.
    /// </summary>
    private void CheckLearnAboutPhoenix()
    {
        if (m_tutorialIsRunning)
            return;

        StartCoroutine(StartTut_CheckLearnAboutPhoenix());
    }

    /// <summary>
    /// No sequence: the flag is set directly, and not saved here.
    /// </summary>
    private void CheckUpgradeReminder()
    {
        if (m_tutorialIsRunning)
            return;

        m_upgradeReminder = true;
    }

    /// <summary>
    /// Stage 46 or higher; also reached from GiveMissionReward's StardustRain case.
    /// </summary>
    private void CheckIntroToFirstPerk()
    {
        if (m_tutorialIsRunning)
            return;

        if(ManagerBase<PlayerManager>.Instance.Stage >= 46)
        {
            StartCoroutine(StartTut_CheckIntroToFirstPerk());
        }
    }

    /// <summary>
    /// Any displayed relic count above zero.
    /// </summary>
    private void CheckLearnFirstRune()
    {
        if (m_tutorialIsRunning)
            return;

        if(ManagerBase<PlayerManager>.Instance.m_displayRelic > 0)
        {
            StartCoroutine(StartTut_CheckLearnFirstRune());
        }
    }

    /// <summary>
    /// Fires either when the merchant spawn flag is already set (by LoadTutorial or an earlier
    /// run), or on a monster death at progress 140 or more outside limbo. Also reached from
    /// GiveMissionReward's Chest case.
    /// </summary>
    private void CheckUnlockFirstChest()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<StageManager>.Instance.m_merchantFeySpawnTime || (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.MonsterDied && ManagerBase<PlayerManager>.Instance.m_progress >= 140 && !ManagerBase<PlayerManager>.Instance.TrapInLimbo))
        {
            StartCoroutine(StartTut_CheckUnlockFirstChest());
        }
    }

    /// <summary>
    /// Starts once at least one orb is owned.
    /// </summary>
    private void CheckUnlockFirstLightStone()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<OrbManager>.Instance.m_ownedOrbList.Count > 0)
        {
            StartCoroutine(StartTut_CheckUnlockFirstLightStone());
        }
    }

    private void CheckLearnAboutBluePhoenix() { }

    /// <summary>
    /// Uses the FairyArcher staff. Level above 1 means it has already been levelled, so the flag is
    /// set and saved with no sequence. Otherwise more than one copy starts the guided level-up.
    /// </summary>
    private void CheckUnlockFirstStaff()
    {
        if (m_tutorialIsRunning)
            return;

        Staff staff = ManagerBase<StaffManager>.Instance.GetStaff((int)STAFF_TYPE.FairyArcher);
        if (staff.m_level > 1)
        {
            m_unlockFirstStaff = true;
            SaveSystem.SaveGame();
        }
        else if (staff.m_staffCount > 1)
        {
            StartCoroutine(StartTut_CheckUnlockFirstStaff());
        }
    }

    /// <summary>
    /// Any existing artifact link starts the connection hint.
    /// </summary>
    private void CheckFirstRuneConnection()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<ArtifactManager>.Instance.IsAnyLinkExisted())
        {
            StartCoroutine(StartTut_CheckFirstRuneConnection());
        }
    }

    /// <summary>
    /// Fires once Stage reaches the prestige requirement from FormulaSettings.
    /// </summary>
    private void CheckFirstLightUpReady()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<PlayerManager>.Instance.Stage >= FormulaSettings.Instance.m_gameVars.m_prestigeLevelRequirement)
        {
            StartCoroutine(StartTut_CheckFirstLightUpReady());
        }
    }

    /// <summary>
    /// Only while a prestige is in progress; reached through CheckPrestige, which skips the pop-up
    /// gate.
    /// </summary>
    private void CheckFirstLightUpBuffs()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<PrestigeManager>.Instance.isPrestiging)
        {
            StartCoroutine(StartTut_CheckFirstLightUpBuffs());
        }
    }

    /// <summary>
    /// Needs no prestige in progress and either enough progress for the daily dungeon requirement
    /// or any past prestige.
    /// </summary>
    private void CheckIntroduceDailyDungeon()
    {
        if (m_tutorialIsRunning)
            return;

        if (!ManagerBase<PrestigeManager>.Instance.isPrestiging)
        {
            if (ManagerBase<PlayerManager>.Instance.m_progress >= FormulaSettings.Instance.m_gameVars.m_dailyDungeonProgressRequirement
                || ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0)
            {
                StartCoroutine(StartTut_CheckIntroduceDailyDungeon());
            }
        }
    }

    /// <summary>
    /// Fires when DailyMonsterManager reports the daily monster is reached.
    /// </summary>
    private void CheckIntroduceDailyMonster()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<DailyMonsterManager>.Instance.IsDailyMonsterReached())
        {
            StartCoroutine(StartTut_IntroduceDailyMonster());
        }
    }

    /// <summary>
    /// Stage 35 or more; also reached from GiveMissionReward's StardustLantern case.
    /// </summary>
    private void CheckStardustLanternIntro()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<PlayerManager>.Instance.Stage >= 35)
        {
            StartCoroutine(StartTut_StardustLanternIntro());
        }
    }

    /// <summary>
    /// Owning any pet skin starts the pet intro.
    /// </summary>
    private void CheckIntroducePet()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<PetManager>.Instance.m_ownedSkinList.Count > 0)
        {
            StartCoroutine(StartTut_IntroducePet());
        }
    }

    /// <summary>
    /// A pet skin plus either a prestige or Stage 30 starts the tapper fairy intro. The pet intro
    /// is marked done first so it does not follow.
    /// </summary>
    private void CheckIntroduceTapperFairy()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<PetManager>.Instance.m_ownedSkinList.Count > 0)
        {
            if (ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0 || ManagerBase<PlayerManager>.Instance.Stage >= 30)
            {
                if(!m_introducePet)
                {
                    m_introducePet = true;
                }
                StartCoroutine(StartTut_IntroduceTapperFairy());
            }
        }
    }

    /// <summary>
    /// Needs the tapper fairy intro done, the tapper fairy perk's power-up inactive, and neither
    /// prestige button pressed in the prestige detail UI.
    /// </summary>
    private void CheckFirstLightEnergy()
    {
        if (m_tutorialIsRunning)
            return;

        if(m_introduceTapperFairy && !ManagerBase<AbilityManager>.Instance.m_tapperFairyPerk.m_powerUp.IsActivate &&
            !ManagerBase<StageManagerUI>.Instance.m_prestigeDetailUI.m_onClickPrestigeBtn &&
            !ManagerBase<StageManagerUI>.Instance.m_prestigeDetailUI.m_onClickSuperPrestigeBtn)
        {
            StartCoroutine(StartTut_FirstLightEnergy());
        }
    }

    /// <summary>
    /// Only after every avatar mission is finished. If the missing dress can be shown the sequence
    /// runs; otherwise the flag is set and saved so the check stops.
    /// </summary>
    private void CheckShownMissingDress()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<AvatarMissionManager>.Instance.FinishedAllMissions)
        {
            if(ManagerBase<AvatarMissionManager>.Instance.CanShowMissingDress)
            {
                StartCoroutine(StartTut_CheckShownMissingDress());
            }
            else
            {
                Debug.Log("Force complete show missing dress");
                m_shownMissingDress = true;
                SaveSystem.SaveGame();
            }
        }
    }

    /// <summary>
    /// Fires on the cottage spawn flag, or on a monster death at progress 90 or more outside limbo.
    /// </summary>
    private void CheckCottageFound()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<StageManager>.Instance.m_cottageSpawnTime || (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.MonsterDied && ManagerBase<PlayerManager>.Instance.m_progress >= 90 && !ManagerBase<PlayerManager>.Instance.TrapInLimbo))
        {
            StartCoroutine(StartTut_CheckCottageFound());
        }
    }

    /// <summary>
    /// Same pattern as the cottage check with the turtle spawn flag and progress 190.
    /// </summary>
    private void CheckTurtieEatenByErebus()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<StageManager>.Instance.m_turtieSpawnTime || (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.MonsterDied && ManagerBase<PlayerManager>.Instance.m_progress >= 190 && !ManagerBase<PlayerManager>.Instance.TrapInLimbo))
        {
            StartCoroutine(StartTut_TurtieEatenByErebus());
        }
    }

    /// <summary>
    /// Same pattern with the Erebus-turtle spawn flag and progress 290.
    /// </summary>
    private void CheckSaveTurtie()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<StageManager>.Instance.m_erebusTurtieSpawnTime || (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.MonsterDied && ManagerBase<PlayerManager>.Instance.m_progress >= 290 && !ManagerBase<PlayerManager>.Instance.TrapInLimbo))
        {
            StartCoroutine(StartTut_SaveTurtie());
        }
    }

    /// <summary>
    /// Same pattern with the tower flag and progress 490; the progress path also needs the daily
    /// monster intro.
    /// </summary>
    private void CheckIntroTowerOfLight()
    {
        if (m_tutorialIsRunning)
            return;

        if (ManagerBase<StageManager>.Instance.m_towerOfLightTime || (m_introduceDailyMonster && ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.MonsterDied
            && ManagerBase<PlayerManager>.Instance.m_progress >= 490 && !ManagerBase<PlayerManager>.Instance.TrapInLimbo))
        {
            StartCoroutine(StartTut_IntroTowerOfLight());
        }
    }

    /// <summary>
    /// Needs no prestige, a monster that has just died, Stage 54 or more, and a boss as the current
    /// monster.
    /// </summary>
    private void CheckIntroGuildLightSeed()
    {
        if(m_tutorialIsRunning)
            return;

        if(ManagerBase<PlayerManager>.Instance.m_prestigeLevel == 0 && ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.MonsterDied
            && ManagerBase<PlayerManager>.Instance.Stage >= 54 && ManagerBase<MonsterManager>.Instance.CurrentMonster.IsBoss)
        {
            StartCoroutine(StartTut_IntroGuildLightSeed());
        }
    }

    /// <summary>
    /// Any prestige starts the guild unlock intro.
    /// </summary>
    private void CheckIntroGuildFirstTime(){
        if(m_tutorialIsRunning)
            return;

        if (ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0)
        {
            StartCoroutine(StartTut_IntroGuildFirstTime());
        }
    }

    /// <summary>
    /// No condition beyond the lock; the caller tests the flag.
    /// </summary>
    private void CheckIntroJoinGuild()
    {
        if (m_tutorialIsRunning)
            return;

        StartCoroutine(StartTut_IntroJoinGuild());
    }

    /// <summary>
    /// Reaching the own-guild step without the search intro marks that intro as done before the
    /// sequence starts.
    /// </summary>
    private void CheckIntroOwnGuild()
    {
        if (m_tutorialIsRunning)
            return;

        if (!m_introJoinGuild)
        {
            m_introJoinGuild = true;   //set to true if didnt tutorial when joining a guild
        }

        StartCoroutine(StartTut_IntroOwnGuild());
    }

    /// <summary>
    /// Called only once the boss attack intro is done.
    /// </summary>
    private void CheckIntroGuildLightSeedPool()
    {
        if (m_tutorialIsRunning)
            return;

        StartCoroutine(StartTut_IntroGuildLightSeedPool());
    }

    /// <summary>
    /// Called only once the light seed pool intro is done.
    /// </summary>
    private void CheckIntroGuildAffection()
    {
        if (m_tutorialIsRunning)
            return;

        StartCoroutine(StartTut_IntroGuildAffection());
    }

    /// <summary>
    /// Token hunt phase 1 needs the event to allow tutorials and Stage 25 or more.
    /// </summary>
    private void CheckIntroTokenHuntPhase1()
    {
        if (m_tutorialIsRunning) {
            return;
        }

        if (ManagerBase<LiveOpsTokenHunt>.Instance.CanTutorial && ManagerBase<PlayerManager>.Instance.Stage >= 25) {
            StartCoroutine(StartTut_IntroTokenHuntPhase1());
        }
    }

    /// <summary>
    /// Needs phase 1 done, the event tutorial allowed and no login pending.
    /// </summary>
    private void CheckSpawningTheBulby() {
        if(m_tutorialIsRunning) {
            return;
        }

        if(m_introTokenHuntPhase1 && ManagerBase<LiveOpsTokenHunt>.Instance.CanTutorial && !ManagerBase<LiveOpsTokenHunt>.Instance.NeedsLogin) {
            StartCoroutine(StartTut_SpawningTheBulby());
        }
    }

    /// <summary>
    /// Needs the Bulby spawn step done plus the same event conditions.
    /// </summary>
    private void CheckIntroBulbySpawn() {
        if(m_tutorialIsRunning) {
            return;
        }

        if(m_spawningTheBulby && ManagerBase<LiveOpsTokenHunt>.Instance.CanTutorial && !ManagerBase<LiveOpsTokenHunt>.Instance.NeedsLogin) {
            StartCoroutine(StartTut_IntroBulbySpawn());
        }
    }

    /// <summary>
    /// Needs the Bulby intro done plus the same event conditions.
    /// </summary>
    private void CheckIntroTokenHuntRanking() {
        if(m_tutorialIsRunning) {
            return;
        }

        if(m_introBulbySpawn && ManagerBase<LiveOpsTokenHunt>.Instance.CanTutorial && !ManagerBase<LiveOpsTokenHunt>.Instance.NeedsLogin) {
            StartCoroutine(StartTut_IntroTokenHuntRanking());
        }
    }

    #endregion

    #region PREFIX
    /// <summary>
    /// Opening sequence. After a 1.5 second pause under the blocker it plays dialogue, unlocks the
    /// first fairy and runs tap-to-attack practice. It ends by setting the first prefix flag and
    /// step MeetFirstUmbra, making sure a monster exists, saving and running CheckAllTutorial.
    /// </summary>
    private IEnumerator StartTutPrefix_FirstFairy()
    {
        m_tutorialIsRunning = true;
        m_prefixTutBlocker.SetActive(true);

        yield return new WaitForSeconds(1.5f);

        m_prefixTutBlocker.SetActive(false);

        string prompt = Language.Get("tutorial_prefix_firstfairy1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));

        //response
        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_firstfairy2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_firstfairy3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        //"introduce fairy, show tap button"
        ManagerBase<PlayerManager>.Instance.UnlockFairy(CREATURE_TYPE.TypeA);

        prompt = Language.Get("tutorial_prefix_firstfairy4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_firstfairy5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_firstfairy6", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_firstfairy7", "Tutorial");
        // Last line uses clickArrow and enableBlocker both false, because the next input is a tap
        // on the stage collider, not on the pop-up.
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower), false, false);

        //show lock
        ManagerBase<StageManagerUI>.Instance.m_menuUI.m_playerCreatureUI.CheckLockState();
        // Starts the tap indicator's count, which later code reads through NumTap.
        m_tapIndicator.InitTap();

        var colliderUIItem = ManagerBase<StageManager>.Instance.m_tapCollider.GetComponent<tk2dUIItem>();
        // Each tap on the stage collider deals a tap attack and advances the stage by 0.5. The
        // loop ends on the first tap after which m_tutTapDistanceTravel is negative.
        while (true)
        {
            yield return new WaitForClick(colliderUIItem);
            ManagerBase<CreatureManager>.Instance.TapAttack();
            ManagerBase<StageManager>.Instance.AnimateProgressForwardPerTap(0.5f);

            if(ManagerBase<StageManager>.Instance.m_tutTapDistanceTravel < 0)
            {
                break;
            }
        }

        // The tap indicator is closed only if at least five taps were counted; otherwise it stays
        // up.
        if(m_tapIndicator.NumTap >= 5)
        {
            m_tapIndicator.Close();
        }

        m_tutorialPopUp.Close();

        m_tutorialIsRunning = false;
        m_prefixRedFairyIntro = true;

        // StartTutPrefix_FirstUmbra reads CurrentMonster right away, so one is spawned here if
        // missing.
        if(ManagerBase<MonsterManager>.Instance.CurrentMonster == null)
        {
            ManagerBase<StageManager>.Instance.InitSpawnMonster();
        }

        m_currStep = TUTORIAL_PREFIX_STEP.MeetFirstUmbra;

        SaveSystem.SaveGame();

        ManagerBase<AnalyticsManager>.Instance.TrackProgress(1);
        ManagerBase<StageManagerUI>.Instance.DisplaySettingsButton(true);

        CheckAllTutorial();
    }

    /// <summary>
    /// Shows the HP, stage and currency HUD, explains the first enemy, then lets the player fight
    /// it with the tap indicator. Progress after the death is held so the currency line can be
    /// shown before the stage moves on.
    /// </summary>
    private IEnumerator StartTutPrefix_FirstUmbra()
    {
        m_tutorialIsRunning = true;
        m_prefixTutBlocker.gameObject.SetActive(true);

        //show currency, enemy hp and stage indicator;
        ManagerBase<StageManagerUI>.Instance.m_enemyHpUI.Hide(false);
        ManagerBase<StageManagerUI>.Instance.m_stageIndicatorUI.Hide(false);
        ManagerBase<StageManagerUI>.Instance.m_currencyUI.Hide(false);

        string prompt = Language.Get("tutorial_prefix_firstumbra1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));

        //response
        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_firstumbra2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_firstumbra3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        //play until first umbra is found
        m_tapIndicator.InitTap();
        m_prefixTutBlocker.SetActive(false);
        // Held until the currency line is clicked and released below.
        ManagerBase<MonsterManager>.Instance.m_delayProgressForwardAfterDeath = true;

        // Cast to Monster to read m_currHp, which is polled each frame until it reaches zero; the
        // indicator closes as soon as five taps are counted.
        var currMonster = (Monster)ManagerBase<MonsterManager>.Instance.CurrentMonster;
        while (currMonster.m_currHp > BigNumber.ZERO) {
            if (m_tapIndicator.NumTap >= 5) {
                m_tapIndicator.Close();
            }
            yield return null;
        }

        if (m_tapIndicator.NumTap >= 5) {
            m_tapIndicator.Close();
        }

        prompt = Language.Get("tutorial_prefix_firstumbra4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));

        var tp = GetPointer();
        tp.Point(ManagerBase<StageManagerUI>.Instance.m_currencyUI.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        tp.Deactivate();
        m_tutorialPopUp.Close();

        ManagerBase<MonsterManager>.Instance.m_delayProgressForwardAfterDeath = false;
        m_prefixTutBlocker.gameObject.SetActive(false);

        // The lock and flag are released before the wait for Idle, so other checks can start a
        // sequence while this coroutine still waits. It ends with a save and no CheckAllTutorial.
        m_tutorialIsRunning = false;
        m_prefixFirstUmbraIntro = true;

        while (true)
        {
            if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Idle)
                break;

            yield return null;
        }

        SaveSystem.SaveGame();
    }

    //make the first click to upgrade fairy when you have enough money to do so
    private IEnumerator StartTutPrefix_FirstFairyUpgrade()
    {
        // Reveals the menu, quick slots and skill tabs, opens the creature tab if needed and
        // guides one upgrade click. After the flag is saved and CheckAllTutorial runs, the
        // coroutine still waits for three taps, so a sequence started by that check can run while
        // this tap hint is up.
        m_tutorialIsRunning = true;

        string prompt = string.Empty;

        //show main UI - menu, status, skill tabs;
        ManagerBase<StageManagerUI>.Instance.m_menuUI.Hide(false, false);
        ManagerBase<StageManagerUI>.Instance.m_staffQuickSlotUI.Hide(false, false);
        ManagerBase<StageManagerUI>.Instance.m_skillTabUI.Hide(false, false);

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;

        yield return new WaitForSeconds(0.75f);

        // Guides the tab click only when the creature tab is not already the open, selected one.
        if (menuUI.m_selectedTab != MENU_TYPE.Creature || !menuUI.m_isOpen)
        {
            prompt = Language.Get("tutorial_prefix_firstumbra5", "Tutorial");
            DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

            yield return StartCoroutine(menuUI.TabClickPlayerCreature());         
        }

        PlayerCreatureUI creatureUI = menuUI.m_playerCreatureUI;
        prompt = Language.Get("tutorial_prefix_firstumbra6", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

        yield return StartCoroutine(creatureUI.ClickPlayerCreatureUpgradeTutorial());

        prompt = Language.Get("tutorial_prefix_firstumbra7", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        m_tutorialIsRunning = false;
        m_prefixFirstFairyUpgrade = true;

        SaveSystem.SaveGame();

        CheckAllTutorial();

        // Restarts the tap count so the three-tap wait starts from zero.
        m_tapIndicator.InitTap();
        
        //click 3 times before go next
        while(m_tapIndicator.NumTap < 3) 
        {
            yield return null;
        }

        m_tapIndicator.Close();
    }

    /// <summary>
    /// Boss intro. It freezes the boss timer, hides the boss button and asks for the player's name,
    /// then holds the boss's death for one final line. After that it plays comic 2, opens the
    /// quest-map-found pop-up and sets the boss flag and step AwakenFairy. It does not call
    /// CheckAllTutorial.
    /// </summary>
    private IEnumerator StartTutPrefix_FirstBossIntro()
    {
        m_tutorialIsRunning = true;
        ManagerBase<StageManager>.Instance.FreezeBossTimer();
        ManagerBase<StageManagerUI>.Instance.DisplayBossButton(false);

        string prompt = Language.Get("tutorial_prefix_firstumbra8", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.UmbraBoss, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_firstumbra9", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        ManagerBase<StageManagerUI>.Instance.DisplayNameUI();
        // Waits for name entry; the next two lines format m_name into their text.
        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.WaitClickOnNameInput());

        prompt = string.Format(Language.Get("tutorial_prefix_firstumbra10", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = string.Format(Language.Get("tutorial_prefix_firstumbra11", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        // The tutorial boss request is turned off and the boss's death is held while the loop
        // waits for its HP to reach zero.
        ManagerBase<MonsterManager>.Instance.m_spawnTutorialBoss = false;
        ManagerBase<MonsterManager>.Instance.m_delayMonsterDeath = true;
        while (ManagerBase<MonsterManager>.Instance.CurrentMonster.m_currHp > BigNumber.ZERO)
        {
            yield return null;
        }          

        prompt = string.Format(Language.Get("tutorial_prefix_firstumbra12", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.UmbraBoss, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        ManagerBase<MonsterManager>.Instance.m_delayMonsterDeath = false;
        // Death released; progress stays held until the comic and the last two lines are done.
        ManagerBase<MonsterManager>.Instance.m_delayProgressForwardAfterDeath = true;

        m_tutorialPopUp.Close();

        //comic
        bool comicDone = false;
        // The callback flips a local flag that the loop polls each frame. Every comic in this
        // class uses the same pattern, then unlocks the comic afterwards.
        ManagerBase<ComicManager>.Instance.SpawnComic(COMIC_TYPE.Comic2, () => { comicDone = true; });
        while (!comicDone)
        {
            yield return null;
        }

        ManagerBase<ComicManager>.Instance.UnlockComic(COMIC_TYPE.Comic2);

        prompt = Language.Get("tutorial_prefix_firstumbra13", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_firstumbra14", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        ManagerBase<MonsterManager>.Instance.m_delayProgressForwardAfterDeath = false;

        m_tutorialPopUp.Close();
        ManagerBase<StageManagerUI>.Instance.DisplayQuestStartPopUp(
            StageManagerUI.POP_STYLE.Stack,
            QuestStartPopUp.OPEN_TYPE.QuestMapFound
        );

        m_tutorialIsRunning = false;

        m_prefixFirstBossIntro = true;
        m_currStep = TUTORIAL_PREFIX_STEP.AwakenFairy;

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Guides the awaken click, then grants gold worth the next two upgrades and points at the
    /// upgrade button. It sets the flag and step LumiCatch.
    /// </summary>
    private IEnumerator StartTutPrefix_AwakenFairy()
    {
        m_tutorialIsRunning = true;

        string prompt = Language.Get("tutorial_prefix_awakenFairy1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_awakenFairy2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_awakenFairy3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;
        if (menuUI.m_selectedTab != MENU_TYPE.Creature || !menuUI.m_isOpen)
        {
            yield return StartCoroutine(menuUI.TabClickPlayerCreature());
        }

        PlayerCreatureUI playerCreatureUI = menuUI.m_playerCreatureUI;

        yield return StartCoroutine(playerCreatureUI.ClickAwakenTutorial());

        prompt = Language.Get("tutorial_prefix_awakenFairy4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_awakenFairy6", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_awakenFairy7", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        var tp = GetPointer();
        tp.Point(playerCreatureUI.m_upgradeButton.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        //give some money
        BigNumber gold = 0;
        // Sum of upgrade costs for the two levels after the current one. At creature level 5 it is
        // cost(6) + cost(7).
        for (int i = 0; i < 2; i++)
        {
            gold += CalculationSystem.CalculatePlayerCreatureUpgradeCost(ManagerBase<CreatureManager>.Instance.GetCreatureLevel() + i + 1);
        }
        ManagerBase<PlayerManager>.Instance.AddGold(gold);

        Vector3 position = ManagerBase<PlayerManager>.Instance.m_playerFairyList[0].transform.position;
        // Five to nine coin particles (the int Random.Range excludes its upper bound) fly from the
        // first fairy to the currency icon.
        ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(gold, UnityEngine.Random.Range(5, 10), position, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);

        tp.Deactivate();
        m_tutorialPopUp.Close();

        m_tutorialIsRunning = false;
        m_prefixAwakenFairy = true;

        m_currStep = TUTORIAL_PREFIX_STEP.LumiCatch;

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Turns on the capture state and waits with the blocker until the stage is Idle, then plays
    /// three lines. It sets m_prefixLumiCatch but no new step, so m_currStep stays LumiCatch from
    /// the awaken sequence.
    /// </summary>
    private IEnumerator StartTutPrefix_LumiCatch()
    {
        m_tutorialIsRunning = true;
        ManagerBase<StageManager>.Instance.m_capturingLumiTime = true;
        m_prefixTutBlocker.SetActive(true);

        while (true)
        {
            if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Idle)
                break;

            yield return null;
        }

        m_prefixTutBlocker.SetActive(false);

        string prompt = Language.Get("tutorial_prefix_lumicatch1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_lumicatch2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_lumicatch3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        m_tutorialIsRunning = false;
        m_prefixLumiCatch = true;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Last opening sequence. It animates the corrupted Lumi back and off screen, records the
    /// capture, respawns monsters, guides buying and levelling the first spirit and plays comic 3.
    /// It then completes the current quest, starts mission 1 and marks the opening finished.
    /// </summary>
    private IEnumerator StartTutPrefix_LumiEnd()
    {
        m_tutorialIsRunning = true;
        m_prefixTutBlocker.gameObject.SetActive(true);

        // The Lumi animation finishes, then a one-second pause, before the blocker is lifted.
        yield return StartCoroutine(ManagerBase<MonsterManager>.Instance.CorrupterLumi.AnimationToNormalState());
        yield return new WaitForSeconds(1f);

        m_prefixTutBlocker.SetActive(false);

        string prompt = Language.Get("tutorial_prefix_lumicatch4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_lumicatch5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        m_prefixTutBlocker.gameObject.SetActive(true);

        //move to capture scene
        yield return StartCoroutine(ManagerBase<MonsterManager>.Instance.CorrupterLumi.MoveToTheOtherSide());

        // The capture is recorded before monsters respawn after the 1.2 second pause.
        ManagerBase<StageManager>.Instance.LumiCaptured();

        yield return new WaitForSeconds(1.2f);

        //spawn monster and animate in
        ManagerBase<StageManager>.Instance.InitSpawnMonster();

        m_prefixTutBlocker.SetActive(false);

        // The guided tab click is skipped when the auto-creature tab is already open and selected.
        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;
        if (menuUI.m_selectedTab != MENU_TYPE.AutoCreature || !menuUI.m_isOpen)
        {
            prompt = Language.Get("tutorial_prefix_lumicatch6", "Tutorial");
            DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);
            yield return StartCoroutine(menuUI.TabClickAutoCreature());
        }

        prompt = Language.Get("tutorial_prefix_lumicatch7", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

        AutoCreatureUI autoCreatureUI = menuUI.m_autoCreatureUI;
        yield return StartCoroutine(autoCreatureUI.ClickPurchaseFirstSpirit());

        prompt = Language.Get("tutorial_prefix_lumicatch8", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_prefix_lumicatch9", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return StartCoroutine(autoCreatureUI.HintLevelUpFirstSpirit());

        prompt = Language.Get("tutorial_prefix_lumicatch10", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        bool comicDone = false;
        ManagerBase<ComicManager>.Instance.SpawnComic(COMIC_TYPE.Comic3, () => { comicDone = true; });

        while (!comicDone)
        {
            yield return null;
        }

        ManagerBase<ComicManager>.Instance.UnlockComic(COMIC_TYPE.Comic3);

        prompt = Language.Get("tutorial_prefix_lumicatch11", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        prompt = Language.Get("tutorial_prefix_lumicatch12", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        // The quest is completed while the lock is still held, so its start pop-up is stacked
        // before the opening flags change.
        CompleteQuest();

        m_tutorialIsRunning = false;
        m_prefixLumiEnd = true;

        m_currStep = TUTORIAL_PREFIX_STEP.EndOfPrefixTutorial;
        // Mission 1 starts here. Its handlers are attached and it completes at once if its goal is
        // already met.
        CreateNewMission(1);

        ManagerBase<StageManager>.Instance.EndOfPrefixTutorial();

        SaveSystem.SaveGame(true);

        //the reason to call this here is coz the first player mission, learn aura, needs to pop up first before doing the rest of the tut;
        CheckAllTutorial();
    }
    #endregion

    #region CHECK FOR CONTINUING TUTORIAL
    /// <summary>
    /// Opens the menu and creature tab directly, without guided clicks. It levels the creature to
    /// 10 first if needed, then guides learning an aura through the aura detail UI.
    /// </summary>
    private IEnumerator StartTut_CheckLearningAuraFirstTime()
    {
        m_tutorialIsRunning = true;

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;
        PlayerCreatureUI creatureUI = menuUI.m_playerCreatureUI;

        string prompt = string.Empty;
        // Direct calls here, unlike the guided TabClick coroutines used by the prefix sequences.
        if (!menuUI.m_isOpen)
        {
            menuUI.OnClickArrow();
        }

        if (menuUI.m_selectedTab != MENU_TYPE.Creature)
        {
            menuUI.OnClickCreatureTab();
        }

        prompt = Language.Get("tutorial_learnaura1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

        // Below level 10 the player is first guided through levelling; at 10 or more it goes
        // straight to the learn click.
        if (ManagerBase<CreatureManager>.Instance.GetCreatureLevel() < 10)
        {
            yield return StartCoroutine(creatureUI.ClickToLevelUpToLearnFirstAura());
        }

        yield return StartCoroutine(creatureUI.ClickLearnAuraTutorial());

        prompt = Language.Get("tutorial_learnaura2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top), false);

        AuraDetailUI auraDetailUI = ManagerBase<StageManagerUI>.Instance.m_auraDetailUI;

        yield return StartCoroutine(auraDetailUI.ClickLearnAura());

        m_tutorialPopUp.Close();
        m_learnAuraFirstTime = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Three lines for a failed boss timer, the last one while the boss button is hinted.
    /// </summary>
    private IEnumerator StartTut_CheckFailToKillBossInTime()
    {
        m_tutorialIsRunning = true;

        string prompt = Language.Get("tutorial_failtokillboss1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_failtokillboss2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_failtokillboss3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm));

        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.HintAtBossButton());

        m_tutorialPopUp.Close();
        m_failToKillBossInTime = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Opens the ability tab by a guided click if needed, guides the first upgrade, then toggles
    /// the menu with OnClickArrow and hints at the first power-up.
    /// </summary>
    private IEnumerator StartTut_CheckLearnFirstMagicSkill()
    {
        m_tutorialIsRunning = true;

        string prompt = string.Empty;

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;

        if(menuUI.m_selectedTab != MENU_TYPE.Ability || !menuUI.m_isOpen)
        {
            prompt = Language.Get("tutorial_firstmagic1", "Tutorial");
            DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

            yield return StartCoroutine(menuUI.TabClickAbility());
        }

        AbilityUI abilityUI = menuUI.m_abilityUI;
        prompt = Language.Get("tutorial_firstmagic2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

        yield return StartCoroutine(abilityUI.ClickFirstUpgradeButton());

        prompt = Language.Get("tutorial_firstmagic3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        //prompt to the main magic skill
        menuUI.OnClickArrow();
        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.HintAtFirstPowerUp());
        prompt = Language.Get("tutorial_firstmagic4", "Tutorial");

        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        m_learnFirstMagicSkill = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Opens the menu and ability tab directly, then points at the talent button of the power-up
    /// chosen by CheckPromptFirstTalent.
    /// </summary>
    private IEnumerator StartTut_CheckPromptFirstTalent(PowerUp powerUp)
    {
        m_tutorialIsRunning = true;
        string prompt = Language.Get("tutorial_firsttalent1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;

        if (!menuUI.m_isOpen)
        {
            menuUI.OnClickArrow();
        }

        if (menuUI.m_selectedTab != MENU_TYPE.Ability)
        {
            menuUI.OnClickAbilityTab();
        }

        AbilityUI abilityUI = menuUI.m_abilityUI;
        yield return StartCoroutine(abilityUI.PromptTalentButton(powerUp));

        m_tutorialPopUp.Close();
        m_promptFirstTalent = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Single explanatory exchange; no UI is driven.
    /// </summary>
    private IEnumerator StartTut_CheckLearnFirstTalent()
    {
        m_tutorialIsRunning = true;
        string prompt = Language.Get("tutorial_firstlearntalent1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        m_learnFirstTalent = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();

    }

    /// <summary>
    /// Two lines; no UI is driven.
    /// </summary>
    private IEnumerator StartTut_CheckLearnAboutPhoenix()
    {
        m_tutorialIsRunning = true;
        string prompt = Language.Get("tutorial_learnphoenix1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_learnphoenix2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        m_learnAboutPhoenix = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Unlike the other sequences, it waits for the lock to clear instead of assuming it is free.
    /// It makes the first perk item free, guides opening the chest tab and buying stardust rain
    /// behind the blocker, then restores the price.
    /// </summary>
    private IEnumerator StartTut_CheckIntroToFirstPerk()
    {
        while (m_tutorialIsRunning)
        {
            yield return null;
        }

        m_tutorialIsRunning = true;

        PerkItem perkItem = ManagerBase<AbilityManager>.Instance.m_perkItems[0];
        int previousPrice = perkItem.Price;
        // Price is read first so it can be put back after the guided purchase, which costs nothing
        // while it is 0.
        perkItem.m_price = 0;

        string prompt = string.Format(Language.Get("tutorial_introfirstperk2", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.MerchantFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        ShopUI shopUI = ManagerBase<StageManagerUI>.Instance.m_shopUI;
        if (shopUI.m_currMenuType != ShopUI.TAB_TYPE.Chest)
        {
            shopUI.OnClickChestTab();
        }

        prompt = Language.Get("tutorial_introfirstperk3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.MerchantFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm), false);

        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.ClickShopButton());

        prompt = Language.Get("tutorial_introfirstperk4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.MerchantFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_introfirstperk5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.MerchantFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top), false);

        yield return StartCoroutine(shopUI.ClickStardustRainButton());

        m_tutorialPopUp.Close();

        m_prefixTutBlocker.SetActive(true);
        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.m_perkShopPopUp.ClickPurchaseStardustRain());
        m_prefixTutBlocker.SetActive(false);

        perkItem.m_price = previousPrice;
        m_introToFirstPerk = true;
        m_tutorialIsRunning = false;

        // Saving and rechecking wait until the end of the frame.
        yield return new WaitForEndOfFrame();

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Places a relic in the current boss, freezes its timer and hides the boss button, then waits
    /// for the boss to die and grants one relic with a prompt. m_learnFirstRune is left to
    /// CheckRelic, which the added relic can then satisfy.
    /// </summary>
    private IEnumerator StartTut_CheckIntroFirstRune()
    {
        m_tutorialIsRunning = true;

        // Done before the dialogue, so the relic is already inside the boss that the player
        // fights.
        ManagerBase<MonsterManager>.Instance.SetRelicInsideMonster();
        ManagerBase<StageManager>.Instance.FreezeBossTimer();

        ManagerBase<StageManagerUI>.Instance.DisplayBossButton(false);

        string prompt = Language.Get("tutorial_introfirstrune", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        while (ManagerBase<MonsterManager>.Instance.CurrentMonster.m_currHp > BigNumber.ZERO)
        {
            yield return null;
        }

        ManagerBase<PlayerManager>.Instance.AddRelic(1);
        ManagerBase<StageManagerUI>.Instance.SpawnRelicPrompt(1);

        m_tutorialIsRunning = false;
        m_introFirstRune = true;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Opens the menu on the mutation tab directly, hints at the relic panel and guides a relic
    /// purchase, waits for the discover animation, then hints at the constellation.
    /// </summary>
    private IEnumerator StartTut_CheckLearnFirstRune()
    {
        m_tutorialIsRunning = true;

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;
        ArtifactUI artifactUI = menuUI.m_artifactUI;

        if (!menuUI.m_isOpen)
        {
            menuUI.OnClickArrow();
        }

        if (menuUI.m_selectedTab != MENU_TYPE.Mutation)
        {
            menuUI.OnClickMutationTab();
        }

        string prompt = Language.Get("tutorial_firstrune1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return StartCoroutine(artifactUI.HintAtRelicPanel());

        prompt = Language.Get("tutorial_firstrune2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_firstrune3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_firstrune4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

        yield return StartCoroutine(artifactUI.ClickBuyRelicButton());
        // Set as soon as the buy click completes, before the discover animation and the later
        // hints.
        m_learnFirstRune = true;

        m_tutorialPopUp.Close();

        ArtifactDiscoverUI artifactDiscoverUI = ManagerBase<StageManagerUI>.Instance.m_discoverArtifactUI;
        yield return StartCoroutine(artifactDiscoverUI.WaitForDiscoverAnimationToFinish());

        //hide the first time prompt once finished discovering
        menuUI.m_artifactUI.DisplayFirstTimePrompt(false);

        prompt = Language.Get("tutorial_firstrune5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_firstrune6", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return StartCoroutine(artifactUI.HintAtConstellation());

        m_tutorialPopUp.Close();

        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    //and hint to spawn orb
    private IEnumerator StartTut_CheckUnlockFirstChest()
    {
        // Merchant event. It forces the merchant spawn flag, pauses hive spawns, waits for Idle,
        // has the merchant fly to the shop, unlocks the shop and guides a free chest claim. It
        // then continues into the charge bar and orb hints, plays comic 5, completes the quest and
        // queues the diamond angel offer.
        m_tutorialIsRunning = true;

        ManagerBase<StageManager>.Instance.m_merchantFeySpawnTime = true;
        m_prefixTutBlocker.SetActive(true);
        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(true);
        
        while(true)
        {
            if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Idle)
            {
                break;
            }

            yield return null;
        }       

        string prompt = Language.Get("tutorial_unlockfirstchest1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = string.Format(Language.Get("tutorial_unlockfirstchest2", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.MerchantFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        //fey flies to the shop
        yield return StartCoroutine(ManagerBase<MonsterManager>.Instance.m_merchantFey.FlyToShop());

        // The shop button is shown and the shop unlocked before the guided click on it.
        ManagerBase<StageManagerUI>.Instance.DisplayShopButtonUI(true, true);  
        ManagerBase<StageManager>.Instance.ShopUnlocked();   

        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.ClickShopButton());
 
        m_prefixTutBlocker.SetActive(false);

        //hint at first free chest button
        prompt = Language.Get("tutorial_unlockfirstchest3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.MerchantFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower), false);

        ChestShopUI chestShopUI = ManagerBase<StageManagerUI>.Instance.m_shopUI.m_chestShopUI;
        yield return StartCoroutine(chestShopUI.HintAtFreeChestButton());

        m_tutorialPopUp.Close();

        //click claim button so that it doesnt auto click if other uis popup before the player clicks
        SaveSystem.IsSaveEnabled = false;
        m_prefixTutBlocker.gameObject.SetActive(true);
        ChestPopUp chestPopUp = ManagerBase<StageManagerUI>.Instance.m_chestPopUp;
        yield return StartCoroutine(chestPopUp.HintAtClaimButton());
        m_prefixTutBlocker.gameObject.SetActive(false);

        yield return new WaitForEndOfFrame();

        ChestDiscoverUI chestDiscoverPopUp = ManagerBase<StageManagerUI>.Instance.m_chestDiscoverPopUp;
        yield return StartCoroutine(chestDiscoverPopUp.WaitOrbDisplay());

        m_tutorialPopUp.Close();
        // Pop-ups are closed before hive spawns, the merchant flag and monster spawning are
        // restored, and saving is switched back on only after these steps.
        ManagerBase<StageManagerUI>.Instance.CloseAllPopUp();

        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(false);
        ManagerBase<StageManager>.Instance.m_merchantFeySpawnTime = false;
        ManagerBase<StageManager>.Instance.InitSpawnMonster();

        SaveSystem.IsSaveEnabled = true;

        //hint at read light stone button
        prompt = Language.Get("tutorial_unlockfirstlightstone1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        ManagerBase<CreatureManager>.Instance.ActivateChargeBar();

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;
        if (!menuUI.m_isOpen)
        {
            menuUI.OnClickArrow();
        }

        if (menuUI.m_selectedTab != MENU_TYPE.Staff)
        {
            menuUI.OnClickStaffTab();
        }

        var pointer = GetPointer();
        pointer.Point(menuUI.m_chargeIcon.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        pointer.Deactivate();
        prompt = Language.Get("tutorial_unlockfirstlightstone2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        pointer = GetPointer();
        pointer.Point(menuUI.m_chargeBar.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        // Fills the charge to its maximum, so the bar shown next is full.
        ManagerBase<CreatureManager>.Instance.AddChargeCount((int)ManagerBase<CreatureManager>.Instance.m_maxChargeCount);

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        pointer.Deactivate();

        prompt = Language.Get("tutorial_unlockfirstlightstone3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        ButtonBase orbButton = ManagerBase<StageManagerUI>.Instance.m_menuUI.m_staffUI.m_orbDetailButton;
        pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        pointer.Point(orbButton.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        prompt = Language.Get("tutorial_unlockfirstlightstone4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        pointer.Deactivate();

        prompt = Language.Get("tutorial_unlockfirstlightstone5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);
       
        bool comicAnimationDone = false;
        ManagerBase<ComicManager>.Instance.SpawnComic(COMIC_TYPE.Comic5, () => { comicAnimationDone = true; });

        while (!comicAnimationDone)
        {
            yield return null;
        }

        ManagerBase<ComicManager>.Instance.UnlockComic(COMIC_TYPE.Comic5);

        prompt = Language.Get("tutorial_unlockfirstlightstone6", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);
        CompleteQuest();

        m_tutorialPopUp.Close();

        // Runs alongside the rest; the offer button appears on the first frame with no pop-up
        // open, and nothing waits on it.
        StartCoroutine(CheckPopUpClearForDiamondAngelPrompt());

        m_unlockFirstChest = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Polls every frame until all pop-ups are clear, then shows the diamond angel offer button
    /// once and ends.
    /// </summary>
    private IEnumerator CheckPopUpClearForDiamondAngelPrompt()
    {
        //spawn diamond angel offer button once all pop ups are clear
        while (true)
        {
            if (ManagerBase<StageManagerUI>.Instance.IsAllPopUpClear())
            {
                ManagerBase<StageManagerUI>.Instance.DisplayDiamondAngelOfferButton(true, true);
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Charge bar steps like the chest sequence, ending with a hint to the light stone in the staff
    /// UI.
    /// </summary>
    private IEnumerator StartTut_CheckUnlockFirstLightStone()
    {
        m_tutorialIsRunning = true;

        string prompt = Language.Get("tutorial_unlockfirstlightstone1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        ManagerBase<CreatureManager>.Instance.ActivateChargeBar();

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;
        if (!menuUI.m_isOpen)
        {
            menuUI.OnClickArrow();
        }

        if (menuUI.m_selectedTab != MENU_TYPE.Staff)
        {
            menuUI.OnClickStaffTab();
        }

        var pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        pointer.Point(menuUI.m_chargeIcon.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        pointer.Deactivate();
        prompt = Language.Get("tutorial_unlockfirstlightstone2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        pointer.Point(menuUI.m_chargeBar.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        pointer.Deactivate();

        prompt = Language.Get("tutorial_unlockfirstlightstone3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_unlockfirstlightstone4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

        yield return StartCoroutine(menuUI.m_staffUI.HintToTheLightStone());

        m_tutorialPopUp.Close();

        m_unlockFirstLightStone = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Opens the menu and staff tab directly, hints at the staff and its level-up button, then
    /// guides the level-up click in the staff detail UI.
    /// </summary>
    private IEnumerator StartTut_CheckUnlockFirstStaff()
    {
        m_tutorialIsRunning = true;

        //prompt 
        string prompt = Language.Get("tutorial_unlockfirststaff1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;
        if (!menuUI.m_isOpen)
        {
            menuUI.OnClickArrow();
        }

        //show staff ui
        if (menuUI.m_selectedTab != MENU_TYPE.Staff)
        {
            menuUI.OnClickStaffTab();
        }

        StaffUI staffUI = menuUI.m_staffUI;
        yield return StartCoroutine(staffUI.HintToStaff());

        prompt = Language.Get("tutorial_unlockfirststaff2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);
        yield return StartCoroutine(staffUI.HintToLevelUpButton());

        prompt = Language.Get("tutorial_unlockfirststaff3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top), false);

        StaffDetailUI detailUI = ManagerBase<StageManagerUI>.Instance.m_staffDetailUI;
        yield return StartCoroutine(detailUI.ClickOnLevelUp());

        m_tutorialPopUp.Close();
        m_unlockFirstStaff = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        // Ends with CheckStaff instead of CheckAllTutorial; with the flag now set, that call
        // starts nothing.
        CheckStaff(null);
    }

    /// <summary>
    /// Waits for the artifact discover animation, opens the menu and mutation tab by guided clicks
    /// if needed, then hints at a constellation connection.
    /// </summary>
    private IEnumerator StartTut_CheckFirstRuneConnection()
    {
        m_tutorialIsRunning = true;

        ArtifactDiscoverUI discoverUI = ManagerBase<StageManagerUI>.Instance.m_discoverArtifactUI;
        yield return StartCoroutine(discoverUI.WaitForDiscoverAnimationToFinish());

        string prompt = string.Format(Language.Get("tutorial_runeconnection1", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_runeconnection2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top), false);

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;
        if (!menuUI.m_isOpen)
        {
            yield return StartCoroutine(menuUI.MenuOpenTutorial());
        }

        if (menuUI.m_selectedTab != MENU_TYPE.Mutation)
        {
            yield return StartCoroutine(menuUI.TabClickMutation());
        }

        ArtifactUI artifactUI = menuUI.m_artifactUI;
        yield return StartCoroutine(artifactUI.ClickButtonForConstellationPopUp());

        prompt = Language.Get("tutorial_runeconnection3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        ConstellationUI constellation = ManagerBase<StageManagerUI>.Instance.m_constellationUI;
        yield return StartCoroutine(constellation.HintAtConnection());

        m_tutorialPopUp.Close();
        m_firstRuneConnection = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Opens the menu on the creature tab directly and highlights the light-up button.
    /// </summary>
    private IEnumerator StartTut_CheckFirstLightUpReady()
    {
        m_tutorialIsRunning = true;

        string prompt = string.Format(Language.Get("tutorial_lightupready1", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top), false);

        MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;

        if (!menuUI.m_isOpen)
        {
            menuUI.OnClickArrow();
        }

        if (menuUI.m_selectedTab != MENU_TYPE.Creature)
        {
            menuUI.OnClickCreatureTab();
        }

        PlayerCreatureUI playerCreatureUI = menuUI.m_playerCreatureUI;

        yield return StartCoroutine(playerCreatureUI.HighlightLightUpButton());

        prompt = Language.Get("tutorial_lightupready2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        m_firstLightUpReady = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Runs inside the first prestige. It waits for the overlay animation, explains blessings,
    /// grants free gems and hints at refresh and awaken. It then sets the flag, hides the quest bar
    /// and guides the awaken click. The overlay's m_waitForComic, m_waitForTutorial and
    /// m_waitForPrompt flags are set while the comic, relic prompt and blessing prompt play, and
    /// cleared after each.
    /// </summary>
    private IEnumerator StartTut_CheckFirstLightUpBuffs()
    {
        m_tutorialIsRunning = true;

        PrestigeOverlay prestigeOverlay = ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay;
        while (prestigeOverlay.IsRunningAnimation)
        {
            yield return null;
        }

        string prompt = string.Format(Language.Get("tutorial_lightupbuff1", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_lightupbuff2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return StartCoroutine(prestigeOverlay.HintAtBlessing());

        prompt = Language.Get("tutorial_lightupbuff3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_lightupbuff4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        yield return StartCoroutine(prestigeOverlay.GiveFreeGems());

        prompt = Language.Get("tutorial_lightupbuff5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_lightupbuff6", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return StartCoroutine(prestigeOverlay.HintAtOtherBlessing());

        prompt = Language.Get("tutorial_lightupbuff7", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return StartCoroutine(prestigeOverlay.HintAtRefreshButton());

        prompt = Language.Get("tutorial_lightupbuff8", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return StartCoroutine(prestigeOverlay.HintAtAwakenButton());

        prompt = Language.Get("tutorial_lightupbuff9", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        // Set before the awaken click. From now on UpdateQuestProgressState and
        // UpdateQuestProgressBar return early, so the bar stays hidden.
        m_firstLightUpBuffs = true;
        m_tutorialPopUp.Close();
        ManagerBase<StageManagerUI>.Instance.m_questProgressBar.ToggleProgressBar(false);

        //start lightup
        ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay.m_waitForComic = true;
        yield return StartCoroutine(prestigeOverlay.ClickAwakenButton());

        bool comicDone = false;
        ManagerBase<ComicManager>.Instance.SpawnComic(COMIC_TYPE.Comic10, () => { comicDone = true; });

        while (!comicDone)
        {
            yield return null;
        }

        // Comic 10 is played, but comics 9 and 10 are both unlocked.
        ManagerBase<ComicManager>.Instance.UnlockComic(COMIC_TYPE.Comic9);
        ManagerBase<ComicManager>.Instance.UnlockComic(COMIC_TYPE.Comic10);
        ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay.m_waitForComic = false;

        // Waits until the prestige ends, then 3 seconds more before the relic and blessing
        // prompts.
        while(true)
        {
            if (!ManagerBase<PrestigeManager>.Instance.isPrestiging)
            {
                break;
            }

            yield return null;
        }

        yield return new WaitForSeconds(3f);

        // Both overlay flags are set before the relic prompt. The tutorial flag is cleared after
        // the relics, and the prompt flag after the last line.
        ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay.m_waitForTutorial = true;
        ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay.m_waitForPrompt = true;

        prompt = Language.Get("tutorial_lightupbuff10", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        //spawn artifact
        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.SpawnRelicPromptForLightUpTutorial(ManagerBase<PrestigeManager>.Instance.m_totalRelicGain));

        ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay.m_waitForTutorial = false;
        prompt = Language.Get("tutorial_lightupbuff11", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        //spawn blessings
        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.SpawnBlessingForLightUpTutorial());

        prompt = Language.Get("tutorial_lightupbuff13", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay.m_waitForPrompt = false;
        m_tutorialPopUp.Close();

        // The quest is completed only after the overlay closes.
        while (prestigeOverlay.gameObject.activeSelf)
        {
            yield return null;
        }

        ManagerBase<StageManagerUI>.Instance.DisplayQuestButtonUI(false, false);
        CompleteQuest();

        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Two lines, the second while the daily monster button is hinted.
    /// </summary>
    private IEnumerator StartTut_CheckIntroduceDailyDungeon()
    {
        m_tutorialIsRunning = true;

        string prompt = Language.Get("tutorial_dailydungeon1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_dailydungeon2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm));

        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.HintAtDailyMonsterButton());

        m_tutorialPopUp.Close();
        m_introduceDailyDungeon = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Saving is off from the start until the reward and last lines are done. The daily monster is
    /// summoned through guided clicks behind the blocker. The boss button is hidden during the
    /// fight if a boss fight was pending, and shown again afterwards.
    /// </summary>
    private IEnumerator StartTut_IntroduceDailyMonster()
    {
        m_tutorialIsRunning = true;

        SaveSystem.IsSaveEnabled = false;

        string prompt = Language.Get("tutorial_dailyMonster1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm), false);

        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.ClickDailyMonsterButton());

        m_tutorialPopUp.Close();

        DailyMonsterUI dailyMonsterUI = ManagerBase<StageManagerUI>.Instance.m_dailyMonsterUI;

        m_prefixTutBlocker.gameObject.SetActive(true);
        yield return StartCoroutine(dailyMonsterUI.TutClickOnSummon());

        // Checked right after the summon and again after the fight, so the button is only restored
        // if it was hidden here.
        if (ManagerBase<PlayerManager>.Instance.m_bossFight)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayBossButton(false);
        }

        m_prefixTutBlocker.gameObject.SetActive(false);

        //kill the boss                    
        while (ManagerBase<MonsterManager>.Instance.CurrentMonster.m_currHp > BigNumber.ZERO)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // After the kill: half a second, then waits for the reward UI and then every pop-up to
        // close before the story lines.
        DailyRewardUI rewardUI = ManagerBase<StageManagerUI>.Instance.m_dailyRewardUI;
        while (rewardUI.IsActive)
        {
            yield return null;
        }

        while (!ManagerBase<StageManagerUI>.Instance.IsAllPopUpClear())
        {
            yield return null;
        }

        if (ManagerBase<PlayerManager>.Instance.m_bossFight)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayBossButton(true);
        }

        prompt = Language.Get("tutorial_killedErebus1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        //comic pop UI
        bool comicDone = false;
        ManagerBase<ComicManager>.Instance.SpawnComic(COMIC_TYPE.Comic7, () => { comicDone = true; });

        while (!comicDone)
        {
            yield return null;
        }

        ManagerBase<ComicManager>.Instance.UnlockComic(COMIC_TYPE.Comic7);

        prompt = Language.Get("tutorial_killedErebus2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_killedErebus3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);
        CompleteQuest();

        m_tutorialPopUp.Close();

        SaveSystem.IsSaveEnabled = true;
        m_introduceDailyMonster = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Activates the gold power-up and pauses it while the dialogue shows with the menu hidden,
    /// then resumes it. The flag is saved before the tap wait, but the lock stays held until ten
    /// taps are counted.
    /// </summary>
    private IEnumerator StartTut_StardustLanternIntro()
    {
        m_tutorialIsRunning = true;

        //activate first aura
        ManagerBase<AbilityManager>.Instance.ActivateMainAbility(ABILITY_TYPE.GoldPowerUp, true);
        PowerUp aura = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.GoldPowerUp);
        // PauseResume is called once before and once after the dialogue.
        aura.PauseResume();

        ManagerBase<StageManagerUI>.Instance.m_menuUI.SetActive(false);

        //pop up
        string prompt = string.Format(Language.Get("tutorial_stardustlantern01", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_stardustlantern02", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        aura.PauseResume();
        m_introStardustLantern = true;

        SaveSystem.SaveGame();

        //wait till player sent 10 taps
        m_tapIndicator.InitTap();
        // Counts taps since InitTap above; the indicator closes at the tenth.
        while (m_tapIndicator.NumTap < 10)
        {
            yield return null;
        }

        m_tapIndicator.Close();

        m_tutorialIsRunning = false;

        CheckAllTutorial();
    }

    /// <summary>
    /// Forces the cottage spawn, waits for Idle, pauses the hive, plays comic 4, gives the red
    /// dress and headgear, highlights the cottage button and runs the cottage dialogue.
    /// </summary>
    private IEnumerator StartTut_CheckCottageFound()
    {
        m_tutorialIsRunning = true;

        //cottage is found
        ManagerBase<StageManager>.Instance.m_cottageSpawnTime = true;

        while (true)
        {
            if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Idle)
            {
                break;
            }

            yield return null;
        }

        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(true);

        //prompt
        string prompt = Language.Get("tutorial_findcottage1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        //comic pop UI
        bool comicDone = false;
        ManagerBase<ComicManager>.Instance.SpawnComic(COMIC_TYPE.Comic4, () => { comicDone = true; });

        while (!comicDone)
        {
            yield return null;
        }

        ManagerBase<ComicManager>.Instance.UnlockComic(COMIC_TYPE.Comic4);

        ManagerBase<StageManagerUI>.Instance.DisplayAvatarButtonUI(true);
        ManagerBase<StageManager>.Instance.CottageFound();

        prompt = Language.Get("tutorial_findcottage2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.ElderFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        // The outfit is given before the cottage button is highlighted behind the blocker.
        yield return StartCoroutine(ManagerBase<AvatarManager>.Instance.GiveRedDressAndHeadGear());

        m_prefixTutBlocker.SetActive(true);
        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.HighlightCottageButon());
        m_prefixTutBlocker.SetActive(false);

        prompt = Language.Get("tutorial_findcottage3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_findcottage4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.ElderFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_findcottage5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.ElderFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_findcottage6", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_findcottage7", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.ElderFey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        // Event flag cleared, quest completed, monsters respawned and hive spawning resumed, in
        // that order. There is no CheckAllTutorial at the end.
        ManagerBase<StageManager>.Instance.m_cottageSpawnTime = false;
        CompleteQuest();

        ManagerBase<StageManager>.Instance.InitSpawnMonster();

        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(false);

        m_tutorialIsRunning = false;
        m_cottageFound = true;

        SaveSystem.SaveGame();
    }

    //erebus eats turtie, spawn erebus
    private IEnumerator StartTut_TurtieEatenByErebus()
    {
        // Erebus event. It forces its spawn flag, waits for Idle under the blocker, pauses the
        // hive, plays comic 6 and records the find, then restores spawning and completes the
        // quest.
        m_tutorialIsRunning = true;

        ManagerBase<StageManager>.Instance.m_turtieSpawnTime = true;
        m_prefixTutBlocker.SetActive(true);

        while (true)
        {
            if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Idle)
            {
                break;
            }

            yield return null;
        }

        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(true);

        m_prefixTutBlocker.SetActive(false);

        //prompt

        string prompt = Language.Get("tutorial_finderebus1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        //comic pop UI
        bool comicDone = false;
        ManagerBase<ComicManager>.Instance.SpawnComic(COMIC_TYPE.Comic6, () => { comicDone = true; });

        while (!comicDone)
        {
            yield return null;
        }

        ManagerBase<ComicManager>.Instance.UnlockComic(COMIC_TYPE.Comic6);

        // Recorded after the comic and before the follow-up lines.
        ManagerBase<StageManager>.Instance.TurtieFound();

        prompt = Language.Get("tutorial_finderebus2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_finderebus3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(false);

        ManagerBase<StageManager>.Instance.m_turtieSpawnTime = false;
        ManagerBase<StageManager>.Instance.InitSpawnMonster();
        CompleteQuest();

        m_tutorialIsRunning = false;
        m_turtieEatenByErebus = true;

        SaveSystem.SaveGame();
    }

    //erebus defeated, turtle awake -> tap bubble indicator, unlock tapper fairy;
    private IEnumerator StartTut_SaveTurtie()
    {
        // Saving is off for the whole sequence. After the first line the player fights freely
        // until Erebus's m_isEscape is set and pop-ups clear. The blocker then returns for the
        // death, turtle animations and capture, followed by summoning and dragging the tapper
        // fairy button.
        m_tutorialIsRunning = true;
        SaveSystem.IsSaveEnabled = false;

        ManagerBase<StageManager>.Instance.m_erebusTurtieSpawnTime = true;
        m_prefixTutBlocker.SetActive(true);

        while (true)
        {
            if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Idle)
            {
                break;
            }

            yield return null;
        }

        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(true);

        //prompt
        string prompt = Language.Get("tutorial_founderebus1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        m_prefixTutBlocker.SetActive(false);
        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(false);

        // Polled each frame; the hive is unpaused during this fight.
        while(true)
        {
            if(ManagerBase<MonsterManager>.Instance.m_erebusTurtie.m_isEscape)
            {
                break;
            }

            yield return null;
        }

        while (!ManagerBase<StageManagerUI>.Instance.IsAllPopUpClear())
        {
            yield return null;
        }

        // The blocker and hive pause come back before the death animation.
        m_prefixTutBlocker.SetActive(true);
        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(true);

        yield return StartCoroutine(ManagerBase<MonsterManager>.Instance.m_erebusTurtie.DeathRoutine());

        prompt = Language.Get("tutorial_founderebus3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForSeconds(DIALOG_RESPONSE);
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_founderebus4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        yield return StartCoroutine(ManagerBase<MonsterManager>.Instance.m_erebusTurtie.RotateBackTurtle());

        prompt = Language.Get("tutorial_founderebus5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Anya, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        //out of screen, show end scene
        yield return StartCoroutine(ManagerBase<MonsterManager>.Instance.m_erebusTurtie.MoveTurtieToTheOtherSide());

        ManagerBase<StageManager>.Instance.TurtieCaptured();
        m_prefixTutBlocker.SetActive(false);
        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(false);

        prompt = Language.Get("tutorial_founderebus6", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top), false);

        ManagerBase<StageManager>.Instance.m_erebusTurtieSpawnTime = false;
        ManagerBase<StageManager>.Instance.InitSpawnMonster();

        //close menu
        ManagerBase<TutorialManager>.Instance.m_prefixTutBlocker.SetActive(true);
        if (ManagerBase<StageManagerUI>.Instance.m_menuUI.m_isOpen)
        {
            ManagerBase<StageManagerUI>.Instance.m_menuUI.OnClickArrow();
        }
        ManagerBase<StageManagerUI>.Instance.m_tapperFairyTabUI.Hide(true);

        yield return new WaitForSeconds(1f);

        //show tapper fairy button, then drag it
        yield return StartCoroutine(ManagerBase<PetManager>.Instance.PetSummonTapperFairyButton());
        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.SpawnTapperFairyButon());

        m_tutorialPopUp.Close();

        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.DragTapperFairyButton());

        //prompt to tap summon tapper fairy
        prompt = Language.Get("tutorial_founderebus7", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_founderebus8", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        ManagerBase<TutorialManager>.Instance.m_prefixTutBlocker.SetActive(false);

        // Marks the tapper fairy as introduced in PetManager before the quest completes.
        ManagerBase<PetManager>.Instance.m_introToGetTapperFairy = true;
        CompleteQuest();

        ManagerBase<StageManagerUI>.Instance.DisplayDailyMonsterButton(true);

        SaveSystem.IsSaveEnabled = true;
        m_tutorialIsRunning = false;
        m_saveTurtie = true;
        // Finishing here also marks the pet, tapper fairy and daily dungeon intros as done, so
        // their own sequences do not run later.
        m_introducePet = true;
        m_introduceTapperFairy = true;
        m_introduceDailyDungeon = true;

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Forces the tower spawn, waits for Idle, pauses the hive, plays comic 8, records the tower,
    /// then respawns monsters before the last two lines and the quest completion.
    /// </summary>
    private IEnumerator StartTut_IntroTowerOfLight()
    {
        m_tutorialIsRunning = true;

        ManagerBase<StageManager>.Instance.m_towerOfLightTime = true;

        while (true)
        {
            if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Idle)
            {
                break;
            }

            yield return null;
        }

        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(true);

        string prompt = Language.Get("tutorial_toweroflight1", "Tutorial");  //main fairy wants to show us something comic action
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        //comic
        bool comicDone = false;
        ManagerBase<ComicManager>.Instance.SpawnComic(COMIC_TYPE.Comic8, () => { comicDone = true; });

        while (!comicDone)
        {
            yield return null;
        }

        ManagerBase<ComicManager>.Instance.UnlockComic(COMIC_TYPE.Comic8);

        // Recorded before the tower flag is cleared and monsters respawn.
        ManagerBase<StageManager>.Instance.TowerOfLightIntroduced();

        ManagerBase<StageManager>.Instance.m_towerOfLightTime = false;
        ManagerBase<StageManager>.Instance.InitSpawnMonster();

        ManagerBase<PlayerManager>.Instance.m_queenHive.SetPauseSpawn(false);

        prompt = Language.Get("tutorial_toweroflight2", "Tutorial");  //story about tower of light
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_toweroflight3", "Tutorial");  //story about tower of light
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        CompleteQuest();

        m_introTowerOfLight = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Reveals the live ops button and waits 3 seconds. It then either points to the unlock pop-up
    /// when a login is needed, or shows the promo pop-up and waits for it to close.
    /// </summary>
    private IEnumerator StartTut_IntroTokenHuntPhase1() {
        m_tutorialIsRunning = true;

        var prompt = string.Format(Language.Get("tutorial_lvop_tokenhunt_1", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsButtonUI(true, true);
        yield return new WaitForSeconds(3f);

        // With a login pending, the step ends without waiting for the unlock pop-up; the next
        // check also stays blocked by NeedsLogin.
        if(ManagerBase<LiveOpsTokenHunt>.Instance.NeedsLogin) {
            prompt = Language.Get("tutorial_lvop_tokenhunt_4", "Tutorial");		// Direct player to claim free balloon welcome pop up
            DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));
            yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

            ManagerBase<StageManagerUI>.Instance.DisplayTokenHuntUnlockPopUp(StageManagerUI.POP_STYLE.Stack);
            m_tutorialPopUp.Close();
        } else {
            m_tutorialPopUp.Close();
            ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsPromoPopUp(StageManagerUI.POP_STYLE.Stack);

            while (ManagerBase<StageManagerUI>.Instance.m_liveOpsPromoPopup.gameObject.activeSelf) {
                yield return null;
            }
        }

        m_introTokenHuntPhase1 = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    // Tap the game area until mini game spawn, draw attention to stage tap collider
    private IEnumerator StartTut_SpawningTheBulby() {
        // Fills the mini game charge, lifts the stage tap collider in front of the pop-up layer
        // and enables active spawns. It then waits until the mini game is playable and puts the
        // collider back.
        m_tutorialIsRunning = true;

        ManagerBase<LiveOpsTokenHunt>.Instance.m_miniGame.ForceChargeFill();
        m_tapIndicator.InitTap();

        var colliderUIItem = ManagerBase<StageManager>.Instance.m_tapCollider.GetComponent<tk2dUIItem>();
        var oldPosCache = colliderUIItem.transform.position;
        colliderUIItem.transform.position = GetPosForHighlight(colliderUIItem.transform.position);

        // Active spawns stay on after this sequence ends.
        ManagerBase<LiveOpsTokenHunt>.Instance.m_enableActiveSpawn = true;

        while(true) {
            if(ManagerBase<LiveOpsTokenHunt>.Instance.m_miniGame.IsGamePlayable) {
                break;
            }
            yield return null;
        }

        // The cached position is restored even though the collider was only moved in z.
        colliderUIItem.transform.position = oldPosCache;

        m_tapIndicator.Close();
        m_tutorialPopUp.Close();
        m_spawningTheBulby = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        CheckAllTutorial();
    }

    /// <summary>
    /// Forces the charge if needed, makes the Bulby glow and waits until it is clickable. It then
    /// stops auto-move and hooks the click and dash events that move the pointer. Afterwards beans
    /// are collected, the score updated and auto behaviour and handlers restored.
    /// </summary>
    private IEnumerator StartTut_IntroBulbySpawn() {
        m_tutorialIsRunning = true;

        var miniGame = ManagerBase<LiveOpsTokenHunt>.Instance.m_miniGame;
        if(!miniGame.IsChargeComplete) {
            miniGame.ForceChargeFill();
        }

        miniGame.Bulby.ToggleAura(true);

        var prompt = Language.Get("tutorial_lvop_tokenhunt_6", "Tutorial");     // Ooooooh a bulby appeared in the lifebubble, draw attention to lifebubble button action(auto-scroll to lumi)
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        // WaitUntil re-evaluates the lambda each frame.
        yield return new WaitUntil(() => {
            return ManagerBase<LiveOpsTokenHunt>.Instance.m_miniGame.Bulby.IsClickable;
        });

        miniGame.Bulby.ToggleAura(false);

        // Auto-move is stopped and disallowed so the Bulby stays where the pointer shows it.
        miniGame.StopAutoMove();
        miniGame.SetAllowAutoMove(false);
        miniGame.OnClickLumi += OnClickBulby;
        miniGame.OnLumiDashComplete += OnBulbyDashComplete;

        prompt = Language.Get("tutorial_lvop_tokenhunt_7", "Tutorial");        // But you have to catch it before it touches the bubble!
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower), false, false);

        var colliderUIItem = ManagerBase<StageManager>.Instance.m_tapCollider.GetComponent<tk2dUIItem>();
        var oldPosCache = colliderUIItem.transform.position;
        colliderUIItem.transform.position = GetPosForHighlight(colliderUIItem.transform.position);
        m_bulbyPointer = GetPointer();
        m_bulbyPointer.Point(miniGame.BulbyTrans.position);
        miniGame.SetAutoCollectBean(false);

        // The two loops wait for one full round: first until the game becomes playable, then until
        // it stops being playable.
        while(!miniGame.IsGamePlayable) {
            yield return null;
        }

        while(true) {
            if(!miniGame.IsGamePlayable) {
                break;
            }
            yield return null;
        }

        // Collider and pointer are reset once the round ends.
        colliderUIItem.transform.position = oldPosCache;
        m_bulbyPointer.Deactivate();

        prompt = Language.Get("tutorial_lvop_tokenhunt_8", "Tutorial");        // Good job! You can use these to climb the ranks
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Lower));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        // Bean auto-collection was off during the round; the beans are moved to the icon and the
        // score updated before it is turned back on.
        miniGame.MoveAllBeanToIcon();
        miniGame.UpdateScore();
        miniGame.SetAutoCollectBean(true);
        miniGame.SetAllowAutoMove(true);
        miniGame.OnClickLumi -= OnClickBulby;
        miniGame.OnLumiDashComplete -= OnBulbyDashComplete;

        m_tutorialPopUp.Close();
        m_introBulbySpawn = true;
        m_tutorialIsRunning = false;
        SaveSystem.SaveGame();
        CheckAllTutorial();
    }

    /// <summary>
    /// Each completed dash takes a new pointer from the pool and points it at the Bulby's new
    /// position.
    /// </summary>
    private void OnBulbyDashComplete() {
        m_bulbyPointer = GetPointer();
        m_bulbyPointer.Point(ManagerBase<LiveOpsTokenHunt>.Instance.m_miniGame.BulbyTrans.position);
    }

    /// <summary>
    /// A click hides the pointer currently held in m_bulbyPointer.
    /// </summary>
    private void OnClickBulby() {
        m_bulbyPointer.Deactivate();
    }

    /// <summary>
    /// Lifts the live ops button in front and points a finger at it, then waits for a click on the
    /// button itself. It then waits for the leaderboard to open, scrolls to the player's row and
    /// explains the rank.
    /// </summary>
    private IEnumerator StartTut_IntroTokenHuntRanking() {
        m_tutorialIsRunning = true;
        var pointer = GetPointer();

        m_prefixTutBlocker.SetActive(true);
        var liveOpsBtn = ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI;
        var oldPos = liveOpsBtn.transform.position;
        liveOpsBtn.transform.position = GetPosForHighlight(liveOpsBtn.transform.position);

        // The pointer is placed after the button has moved, so it points at the lifted position.
        pointer.Point(liveOpsBtn.transform.position, false, TutorialPointer.SPRITE_TYPE.Finger);

        yield return new WaitForClick(liveOpsBtn.m_tk2dUIItem);

        m_prefixTutBlocker.SetActive(false);
        liveOpsBtn.transform.position = oldPos;
        pointer.Deactivate();

        yield return new WaitForSeconds(1f);

        LiveOpsRankingPopUp rankingPopup = ManagerBase<StageManagerUI>.Instance.m_liveOpsLeaderboardPopup;
        // After a one-second pause, polls until the leaderboard pop-up is active.
        while(!rankingPopup.gameObject.activeSelf) {
            yield return null;
        }

        ManagerBase<StageManagerUI>.Instance.m_liveOpsLeaderboardPopup.ScrollToPlayerRankRow();

        // Rank key example: m_rankId 3 gives rank_name_3, looked up in the LiveOpsTokenHunt table.
        // The prompt formats the token count and that rank name into the text.
        var rankKey = "rank_name_" + ManagerBase<LiveOpsTokenHunt>.Instance.MyMember.m_rankId;
        var prompt = string.Format(Language.Get("tutorial_lvop_tokenhunt_9", "Tutorial"), ManagerBase<LiveOpsTokenHunt>.Instance.MyMember.m_token, Language.Get(rankKey, "LiveOpsTokenHunt"));   // It seems you're doing well. You've snagged # tokens so far and are ranked...
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_lvop_tokenhunt_10", "Tutorial");        // Check back often to see where you land!
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.Fey, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        while (rankingPopup.gameObject.activeSelf) {
            yield return null;
        }

        // The live ops tutorial pop-up is stacked and both token spawn kinds are enabled only
        // after the ranking pop-up closes.
        ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsTutorialPopUp(StageManagerUI.POP_STYLE.Stack);
        ManagerBase<LiveOpsTokenHunt>.Instance.m_enableActiveSpawn = true;
        ManagerBase<LiveOpsTokenHunt>.Instance.m_enablePassiveSpawn = true;
        m_introTokenHuntRanking = true;
        m_tutorialIsRunning = false;
        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Holds progress after the boss death while a tutorial light seed is spawned, clicked and
    /// flown to the guild icon, then explains it.
    /// </summary>
    private IEnumerator StartTut_IntroGuildLightSeed(){
        m_tutorialIsRunning = true;
        m_prefixTutBlocker.gameObject.SetActive(true);
        // Released at the end of the sequence, together with the blocker.
        ManagerBase<MonsterManager>.Instance.m_delayProgressForwardAfterDeath = true;
        ManagerBase<GuildManager>.Instance.SpawnLightSeedForTutorial();

        string prompt = Language.Get("tutorial_introlightseed1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_introlightseed2", "Tutorial");          //click lightseed
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), false);

        yield return StartCoroutine(ManagerBase<GuildManager>.Instance.WaitForClickLightSeed());

        m_tutorialPopUp.Close();

        yield return StartCoroutine(ManagerBase<GuildManager>.Instance.FlyToGuildIcon());

        prompt = Language.Get("tutorial_introlightseed3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_introlightseed4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        m_introGuildLightSeed = true;
        m_tutorialIsRunning = false;
        ManagerBase<MonsterManager>.Instance.m_delayProgressForwardAfterDeath = false;
        m_prefixTutBlocker.gameObject.SetActive(false);

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Two dialogue variants chosen by m_isRecentlyPrestiged, both ending with a pointer on the
    /// guild button; then the guild unlock pop-up is stacked.
    /// </summary>
    private IEnumerator StartTut_IntroGuildFirstTime(){
        m_tutorialIsRunning = true;
        m_prefixTutBlocker.gameObject.SetActive(true);

        string prompt = string.Empty;
        // Read once at the start; the choice does not change during the sequence.
        bool recentPrestige = ManagerBase<PrestigeManager>.Instance.m_isRecentlyPrestiged;

        if (recentPrestige)
        {
            prompt = Language.Get("tutorial_introguildunlock1a", "Tutorial");
            DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.LowerMid));
            yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

            prompt = Language.Get("tutorial_introguildunlock2a", "Tutorial");
            DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.LowerMid));

            var tp = GetPointer();
            var buttonPos = ManagerBase<StageManagerUI>.Instance.m_guildButtonUI.transform.position;
            tp.Point(buttonPos, true, TutorialPointer.SPRITE_TYPE.Arrow);
            yield return new WaitForClick(m_tutorialPopUp.m_uiItem);
            tp.Deactivate();
        } else {
            prompt = string.Format(Language.Get("tutorial_introguildunlock1b", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
            DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.LowerMid));
            yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

            prompt = Language.Get("tutorial_introguildunlock2b", "Tutorial");
            DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.LowerMid));

            var tp = GetPointer();
            var buttonPos = ManagerBase<StageManagerUI>.Instance.m_guildButtonUI.transform.position;
            tp.Point(buttonPos, true, TutorialPointer.SPRITE_TYPE.Arrow);
            yield return new WaitForClick(m_tutorialPopUp.m_uiItem);
            tp.Deactivate();
        }
        m_tutorialPopUp.Close();

        ManagerBase<StageManagerUI>.Instance.DisplayGuildUnlockPopUp(StageManagerUI.POP_STYLE.Stack);

        m_introGuildFirstTime = true;
        m_tutorialIsRunning = false;
        m_prefixTutBlocker.gameObject.SetActive(false);
        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Two lines behind the blocker, then the flag is saved.
    /// </summary>
    private IEnumerator StartTut_IntroJoinGuild(){
        m_tutorialIsRunning = true;
        m_prefixTutBlocker.gameObject.SetActive(true);
        string prompt = Language.Get("tutorial_introguildsearch1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_introguildsearch3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.LowerMid));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        m_introJoinGuild = true;
        m_tutorialIsRunning = false;
        m_prefixTutBlocker.gameObject.SetActive(false);

        SaveSystem.SaveGame();
    }

    /// <summary>
    /// Guided first guild boss fight. It spawns the boss on the tree page, highlights the guild and
    /// fight buttons, pauses before the ready prompt for one line, then waits for the fight to end.
    /// It explains the victory claim and waits for the chest animation and overlay click before
    /// chaining to the next guild step.
    /// </summary>
    private IEnumerator StartTut_IntroOwnGuild()
    {
        m_tutorialIsRunning = true;
        m_prefixTutBlocker.gameObject.SetActive(true);

        var mainUI = ManagerBase<StageManagerUI>.Instance.m_guildMainUI;
        var treePageUI = ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_guildTreePage;
        var defaultPageUI = ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_guildDefaultPage;
        var guildBossPopUp = ManagerBase<StageManagerUI>.Instance.m_guildBossPopUp;
        string prompt = Language.Get("tutorial_joinedguild1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        //wait for tree menu page spawn then spawn guildboss
        prompt = Language.Get("tutorial_joinedguild2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top), false);

        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(treePageUI.SpawnGuildBossRoutine());

        //Intro about boss turtles and return to default page UI
        prompt = Language.Get("tutorial_bossguild1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_bossguild2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top), false);

        yield return StartCoroutine(defaultPageUI.HighLightGuildButton());
        yield return StartCoroutine(guildBossPopUp.HighLightFightButton());
        // Holds the fight before its ready prompt until the player has read the next line. The
        // loop below waits for m_myTurtie to exist.
        ManagerBase<GuildBossManager>.Instance.m_pauseBeforeReadyPrompt = true;

        // Polled each frame.
        while (ManagerBase<GuildBossManager>.Instance.m_myTurtie == null)
        {
            yield return null;
        }

        prompt = Language.Get("tutorial_bossguild3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        ManagerBase<GuildBossManager>.Instance.m_pauseBeforeReadyPrompt = false;

        m_tutorialPopUp.Close();

        // Waits until the game leaves guild boss mode.
        while (ManagerBase<StageManager>.Instance.m_gameMode == StageManager.GAME_MODE.GuildBoss)
        {
            yield return null;
        }

        GuildBossVictoryPopUp victoryPopUp = ManagerBase<StageManagerUI>.Instance.m_guildBossVictoryPopUp;
        prompt = Language.Get("tutorial_bossguild4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top), false);
        yield return StartCoroutine(victoryPopUp.WaitForClickClaim());

        m_tutorialPopUp.Close();
        // Saved as soon as the reward claim is done, before the chest animation and the last line.
        m_guildBossAttacks = true;

        SaveSystem.SaveGame();

        //wait for chest animation to end;
        while (victoryPopUp.m_isChestRewardAnimating)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        prompt = Language.Get("tutorial_bossguild5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Top));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        m_prefixTutBlocker.gameObject.SetActive(false);

        yield return StartCoroutine(victoryPopUp.WaitForClickOverlay());
        m_tutorialIsRunning = false;
        // Lock released first, so CheckGuildMainUI can start the light seed pool intro.
        CheckGuildMainUI();
    }

    /// <summary>
    /// Sets the member's pool to 200 for the demonstration, highlights the pool button and guides
    /// the collect click. It then sets the pool back to 0 and refreshes the button before chaining
    /// on.
    /// </summary>
    private IEnumerator StartTut_IntroGuildLightSeedPool()
    {
        m_tutorialIsRunning = true;
        m_prefixTutBlocker.gameObject.SetActive(true);

        GuildDefaultPage defaultPage = ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_guildDefaultPage;
        // The button is refreshed after each change so it shows the forced value.
        ManagerBase<GuildManager>.Instance.MyMember.m_lightSeedPool = 200;
        ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_guildDefaultPage.UpdateLightSeedPoolButton();

        string prompt = Language.Get("tutorial_introlightseedpool1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.LowerMid), false);
        yield return StartCoroutine(defaultPage.HighlightLightSeedPoolButton());
        m_tutorialPopUp.Close();

        GuildLightSeedPopUp lightSeedPoolPopUp = ManagerBase<StageManagerUI>.Instance.m_guildLightSeedPopUp;
        yield return StartCoroutine(lightSeedPoolPopUp.HighlightCollectButton());
        // Reset to 0 after the guided collect.
        ManagerBase<GuildManager>.Instance.MyMember.m_lightSeedPool = 0;
        ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_guildDefaultPage.UpdateLightSeedPoolButton();
        m_introLightSeedPool = true;
        m_tutorialIsRunning = false;
        m_prefixTutBlocker.gameObject.SetActive(false);
        SaveSystem.SaveGame();
        CheckGuildMainUI();
    }

    /// <summary>
    /// Highlights the affection button, points at each part of the affection pop-up, then guides
    /// closing it.
    /// </summary>
    private IEnumerator StartTut_IntroGuildAffection()
    {
        m_tutorialIsRunning = true;
        m_prefixTutBlocker.gameObject.SetActive(true);

        GuildDefaultPage defaultPage = ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_guildDefaultPage;
        string prompt = Language.Get("tutorial_introaffection1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.LowerMid), false);
        yield return StartCoroutine(defaultPage.HighlightAffectionButton());

        GuildAffectionPopUp affectionPopUp = ManagerBase<StageManagerUI>.Instance.m_guildAffectionPopUp;
        prompt = Language.Get("tutorial_introaffection2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm));
        yield return StartCoroutine(affectionPopUp.PointAllInformation());

        prompt = Language.Get("tutorial_introaffection3", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Btm));
        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        m_introGuildAffection = true;
        // Guild data and chat updates are turned on once the affection intro completes.
        ManagerBase<GuildManager>.Instance.m_canUpdateGuildData = true;
        ManagerBase<GuildManager>.Instance.m_canUpdateChatData = true;

        yield return StartCoroutine(affectionPopUp.HighlightCloseButton());

        m_tutorialIsRunning = false;
        m_prefixTutBlocker.gameObject.SetActive(false);
        SaveSystem.SaveGame();
    }

    //introduce pet first time:
    private IEnumerator StartTut_IntroducePet()
    {
        // A single line; the tapper fairy intro pop-up is shown only after the lock is released
        // and the save made.
        m_tutorialIsRunning = true;

        string prompt = Language.Get("tutorial_tapperfairy1", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        m_introducePet = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();

        // SwitchKeep is the pop style used here.
        ManagerBase<StageManagerUI>.Instance.DisplayTapperFairyIntroPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
    }

    //Introduce TapperFairy first time
    private IEnumerator StartTut_IntroduceTapperFairy()
    {
        // Closes the menu if open, hides the tapper fairy tab behind the blocker and runs the
        // summon, spawn and drag animations. The flag is saved before the last two lines.
        m_tutorialIsRunning = true;

        //close menu when it is open
        if(ManagerBase<StageManagerUI>.Instance.m_menuUI.m_isOpen)
        {
            ManagerBase<StageManagerUI>.Instance.m_menuUI.OnClickArrow();
        }

        string prompt = Language.Get("tutorial_tapperfairy2", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), clickArrow: true, enableBlocker: true);

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);
        m_tutorialPopUp.Close();

        ManagerBase<TutorialManager>.Instance.m_prefixTutBlocker.SetActive(true);
        ManagerBase<StageManagerUI>.Instance.m_tapperFairyTabUI.Hide(true);

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(ManagerBase<PetManager>.Instance.PetSummonTapperFairyButton());

        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.SpawnTapperFairyButon());

        yield return StartCoroutine(ManagerBase<StageManagerUI>.Instance.DragTapperFairyButton());

        ManagerBase<TutorialManager>.Instance.m_prefixTutBlocker.SetActive(false);

        // Saved once the button is in place, before the explanatory lines.
        m_introduceTapperFairy = true;
        SaveSystem.SaveGame();

        prompt = string.Format(Language.Get("tutorial_tapperfairy3", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), true, true);

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        prompt = Language.Get("tutorial_tapperfairy4", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), true, true);

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);
        m_tutorialPopUp.Close();

        m_tutorialIsRunning = false;
    }

    //Pet tapperfairy energy activates first time;
    private IEnumerator StartTut_FirstLightEnergy()
    {
        // Two lines, with the pet's energy light activated between them.
        m_tutorialIsRunning = true;

        string prompt = Language.Get("tutorial_tapperfairy5", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        // Activated after the first click, so the second line describes a light already on.
        ManagerBase<PetManager>.Instance.m_playerPet.ActivateEnergyLight();
        prompt = Language.Get("tutorial_tapperfairy6", "Tutorial");
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid), true, true);

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();

        m_firstLightEnergy = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();
    }

    //Show missing dress when finished all missions
    private IEnumerator StartTut_CheckShownMissingDress()
    {
        // Opens whichever gear tab has more missing items; a tie opens head gear. Example: 3 body
        // and 3 head missing gives head gear.
        m_tutorialIsRunning = true;

        AvatarUI avatarUI = ManagerBase<StageManagerUI>.Instance.m_avatarUI;
        int missingbody = ManagerBase<AvatarMissionManager>.Instance.m_missingBodyDress.Count;
        int missinghead = ManagerBase<AvatarMissionManager>.Instance.m_missingHeadDress.Count;

        // Counts come from the mission manager's missing dress lists.
        if(missingbody > missinghead)
        {
            avatarUI.OnClickBodyGearTab();
        }
        else
        {
            avatarUI.OnClickHeadGearTab();
        }

        string prompt = string.Format(Language.Get("tutorial_cottage_olddresses1", "Tutorial"), ManagerBase<PlayerManager>.Instance.m_name);
        DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, GetTutorialDialogPos(DIALOG_BOX_POS.Mid));

        yield return new WaitForClick(m_tutorialPopUp.m_uiItem);

        m_tutorialPopUp.Close();
        m_shownMissingDress = true;
        m_tutorialIsRunning = false;

        SaveSystem.SaveGame();
    }
    #endregion

    /// <summary>
    /// State for a new game: the listed flags false, no saved mission, and quests starting at id 1.
    /// </summary>
    public void LoadDefaultData()
    {
        m_prefixRedFairyIntro = false;
        m_prefixFirstUmbraIntro = false;
        m_prefixFirstFairyUpgrade = false;
        m_prefixFirstBossIntro = false;
        m_prefixAwakenFairy = false;
        m_prefixLumiCatch = false;
        m_prefixLumiEnd = false;

        m_learnAuraFirstTime = false;
        m_failToKillBossInTime = false;
        m_cottageFound = false;

        m_learnFirstMagicSkill = false;
        m_promptFirstTalent = false;
        m_learnAboutPhoenix = false;
        m_upgradeReminder = false;
        m_introToFirstPerk = false;
        m_learnFirstRune = false;
        m_unlockFirstChest = false;
        m_unlockFirstLightStone = false;
        m_learnAboutBluePhoenix = false;
        m_unlockFirstStaff = false;
        m_slotOrbFirstTime = false;
        m_firstRuneConnection = false;
        m_firstLightUpReady = false;
        m_firstLightUpBuffs = false;
        m_introduceDailyDungeon = false;
        m_introduceDailyMonster = false;
        m_introducePet = false;
        m_introduceTapperFairy = false;
        m_firstLightEnergy = false;
        m_introStardustLantern = false;
        m_turtieEatenByErebus = false;
        m_saveTurtie = false;
        m_introTowerOfLight = false;
        m_introGuildLightSeed = false;
        m_introGuildLightSeed = false;
        m_introGuildFirstTime = false;
        m_guildBossAttacks = false;

        m_introTokenHuntPhase1 = false;
        m_spawningTheBulby = false;
        m_introBulbySpawn = false;
        m_introTokenHuntRanking = false;
        m_introFirstRune = false;

        m_tempMissionId = 0;
        m_tempMissionAchieve = 0;

        // Quest ids start at 1, matching m_maxId being the quest count plus one.
        m_currQuestId = 1;
    }

    /// <summary>
    /// Copies every persisted flag, the prefix step, quest id and current mission into
    /// TutorialManagerSaveData and serialises it with Newtonsoft.Json. Without a mission, the
    /// mission fields keep whatever the save object holds by default.
    /// </summary>
    public string GetSaveGameData()
    {
        TutorialManagerSaveData data = new TutorialManagerSaveData();
        data.m_tutorialVersion = TUTORIAL_VER;

        data.m_prefixRedFairyIntro = m_prefixRedFairyIntro;
        data.m_prefixFirstUmbraIntro = m_prefixFirstUmbraIntro;
        data.m_prefixFirstFairyUpgrade = m_prefixFirstFairyUpgrade;
        data.m_prefixFirstBossIntro = m_prefixFirstBossIntro;
        data.m_prefixAwakenFairy = m_prefixAwakenFairy;
        data.m_prefixLumiCatch = m_prefixLumiCatch;
        data.m_prefixLumiEnd = m_prefixLumiEnd;

        data.m_learnAuraFirstTime = m_learnAuraFirstTime;
        data.m_failToKillBossInTime = m_failToKillBossInTime;
        data.m_cottageFound = m_cottageFound;

        data.m_learnFirstMagicSkill = m_learnFirstMagicSkill;
        data.m_promptFirstTalent = m_promptFirstTalent;
        data.m_learnFirstTalent = m_learnFirstTalent;
        data.m_learnAboutPhoenix = m_learnAboutPhoenix;
        data.m_upgradeReminder = m_upgradeReminder;
        data.m_introToFirstPerk = m_introToFirstPerk;
        data.m_learnFirstRune = m_learnFirstRune;
        data.m_unlockFirstChest = m_unlockFirstChest;
        data.m_unlockFirstLightStone = m_unlockFirstLightStone;
        data.m_learnAboutBluePhoenix = m_learnAboutBluePhoenix;
        data.m_unlockFirstStaff = m_unlockFirstStaff;
        data.m_slotOrbFirstTime = m_slotOrbFirstTime;
        data.m_firstRuneConnection = m_firstRuneConnection;
        data.m_firstLightUpReady = m_firstLightUpReady;
        data.m_firstLightUpBuffs = m_firstLightUpBuffs;
        data.m_introduceDailyDungeon = m_introduceDailyDungeon;
        data.m_introduceDailyMonster = m_introduceDailyMonster;
        data.m_introducePet = m_introducePet;
        data.m_introduceTapperFairy = m_introduceTapperFairy;
        data.m_firstLightEnergy = m_firstLightEnergy;
        data.m_introStardustLantern = m_introStardustLantern;
        data.m_turtieEatenByErebus = m_turtieEatenByErebus;
        data.m_saveTurtie = m_saveTurtie;
        data.m_introTowerOfLight = m_introTowerOfLight;
        data.m_shownMissingDress = m_shownMissingDress;
        data.m_introGuildLightSeed = m_introGuildLightSeed;
        data.m_introGuildFirstTime = m_introGuildFirstTime;
        data.m_introJoinGuild = m_introJoinGuild;
        data.m_guildBossAttacks = m_guildBossAttacks;
        data.m_introLightSeedPool = m_introLightSeedPool;
        data.m_introGuildAffection = m_introGuildAffection;

        data.m_currStep = m_currStep;

        data.m_currQuestId = m_currQuestId;

        data.m_introTokenHuntPhase1 = m_introTokenHuntPhase1;
        data.m_spawningTheBulby = m_spawningTheBulby;
        data.m_introBulbySpawn = m_introBulbySpawn;
        data.m_introTokenHuntRanking = m_introTokenHuntRanking;
        data.m_introFirstRune = m_introFirstRune;

        //saving tutorial mission
        if (m_currTutorialMission != null)
        {
            // Mission progress is cast to int on save; LoadMission restores it through
            // m_tempMissionAchieve.
            data.m_missionId = m_currTutorialMission.m_data.m_id;
            data.m_missionAchieveValue = (int)m_currTutorialMission.m_achieveValue;
        }

        // Returned as a JSON string to the save system.
        return JsonConvert.SerializeObject(data);
    }

    /// <summary>
    /// versionNumber is the version the save was written with. Migrations up to version 20 are
    /// applied to the deserialized object before any field is copied, in ascending order of
    /// cut-off, so a version 12 save passes through all three. The version 8 rule runs after
    /// copying, on the fields themselves.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        TutorialManagerSaveData data = JsonConvert.DeserializeObject<TutorialManagerSaveData>(dataString);
        // Saves up to version 12 carried only the step, so prefix flags are rebuilt from it.
        if (versionNumber <= 12)
        {
            // The end step sets all seven flags, MeetFirstUmbra the first, AwakenFairy the first
            // four and LumiCatch the first five.
            if (data.m_currStep == TutorialManager.TUTORIAL_PREFIX_STEP.EndOfPrefixTutorial)
            {
                data.m_prefixRedFairyIntro = true;
                data.m_prefixFirstUmbraIntro = true;
                data.m_prefixFirstFairyUpgrade = true;
                data.m_prefixFirstBossIntro = true;
                data.m_prefixAwakenFairy = true;
                data.m_prefixLumiCatch = true;
                data.m_prefixLumiEnd = true;
            }
            else if(data.m_currStep == TutorialManager.TUTORIAL_PREFIX_STEP.MeetFirstUmbra)
            {
                data.m_prefixRedFairyIntro = true;
            }
            else if(data.m_currStep == TutorialManager.TUTORIAL_PREFIX_STEP.AwakenFairy)
            {
                data.m_prefixRedFairyIntro = true;
                data.m_prefixFirstUmbraIntro = true;
                data.m_prefixFirstFairyUpgrade = true;
                data.m_prefixFirstBossIntro = true;
            }
            else if(data.m_currStep == TutorialManager.TUTORIAL_PREFIX_STEP.LumiCatch)
            {
                data.m_prefixRedFairyIntro = true;
                data.m_prefixFirstUmbraIntro = true;
                data.m_prefixFirstFairyUpgrade = true;
                data.m_prefixFirstBossIntro = true;
                data.m_prefixAwakenFairy = true;
            }
        }

        // For saves up to 13, a finished Lumi catch also counts as a finished Lumi sequence.
        if (versionNumber <= 13)
        {
            if (data.m_prefixLumiCatch)
            {
                data.m_prefixLumiEnd = true;
            }
        }

        // Setting initial daily quest progress settings for existing player;
        if (versionNumber <= 20) {
            // Adjusts quest and story flags on the loaded data for saves up to 20, before they are
            // copied below.
            CheckQuestMissionEntry(data);
        }

        //actually load data afterwards;
        m_prefixRedFairyIntro = data.m_prefixRedFairyIntro;
        m_prefixFirstUmbraIntro = data.m_prefixFirstUmbraIntro;
        m_prefixFirstFairyUpgrade = data.m_prefixFirstFairyUpgrade;
        m_prefixFirstBossIntro = data.m_prefixFirstBossIntro;
        m_prefixAwakenFairy = data.m_prefixAwakenFairy;
        m_prefixLumiCatch = data.m_prefixLumiCatch;
        m_prefixLumiEnd = data.m_prefixLumiEnd;

        m_learnAuraFirstTime = data.m_learnAuraFirstTime;
        m_failToKillBossInTime = data.m_failToKillBossInTime;
        m_cottageFound = data.m_cottageFound;

        m_learnFirstMagicSkill = data.m_learnFirstMagicSkill;
        m_promptFirstTalent = data.m_promptFirstTalent;
        m_learnFirstTalent = data.m_learnFirstTalent;
        m_learnAboutPhoenix = data.m_learnAboutPhoenix;
        m_upgradeReminder = data.m_upgradeReminder;
        m_introToFirstPerk = data.m_introToFirstPerk;
        m_learnFirstRune = data.m_learnFirstRune;
        m_unlockFirstChest = data.m_unlockFirstChest;
        m_unlockFirstLightStone = data.m_unlockFirstLightStone;
        m_learnAboutBluePhoenix = data.m_learnAboutBluePhoenix;
        m_unlockFirstStaff = data.m_unlockFirstStaff;
        m_slotOrbFirstTime = data.m_slotOrbFirstTime;
        m_firstRuneConnection = data.m_firstRuneConnection;
        m_firstLightUpReady = data.m_firstLightUpReady;
        m_firstLightUpBuffs = data.m_firstLightUpBuffs;
        m_introduceDailyDungeon = data.m_introduceDailyDungeon;
        m_introduceDailyMonster = data.m_introduceDailyMonster;
        m_introducePet = data.m_introducePet;
        m_introduceTapperFairy = data.m_introduceTapperFairy;
        m_firstLightEnergy = data.m_firstLightEnergy;
        m_introStardustLantern = data.m_introStardustLantern;
        m_turtieEatenByErebus = data.m_turtieEatenByErebus;
        m_saveTurtie = data.m_saveTurtie;
        m_introTowerOfLight = data.m_introTowerOfLight;
        m_shownMissingDress = data.m_shownMissingDress;
        m_introGuildLightSeed = data.m_introGuildLightSeed;
        m_introGuildFirstTime = data.m_introGuildFirstTime;
        m_introJoinGuild = data.m_introJoinGuild;
        m_guildBossAttacks = data.m_guildBossAttacks;
        m_introLightSeedPool = data.m_introLightSeedPool;
        m_introGuildAffection = data.m_introGuildAffection;

        // Mission fields go to the temporary holders and are rebuilt in LoadMission at
        // StartTutorial.
        m_currQuestId = data.m_currQuestId;
        m_tempMissionId = data.m_missionId;
        m_tempMissionAchieve = data.m_missionAchieveValue;

        m_currStep = data.m_currStep;

        m_introTokenHuntPhase1 = data.m_introTokenHuntPhase1;
        m_spawningTheBulby = data.m_spawningTheBulby;
        m_introBulbySpawn = data.m_introBulbySpawn;
        m_introTokenHuntRanking = data.m_introTokenHuntRanking;
        m_introFirstRune = data.m_introFirstRune;

        // For saves before version 9, an unlocked first staff also marks the first orb slot as
        // done. This reads the field just copied.
        if (versionNumber < 9) {
            if (m_unlockFirstStaff)
            {
                m_slotOrbFirstTime = true;
            }
        }
    }

    /// <summary>
    /// Places an older save on the quest chain using player progress from the player save data.
    /// Branches are tested top to bottom and the first match wins, each later branch assuming fewer
    /// story events are done. Example: progress 300 with no light-up and no daily monster intro
    /// falls to the progress &gt; 291 branch and gets quest 6. The lantern flag stays as loaded
    /// there, since 300 is not above 341.
    /// </summary>
    private void CheckQuestMissionEntry(TutorialManagerSaveData loadData) {
        Debug.Log("[TUTORIAL_MANAGER] Handling existing player for quest feature...");
        // Read straight from SaveSystem because PlayerManager's own load order is not relied on
        // here.
        PlayerManagerSaveData playerData = SaveSystem.GetPlayerSaveData();
        int level = CalculationSystem.GetLevelFromProgress(playerData.m_progress);
        int progress = playerData.m_progress;

        // A save past the light-up buffs sequence has every story event marked done.
        if(loadData.m_firstLightUpBuffs) {
            loadData.m_cottageFound = true;
            loadData.m_unlockFirstChest = true;
            loadData.m_introStardustLantern = true;
            loadData.m_turtieEatenByErebus = true;
            loadData.m_saveTurtie = true;
            loadData.m_introduceTapperFairy = true;
            loadData.m_introducePet = true;
            loadData.m_firstLightEnergy = true;
            loadData.m_introToFirstPerk = true;
            loadData.m_introTowerOfLight = true;
            // Relies on m_maxId from InitManager; at that id the quest chain counts as complete.
            loadData.m_currQuestId = m_maxId;
        } else if(progress > 491) {
            loadData.m_cottageFound = true;
            loadData.m_unlockFirstChest = true;
            loadData.m_introStardustLantern = true;
            loadData.m_turtieEatenByErebus = true;
            loadData.m_saveTurtie = true;
            loadData.m_introduceTapperFairy = true;
            loadData.m_introducePet = true;
            loadData.m_firstLightEnergy = true;
            loadData.m_introToFirstPerk = true;
            loadData.m_introTowerOfLight = true;
            // High progress without light-up gets the same story flags but quest 8.
            loadData.m_currQuestId = 8;
        } else if(loadData.m_introduceDailyMonster) {
            loadData.m_cottageFound = true;
            loadData.m_unlockFirstChest = true;
            loadData.m_introStardustLantern = true;
            loadData.m_turtieEatenByErebus = true;
            loadData.m_saveTurtie = true;
            loadData.m_introduceTapperFairy = true;
            loadData.m_introducePet = true;
            loadData.m_firstLightEnergy = true;

            if(progress > 451) {
                loadData.m_introToFirstPerk = true;
            }
            loadData.m_currQuestId = 7;
        } else if(progress > 291) {
            loadData.m_cottageFound = true;
            loadData.m_unlockFirstChest = true;
            loadData.m_turtieEatenByErebus = true;
            loadData.m_saveTurtie = true;
            loadData.m_introduceTapperFairy = true;
            loadData.m_introducePet = true;
            loadData.m_firstLightEnergy = true;

            if(progress > 341) {
                loadData.m_introStardustLantern = true;
            }

            if(progress > 451) {
                loadData.m_introToFirstPerk = true;
            }
            loadData.m_currQuestId = 6;
        } else if(progress > 191) {
            loadData.m_cottageFound = true;
            loadData.m_unlockFirstChest = true;
            loadData.m_turtieEatenByErebus = true;

            if(progress > 341) {
                loadData.m_introStardustLantern = true;
            }
            loadData.m_currQuestId = 5;
        } else if(progress > 141 || loadData.m_unlockFirstChest) {
            // A save that already unlocked the first chest lands in this branch even below 141
            // progress, and its cottage flag is set too.
            loadData.m_cottageFound = true;
            loadData.m_unlockFirstChest = true;

            if(progress > 341) {
                loadData.m_introStardustLantern = true;
            }
            loadData.m_currQuestId = 4;
        } else if(progress > 91) {
            loadData.m_cottageFound = true;
            loadData.m_currQuestId = 3;
        } else if(loadData.m_prefixLumiEnd) {
            // A finished opening with none of the later markers starts at quest 2; anything
            // earlier starts at 1.
            loadData.m_currQuestId = 2;
        } else {
            loadData.m_currQuestId = 1;
        }
    }
}
