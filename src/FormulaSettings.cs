/*
 * Asset holding tuning numbers for creature damage and cost, monster health and gold, and game
 * unlock thresholds, grouped into serializable structs that the inspector can edit. The class
 * itself computes nothing from these values. The static Instance loads the asset from Resources on
 * first access. OnEnable also claims the static slot if it is empty, so the first copy enabled or
 * loaded becomes the shared one. A later enabled copy only logs a warning and leaves the first in
 * place.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "FormulaSettings", menuName = "FormulaSettings")]
/// <summary>
/// Holds all FormulaSettings in the game. Scriptable object so designers can create instance of this to the Assets folder.
/// </summary>
public class FormulaSettings : ScriptableObject
{
    /// <summary>
    /// One set of player creature damage variables; the class defines no rule for choosing an entry
    /// from the array.
    /// </summary>
    [Serializable]
    public struct PlayerCreatureDamageVariables
    {
        public double m_x;
        public double m_a;
        public double m_b;
        public float m_multiplier;
    }

    [Serializable]
    public struct PlayerCreatureCostVariables
    {
        public double m_x;
        public double m_y;
        public double m_a;
    }

    /// <summary>
    /// Auto creature damage variables as a single set, split into power bases and multipliers for
    /// X, Y and Z plus evolve terms.
    /// </summary>
    [Serializable]
    public struct AutoCreatureDamageVariables
    {
        public double m_powerBaseX;
        public double m_powerBaseY;
        public double m_powerBaseZ;

        public double m_multiplierX;
        public double m_multiplierY;
        public double m_multiplierZ;

        public float m_evolveMultiplier;
        public int m_evolveConstant;
    }

    [Serializable]
    public struct AutoCreatureCostVariables
    {
        public double m_x;
        public float m_evolveCostMultiplier;
        public float m_evolveUpgradeMultiplier;
    }

    /// <summary>
    /// Monster health variables, including a boss multiplier and level curve settings.
    /// </summary>
    [Serializable]
    public struct MonsterHealthVariables
    {
        public double m_x;
        public double m_y;
        public double m_z;
        public double m_a;
        public double m_bossMultiplier;

        public int m_dailyDungeonLevelBuff;
        public int m_curveLvl;
        public int m_curveLvl2; // Super boss level curve.
    }

    /// <summary>
    /// Monster gold variables, covering normal, boss and golden multipliers, offline gold limits
    /// and boost settings.
    /// </summary>
    [Serializable]
    public struct MonsterGoldVariables
    {
        public double m_x;
        public double m_y;
        public double m_bossMultiplier;
        public double m_goldenMultiplier;
        public double m_goldenBossMultiplier;

        public float m_offlineGoldMultiplier;
        public float m_offlineGoldHoursLimit;
        /// <summary>
        /// These three arrays are separate fields, and nothing here ties their lengths together.
        /// </summary>
        public int[] m_offlineGoldLimitProgress;
        public float[] m_offlineGoldMaxMultiplier;
        public float[] m_offlineGoldModifiers;
        public float m_offlineGoldBonusMultiplier;
        public float m_monsterGoldBoostMultiplier;
        public int m_monsterGoldBoostUnlockStageRequirement;

        public int m_prestigeMultiplier;
    }

    /// <summary>
    /// Plain int thresholds and costs for feature unlocks and purchases, editable in the inspector.
    /// </summary>
    [Serializable]
    public struct GameVariables
    {
        public int m_prestigeLevelRequirement;
        public int m_premiumPrestigeCost;
        public int m_dailyDungeonProgressRequirement;
        public int m_massiveGoldPowerUpProgressRequirement;
        public int m_fairyBasicUnlockProgressRequirement;
        public int m_fairyAdvancedUnlockProgressRequirement;
        public int m_goldenMonsterUnlockProgressRequirement;
        public int m_goldenMonsterBaseChance;
        public int m_gainRelicAfterLearningAuraLevelRequirement;
        public int m_preRegisterStageRequirement;
        public int m_dailyLootStageRequirement;
        public int m_missingDressCost;
    }

    /// <summary>
    /// The player creature variables are arrays, while the auto creature and monster variables are
    /// single structs.
    /// </summary>
    public PlayerCreatureDamageVariables[] m_playerCreatureDamageVars;
    public PlayerCreatureCostVariables[] m_playerCreatureCostVars;

    public AutoCreatureDamageVariables m_autoCreatureDamageVars;
    public AutoCreatureCostVariables m_autoCreatureCostVars;

    public MonsterHealthVariables m_monsterHealthVars;
    public MonsterGoldVariables m_monsterGoldVars;

    public GameVariables m_gameVars;



    /// <summary>
    /// Shared by every caller; it stays null until Instance or OnEnable sets it.
    /// </summary>
    private static FormulaSettings instance;

    /// <summary>
    /// Instance of this scriptable object. To ensure there is only one instance at all time.
    /// </summary>
    public static FormulaSettings Instance
    {
        get
        {

            // Unity's overloaded null check also treats a destroyed asset as null, so in that case
            // the asset is loaded again.
            if (instance == null)
            {
                instance = LoadFromResources();
            }

            return instance;
        }
    }

    /// <summary>
    /// Accesses this scriptable object thru the resources folder.
    /// </summary>
    /// <returns>This scriptable object instance.</returns>
    private static FormulaSettings LoadFromResources()
    {
        // The as cast yields null if nothing loads at this path or the loaded object is not a
        // FormulaSettings.
        return Resources.Load("Settings/FormulaSettings") as FormulaSettings;
    }

    /// <summary>
    /// The instance check to ensure there is only one instance of this. Called when enabled in the inspector.
    /// </summary>
    public void OnEnable()
    {
        // The first asset to be enabled wins, and later ones leave the static field untouched.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Already has an instance!");
        }
    }
}
