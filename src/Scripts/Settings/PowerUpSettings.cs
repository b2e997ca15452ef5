/*
 * Defines the serializable data the power-up system reads: a base class with costs, timings, icon
 * and localization keys, and subclasses that add each power-up's tuning values. Text properties
 * resolve their keys against the PowerUps localization sheet on every read, with no caching.
 * Power-ups with talents keep three TalentData entries and override GetTalentData to return them
 * by number 1 to 3, while the base version returns null. The objects live inside the
 * AbilitySettings asset, which picks one by ability type.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[System.Serializable]
public class PowerUpSettings
{
    /// <summary>
    /// Both the power-up's own text and its talents' text are looked up in this sheet.
    /// </summary>
    private const string LOCALIZATION_SHEET_NAME = "PowerUps";

    /// <summary>
    /// AbilitySettings picks entries by field, not by this value.
    /// </summary>
    public ABILITY_TYPE m_abilityType;

    /// <summary>
    /// Unlike talent keys, these keys are passed to Language.Get as stored, with no prefix or
    /// suffix added.
    /// </summary>
    public string m_shortKeyName;
    public string m_shortKeyDescription;
    public string m_shortKeyNextLvlDesc;

    public tk2dSpriteData m_iconSprite;
    
    /// <summary>
    /// Duration, cooldown and cost values are plain data here; nothing in these classes calculates
    /// with them.
    /// </summary>
    public float m_defaultDuration;
    public float m_defaultCooldown;
    public double m_baseCost;
    public double m_costMultiplier;
    public double m_unlockCost;
    public int m_unlockRequirement;

    public string Name
    {
        get
        {
            return Language.Get(m_shortKeyName, LOCALIZATION_SHEET_NAME);
        }
    }

    public string TrimmedName
    {
        get
        {
            // Keeps only ASCII letters, digits, spaces and hyphens, since the trailing '-' in the
            // class is literal. For example, "Nuke!" becomes "Nuke", and accented letters are
            // dropped too. A new Regex is built on each read.
            Regex r = new Regex("[^a-zA-Z0-9 -]");
            return r.Replace(Name, string.Empty);
        }
    }

    public string Description
    {
        get
        {
            return Language.Get(m_shortKeyDescription, LOCALIZATION_SHEET_NAME);
        }
    }

    public string NextLevelDescription
    {
        get
        {
            return Language.Get(m_shortKeyNextLvlDesc, LOCALIZATION_SHEET_NAME);
        }
    }

    /// <summary>
    /// Talent numbers start at 1. The base returns null for every number, as do power-ups that do
    /// not override it, so callers must check the result.
    /// </summary>
    public virtual TalentData GetTalentData(int talentNo)
    {
        return null;
    }
    //--------------------------------
    //--------------------------------
	//    Talent
    //--------------------------------
    //--------------------------------
    [System.Serializable]
    public class TalentData
    {
        /// <summary>
        /// Serializable so that each talent's type, key and icon are edited inline inside the
        /// owning power-up's settings.
        /// </summary>
        public PowerUp.TALENT_TYPE m_talentType;
        public string m_shortkey;
        public tk2dSpriteData m_iconSprite;

        public string Name
        {
            get
            {
                // Builds the key from the short key: a short key of nuke_1 gives
                // powerup_nuke_1_name. Description uses the same pattern with desc.
                string key = string.Format("powerup_{0}_{1}", m_shortkey, "name");
                return Language.Get(key, LOCALIZATION_SHEET_NAME);
            }
        }

        public string TrimmedName
        {
            get
            {
                // Same filter as the power-up's TrimmedName, applied to the localized talent name.
                Regex r = new Regex("[^a-zA-Z0-9 -]");
                return r.Replace(Name, string.Empty);
            }
        }

        public string Description
        {
            get
            {
                string key = string.Format("powerup_{0}_{1}", m_shortkey, "desc");
                return Language.Get(key, LOCALIZATION_SHEET_NAME);
            }
        }
    }
}

//--------------------------------
//    Nuke Power Up
//--------------------------------
[System.Serializable]
public class NukePowerUpSettings : PowerUpSettings
{
    public int m_damageMultiplierBase;
    public int m_damageMultiplierIncreasePerLevel;

    /// <summary>
    /// Header only groups the following fields in the Unity inspector; it changes no data.
    /// </summary>
    [Header("Talent 1")]
    public TalentData m_talentData1;
    public int m_talentDamageBoost;

    [Header("Talent 2")]
    public TalentData m_talentData2;
    public int m_talentChargeMultiplier;
    public int m_talentChargeMultiplierDuration;

    [Header("Talent 3")]
    public TalentData m_talentData3;
    public int m_talentMonsterExtraBonusDmg;
    public int m_talentMonsterExtraBonusDmgDuration;

    /// <summary>
    /// Maps 1, 2 and 3 to the three talent fields, and 0, negative or larger numbers leave result
    /// null. The Auto Spawn, Critical, Extra Auto Creature, Extra Player Creature and Gold settings
    /// repeat this same mapping for their own fields.
    /// </summary>
    public override TalentData GetTalentData(int talentNo)
    {
        TalentData result = null;
        switch(talentNo)
        {
            case 1: result = m_talentData1;
                    break;
            case 2: result = m_talentData2;
                    break;
            case 3: result = m_talentData3;
                    break;
        }

        return result;
    }
}

//--------------------------------
//    Auto Spawn Power Up
//--------------------------------
[System.Serializable]
public class AutoSpawnPowerUpSettings : PowerUpSettings
{
    public float m_spawnsPerSecond;
    public int m_damageIncreasePerLevel;

    [Header("Talent 1")]
    public TalentData m_talentData1;
    public int m_chargeIncreasePerKill;

    [Header("Talent 2")]
    public TalentData m_talentData2;
    public int m_damageIncreaseWhenActivate;

    [Header("Talent 3")]
    public TalentData m_talentData3;
    public int m_goldDropPercentPerHit;

    public override TalentData GetTalentData(int talentNo)
    {
        TalentData result = null;
        switch(talentNo)
        {
            case 1: result = m_talentData1;
                    break;
            case 2: result = m_talentData2;
                    break;
            case 3: result = m_talentData3;
                    break;
        }

        return result;
    }
}

//--------------------------------
//    Critical Power Up
//--------------------------------
[System.Serializable]
public class CriticalPowerUpSettings : PowerUpSettings
{
    public int m_criticalRateBase;
    public int m_criticalRateIncreasePerLevel;
    /// <summary>
    /// These are the base colors; each talent block below carries its own pair of the same two
    /// colors.
    /// </summary>
    public Color m_baseParticleColor;
    public Color m_baseRayParticleColor;

    [Header("Talent 1")]
    public TalentData m_talentData1;
    public int m_poisonMultiplier;
    public Color m_firstParticleColor;
    public Color m_firstRayParticleColor;

    [Header("Talent 2")]
    public TalentData m_talentData2;
    public int m_bossTimerSlow;
    public Color m_secondParticleColor;
    public Color m_secondRayParticleColor;

    [Header("Talent 3")]
    public TalentData m_talentData3;
    public int m_criticalDmgBoost;
    public Color m_thirdParticleColor;
    public Color m_thirdRayParticleColor;

    public override TalentData GetTalentData(int talentNo)
    {
        TalentData result = null;
        switch(talentNo)
        {
            case 1: result = m_talentData1;
                    break;
            case 2: result = m_talentData2;
                    break;
            case 3: result = m_talentData3;
                    break;
        }

        return result;
    }
}

//--------------------------------
//    Extra Auto Creature Power Up
//--------------------------------
[System.Serializable]
public class ExtraAutoCreaturePowerUpSettings : PowerUpSettings
{
    public int m_damageIncreaseBase;
    public int m_damageIncreasePerLevel;
    /// <summary>
    /// Prefab for the talentless case; talents 1 to 3 each name their own prefab below.
    /// </summary>
    public GameObject m_talentlessParticle;

    [Header("Talent 1")]
    public TalentData m_talentData1;
    public int m_spawnRateBoost;
    public GameObject m_talent1Particle;

    [Header("Talent 2")]
    public TalentData m_talentData2;
    public int m_skillDurationBoost;
    public GameObject m_talent2Particle;

    [Header("Talent 3")]
    public TalentData m_talentData3;
    public int m_damageVsBossBoost;
    public GameObject m_talent3Particle;

    public override TalentData GetTalentData(int talentNo)
    {
        TalentData result = null;
        switch(talentNo)
        {
            case 1: result = m_talentData1;
                    break;
            case 2: result = m_talentData2;
                    break;
            case 3: result = m_talentData3;
                    break;
        }

        return result;
    }
}

//--------------------------------
//    Extra Player Creature Power Up
//--------------------------------
[System.Serializable]
public class ExtraPlayerCreaturePowerUpSettings : PowerUpSettings
{
    public int m_damageIncreasePerLevel;
    
    [Header("Talent 1")]
    public TalentData m_talentData1;
    public int m_chargeBoostCountPerTap;
    public int m_tapNeeded;

    [Header("Talent 2")]
    public TalentData m_talentData2;
    public int m_skillDurationBoost;

    [Header("Talent 3")]
    public TalentData m_talentData3;
    public int m_extraDamageChance;
    public int m_extraDamageBoost;

    /// <summary>
    /// These three have inline defaults, which only seed a newly created instance; values saved in
    /// the asset replace them when it loads.
    /// </summary>
    public float degPerSec = 10f;
    public float radius = 1f;
    public float yOffset = 1f;

    public override TalentData GetTalentData(int talentNo)
    {
        TalentData result = null;
        switch(talentNo)
        {
            case 1: result = m_talentData1;
                    break;
            case 2: result = m_talentData2;
                    break;
            case 3: result = m_talentData3;
                    break;
        }

        return result;
    }
}

//--------------------------------
//    Gold Power Up
//--------------------------------
[System.Serializable]
public class GoldPowerUpSettings : PowerUpSettings
{
    public float m_goldMultiplierBase;
    public float m_goldMultiplierIncreasePerLevel;
    public float m_tapCooldown;
    public int m_clickThreshold;

    /// <summary>
    /// Likewise only a default; the serialized value in the asset wins.
    /// </summary>
    public float m_monsterHpDamagePerTap = 0.1f;

    //--------------------
    //  Talentless
    public tk2dSpriteData m_talentlessFishSprite;
    public Color m_talentlessFishColor;
    /// <summary>
    /// The talentless tier and each of the three talents have their own fish sprite, fish color and
    /// fin sprite list.
    /// </summary>
    public List<tk2dSpriteData> m_talentlessFinSpriteList;

    //--------------------
    //  Talent 1
    [Header("Talent 1")]
    public TalentData m_talentData1;
    public int m_goldAmountBoost;

    public tk2dSpriteData m_talent1fishSprite;
    public Color m_talent1FishColor;
    public List<tk2dSpriteData> m_t1FinSpriteList;

    //--------------------
    //  Talent 2
    [Header("Talent 2")]
    public TalentData m_talentData2;
    public int m_monsterKillGoldBoost;

    public tk2dSpriteData m_talent2fishSprite;
    public Color m_talent2FishColor;
    public List<tk2dSpriteData> m_t2FinSpriteList;

    //--------------------
    //  Talent 3
    [Header("Talent 3")]
    public TalentData m_talentData3;

    /// <summary>
    /// Talent 3 has no numeric boost field in this class, only its TalentData and visuals.
    /// </summary>
    public tk2dSpriteData m_talent3fishSprite;
    public Color m_talent3FishColor;
    public List<tk2dSpriteData> m_t3FinSpriteList;

    public override TalentData GetTalentData(int talentNo)
    {
        TalentData result = null;
        switch(talentNo)
        {
            case 1: result = m_talentData1;
                    break;
            case 2: result = m_talentData2;
                    break;
            case 3: result = m_talentData3;
                    break;
        }

        return result;
    }
}

//--------------------------------
//    Massive Gold Special
//--------------------------------
[System.Serializable]
public class MassiveGoldSpecialPowerUpSettings : PowerUpSettings
{
    /// <summary>
    /// Massive Gold, Instant Kill, Refresh Skill, Auto Tap, Golden Monster Boost and Monster Gold
    /// Boost do not override GetTalentData, so they return null for every talent number.
    /// </summary>
    public int m_goldMultiplier;
    /// <summary>
    /// The default of 75 applies only to new instances; the asset's stored value takes precedence.
    /// </summary>
    public float m_stagePercent = 75f;
}

//--------------------------------
//    Instant Kill Special
//--------------------------------
[System.Serializable]
public class InstantKillSpecialPowerUpSettings : PowerUpSettings
{    
    public float m_lightDissapearSpeedModifier;
}

//--------------------------------
//    Refresh Skill Special
//--------------------------------
[System.Serializable]
public class RefreshSkillSpecialPowerUpSettings : PowerUpSettings
{    
}

//--------------------------------
//    Auto Tap Special
//--------------------------------
[System.Serializable]
public class AutoTapSpecialPowerUpSettings : PowerUpSettings
{    
    public float m_autoTapsPerSecond;
}

//--------------------------------
//    Golden Monster Boost
//--------------------------------
[System.Serializable]
public class GoldenMonsterBoostPowerUpSettings : PowerUpSettings
{    
    public int m_chanceBoost;
}

//--------------------------------
//    Monster Gold Boost Special
//--------------------------------
[System.Serializable]
public class MonsterGoldBoostPowerUpSettings : PowerUpSettings
{    
    public int m_goldBoostMultiplier;
}

//--------------------------------
//    Ancient Fey Power Up
//--------------------------------
[System.Serializable]
public class AncientFeyPowerUpSettings
{
    /// <summary>
    /// Not derived from PowerUpSettings, so it has no cost, duration or localization fields, and
    /// AbilitySettings hands it out through GetAncientFeySettings, not GetAbilitySettings.
    /// </summary>
    public float m_lineEndWidth = 1.5f;
    public float m_lineExpandWidth = 3.5f;

    public Color m_startColor;
    public Color m_endColor;
    public Vector3 m_monsterOffset;
    public float m_fadeOutDuration;
    public DG.Tweening.Ease m_fadeOutEase;
    public tk2dSpriteData m_iconSprite;

    public float m_minInterval;
    public float m_maxInterval;

    public int m_incrementLevel;
    public float m_delayDescreaseValue;
    public float m_floatAnimTimeScale;

}

//--------------------------------
//    Stardust Storm Power Up
//--------------------------------
[System.Serializable]
public class StardustStormPowerUpSettings : PowerUpSettings
{
    /// <summary>
    /// StardustStormPowerUp reads this as a percentage of a normal monster's gold and divides it by
    /// 100. So 150 pays 1.5 times that gold in total, split across all jellies.
    /// </summary>
    public int m_goldMultiplier;
}
