/*
 * Holds one pet skin's runtime state (its data, its level, and its owned and new flags) and the
 * stat it adds to GlobalStatsManager. ApplyStats undoes the stat applied last time, recomputes it
 * from the data and the level, sets it, and reloads the linked orb. LevelUp and ReloadStats both
 * end in ApplyStats.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PetSkinSlot
{
    public PetSkinData m_petData;

    public ObscuredInt m_level = 1;

    /// <summary>
    /// Stays null until the first ApplyStats; after that it holds the amount last applied, which
    /// the next ApplyStats subtracts.
    /// </summary>
    public Stat m_stat;

    public bool m_owned;
    public bool m_isNew;

    public PetSkinSlot()
    {
    }

    public int UpgradeCost
    {
        // Gives the cost of reaching the next level.
        get { return CalculationSystem.GetPetUpgradeCost(m_level + 1); }
    }

    public int GetDamage
    {
        // Damage is 20 at level 1 plus 5 per extra level; for example, level 4 gives 20 + 3 * 5 =
        // 35.
        get { return (20 + (m_level - 1) * 5); }
    }

    public void Init(PetSkinData petData)
    {
        m_petData = petData;
    }

    public void ApplyStats()
    {
        if (m_stat != null)
        {
            // Adding the negated amount removes this slot's earlier contribution before the new
            // value is set.
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(m_stat.type, (m_stat.amount) * -1);
        }

        // The boost is computed from the data's base stat amount and the current level.
        int boostNumberBaseOnStatType = CalculationSystem.GetPetOrbBoost(m_petData.m_stat.amount, m_level);

        m_stat = new Stat(m_petData.m_stat.type, boostNumberBaseOnStatType);

        ManagerBase<GlobalStatsManager>.Instance.SetStats(m_stat.type, m_stat.amount);

        ManagerBase<OrbManager>.Instance.ReloadSpecificOrb(m_petData.m_orbData.m_id);
    }

    public void ReloadStats()
    {
        ApplyStats();
    }

    public void LevelUp()
    {
        m_level++;
        ApplyStats();
    }

    /// <summary>
    /// Maps the fifteen pet boost types in order to ids 1 through 15: A1 to A5 give 1 to 5, B1 to
    /// B5 give 6 to 10, and C1 to C5 give 11 to 15. Any other type gives 0.
    /// </summary>
    private int GetOrbIdBasedOnStatType(Stat.Type type)
    {
        int orbId = 0;

        switch (type)
        {
            case Stat.Type.PetBoostOrbA1:
                orbId = 1;
                break;
            case Stat.Type.PetBoostOrbA2:
                orbId = 2;
                break;
            case Stat.Type.PetBoostOrbA3:
                orbId = 3;
                break;
            case Stat.Type.PetBoostOrbA4:
                orbId = 4;
                break;
            case Stat.Type.PetBoostOrbA5:
                orbId = 5;
                break;
            case Stat.Type.PetBoostOrbB1:
                orbId = 6;
                break;
            case Stat.Type.PetBoostOrbB2:
                orbId = 7;
                break;
            case Stat.Type.PetBoostOrbB3:
                orbId = 8;
                break;
            case Stat.Type.PetBoostOrbB4:
                orbId = 9;
                break;
            case Stat.Type.PetBoostOrbB5:
                orbId = 10;
                break;
            case Stat.Type.PetBoostOrbC1:
                orbId = 11;
                break;
            case Stat.Type.PetBoostOrbC2:
                orbId = 12;
                break;
            case Stat.Type.PetBoostOrbC3:
                orbId = 13;
                break;
            case Stat.Type.PetBoostOrbC4:
                orbId = 14;
                break;
            case Stat.Type.PetBoostOrbC5:
                orbId = 15;
                break;
        }

        return orbId;
    }
}
