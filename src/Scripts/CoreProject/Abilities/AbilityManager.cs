/*
 * Owns every ability the player can use, groups them into main skills and perks, and persists
 * their state through SaveSystem under one key. InitManager fills the arrays, creates timers,
 * registers for saving, and initializes each power-up. It then builds the gem-bought perk items,
 * each with its own enable condition. OnAbilityActivated and OnAbilityDeactivated relay
 * activations to dress missions and to the callback fields that listeners set. Prestige methods
 * deactivate power-ups. Save data holds each skill's level, talent and timer completion times as
 * JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

// The fairy's skills (bought with gold, one talent each), the perks bought with gems, the tapper fairy
// (a perk that charges over time), the ad boost, and the premium ancient fey, stardust storm and diamond angel.
public class AbilityManager : ManagerBase<AbilityManager>, ISaveGameDataHandler
{
    public const int TALENT_UNLOCK_LEVEL = 3;

    [Header("Skills")]
    public NukePowerUp m_nukePowerUp;
    public AutoSpawnPowerUp m_autoSpawnPowerUp;
    public CriticalPowerUp m_criticalPowerUp;
    public ExtraAutoCreaturePowerUp m_extraAutoCreaturePowerUp;
    public ExtraPlayerCreaturePowerUp m_extraPlayerCreaturePowerUp;
    public GoldPowerUp m_goldPowerUp;

    [Header("Perks")]
    public MassiveGoldSpecialPowerUp m_massiveGoldPowerUp;
    public RefreshSkillSpecialPowerUp m_refreshSkillPowerUp;
    public GoldenMonsterBoostPowerUp m_goldenMonsterBoostPowerUp;
    public AutoTapSpecialPowerUp m_autoTapPowerUp;
    public MonsterGoldBoostPowerUp m_monsterGoldBoostPowerUp;

    [Header("Premium")]
    public AncientFeyPowerUp m_ancientFeyPowerUp;
    public StardustStormPowerUp m_stardustStormPowerUp;
    public DiamondAngel m_diamondAngel;

    /// <summary>
    /// These are filled only in InitManager, so callers must wait until the manager has
    /// initialized.
    /// </summary>
    [NonSerialized] public PowerUp[] m_mainPowerUps;
    [NonSerialized] public List<PerkItem> m_perkItems = new List<PerkItem>();
    /// <summary>
    /// This holds the auto tap power-up together with a charge counter; the charge is saved apart
    /// from the power-up's own data.
    /// </summary>
    [NonSerialized] public PerkItemChargeable m_tapperFairyPerk;

    /// <summary>
    /// Every callback is null-checked before it is invoked, so leaving one unset is allowed.
    /// </summary>
    public Callback m_onAbilityActivate;
    public Callback m_updateAbilitySlots;
    public Callback<PowerUp> m_onPowerUpActivate;
    public Callback<PowerUp> m_onPowerUpDeactivate;
    public Callback<PowerUp> m_powerUpTalentLearned;
    public Callback<PerkItemChargeable> m_onPerkChargeGain;

    /// <summary>
    /// Holds every perk power-up for timer setup and prestige. The auto tap and monster gold boost
    /// are among them but are not offered as PerkItems.
    /// </summary>
    private PowerUp[] m_perkPowerUps;
    /// <summary>
    /// This flag is set only by ActivateAncientFey or by loading, and neither prestige reset clears
    /// it.
    /// </summary>
    private bool m_ownsAncientFey;

    public bool OwnsAncientFey
    {
        get { return m_ownsAncientFey; }
    }

    public bool IsPerkUnlock
    {
        // Perks become available from stage 5 onward.
        get { return ManagerBase<PlayerManager>.Instance.Stage >= 5; }
    }

    protected override void InitManager()
    {
        m_mainPowerUps = new PowerUp[] { m_nukePowerUp, m_autoSpawnPowerUp, m_criticalPowerUp, m_extraAutoCreaturePowerUp, m_extraPlayerCreaturePowerUp, m_goldPowerUp };
        m_perkPowerUps = new PowerUp[] { m_massiveGoldPowerUp, m_refreshSkillPowerUp, m_goldenMonsterBoostPowerUp, m_autoTapPowerUp, m_monsterGoldBoostPowerUp };

        m_tapperFairyPerk = new PerkItemChargeable();
        m_tapperFairyPerk.m_powerUp = m_autoTapPowerUp;
        m_tapperFairyPerk.m_enableDelegate = () => !m_autoTapPowerUp.IsActivate;

        // Timers are created before save registration and Init, because SaveTo and LoadFrom read
        // and write m_cooldownTime and m_activationTime.
        for (int i = 0; i < m_mainPowerUps.Length; i++)
        {
            m_mainPowerUps[i].InitTimers();
        }
        for (int i = 0; i < m_perkPowerUps.Length; i++)
        {
            m_perkPowerUps[i].InitTimers();
        }

        SaveSystem.RegisterSaveKey("ABILITY_KEY", this);

        for (int i = 0; i < m_mainPowerUps.Length; i++)
        {
            m_mainPowerUps[i].Init();
        }
        for (int i = 0; i < m_perkPowerUps.Length; i++)
        {
            m_perkPowerUps[i].Init();
        }

        // Each perk is enabled only while its power-up is not running. Massive gold also needs
        // player progress at or above the configured requirement.
        m_perkItems.Add(CreatePerk(m_massiveGoldPowerUp, () => !m_massiveGoldPowerUp.IsActivate
            && ManagerBase<PlayerManager>.Instance.m_progress >= FormulaSettings.Instance.m_gameVars.m_massiveGoldPowerUpProgressRequirement));
        // Refresh is only offered while at least one unlocked skill is waiting on its cooldown.
        m_perkItems.Add(CreatePerk(m_refreshSkillPowerUp, () => !m_refreshSkillPowerUp.IsActivate && HasSkillOnCooldown()));
        m_perkItems.Add(CreatePerk(m_goldenMonsterBoostPowerUp, () => !m_goldenMonsterBoostPowerUp.IsActivate));

        m_stardustStormPowerUp.Init();
        m_ancientFeyPowerUp.Init();
        // The diamond angel stays hidden until SpawnDiamondAngel is called.
        m_diamondAngel.gameObject.SetActive(false);
    }

    // a perk costs the gems its settings name as unlock cost
    private PerkItem CreatePerk(PowerUp powerUp, Func<bool> enableDelegate)
    {
        // The analytics id is the enum name, e.g. "MassiveGoldSpecialPowerUp" under type "Perk".
        PerkItem perkItem = new PerkItemDynamicDescription();
        perkItem.m_powerUp = powerUp;
        perkItem.m_price = (int)powerUp.m_powerUpSettings.m_unlockCost;
        perkItem.m_enableDelegate = enableDelegate;
        perkItem.m_analyticItemType = "Perk";
        perkItem.m_analyticItemId = powerUp.AbilityType.ToString();
        return perkItem;
    }

    private bool HasSkillOnCooldown()
    {
        for (int i = 0; i < m_mainPowerUps.Length; i++)
        {
            // A skill counts as cooling down when it is unlocked, not running, and its cooldown
            // timer is not complete.
            if (m_mainPowerUps[i].IsUnlocked() && !m_mainPowerUps[i].IsActivate && !m_mainPowerUps[i].m_cooldownTime.IsComplete())
            {
                return true;
            }
        }
        return false;
    }

    #region Skills
    public PowerUp GetMainPowerUp(ABILITY_TYPE type)
    {
        switch (type)
        {
            case ABILITY_TYPE.NukePowerUp:
                return m_nukePowerUp;
            case ABILITY_TYPE.AutoSpawnPowerUp:
                return m_autoSpawnPowerUp;
            case ABILITY_TYPE.CriticalPowerUp:
                return m_criticalPowerUp;
            case ABILITY_TYPE.ExtraAutoCreaturePowerUp:
                return m_extraAutoCreaturePowerUp;
            case ABILITY_TYPE.ExtraPlayerCreaturePowerUp:
                return m_extraPlayerCreaturePowerUp;
            case ABILITY_TYPE.GoldPowerUp:
                return m_goldPowerUp;
            default:
                // Perk and premium types return null. LoadSaveGameData skips saved entries that
                // map to null.
                return null;
        }
    }

    // a special activation (phoenix, tutorial) is shorter and leaves the cooldown alone
    public void ActivateMainAbility(ABILITY_TYPE type, bool special = false)
    {
        PowerUp powerUp = GetMainPowerUp(type);
        if (special)
        {
            powerUp.ActivateSpecial();
        }
        else
        {
            powerUp.Activate();
        }
    }

    public int GetMainPowerUpsCountActive()
    {
        int count = 0;
        for (int i = 0; i < m_mainPowerUps.Length; i++)
        {
            if (m_mainPowerUps[i].IsActivate)
            {
                count++;
            }
        }
        return count;
    }

    public void UpgradePowerUp(PowerUp powerUp)
    {
        // Only the level changes here, and it is written to disk at the next SaveGame.
        powerUp.m_level++;

        if (m_updateAbilitySlots != null)
        {
            m_updateAbilitySlots();
        }
    }

    public void LearnTalent(PowerUp powerUp, PowerUp.TALENT_TYPE talentType)
    {
        powerUp.SetTalent(talentType);

        if (m_powerUpTalentLearned != null)
        {
            m_powerUpTalentLearned(powerUp);
        }
        if (m_updateAbilitySlots != null)
        {
            m_updateAbilitySlots();
        }

        // Learning a talent saves at once, after listeners have been told.
        SaveSystem.SaveGame();
    }

    public void OnAbilityActivated(PowerUp powerUp)
    {
        // Only main skills count toward dress missions and fire m_onAbilityActivate. Every
        // power-up, perks included, fires m_onPowerUpActivate.
        if (Array.IndexOf(m_mainPowerUps, powerUp) >= 0)
        {
            ManagerBase<AvatarMissionManager>.Instance.CheckProgress(GetUseMissionType(powerUp.AbilityType), 1);

            if (m_onAbilityActivate != null)
            {
                m_onAbilityActivate();
            }
        }

        if (m_onPowerUpActivate != null)
        {
            m_onPowerUpActivate(powerUp);
        }
    }

    public void OnAbilityDeactivated(PowerUp powerUp)
    {
        if (m_onPowerUpDeactivate != null)
        {
            m_onPowerUpDeactivate(powerUp);
        }
    }

    private DRESS_MISSION_TYPE GetUseMissionType(ABILITY_TYPE type)
    {
        switch (type)
        {
            case ABILITY_TYPE.NukePowerUp:
                return DRESS_MISSION_TYPE.UseBigBang;
            case ABILITY_TYPE.AutoSpawnPowerUp:
                return DRESS_MISSION_TYPE.UseLightShower;
            case ABILITY_TYPE.CriticalPowerUp:
                return DRESS_MISSION_TYPE.UseLunarGlow;
            case ABILITY_TYPE.ExtraAutoCreaturePowerUp:
                return DRESS_MISSION_TYPE.UseLumiSurge;
            case ABILITY_TYPE.ExtraPlayerCreaturePowerUp:
                return DRESS_MISSION_TYPE.UseFairyBlossom;
            default:
                // GoldPowerUp, which has no case of its own, falls through to UseStardustLantern.
                return DRESS_MISSION_TYPE.UseStardustLantern;
        }
    }
    #endregion

    #region Perks and premium
    public void GainTapperFairyCharge(int charge)
    {
        m_tapperFairyPerk.AddCharge(charge);

        if (m_onPerkChargeGain != null)
        {
            // Listeners receive the perk itself so they can redraw its charge.
            m_onPerkChargeGain(m_tapperFairyPerk);
        }
    }

    // the charge is spent (or was paid for with gems)
    public void ActivateTapperFairy()
    {
        // The charge is emptied before activation, so listeners see 0 when m_onPerkChargeGain
        // fires.
        m_tapperFairyPerk.m_currCharge = 0;
        m_autoTapPowerUp.Activate();

        if (m_onPerkChargeGain != null)
        {
            m_onPerkChargeGain(m_tapperFairyPerk);
        }

        SaveSystem.SaveGame();
    }

    public void ActivateMonsterGoldBoost()
    {
        m_monsterGoldBoostPowerUp.Activate();
        SaveSystem.SaveGame();
    }

    public void ActivateAncientFey()
    {
        // Ownership is set before activating, so the save that follows records it.
        m_ownsAncientFey = true;
        m_ancientFeyPowerUp.ActivateAncientFey();
        SaveSystem.SaveGame(true);
    }

    public BigNumber CalculateAncientFeyDPS()
    {
        if (!m_ownsAncientFey)
        {
            return BigNumber.ZERO;
        }

        // Damage per second is damage divided by the attack interval: 120 damage every 0.5 s gives
        // 240.
        return m_ancientFeyPowerUp.GetDamage() / m_ancientFeyPowerUp.GetAttackInterval();
    }

    public void ActivateStardustStorm()
    {
        m_stardustStormPowerUp.Activate();
    }

    public void SpawnDiamondAngel(int amount)
    {
        m_diamondAngel.InitDiamondAngel(amount);
    }
    #endregion

    #region Prestige
    /// <summary>
    /// Stardust storm and the ancient fey ownership flag are left untouched here.
    /// </summary>
    public void PrestigeReset()
    {
        for (int i = 0; i < m_mainPowerUps.Length; i++)
        {
            m_mainPowerUps[i].PrestigeDeactivate();
        }
        for (int i = 0; i < m_perkPowerUps.Length; i++)
        {
            m_perkPowerUps[i].PrestigeDeactivate();
        }
        m_ancientFeyPowerUp.PrestigeDeactivate();

        if (m_updateAbilitySlots != null)
        {
            m_updateAbilitySlots();
        }
    }

    // a super prestige keeps the skill levels and talents
    public void SuperPrestigeReset()
    {
        // Unlike PrestigeReset, this leaves perk power-ups alone.
        for (int i = 0; i < m_mainPowerUps.Length; i++)
        {
            m_mainPowerUps[i].SuperPrestigeDeactivate();
        }
        m_ancientFeyPowerUp.PrestigeDeactivate();

        if (m_updateAbilitySlots != null)
        {
            m_updateAbilitySlots();
        }
    }
    #endregion

    #region ISaveGameDataHandler
    public void LoadDefaultData()
    {
        for (int i = 0; i < m_mainPowerUps.Length; i++)
        {
            m_mainPowerUps[i].m_level = 0;
            m_mainPowerUps[i].SetTalent(PowerUp.TALENT_TYPE.None);
        }

        // Perk timers are not reset here; only the tapper fairy charge and ancient fey ownership
        // are.
        m_tapperFairyPerk.m_currCharge = 0;
        m_ownsAncientFey = false;
    }

    public string GetSaveGameData()
    {
        AbilityManagerSaveData saveData = new AbilityManagerSaveData();

        // Main skills are written one entry each in array order; the boost and tapper fairy get
        // their own slots.
        for (int i = 0; i < m_mainPowerUps.Length; i++)
        {
            AbilitySaveData abilityData = new AbilitySaveData();
            SaveTo(abilityData, m_mainPowerUps[i]);
            saveData.m_abilityList.Add(abilityData);
        }

        SaveTo(saveData.m_boostAbility, m_monsterGoldBoostPowerUp);
        SaveTo(saveData.m_tapperFairyPerk, m_autoTapPowerUp);
        saveData.m_tapperFairyPerk.m_chargeCount = m_tapperFairyPerk.m_currCharge;
        saveData.m_ownsAncientFey = m_ownsAncientFey;

        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        AbilityManagerSaveData loadData = JsonConvert.DeserializeObject<AbilityManagerSaveData>(dataString);

        // Defaults are applied first, so a skill missing from the saved list returns at level 0
        // with no talent.
        LoadDefaultData();
        for (int i = 0; i < loadData.m_abilityList.Count; i++)
        {
            // Entries are matched by type rather than position, so the saved order does not
            // matter.
            PowerUp powerUp = GetMainPowerUp(loadData.m_abilityList[i].m_abilityType);
            if (powerUp != null)
            {
                LoadFrom(loadData.m_abilityList[i], powerUp);
            }
        }

        LoadFrom(loadData.m_boostAbility, m_monsterGoldBoostPowerUp);
        LoadFrom(loadData.m_tapperFairyPerk, m_autoTapPowerUp);
        m_tapperFairyPerk.m_currCharge = loadData.m_tapperFairyPerk.m_chargeCount;
        m_ownsAncientFey = loadData.m_ownsAncientFey;
    }

    private void SaveTo(AbilitySaveData data, PowerUp powerUp)
    {
        data.m_abilityType = powerUp.AbilityType;
        data.m_level = powerUp.m_level;
        data.m_talentType = powerUp.GetTalentId();
        data.m_cdOutTime = powerUp.m_cooldownTime.m_completeDateTime;
        // Both timers are stored as completion date-times rather than durations.
        data.m_leftOverTime = powerUp.m_activationTime.m_completeDateTime;
    }

    private void LoadFrom(AbilitySaveData data, PowerUp powerUp)
    {
        powerUp.m_level = data.m_level;
        powerUp.SetTalent(data.m_talentType);
        powerUp.LoadCooldownTime(data.m_cdOutTime);
        powerUp.LoadRemainingTime(data.m_leftOverTime);
    }
    #endregion
}
