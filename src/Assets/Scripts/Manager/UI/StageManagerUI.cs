/*
 * Holds inspector references to every HUD element, pop-up and overlay, initialises them all in one
 * pass, and exposes Display methods that other systems call to show them. Pop-ups go through
 * OpenPopUp, which keeps them in a stack whose top has focus and gives each a depth. ClosePopUp
 * unwinds that stack and, once it empties, schedules a delayed tutorial check. Overlays queue in a
 * list and show one at a time through OpenOverlay and CloseOverlay. Side-panel buttons are toggled
 * and their panel re-formed, while Update routes the Escape key through a chain of guards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reached through ManagerBase as ManagerBase&lt;StageManagerUI&gt;.Instance, the same way its own
/// tutorial coroutines below call back into it and the way it calls the other managers.
/// </summary>
public class StageManagerUI : ManagerBase<StageManagerUI>
{
    /// <summary>
    /// Decides how OpenPopUp places a new pop-up against the current top. Stack pushes it above the
    /// others, Switch closes and removes the top and puts the new one in its place, and SwitchKeep
    /// closes the top but leaves it in the stack beneath the new one. The chosen value is stored on
    /// the pop-up as m_popUpState and later decides whether the pop-up below is reopened or only
    /// refocused.
    /// </summary>
    public enum POP_STYLE
    {
        Stack,
        Switch,
        SwitchKeep
    }

    // Some contents in pop up usage
    private const float STACK_OFFSET    = -30;      // Distance between each pop up
    /// <summary>
    /// Z given to the first stacked pop-up; each further one moves by STACK_OFFSET, so with zero,
    /// one and two pop-ups already open the new one sits at -80, -110 and -140.
    /// </summary>
    private const float BEGIN_Z_POS     = -80;      // Begin z position of the stack
    /// <summary>
    /// Every overlay gets this Z. Stacked pop-ups pass it only when the stack is deep: with seven
    /// already open the new one gets -290, with eight it gets -320.
    /// </summary>
    private const float OVERLAY_Z_POS   = -300;     // z position of the overlay

    /// <summary>
    /// Main HUD pieces. None of these is passed to OpenPopUp; they are shown, hidden or updated in
    /// place by the methods below, so they are not in m_popUpList and Escape does not close them.
    /// </summary>
    [Header("MainUI")]
    public MenuUI                               m_menuUI;
    public BossWarningUI                        m_bossWarningUI;
    public SkillTabUI                           m_skillTabUI;
    public TapperFairyTabUI                     m_tapperFairyTabUI;
    public InfoBarUI                            m_infoBarUI;
    public StageIndicatorUI                     m_stageIndicatorUI;
    public EnemyHpUI                            m_enemyHpUI;
    public CurrencyUI                           m_currencyUI;
    public WinCountUI                           m_winCountUI;
    public BossTimerUI                          m_bossTimerUI;
    public InGameWarningUI                      m_inGameWarningUI;
    public NewWorldPrompt                       m_newWorldPrompt;
    public BlessingDiscoverUI                   m_blessingDiscoverUI;
    public PrestigeRelicDiscoverUI              m_prestigeRelicDiscoverUI;
    public StaffQuickSlotUI                     m_staffQuickSlotUI;

    public QuestProgressBar                     m_questProgressBar;

    /// <summary>
    /// Buttons laid out by m_leftPanel. Their Display methods toggle the button and then call
    /// UpdateHUDLeftPanel, except the quest button, whose Display method re-forms the right panel
    /// instead.
    /// </summary>
    [Space(10.0f)]
    public HUDButtonPanel                       m_leftPanel;
    public SettingsBtnUI                        m_settingsBtnUI;
    public AchievementButtonUI                  m_achievementBtnUI;
    public ShopButtonUI                         m_shopBtnUI;
    public AncientFeyOfferButtonUI              m_ancientFeyOfferButtonUI;
    public DiamondAngelOfferButtonUI            m_diamondAngelOfferButtonUI;
    public StarterPack1Button                   m_starterPack1Button;
    public StardustStormButton                  m_stardustStormButton;
    public GuildPack1Button                     m_guildPack1Button;
    public AvatarButtonUI                       m_avatarButtonUI;
    public QuestButtonUI                        m_questButtonUI;

    /// <summary>
    /// Buttons laid out by m_rightPanel; each Display method toggles its button and then calls
    /// UpdateHUDRightPanel. The covid mask and quest buttons, declared in other groups, also
    /// re-form this panel.
    /// </summary>
    [Space(10.0f)]
    public HUDButtonPanel                       m_rightPanel;
    public MonsterGoldBoostButtonUI             m_monsterGoldBoostBtnUI;
    public ReturnGoldButtonUI                   m_returnGoldBtnUI;
    public DailyMonsterButtonUI                 m_dailyMonsterButtonUI;
    public DailyLootRewardButtonUI              m_dailyLootRewardButtonUI;
    public AvatarMissionButtonUI                m_avatarMissionButtonUI;

    /// <summary>
    /// Most of these open through OpenPopUp, so they join the stack, get a depth and can be closed
    /// by Escape. Their Display methods pass in data first and open second, so content is set
    /// before Open runs. The splash damage result UI in this group is shown directly instead.
    /// </summary>
    [Header("PopUpBaseUI")]
    public AutoCreatureDetailUI                 m_autoCreatureDetailUI;
    public ArtifactDetailUI                     m_artifactDetailUI;
    public PrestigeDetailUI                     m_prestigeDetailUI;
    public PrestigeHelpPopUp                    m_prestigeHelpPopup;
    public ReturnGoldUI                         m_returnGoldUI;
    public PlayerSkillDetailUI                  m_playerSkilDetailUI;
    public PlayerFairyDetailUI                  m_playerFairyDetailUI;
    public AncientFeyDetailUI                   m_ancientFeyDetailUI;
    public QueenyDetailUI						m_queenyDetailUI;
    public StaffDetailUI                        m_staffDetailUI;
    public OrbDetailUI                          m_orbDetailUI;
    public AbilityDetailUI                      m_abilityDetailUI;
    public AuraDetailUI                         m_auraDetailUI;
    public AchievementUI                        m_achievementUI;
    public DailyMonsterUI                       m_dailyMonsterUI;
    public DailyGemUI                           m_dailyGemUI;

    public ShopUI                               m_shopUI;
    public ConstellationUI                      m_constellationUI;
    public PrestigeOverlay                      m_prestigeOverlay;
    public ChestPopUp                           m_chestPopUp;
    public OrbPopUp                             m_orbPopUp;
    public StaffPopUp                           m_staffPopUp;
    public PerkShopPopUp                        m_perkShopPopUp;
    public NotEnoughGemPopUp                    m_notEnoughGemPopUp;
    public RefreshPromptPopUp                   m_refreshPromptPopUp;
    public PauseMenuUI                          m_pauseMenuUIPopUp;
    public ArtifactDiscoverUI                   m_discoverArtifactUI;
    public OrbDiscoverUI                        m_discoverOrbUI;
    public ShopItemDiscoverUI                   m_premiumRewardUI;
    public StaffRewardUI                        m_staffRewardUI;
    public LumiLanternPremiumUIPopUp            m_lumiLanterPremiumUIPopUp;
    public ChestDiscoverUI                      m_chestDiscoverPopUp;
    public GemPurchasePopUp                     m_gemPurchasePopUp;
    public LightSeedPurchasePopUp               m_lightSeedPurchasePopUp;
    public AncientFeyOfferUIPopUp               m_ancientFeyOfferUIPopUp;
    public KeeperOfLightUIPopUp                 m_keeperOfLightUIPopup;
    public SpiritOfStaffUIPopUp					m_spiritOfStaffUIPopup;
    public NoInternetPopUp                      m_noInternetPopUp;
    public ErrorPopUp                           m_errorPopUp;
    public AdsBonusUI							m_adsBonusUI;

    public PreRegisterPopUp                     m_preRegisterPopUp;
    public AvatarUI                             m_avatarUI;
    public AvatarDetailUI                       m_avatarDetailUI;
    public PetDetailUI                          m_petDetailUI;
    public AvatarRewardUI                       m_avatarRewardUI;
    public DailyLootRewardUI					m_dailyLootRewardUI;
    public GemDiscoverUI                        m_gemDiscoverUI;
    public AvatarMissionPopUp                   m_avatarMissionPopUp;
    public GiftUIPopUp                          m_giftUI;

    public TapperFairyUIPopUp                   m_tapperFairyUIPopUp;
    public TapperFairyIntroPopUp                m_tapperFairyIntroPopUp;

    public QuestMapUI                           m_questMapUI;
    public QuestStartPopUp                      m_questStartPopUp;
    public PetDiscoverUI                        m_petDiscoverUI;
    public StorySummaryPopUp                    m_storySummonPopUp;
    public EventLastChancePopUp                 m_eventLastChancePopUp;
    public AccSyncNeededPopUp                   m_accSyncNeededPopUp;
    public StarterPack1PopUp                    m_starterPack1PopUp;
    public StardustStormPopUp                   m_stardustStormPopUp;
    public GuildPack1PopUp                      m_guildPack1PopUp;
    public DiamondAngelOfferPopUp               m_diamondAngelOfferPopUp;
    public LastChancePopUp                      m_lastChancePopUp;
    public EventConvertTokenPopUp               m_eventConvertTokenPopup;
    public SplashDamageResultUI                 m_splashDamageResultUI;

    /// <summary>
    /// Guild screens. The pop-ups go through OpenPopUp like the others; the guild button sits on
    /// the left panel, and the boss HP bar, boss prompt and chest reward follow their own Display
    /// methods below.
    /// </summary>
    [Header("Guild")]
    public GuildButtonUI                        m_guildButtonUI;
    public GuildSearchUI                        m_guildSearchUI;
    public GuildMainUI                          m_guildMainUI;
    public GuildMemberUI                        m_guildMemberUI;
    public GuildMemberDetailPopUp               m_guildMemberDetailPopUp;
    public GuildDetailPopUp                     m_guildDetailPopUp;
    public GuildLeavePopUp                      m_guildLeavePopUp;
    public GuildPromptPopUp                     m_guildPromptPopUp;
    public GuildAffectionPopUp                  m_guildAffectionPopUp;
    public GuildLightSeedPopUp                  m_guildLightSeedPopUp;
    public GuildNewMemberPopUp                  m_guildNewMemberPopUp;
    public GuildWelcomePopUp                    m_guildWelcomePopUp;
    public GuildShopPopUp                       m_guildShopPopUp;
    public GuildMaterialDetailPopUp             m_guildMaterialDetailPopUp;
    public GuildMaterialDiscoverPopUp           m_guildMaterialDiscoverPopUp;
    public GuildRequestPopUp                    m_guildRequestPopUp;
    public GuildAffectionSenderPopUp            m_guildAffectionSenderPopUp;
    public GuildInvitationPopUp                 m_guildInvitationPopUp;
    public GuildNotifyPopUp                     m_guildNotifyPopUp;
    public GuildPenaltyPopUp                    m_guildPenaltyPopUp;
    public GuildBossPopUp                       m_guildBossPopUp;
    public GuildBossVictoryPopUp                m_guildBossVictoryPopUp;
    public GuildBossDamagePopUp                 m_guildBossDamagePopUp;
    public GuildChatPopUp                       m_guildChatPopUp;
    public GuildUnlockPopUp                     m_guildUnlockPopUp;
    public GuildRankingPopUp                    m_guildRankingPopUp;
    public GuildEditPopUp                       m_guildEditPopUp;
    public GuildHelpPopUp                       m_guildHelpPopUp;
    public GuildMemberHelpPopUp                 m_guildMemberHelpPopUp;
    public NotEnoughLightSeedPopUp              m_notEnoughLightSeedPopUp;
    public NotEnoughMaterialPopUp               m_notEnoughMaterialPopUp;
    public LightSeedDiscoverPopUp               m_lightSeedDiscoverPopUp;
    public GuildErrorPopUp                      m_guildErrorPopUp;
    public GuildBossHpUI                        m_guildBossHpUI;
    public GuildBossPrompt                      m_guildBossPrompt;
    public GuildChestRewardUI                   m_guildChestRewardUI;

    /// <summary>
    /// Each event group repeats one pattern: a HUD button toggled on the left panel, an intro
    /// overlay and a main pop-up that open only while GameEventManager reports the event active,
    /// and IAP, ads, upgrade and detail pop-ups that only check their reference is assigned.
    /// </summary>
    [Header("Easter event")]
    public EasterIAPPopUp                       m_easterIAPPopUp;
    public EasterMainPopUp                      m_easterCollectEggPopUp;
    public EasterIAPButtonUI                    m_easterIAPButtonUI;
    public EasterCollectEggButtonUI             m_easterCollectEggButtonUI;
    public EasterIntroOverlay                   m_easterIntroOverlay;
    public EasterAdsUI                          m_easterAdsUI;

    /// <summary>
    /// Dress-up event UIs; the detail and material pop-ups take data before opening, and the main
    /// UI opens stacked by default.
    /// </summary>
    [Header("InstaDress event")]
    public InstaEventMainPopUp                  m_instaDressUI;
    public InstaDressDetailUI                   m_instaDressDetailUI;
    public InstaDressButtonUI                   m_instaDressButtonUI;
    public InstaDressCamUpgradePopUp            m_instaDressCamUpgradePopUp;
    public InstaDressCamUpgDiscoverPopUp        m_instaDressCamUpgDiscoverPopUp;
    public InstaDressIntroOverlay               m_instaDressIntroOverlay;
    public InstaDressAdsUI                      m_instaDressAdsUI;
    public InstaEventMaterialDetailPopUp        m_instaMaterialDetailPopUp;

    /// <summary>
    /// Halloween UIs; the chest discover and ads pop-ups receive a purchase result or a click
    /// position before they open.
    /// </summary>
    [Header("Halloween event")]
    public HalloweenIntroOverlay                m_halloweenIntroOverlay;
    public HalloweenButtonUI                    m_halloweenButtonUI;
    public HalloweenIAPButtonUI                 m_halloweenIAPButtonUI;
    public HalloweenMainPopUp                   m_halloweenCollectPumpkinPopUp;
    public HalloweenChestDiscoverUI             m_halloweenChestDiscoverUI;
    public HalloweenAdsUI                       m_halloweenAdsUI;
    public HalloweenIAPPopUp                    m_halloweenIAPPopUp;

    /// <summary>
    /// Chinese New Year UIs; the main pop-up and intro overlay are gated on the event being active,
    /// the rest only on being assigned.
    /// </summary>
    [Header("CNY event")]
    public CnyButtonUI                          m_cnyButtonUI;
    public CnyIAPButtonUI                       m_cnyIAPButtonUI;
    public CnyIntroOverlay                      m_cnyIntroOverlay;
    public CnyEventMainPopUp                    m_cnyEventMainPopUp;
    public CnyRocketUpgradePopUp                m_cnyRocketUpgradePopUp;
    public CnyRocketUpgDiscoverPopUp            m_cnyRocketUpgDiscoverPopUp;
    public CnyAdsUI                             m_cnyAdsUI;
    public CnyEvtDetailUI                       m_cnyEvtDetailUI;
    public CnyEvtIAPPopUp                       m_cnyEvtIAPPopUp;

    /// <summary>
    /// Christmas UIs; the ads pop-up is told which fairy type was clicked, and the detail view
    /// which dress to show.
    /// </summary>
    [Header("Christmas event")]
    public ChristmasButtonUI                    m_christmasButtonUI;
    public ChristmasIAPButtonUI                 m_christmasIAPButtonUI;
    public ChristmasIntroOverlay                m_christmasIntroOverlay;
    public ChristmasAdsUI                       m_christmasAdsUI;
    public ChristmasIAPPopUp                    m_christmasIAPPopUp;
    public ChristmasMainPopUp                   m_christmasMainPopUp;
    public ChristmasMainDetailUI                m_christmasMainDetailUI;
    public ChristmasCookieUpgradePopUp          m_christmasCookieUpgradePopUp;
    public ChristmasCookieUpgDiscoverPopUp      m_christmasCookieUpgDiscoverPopUp;

    /// <summary>
    /// Rio Carnival UIs; the detail view takes both the event's own dress data and the general
    /// dress data.
    /// </summary>
    [Header("Rio Carnival event")]
    public RioCarnivalButtonUI                  m_rioCarnivalButtonUI;
    public RioCarnivalIAPButtonUI               m_rioCarnivalIAPButtonUI;
    public RioCarnivalIntroOverlay              m_rioCarnivalIntroOverlay;
    public RioCarnivalMainPopUp                 m_rioCarnivalMainPopUp;
    public RioCarnivalDetailUI                  m_rioCarnivalDetailUI;
    public RioBirdUpgradePopUp                  m_rioBirdUpgradePopUp;
    public RioBirdUpgradeDiscoverPopUp          m_rioBirdUpgradeDiscoverPopUp;
    public RioCarnivalIAPPopUp                  m_rioCarnivalIAPPopUp;
    public RioCarnivalAdsUI                     m_rioCarnivalAdsUI;

    /// <summary>
    /// Ramadan UIs, following the shared event pattern without any extra data.
    /// </summary>
    [Header("Ramadan event")]
    public RamadanMainPopUp                     m_ramadanMainPopUp;
    public RamadanIAPButtonUI                   m_ramadanIAPButtonUI;
    public RamadanEventButtonUI                 m_ramadanEventButtonUI;
    public RamadanIAPPopUp                      m_ramadanIAPPopUp;
    public RamadanAdsUI                         m_ramadanAdsUI;
    public RamadanIntroOverlay                  m_ramadanIntroOverlay;

    /// <summary>
    /// Mid Autumn UIs, following the shared event pattern without any extra data.
    /// </summary>
    [Header("Mid Autumn event")]
    public MidAutumnMainPopUp                   m_midAutumnMainPopUp;
    public MidAutumnIAPButtonUI                 m_midAutumnIAPButtonUI;
    public MidAutumnEventButtonUI               m_midAutumnEventButtonUI;
    public MidAutumnIAPPopUp                    m_midAutumnIAPPopUp;
    public MidAutumnAdsUI                       m_midAutumnAdsUI;
    public MidAutumnIntroOverlay                m_midAutumnIntroOverlay;

    /// <summary>
    /// Thanks Giving UIs, following the shared event pattern without any extra data.
    /// </summary>
    [Header("Thanks Giving event")]
    public ThanksGivingMainPopUp                m_thanksGivingMainPopUp;
    public ThanksGivingIAPButtonUI              m_thanksGivingIAPButtonUI;
    public ThanksGivingButtonUI                 m_thanksGivingButtonUI;
    public ThanksGivingIAPPopUp                 m_thanksGivingIAPPopUp;
    public ThanksGivingAdsUI                    m_thanksGivingAdsUI;
    public ThanksGivingIntroOverlay             m_thanksGivingIntroOverlay;

    /// <summary>
    /// Forest Day UIs; the ads pop-up is opened by DisplayForestAdsUI.
    /// </summary>
    [Header("Forest Day")]
    public ForestDayButtonUI                    m_forestDayButtonUI;
    public ForestDayIAPButtonUI                 m_forestDayIAPButtonUI;
    public ForestDayIntroOverlay                m_forestDayIntroOverlay;
    public ForestDayMainPopUp                   m_forestDayMainPopUp;
    public ForestDayIAPPopUp                    m_forestDayIAPPopUp;
    public ForestDayAdsUI                       m_forestDayAdsUI;

    /// <summary>
    /// Evmevan Day UIs; the material detail pop-up takes material data and a token cost before
    /// opening.
    /// </summary>
    [Header("Evmevan Day")]
    public EvmevanDayButtonUI                 m_evmevanDayButtonUI;
    public EvmevanDayIAPButtonUI              m_evmevanDayIAPButtonUI;
    public EvmevanDayIntroOverlay             m_evmevanDayIntroOverlay;
    public EvmevanDayIAPPopUp                 m_evmevanDayIAPPopUp;
    public EvmevanDayMainPopUp                m_evmevanDayMainPopUp;
    public EvmevanDayAdsUI                    m_evmevanDayAdsUI;
    public EvmevanDayMaterialDetailPopUp      m_evmevanDayMaterialDetailPopUp;

    /// <summary>
    /// Token hunt and leaderboard UIs. Its error case reuses the shared m_errorPopUp rather than a
    /// dedicated pop-up.
    /// </summary>
    [Header("LiveOps event")]
    public LiveOpsRankingPopUp                  m_liveOpsLeaderboardPopup;
    public LiveOpsButtonUI                      m_liveOpsButtonUI;
    public TokenHuntBonusPopUp                  m_tokenHuntBonusPopUp;
    public LiveOpsCollectRewardPopUp            m_liveOpsCollectRewardPopup;
    public TokenHuntUnlockPopUp                 m_tokenHuntUnlockPopUp;
    public LiveOpsChestDiscoverUI               m_liveOpsChestDiscoverUI;
    public LiveOpsTutorialPopUp                 m_liveOpsTutorialPopup;
    public LiveOpsPromoPopUp                    m_liveOpsPromoPopup;
    public TokenHuntLeaderboardPopUp            m_tokenHuntLeaderboardPopUp;
    public TokenHuntLeaderboardDetailPopUp      m_tokenHuntLeaderboardDetailPopUp;
    public TokenHuntPrevLeaderboardPopUp        m_tokenHuntPrevLeaderboardPopUp;
    public TokenHuntCounter                     m_tokenHuntCounter;

    /// <summary>
    /// Its button re-forms the right HUD panel, unlike the other event buttons, which re-form the
    /// left one.
    /// </summary>
    [Header("Covid Mask event")]
    public CovidMaskButtonUI                    m_covidMaskButtonUI;
    public CovidMaskMainPopUp                   m_covidMaskMainPopUp;

    /// <summary>
    /// May covid event UIs; the material shop detail pop-up takes material data and a token cost
    /// before opening.
    /// </summary>
    [Header("May Covid event")]
    public MayCovidIntroOverlay                 m_mayCovidIntroOverlay;
    public MayCovidButtonUI                     m_mayCovidButtonUI;
    public MayCovidMainPopUp                    m_mayCovidMainPopUp;
    public MayCovidAdsUI                        m_mayCovidAdsUI;
    public MayCovidMaterialShopDetailPopUp      m_mayCovidMaterialShopDetailPopUp;

    /// <summary>
    /// Fairy Day UIs; the material shop detail pop-up takes material data and a token cost before
    /// opening.
    /// </summary>
    [Header("Fairy Day event")]
    public FairyDayIntroOverlay                 m_fairyDayIntroOverlay;
    public FairyDayButtonUI                     m_fairyDayButtonUI;
    public FairyDayMainPopUp                    m_fairyDayMainPopUp;
    public FairyDayAdsUI                        m_fairyDayAdsUI;
    public FairyDayMaterialShopDetailPopUp      m_fairyDayMaterialShopDetailPopUp;
    public FairyDayWandUpgradePopUp             m_fairyDayWandUpgradePopUp;
    public FairyDayWandUpgDiscoverPopUp         m_fairyDayWandUpgDiscoverPopUp;

    /// <summary>
    /// Summer event UIs; the material detail pop-up takes only material data.
    /// </summary>
    [Header("Summer Day event")]
    public SummerDayIntroOverlay                m_summerDayIntroOverlay;
    public SummerDayMainPopUp                   m_summerDayMainPopUp;
    public SummerDayButtonUI                    m_summerDayButtonUI;
    public SummerDayTokenUpgradePopUp           m_summerTokenUpgradePopUp;
    public SummerDayTokenUpgDiscoverPopUp       m_summerTokenUpgDiscoverPopUp;
    public SummerDayMaterialDetailPopUp         m_summerDayMaterialDetailPopUp;
    public SummerDayAdsUI                       m_summerDayAdsUI;

    /// <summary>
    /// Shows mailed gifts through OpenPopUp together with an optional close callback.
    /// </summary>
    [Header("Mail")]
    public MailDiscoverUI                       m_mailDiscoverUI;

    /// <summary>
    /// Shown through OpenOverlay, so they queue in m_overlayList and appear one at a time instead
    /// of joining the pop-up stack.
    /// </summary>
    [Header("Overlay")]
    public DailyRewardUI                        m_dailyRewardUI;
    public TutorialMissionRewardUI		        m_tutorialMissionRewardUI;

    /// <summary>
    /// Shown and hidden by their own methods rather than OpenPopUp, so none of them enters the
    /// pop-up stack and Escape does not close them.
    /// </summary>
    [Header("Global UI")]
    public NameInputUI                          m_nameInputUI;
    public RequestBlockerUI                     m_requestBlockerUI;
    public RestartPromptUI                      m_restartPromptUI;
    public SceneTransitionOverlay               m_sceneTransition;

    public Transform                            m_topRightUIAnchor;

    private Vector3                             m_bossBtnUIGoalPos;
    /// <summary>
    /// Loaded once in InitManager; SpawnRelicPrompt clones it on every call.
    /// </summary>
    private GameObject                          m_relicPromptPrefab;
    /// <summary>
    /// Handle of the pending delayed tutorial check that ClosePopUp starts when the stack empties;
    /// null when none is waiting. CheckForTutorialAfterEmptyPopUp clears it when it finishes.
    /// </summary>
    private Coroutine                           m_checkForTutorialRoutine = null;

    /// <summary>
    /// Localized format string read in InitManager; UpdateDPSPanel passes it to string.Format with
    /// the formatted DPS as its only argument.
    /// </summary>
    private string								m_averagefpsStrFormat;

    /// <summary>
    /// Open pop-ups, with the focused one on top. A SwitchKeep opening leaves the closed pop-up
    /// under the new one, so entries can be in the stack while not visible. Public, so other code
    /// can inspect it directly.
    /// </summary>
    public Stack<PopUpBase>                     m_popUpList     = new Stack<PopUpBase>();
    /// <summary>
    /// Overlays waiting to be shown. Only the one at index 0 is opened; the rest open in list order
    /// as earlier ones are closed through CloseOverlay.
    /// </summary>
    public List<OverlayBase>                    m_overlayList   = new List<OverlayBase>();

    /// <summary>
    /// Master switch for Escape handling, set by EnableBackButton; while false, Update ignores the
    /// key before any other check.
    /// </summary>
    private bool								m_backButtonEnable  = true;

    /// <summary>
    /// Loads what later calls depend on: the relic prompt prefab used by SpawnRelicPrompt and the
    /// DPS format string used by UpdateDPSPanel.
    /// </summary>
    protected override void InitManager()
    {
        // Looked up by path in the Resources folders once, then reused by every SpawnRelicPrompt
        // call.
        m_relicPromptPrefab = (GameObject)Resources.Load("Objects/RelicPrompt");

        // Stats panel
        m_averagefpsStrFormat = Language.Get("ui_textformat_fps", "Stats");
    }

    /// <summary>
    /// The start step runs InitUIs, so every serialized UI component is initialised and the HUD is
    /// set to its idle state.
    /// </summary>
    protected override void StartManager()
    {
        InitUIs();
    }

    /// <summary>
    /// Calls Init on every serialized UI component, then puts the HUD into its idle, non-boss state
    /// and lays out both side panels. Public, so code other than StartManager can run it too.
    /// </summary>
    public void InitUIs()
    {
        // Sets the damage readout to zero before the menu's own Init; UpdateDPSPanel later
        // replaces it with the formatted DPS.
        m_menuUI.m_damagePanel.SetText("0");

        // Start UI
        m_menuUI.Init();
        // Inits run in the order written: HUD basics and detail pop-ups first, then shop, guild,
        // event, quest and tutorial UIs. No reference is null-checked here, so each listed field
        // must be assigned.
        m_enemyHpUI.Init();
        m_currencyUI.Init();
        m_stageIndicatorUI.Init();
        m_bossWarningUI.Init();
        m_skillTabUI.Init();
        m_tapperFairyTabUI.Init();
        m_autoCreatureDetailUI.Init();
        m_artifactDetailUI.Init();
        m_prestigeDetailUI.Init();
        m_prestigeHelpPopup.Init();
        m_playerSkilDetailUI.Init();
        m_playerFairyDetailUI.Init();
        m_ancientFeyDetailUI.Init();
        m_adsBonusUI.Init();
        m_infoBarUI.Init();
        m_returnGoldUI.Init();
        m_shopUI.Init();
        m_constellationUI.Init();
        m_prestigeOverlay.Init();
        m_winCountUI.Init();
        m_returnGoldBtnUI.Init();
        m_monsterGoldBoostBtnUI.Init();
        m_bossTimerUI.Init();
        m_inGameWarningUI.Init();
        m_queenyDetailUI.Init();
        m_staffDetailUI.Init();
        m_orbDetailUI.Init();
        m_abilityDetailUI.Init();
        m_auraDetailUI.Init();
        m_dailyRewardUI.Init();
        m_dailyMonsterUI.Init();
        m_dailyGemUI.Init();
        m_shopBtnUI.Init();
        m_achievementBtnUI.Init();
        m_settingsBtnUI.Init();
        m_ancientFeyOfferButtonUI.Init();
        m_diamondAngelOfferButtonUI.Init();
        m_starterPack1Button.Init();
        m_stardustStormButton.Init();
        m_guildPack1Button.Init();
        m_avatarButtonUI.Init();
        m_questButtonUI.Init();
        m_chestPopUp.Init();
        m_orbPopUp.Init();
        m_staffPopUp.Init();
        m_perkShopPopUp.Init();
        m_notEnoughGemPopUp.Init();
        m_dailyMonsterButtonUI.Init();
        m_dailyLootRewardButtonUI.Init();
        m_avatarMissionButtonUI.Init();
        m_easterIAPButtonUI.Init();
        m_lumiLanterPremiumUIPopUp.Init();
        m_refreshPromptPopUp.Init();
        m_pauseMenuUIPopUp.Init();
        m_discoverArtifactUI.Init();
        m_discoverOrbUI.Init();
        m_premiumRewardUI.Init();
        m_staffRewardUI.Init();
        m_restartPromptUI.Init();
        m_sceneTransition.Init();
        m_nameInputUI.Init();
        m_chestDiscoverPopUp.Init();
        m_achievementUI.Init();
        m_requestBlockerUI.Init();
        m_gemPurchasePopUp.Init();
        m_lightSeedPurchasePopUp.Init();
        m_ancientFeyOfferUIPopUp.Init();
        m_keeperOfLightUIPopup.Init();
        m_spiritOfStaffUIPopup.Init();
        m_noInternetPopUp.Init();
        m_errorPopUp.Init();
        m_preRegisterPopUp.Init();
        m_avatarUI.Init();
        m_avatarDetailUI.Init();
        m_petDetailUI.Init();
        m_avatarRewardUI.Init();
        m_dailyLootRewardUI.Init();
        m_gemDiscoverUI.Init();
        m_eventLastChancePopUp.Init();
        m_accSyncNeededPopUp.Init();
        m_starterPack1PopUp.Init();
        m_stardustStormPopUp.Init();
        m_guildPack1PopUp.Init();
        m_diamondAngelOfferPopUp.Init();
        m_lastChancePopUp.Init();
        m_mayCovidMaterialShopDetailPopUp.Init();
        m_guildButtonUI.Init();
        m_guildSearchUI.Init();
        m_guildMainUI.Init();
        m_guildMemberUI.Init();
        m_guildMemberDetailPopUp.Init();
        m_guildDetailPopUp.Init();
        m_guildLeavePopUp.Init();
        m_guildPromptPopUp.Init();
        m_guildAffectionPopUp.Init();
        m_guildLightSeedPopUp.Init();
        m_guildNewMemberPopUp.Init();
        m_guildWelcomePopUp.Init();
        m_guildShopPopUp.Init();
        m_guildMaterialDetailPopUp.Init();
        m_guildMaterialDiscoverPopUp.Init();
        m_guildRequestPopUp.Init();
        m_guildAffectionSenderPopUp.Init();
        m_guildInvitationPopUp.Init();
        m_guildNotifyPopUp.Init();
        m_guildPenaltyPopUp.Init();
        m_guildBossPopUp.Init();
        m_guildBossVictoryPopUp.Init();
        m_guildBossDamagePopUp.Init();
        m_guildChatPopUp.Init();
        m_guildUnlockPopUp.Init();
        m_guildRankingPopUp.Init();
        m_guildEditPopUp.Init();
        m_guildHelpPopUp.Init();
        m_guildMemberHelpPopUp.Init();
        m_notEnoughLightSeedPopUp.Init();
        m_notEnoughMaterialPopUp.Init();
        m_guildErrorPopUp.Init();
        m_lightSeedDiscoverPopUp.Init();
        m_guildBossHpUI.Init();
        m_guildBossPrompt.Init();
        m_guildChestRewardUI.Init();
        m_easterIAPPopUp.Init();
        m_easterCollectEggPopUp.Init();
        m_easterCollectEggButtonUI.Init();
        m_easterIntroOverlay.Init();
        m_easterAdsUI.Init();
        m_instaDressUI.Init();
        m_instaDressDetailUI.Init();
        m_instaDressButtonUI.Init();
        m_instaDressCamUpgradePopUp.Init();
        m_instaDressCamUpgDiscoverPopUp.Init();
        m_instaDressIntroOverlay.Init();
        m_instaDressAdsUI.Init();
        m_instaMaterialDetailPopUp.Init();
        m_halloweenIntroOverlay.Init();
        m_halloweenButtonUI.Init();
        m_halloweenIAPButtonUI.Init();
        m_halloweenCollectPumpkinPopUp.Init();
        m_halloweenChestDiscoverUI.Init();
        m_halloweenAdsUI.Init();
        m_halloweenIAPPopUp.Init();
        m_cnyButtonUI.Init();
        m_cnyIAPButtonUI.Init();
        m_cnyIntroOverlay.Init();
        m_cnyEventMainPopUp.Init();
        m_cnyRocketUpgradePopUp.Init();
        m_cnyRocketUpgDiscoverPopUp.Init();
        m_cnyAdsUI.Init();
        m_cnyEvtDetailUI.Init();
        m_cnyEvtIAPPopUp.Init();
        m_christmasButtonUI.Init();
        m_christmasIAPButtonUI.Init();
        m_christmasIntroOverlay.Init();
        m_christmasAdsUI.Init();
        m_christmasIAPPopUp.Init();
        m_christmasMainPopUp.Init();
        m_christmasMainDetailUI.Init();
        m_christmasCookieUpgradePopUp.Init();
        m_christmasCookieUpgDiscoverPopUp.Init();
        m_rioCarnivalButtonUI.Init();
        m_rioCarnivalIAPButtonUI.Init();
        m_rioCarnivalIntroOverlay.Init();
        m_rioCarnivalMainPopUp.Init();
        m_rioCarnivalDetailUI.Init();
        m_rioBirdUpgradePopUp.Init();
        m_rioBirdUpgradeDiscoverPopUp.Init();
        m_rioCarnivalIAPPopUp.Init();
        m_rioCarnivalAdsUI.Init();
        m_ramadanMainPopUp.Init();
        m_ramadanIAPButtonUI.Init();
        m_ramadanEventButtonUI.Init();
        m_ramadanIAPPopUp.Init();
        m_ramadanAdsUI.Init();
        m_ramadanIntroOverlay.Init();
        m_midAutumnMainPopUp.Init();
        m_midAutumnIAPButtonUI.Init();
        m_midAutumnEventButtonUI.Init();
        m_midAutumnIAPPopUp.Init();
        m_midAutumnAdsUI.Init();
        m_midAutumnIntroOverlay.Init();
        m_thanksGivingMainPopUp.Init();
        m_thanksGivingIAPButtonUI.Init();
        m_thanksGivingButtonUI.Init();
        m_thanksGivingIAPPopUp.Init();
        m_thanksGivingAdsUI.Init();
        m_thanksGivingIntroOverlay.Init();
        m_forestDayButtonUI.Init();
        m_forestDayIAPButtonUI.Init();
        m_forestDayIntroOverlay.Init();
        m_forestDayMainPopUp.Init();
        m_forestDayIAPPopUp.Init();
        m_forestDayAdsUI.Init();
        m_evmevanDayButtonUI.Init();
        m_evmevanDayIAPButtonUI.Init();
        m_evmevanDayIntroOverlay.Init();
        m_evmevanDayIAPPopUp.Init();
        m_evmevanDayMainPopUp.Init();
        m_evmevanDayAdsUI.Init();
        m_evmevanDayMaterialDetailPopUp.Init();
        m_eventConvertTokenPopup.Init();
        m_splashDamageResultUI.Init();
        m_liveOpsButtonUI.Init();
        m_liveOpsLeaderboardPopup.Init();
        m_tokenHuntBonusPopUp.Init();
        m_liveOpsCollectRewardPopup.Init();
        m_tokenHuntUnlockPopUp.Init();
        m_liveOpsChestDiscoverUI.Init();
        m_liveOpsTutorialPopup.Init();
        m_liveOpsPromoPopup.Init();
        m_tokenHuntLeaderboardPopUp.Init();
        m_tokenHuntLeaderboardDetailPopUp.Init();
        m_tokenHuntPrevLeaderboardPopUp.Init();
        m_tokenHuntCounter.Init();
        m_avatarMissionPopUp.Init();
        m_giftUI.Init();
        m_tapperFairyUIPopUp.Init();
        m_tapperFairyIntroPopUp.Init();
        m_questMapUI.Init();
        m_questStartPopUp.Init();
        m_petDiscoverUI.Init();
        m_storySummonPopUp.Init();
        m_blessingDiscoverUI.Init();
        m_prestigeRelicDiscoverUI.Init();
        m_staffQuickSlotUI.Init();
        m_newWorldPrompt.Init();
        m_covidMaskButtonUI.Init();
        m_covidMaskMainPopUp.Init();
        m_mayCovidIntroOverlay.Init();
        m_mayCovidButtonUI.Init();
        m_mayCovidMainPopUp.Init();
        m_mayCovidAdsUI.Init();
        m_fairyDayIntroOverlay.Init();
        m_fairyDayButtonUI.Init();
        m_fairyDayMainPopUp.Init();
        m_fairyDayAdsUI.Init();
        m_fairyDayMaterialShopDetailPopUp.Init();
        m_fairyDayWandUpgradePopUp.Init();
        m_fairyDayWandUpgDiscoverPopUp.Init();
        m_summerDayIntroOverlay.Init();
        m_summerDayButtonUI.Init();
        m_summerDayMainPopUp.Init();
        m_summerTokenUpgradePopUp.Init();
        m_summerTokenUpgDiscoverPopUp.Init();
        m_summerDayMaterialDetailPopUp.Init();
        m_summerDayAdsUI.Init();
        m_mailDiscoverUI.Init();
        m_tutorialMissionRewardUI.Init();

        // Misc setups
        DisplayHealthBar(false);
        // Boss UI starts off: the timer is hidden without a Reset, and the win counter is set up
        // for a normal stage.
        DisplayBossTimer(false);
        DisplayBossButton(false);
        
        // Display gold panel
        BigNumber displayedGold = ManagerBase<PlayerManager>.Instance.m_displayGold;
        // Writes PlayerManager's m_displayGold through CalculationSystem.ValueToString so the
        // currency text is filled before the first gold update.
        m_currencyUI.m_currencyTxt.SetText(CalculationSystem.ValueToString(displayedGold));

        // Setup detail UI
        m_autoCreatureDetailUI.gameObject.SetActive(false);

        // Init the left and right HUD panels
        UpdateHUDLeftPanel();
        // Both panels are formed after every button's Init above has run, so the first layout uses
        // the buttons' initial active states.
        UpdateHUDRightPanel();
    }

    /// <summary>
    /// Re-forms the left HUD panel. Every Display method that toggles a left-panel button calls it
    /// afterwards, so the layout matches which buttons are active.
    /// </summary>
    public void UpdateHUDLeftPanel()
    {
        m_leftPanel.UpdateFormation();
    }

    /// <summary>
    /// Right-panel counterpart of UpdateHUDLeftPanel, called after any right-panel button is
    /// toggled.
    /// </summary>
    public void UpdateHUDRightPanel()
    {
        m_rightPanel.UpdateFormation();
    }

    /// <summary>
    /// The flag goes to Hide unchanged, unlike DisplayAvatarButtonUI, DisplaySettingsButton and
    /// DisplayAchievementButton further down, which pass !flag.
    /// </summary>
    public void DisplayTapperFairyTabUI(bool flag)
    {
        m_tapperFairyTabUI.Hide(flag);
    }

    /// <summary>
    /// Toggles the whole enemy HP bar GameObject; InitUIs starts it hidden.
    /// </summary>
    public void DisplayHealthBar(bool flag)
    {
        m_enemyHpUI.gameObject.SetActive(flag);
    }

    /// <summary>
    /// Does nothing while the menu is open, so the damage panel keeps its last text then. The value
    /// is rounded up first: 1234.2 becomes 1235 before formatting, so a fractional DPS shows as the
    /// next whole number.
    /// </summary>
    public void UpdateDPSPanel(BigNumber dps)
    {
        if (!m_menuUI.m_isOpen)
        {
            dps = BigNumber.Ceil(dps);
            m_menuUI.m_damagePanel.SetText(string.Format(m_averagefpsStrFormat, CalculationSystem.ValueToString(dps)));
        }
    }

    /// <summary>
    /// Lowest-level bar update, shared by the monster and lumi overloads: sets the fill ratio and
    /// copies the text as given. txt is passed by ref but only read here.
    /// </summary>
    public void UpdateMonsterHealthBar(float ratio, ref string txt)
    {
        m_enemyHpUI.SetRatio(ratio);
        m_enemyHpUI.m_healthTxt.text = txt;
    }

    /// <summary>
    /// Divides current by max HP and converts the quotient with ToFloat; 250 of 1000 gives a ratio
    /// of 0.25. The bar is switched to the Umbra style before the shared overload fills it.
    /// </summary>
    public void UpdateMonsterHealthBar(Enemy monster)
    {
        string healthTxt = CalculationSystem.ValueToString(monster.m_currHp);
        float ratio = (monster.m_currHp / monster.m_maxHp).ToFloat();

        // Set umbra
        m_enemyHpUI.SetType(EnemyHpUI.TYPE.Umbra);

        // Update monster healthbar
        UpdateMonsterHealthBar(ratio, ref healthTxt);
    }

    /// <summary>
    /// Same calculation as the Enemy overload, but on a CorruptedLumi and with the Lumi style, so
    /// one bar serves both kinds of target.
    /// </summary>
    public void UpdateLumiHealthBar(CorruptedLumi lumi)
    {
        string healthTxt = CalculationSystem.ValueToString(lumi.m_currHp);
        float ratio = (lumi.m_currHp / lumi.m_maxHp).ToFloat();

        // Set lumi
        m_enemyHpUI.SetType(EnemyHpUI.TYPE.Lumi);

        // Update lumi healthbar
        UpdateMonsterHealthBar(ratio, ref healthTxt);
    }

    /// <summary>
    /// Shows or hides the boss timer. Reset is called only when showing, so each showing starts
    /// with a Reset call while hiding leaves the timer's state alone.
    /// </summary>
    public void DisplayBossTimer(bool flag)
    {
        m_bossTimerUI.SetActive(flag);
        if (flag)
        {
            m_bossTimerUI.Reset();
        }
    }

    /// <summary>
    /// Passes the text straight to the warning banner, which decides how it is shown.
    /// </summary>
    public void DisplayInGameWarningUI(string text)
    {
        m_inGameWarningUI.Display(text);
    }

    /// <summary>
    /// AlertTimer runs only when animateTxtScale is true; the bar ratio and the number are updated
    /// from currTime and maxTime on every call.
    /// </summary>
    public void UpdateBossTimerBar(float currTime, float maxTime, bool animateTxtScale = false)
    {
        if (animateTxtScale)
        {
            m_bossTimerUI.AlertTimer();
        }
        m_bossTimerUI.SetRatio(currTime, maxTime);
        m_bossTimerUI.SetText(currTime);
    }

    /// <summary>
    /// Locks or unlocks the menu's charge bar through the menu UI.
    /// </summary>
    public void UpdateChargeBarLockState(bool flag)
    {
        m_menuUI.SetChargeBarState(flag);
    }

    /// <summary>
    /// emitSpark is forwarded to the menu's charge bar update.
    /// </summary>
    public void UpdateChargeCount(bool emitSpark)
    {
        m_menuUI.UpdateChargeBar(emitSpark);
    }

    /// <summary>
    /// Only activates the menu; closing it goes through m_menuUI.SetActive(false), as Update and
    /// PrestigeReset do.
    /// </summary>
    public void DisplayMenuUI()
    {
        m_menuUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// Plays the warning animation chosen by bossType on the boss warning UI.
    /// </summary>
    public void DisplayBossWarning(BossWarningUI.BossWarning bossType)
    {
        m_bossWarningUI.PlayAnimation(bossType);
    }

    /// <summary>
    /// Right-panel button toggle: the button is set active or inactive, then the right panel is
    /// re-formed so the layout matches.
    /// </summary>
    public void DisplayReturnGoldButton(bool flag)
    {
        m_returnGoldBtnUI.SetActive(flag);
        UpdateHUDRightPanel();
    }

    /// <summary>
    /// Same toggle-then-re-form pattern for the monster gold boost button.
    /// </summary>
    public void DisplayMonsterGoldBoostButton(bool flag)
    {
        m_monsterGoldBoostBtnUI.SetActive(flag);
        UpdateHUDRightPanel();
    }

    /// <summary>
    /// Same toggle-then-re-form pattern for the daily monster button.
    /// </summary>
    public void DisplayDailyMonsterButton(bool flag)
    {
        m_dailyMonsterButtonUI.SetActive(flag);
        UpdateHUDRightPanel();
    }

    /// <summary>
    /// Same toggle-then-re-form pattern for the daily loot reward button.
    /// </summary>
    public void DisplayDailyLootRewardButton(bool flag)
    {
        m_dailyLootRewardButtonUI.SetActive(flag);
        UpdateHUDRightPanel();
    }

    /// <summary>
    /// Same toggle-then-re-form pattern for the avatar mission button.
    /// </summary>
    public void DisplayAvatarMissionButton(bool flag)
    {
        m_avatarMissionButtonUI.SetActive(flag);
        UpdateHUDRightPanel();
    }

    /// <summary>
    /// The boss button lives inside the win counter; true switches the counter to its boss layout,
    /// false back to its normal one.
    /// </summary>
    public void DisplayBossButton(bool flag)
    {
        if (flag)
        {
            m_winCountUI.SetupForBoss();
        }
        else
        {
            m_winCountUI.SetupForNormal();
        }
    }

    /// <summary>
    /// Starts the blessing BGM, then opens the prestige overlay through OpenPopUp, so it joins the
    /// stack and Escape can close it unless it disables its back button.
    /// </summary>
    public void DisplayPrestigeOverlay(bool newPrestige, POP_STYLE style)
    {
        ManagerBase<AudioManager>.Instance.PlayBGM(AudioDefination.BGM_BLESSING);
        m_prestigeOverlay.SetIsNewPrestige(newPrestige);
        OpenPopUp(m_prestigeOverlay, style);

    }

    /// <summary>
    /// Hands text, sprite and cooldown to the info bar; PrestigeReset and SuperPrestigeReset force
    /// it closed.
    /// </summary>
    public void DisplayInfoPrompt(string text, tk2dSpriteData spriteData, TimerCooldown timer)
    {
        m_infoBarUI.DisplayInfoBar(text, spriteData, timer);
    }

    /// <summary>
    /// ProgressForward moves the stage indicator one step; ResetStageIndicator below rebuilds it
    /// with UpdateContent instead.
    /// </summary>
    public void UpdateStageIndicator()
    {
        m_stageIndicatorUI.ProgressForward();
    }

    /// <summary>
    /// Rebuilds the stage indicator's content rather than stepping it forward.
    /// </summary>
    public void ResetStageIndicator()
    {
        m_stageIndicatorUI.UpdateContent();
    }

    /// <summary>
    /// Opens the name input directly; WaitClickOnNameInput waits on its confirm button.
    /// </summary>
    public void DisplayNameUI()
    {
        m_nameInputUI.Open();
    }

    /// <summary>
    /// The callback is handed to the transition along with the camera type and delay; this method
    /// returns at once and does not wait for it.
    /// </summary>
    public void DisplaySceneTransition(bool open, MainCameraSystem.CAMERA_TYPE camType, float delay, Callback completeCallback = null)
    {
        m_sceneTransition.PlayTransition(open, camType, delay, completeCallback);
    }

    /// <summary>
    /// The text is applied only when activating; deactivating ignores it.
    /// </summary>
    public void DisplayRequestBlockerUI(bool flag, string text = "")
    {
        if (flag)
        {
            m_requestBlockerUI.SetText(text);
            m_requestBlockerUI.Activate();
        }
        else
        {
            m_requestBlockerUI.Deactivate();
        }
    }

    /// <summary>
    /// Null-checked, so a scene without this pop-up skips the call. Setup runs before OpenPopUp so
    /// the pop-up already holds its values when opened.
    /// </summary>
    public void DisplayEventConvertTokenPopup(int tokenPoint, int lightSeed, tk2dSpriteData spriteData, string currencyName, Action closeCallback, POP_STYLE style = POP_STYLE.Stack)
    {
        if (m_eventConvertTokenPopup != null)
        {
            m_eventConvertTokenPopup.Setup(tokenPoint, lightSeed, spriteData, currencyName, closeCallback);
            OpenPopUp(m_eventConvertTokenPopup, style);
        }
    }

    /// <summary>
    /// Shown directly rather than through OpenPopUp, so it is not in the stack and Escape does not
    /// close it.
    /// </summary>
    public void DisplaySplashDamageResultUI(int stages)
    {
        m_splashDamageResultUI.SetSplashResultData(stages);
        m_splashDamageResultUI.DisplaySplashResult();
    }

    /// <summary>
    /// Every call instantiates a new copy of the prefab loaded in InitManager and hands it the
    /// relic amount; no reference to the copy is kept here.
    /// </summary>
    public void SpawnRelicPrompt(int relicAmount)
    {
        GameObject relicPromptGo = Instantiate(m_relicPromptPrefab) as GameObject;
        RelicPrompt relicPrompt = relicPromptGo.GetComponent<RelicPrompt>();
        relicPrompt.SpawnRelics(relicAmount);
    }

    /// <summary>
    /// Left-panel offer button: the glow flag is applied even when hiding, then the button is
    /// toggled and the left panel re-formed.
    /// </summary>
    public void DisplayAncientFeyOfferButton(bool flag, bool showWithGlow = false)
    {
        m_ancientFeyOfferButtonUI.ShowWithGlow(showWithGlow);
        m_ancientFeyOfferButtonUI.SetActive(flag);
        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Same pattern as the ancient fey offer button, for the diamond angel offer.
    /// </summary>
    public void DisplayDiamondAngelOfferButton(bool flag, bool showWithGlow = false)
    {
        m_diamondAngelOfferButtonUI.ShowWithGlow(showWithGlow);
        m_diamondAngelOfferButtonUI.SetActive(flag);
        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Same glow, toggle and left re-form pattern for the starter pack button.
    /// </summary>
    public void DisplayStarterPack1Button(bool flag, bool showWithGlow = false)
    {
        m_starterPack1Button.ShowWithGlow(showWithGlow);
        m_starterPack1Button.SetActive(flag);
        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Same glow, toggle and left re-form pattern for the stardust storm button.
    /// </summary>
    public void DisplayStardustStormButton(bool flag, bool showWithGlow = false)
    {
        m_stardustStormButton.ShowWithGlow(showWithGlow);
        m_stardustStormButton.SetActive(flag);
        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Same glow, toggle and left re-form pattern for the guild pack button.
    /// </summary>
    public void DisplayGuildPack1Button(bool flag, bool showWithGlow = false)
    {
        m_guildPack1Button.ShowWithGlow(showWithGlow);
        m_guildPack1Button.SetActive(flag);
        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Guarded by m_isShowing, so asking for the state the button is already in does nothing, not
    /// even a panel re-form. Glow is only applied on the show path.
    /// </summary>
    public void DisplayEasterIAPButton(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            if (m_easterIAPButtonUI.m_isShowing == false)
            {
                m_easterIAPButtonUI.ShowWithGlow(showWithGlow);
                m_easterIAPButtonUI.SetActive(flag);
                UpdateHUDLeftPanel();
            }
        }
        else
        {
            if (m_easterIAPButtonUI.m_isShowing == true)
            {
                m_easterIAPButtonUI.SetActive(flag);
                UpdateHUDLeftPanel();
            }
        }
    }

    /// <summary>
    /// Event-button pattern used by most events below: glow is set only when showing, SetActive
    /// gets the flag on both paths, and the left panel is re-formed on every call.
    /// </summary>
    public void DisplayEasterCollectButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_easterCollectEggButtonUI.ShowWithGlow(showWithGlow);
            m_easterCollectEggButtonUI.SetActive(flag);
        }
        else
        {
            m_easterCollectEggButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Intro overlays check two things: the reference must be assigned and GameEventManager must
    /// report the event active. If either fails, nothing opens and nothing is queued.
    /// </summary>
    public void DisplayEasterIntroOverlay()
    {
        if (m_easterIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EASTER_2019"))
        {
            OpenOverlay(m_easterIntroOverlay);
        }
    }

    /// <summary>
    /// This ads pop-up also needs the event to be active; the other events' ads pop-ups below only
    /// check the reference.
    /// </summary>
    public void DisplayEasterAdsUI(POP_STYLE style)
    {
        if (m_easterAdsUI != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EASTER_2019"))
        {
            OpenPopUp(m_easterAdsUI, style);
        }
    }

    /// <summary>
    /// IAP pop-ups only check that the reference is assigned and do not consult the event state.
    /// </summary>
    public void DisplayEasterIAPPopUp(POP_STYLE style)
    {
        if (m_easterIAPPopUp != null)
        {
            OpenPopUp(m_easterIAPPopUp, style);
        }
    }

    /// <summary>
    /// Only the reference is checked here, with no event-active test.
    /// </summary>
    public void DisplayEasterCollectEggPopUp(POP_STYLE style)
    {
        if (m_easterCollectEggPopUp != null)
        {
            OpenPopUp(m_easterCollectEggPopUp, style);
        }
    }

    /// <summary>
    /// Same double check as the Easter intro overlay, against the Halloween event ID.
    /// </summary>
    public void DisplayHalloweenIntroOverlay()
    {
        if (m_halloweenIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("HALLOWEEN_2019"))
        {
            OpenOverlay(m_halloweenIntroOverlay);
        }
    }

    /// <summary>
    /// Main event pop-ups open only while their event is active, so a call after the event has
    /// ended is ignored.
    /// </summary>
    public void DisplayHalloweenCollectPumpkinPopUp(POP_STYLE style)
    {
        if (m_halloweenCollectPumpkinPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("HALLOWEEN_2019"))
        {
            OpenPopUp(m_halloweenCollectPumpkinPopUp, style);
        }
    }

    /// <summary>
    /// Halloween button follows the shared event-button pattern.
    /// </summary>
    public void DisplayHalloweenButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_halloweenButtonUI.ShowWithGlow(showWithGlow);
            m_halloweenButtonUI.SetActive(flag);
        }
        else
        {
            m_halloweenButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// IAP buttons use the same glow-on-show, toggle and left re-form pattern as the event buttons.
    /// </summary>
    public void DisplayHalloweenIAPButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_halloweenIAPButtonUI.ShowWithGlow(showWithGlow);
            m_halloweenIAPButtonUI.SetActive(flag);
        }
        else
        {
            m_halloweenIAPButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// The purchase result is stored before opening so the pop-up shows that chest.
    /// </summary>
    public void DisplayHalloweenChestDiscoverUI(ChestPurchaseResult result, POP_STYLE style)
    {
        if (m_halloweenChestDiscoverUI != null)
        {
            m_halloweenChestDiscoverUI.SetChestPurchased(result);
            OpenPopUp(m_halloweenChestDiscoverUI, style);
        }
    }

    /// <summary>
    /// The click position is stored on the ads pop-up before it opens.
    /// </summary>
    public void DisplayHalloweenAdsUI(Vector3 lastClickPos, POP_STYLE style)
    {
        if (m_halloweenAdsUI != null)
        {
            m_halloweenAdsUI.SetLastBatPos(lastClickPos);
            OpenPopUp(m_halloweenAdsUI, style);
        }
    }

    public void DisplayHalloweenIAPPopUp(POP_STYLE style)
    {
        if (m_halloweenIAPPopUp != null)
        {
            OpenPopUp(m_halloweenIAPPopUp, style);
        }
    }

    /// <summary>
    /// Chinese New Year button, same event-button pattern.
    /// </summary>
    public void DisplayCnyButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_cnyButtonUI.ShowWithGlow(showWithGlow);
            m_cnyButtonUI.SetActive(flag);
        }
        else
        {
            m_cnyButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayCnyIAPButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_cnyIAPButtonUI.ShowWithGlow(showWithGlow);
            m_cnyIAPButtonUI.SetActive(flag);
        }
        else
        {
            m_cnyIAPButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Opens only when assigned and the event is active; otherwise it is not queued.
    /// </summary>
    public void DisplayCnyIntroOverlay()
    {
        if (m_cnyIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CNY_2020"))
        {
            OpenOverlay(m_cnyIntroOverlay);
        }
    }

    /// <summary>
    /// Chooses which dress the detail view shows from dressData, then opens it with the given
    /// style.
    /// </summary>
    public void DisplayCnyEvtDetailUI(DressData dressData, POP_STYLE style)
    {
        if (m_cnyEvtDetailUI != null)
        {
            m_cnyEvtDetailUI.SetDressViewType(dressData);
            OpenPopUp(m_cnyEvtDetailUI, style);
        }
    }

    /// <summary>
    /// Gated on the event being active like the other main event pop-ups.
    /// </summary>
    public void DisplayCnyEventMainPopUp(POP_STYLE style)
    {
        if (m_cnyEventMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CNY_2020"))
        {
            OpenPopUp(m_cnyEventMainPopUp, style);
        }
    }

    /// <summary>
    /// Upgrade and upgrade-discover pop-ups only check their reference.
    /// </summary>
    public void DisplayCnyRocketUpgradePopUp(POP_STYLE style)
    {
        if (m_cnyRocketUpgradePopUp != null)
        {
            OpenPopUp(m_cnyRocketUpgradePopUp, style);
        }
    }

    public void DisplayCnyRocketUpgDiscoverPopUp(POP_STYLE style)
    {
        if (m_cnyRocketUpgDiscoverPopUp != null)
        {
            OpenPopUp(m_cnyRocketUpgDiscoverPopUp, style);
        }
    }

    public void DisplayCnyAdsUI(POP_STYLE style)
    {
        if (m_cnyAdsUI != null)
        {
            OpenPopUp(m_cnyAdsUI, style);
        }
    }

    public void DisplayCnyEvtIAPPopUp(POP_STYLE style)
    {
        if (m_cnyEvtIAPPopUp != null)
        {
            OpenPopUp(m_cnyEvtIAPPopUp, style);
        }
    }

    /// <summary>
    /// Christmas button, same event-button pattern.
    /// </summary>
    public void DisplayChristmasButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_christmasButtonUI.ShowWithGlow(showWithGlow);
            m_christmasButtonUI.SetActive(flag);
        }
        else
        {
            m_christmasButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayChristmasIAPButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_christmasIAPButtonUI.ShowWithGlow(showWithGlow);
            m_christmasIAPButtonUI.SetActive(flag);
        }
        else
        {
            m_christmasIAPButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayChristmasIntroOverlay()
    {
        if (m_christmasIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2019"))
        {
            OpenOverlay(m_christmasIntroOverlay);
        }
    }

    /// <summary>
    /// Records which fairy type was clicked before the ads pop-up opens.
    /// </summary>
    public void DisplayChristmasAdsUI(CREATURE_TYPE type, POP_STYLE style)
    {
        if (m_christmasAdsUI != null)
        {
            m_christmasAdsUI.SetClickedFairyType(type);
            OpenPopUp(m_christmasAdsUI, style);
        }
    }

    public void DisplayChristmasIAPPopUp(POP_STYLE style)
    {
        if (m_christmasIAPPopUp != null)
        {
            OpenPopUp(m_christmasIAPPopUp, style);
        }
    }

    /// <summary>
    /// Defaults to Stack, so a caller with no style pushes the main pop-up above whatever is open.
    /// Unlike most main event pop-ups, there is no event-active check.
    /// </summary>
    public void DisplayChristmasMainPopUp(POP_STYLE style = POP_STYLE.Stack)
    {
        if (m_christmasMainPopUp != null)
        {
            OpenPopUp(m_christmasMainPopUp, style);
        }
    }

    /// <summary>
    /// Dress data is set before opening, as in the other detail views.
    /// </summary>
    public void DisplayChristmasMainDetailUI(DressData dressData, POP_STYLE style)
    {
        if (m_christmasMainDetailUI != null)
        {
            m_christmasMainDetailUI.SetDressViewType(dressData);
            OpenPopUp(m_christmasMainDetailUI, style);
        }
    }

    public void DisplayChristmasCookieUpgradePopUp(POP_STYLE style)
    {
        if (m_christmasCookieUpgradePopUp != null)
        {
            OpenPopUp(m_christmasCookieUpgradePopUp, style);
        }
    }

    public void DisplayChristmasCookieUpgDiscoverPopUp(POP_STYLE style)
    {
        if (m_christmasCookieUpgDiscoverPopUp != null)
        {
            OpenPopUp(m_christmasCookieUpgDiscoverPopUp, style);
        }
    }

    /// <summary>
    /// Leaderboard, tutorial and promo pop-ups each only check their reference before opening.
    /// </summary>
    public void DisplayLiveOpsLeaderboardPopUp(POP_STYLE style)
    {
        if (m_liveOpsLeaderboardPopup != null)
        {
            OpenPopUp(m_liveOpsLeaderboardPopup, style);
        }
    }

    /// <summary>
    /// Glow only on show; activation and left-panel re-form run on both paths, written without an
    /// else branch.
    /// </summary>
    public void DisplayLiveOpsButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_liveOpsButtonUI.ShowWithGlow(showWithGlow);
        }
        m_liveOpsButtonUI.SetActive(flag);
        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Dereferences the pop-up without a null check, so it must be assigned. The bonus type is set
    /// before opening.
    /// </summary>
    public void DisplayTokenHuntBonusPopUp(LiveOpsTokenHunt.BONUS_TYPE bonusType, POP_STYLE style)
    {
        m_tokenHuntBonusPopUp.SetBonusType(bonusType);
        OpenPopUp(m_tokenHuntBonusPopUp, style);
    }

    /// <summary>
    /// Also used without a null check; the pop-up must be assigned.
    /// </summary>
    public void DisplayTokenHuntUnlockPopUp(POP_STYLE style)
    {
        OpenPopUp(m_tokenHuntUnlockPopUp, style);
    }

    /// <summary>
    /// The reward is set up before the pop-up opens.
    /// </summary>
    public void DisplayLiveOpsCollectRewardPopUp(TokenHuntRewardItem reward, POP_STYLE style)
    {
        if (m_liveOpsCollectRewardPopup != null)
        {
            m_liveOpsCollectRewardPopup.Setup(reward);
            OpenPopUp(m_liveOpsCollectRewardPopup, style);
        }
    }

    /// <summary>
    /// The close callback, which may be null, and the reward are both stored before OpenPopUp runs.
    /// </summary>
    public void DisplayLiveOpsDiscoverChestPopUp(ChestPurchaseResult purchase, GuildPurchasedMaterial[] normalMat, GuildPurchasedMaterial[] rareMat, int lightSeed, POP_STYLE style, Callback onClickClose = null)
    {
        m_liveOpsChestDiscoverUI.SetCallback(onClickClose);
        m_liveOpsChestDiscoverUI.SetReward(purchase, normalMat, rareMat, lightSeed);
        OpenPopUp(m_liveOpsChestDiscoverUI, style);
    }

    /// <summary>
    /// Reuses the shared error pop-up. The body is the localized generic description, a newline,
    /// then the enum's integer value, so an ERROR_TYPE whose value is 4 adds a second line reading
    /// 4.
    /// </summary>
    public void DisplayLiveOpsErrorPopUp(LiveOpsTokenHunt.ERROR_TYPE errorType, POP_STYLE style)
    {
        string errorTitle = Language.Get("ui_text_genericerror_title", "Game");
        string errorCode = Language.Get("ui_text_genericerror_desc", "Game") + "\n" + (int)errorType;
        m_errorPopUp.SetData(errorTitle, errorCode);
        OpenPopUp(m_errorPopUp, style);
    }

    public void DisplayLiveOpsTutorialPopUp(POP_STYLE style)
    {
        if (m_liveOpsTutorialPopup != null)
        {
            OpenPopUp(m_liveOpsTutorialPopup, style);
        }
    }

    public void DisplayLiveOpsPromoPopUp(POP_STYLE style)
    {
        if (m_liveOpsPromoPopup != null)
        {
            OpenPopUp(m_liveOpsPromoPopup, style);
        }
    }

    public void DisplayTokenHuntLeaderboardPopUp(POP_STYLE style)
    {
        if (m_tokenHuntLeaderboardPopUp != null)
        {
            OpenPopUp(m_tokenHuntLeaderboardPopUp, style);
        }
    }

    public void DisplayTokenHuntPrevLeaderboardPopUp(POP_STYLE style)
    {
        if (m_tokenHuntPrevLeaderboardPopUp != null)
        {
            OpenPopUp(m_tokenHuntPrevLeaderboardPopUp, style);
        }
    }

    /// <summary>
    /// The ranked member is passed in before the detail pop-up opens.
    /// </summary>
    public void DisplayTokenHuntLeaderboardDetailPopUp(TokenHuntRankingMember rankMember, POP_STYLE style)
    {
        if (m_tokenHuntLeaderboardDetailPopUp != null)
        {
            m_tokenHuntLeaderboardDetailPopUp.SetData(rankMember);
            OpenPopUp(m_tokenHuntLeaderboardDetailPopUp, style);
        }
    }

    /// <summary>
    /// Re-forms the right panel, not the left, and applies the glow flag even when hiding.
    /// </summary>
    public void DisplayCovidMaskButtonUI(bool flag, bool showWithGlow = false)
    {
        m_covidMaskButtonUI.ShowWithGlow(showWithGlow);
        m_covidMaskButtonUI.SetActive(flag);
        UpdateHUDRightPanel();
    }

    public void DisplayCovidMaskMainPopUp(POP_STYLE style)
    {
        if (m_covidMaskMainPopUp != null)
        {
            OpenPopUp(m_covidMaskMainPopUp, style);
        }
    }

    /// <summary>
    /// Same double check as the other intro overlays, against the May covid event ID.
    /// </summary>
    public void DisplayMayCovidIntroOverlay()
    {
        if (m_mayCovidIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("MAY_COVID_19"))
        {
            OpenOverlay(m_mayCovidIntroOverlay);
        }
    }

    /// <summary>
    /// May covid button, same event-button pattern.
    /// </summary>
    public void DisplayMayCovidButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_mayCovidButtonUI.ShowWithGlow(showWithGlow);
            m_mayCovidButtonUI.SetActive(flag);
        }
        else
        {
            m_mayCovidButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();

    }

    /// <summary>
    /// Gated on the event being active like the other main event pop-ups.
    /// </summary>
    public void DisplayMayCovidMainPopUp(POP_STYLE style)
    {
        if (m_mayCovidMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("MAY_COVID_19"))
        {
            OpenPopUp(m_mayCovidMainPopUp, style);
        }
    }

    public void DisplayMayCovidAdsUI(POP_STYLE style)
    {
        if (m_mayCovidAdsUI != null)
        {
            OpenPopUp(m_mayCovidAdsUI, style);
        }
    }

    /// <summary>
    /// Sets material and token cost, then opens with POP_STYLE.Stack; the style argument is not
    /// read.
    /// </summary>
    public void DisplayMayCovidMaterialShopDetailPopUp(MaterialData matData, int tokenCost, POP_STYLE style)
    {
        m_mayCovidMaterialShopDetailPopUp.SetMaterialData(matData);
        m_mayCovidMaterialShopDetailPopUp.SetTokenCost(tokenCost);
        OpenPopUp(m_mayCovidMaterialShopDetailPopUp, POP_STYLE.Stack);
    }

    /// <summary>
    /// Opens only when assigned and the Fairy Day event is active.
    /// </summary>
    public void DisplayFairyDayIntroOverlay()
    {
        if (m_fairyDayIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FAIRY_DAY_2020"))
        {
            OpenOverlay(m_fairyDayIntroOverlay);
        }
    }

    /// <summary>
    /// Fairy Day button, same event-button pattern.
    /// </summary>
    public void DisplayFairyDayButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_fairyDayButtonUI.ShowWithGlow(showWithGlow);
            m_fairyDayButtonUI.SetActive(flag);
        }
        else
        {
            m_fairyDayButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Gated on the event being active like the other main event pop-ups.
    /// </summary>
    public void DisplayFairyDayMainPopUp(POP_STYLE style)
    {
        if (m_fairyDayMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FAIRY_DAY_2020"))
        {
            OpenPopUp(m_fairyDayMainPopUp, style);
        }
    }

    public void DisplayFairyDayAdsUI(POP_STYLE style)
    {
        if (m_fairyDayAdsUI != null)
        {
            OpenPopUp(m_fairyDayAdsUI, style);
        }
    }

    /// <summary>
    /// Sets material and token cost, then opens with POP_STYLE.Stack; the style argument is not
    /// read.
    /// </summary>
    public void DisplayFairyDayMaterialShopDetailPopUp(MaterialData matData, int tokenCost, POP_STYLE style)
    {
        m_fairyDayMaterialShopDetailPopUp.SetMaterialData(matData);
        m_fairyDayMaterialShopDetailPopUp.SetTokenCost(tokenCost);
        OpenPopUp(m_fairyDayMaterialShopDetailPopUp, POP_STYLE.Stack);
    }

    /// <summary>
    /// Defaults to Stack and only checks the reference.
    /// </summary>
    public void DisplayFairyDayWandUpgradePopUp(POP_STYLE style = POP_STYLE.Stack)
    {
        if (m_fairyDayWandUpgradePopUp != null)
        {
            OpenPopUp(m_fairyDayWandUpgradePopUp, style);
        }
    }

    public void DisplayFairyDayWandUpgDiscoverPopUp(POP_STYLE style)
    {
        if (m_fairyDayWandUpgDiscoverPopUp != null)
        {
            OpenPopUp(m_fairyDayWandUpgDiscoverPopUp, style);
        }
    }

    /// <summary>
    /// Rio Carnival button, same event-button pattern.
    /// </summary>
    public void DisplayRioCarnivalButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_rioCarnivalButtonUI.ShowWithGlow(showWithGlow);
            m_rioCarnivalButtonUI.SetActive(flag);
        }
        else
        {
            m_rioCarnivalButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayRioCarnivalIAPButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_rioCarnivalIAPButtonUI.ShowWithGlow(showWithGlow);
            m_rioCarnivalIAPButtonUI.SetActive(flag);
        }
        else
        {
            m_rioCarnivalIAPButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Gated on the event being active like the other main event pop-ups.
    /// </summary>
    public void DisplayRioCarnivalMainPopUp(POP_STYLE style)
    {
        if (m_rioCarnivalMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RIO_CARNIVAL_2019"))
        {
            OpenPopUp(m_rioCarnivalMainPopUp, style);
        }
    }

    /// <summary>
    /// Both the event's own dress data and the general dress data go to the detail view before it
    /// opens.
    /// </summary>
    public void DisplayRioCarnivalDetailUI(RioCarnivalDressData rioCarnivalDressData, DressData dressData, POP_STYLE style)
    {
        if (m_rioCarnivalDetailUI != null)
        {
            m_rioCarnivalDetailUI.SetDressViewType(rioCarnivalDressData, dressData);
            OpenPopUp(m_rioCarnivalDetailUI, style);
        }
    }

    public void DisplayRioBirdUpgradePopUp(POP_STYLE style)
    {
        if (m_rioBirdUpgradePopUp != null)
        {
            OpenPopUp(m_rioBirdUpgradePopUp, style);
        }
    }

    public void DisplayRioBirdUpgradeDiscoverPopUp(POP_STYLE style)
    {
        if (m_rioBirdUpgradeDiscoverPopUp != null)
        {
            OpenPopUp(m_rioBirdUpgradeDiscoverPopUp, style);
        }
    }

    /// <summary>
    /// Opens only when assigned and the Rio Carnival event is active.
    /// </summary>
    public void DisplayRioCarnivalIntroOverlay()
    {
        if (m_rioCarnivalIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RIO_CARNIVAL_2019"))
        {
            OpenOverlay(m_rioCarnivalIntroOverlay);
        }
    }

    public void DisplayRioCarnivalIAPPopUp(POP_STYLE style)
    {
        if (m_rioCarnivalIAPPopUp != null)
        {
            OpenPopUp(m_rioCarnivalIAPPopUp, style);
        }
    }

    public void DisplayRioCarnivalAdsUI(POP_STYLE style)
    {
        if (m_rioCarnivalAdsUI != null)
        {
            OpenPopUp(m_rioCarnivalAdsUI, style);
        }
    }

    /// <summary>
    /// Gated on the event being active like the other main event pop-ups.
    /// </summary>
    public void DisplayRamadanMainPopUp(POP_STYLE style)
    {
        if (m_ramadanMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RAMADAN_2019"))
        {
            OpenPopUp(m_ramadanMainPopUp, style);
        }
    }

    /// <summary>
    /// Ramadan IAP button, same glow-on-show pattern.
    /// </summary>
    public void DisplayRamadanIAPButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_ramadanIAPButtonUI.ShowWithGlow(showWithGlow);
            m_ramadanIAPButtonUI.SetActive(flag);
        }
        else
        {
            m_ramadanIAPButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayRamadanEventButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_ramadanEventButtonUI.ShowWithGlow(showWithGlow);
            m_ramadanEventButtonUI.SetActive(flag);
        }
        else
        {
            m_ramadanEventButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayRamadanIAPPopUp(POP_STYLE style)
    {
        if (m_ramadanIAPPopUp != null)
        {
            OpenPopUp(m_ramadanIAPPopUp, style);
        }
    }

    public void DisplayRamadanAdsUI(POP_STYLE style)
    {
        if (m_ramadanAdsUI != null)
        {
            OpenPopUp(m_ramadanAdsUI, style);
        }
    }

    /// <summary>
    /// Opens only when assigned and the Ramadan event is active.
    /// </summary>
    public void DisplayRamadanIntroOverlay()
    {
        if (m_ramadanIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RAMADAN_2019"))
        {
            OpenOverlay(m_ramadanIntroOverlay);
        }
    }

    /// <summary>
    /// Opens only when assigned and the summer event is active.
    /// </summary>
    public void DisplaySummerDayIntroOverlay()
    {
        if (m_summerDayIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("SUMMER_2020"))
        {
            OpenOverlay(m_summerDayIntroOverlay);
        }
    }

    /// <summary>
    /// Gated on the event being active like the other main event pop-ups.
    /// </summary>
    public void DisplaySummerDayMainPopUp(POP_STYLE style)
    {
        if (m_summerDayMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("SUMMER_2020"))
        {
            OpenPopUp(m_summerDayMainPopUp, style);
        }
    }

    /// <summary>
    /// Defaults to Stack and only checks the reference.
    /// </summary>
    public void DisplaySummerDayTokenUpgradePopUp(POP_STYLE style = POP_STYLE.Stack)
    {
        if (m_summerTokenUpgradePopUp != null)
        {
            OpenPopUp(m_summerTokenUpgradePopUp, style);
        }

    }

    public void DisplaySummerDayTokenUpgDiscoverPopUp(POP_STYLE style)
    {
        if (m_summerTokenUpgDiscoverPopUp != null)
        {
            OpenPopUp(m_summerTokenUpgDiscoverPopUp, style);
        }
    }

    /// <summary>
    /// Null-checked; material data is set before it opens, stacked by default.
    /// </summary>
    public void DisplaySummerDayMaterialDetailPopUp(MaterialData data, POP_STYLE style = POP_STYLE.Stack)
    {
        if (m_summerDayMaterialDetailPopUp != null)
        {
            m_summerDayMaterialDetailPopUp.SetMaterialData(data);
            OpenPopUp(m_summerDayMaterialDetailPopUp, style);
        }
    }

    public void DisplaySummerDayAdsUI(POP_STYLE style)
    {
        if (m_summerDayAdsUI != null)
        {
            OpenPopUp(m_summerDayAdsUI, style);
        }
    }

    /// <summary>
    /// Summer button, same event-button pattern.
    /// </summary>
    public void DisplaySummerDayButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_summerDayButtonUI.ShowWithGlow(showWithGlow);
            m_summerDayButtonUI.SetActive(flag);
        }
        else
        {
            m_summerDayButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// The close callback and the gift contents, including a gem amount, are set before the mail
    /// pop-up opens. No null check, so it must be assigned.
    /// </summary>
    public void DisplayMailDiscoverPopUp(ChestPurchaseResult purchase, GuildPurchasedMaterial[] material, int lightSeed, int gem, POP_STYLE style, Callback onClickClose = null)
    {
        m_mailDiscoverUI.SetCallback(onClickClose);
        m_mailDiscoverUI.SetGift(purchase, material, lightSeed, gem);
        OpenPopUp(m_mailDiscoverUI, style);
    }

    /// <summary>
    /// Gated on the event being active like the other main event pop-ups.
    /// </summary>
    public void DisplayMidAutumnMainPopUp(POP_STYLE style)
    {
        if (m_midAutumnMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("MID_AUTUMN_2019"))
        {
            OpenPopUp(m_midAutumnMainPopUp, style);
        }
    }

    public void DisplayMidAutumnIAPButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_midAutumnIAPButtonUI.ShowWithGlow(showWithGlow);
            m_midAutumnIAPButtonUI.SetActive(flag);
        }
        else
        {
            m_midAutumnIAPButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayMidAutumnEventButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_midAutumnEventButtonUI.ShowWithGlow(showWithGlow);
            m_midAutumnEventButtonUI.SetActive(flag);
        }
        else
        {
            m_midAutumnEventButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayMidAutumnIAPPopUp(POP_STYLE style)
    {
        if (m_midAutumnIAPPopUp != null)
        {
            OpenPopUp(m_midAutumnIAPPopUp, style);
        }
    }

    public void DisplayMidAutumnAdsUI(POP_STYLE style)
    {
        if (m_midAutumnAdsUI != null)
        {
            OpenPopUp(m_midAutumnAdsUI, style);
        }
    }

    /// <summary>
    /// Opens only when assigned and the Mid Autumn event is active.
    /// </summary>
    public void DisplayMidAutumnIntroOverlay()
    {
        if (m_midAutumnIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("MID_AUTUMN_2019"))
        {
            OpenOverlay(m_midAutumnIntroOverlay);
        }
    }

    /// <summary>
    /// Gated on the event being active like the other main event pop-ups.
    /// </summary>
    public void DisplayThanksGivingMainPopUp(POP_STYLE style)
    {
        if (m_thanksGivingMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("THANKS_GIVING_2019"))
        {
            OpenPopUp(m_thanksGivingMainPopUp, style);
        }
    }

    public void DisplayThanksGivingIAPButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_thanksGivingIAPButtonUI.ShowWithGlow(showWithGlow);
            m_thanksGivingIAPButtonUI.SetActive(flag);
        }
        else
        {
            m_thanksGivingIAPButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayThanksGivingButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_thanksGivingButtonUI.ShowWithGlow(showWithGlow);
            m_thanksGivingButtonUI.SetActive(flag);
        }
        else
        {
            m_thanksGivingButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayThanksGivingIAPPopUp(POP_STYLE style)
    {
        if (m_thanksGivingIAPPopUp != null)
        {
            OpenPopUp(m_thanksGivingIAPPopUp, style);
        }
    }

    public void DisplayThanksGivingAdsUI(POP_STYLE style)
    {
        if (m_thanksGivingAdsUI != null)
        {
            OpenPopUp(m_thanksGivingAdsUI, style);
        }
    }

    /// <summary>
    /// Opens only when assigned and the Thanks Giving event is active.
    /// </summary>
    public void DisplayThanksGivingIntroOverlay()
    {
        if (m_thanksGivingIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("THANKS_GIVING_2019"))
        {
            OpenOverlay(m_thanksGivingIntroOverlay);
        }
    }

    /// <summary>
    /// Forest Day button, same event-button pattern.
    /// </summary>
    public void DisplayForestDayButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_forestDayButtonUI.ShowWithGlow(showWithGlow);
            m_forestDayButtonUI.SetActive(flag);
        }
        else
        {
            m_forestDayButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayForestDayIAPButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_forestDayIAPButtonUI.ShowWithGlow(showWithGlow);
            m_forestDayIAPButtonUI.SetActive(flag);
        }
        else
        {
            m_forestDayIAPButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Opens only when assigned and the Forest Day event is active.
    /// </summary>
    public void DisplayForestDayIntroOverlay()
    {
        if (m_forestDayIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FOREST_DAY_2020"))
        {
            OpenOverlay(m_forestDayIntroOverlay);
        }
    }

    public void DisplayForestDayMainPopUp(POP_STYLE style)
    {
        if (m_forestDayMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FOREST_DAY_2020"))
        {
            OpenPopUp(m_forestDayMainPopUp, style);
        }
    }

    public void DisplayForestDayIAPPopUp(POP_STYLE style)
    {
        if (m_forestDayIAPPopUp != null)
        {
            OpenPopUp(m_forestDayIAPPopUp, style);
        }
    }

    public void DisplayForestAdsUI(POP_STYLE style)
    {
        if (m_forestDayAdsUI != null)
        {
            OpenPopUp(m_forestDayAdsUI, style);
        }
    }

    /// <summary>
    /// Evmevan Day button, same event-button pattern.
    /// </summary>
    public void DisplayEvmevanDayButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_evmevanDayButtonUI.ShowWithGlow(showWithGlow);
            m_evmevanDayButtonUI.SetActive(flag);
        }
        else
        {
            m_evmevanDayButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    public void DisplayEvmevanDayIAPButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_evmevanDayIAPButtonUI.ShowWithGlow(showWithGlow);
            m_evmevanDayIAPButtonUI.SetActive(flag);
        }
        else
        {
            m_evmevanDayIAPButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Opens only when assigned and the Evmevan Day event is active.
    /// </summary>
    public void DisplayEvmevanDayIntroOverlay()
    {
        if (m_evmevanDayIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EVMEVAN_DAY_2020"))
        {
            OpenOverlay(m_evmevanDayIntroOverlay);
        }
    }

    public void DisplayEvmevanDayIAPPopUp(POP_STYLE style)
    {
        if (m_evmevanDayIAPPopUp != null)
        {
            OpenPopUp(m_evmevanDayIAPPopUp, style);
        }
    }

    public void DisplayEvmevanDayMainPopUp(POP_STYLE style)
    {
        if (m_evmevanDayMainPopUp != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EVMEVAN_DAY_2020"))
        {
            OpenPopUp(m_evmevanDayMainPopUp, style);
        }
    }

    public void DisplayEvmevanAdsUI(POP_STYLE style)
    {
        if (m_evmevanDayAdsUI != null)
        {
            OpenPopUp(m_evmevanDayAdsUI, style);
        }
    }

    /// <summary>
    /// Material data and token cost are set, then the pop-up opens with the style the caller
    /// passed. No null check here.
    /// </summary>
    public void DisplayEvmevanDayMaterialDetailPopUp(MaterialData matData, int tokenCost, POP_STYLE style)
    {
        m_evmevanDayMaterialDetailPopUp.SetMaterialData(matData);
        m_evmevanDayMaterialDetailPopUp.SetTokenCost(tokenCost);
        OpenPopUp(m_evmevanDayMaterialDetailPopUp, style);
    }

    /// <summary>
    /// Dress-up event button, same event-button pattern.
    /// </summary>
    public void DisplayInstaDressButtonUI(bool flag, bool showWithGlow = false)
    {
        if (flag)
        {
            m_instaDressButtonUI.ShowWithGlow(showWithGlow);
            m_instaDressButtonUI.SetActive(flag);
        }
        else
        {
            m_instaDressButtonUI.SetActive(flag);
        }

        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Defaults to Stack; only the reference is checked, not the event state.
    /// </summary>
    public void DisplayInstaDressUI(POP_STYLE style = POP_STYLE.Stack)
    {
        if (m_instaDressUI != null)
        {
            OpenPopUp(m_instaDressUI, style);
        }
    }

    /// <summary>
    /// Opens only when assigned and the dress-up event is active.
    /// </summary>
    public void DisplayInstaDressIntroOverlay()
    {
        if (m_instaDressIntroOverlay != null && MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("INSTA_DRESS_2020"))
        {
            OpenOverlay(m_instaDressIntroOverlay);
        }
    }

    /// <summary>
    /// Both data objects are passed to SetViewType before the detail view opens.
    /// </summary>
    public void DisplayInstaDressDetailUI(InstaDressData instaDressData, DressData dressData, POP_STYLE style)
    {
        if (m_instaDressDetailUI != null)
        {
            m_instaDressDetailUI.SetViewType(instaDressData, dressData);
            OpenPopUp(m_instaDressDetailUI, style);
        }
    }

    public void DisplayInstaDressCamUpgradePopUp(POP_STYLE style = POP_STYLE.Stack)
    {
        if (m_instaDressCamUpgradePopUp != null)
        {
            OpenPopUp(m_instaDressCamUpgradePopUp, style);
        }
    }

    public void DisplayInstaDressCamUpgradeDiscoverPopUp(POP_STYLE style)
    {
        if (m_instaDressCamUpgDiscoverPopUp != null)
        {
            OpenPopUp(m_instaDressCamUpgDiscoverPopUp, style);
        }
    }

    public void DisplayInstaDressAdsUI(POP_STYLE style)
    {
        if (m_instaDressAdsUI != null)
        {
            OpenPopUp(m_instaDressAdsUI, style);
        }
    }

    /// <summary>
    /// Null-checked; material data is set first, stacked by default.
    /// </summary>
    public void DisplayInstaDressMaterialDetailPopUp(MaterialData data, POP_STYLE style = POP_STYLE.Stack)
    {
        if (m_instaMaterialDetailPopUp != null)
        {
            m_instaMaterialDetailPopUp.SetMaterialData(data);
            OpenPopUp(m_instaMaterialDetailPopUp, style);
        }
    }

    /// <summary>
    /// Hide receives the inverse of flag, so true shows the button; the left panel is re-formed
    /// afterwards.
    /// </summary>
    public void DisplayAvatarButtonUI(bool flag)
    {
        m_avatarButtonUI.Hide(!flag);
        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// Activates the restart prompt's GameObject directly; it is not on the pop-up stack.
    /// </summary>
    public void DisplayRestartPromptUI()
    {
        m_restartPromptUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// Activated directly. SpawnBlessingForLightUpTutorial can hold its animation through
    /// m_pauseBlessingAnimationForTutorial.
    /// </summary>
    public void DisplayBlessingDiscoverUI()
    {
        m_blessingDiscoverUI.Activate();
    }

    /// <summary>
    /// The relic amount is set before activation; SpawnRelicPromptForLightUpTutorial can pause it
    /// with SetPause.
    /// </summary>
    public void DisplayPrestigeRelicDiscoverUI(int relic)
    {
        m_prestigeRelicDiscoverUI.SetAmount(relic);
        m_prestigeRelicDiscoverUI.Activate();
    }

    /// <summary>
    /// Displayed directly by the prompt itself, outside the pop-up stack.
    /// </summary>
    public void DisplayNewWorldPrompt()
    {
        m_newWorldPrompt.Display();
    }

    /// <summary>
    /// Returns the top of the stack, or null when it is empty; the count check avoids Stack.Peek
    /// throwing InvalidOperationException on an empty stack.
    /// </summary>
    public PopUpBase GetCurrentPopUp()
    {
        if (m_popUpList.Count > 0)
        {
            return m_popUpList.Peek();
        }
        return null;
    }

    /// <summary>
    /// True only when the stack is empty. Pop-ups kept beneath a SwitchKeep still count, even
    /// though they are closed.
    /// </summary>
    public bool IsAllPopUpClear()
    {
        return (m_popUpList.Count == 0);
    }

    /// <summary>
    /// Compares references with the top; false for an empty stack and for a pop-up that is in the
    /// stack but not on top.
    /// </summary>
    public bool CheckCurrentPopUp(PopUpBase popUp)
    {
        if (m_popUpList.Count == 0) return false;
        if (m_popUpList.Peek() == popUp)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens popUp according to style or, when it is already in the stack, unwinds to it. Callers
    /// pass in any data first; this method only positions, records, pushes and opens.
    /// </summary>
    private void OpenPopUp(PopUpBase popUp, POP_STYLE style)
    {
        // Asking for a pop-up that is already in the stack, even buried, unwinds the stack instead
        // of adding a second entry; the style argument is not used on this path.
        if (m_popUpList.Contains(popUp))
        {
            Debug.Log("[STAGE_MANAGER_UI] Closing pop up in the stack till designated pop up found!!");
            // close all pop up above the selected pop up
            bool found = false;
            // Each pass either reaches popUp or closes the current top through ClosePopUp. With A,
            // B, C stacked and A requested, C closes, then B, then A is found. The empty-stack
            // check stops the loop if the stack runs out.
            while (!found)
            {
                PopUpBase next = m_popUpList.Peek();
                if (next == popUp)
                {
                    found = true;
                    // The target's own stored style decides: a pop-up that was opened with
                    // SwitchKeep gets Open, any other gets Focus.
                    if (next.m_popUpState == POP_STYLE.SwitchKeep)
                    {
                        next.Open();
                    }
                    else
                    {
                        next.Focus();
                    }
                }
                else
                {
                    ClosePopUp();
                    if (m_popUpList.Count == 0)
                    {
                        found = true;
                    }
                }
            }
        }
        else
        {
            // New pop-up: how it joins the stack depends on style.
            if (style == POP_STYLE.Stack)
            {
                // set position and surrounded background
                float posZ              = BEGIN_Z_POS + m_popUpList.Count * STACK_OFFSET;
                // posZ above is -80 plus -30 per pop-up already open, so -140 with two open. Only
                // the local Z is replaced; x and y keep the position set in the scene.
                Vector3 startPos        = popUp.transform.localPosition;
                startPos.z              = posZ;
                popUp.transform.localPosition = startPos;


                // The style is recorded before the push so ClosePopUp can later tell how this
                // pop-up was opened.
                popUp.m_popUpState      = style;
                m_popUpList.Push(popUp);
                // Open runs after the push, so anything Open checks through GetCurrentPopUp or
                // CheckCurrentPopUp already sees this pop-up on top.
                popUp.Open();
            }
            else if (style == POP_STYLE.Switch)
            {
                // With nothing to replace, Switch falls back to Stack, and the pop-up is then
                // recorded as Stack rather than Switch.
                if (m_popUpList.Count == 0)
                {
                    OpenPopUp(popUp, POP_STYLE.Stack);
                }
                else
                {
                    // Replace in place: the top is closed and popped whatever Close returns, and
                    // the new pop-up takes its world position, Z included. The stack keeps the
                    // same count and the new pop-up sits where the old one was.
                    PopUpBase currentPopUp      = m_popUpList.Peek();
                    currentPopUp.Close();
                    m_popUpList.Pop();
                    popUp.transform.position    = currentPopUp.transform.position;
                    popUp.m_popUpState          = POP_STYLE.Switch;
                    m_popUpList.Push(popUp);
                    popUp.Open();
                }
            }
            else if (style == POP_STYLE.SwitchKeep)
            {
                // SwitchKeep on an empty stack also falls back to a plain Stack opening.
                if (m_popUpList.Count == 0)
                {
                    OpenPopUp(popUp, POP_STYLE.Stack);
                }
                else
                {
                    // The top is closed but stays in the stack beneath the new one, which copies
                    // its world position. The stack grows by one, but the new pop-up does not move
                    // a further STACK_OFFSET step.
                    PopUpBase currentPopUp      = m_popUpList.Peek();
                    currentPopUp.Close();
                    popUp.transform.position    = currentPopUp.transform.position;
                    // Marking this SwitchKeep tells ClosePopUp to call Open, not Focus, on the
                    // pop-up below when this one closes, because that one was closed here.
                    popUp.m_popUpState          = POP_STYLE.SwitchKeep;
                    m_popUpList.Push(popUp);
                    popUp.Open();
                }
            }
        }
    }

    /// <summary>
    /// Closes the top pop-up. Close may refuse by returning false, and then the stack is left as it
    /// was. At least one pop-up must be in the stack, because Stack.Peek throws
    /// InvalidOperationException when empty; Update checks Count before calling.
    /// </summary>
    public void ClosePopUp()
    {
        PopUpBase currPopUp = m_popUpList.Peek();
        if (currPopUp.Close())
        {
            m_popUpList.Pop();
        }
        else
        {
            return;
        }

        // Open any existing popups
        if (m_popUpList.Count > 0)
        {
            PopUpBase nextPopUp = m_popUpList.Peek();
            // The closed pop-up's own style decides. If it was opened with SwitchKeep, the one
            // below was closed at that time and needs Open; otherwise it stayed open underneath
            // and only needs Focus.
            if (currPopUp.m_popUpState == POP_STYLE.SwitchKeep)
            {
                nextPopUp.Open();
            }
            else
            {
                nextPopUp.Focus();
            }
        }

        // Once the last pop-up is gone, any pending check is stopped and a new one started, so
        // several closes in quick succession lead to a single tutorial check 0.2 s after the last
        // of them.
        if (m_popUpList.Count == 0)
        {
            if (m_checkForTutorialRoutine != null)
            {
                StopCoroutine(m_checkForTutorialRoutine);
                m_checkForTutorialRoutine = null;
            }

            if (m_checkForTutorialRoutine == null)
            {
                m_checkForTutorialRoutine = StartCoroutine(CheckForTutorialAfterEmptyPopUp());
            }
        }
    }

    /// <summary>
    /// The count is read once, then every pop-up is closed and popped from the top down, whatever
    /// Close returns. The tutorial check runs at once instead of after ClosePopUp's delay, and a
    /// delayed check that is already pending is left running.
    /// </summary>
    public void CloseAllPopUp()
    {
        int size = m_popUpList.Count;
        for (int i=0; i<size; i++)
        {
            m_popUpList.Peek().Close();
            m_popUpList.Pop();
        }

        ManagerBase<TutorialManager>.Instance.CheckAllTutorial();
    }

    /// <summary>
    /// WaitForSeconds follows Time.timeScale, so the 0.2 s is game time. After the check, the
    /// handle is cleared so ClosePopUp knows nothing is pending.
    /// </summary>
    IEnumerator CheckForTutorialAfterEmptyPopUp()
    {
        yield return new WaitForSeconds(0.2f);
        // re-init tutorial
        ManagerBase<TutorialManager>.Instance.CheckAllTutorial();
        m_checkForTutorialRoutine = null;
    }

    /// <summary>
    /// The reward is set before the overlay is queued. If another overlay is already showing, this
    /// one waits in m_overlayList until it reaches the front.
    /// </summary>
    public void DisplayTutorialMissionRewardUI(TutorialMission mission)
    {
        m_tutorialMissionRewardUI.SetReward(mission);
        OpenOverlay(m_tutorialMissionRewardUI);
    }

    /// <summary>
    /// Queued like any overlay; it opens at once only if no other overlay is listed.
    /// </summary>
    public void DisplayDailyRewardUI()
    {
        OpenOverlay(m_dailyRewardUI);
    }

    /// <summary>
    /// Every overlay gets OVERLAY_Z_POS. An overlay already in the list is not added again, and
    /// Open runs only when the list holds exactly one entry. With A showing, opening B queues it;
    /// closing A then opens B.
    /// </summary>
    public void OpenOverlay(OverlayBase overlay)
    {
        overlay.transform.SetLocalPositionZ(OVERLAY_Z_POS);
        if (!m_overlayList.Contains(overlay))
        {
            m_overlayList.Add(overlay);
        }
        if (m_overlayList.Count == 1)
        {
            overlay.Open();
        }
    }

    /// <summary>
    /// Close is called even if the overlay was never listed. After removal, the overlay now at
    /// index 0 gets Open, which is how queued overlays appear in the order they were requested.
    /// </summary>
    public void CloseOverlay(OverlayBase overlay)
    {
        overlay.Close();
        if (m_overlayList.Contains(overlay))
        {
            m_overlayList.Remove(overlay);
        }
        if (m_overlayList.Count > 0)
        {
            m_overlayList[0].Open();
        }
    }

    /// <summary>
    /// The glow flag is applied even when hiding, then the left panel is re-formed.
    /// </summary>
    public void DisplayGuildButtonUI(bool flag, bool showWithGlow = false)
    {
        m_guildButtonUI.ShowWithGlow(showWithGlow);
        m_guildButtonUI.SetActive(flag);
        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// forceSearch is passed to the search UI before it opens.
    /// </summary>
    public void DisplayGuildSearchUI(bool forceSearch, POP_STYLE style)
    {
        m_guildSearchUI.SetForceSearch(forceSearch);
        OpenPopUp(m_guildSearchUI, style);
    }

    /// <summary>
    /// Page type and guild data are set before OpenPopUp, so the main guild UI opens on the
    /// requested page with that guild's data.
    /// </summary>
    public void DisplayGuildMainUI(GuildMainUI.PAGE_TYPE pageType, Guild guildData, POP_STYLE style)
    {
        m_guildMainUI.SetPageType(pageType);
        m_guildMainUI.SetGuildData(guildData);
        OpenPopUp(m_guildMainUI, style);
    }

    /// <summary>
    /// Plays the guild tree page's particles for amount and then its light seed pool particle. It
    /// does not check whether the guild UI is open.
    /// </summary>
    public void SpawnLightSeedFromPool(int amount)
    {
        m_guildMainUI.m_guildTreePage.PlayParticle(amount);
        m_guildMainUI.m_guildTreePage.m_lightSeedPoolParticle.Play();
    }

    public void DisplayGuildMemberUI(POP_STYLE style)
    {
        OpenPopUp(m_guildMemberUI, style);
    }

    /// <summary>
    /// The member is set on the detail pop-up before it opens.
    /// </summary>
    public void DisplayGuildMemberDetailPopUp(GuildMember member, POP_STYLE style)
    {
        m_guildMemberDetailPopUp.SetMember(member);
        OpenPopUp(m_guildMemberDetailPopUp, style);
    }

    /// <summary>
    /// The member position is passed in before the pop-up opens; the leave pop-up below does the
    /// same.
    /// </summary>
    public void DisplayGuildDetailPopUp(GuildMember.POSITION_TYPE position, POP_STYLE style)
    {
        m_guildDetailPopUp.SetPosition(position);
        OpenPopUp(m_guildDetailPopUp, style);
    }

    public void DisplayGuildLeavePopUp(GuildMember.POSITION_TYPE position, POP_STYLE style)
    {
        m_guildLeavePopUp.SetPosition(position);
        OpenPopUp(m_guildLeavePopUp, style);
    }

    /// <summary>
    /// Text and callback are stored on the shared prompt before it opens.
    /// </summary>
    public void DisplayGuildPromptPopUp(string text, Action callback, POP_STYLE style)
    {
        m_guildPromptPopUp.SetVariables(text, callback);
        OpenPopUp(m_guildPromptPopUp, style);
    }

	public void DisplayGuildAffectionPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildAffectionPopUp, style);
    }

    public void DisplayGuildLightSeedPoolPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildLightSeedPopUp, style);
    }

    public void DisplayGuildNewMemberPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildNewMemberPopUp, style);
    }

    public void DisplayGuildWelcomePopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildWelcomePopUp, style);
    }

    /// <summary>
    /// The requested shop page is set before the guild shop opens.
    /// </summary>
    public void DisplayGuildShopPopUp(GuildShopPopUp.PAGE pageType, POP_STYLE style)
    {
        m_guildShopPopUp.SetPageType(pageType);
        OpenPopUp(m_guildShopPopUp, style);
    }

    public void DisplayGuildMaterialDetailPopUp(MaterialData matData, POP_STYLE style)
    {
        m_guildMaterialDetailPopUp.SetMaterialData(matData);
        OpenPopUp(m_guildMaterialDetailPopUp, style);
    }

    /// <summary>
    /// Materials are passed in first; defaults to Stack.
    /// </summary>
    public void DisplayGuildMaterialDiscoverPopUp(GuildPurchasedMaterial[] datas, POP_STYLE style = POP_STYLE.Stack)
    {
        m_guildMaterialDiscoverPopUp.SetVariables(datas);
        OpenPopUp(m_guildMaterialDiscoverPopUp, style);
    }

    public void DisplayGuildRequestPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildRequestPopUp, style);
    }

    public void DisplayGuildAffectionSenderPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildAffectionSenderPopUp, style);
    }

    /// <summary>
    /// The inviting guild is set before the pop-up opens.
    /// </summary>
    public void DisplayGuildInvitationPopUp(Guild guild, POP_STYLE style)
    {
        m_guildInvitationPopUp.SetGuild(guild);
        OpenPopUp(m_guildInvitationPopUp, style);
    }

    /// <summary>
    /// Same shape as the guild prompt, but with a Callback instead of an Action.
    /// </summary>
    public void DisplayGuildNotifyPopUp(string text, Callback callback, POP_STYLE style)
    {
        m_guildNotifyPopUp.SetVariables(text, callback);
        OpenPopUp(m_guildNotifyPopUp, style);
    }

    public void DisplayGuildPenaltyPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildPenaltyPopUp, style);
    }

    public void DisplayGuildBossPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildBossPopUp, style);
    }

    public void DisplayGuildBossVictoryPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildBossVictoryPopUp, style);
    }

    /// <summary>
    /// The victory flag is set on the damage pop-up before it opens; note that style comes first in
    /// this signature.
    /// </summary>
    public void DisplayGuildBossDamagePopUp(POP_STYLE style, bool victory)
    {
        m_guildBossDamagePopUp.SetVictoryState(victory);
        OpenPopUp(m_guildBossDamagePopUp, style);
    }

    public void DisplayGuildChatPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildChatPopUp, style);
    }

    public void DisplayGuildUnlockPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildUnlockPopUp, style);
    }

    public void DisplayGuildRankingPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildRankingPopUp, style);
    }

    public void DisplayGuildEditPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildEditPopUp, style);
    }

    public void DisplayGuildHelpPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildHelpPopUp, style);
    }

    public void DisplayGuildMemberHelpPopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildMemberHelpPopUp, style);
    }

    /// <summary>
    /// The amount is set before opening.
    /// </summary>
    public void DisplayLightSeedDiscoverPopUp(int amount, POP_STYLE style)
    {
        m_lightSeedDiscoverPopUp.Setup(amount);
        OpenPopUp(m_lightSeedDiscoverPopUp, style);
    }

    public void DisplayNotEnoughLightSeedPopUp(POP_STYLE style)
    {
        OpenPopUp(m_notEnoughLightSeedPopUp, style);
    }

    /// <summary>
    /// Dress data and the consume type are passed to SetData before the pop-up opens.
    /// </summary>
    public void DisplayNotEnoughMaterialPopUp(DressData dressData, GuildManager.MATERIAL_CONSUME_TYPE consumeType, POP_STYLE style)
    {
        m_notEnoughMaterialPopUp.SetData(dressData, consumeType);
        OpenPopUp(m_notEnoughMaterialPopUp, style);
    }

    /// <summary>
    /// Two overloads share the guild error pop-up; the second passes an extra input1 value to
    /// SetErrorText along with the description and callback.
    /// </summary>
    public void DisplayGuildErrorPopUp(string errDesc, Callback onClickCallback, POP_STYLE style)
    {
        m_guildErrorPopUp.SetErrorText(errDesc, onClickCallback);
        OpenPopUp(m_guildErrorPopUp, style);
    }

    public void DisplayGuildErrorPopUp(string errDesc, string input1, Callback onClickCallback, POP_STYLE style)
    {
        m_guildErrorPopUp.SetErrorText(errDesc, input1, onClickCallback);
        OpenPopUp(m_guildErrorPopUp, style);
    }

    /// <summary>
    /// true activates the boss HP bar; false calls Reset on it rather than only hiding it.
    /// </summary>
    public void DisplayGuildBossHpUI(bool flag)
    {
        if (flag)
        {
            m_guildBossHpUI.SetActive();
        }
        else
        {
            m_guildBossHpUI.Reset();
        }
    }

    /// <summary>
    /// Refreshes the bar from the HP UI's own data; nothing is passed in.
    /// </summary>
    public void UpdateGuildBossHealth()
    {
        m_guildBossHpUI.UpdateHealthBar();
    }

    /// <summary>
    /// With the default true, the pet damage info is refreshed; false only hides its icon text
    /// GameObject.
    /// </summary>
    public void UpdateGuildBossPetDamage(bool setActive = true)
    {
        if (setActive)
        {
            m_guildBossHpUI.UpdatePetDamageInfo();
        }
        else
        {
            m_guildBossHpUI.m_petDamageIconTxt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both prompts run on m_guildBossPrompt, which is given completeCallback; neither is on the
    /// pop-up stack.
    /// </summary>
    public void DisplayPromptReadyFight(Callback completeCallback)
    {
        m_guildBossPrompt.ActivateReadyFght(completeCallback);
    }

    public void DisplayPromptTimesUp(Callback completeCallback)
    {
        m_guildBossPrompt.ActivateTimesUp(completeCallback);
    }

    /// <summary>
    /// Reward objects are handed over before the pop-up opens.
    /// </summary>
    public void DisplayGuildChestRewardUI(List<MaterialRewardObj> matRewardObjList, POP_STYLE style)
    {
        m_guildChestRewardUI.SetMaterialRewardObjs(matRewardObjList);
        OpenPopUp(m_guildChestRewardUI, style);
    }

    /// <summary>
    /// Detail pop-ups follow one shape from here on: data is set on the pop-up first, then
    /// OpenPopUp opens it with the caller's style.
    /// </summary>
    public void DisplayAutoCreatureDetail(AutoCreatureSlot slot, POP_STYLE style)
    {
        m_autoCreatureDetailUI.SetData(slot);
        OpenPopUp(m_autoCreatureDetailUI, style);
    }

    /// <summary>
    /// The artifact and a callback for refreshing button content are both stored on the detail UI.
    /// </summary>
    public void DisplayArtifactDetail(Artifact artifact, Callback updateButtonContent, POP_STYLE style)
    {
        m_artifactDetailUI.SetData(artifact, updateButtonContent);
        OpenPopUp(m_artifactDetailUI, style);
    }

    public void DisplayPrestigeDetail(POP_STYLE style)
    {
        OpenPopUp(m_prestigeDetailUI, style);
    }

    public void DisplayPrestigeHelpPopup(POP_STYLE style)
    {
        OpenPopUp(m_prestigeHelpPopup, style);
    }

    /// <summary>
    /// The UI type is set before the return gold pop-up opens.
    /// </summary>
    public void DisplayReturnGold(ReturnGoldUI.UIType type, POP_STYLE style)
    {
        m_returnGoldUI.SetUIType(type);
        OpenPopUp(m_returnGoldUI, style);
    }

    /// <summary>
    /// tObj and a bool callback are handed to the ads pop-up; when and with what value the callback
    /// runs is up to AdsBonusUI.
    /// </summary>
    public void DisplayAdsPrompt(UnityEngine.Object tObj, Action<bool> callback, POP_STYLE style)
    {
        m_adsBonusUI.SetData(tObj, callback);
        OpenPopUp(m_adsBonusUI, style);
    }

    public void DisplayPlayerSkillDetail(POP_STYLE style)
    {
        OpenPopUp(m_playerSkilDetailUI, style);
    }

    /// <summary>
    /// The clicked creature item is passed to the fairy detail UI before it opens.
    /// </summary>
    public void DisplayPlayerFairyDetail(PlayerCreatureItemUI playerCreature, POP_STYLE style)
    {
        m_playerFairyDetailUI.SetPlayerFairyDetailUI(playerCreature);
        OpenPopUp(m_playerFairyDetailUI, style);
    }

    public void DisplayAncientFeyDetail(POP_STYLE style)
    {
        OpenPopUp(m_ancientFeyDetailUI, style);
    }

    public void DisplayQueenyDetailUI(POP_STYLE style)
    {
        OpenPopUp(m_queenyDetailUI, style);
    }

    public void DisplayOrbDetailUI(POP_STYLE style)
    {
        OpenPopUp(m_orbDetailUI, style);
    }

    /// <summary>
    /// The staff is set on the detail UI first.
    /// </summary>
    public void DisplayStaffDetailUI(Staff staff, POP_STYLE style)
    {
        m_staffDetailUI.SetStaffDetailUI(staff);
        OpenPopUp(m_staffDetailUI, style);
    }

    public void DisplayDailyMonsterUI(POP_STYLE style)
    {
        OpenPopUp(m_dailyMonsterUI, style);
    }

    /// <summary>
    /// Defaults to Stack, so the shop is pushed over whatever is open.
    /// </summary>
    public void DisplayShopUI(POP_STYLE style = POP_STYLE.Stack)
    {
        OpenPopUp(m_shopUI, style);
    }

    /// <summary>
    /// The missing gem count is set before opening; defaults to Stack.
    /// </summary>
    public void DisplayNotEnoughGemPopUp(int gemNeeded, POP_STYLE style = POP_STYLE.Stack)
    {
        m_notEnoughGemPopUp.SetData(gemNeeded);
        OpenPopUp(m_notEnoughGemPopUp, style);
    }

    /// <summary>
    /// The close callback and the chest type are both set before the discover pop-up opens.
    /// </summary>
    public void DisplayDiscoverChestPopUp(ChestPurchaseResult purchase, ChestDiscoverUI.CHEST_TYPE chestType, POP_STYLE style, Callback onClickClose = null)
    {
        m_chestDiscoverPopUp.SetCallback(onClickClose);
        m_chestDiscoverPopUp.SetChestType(purchase, chestType);
        OpenPopUp(m_chestDiscoverPopUp, style);
    }

    public void DisplayDailyGemPopUp(POP_STYLE style)
    {
        OpenPopUp(m_dailyGemUI, style);
    }

    /// <summary>
    /// Hide receives !flag, so true shows the settings button. The panel is not re-formed here.
    /// </summary>
    public void DisplaySettingsButton(bool flag)
    {
        m_settingsBtnUI.Hide(!flag);
    }

    /// <summary>
    /// Hide receives !flag, so true shows the achievement button.
    /// </summary>
    public void DisplayAchievementButton(bool flag)
    {
        m_achievementBtnUI.Hide(!flag);
    }

    /// <summary>
    /// The glow flag is applied even when hiding, then the left panel is re-formed.
    /// </summary>
    public void DisplayShopButtonUI(bool flag, bool showWithGlow = false)
    {
        m_shopBtnUI.ShowWithGlow(showWithGlow);
        m_shopBtnUI.SetActive(flag);
        UpdateHUDLeftPanel();
    }

    /// <summary>
    /// The glow flag is applied even when hiding; this button re-forms the right panel.
    /// </summary>
    public void DisplayQuestButtonUI(bool flag, bool showWithGlow = false)
    {
        m_questButtonUI.ShowWithGlow(showWithGlow);
        m_questButtonUI.SetActive(flag);
        UpdateHUDRightPanel();
    }

    /// <summary>
    /// The shop item is set before opening; defaults to Stack.
    /// </summary>
    public void DisplayChestPopUp(ChestShopItem item, POP_STYLE style = POP_STYLE.Stack)
    {
        m_chestPopUp.SetData(item);
        OpenPopUp(m_chestPopUp, style);
    }

    public void DisplayOrbPopUp(VendorItemOrb vendorItem, POP_STYLE style)
    {
        m_orbPopUp.SetData(vendorItem);
        OpenPopUp(m_orbPopUp, style);
    }

    public void DisplayStaffPopUp(VendorItemStaff vendorItem, POP_STYLE style)
    {
        m_staffPopUp.SetData(vendorItem);
        OpenPopUp(m_staffPopUp, style);
    }

    public void DisplayPerkShopPopUp(PerkItem perkItem, POP_STYLE style)
    {
        m_perkShopPopUp.SetData(perkItem);
        OpenPopUp(m_perkShopPopUp, style);
    }

    public void DisplayConstellationUI(POP_STYLE style)
    {
        OpenPopUp(m_constellationUI, style);
    }

    /// <summary>
    /// The power-up is passed in so the detail view shows that ability.
    /// </summary>
    public void DisplayAbilityDetailUI(PowerUp powerUp, POP_STYLE style)
    {
        m_abilityDetailUI.SetData(powerUp);
        OpenPopUp(m_abilityDetailUI, style);
    }

    public void DisplayAuraDetailUI(POP_STYLE style)
    {
        OpenPopUp(m_auraDetailUI, style);
    }

    public void DisplayLumiLanternPremiumPopUp(POP_STYLE style)
    {
        OpenPopUp(m_lumiLanterPremiumUIPopUp, style);

    }

    /// <summary>
    /// The artifact and the callback are set before the discover UI opens; the orb and shop-item
    /// discover methods below follow the same shape with optional callbacks.
    /// </summary>
    public void DisplayArtifactDiscoverUI(Artifact artifact, POP_STYLE style, Action callback)
    {
        m_discoverArtifactUI.SetUpArtifactDiscoverUI(artifact, callback);
        OpenPopUp(m_discoverArtifactUI, style);
    }

    public void DisplayOrbDiscoverUI(Orb orb, POP_STYLE style, Action callback = null)
    {
        m_discoverOrbUI.SetUpArtifactDiscoverUI(orb, callback);
        OpenPopUp(m_discoverOrbUI, style);
    }

    public void DisplayShopItemPurchaseDiscoverUI(ShopItem item, POP_STYLE style, Action callback = null)
    {
        m_premiumRewardUI.SetUpShopItem(item, callback);
        OpenPopUp(m_premiumRewardUI, style);
    }

    public void DisplayRefreshPromptPopUp(POP_STYLE style)
    {
        OpenPopUp(m_refreshPromptPopUp, style);
    }

    public void DisplayStaffRewardUI(Staff staff, POP_STYLE style, Action callback = null)
    {
        m_staffRewardUI.SetUpStaffRewardUI(staff, callback);
        OpenPopUp(m_staffRewardUI, style);
    }

    public void DisplayAchievementUI(POP_STYLE style)
    {
        OpenPopUp(m_achievementUI, style);
    }

    /// <summary>
    /// Defaults to Stack and opens the pause menu on whatever panel it holds.
    /// </summary>
    public void DisplayPauseMenuPopUp(POP_STYLE style = POP_STYLE.Stack)
    {
        OpenPopUp(m_pauseMenuUIPopUp, style);
    }

    /// <summary>
    /// Opens the pause menu first, then selects the panel, so the choice is applied to a menu that
    /// is already open.
    /// </summary>
    public void DisplayPauseMenuPopUp(PausePanelType panelType, POP_STYLE style)
    {
        OpenPopUp(m_pauseMenuUIPopUp, style);
        m_pauseMenuUIPopUp.OpenPanel(panelType);
    }

    /// <summary>
    /// Delegates to the prestige overlay's own store pop-up; nothing is pushed onto the stack here.
    /// </summary>
    public void DisplayPrestigeStorePopUP(int gemNeeded)
    {
        m_prestigeOverlay.DisplayStorePopUp(gemNeeded);
    }

    /// <summary>
    /// withOverlay and the end-of-animation callback, which may be null, are set before opening;
    /// the light seed variant below works the same way.
    /// </summary>
    public void DisplayGemPurchasePopUp(bool withOverlay, POP_STYLE style, Action callback = null)
    {
        m_gemPurchasePopUp.SetOverlay(withOverlay);
        m_gemPurchasePopUp.SetOnEndAnimationCallback(callback);
        OpenPopUp(m_gemPurchasePopUp, style);
    }

    public void DisplayLightSeedPurchasePopUp(bool withOverlay, POP_STYLE style, Action callback = null)
    {
        m_lightSeedPurchasePopUp.SetOverlay(withOverlay);
        m_lightSeedPurchasePopUp.SetOnEndAnimationCallback(callback);
        OpenPopUp(m_lightSeedPurchasePopUp, style);
    }

    public void DisplayAncientFeyOfferUIPopUp(POP_STYLE style)
    {
        OpenPopUp(m_ancientFeyOfferUIPopUp, style);
    }

    public void DisplaySpiritOfStaffUIPopUp(POP_STYLE style)
    {
        OpenPopUp(m_spiritOfStaffUIPopup, style);
    }

    public void DisplayKeeperOfLightUIPopUp(POP_STYLE style = POP_STYLE.Stack)
    {
        OpenPopUp(m_keeperOfLightUIPopup, style);
    }

    public void DisplayNoInternetPopUp(POP_STYLE style)
    {
        OpenPopUp(m_noInternetPopUp, style);
    }

    /// <summary>
    /// The body is the localized generic description, a newline, then the code, so errorCode 500
    /// shows a second line reading 500.
    /// </summary>
    public void DisplayErrorPopUp(int errorCode, POP_STYLE style)
    {
        string errorTitle = Language.Get("ui_text_genericerror_title", "Game");
        string errorCodeText = Language.Get("ui_text_genericerror_desc", "Game") + "\n" + errorCode;
        m_errorPopUp.SetData(errorTitle, errorCodeText);
        OpenPopUp(m_errorPopUp, style);
    }

    /// <summary>
    /// This overload shows the title and body text exactly as given.
    /// </summary>
    public void DisplayErrorPopUp(string errorTitle, string errorCode, POP_STYLE style)
    {
        m_errorPopUp.SetData(errorTitle, errorCode);
        OpenPopUp(m_errorPopUp, style);
    }

    public void DisplayPreRegisterPopUp(POP_STYLE style)
    {
        OpenPopUp(m_preRegisterPopUp, style);
    }

    public void DisplayAvatarPopUp(POP_STYLE style)
    {
        OpenPopUp(m_avatarUI, style);
    }

    /// <summary>
    /// Dress and display type are set before opening.
    /// </summary>
    public void DisplayAvatarDetailUI(Dress dress, AvatarDetailUI.DISPLAY_TYPE type, POP_STYLE style)
    {
        m_avatarDetailUI.SetDress(dress, type);
        OpenPopUp(m_avatarDetailUI, style);
    }

    public void DisplayPetDetailUI(PetSkinSlot slot, POP_STYLE style)
    {
        m_petDetailUI.SetSlot(slot);
        OpenPopUp(m_petDetailUI, style);
    }

    /// <summary>
    /// The pop style is the last parameter and defaults to Stack; onOpenComplete is handed to the
    /// pop-up together with the skin.
    /// </summary>
    public void DisplayAvatarRewardUI(int id, DressData.DRESS_TYPE type, AvatarRewardUI.DISPLAY_TYPE displayType, Action onOpenComplete = null, POP_STYLE popStyle = POP_STYLE.Stack)
    {
        m_avatarRewardUI.SetSkin(id, type, displayType, onOpenComplete);
        OpenPopUp(m_avatarRewardUI, popStyle);
    }

    public void DisplayDailyLootRewardUI(POP_STYLE style)
    {
        OpenPopUp(m_dailyLootRewardUI, style);
    }

    public void DisplayGemDiscoverUI(int amount, POP_STYLE style)
    {
        m_gemDiscoverUI.SetAmount(amount);
        OpenPopUp(m_gemDiscoverUI, style);
    }

    /// <summary>
    /// Null-checked, so the call is skipped when the mission pop-up is not assigned.
    /// </summary>
    public void DisplayAvatarMissionPopUp(POP_STYLE style)
    {
        if (m_avatarMissionPopUp != null)
        {
            OpenPopUp(m_avatarMissionPopUp, style);
        }
    }

    /// <summary>
    /// Gift data is set first; note that style comes before the data in this signature.
    /// </summary>
    public void DisplayGiftUI(POP_STYLE style, GiftData giftData)
    {
        m_giftUI.SetData(giftData);
        OpenPopUp(m_giftUI, style);
    }

    public void DisplayTapperFairyUIPopUp(POP_STYLE style)
    {
        OpenPopUp(m_tapperFairyUIPopUp, style);
    }

    public void DisplayTapperFairyIntroPopUp(POP_STYLE style)
    {
        OpenPopUp(m_tapperFairyIntroPopUp, style);
    }

    /// <summary>
    /// The display state defaults to Normal and is set before the quest map opens.
    /// </summary>
    public void DisplayQuestMapUI(POP_STYLE style = POP_STYLE.Stack, QuestMapUI.DISPLAY_STATE displayState = QuestMapUI.DISPLAY_STATE.Normal)
    {
        m_questMapUI.SetDisplayState(displayState);
        OpenPopUp(m_questMapUI, style);
    }

    /// <summary>
    /// The open type is set before the quest start pop-up opens.
    /// </summary>
    public void DisplayQuestStartPopUp(POP_STYLE style, QuestStartPopUp.OPEN_TYPE openType)
    {
        m_questStartPopUp.SetOpenType(openType);
        OpenPopUp(m_questStartPopUp, style);
    }

    /// <summary>
    /// The skin slot and callback are stored before opening.
    /// </summary>
    public void DisplayPetDiscoverUI(PetSkinSlot skinSlot, Action callback, POP_STYLE style)
    {
        m_petDiscoverUI.SetData(skinSlot, callback);
        OpenPopUp(m_petDiscoverUI, style);
    }

    /// <summary>
    /// The comic range from startComic to upTillComic is set before the summary pop-up opens.
    /// </summary>
    public void DisplayStorySummaryPopUp(POP_STYLE style, COMIC_TYPE startComic, COMIC_TYPE upTillComic)
    {
        m_storySummonPopUp.SetComicType(startComic, upTillComic);
        OpenPopUp(m_storySummonPopUp, style);
    }

    /// <summary>
    /// Two overloads; the second also stores a callback for the yes button before opening.
    /// </summary>
    public void DisplayEventLastChancePopUp(EventMission mission, POP_STYLE style = POP_STYLE.Stack)
    {
        m_eventLastChancePopUp.SetEvent(mission);
        OpenPopUp(m_eventLastChancePopUp, style);
    }

    public void DisplayEventLastChancePopUp(EventMission mission, Action yesButtonCallback, POP_STYLE style = POP_STYLE.Stack)
    {
        m_eventLastChancePopUp.SetEvent(mission);
        m_eventLastChancePopUp.SetYesButtonCallback(yesButtonCallback);
        OpenPopUp(m_eventLastChancePopUp, style);
    }

    public void DisplayAccSyncNeededPopUp(POP_STYLE style)
    {
        OpenPopUp(m_accSyncNeededPopUp, style);
    }

    public void DisplayStarterPack1PopUp(POP_STYLE style)
    {
        OpenPopUp(m_starterPack1PopUp, style);
    }

    public void DisplayStardustStormPopUp(POP_STYLE style)
    {
        OpenPopUp(m_stardustStormPopUp, style);
    }

    public void DisplayGuildPack1PopUp(POP_STYLE style)
    {
        OpenPopUp(m_guildPack1PopUp, style);
    }

    public void DisplayDiamondAngelOfferPopUp(POP_STYLE style)
    {
        OpenPopUp(m_diamondAngelOfferPopUp, style);
    }

    /// <summary>
    /// The close callback is set before the pop-up opens.
    /// </summary>
    public void DisplayLastChancePopUp(Callback onClickClose, POP_STYLE style)
    {
        m_lastChancePopUp.SetCallback(onClickClose);
        OpenPopUp(m_lastChancePopUp, style);
    }

    /// <summary>
    /// Prestige clean-up: the win counter goes back to its normal layout, the menu is closed and
    /// reset, the skill detail UI is reset and the info bar is force-closed.
    /// </summary>
    public void PrestigeReset()
    {
        DisplayBossButton(false);
        m_menuUI.SetActive(false);
        m_menuUI.PrestigeReset();
        m_playerSkilDetailUI.PrestigeReset();
        m_infoBarUI.ForceClose();
    }

    /// <summary>
    /// Does the same as PrestigeReset minus the boss button and the menu's own PrestigeReset: it
    /// only closes the menu, resets the skill detail UI and force-closes the info bar.
    /// </summary>
    public void SuperPrestigeReset()
    {
        m_menuUI.SetActive(false);
        m_playerSkilDetailUI.PrestigeReset();
        m_infoBarUI.ForceClose();
    }

    /// <summary>
    /// Stretches a tk2d layout across the main camera's full width while keeping its vertical
    /// bounds. Viewport corners (0,0) and (1,1) give the world-space left and right edges, and
    /// their y values are replaced with the layout's current min and max y. Static, so no instance
    /// is needed.
    /// </summary>
    public static void AdjustLayout(tk2dUILayout layout)
    {
        Vector3 mincorner   = MainCameraSystem.MainCamera.ViewportToWorldPoint(new Vector3(0.0f, 0.0f));
        Vector3 maxcorner   = MainCameraSystem.MainCamera.ViewportToWorldPoint(new Vector3(1.0f, 1.0f));
        mincorner.y         = layout.GetMinBounds().y;
        maxcorner.y         = layout.GetMaxBounds().y;
        layout.SetBounds(mincorner, maxcorner);
    }

    /// <summary>
    /// Sets the flag that Update checks first on every Escape press.
    /// </summary>
    public void EnableBackButton(bool flag)
    {
        m_backButtonEnable = flag;
    }

    /// <summary>
    /// Coroutine that ends only after the confirm button is clicked while CanRegisterName is true;
    /// a click while it is false starts the wait again.
    /// </summary>
    public IEnumerator WaitClickOnNameInput()
    {
        while (true)
        {
            yield return new WaitForClick(m_nameInputUI.m_confirmButton.m_tk2dUIItem);
            if (m_nameInputUI.CanRegisterName)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Points an arrow at the boss button inside the win counter and waits for a click on the
    /// tutorial pop-up, not on the boss button, before removing the pointer.
    /// </summary>
    public IEnumerator HintAtBossButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        
        pointer.Point((m_winCountUI.m_bossButtonUI.transform.position), false, TutorialPointer.SPRITE_TYPE.Arrow, true);
        Vector3 oldPos = m_winCountUI.m_bossButtonUI.transform.position;

        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);
        pointer.Deactivate();
    }

    /// <summary>
    /// Same flow as HintAtBossButton, aimed at the NukePowerUp skill button, with true as the
    /// second Point argument.
    /// </summary>
    public IEnumerator HintAtFirstPowerUp()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        SkillButtonUI button = m_skillTabUI.GetSkillButtonUI(ABILITY_TYPE.NukePowerUp);
        pointer.Point((button.transform.position), true, TutorialPointer.SPRITE_TYPE.Arrow, true);

        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);
        pointer.Deactivate();
    }

    /// <summary>
    /// Moves the shop button to the tutorial's highlight position, points at it and waits for a
    /// click on the button itself. The original position is restored afterwards so the HUD layout
    /// is as it was.
    /// </summary>
    public IEnumerator HintAtShopButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        ButtonBase button = m_shopBtnUI;

        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point((button.transform.position), false, true);

        yield return new WaitForClick(button.m_tk2dUIItem);
        button.transform.position = oldPos;
        pointer.Deactivate();
    }

    /// <summary>
    /// Points at the daily monster button without moving it and waits for a click on the tutorial
    /// pop-up.
    /// </summary>
    public IEnumerator HintAtDailyMonsterButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        ButtonBase button = m_dailyMonsterButtonUI;
        pointer.Point((button.transform.position), true, TutorialPointer.SPRITE_TYPE.Arrow, true);

        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);
        pointer.Deactivate();
    }

    /// <summary>
    /// Same move, point, wait and restore flow as HintAtShopButton, on the daily monster button.
    /// </summary>
    public IEnumerator ClickDailyMonsterButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        ButtonBase button = m_dailyMonsterButtonUI;

        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point((button.transform.position), true, true);

        yield return new WaitForClick(button.m_tk2dUIItem);
        button.transform.position = oldPos;
        pointer.Deactivate();
    }

    /// <summary>
    /// Holds the relic discover UI paused until the tutorial pop-up is clicked, then lets it
    /// continue.
    /// </summary>
    public IEnumerator SpawnRelicPromptForLightUpTutorial(int relicAmount)
    {
        ManagerBase<StageManagerUI>.Instance.m_prestigeRelicDiscoverUI.SetPause(true);
        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);
        ManagerBase<StageManagerUI>.Instance.m_prestigeRelicDiscoverUI.SetPause(false);
    }

    /// <summary>
    /// Keeps the blessing animation paused through its flag until the tutorial pop-up is clicked.
    /// </summary>
    public IEnumerator SpawnBlessingForLightUpTutorial()
    {
        ManagerBase<StageManagerUI>.Instance.m_blessingDiscoverUI.m_pauseBlessingAnimationForTutorial = true;
        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);
        ManagerBase<StageManagerUI>.Instance.m_blessingDiscoverUI.m_pauseBlessingAnimationForTutorial = false;
    }

    /// <summary>
    /// Same move, point, wait and restore flow as HintAtShopButton, with true as the second Point
    /// argument.
    /// </summary>
    public IEnumerator ClickShopButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        ButtonBase button = m_shopBtnUI;

        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point((button.transform.position), true, true);

        yield return new WaitForClick(button.m_tk2dUIItem);
        button.transform.position = oldPos;
        pointer.Deactivate();
    }

    /// <summary>
    /// Moves the tapper fairy button to the highlight position and shows a drag hint 1.2 units
    /// upward. Instead of a click it polls once per frame until the tapper fairy power-up reports
    /// IsActivate, then puts the button back.
    /// </summary>
    public IEnumerator DragTapperFairyButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        DragButtonBase button = m_tapperFairyTabUI.m_tapperFairyButtonUI;

        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Drag(button.transform.position, button.transform.position + (Vector3.up * 1.2f), true);

        // Waiting for drag tapper fairy
        PowerUp tapperFairy = ManagerBase<AbilityManager>.Instance.m_tapperFairyPerk.m_powerUp;
        while (!tapperFairy.IsActivate)
        {
            yield return null;
        }
        
        button.transform.position = oldPos;
        pointer.Deactivate();
    }

    /// <summary>
    /// Places a glow effect 10 units along Vector3.back from the tapper fairy button, spawns the
    /// fairy and grants the perk's full m_maxCharge. It then waits each frame until the particle
    /// system is no longer alive and destroys the effect.
    /// </summary>
    public IEnumerator SpawnTapperFairyButon()
    {
        GameObject effectGo     = Instantiate((GameObject)Resources.Load("Objects/SpawnTapperFairyBtnGlow")) as GameObject;
        ParticleSystem particle = effectGo.GetComponent<ParticleSystem>();
        int maxCharge           = ManagerBase<AbilityManager>.Instance.m_tapperFairyPerk.m_maxCharge;

        effectGo.transform.position = ManagerBase<StageManagerUI>.Instance.m_tapperFairyTabUI.m_tapperFairyButtonUI.transform.position + (Vector3.back * 10.0f);

        ManagerBase<StageManagerUI>.Instance.m_tapperFairyTabUI.m_tapperFairyButtonUI.SpawnTapperFairy();
        ManagerBase<AbilityManager>.Instance.GainTapperFairyCharge(maxCharge);
        while (particle.IsAlive())
        {
            yield return null;
        }
        Destroy(effectGo);
    }

    /// <summary>
    /// Same move, point, wait and restore flow as HintAtShopButton, on the avatar button.
    /// </summary>
    public IEnumerator HighlightCottageButon()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        ButtonBase button = m_avatarButtonUI;

        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point((button.transform.position), false, true);

        yield return new WaitForClick(button.m_tk2dUIItem);
        button.transform.position = oldPos;
        pointer.Deactivate();
    }


    /// <summary>
    /// Handles Escape, which Unity also reports for the Android back button, once per press. Checks
    /// run in order and the first match ends handling: back button disabled, comic running,
    /// tutorial running, prestige in progress. After those, the top pop-up is closed, else the menu
    /// is closed, else the game is saved and a quit dialog is shown.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (m_backButtonEnable == false)
            {
                return;
            }

            if (ManagerBase<ComicManager>.Instance.IsComicRunning)
            {
                return;
            }

            // During a tutorial the press is consumed with a localized toast rather than silently.
            if (ManagerBase<TutorialManager>.Instance.m_tutorialIsRunning == true)
            {
                string toastMsg = Language.Get("ui_tutorial_backdisabled", "Game");
                PluginAgent.Instance.callToast(toastMsg);
                return;
            }

            if (ManagerBase<PrestigeManager>.Instance.isPrestiging)
            {
                return;
            }

            // Only pop-ups on the stack are closed here. A top pop-up with m_backBtnEnable false
            // absorbs the press, so neither the menu nor the quit dialog is reached.
            if (m_popUpList.Count > 0)
            {
                if (m_popUpList.Peek().m_backBtnEnable == false)
                {
                    return;
                }
                ClosePopUp();
                return;
            }

            // With no pop-up open, an open menu is closed with its sound effect before quitting is
            // considered.
            if (m_menuUI.m_isOpen)
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_DOWN, 0);
                m_menuUI.SetActive(false);
                return;
            }

            // The game is saved before the dialog appears, so a confirmed quit always follows a
            // save, and pressing cancel still leaves the save in place.
            SaveSystem.SaveGame(false);
            PluginAgent.Instance.callDialogBox("Quit", "Are you sure?", "OK", "CANCEL",
                (success) =>
                {
                    // Only a true result from the dialog quits the application; any other answer
                    // just dismisses it.
                    if (success)
                    {
                        Application.Quit();
                    }
                }, true);
        }
    }
}
