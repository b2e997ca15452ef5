/*
 * Keeps the player's saved state (name, gold, gems, relics, prestige level and monster progress),
 * with a separate display copy of each currency that can lag behind the real value and is capped
 * at it. The Add methods change the real balance, floor it at zero, and touch the display copy or
 * raise callbacks only when asked. At start-up, time since m_lastLoginDate becomes uncollected
 * gold before the first prestige, or a simulated run of monster kills plus gold after it.
 * GetSaveGameData and LoadSaveGameData move this state to and from JSON through
 * PlayerManagerSaveData.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Registers itself with SaveSystem under "PLAYER_KEY" in InitManager, which lets SaveSystem reach
/// GetSaveGameData and LoadSaveGameData through ISaveGameDataHandler.
/// </summary>
public class PlayerManager : ManagerBase<PlayerManager>, ISaveGameDataHandler
{
    /// <summary>
    /// Set by AddCheatAttempt and by a saved true flag on load. Nothing in this class ever sets it
    /// back to false, and it is written into every save.
    /// </summary>
    public static bool IsCheater = false;

    public Player m_player;

    public PlayerFairy[] m_playerFairyList;

    public QueenContainer queenContainer;
    public DateTime m_lastLoginDate;
    public string m_name;

    /// <summary>
    /// m_displayGold is clamped to at most m_gold by AddDisplayGold. m_uncollectedOfflineGold grows
    /// through both offline checks and is cleared here only by PrestigeReset and LoadDefaultData.
    /// </summary>
    public ObscuredBigNumber m_gold;
    public ObscuredBigNumber m_displayGold;
    public ObscuredBigNumber m_uncollectedOfflineGold;

    public ObscuredInt m_gem;
    public ObscuredInt m_displayGem;

    public ObscuredInt m_relic;
    public ObscuredInt m_displayRelic;

    // 0 = No Prestige, 1 = 1. Prestige .....
    public ObscuredInt m_prestigeLevel;
    /// <summary>
    /// Progress is counted in blocks of ten that start at 1. GetProgressCount, StageCleared and
    /// AdjustStartingLevel all rely on this layout.
    /// </summary>
    public ObscuredInt m_progress;

    // 0 = default, 1 = prestige 1 ..
    public ObscuredInt m_prestigeRewardLevel;
    public ObscuredBool m_rateMe;

    /// <summary>
    /// m_bossFight true with m_fightingBoss false is the state that IsInLimbo and TrapInLimbo both
    /// report.
    /// </summary>
    public bool m_bossFight;
    public bool m_fightingBoss;

    /// <summary>
    /// Set by either offline check. GetSaveGameData moves m_lastLoginDate forward only once this is
    /// true, so offline time that has not yet been counted stays measurable.
    /// </summary>
    public bool m_checkOfflineGold;

    [HideInInspector] public DateTime m_gameStartTime;
    public DateTime m_lastWatchCPDate;
    public DateTime m_lastWatchAdInterstitial;

    /// <summary>
    /// GetSaveGameData adds the time since m_gameStartTime and then restarts m_gameStartTime, so
    /// each interval is counted once.
    /// </summary>
    public TimeSpan m_totalPlayTime;

    public Callback m_goldObtained;
    public Callback m_gemObtained;
    public Callback m_relicObtained;
    public Callback m_isProgress;
    public Callback m_isProgressStage;

    public Callback m_renamePlayer;

    public Callback<bool> m_chargeAttackOccured;

    /// <summary>
    /// Initializes the container on first access when it has no current hive, so callers never see
    /// a null hive before StartManager has run.
    /// </summary>
    public QueenHive m_queenHive
    {
        get
        {
            if (queenContainer.currentQueenHive == null)
            {
                queenContainer.Init();
            }
            
            return queenContainer.currentQueenHive;
        }
    }

    /// <summary>
    /// Seconds added to every simulated kill in CalculateOfflineProgression, on top of the kill
    /// time itself.
    /// </summary>
    const float OFFLINE_PROGRESSION_MONSTER_DELAY = 5f;

    /// <summary>
    /// Holds the last offline duration passed to CheckOfflineProgression. It is only written here.
    /// </summary>
    public double testofflineTime;

    /// <summary>
    /// Prestige level 0 maps to world 1, level 1 to world 2, and so on.
    /// </summary>
    public int WorldLevel
    {
        get
        {
            return (int) m_prestigeLevel + 1;
        }
    }

    public int Stage
    {
        get
        {
            return CalculationSystem.GetLevelFromProgress(m_progress);
        }
    }

    public bool IsInLimbo
    {
        get
        {
            return m_bossFight && !m_fightingBoss;
        }
    }

    /// <summary>
    /// CheckNameLimit reads m_name.Length, so m_name must already be set when this runs. The
    /// session clock for play time starts here.
    /// </summary>
    protected override void InitManager()
    {
        SaveSystem.RegisterSaveKey("PLAYER_KEY", Instance);
        CheckNameLimit();
        m_gameStartTime = TimeManager.Instance.ServerUtcTime;
    }

    protected override void StartManager()
    {
        queenContainer.Init();
    }

    private void CheckNameLimit()
    {
        // A 15-character name keeps its first 12 characters, and the cut is logged as a warning.
        if (m_name.Length > 12)
        {
            Debug.LogWarning("[PLAYER_MANAGER] Name above 12 characters");
            m_name = m_name.Remove(12);
        }
    }

    public void SendCallbackChargeAttackActivated(bool activate)
    {
        if(m_chargeAttackOccured != null)
            m_chargeAttackOccured(activate);
    }

    /// <summary>
    /// Gives how many gems are still missing. For example, cost 50 with 30 gems returns 20, and
    /// cost 20 with 30 gems returns 0.
    /// </summary>
    public int GetGemNeeded( int cost)
    {
        if (cost > Instance.m_gem)
        {
            return cost - Instance.m_gem;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Both are written only by CheckOfflineProgression. AddedOfflineProgress is the number of
    /// progress steps the simulation advanced.
    /// </summary>
    public int AddedOfflineProgress { get; private set; }
    public bool HasOfflineProgress { get; private set; }

    public int OfflineProgressLevelBefore { get; private set; }
    public int OfflineProgressLevelAfter { get; private set; }

    /// <summary>
    /// Before the first prestige only CheckOfflineGold produces gold, and after it only
    /// CheckOfflineProgression does; each returns false in the other's range.
    /// </summary>
    public bool IsTriggerOfflineProgression
    {
        get { return m_prestigeLevel > 0; }
    }

    // Events
    #region EVENTS
    public void GoldObtained()
    {
        if (m_goldObtained != null)
            m_goldObtained();
    }

    public void GemObtained()
    {
        if (m_gemObtained != null)
            m_gemObtained();
    }

    public void RelicObtained()
    {
        if (m_relicObtained != null)
            m_relicObtained();
    }

    public void IsProgress()
    {
        if (m_isProgress != null)
            m_isProgress();
    }
    public void IsProgressStage()
    {
        if (m_isProgressStage != null)
            m_isProgressStage();
    }

    /// <summary>
    /// totalTimeElapsed can exceed the offline time, because the last monster's time is added
    /// before the reward check.
    /// </summary>
    public struct OfflineProgressionData
    {
        public int progress;
        public BigNumber goldGain;
        public double totalTimeElapsed;

        public OfflineProgressionData(int progress, BigNumber goldGain, double totalTimeElapsed)
        {
            this.progress = progress;
            this.goldGain = goldGain;
            this.totalTimeElapsed = totalTimeElapsed;
        }
    }
    #endregion

    #region METHODS
    public void RenamePlayer()
    {
        if (m_renamePlayer != null)
            m_renamePlayer();
    }

    public void RegisterName(string name)
    {
        m_name = name;
        RenamePlayer();
    }

    /// <summary>
    /// Every still-locked fairy of the given type is unlocked and spawned at the player's position.
    /// Fairies that are already unlocked are left alone.
    /// </summary>
    public void UnlockFairy(CREATURE_TYPE type)
    {
        for (int i = 0; i < m_playerFairyList.Length; i++)
        {
            if (m_playerFairyList[i].m_fairyUnlock)
                continue;

            if (m_playerFairyList[i].m_type == type)
            {
                m_playerFairyList[i].m_fairyUnlock = true;
                m_playerFairyList[i].Spawn(m_player.transform.position);
            }
        }
    }

    public int GetFairyUnlockCount()
    {
        int count = 0;

        for (int i = 0; i < m_playerFairyList.Length; i++)
        {
            if (m_playerFairyList[i].m_fairyUnlock)
                count++;
        }

        return count;
    }

    /// <summary>
    /// Returns the first fairy of that type, or null if none matches, whether it is unlocked or
    /// not.
    /// </summary>
    public PlayerFairy GetFairy(CREATURE_TYPE type)
    {
        for (int i = 0; i < m_playerFairyList.Length; i++)
        {
            if (type == m_playerFairyList[i].m_type)
            {
                return m_playerFairyList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns Vector3.zero when no fairy matches, which looks the same as a fairy standing at the
    /// origin.
    /// </summary>
    public Vector3 GetFairyPos(CREATURE_TYPE type)
    {
        for (int i = 0; i < m_playerFairyList.Length; i++)
        {
            if (type == m_playerFairyList[i].m_type)
            {
                return m_playerFairyList[i].transform.position;
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// The sum is floored at zero and rounded, then capped at m_gold. For example, gold 100,
    /// display 90 and amount 20 give 110, which is capped to 100. GoldObtained fires even when
    /// nothing changed.
    /// </summary>
    public void AddDisplayGold(BigNumber amount)
    {
        // Difference between gold and displayGold
        BigNumber gold = m_gold;
        BigNumber displayGold = m_displayGold;

        displayGold += amount;

        if (displayGold < 0)
            displayGold = BigNumber.ZERO;

        m_displayGold = BigNumber.Round(displayGold);

        if (displayGold > gold)
            m_displayGold = m_gold;

        GoldObtained();
    }

    /// <summary>
    /// Only positive amounts are added to the AccumulatedStarDust statistic, so spending is not
    /// counted. The balance is floored at zero and rounded. With matchDisplayGold the same amount
    /// goes through AddDisplayGold, which also raises GoldObtained.
    /// </summary>
    public void AddGold(BigNumber amount, bool matchDisplayGold = false)
    {
        if (amount > (BigNumber) 0)
        {
            ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedStarDust, amount.ToDouble());
        }

        var gold = (BigNumber)m_gold;
        gold += amount;

        if (gold < 0)
            gold = BigNumber.ZERO;

        m_gold = BigNumber.Round(gold);

        if (matchDisplayGold)
        {
            AddDisplayGold(amount);
        }
    }

    /// <summary>
    /// An addition that overflows int is caught and replaced by int.MaxValue. A negative result
    /// becomes 0. The display copy and RelicObtained follow only when matchDisplayRelic is set.
    /// </summary>
    public void AddRelic(int relic, bool matchDisplayRelic = false)
    {
        int relicInt = m_relic;
        try
        {
        	relicInt = checked(relicInt + relic);
        }
        catch(System.OverflowException)
        {
        	relicInt = int.MaxValue;
        }
        
        if (relicInt < 0)
            relicInt = 0;

        m_relic = relicInt;

        if (matchDisplayRelic)
        {
            m_displayRelic = m_relic;
            RelicObtained();
        }
    }
    
    /// <summary>
    /// Clamps the display copy to between 0 and m_relic, and raises RelicObtained on every call.
    /// </summary>
    public void AddDisplayRelic(int amount)
    {
        m_displayRelic += amount;

        // Clip DisplayRelic to [0, relic]
        if (m_displayRelic < 0) m_displayRelic = 0;
        if (m_displayRelic > m_relic) m_displayRelic = m_relic;

        RelicObtained();
    }

    /// <summary>
    /// Equalize relic and displayRelic
    /// </summary>
    public void MatchDisplayRelic()
    {
        int relic = m_relic;
        int displayRelic = m_displayRelic;

        if (relic != displayRelic)
        {
            if (relic > displayRelic)
            {
                ManagerBase<StageManagerUI>.Instance.m_menuUI.m_relicPanel.AnimateIcon();
            }

            m_displayRelic = m_relic;
            RelicObtained();
        }
    }

    /// <summary>
    /// Overflow saturates at int.MaxValue and Mathf.Clamp floors the result at 0. The display copy
    /// and GemObtained follow only when matchDisplayGem is set.
    /// </summary>
    public void AddGems(int gem, bool matchDisplayGem = false)
    {
        int gemInt = m_gem;
        
        try
        {
        	gemInt = checked(gemInt + gem);
        }
        catch(System.OverflowException)
        {
        	gemInt = int.MaxValue;
        }

        gemInt = Mathf.Clamp(gemInt, 0, int.MaxValue);

        m_gem = gemInt;

        if (matchDisplayGem)
        {
            m_displayGem = m_gem;
            GemObtained();
        }
    }

    /// <summary>
    /// Uses the same saturating addition on the display copy, then caps it at m_gem. GemObtained is
    /// raised on every call.
    /// </summary>
    public void AddDisplayGems(int gem, bool matchDisplayGem = false)
    {
        int gemInt = m_displayGem;

        try
        {
        	gemInt = checked(gemInt + gem);
        }
        catch(System.OverflowException)
        {
        	gemInt = int.MaxValue;
        }

        gemInt = Mathf.Clamp(gemInt, 0, int.MaxValue);

        m_displayGem = gemInt;
        
        if (m_displayGem < 0) m_displayGem = 0;
        if (m_displayGem > m_gem) m_displayGem = m_gem;

        GemObtained();
    }

    /// <summary>
    /// Unlike MatchDisplayRelic, this plays no icon animation. The callback fires only when the
    /// values differ.
    /// </summary>
    public void MatchDisplayGem()
    {
        int gem = m_gem;
        int displayGem = m_displayGem;

        if (gem != displayGem)
        {
            m_displayGem = m_gem;
            GemObtained();
        }
    }

    /// <summary>
    /// For example, a prestige stage of 5 gives stagesPerPrestige 50 and a starting progress of 41,
    /// which is the first step of the fifth block of ten. A prestige stage of 0 gives -9, which is
    /// raised to 1.
    /// </summary>
    public void AdjustStartingLevel()
    {
        int stagesPerPrestige = GetPrestigeStage() * 10;
        int levelProgress = 1 + stagesPerPrestige - 10;
        if (levelProgress < 1) levelProgress = 1;

        m_progress = levelProgress;
        // With a positive start setting, starting gold is the normal-monster gold at the progress
        // stagesPerPrestige times the prestige multiplier; otherwise gold is reset to zero. The
        // display copy and the boss flags are reset afterwards either way.
        if (GlobalStatsManager.Instance.m_prestigeStartProgress > 0)
        {
            BigNumber baseMonsterGold = CalculationSystem.CalculateMonsterGold(CalculationSystem.GetLevelFromProgress(stagesPerPrestige), MONSTER_TYPE.Normal);
            BigNumber gainedGold = baseMonsterGold * FormulaSettings.Instance.m_monsterGoldVars.m_prestigeMultiplier;
            m_gold = gainedGold;
        }
        else
        {
            m_gold = ObscuredBigNumber.ZERO;
        }

        m_displayGold = m_gold;
        m_bossFight = false;
        m_fightingBoss = false;
    }

    /// <summary>
    /// Scales the level reached by the prestige progress by m_prestigeStartProgress / 1000 and
    /// floors it. For example, level 80 with a setting of 250 gives 20. A setting of zero or less
    /// always gives 0.
    /// </summary>
    public int GetPrestigeStage()
    {
        int levelPrestige = CalculationSystem.GetLevelFromProgress(ManagerBase<PrestigeManager>.Instance.prestigeProgress);
        if (GlobalStatsManager.Instance.m_prestigeStartProgress > 0)
        {
            float clampedPrestigeProgress = (GlobalStatsManager.Instance.m_prestigeStartProgress / 1000f);

            levelPrestige = Mathf.FloorToInt(levelPrestige * clampedPrestigeProgress);
        }
        else
        {
            levelPrestige = 0;
        }

        return levelPrestige;
    }

    /// <summary>
    /// Gold itself is not reset here, only its display copy is matched to it. Uncollected offline
    /// gold is dropped and the prestige level rises by one.
    /// </summary>
    public void PrestigeReset()
    {
        for (int i = 0; i < m_playerFairyList.Length; i++)
        {
            m_playerFairyList[i].m_isDisable = false;
        }

        m_uncollectedOfflineGold = BigNumber.ZERO;
        m_prestigeLevel++;
        m_displayGold = m_gold;
        m_bossFight = false;
        m_fightingBoss = false;
    }

    /// <summary>
    /// Works only before the first prestige. If more than 120 seconds have passed, it recalculates
    /// auto-creature DPS and adds the rounded offline gold when it is at least one. It returns true
    /// whenever any uncollected gold is pending, including gold from earlier checks.
    /// </summary>
    public bool CheckOfflineGold()
    {
        if (m_prestigeLevel > 0)
            return false;
        
        m_checkOfflineGold = true;

        var timeSpan = TimeManager.Instance.ServerUtcTime - m_lastLoginDate;
        double secondsPassed = timeSpan.TotalSeconds;

        if (secondsPassed > 120)
        {
            CreatureManager.Instance.RecalculateTotalDPS();

            BigNumber totalGoldGained = CalculationSystem.CalculateOfflineGold(m_progress, CreatureManager.Instance.m_totalAutoCreatureDPS,
                secondsPassed);

            if (totalGoldGained >= BigNumber.ONE)
            {
                m_uncollectedOfflineGold = m_uncollectedOfflineGold + BigNumber.Round(totalGoldGained);
            }
        }

        if (m_uncollectedOfflineGold > BigNumber.ZERO)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns zero for 120 seconds or less. Otherwise it uses the current auto-creature DPS and
    /// the given progress.
    /// </summary>
    public BigNumber CalculateOfflineGold(double seconds, int progress)
    {
        BigNumber totalGoldGained = BigNumber.ZERO;

        if (seconds > 120)
        {
            CreatureManager.Instance.RecalculateTotalDPS();
            totalGoldGained = CalculationSystem.CalculateOfflineGold(progress, CreatureManager.Instance.m_totalAutoCreatureDPS,
                seconds);
        }

        return totalGoldGained;
    }
    
    /// <summary>
    /// Runs the progression for an explicit duration. Only when gold is pending does it reset the
    /// stage indicator; when progress also advanced and a monster is present, it stops a running
    /// boss timer and sets both boss flags from the new progress.
    /// </summary>
    public bool CheatOfflineProgression(double offlineSeconds)
    {
        bool result = CheckOfflineProgression(offlineSeconds);

        if (result)
        {
            ManagerBase<StageManagerUI>.Instance.ResetStageIndicator();

            Enemy currentMonster = MonsterManager.Instance.CurrentMonster;

            if (AddedOfflineProgress > 0 && currentMonster)
            {
                //Stop Boss Timer
                if (currentMonster.IsBoss)
                {
                    ManagerBase<StageManager>.Instance.StopBossTimer();
                }

                bool enteredBossLevel = MonsterManager.Instance.IsBoss(m_progress);

                m_bossFight = enteredBossLevel;
                m_fightingBoss = enteredBossLevel;

                //Set Limbo to false anyway
                ManagerBase<StageManager>.Instance.SetLimbo(false);

                //Display Boss button
                ManagerBase<StageManagerUI>.Instance.DisplayBossButton(enteredBossLevel);

                // An invulnerable current monster stays in place; any other is despawned and the
                // next monster is spawned for the new progress.
                if (!currentMonster.m_isInvulnerable)
                {
                    MonsterManager.Instance.Despawn((Monster)currentMonster);
                    MonsterManager.Instance.SpawnNextMonster();
                }
            }
        }

        return result;
    }

    public bool CheckOfflineProgression()
    {
        // Offline time is measured from the last saved login date against server UTC time.
        var timeSpan = TimeManager.Instance.ServerUtcTime - m_lastLoginDate;
        double secondsPassed = timeSpan.TotalSeconds;

        return CheckOfflineProgression(secondsPassed);
    }
    
    public bool CheckOfflineProgression(double secondsOffline)
    {
        // Cleared first, so the early return before the first prestige leaves it false.
        HasOfflineProgress = false;

        if (m_prestigeLevel <= 0)
            return false;

        m_checkOfflineGold = true;
        testofflineTime = secondsOffline; 
        OfflineProgressLevelBefore = CalculationSystem.GetLevelFromProgress(m_progress);

        // m_progress is overwritten with the simulated progress. Any time the simulation did not
        // use then earns idle gold at the reached progress.
        var progressionData = CalculateOfflineProgression(m_progress, secondsOffline);

        AddedOfflineProgress = progressionData.progress - m_progress;

        // Reach max offline progress
        m_progress = progressionData.progress;

        double timeLeft = secondsOffline - progressionData.totalTimeElapsed;
        BigNumber totalGoldGain = progressionData.goldGain;

        // Calculate remaining seconds offline
        if (timeLeft > 0)
        {
            totalGoldGain += CalculateOfflineGold(timeLeft, progressionData.progress);
        }

        totalGoldGain = BigNumber.Round(totalGoldGain);

        // Gold is added only for at least 120 offline seconds and at least one whole unit after
        // rounding. The return value also counts uncollected gold that was already pending.
        if (secondsOffline >= 120 && totalGoldGain >= BigNumber.ONE)
        {
            m_uncollectedOfflineGold = m_uncollectedOfflineGold + totalGoldGain;
        }

        HasOfflineProgress = m_uncollectedOfflineGold > BigNumber.ZERO;

        OfflineProgressLevelAfter = CalculationSystem.GetLevelFromProgress(progressionData.progress);

        return HasOfflineProgress;
    }

    /// <summary>
    /// Tap, auto-creature and ancient fey DPS are summed once and held fixed for the whole run.
    /// Each monster costs ceil(HP / DPS) plus the fixed delay.
    /// </summary>
    private OfflineProgressionData CalculateOfflineProgression(int progress, double offlineTime)
    {
        MonsterManager monsterManager = MonsterManager.Instance;
        CreatureManager creatureManager = CreatureManager.Instance;

        BigNumber tapDPS = creatureManager.CalculateTapDPS();
        BigNumber autoDPS = creatureManager.CalculateAutoCreatureDPS();
        BigNumber ancientFeyDPS = AbilityManager.Instance.CalculateAncientFeyDPS();

        BigNumber totalDPS = tapDPS + autoDPS + ancientFeyDPS;

        BigNumber gold = BigNumber.ZERO;
        int currProgress = progress;

        double totalTimeElapsed = 0f;

        // Levels above 70% of the highest distance reached are never simulated, and the result is
        // truncated to an int.
        int percentLimit = (int)(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached) * 0.7f);

        while (offlineTime >= totalTimeElapsed)
        {
            int currentLevel = CalculationSystem.GetLevelFromProgress(currProgress);

            if (currentLevel > percentLimit)
            {
                // limit offline progress
                break;
            }

            MONSTER_TYPE monsterType = monsterManager.GetMonsterType(currProgress, currentLevel);

            double monsterTTK = BigNumber.Ceil(monsterManager.GetMonsterHPFromLevel(currentLevel, monsterType) / totalDPS).ToDouble();
            double timeTakenToKillMonster = monsterTTK + OFFLINE_PROGRESSION_MONSTER_DELAY;

            // If a boss or mini-boss would take longer than the boss duration to kill, the
            // duration is charged and the run stops at that monster without passing it.
            if (monsterType == MONSTER_TYPE.Boss || monsterType == MONSTER_TYPE.MiniBoss)
            {
                if (monsterTTK > StageManager.Instance.BossDuration)
                {
                    totalTimeElapsed += StageManager.Instance.BossDuration;
                    break;
                }
            }

            totalTimeElapsed += timeTakenToKillMonster;

            // If player has not run out of offline time, they should get the monster rewards
            if (offlineTime >= totalTimeElapsed)
            {
                currProgress += 1;
                gold += monsterManager.GetMonsterGoldFromLevel(currentLevel, monsterType);
            }

        }

        return new OfflineProgressionData(currProgress, gold, totalTimeElapsed);
    }

    /// <summary>
    /// Sets the local z of every fairy, locked or not.
    /// </summary>
    public void MoveFairiesIntoPrestigePosition()
    {
        for (int i = 0; i < m_playerFairyList.Length; i++)
        {
            m_playerFairyList[i].transform.SetLocalPositionZ(-190);
        }
    }

    public void MoveFairiesIntoNormalPosition()
    {
        for (int i = 0; i < m_playerFairyList.Length; i++)
        {
            m_playerFairyList[i].transform.SetLocalPositionZ(-23);
        }
    }

    public void ActivateWings(bool flag)
    {
        for (int i = 0; i < m_playerFairyList.Length; i++)
        {
            m_playerFairyList[i].ActivateFairyWings(flag);
        }
    }

    /// <summary>
    /// The string is not used; the call only sets the static flag.
    /// </summary>
    public static void AddCheatAttempt(string attemptStr) {
        IsCheater = true;
    }
    
    /// <summary>
    /// Gives the position within the block of ten, from 1 to 10. For example, 23 gives 3 and 30
    /// gives 10. The same formula appears in GetProgressCount and GetProgressCountFromProgress.
    /// </summary>
    public int GetProgressCountCustom(int progress)
    {
        return progress - ((progress - 1) / 10 * 10);    
    }

    public int GetProgressCount {
        get {
            return m_progress - ((m_progress - 1) / 10 * 10);
        }
    }

    /// <summary>
    /// IsBossStage turns true once the position reaches this value. For example, a reduction of 2
    /// makes the eighth step the boss step.
    /// </summary>
    public int GetMaxProgress
    {
        get
        {
            return 10 - GlobalStatsManager.Instance.m_progressDistanceReduced;
        }
    }

    public bool IsBossStage
    {
        get
        {
            return GetProgressCount >= GetMaxProgress;
        }
    }

    /// <summary>
    /// Rounds up to whole blocks of ten, so both 23 and 30 give 3.
    /// </summary>
    public int StageCleared
    {
        get
        {
            return Mathf.CeilToInt(m_progress / 10.0f);
        }
    }

    public bool TrapInLimbo
    {
        get
        {
            return m_bossFight && !m_fightingBoss;
        }
    }
    #endregion

    // Methode for Global
    #region GLOBAL
    public void LoadDefaultData()
    {
        // Game
        m_name = Language.Get("ui_tutorial_player_name", "Game");
        // Starts at progress 1, the first step of the first block. Setting the login and watch
        // dates to now means the first offline check sees no elapsed time.
        m_progress = 1;
        m_gold = BigNumber.ZERO;
        m_displayGold = BigNumber.ZERO;
        m_gem = 0;
        m_relic = 0;
        m_prestigeLevel = 0;
        m_prestigeRewardLevel = 0;
        m_bossFight = false;
        m_lastLoginDate = TimeManager.Instance.ServerUtcTime;
        m_uncollectedOfflineGold = BigNumber.ZERO;
        m_gameStartTime = TimeManager.Instance.ServerUtcTime;
        m_totalPlayTime = new TimeSpan();
        m_rateMe = false;

        m_lastWatchCPDate = TimeManager.Instance.ServerUtcTime;
        m_lastWatchAdInterstitial = TimeManager.Instance.ServerUtcTime;
    }
    
    /// <summary>
    /// Saving has side effects: it folds the session time into m_totalPlayTime and restarts the
    /// session clock. The display copies are not saved, and loading sets them equal to the real
    /// values.
    /// </summary>
    public string GetSaveGameData()
    {
        PlayerManagerSaveData saveData = new PlayerManagerSaveData();

        saveData.m_name = m_name;
        saveData.m_gold = m_gold;
        saveData.m_gem = m_gem;
        saveData.m_relic = m_relic;
        saveData.m_prestigeLevel = m_prestigeLevel;
        saveData.m_prestigeRewardLevel = m_prestigeRewardLevel;
        saveData.m_progress = m_progress;
        saveData.m_bossFight = m_bossFight;
        saveData.m_fightingBoss = m_fightingBoss;
        saveData.m_uncollectedOfflineGold = m_uncollectedOfflineGold;
        saveData.m_lastWatchCPDate = m_lastWatchCPDate;
        saveData.m_lastWatchADInterstitialDate = m_lastWatchAdInterstitial;

        m_totalPlayTime = m_totalPlayTime + (TimeManager.Instance.ServerUtcTime - m_gameStartTime);
        saveData.m_totalPlayTime = m_totalPlayTime;
        m_gameStartTime = TimeManager.Instance.ServerUtcTime;

        saveData.m_cheat = IsCheater;
        saveData.m_rateMe = m_rateMe;
        saveData.m_pass = false;

        // The login date moves forward only after an offline check has run this session, so an
        // earlier save keeps the offline period counted.
        if (m_checkOfflineGold)
        {
            m_lastLoginDate = TimeManager.Instance.ServerUtcTime;
        }
        saveData.m_lastLoginDate = m_lastLoginDate;

        saveData.Timestamp = TimeManager.Instance.ServerUtcTime;

        return JsonConvert.SerializeObject(saveData);
    }

    /// <summary>
    /// Saves of version 20 or below get CheckQuestMissionEntry run on the parsed data before it is
    /// copied, so its gem bonus reaches both m_gem and m_displayGem.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        Debug.Log("PLAYER MANAGER LOAD SAVE GAME DATA!");
        PlayerManagerSaveData loadData = JsonConvert.DeserializeObject<PlayerManagerSaveData>(dataString);
        
        if (versionNumber <= 20)
        {
            CheckQuestMissionEntry(loadData);
        }

        m_name = loadData.m_name;

        m_gold = loadData.m_gold;
        m_displayGold = m_gold;

        m_gem = loadData.m_gem;
        m_displayGem = loadData.m_gem;

        m_relic = loadData.m_relic;
        m_displayRelic = loadData.m_relic;

        m_prestigeLevel = loadData.m_prestigeLevel;
        m_prestigeRewardLevel = loadData.m_prestigeRewardLevel;

        m_progress = loadData.m_progress;

        m_bossFight = loadData.m_bossFight;
        m_fightingBoss = loadData.m_fightingBoss;

        m_lastLoginDate = loadData.m_lastLoginDate;

        m_uncollectedOfflineGold = loadData.m_uncollectedOfflineGold;

        m_totalPlayTime = loadData.m_totalPlayTime;

        m_rateMe = loadData.m_rateMe;

        // A saved cheat flag can only raise IsCheater, never clear a flag already set this
        // session.
        if (!IsCheater)
            IsCheater = loadData.m_cheat;

        m_lastWatchCPDate = loadData.m_lastWatchCPDate;
        m_lastWatchAdInterstitial = loadData.m_lastWatchADInterstitialDate;

        // Saves below version 5 have their loaded play time discarded and restarted at zero.
        if (versionNumber < 5)
            m_totalPlayTime = new TimeSpan();
    }

    public int GetProgressCountFromProgress(int progress)
    {
        return progress - ((progress - 1) / 10 * 10);        
    }

    /// <summary>
    /// Adds 180 gems to the parsed save when its progress is above 91 and the gift save data shows
    /// a pre-registration claim. Missing gift data means no bonus.
    /// </summary>
    private void CheckQuestMissionEntry(PlayerManagerSaveData loadData)
    {
        Debug.Log("[PLAYER_MANAGER] Handling existing player for quest feature...");

        int progress = loadData.m_progress;
        bool isRegistered = false;
        GiftManagerSaveData giftData = SaveSystem.GetGiftManagerSaveData();

        if (giftData != null)
        {
            isRegistered = giftData.m_preRegisterClaim;
        }

        if (progress > 91 && isRegistered)
        {
            loadData.m_gem += 180;
        }
    }   

    /// <summary>
    /// Parses save text without changing any manager state; versionNumber is not used.
    /// </summary>
    public static PlayerManagerSaveData ParseSaveData ( int versionNumber, string dataString)
    {
        PlayerManagerSaveData loadData = JsonConvert.DeserializeObject<PlayerManagerSaveData>(dataString);

        return loadData;
    }
    #endregion
}
