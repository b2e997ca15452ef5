/*
 * Holds the settings object of each power-up in one ScriptableObject asset and hands them out by
 * ability type. The shared instance is the first copy Unity enables or, failing that, one loaded
 * lazily from Resources on first access.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AbilitySettings", menuName = "AbilitySettings")]
public class AbilitySettings : ScriptableObject
{
    static AbilitySettings instance;
    public static AbilitySettings Instance
    {
        get
        {
            // Unity's overloaded bool test also treats a destroyed asset as missing, so a
            // destroyed instance is reloaded on the next access.
            if (!instance)
                instance = LoadFromResources();

            return instance;
        }
    }

    static AbilitySettings LoadFromResources()
    {
        // The 'as' cast yields null when no asset sits at this Resources path or it has another
        // type, so Instance can still return null.
        return Resources.Load("Settings/Abilities/AbilitySettings") as AbilitySettings;
    }

    /// <summary>
    /// Unity calls this when the asset loads. The first enabled copy becomes the shared instance,
    /// and later copies only log a warning, leaving the first in place.
    /// </summary>
    public void OnEnable()
    {
        if (!instance)
            instance = this;
        else
            Debug.LogWarning("Already has an instance!");
    }

    public NukePowerUpSettings m_nukePowerUpSettings;
    public AutoSpawnPowerUpSettings m_autoSpawnPowerUpSettings;
    public CriticalPowerUpSettings m_criticalPowerUpSettings;
    public ExtraAutoCreaturePowerUpSettings m_extraAutoCreaturePowerUpSettings;
    public ExtraPlayerCreaturePowerUpSettings m_extraPlayerCreaturePowerUpSettings;
    public GoldPowerUpSettings m_goldPowerUpSettings;
    public MassiveGoldSpecialPowerUpSettings m_massiveGoldSpecialPowerUpSettings;
    public RefreshSkillSpecialPowerUpSettings m_refreshSkillSpecialPowerUpSettings;
    public InstantKillSpecialPowerUpSettings m_instantKillSpecialPowerUpSettings;
    public AutoTapSpecialPowerUpSettings m_autoTapSpecialPowerUpSettings;
    public GoldenMonsterBoostPowerUpSettings m_goldenMonsterBoostPowerUpSettings;
    public MonsterGoldBoostPowerUpSettings m_monsterGoldBoostPowerUpSettings;
    public AncientFeyPowerUpSettings m_ancientFeyPowerUpSettings;
    public StardustStormPowerUpSettings m_stardustStormPowerUpSettings;


    /// <summary>
    /// Each listed type maps to its own field, and any type not listed gives null, so callers that
    /// cast the result must handle null. Ancient Fey settings do not derive from PowerUpSettings,
    /// so they cannot be returned here and come from GetAncientFeySettings instead.
    /// </summary>
    public PowerUpSettings GetAbilitySettings(ABILITY_TYPE type)
    {
        if(type == ABILITY_TYPE.NukePowerUp)
            return m_nukePowerUpSettings;
        else if(type == ABILITY_TYPE.AutoSpawnPowerUp)
            return m_autoSpawnPowerUpSettings;
        else if(type == ABILITY_TYPE.CriticalPowerUp)
            return m_criticalPowerUpSettings;
        else if(type == ABILITY_TYPE.ExtraAutoCreaturePowerUp)
            return m_extraAutoCreaturePowerUpSettings;
        else if(type == ABILITY_TYPE.ExtraPlayerCreaturePowerUp)
            return m_extraPlayerCreaturePowerUpSettings;
        else if(type == ABILITY_TYPE.GoldPowerUp)
            return m_goldPowerUpSettings;
        else if(type == ABILITY_TYPE.MassiveGoldSpecialPowerUp)
            return m_massiveGoldSpecialPowerUpSettings;
        else if(type == ABILITY_TYPE.RefreshSkillSpecialPowerUp)
            return m_refreshSkillSpecialPowerUpSettings;
        else if(type == ABILITY_TYPE.InstantKillSpecialPowerUp)
            return m_instantKillSpecialPowerUpSettings;
        else if(type == ABILITY_TYPE.AutoTapSpecialPowerUp)
            return m_autoTapSpecialPowerUpSettings;
        else if(type == ABILITY_TYPE.GoldenMonsterBoostPowerUp)
            return m_goldenMonsterBoostPowerUpSettings;
        else if(type == ABILITY_TYPE.MonsterGoldBoostPowerUp)
            return m_monsterGoldBoostPowerUpSettings;
        else if(type == ABILITY_TYPE.StardustStormPowerUp)
            return m_stardustStormPowerUpSettings;
        else
            return null;
    }

    public AncientFeyPowerUpSettings GetAncientFeySettings()
    {
        return m_ancientFeyPowerUpSettings;
    }
}
