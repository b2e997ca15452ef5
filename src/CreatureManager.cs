/*
 * Manages the three tapping creature types and the auto creature slots: it loads and saves their
 * levels, learned aura skills and two purchase flags as JSON, pools the GameObjects shown for each
 * tap and auto attack, and keeps derived averages, DPS and charge totals. InitManager registers
 * the save key, builds both pools from the slot data and starts a DPS sampler. StartManager then
 * replays learned skills into the slots and starts spawners. Upgrades mostly raise dirty flags,
 * and LateUpdate recalculates auto stats, then player stats, then charge totals, each pass forcing
 * the next. Taps cycle through unlocked fairies, taking one pooled creature each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

/// <summary>
/// Registered with SaveSystem as the handler whose GetSaveGameData and LoadSaveGameData round-trip
/// the slot, skill and purchase data; InitManager and StartManager override hooks of
/// ManagerBase&lt;CreatureManager&gt;.
/// </summary>
public class CreatureManager : ManagerBase<CreatureManager>, ISaveGameDataHandler
{
    // Properties
    public bool PurchasedKeepersOfTheLight => m_purchasedKeepersOfTheLight;
    public bool PurchasedLumiCrownLantern => m_purchasedLumiCrownLantern;
    /// <summary>
    /// A fixed 1.5 whether or not PurchasedKeepersOfTheLight is set, so callers have to check that
    /// flag themselves.
    /// </summary>
    public float KeeperOfLightMultiplier => 1.5f;

    // Variables

    [Header("Creature")]
    public int m_preloadSize;
    /// <summary>
    /// Upper bound on pooled objects per type; past it GetCreatureObject hands out non-pooled
    /// objects that ReturnCreatureObject destroys instead of deactivating.
    /// </summary>
    public int m_maxPoolSize;

    [Header("AutoCreature")]
    public int m_cloneNum;

    [HideInInspector]
    public PlayerCreatureSlot[] m_creatureSlotDatas;

    [HideInInspector]
    public ObscuredInt m_playerSkillLevel;// record how many player skills (passive skill) are unlock

    [HideInInspector]
    public List<int> m_randomSkillLearned = new List<int>();// record which random skill is taken

    [HideInInspector]
    public List<int> m_randomSkillTierLearned = new List<int>();

    [HideInInspector]
    public List<int> m_randomSkillSelection = new List<int>();

    [HideInInspector]
    public List<int> m_creatureTypeIdSkillLearned = new List<int>();

    [HideInInspector]
    public List<AutoCreatureSlot> m_autoCreatureSlots = new List<AutoCreatureSlot>();

    [System.NonSerialized]
    public List<AutoCreature> m_autoCreaturePool = new List<AutoCreature>();

    /// <summary>
    /// Prefab names under Creatures/PlayerCreatures in Resources, picked by the matching type
    /// level, which is 1-based, so level 1 picks the first entry.
    /// </summary>
    private string[] m_typeAResourceList =
    {
        "TypeA1",
        "TypeA2",
    };

    private string[] m_typeBResourceList =
    {
        "TypeB1",
        "TypeB2",
    };

    private string[] m_typeCResourceList =
    {
        "TypeC1",
        "TypeC2",
    };

    private string m_typeAResourceName;
    private string m_typeBResourceName;
    private string m_typeCResourceName;

    /// <summary>
    /// Never changed in this class, so PopulateCreaturePool loads the first name of each list; a
    /// level above the list length would index past it.
    /// </summary>
    private int m_typeALevel = 1;
    private int m_typeBLevel = 1;
    private int m_typeCLevel = 1;

    private Transform m_creaturePoolContainer;
    private Transform m_autoCreaturePoolContainer;

    /// <summary>
    /// One list per type; entries stay in the list whether they are active or idle, and m_isPool
    /// tells which.
    /// </summary>
    private List<PlayerCreature> m_typeAPool = new List<PlayerCreature>();
    private List<PlayerCreature> m_typeBPool = new List<PlayerCreature>();
    private List<PlayerCreature> m_typeCPool = new List<PlayerCreature>();

    private GameObject m_prefabA;
    private GameObject m_prefabB;
    private GameObject m_prefabC;

    /// <summary>
    /// Sums over unlocked auto slots, rebuilt by RecalculateTotalDPS; the BeforeSkill total adds
    /// m_finalDPSBeforeSkill where the other adds m_finalDPS.
    /// </summary>
    public BigNumber m_totalAutoCreatureDPSBeforeSkill = 0;
    public BigNumber m_totalAutoCreatureDPS = 0;

    /// <summary>
    /// Per-type averages set by RecalculateAverageStats; percentages are whole numbers, for example
    /// 25 crit chance means 25%, since CalculateTapDPS divides them by 100.
    /// </summary>
    public BigNumber m_averageDamage;
    public int m_averageCriticalChance;
    public int m_averageCriticalDamage;
    public int m_averageDodgeChance;
    public float m_averageChargeDamage;
    public int m_averageDamageVsBoss;
    public ParticleSystem[] m_chargeHitParticles;

    /// <summary>
    /// Sum of the levels of unlocked auto slots, rebuilt together with the DPS totals.
    /// </summary>
    public int m_totalLevel = 0;

    public BigNumber m_totalChargeDamage = 0;
    /// <summary>
    /// Charge bar fill, raised by AddChargeCount and capped at m_maxChargeCount; reaching the cap
    /// sets m_chargeAttackReady, and ChargeAttack resets both.
    /// </summary>
    public int m_chargeCount;
    /// <summary>
    /// Stays 600 until RecalculateTotalChargeStats replaces it with the value from
    /// CalculationSystem.
    /// </summary>
    public ObscuredInt m_maxChargeCount = 600;
    public bool m_chargeAttackReady;
    public bool m_chargeAttackUnlock;

    /// <summary>
    /// Dirty flags read by LateUpdate, so several upgrades in one frame cause one recalculation;
    /// the auto flag also forces the player pass, and the player pass forces the charge pass.
    /// </summary>
    public bool m_recalculateAutoCreatureStats;
    public bool m_recalculateCreatureStats;
    public bool m_recalculateChargeStats;

    /// <summary>
    /// Hooks fired by the Event methods below; each is null-checked, so they can run with no
    /// subscriber.
    /// </summary>
    public Callback m_onTapDmgDealt;
    public Callback m_onTapCriticalDmgDealt;
    public Callback m_onDodgeOccur;
    public Callback m_onChargeDmgDealt;

    /// <summary>
    /// UI refresh hooks, fired after player or auto slot stats have been recalculated.
    /// </summary>
    public Callback m_updateCreatureSlots;
    public Callback m_updateAutoCreatureSlots;

    /// <summary>
    /// Holds TypeA, TypeB and TypeC in order, built in InitManager from enum values 1 to 3;
    /// m_creatureSpawnSeq indexes it to choose which fairy attacks next.
    /// </summary>
    private CREATURE_TYPE[] m_typeArr;
    private int m_creatureSpawnSeq;

    /// <summary>
    /// The purchase flags are held as ObscuredBool and exposed as plain bools by the two properties
    /// at the top of the class.
    /// </summary>
    private ObscuredBool m_purchasedKeepersOfTheLight = false;
    private ObscuredBool m_purchasedLumiCrownLantern = false;
    public GameObject m_keeperOfTheLightPrefab;

    const int OFFLINE_PROGRESS_TAP_PER_SECOND = 1;

    [Header("Tap particle")]
    public Color[] m_effectParticleColors;
    public ParticleSystem m_tapEffectParticle;
    public ParticleSystem m_subTapEffectParticle;
    /// <summary>
    /// Cached module handles; ParticleSystem module structs write through to their system, so
    /// setting startColor on these changes the live particles.
    /// </summary>
    ParticleSystem.MainModule m_particleMain;
    ParticleSystem.MainModule m_particleSubMain;

    /// <summary>
    /// When set, StartManager offers a fresh aura selection if the current level already allows any
    /// aura.
    /// </summary>
    bool m_auraCheckVersion15 = false;//set when the loaded save data is older than version 15

    /// <summary>
    /// While true, CreatureAttack returns early, so taps spawn no creature and the fairy rotation
    /// does not advance.
    /// </summary>
    public bool m_seizeAttack;


    #region Public Methods   

    protected override void InitManager()
    {
        // Fills m_typeArr with enum values 1, 2 and 3, skipping value 0, which matches the
        // minus-one indexing in TapAttack and the i + 1 casts in
        // GeneratePlayerRandomSkillSelection.
        m_typeArr = new CREATURE_TYPE[3];
        for (int i = 1; i <= m_typeArr.Length; i++)
        {
            m_typeArr[i - 1] = (CREATURE_TYPE)i;
        }

        // Registers this instance so SaveSystem calls GetSaveGameData and LoadSaveGameData under
        // this key.
        SaveSystem.RegisterSaveKey("CREATURE_KEY", CreatureManager.Instance);

        // The auto pool is built first, then the player pool; both read slot data, so the slots
        // must already be loaded or defaulted at this point.
        PopulateAutoCreaturePool();
        PopulateCreaturePool();

        // Runs for the life of this component: every second, unless the menu is open, it starts a
        // two-second damage sample.
        StartCoroutine(CalculateTotalDps());

        //premium, keeper of the light pre-instantiate
        m_keeperOfTheLightPrefab.SetActive(false);


        // initialize tap particle's position
        m_tapEffectParticle.transform.SetPositionZ(-380);
        // The module handles are cached once so TapAttack can recolor both particle systems on
        // every tap.
        m_particleMain = m_tapEffectParticle.main;
        m_particleSubMain = m_subTapEffectParticle.main;
    }

    protected override void StartManager()
    {
        // Applies the stored skill bonuses to the slots before any spawner is started.
        LoadCreatures();

        // Spawners are not started while a prestige is in progress.
        if (ManagerBase<PrestigeManager>.Instance.isPrestiging == false)
        {
            UpdateAutoCreatureSpawn();
        }

        // Only saves migrated from before version 15, whose aura data was emptied on load, reach
        // this; a new selection is generated if the current level allows any aura.
        if (m_auraCheckVersion15 && GetAuraAvailableCount() > 0)
        {
            CheckNextSkillUpgrade();
        }
    }

    /// <summary>
    /// Counts learned skills assigned to this type and returns true at the fifteenth; for example,
    /// fourteen entries equal to 2 give false for TypeB, and a fifteenth gives true.
    /// </summary>
    public bool IsAuraForTypeMaxed(CREATURE_TYPE type)
    {
        int typeAsInt = (int) type;
        int count = 0;
        for (int i = 0; i < m_creatureTypeIdSkillLearned.Count; i++)
        {
            if (m_creatureTypeIdSkillLearned[i] == typeAsInt)
            {
                count++;
                if (count >= 15)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void UpdateCreatureSlots()
    {
        if (m_updateCreatureSlots != null)
        {
            m_updateCreatureSlots.Invoke();
        }
    }

    public void UpdateAutoCreatureSlots()
    {
        if (m_updateAutoCreatureSlots != null)
        {
            m_updateAutoCreatureSlots.Invoke();
        }
    }

    /// <summary>
    /// True while a generated selection is waiting for the player's pick; CheckNextSkillUpgrade and
    /// GeneratePlayerRandomSkillSelection both return early on it.
    /// </summary>
    public bool RandomSkillSelectionChosen => m_randomSkillSelection.Count > 0;

    #endregion

    #region Private Methods

    /// <summary>
    /// Called by game manager when player is loading previous game data
    /// </summary>
    public void LoadCreatures()
    {
        //Skill first then followed by creature
        LoadPlayerSkills();
        LoadAutoCreatureData();
        LoadCreatureData();
    }

    private void LoadCreatureData()
    {
        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            m_creatureSlotDatas[i].Init();
        }
    }

    private void LoadAutoCreatureData()
    {
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            m_autoCreatureSlots[i].Init();
        }
    }

    private void LoadPlayerSkills()
    {
        // Replays player skills with ids 1 to m_playerSkillLevel in order; each adds its fixed
        // bonus to its type's slot and an AllPlayerCreatureBonusFromAutoDamage amount to the
        // global stats.
        for (int i = 0; i < m_playerSkillLevel; i++)
        {
            PlayerSkillData data = CreatureSettings.Instance.GetPlayerSkillData(i + 1);
            var creatureSlot = GetCreatureSlot(data.type);
            creatureSlot.UpdateStats(data.m_bonusStat.type, data.m_bonusStat.amount);
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllPlayerCreatureBonusFromAutoDamage, data.m_dpsToDamageIncrease);
        }

        // Then replays each learned random skill at its stored tier: Global targets go to
        // GlobalStatsManager and any other type goes to that slot; the tier list needs at least as
        // many entries as the id list.
        for (int i = 0; i < m_randomSkillLearned.Count; i++)
        {
            PlayerRandomSkillData data = CreatureSettings.Instance.GetPlayerRandomSkillData(m_randomSkillLearned[i]);
            // For example, tier 2 reads m_tierValues[1].
            int value = data.m_tierValues[m_randomSkillTierLearned[i] - 1];
            if (data.m_targetType == CREATURE_TYPE.Global)
            {
                ManagerBase<GlobalStatsManager>.Instance.UpdateStats(data.m_bonusStatType, value);
            }
            else
            {
                var creatureSlot = GetCreatureSlot(data.m_targetType);
                creatureSlot.UpdateStats(data.m_bonusStatType, value);
            }
            
        }
    }

    public void InitChargeBarUnlockState()
    {
        // The charge bar unlocks once any orb is owned; while it is locked, AddChargeCount ignores
        // every call.
        if (ManagerBase<OrbManager>.Instance.m_ownedOrbList.Count > 0)
        {
            ActivateChargeBar(true);
        }
        else
        {
            ActivateChargeBar(false);
        }
    }

    public void UpgradeCreature(int upgradeLevels)
    {
        // Raises all three slots by the same amount, so the level read from slot 0 stands for all
        // of them; the stat recalculation waits for LateUpdate.
        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            PlayerCreatureSlot data = m_creatureSlotDatas[i];
            data.m_level += upgradeLevels;
        }

        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.LevelUpGirl, upgradeLevels);

        m_recalculateCreatureStats = true;
    }

    public void UpgradePlayerCreatureSkill(int playerSkillId, int randomSkillId, CREATURE_TYPE creatureType)
    {
        // Learns the next player skill with the chosen random skill: playerSkillId gives a fixed
        // bonus and the tier, and randomSkillId gives the bonus taken at that tier.
        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPassiveSkillsLearned, 1);

        // Raised before the bonuses are applied so it matches the count that LoadPlayerSkills
        // replays after a reload.
        m_playerSkillLevel++;

        PlayerSkillData playerSkillData = CreatureSettings.Instance.GetPlayerSkillData(playerSkillId);
        var randomSkillData = CreatureSettings.Instance.GetPlayerRandomSkillData(randomSkillId);

        ManagerBase<AnalyticsManager>.Instance.ReportAuraLearned(randomSkillData);

        // The fixed bonus goes to the slot of the chosen creatureType, which can differ from the
        // random skill's target type.
        var creatureSlot = GetCreatureSlot(creatureType);
        creatureSlot.UpdateStats(playerSkillData.m_bonusStat.type, playerSkillData.m_bonusStat.amount);
        ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllPlayerCreatureBonusFromAutoDamage, playerSkillData.m_dpsToDamageIncrease);


        if (randomSkillData.m_targetType == CREATURE_TYPE.Global)// global multipler
        {
            // The player skill's tier picks the value; for example, m_tierLevel 3 uses
            // m_tierValues[2].
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(randomSkillData.m_bonusStatType, randomSkillData.m_tierValues[playerSkillData.m_tierLevel - 1]);
        }
        else
        {
            creatureSlot = GetCreatureSlot(randomSkillData.m_targetType);
            creatureSlot.UpdateStats(randomSkillData.m_bonusStatType, randomSkillData.m_tierValues[playerSkillData.m_tierLevel - 1]);
        }

        // Records the id, tier and type together so a reload and IsAuraForTypeMaxed both see this
        // choice.
        RandomSkillLearned(randomSkillData.m_id, playerSkillData.m_tierLevel, creatureType);

        m_recalculateCreatureStats = true;

        // Clearing the pending selection lets CheckNextSkillUpgrade below generate the next one.
        RefreshRandomSkillSelection();

        // Skills at or above the configured level requirement also grant one relic, shown with a
        // prompt and counted in the statistics.
        if (playerSkillData.m_levelReq >= FormulaSettings.Instance.m_gameVars.m_gainRelicAfterLearningAuraLevelRequirement)
        {
            ManagerBase<PlayerManager>.Instance.AddRelic(1, false);
            ManagerBase<StageManagerUI>.Instance.SpawnRelicPrompt(1);

            ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedAerolite, 1);
        }

        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.UpgradeFairyBond, 1);

        // Saved before checking for the next upgrade, which saves again if it generates a new
        // selection.
        SaveSystem.SaveGame(false);

        CheckNextSkillUpgrade();

    }

    public void CheckNextSkillUpgrade()
    {
        // Generates a selection only when unlearned skills remain, none is pending, and the shared
        // level meets the requirement of the skill whose id is m_playerSkillLevel + 1; with 2
        // learned it looks for id 3.
        var playerSkillData = CreatureSettings.Instance.m_playerSkills;
        if (playerSkillData.Length == ManagerBase<CreatureManager>.Instance.m_playerSkillLevel)
        {
            return;
        }

        if(ManagerBase<CreatureManager>.Instance.RandomSkillSelectionChosen)
        {
            return;
        }


        int level = ManagerBase<CreatureManager>.Instance.GetCreatureLevel();

        for (int i = 0; i < playerSkillData.Length; i++)
        {
            if (playerSkillData[i].m_id == ManagerBase<CreatureManager>.Instance.m_playerSkillLevel + 1)
            {
                if (level >= playerSkillData[i].m_levelReq)
                {
                    ManagerBase<CreatureManager>.Instance.GeneratePlayerRandomSkillSelection();
                    SaveSystem.SaveGame(false);
                }
                // Returns at the matching id whether or not the level is enough; if no skill has
                // that id, nothing happens.
                return;
            }
        }
    }

    public void UpdateAutoCreatureSpawn()
    {
        // Gives each slot above level 0 a spawner on the queen hive, passing false for
        // firstTimeUnlock.
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            if (m_autoCreatureSlots[i].m_level > 0)
            {
                ManagerBase<PlayerManager>.Instance.m_queenHive.SetSpawner(m_autoCreatureSlots[i], false);
            }
        }
    }

    public void SetAutoCreatureSpawner(AutoCreatureSlot slot, bool firstTimeUnlock)
    {
        ManagerBase<PlayerManager>.Instance.m_queenHive.SetSpawner(slot, firstTimeUnlock);
    }

    public AutoCreatureSlot GetAutoCreatureSlot(int id)
    {
        // Linear search by id; an unknown id logs an error and the caller gets null.
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            if (id == m_autoCreatureSlots[i].m_id)
            {
                return m_autoCreatureSlots[i];
            }
        }

        Debug.LogError("Auto Creature slot not found!");

        return null;
    }

    #endregion

    #region Creature

    private void PopulateAutoCreaturePool()
    {
        // Creates a scene root for pooled auto creatures and fills it with m_cloneNum inactive
        // clones per slot.
        GameObject m_creaturePoolContainerObj = new GameObject("AutoCreatureContainer");
        m_autoCreaturePoolContainer = m_creaturePoolContainerObj.transform;

        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            for (int j = 0; j < m_cloneNum; j++)
            {
                InstantiateAutoCreature(m_autoCreatureSlots[i]);
            }
        }
    }

    private PlayerCreature InstantiateCreature(CREATURE_TYPE type, bool pool = true)
    {
        // With pool false the object is active and kept out of the type's list; with pool true it
        // is inactive and added. m_isPool flips as it is taken and returned, while m_belongToPool
        // stays fixed and decides between deactivating and destroying it.
        GameObject newCreatureObj = GameObject.Instantiate(GetCreaturePrefab(type));
        newCreatureObj.SetActive(!pool);
        newCreatureObj.transform.parent = m_creaturePoolContainer;
        PlayerCreature newCreature = newCreatureObj.GetComponent<PlayerCreature>();
        newCreature.m_isPool = pool;
        newCreature.m_belongToPool = pool;

        newCreature.SetData(GetCreatureSlot(type), ManagerBase<PlayerManager>.Instance.GetFairy(type));

        if (pool)
        {
            GetCreaturePool(type).Add(newCreature);
        }

        return newCreature;
    }

    private AutoCreature InstantiateAutoCreature(AutoCreatureSlot slot, bool pool = true)
    {
        // Every auto creature clones the same prefab from Resources; the slot passed to SetData
        // gives it its data.
        GameObject autoCreaturePrefab = Resources.Load<GameObject>("Creatures/AutoCreatures/AutoCreature");
        GameObject newCreatureObj = GameObject.Instantiate(autoCreaturePrefab);
        newCreatureObj.SetActive(!pool);
        newCreatureObj.transform.parent = m_autoCreaturePoolContainer;
        AutoCreature newCreature = newCreatureObj.GetComponent<AutoCreature>();
        newCreature.m_isPool = pool;
        newCreature.m_belongToPool = pool;
        newCreature.SetData(slot);

        if (pool)
        {
            m_autoCreaturePool.Add(newCreature);
        }

        return newCreature;
    }

    private void PopulateCreaturePool()
    {
        GameObject m_creaturePoolContainerObj = new GameObject("CreaturePoolContainer");
        m_creaturePoolContainer = m_creaturePoolContainerObj.transform;

        {
            // Levels are 1-based, so level 1 picks index 0 of each name list.
            m_typeAResourceName = m_typeAResourceList[m_typeALevel - 1];
            m_typeBResourceName = m_typeBResourceList[m_typeBLevel - 1];
            m_typeCResourceName = m_typeCResourceList[m_typeCLevel - 1];

            m_prefabA = Resources.Load<GameObject>("Creatures/PlayerCreatures/" + m_typeAResourceName);
            m_prefabB = Resources.Load<GameObject>("Creatures/PlayerCreatures/" + m_typeBResourceName);
            m_prefabC = Resources.Load<GameObject>("Creatures/PlayerCreatures/" + m_typeCResourceName);
        }

        // Preloads m_preloadSize inactive creatures for each of the three types, TypeA first.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < m_preloadSize; j++)
            {
                if (i == 0)
                {
                    InstantiateCreature(CREATURE_TYPE.TypeA);
                }else if (i == 1)
                {
                    InstantiateCreature(CREATURE_TYPE.TypeB);
                }else if(i == 2)
                {
                    InstantiateCreature(CREATURE_TYPE.TypeC);
                }
            }
        }
    }

    // charge
    public void RecalculateTotalChargeStats()
    {
        // Sums the charge damage of every player and auto slot, locked auto slots included, then
        // triples it; slots giving 10, 20 and 30 result in 180.
        BigNumber totalCharge = BigNumber.ZERO;
        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            totalCharge += m_creatureSlotDatas[i].m_chargeDamage;
        }

        // Turning into auto creature charge
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            totalCharge += m_autoCreatureSlots[i].m_chargeDamage;
        }

        m_totalChargeDamage = totalCharge;
        m_totalChargeDamage *= 3;

        // The bar length is recomputed here too, so changed stats can move the full-bar threshold.
        m_maxChargeCount = CalculationSystem.CalculateChargeMaxCount();


        // The charge UI is refreshed only once the stage has started.
        if (ManagerBase<StageManager>.Instance.m_gameStarted)        
        {
            ManagerBase<StageManagerUI>.Instance.UpdateChargeCount(false);
        }
    }

    public void RecalculateAverageStats()
    {
        m_averageDamage = BigNumber.ZERO;
        m_averageCriticalChance = 0;
        m_averageCriticalDamage = 0;
        m_averageDodgeChance = 0;
        m_averageChargeDamage = 0;
        m_averageDamageVsBoss = 0;

        // Sums each final stat over the player slots, then divides by the slot count below, so the
        // slot array must not be empty.
        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            m_averageDamage += m_creatureSlotDatas[i].m_finalDamage;
            m_averageCriticalChance += m_creatureSlotDatas[i].m_finalCriticalChance;
            m_averageCriticalDamage += m_creatureSlotDatas[i].m_finalCriticalDamage;
            m_averageDodgeChance += m_creatureSlotDatas[i].m_finalDodgeChance;
            m_averageChargeDamage += m_creatureSlotDatas[i].m_finalChargeDamage;
            m_averageDamageVsBoss += m_creatureSlotDatas[i].m_finalDamageVsBoss;
        }

        // Damage is rounded, divided and floored, while the other stats round up: crit chances 10,
        // 11 and 11 sum to 32 and average to ceil(10.67) = 11.
        m_averageDamage = BigNumber.Floor(BigNumber.Round(m_averageDamage) / m_creatureSlotDatas.Length);
        m_averageCriticalChance = Mathf.CeilToInt(m_averageCriticalChance * 1f / m_creatureSlotDatas.Length);
        m_averageCriticalDamage = Mathf.CeilToInt(m_averageCriticalDamage * 1f / m_creatureSlotDatas.Length);
        m_averageDodgeChance = Mathf.CeilToInt(m_averageDodgeChance * 1f / m_creatureSlotDatas.Length);
        m_averageChargeDamage = Mathf.Ceil(m_averageChargeDamage / m_creatureSlotDatas.Length);
        m_averageDamageVsBoss = Mathf.CeilToInt(m_averageDamageVsBoss * 1f / m_creatureSlotDatas.Length);

    }

    public BigNumber CalculateAutoCreatureDPS()
    {
        // Sums m_finalDPS over every auto slot, locked ones included, while RecalculateTotalDPS
        // skips slots at level 0.
        BigNumber totalDPS = BigNumber.ZERO;
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            totalDPS += m_autoCreatureSlots[i].m_finalDPS;
        }
        return totalDPS;
    }

    public BigNumber CalculateTapDPS()
    {
        // Expected damage per tap from the averages: damage × (chance × multiplier + 1 − chance),
        // with crit damage turned into a multiplier of at least 1. Damage 100, 20% chance and 250%
        // crit damage give 100×0.2×2.5 + 100×0.8 = 130.
        BigNumber average, avgCrit, avgChnCrit;

        float critMulti = Mathf.Max(m_averageCriticalDamage / 100f, 1);
        float critChance = m_averageCriticalChance / 100f;

        avgCrit = m_averageDamage * critChance * critMulti;
        avgChnCrit = m_averageDamage * (1 - critChance);
        average = avgCrit + avgChnCrit;
        average *= 1;
        return average;
    }

    public void RecalculateTotalDPS()
    {
        // Rebuilds both DPS totals and m_totalLevel from unlocked slots only; it reads the slots'
        // final values without recalculating them, so LateUpdate and RecalculateAutoCreatureStat
        // refresh the slots first.
        m_totalAutoCreatureDPSBeforeSkill = 0;
        m_totalAutoCreatureDPS = 0;
        m_totalLevel = 0;
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            if (m_autoCreatureSlots[i].m_level > 0)
            {
                m_totalAutoCreatureDPSBeforeSkill += m_autoCreatureSlots[i].m_finalDPSBeforeSkill;
                m_totalAutoCreatureDPS += m_autoCreatureSlots[i].m_finalDPS;
                m_totalLevel += m_autoCreatureSlots[i].m_level;
            }
        }
    }

    public BigNumber GetTotalDps()
    {
        // Adds up m_finalDamage over the player slots only; auto creature DPS is not part of this
        // total.
        BigNumber dps = BigNumber.ZERO;
        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            dps += m_creatureSlotDatas[i].m_finalDamage;
        }
        return dps;
    }

    private GameObject GetCreaturePrefab(CREATURE_TYPE type)
    {
        if (type == CREATURE_TYPE.TypeA)
        {
            return m_prefabA;
        }
        else if (type == CREATURE_TYPE.TypeB)
        {
            return m_prefabB;
        }
        else if (type == CREATURE_TYPE.TypeC)
        {
            return m_prefabC;
        }
        return null;
    }

    private List<PlayerCreature> GetCreaturePool(CREATURE_TYPE type)
    {
        // Types other than TypeA, TypeB and TypeC, such as Global, return null.
        if (type == CREATURE_TYPE.TypeA)
        {
            return m_typeAPool;
        }
        else if (type == CREATURE_TYPE.TypeB)
        {
            return m_typeBPool;
        }
        else if (type == CREATURE_TYPE.TypeC)
        {
            return m_typeCPool;
        }
        return null;
    }

    public int GetCreatureLevel()
    {
        // Reads slot 0 only, which UpgradeCreature raises together with the other slots.
        return m_creatureSlotDatas[0].m_level;
    }

    public PlayerCreatureSlot GetCreatureSlot(CREATURE_TYPE type)
    {
        // Entry 0 is TypeA, 1 is TypeB and 2 is TypeC, matching the ids 1 to 3 that
        // LoadDefaultData assigns; any other type returns null.
        if (type == CREATURE_TYPE.TypeA)
        {
            return m_creatureSlotDatas[0];
        }
        else if (type == CREATURE_TYPE.TypeB)
        {
            return m_creatureSlotDatas[1];
        }
        else if (type == CREATURE_TYPE.TypeC)
        {
            return m_creatureSlotDatas[2];
        }
        return null;
    }

    private string GetResourceName(CREATURE_TYPE type)
    {
        // Returns null until PopulateCreaturePool has set the names.
        if (type == CREATURE_TYPE.TypeA)
        {
            return m_typeAResourceName;
        }
        else if (type == CREATURE_TYPE.TypeB)
        {
            return m_typeBResourceName;
        }
        else if (type == CREATURE_TYPE.TypeC)
        {
            return m_typeCResourceName;
        }
        return null;
    }

    private List<PlayerCreature> GetPool(CREATURE_TYPE type)
    {
        // Maps types to the same lists as GetCreaturePool.
        if (type == CREATURE_TYPE.TypeA)
        {
            return m_typeAPool;
        }
        else if (type == CREATURE_TYPE.TypeB)
        {
            return m_typeBPool;
        }
        else if (type == CREATURE_TYPE.TypeC)
        {
            return m_typeCPool;
        }
        return null;
    }

    public AutoCreature GetAutoCreature(int id)
    {
        // Reuses the first idle pooled object with a matching id and activates it; with none idle,
        // a new pooled object is created and activated. Auto creatures have no cap like
        // m_maxPoolSize, and only the newly created ones get the power-up effect attached here.
        for (int i = 0; i < m_autoCreaturePool.Count; i++)
        {
            if (m_autoCreaturePool[i].m_id == id)
            {
                if (m_autoCreaturePool[i].m_isPool)
                {
                    m_autoCreaturePool[i].gameObject.SetActive(true);
                    m_autoCreaturePool[i].m_isPool = false;
                    return m_autoCreaturePool[i];
                }
            }
        }

        AutoCreature newAutoCreature = InstantiateAutoCreature(GetAutoCreatureSlot(id));
        newAutoCreature.gameObject.SetActive(true);
        newAutoCreature.m_isPool = false;

        // an active extra auto creature power-up also attaches its effect to newly created creatures
        if (ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraAutoCreaturePowerUp).IsActivate)
        {
            newAutoCreature.AttachEffect((ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraAutoCreaturePowerUp) as ExtraAutoCreaturePowerUp).GetAttachEffectToAttach());           
        }

        return newAutoCreature;
    }

    public void UpgradeAutoCreature(int id, int upgradeLevels)
    {
        // The level is raised before RecalculateAutoCreatureStat, which skips slots at level 0, so
        // a slot leaving level 0 is recalculated here at once, and the totals and UI are refreshed
        // in the same call.
        var data = GetAutoCreatureSlot(id);
        data.m_level += upgradeLevels;
        RecalculateAutoCreatureStat(id);
        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.LevelUpLumi, upgradeLevels);       
    }

    public void UpgradeAutoCreatureSkill(AutoCreatureSlot slot, CreatureSkill skill)
    {
        // Raises the slot's skill level and sends the bonus to the slot, or to GlobalStatsManager
        // for global stat types; the recalculation waits for LateUpdate.
        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedQueenSkillsLearned, 1);
        slot.m_skillLevel++;
        var amount = skill.m_statBonus.amount;
        if (skill.m_statBonus.IsNotGlobalStats())
        {
            slot.UpdateStats(skill.m_statBonus.type, amount);
        }
        else
        {
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(skill.m_statBonus.type, amount);
        }

        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.LearnLumiSkills, 1);
        m_recalculateAutoCreatureStats = true;
    }

    public void TapAttack(Vector3 tapPos)
    {
        // Colors both tap particles for the type of the fairy that attacks next, indexing
        // m_effectParticleColors by enum value minus one, so TypeA uses entry 0.
        switch (ManagerBase<PlayerManager>.Instance.GetFairy(m_typeArr[m_creatureSpawnSeq]).m_type)
        {
            case CREATURE_TYPE.TypeA:
                {
                    m_particleMain.startColor = m_effectParticleColors[(int)CREATURE_TYPE.TypeA - 1];
                    m_particleSubMain.startColor = m_effectParticleColors[(int)CREATURE_TYPE.TypeA - 1];
                    break;
                }
            case CREATURE_TYPE.TypeB:
                {
                    m_particleMain.startColor = m_effectParticleColors[(int)CREATURE_TYPE.TypeB - 1];
                    m_particleSubMain.startColor = m_effectParticleColors[(int)CREATURE_TYPE.TypeB - 1];
                    break;
                }
            case CREATURE_TYPE.TypeC:
                {
                    m_particleMain.startColor = m_effectParticleColors[(int)CREATURE_TYPE.TypeC - 1];
                    m_particleSubMain.startColor = m_effectParticleColors[(int)CREATURE_TYPE.TypeC - 1];
                    break;
                }
        }

        // The integer overload of Random.Range excludes 360, so the angle is a whole degree from 0
        // to 359; the effect lands 0.25 from the tap, and 90° shifts it 0.25 up.
        float circularRange = UnityEngine.Random.Range(0, 360) * Mathf.Deg2Rad;
        tapPos.x += Mathf.Cos(circularRange) * 0.25f;
        tapPos.y += Mathf.Sin(circularRange) * 0.25f;

        m_tapEffectParticle.transform.SetPositionXY(tapPos.x, tapPos.y);
        m_tapEffectParticle.Play();

        
        // The attack reads the same m_creatureSpawnSeq that chose the color, so the color matches
        // the attacking fairy.
        CreatureAttack();
    }

    public void TapAttack()
    {
        // Same attack, but the tap particle is neither moved, recolored nor played.
        CreatureAttack();
    }

    private void CreatureAttack()
    {
        // With no unlocked fairies nothing attacks; the count also bounds the rotation below.
        int availableFairies = ManagerBase<PlayerManager>.Instance.GetFairyUnlockCount();
        if (availableFairies == 0)
        {
            return;
        }

        if(m_seizeAttack)
        {
            return;
        }

        // The fairy and the creature for this tap both come from the current rotation position.
        PlayerFairy fairy = ManagerBase<PlayerManager>.Instance.GetFairy(m_typeArr[m_creatureSpawnSeq]);

        PlayerCreature creature = GetCreatureObject(m_typeArr[m_creatureSpawnSeq]);
        

        Vector3 pos = fairy.transform.position;
        pos.z += 2f;
        creature.transform.position = pos;

        creature.SetFairy(fairy);
        // For a disabled fairy the creature calls CheckHitResult directly instead of Play, and the
        // fairy's spark is skipped.
        if (fairy.m_isDisable)
        {
            creature.CheckHitResult();
        }
        else
        {
            creature.Play();
            fairy.PlaySpark();//spark will only active when fairy are able to do the "tap" attack.
        }

        // The rotation wraps at the unlocked count; with 2 unlocked it runs 0, 1, 0, so only TypeA
        // and TypeB attack.
        m_creatureSpawnSeq++;
        if (m_creatureSpawnSeq == availableFairies)
        {
            m_creatureSpawnSeq = 0;
        }
    }

    public void ChargeAttack()
    {
        // Runs without checking m_chargeAttackReady and resets the count and the flag, so
        // AddChargeCount fills the bar again from zero.
        ManagerBase<PlayerManager>.Instance.m_player.PlayChargeAttack();
        m_chargeCount = 0;
        m_chargeAttackReady = false;
        
        ManagerBase<StageManagerUI>.Instance.m_menuUI.DepleteChargeBar();
        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedChargeTimes, 1);

        EventChargeAtkOccured();

        ManagerBase<StageManagerUI>.Instance.UpdateChargeCount(true);

        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.ActivateCharge, 1);
    }

    public PlayerCreature GetCreatureObject(CREATURE_TYPE type)
    {
        // Takes the first idle object of the type; otherwise the pool grows while under
        // m_maxPoolSize, and past that a warning is logged and a non-pooled object is made. With a
        // maximum of 10 and all 10 active, the eleventh request gets one that is destroyed on
        // return.
        List<PlayerCreature> pool = GetCreaturePool(type);
        for (int i = 0; i < pool.Count; i++)
        {
            if (pool[i].m_isPool)
            {
                pool[i].gameObject.SetActive(true);
                pool[i].m_isPool = false;
                return pool[i];
            }
        }

        PlayerCreature newCreature = null;
        if (pool.Count < m_maxPoolSize)
        {
            newCreature = InstantiateCreature(type);
            newCreature.gameObject.SetActive(true);
            newCreature.m_isPool = false;
            return newCreature;
        }

        Debug.LogWarning("Exceeded " + type + " max pool size, instantiate instead");
        newCreature = InstantiateCreature(type, false);
        return newCreature;
    }

    public void ReturnCreatureObject(PlayerCreature obj)
    {
        // Objects made for the pool are deactivated and marked idle for reuse; the rest are
        // destroyed.
        if (obj.m_belongToPool)
        {
            obj.gameObject.SetActive(false);
            obj.m_isPool = true;
        }
        else
        {
            Destroy(obj.gameObject);
        }
    }

    public void ReturnAutoCreatureObject(AutoCreature obj)
    {
        if (obj.m_belongToPool)
        {
            obj.gameObject.SetActive(false);
            obj.m_isPool = true;
        }
        else
        {
            Destroy(obj.gameObject);
        }
    }

    private IEnumerator DestroyingPool(List<PlayerCreature> pool)
    {
        // Destroys one entry every 0.3 seconds without removing the entries from the list.
        for (int i = 0; i < pool.Count; i++)
        {
            Destroy(pool[i].gameObject);
            yield return new WaitForSeconds(0.3f);
        }
    }

    public int GetAutoCreatureTotalLevels()
    {
        // Computes on demand the same sum that RecalculateTotalDPS stores in m_totalLevel.
        int totalLevels = 0;
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            if (m_autoCreatureSlots[i].m_level > 0)
            {
                totalLevels += m_autoCreatureSlots[i].m_level;
            }
        }
        return totalLevels;
    }

    public int GetUnlockedAutoCreatureSpawned()
    {
        // Counts slots above level 0, the same slots UpdateAutoCreatureSpawn gives spawners.
        int amount = 0;

        for(int i = 0; i < m_autoCreatureSlots.Count; ++i)
        {
            if(m_autoCreatureSlots[i].m_level > 0)
            {
                amount++;
            }
        }

        return amount;
    }



    public void RandomSkillLearned(int id, int tier, CREATURE_TYPE creatureTypeId)
    {
        // Appends to all three parallel lists so the new entries share one index.
        m_randomSkillLearned.Add(id);
        m_randomSkillTierLearned.Add(tier);
        m_creatureTypeIdSkillLearned.Add((int)creatureTypeId);// a skill belong to which creature type
    }

    public void GeneratePlayerRandomSkillSelection()
    {
        // While a selection is pending, this logs a warning and keeps the existing one.
        if (m_randomSkillSelection.Count > 0)
        {
            Debug.LogWarning("Already generate passive skill selection id");
            return;
        }

        // Element i of the returned array is matched to creature type i + 1; a type that already
        // has 15 auras gets -1 in place of an id.
        PlayerRandomSkillData[] datas = CreatureSettings.Instance.GeneratePlayerRamdomSkillDataList();
        for (int i = 0; i < datas.Length; i++)
        {
            var slotType = (CREATURE_TYPE)(i + 1);
            if (IsAuraForTypeMaxed(slotType))
            {
                m_randomSkillSelection.Add(-1);
            }
            else
            {
                m_randomSkillSelection.Add(datas[i].m_id);
            }
        }
    }

    private void RefreshRandomSkillSelection()
    {
        m_randomSkillSelection.Clear();
    }

    public void AddChargeCount(int count = 1)
    {
        // Ignored while the bar is locked or already full.
        if (!m_chargeAttackUnlock)
        {
            return;
        }

        if (m_chargeAttackReady)
        {
            return;
        }

        // The multiplier is clamped to at least 1, so count 1 with multiplier 3 adds 3.
        int multiplier = ManagerBase<GlobalStatsManager>.Instance.m_chargeCountMutliplier;

        if(multiplier < 1)
        {
            multiplier = 1;
        }

        m_chargeCount += (count * multiplier);
        // Overshooting is clamped to the maximum; the full sound plays once, since later calls
        // return early while ready.
        if (m_chargeCount >= m_maxChargeCount)
        {
            m_chargeCount = m_maxChargeCount;
            m_chargeAttackReady = true;
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHARGE_BAR_FULL, 0);
        }
        // The UI is refreshed on every accepted call, whether or not the bar is full.
        ManagerBase<StageManagerUI>.Instance.UpdateChargeCount(true);
    }

    private void RecalculateCreatureStats()
    {
        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            m_creatureSlotDatas[i].RecalculateStats();
        }
    }

    private void RecalculateAutoCreatureStats()
    {
        // Only unlocked slots are recalculated.
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            if (m_autoCreatureSlots[i].m_level > 0)
            {
                m_autoCreatureSlots[i].RecalculateStats();
            }
        }
    }

    public void RecalculateAutoCreatureStat(int id)
    {
        // Recalculates only the matching unlocked slot, then rebuilds the totals and refreshes the
        // UI at once, leaving the player pass to LateUpdate through the flag.
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            if (m_autoCreatureSlots[i].m_level > 0 && m_autoCreatureSlots[i].m_id == id)
            {
                m_autoCreatureSlots[i].RecalculateStats();                
                break;                
            }
        }
        RecalculateTotalDPS();
        UpdateAutoCreatureSlots();
        m_recalculateCreatureStats = true;
    }

    public void SuperPrestigeReset()
    {

        // Resets every slot, locked auto slots included, but keeps the learned skill lists and
        // recalculates nothing.
        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            m_autoCreatureSlots[i].SuperPrestigeReset();
        }

        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            m_creatureSlotDatas[i].SuperPrestigeReset();
        }
       
    }

    public void PrestigeReset()
    {
        
        // Clears all learned and pending skill data, resets only unlocked auto slots and every
        // player slot, then recomputes averages, charge and DPS directly instead of waiting for
        // LateUpdate.
        m_playerSkillLevel = 0;
        m_randomSkillLearned.Clear();
        m_randomSkillSelection.Clear();
        m_randomSkillTierLearned.Clear();
        m_creatureTypeIdSkillLearned.Clear();

        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            if (m_autoCreatureSlots[i].m_level > 0)
            {
                m_autoCreatureSlots[i].PrestigeReset();
            }
        }

        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            m_creatureSlotDatas[i].PrestigeReset();
        }


        // These totals read the slots' final values as the slots' PrestigeReset leaves them, since
        // the slots are not recalculated here.
        RecalculateAverageStats();
        RecalculateTotalChargeStats();
        RecalculateTotalDPS();
    }

    public void EventTapDmgDealt()
    {
        if (m_onTapDmgDealt != null)
        {
            m_onTapDmgDealt.Invoke();
        }
    }

    public void EventTapCriticalDmgDealt()
    {
        if (m_onTapCriticalDmgDealt != null)
        {
            m_onTapCriticalDmgDealt.Invoke();
        }
    }

    public void EventDodgeOccured()
    {
        if (m_onDodgeOccur != null)
        {
            m_onDodgeOccur.Invoke();
        }
    }

    public void EventChargeAtkOccured()
    {
        if (m_onChargeDmgDealt != null)
        {
            m_onChargeDmgDealt.Invoke();
        }
    }

    public void ActivateKeeperOfTheLight()
    {
        // The flag is set at once, so a save made meanwhile includes it; the visual sequence waits
        // for popups to close.
        m_purchasedKeepersOfTheLight = true;
        StartCoroutine(WaitForEmptyPopupKeeperOfTheLight());         
    }

    public int GetAuraAvailableCount()
    {
        // Counts player skills whose level requirement the shared level meets, minus skills
        // already learned; a level allowing 5 with 3 learned gives 2, and the result turns
        // negative if more are learned than eligible.
        var playerSkillData = CreatureSettings.Instance.m_playerSkills;//total player skill data
        int level = ManagerBase<CreatureManager>.Instance.GetCreatureLevel();
        int learnableSkill = 0;

        for (int i = 0; i < playerSkillData.Length; i++)
        {
            if (level >= playerSkillData[i].m_levelReq)
            {
                learnableSkill++;
            }
        }

        int totalLearnedSkill = ManagerBase<CreatureManager>.Instance.m_randomSkillLearned.Count;
        learnableSkill -= totalLearnedSkill;

        return learnableSkill;
    }

    private IEnumerator WaitForEmptyPopupKeeperOfTheLight()
    {
        // Waits frame by frame until no popup is listed, so the effect does not play under a
        // popup.
        while (ManagerBase<StageManagerUI>.Instance.m_popUpList.Count > 0)
        {
            yield return null;
        }

        // The template is active only while cloning, so clones start active, and it is deactivated
        // again at the end.
        m_keeperOfTheLightPrefab.SetActive(true);

        var Degrees = new List<float> { 0f, 120f, 240f };

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_TRANSFORM, 0);

        for (int i = 0; i < ManagerBase<PlayerManager>.Instance.m_playerFairyList.Length; i++)
        {
            var keeperOfTheLight = GameObject.Instantiate(m_keeperOfTheLightPrefab);
            keeperOfTheLight.GetComponent<KeeperOfTheLightEvolve>().SetUpEvolveFairy(ManagerBase<PlayerManager>.Instance.m_playerFairyList[i]);
            var v3 = Vector3.zero;
            // Each clone sits 0.5 from the point (0, 2.75) at 0°, 120° or 240°; at 120° that is x
            // ≈ 0.433, y = 2.5.
            v3.x = Mathf.Sin(Degrees[i] * Mathf.Deg2Rad) * 0.5f;
            v3.y = Mathf.Cos(Degrees[i] * Mathf.Deg2Rad) * 0.5f + 2.75f;
            v3.z = ManagerBase<PlayerManager>.Instance.m_playerFairyList[i].transform.position.z;//no chnage in sorting on z
            keeperOfTheLight.transform.position = v3;
        }
        // Marks player stats dirty so LateUpdate recalculates them with the flag now set.
        m_recalculateCreatureStats = true;
        ManagerBase<StageManagerUI>.Instance.m_menuUI.m_playerCreatureUI.ShowEvolvedCreatureIcon();
        m_keeperOfTheLightPrefab.SetActive(false);
    }

    public void ActivateLumiCrownLantern()
    {
        // The icon changes at once; the stat recalculation, queen fade and spawners wait until no
        // popup is open.
        ManagerBase<StageManagerUI>.Instance.m_menuUI.m_autoCreatureUI.ShowUpgradedLumiIcon();
        m_purchasedLumiCrownLantern = true;
        StartCoroutine(WaitForEmptyPopupLumiLanter());
    }

    private IEnumerator WaitForEmptyPopupLumiLanter()
    {
        while (ManagerBase<StageManagerUI>.Instance.m_popUpList.Count > 0)
        {
            yield return null;
        }
        m_recalculateAutoCreatureStats = true;
        ManagerBase<PlayerManager>.Instance.queenContainer.FadeBetweenQueens();

        UpdateAutoCreatureSpawn();
    }

    public void ActivateChargeBar(bool flag = true)
    {
        // Also drives the UI lock state; AddChargeCount ignores every call while this is false.
        m_chargeAttackUnlock = flag;
        ManagerBase<StageManagerUI>.Instance.UpdateChargeBarLockState(flag);
    }

    public void UnPurchasePremiumItems()
    {
        // Clears both purchase flags without marking any stats dirty.
        m_purchasedLumiCrownLantern = false;
        m_purchasedKeepersOfTheLight = false;
    }

    private void LateUpdate()
    {
        // Passes run in dependency order: auto stats feed the DPS totals and force the player
        // pass, which feeds the averages and forces the charge pass.
        if (m_recalculateAutoCreatureStats)
        {
            RecalculateAutoCreatureStats();
            RecalculateTotalDPS();
            UpdateAutoCreatureSlots();
            m_recalculateCreatureStats = true;
        }

        if (m_recalculateCreatureStats)
        {
            RecalculateCreatureStats();
            RecalculateAverageStats();
            UpdateCreatureSlots();

            m_recalculateChargeStats = true;
        }

        if (m_recalculateChargeStats)
        {
            RecalculateTotalChargeStats();
        }

        // All three flags are cleared together at the end of any frame in which the auto or player
        // pass ran.
        if (m_recalculateAutoCreatureStats || m_recalculateCreatureStats)
        {
            m_recalculateCreatureStats = false;
            m_recalculateAutoCreatureStats = false;
            m_recalculateChargeStats = false;
        }
    }

    IEnumerator CalculateTotalDps()
    {
        while (true)
        {
            // A sample starts every second and each lasts two seconds, so two samples run at once
            // while the menu stays closed.
            yield return new WaitForSeconds(1);
            if (!ManagerBase<StageManagerUI>.Instance.m_menuUI.m_isOpen)
            {
                StartCoroutine(StartCalculationTotalDPS());
            }
        }
    }
    
    IEnumerator StartCalculationTotalDPS()
    {
        // Averages the damage MonsterManager reports over two seconds; 500 damage in the window
        // shows 250 per second.
        BigNumber totalDamage = default(BigNumber);
        DPSCalculationInternal dpsCalculator = new DPSCalculationInternal();
        dpsCalculator.StartCalculation();
        yield return new WaitForSeconds(2f);
        dpsCalculator.StopCalculation();
        totalDamage = dpsCalculator.GetTotalDamage() / 2f;
        ManagerBase<StageManagerUI>.Instance.UpdateDPSPanel(totalDamage);
    }

    /// <summary>
    /// Each instance keeps its own total and listens only between StartCalculation and
    /// StopCalculation, so overlapping samples never share counts.
    /// </summary>
    class DPSCalculationInternal
    {
        private BigNumber totalDamage;

        public DPSCalculationInternal()
        {
        }

        public BigNumber GetTotalDamage()
        {
            return totalDamage;
        }

        public void StartCalculation()
        {
            ManagerBase<MonsterManager>.Instance.m_onMonsterDamaged += MonsterDamagedHandler;
        }

        public void StopCalculation()
        {
            ManagerBase<MonsterManager>.Instance.m_onMonsterDamaged -= MonsterDamagedHandler;
        }

        private void MonsterDamagedHandler(BigNumber damage)
        {
            totalDamage += damage;
        }
    }
    #endregion

    #region Save & Load

    public void LoadDefaultData()
    {
        // Fresh game: three player slots with ids 1 to 3 at level 1, then one auto slot per
        // configured auto creature at level 0.
        m_creatureSlotDatas = new PlayerCreatureSlot[3];
        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            var playerCreatureSlotData = new PlayerCreatureSlot();
            playerCreatureSlotData.m_slotType = CREATURE_SLOT_TYPE.PlayerCreature;
            playerCreatureSlotData.m_id = i + 1;
            playerCreatureSlotData.m_baseSetting = CreatureSettings.Instance.GetPlayerCreatureBaseSetting(playerCreatureSlotData.m_id);
            playerCreatureSlotData.m_level = 1;
            m_creatureSlotDatas[i] = playerCreatureSlotData;
        }

        AutoCreatureSlotBaseSetting[] autoCreatures = CreatureSettings.Instance.m_autoCreatures;

        for (int i = 0; i < autoCreatures.Length; i++)
        {
            var autoCreatureData = new AutoCreatureSlot();
            autoCreatureData.m_slotType = CREATURE_SLOT_TYPE.AutoCreature;
            autoCreatureData.m_id = autoCreatures[i].m_id;
            autoCreatureData.m_baseSetting = CreatureSettings.Instance.GetAutoCreatureBaseSetting(autoCreatureData.m_id);
            autoCreatureData.m_level = 0;
            autoCreatureData.m_skillLevel = 0;
            autoCreatureData.m_isEvolve = false;
            m_autoCreatureSlots.Add(autoCreatureData);
        }
    }

    public string GetSaveGameData()
    {
        // Stores only ids, levels, skill levels, evolve flags, the skill lists and the purchase
        // flags; base settings are looked up again by id on load.
        var creatureSaveData = new CreatureManagerSaveData();

        for (int i = 0; i < m_creatureSlotDatas.Length; i++)
        {
            var playerCreatureSaveData = new PlayerCreatureSaveData();
            playerCreatureSaveData.m_id = m_creatureSlotDatas[i].m_id;
            playerCreatureSaveData.m_level = m_creatureSlotDatas[i].m_level;
            creatureSaveData.m_playerCreatureList.Add(playerCreatureSaveData);
        }

        for (int i = 0; i < m_autoCreatureSlots.Count; i++)
        {
            var autoCreatureSaveData = new AutoCreatureSaveData();
            autoCreatureSaveData.m_id = m_autoCreatureSlots[i].m_id;
            autoCreatureSaveData.m_level = m_autoCreatureSlots[i].m_level;
            autoCreatureSaveData.m_skillLevel = m_autoCreatureSlots[i].m_skillLevel;
            autoCreatureSaveData.m_isEvolve = m_autoCreatureSlots[i].m_isEvolve;
            creatureSaveData.m_autoCreatureList.Add(autoCreatureSaveData);
        }

        creatureSaveData.m_playerSkillLevel = m_playerSkillLevel;
        // Writes learned ids and tiers in pairs, bounded by the id list's count.
        for (int i = 0; i < m_randomSkillLearned.Count; i++)
        {
            creatureSaveData.m_playerRandomSkillId.Add(m_randomSkillLearned[i]);
            creatureSaveData.m_playerRandomSkillTier.Add(m_randomSkillTierLearned[i]);
        }

        for (int i = 0; i < m_randomSkillSelection.Count; i++)
        {
            creatureSaveData.m_playerRandomSelection.Add(m_randomSkillSelection[i]);
        }
        for (int i = 0; i < m_creatureTypeIdSkillLearned.Count; i++)
        {
            creatureSaveData.m_creatureTypeIdSkillLearned.Add(m_creatureTypeIdSkillLearned[i]);
        }
        creatureSaveData.m_purchasedKeepersOfTheLight = m_purchasedKeepersOfTheLight;
        creatureSaveData.m_purchasedLumiCrownLantern = m_purchasedLumiCrownLantern;

        return JsonConvert.SerializeObject(creatureSaveData);
    }

    public void LoadSaveGameData(int versionNumber,string dataString)
    {
        // Player slots are sized by the saved list, while GetCreatureSlot expects at least three
        // entries; auto slots are appended to the existing list.
        var saveData = JsonConvert.DeserializeObject<CreatureManagerSaveData>(dataString);
        m_creatureSlotDatas = new PlayerCreatureSlot[saveData.m_playerCreatureList.Count];

        for (int i = 0; i < saveData.m_playerCreatureList.Count; i++)
        {
            var playerCreatureSlotData = new PlayerCreatureSlot();
            playerCreatureSlotData.m_slotType = CREATURE_SLOT_TYPE.PlayerCreature;
            playerCreatureSlotData.m_id = saveData.m_playerCreatureList[i].m_id;
            playerCreatureSlotData.m_baseSetting = CreatureSettings.Instance.GetPlayerCreatureBaseSetting(playerCreatureSlotData.m_id);
            playerCreatureSlotData.m_level = saveData.m_playerCreatureList[i].m_level;
            m_creatureSlotDatas[i] = playerCreatureSlotData;
        }

        for (int i = 0; i < saveData.m_autoCreatureList.Count; i++)
        {
            var autoCreatureData = new AutoCreatureSlot();
            autoCreatureData.m_slotType = CREATURE_SLOT_TYPE.AutoCreature;
            autoCreatureData.m_id = saveData.m_autoCreatureList[i].m_id;
            autoCreatureData.m_baseSetting = CreatureSettings.Instance.GetAutoCreatureBaseSetting(autoCreatureData.m_id);
            autoCreatureData.m_level = saveData.m_autoCreatureList[i].m_level;
            autoCreatureData.m_skillLevel = saveData.m_autoCreatureList[i].m_skillLevel;
            autoCreatureData.m_isEvolve = saveData.m_autoCreatureList[i].m_isEvolve;
            m_autoCreatureSlots.Add(autoCreatureData);
        }

        // Saves older than version 15 lose all aura progress: the saved lists are emptied before
        // copying, and m_auraCheckVersion15 makes StartManager offer a fresh selection.
        if(versionNumber < 15)
        {
            saveData.m_playerSkillLevel = 0;
            saveData.m_playerRandomSkillId.Clear();
            saveData.m_playerRandomSkillTier.Clear();
            saveData.m_playerRandomSelection.Clear();
            saveData.m_creatureTypeIdSkillLearned.Clear();
            m_auraCheckVersion15 = true;
        }
        m_playerSkillLevel = saveData.m_playerSkillLevel;
        for (int i = 0; i < saveData.m_playerRandomSkillId.Count; i++)
        {
            m_randomSkillLearned.Add(saveData.m_playerRandomSkillId[i]);
            m_randomSkillTierLearned.Add(saveData.m_playerRandomSkillTier[i]);
        }

        for (int i = 0; i < saveData.m_playerRandomSelection.Count; i++)
        {
            m_randomSkillSelection.Add(saveData.m_playerRandomSelection[i]);
        }

        for (int i = 0; i < saveData.m_creatureTypeIdSkillLearned.Count; i++)
        {
            m_creatureTypeIdSkillLearned.Add(saveData.m_creatureTypeIdSkillLearned[i]);
        }

        m_purchasedKeepersOfTheLight = saveData.m_purchasedKeepersOfTheLight;
        m_purchasedLumiCrownLantern = saveData.m_purchasedLumiCrownLantern;
    }
    #endregion

}
