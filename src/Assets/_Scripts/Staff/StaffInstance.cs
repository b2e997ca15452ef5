/*
 * Tracks the runtime state of one owned staff: its level, its copy count, the count needed to
 * level up, its damage multipliers and its orb slots. Call SetData first, because it creates the
 * ability object and fills m_orbSlot, and SetCount and RecalculateDamageBonus both read m_orbSlot.
 * Then call Init for a staff whose level and count are already set, or NewStaff for a fresh one.
 * Each change to level or count recomputes the multipliers through CalculationSystem. Equip and
 * UnEquip switch the ability on and off. The description methods turn the multipliers into tk2d
 * colour-coded text that includes any prestige bonus.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Staff
{
    public StaffData m_data;
    public ObscuredInt m_level;
    public ObscuredInt m_staffCount;
    /// <summary>
    /// Copy count needed for the next level, taken from StaffSettings for level + 1.
    /// </summary>
    public ObscuredInt m_nextStaffAmountNeeded;

    private bool m_staffEquip;
    public int m_activeDamageMultiplier;
    public int m_passiveDamageMultiplier;

    public StaffAbility m_staffAbility;

    public List<int> m_loadCacheEquipOrbId = new List<int>();
    public List<Orb> m_orbSlot = new List<Orb>();

    public bool IsReadyToUpgrade
    {
        get { return m_staffCount >= m_nextStaffAmountNeeded; }
    }

    public int GetUpgradeCost
    {
        // Returns the cost of the next level, so a staff at level 3 reports the level-4 cost.
        get { return StaffSettings.Instance.GetCostReq((int)m_level + 1); }
    }

    public bool IsMaxLevel
    {
        // Level 10 is the cap. GetNextDescription also clamps its preview to 10.
        get { return m_level == 10; }
    }

    public bool IsEquip
    {
        get { return m_staffEquip; }
    }

    /// <summary>
    /// The number of complete orb sets is the smallest orb count across all slots. For example,
    /// counts 3, 1, 2 give 1. At least one slot must exist, because slot 0 is read directly.
    /// </summary>
    public int SetCount
    {
        get
        {
            int count = (int)m_orbSlot[0].m_orbCount;

            // no orb in the first slot, so no complete set
            if (count == 0)
            {
                return count;
            }

            for (int i = 1; i < m_orbSlot.Count; i++)
            {
                if (count > (int)m_orbSlot[i].m_orbCount)
                {
                    count = (int)m_orbSlot[i].m_orbCount;
                }
            }

            return count;
        }
    }

    public string GetDescription(Color statColor)
    {
        string dmg = string.Empty;

        if (ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusStaffDamage > 0)
        {
            // A prestige bonus of 25 is shown as " (x125%)" in the blue buff colour after the
            // stat.
            int temp = ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusStaffDamage + 100;

            string prestigeBuffText = " (x" + temp + "%)";
            prestigeBuffText = FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue) + prestigeBuffText;

            // Argument {1} (the colour code) comes first in the output, giving for example colour
            // + "+40%" + the prestige suffix.
            dmg = string.Format("{1}+{0}% {2}", m_activeDamageMultiplier, statColor.ToTk2dTextColorCode(), prestigeBuffText);
        }
        else
        {
            dmg = string.Format("{1}+{0}%", m_activeDamageMultiplier, statColor.ToTk2dTextColorCode());
        }

        return dmg;
    }

    /// <summary>
    /// Mirrors GetDescription, but shows the passive multiplier.
    /// </summary>
    public string GetPassiveFlareDescription(Color statColor)
    {
        string dmg = string.Empty;

        if (ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusStaffDamage > 0)
        {
            int temp = ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusStaffDamage + 100;

            string prestigeBuffText = " (x" + temp + "%)";
            prestigeBuffText = FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue) + prestigeBuffText;

            dmg = string.Format("{1}+{0}% {2}", m_passiveDamageMultiplier, statColor.ToTk2dTextColorCode(), prestigeBuffText);
        }
        else
        {
            dmg = string.Format("{1}+{0}%", m_passiveDamageMultiplier, statColor.ToTk2dTextColorCode());
        }

        return dmg;
    }

    public string GetNextDescription(Color firstColor, Color secondColor)
    {
        int nextLvl;

        // Clamping makes a max-level staff preview its current level instead of level 11.
        if ((int)m_level + 1 > 10)
        {
            nextLvl = 10;
        }
        else
        {
            nextLvl = (int)m_level + 1;
        }

        // The preview uses the current copy count and leaves out the set bonus that
        // RecalculateDamageBonus adds.
        var newActiveDamage = CalculationSystem.CalculateStaffActiveDamageMultiplier(nextLvl, (int)m_staffCount);

        string dmg = string.Empty;

        if (ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusStaffDamage > 0)
        {
            int temp = ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusStaffDamage + 100;

            string prestigeBuffText = " (x" + temp + "%)";
            // Adding secondColor makes any text after the prestige suffix go back to the second
            // colour. Without a bonus, {2} receives only that colour code.
            prestigeBuffText = FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue) + prestigeBuffText + secondColor.ToTk2dTextColorCode();

            dmg = string.Format(Language.Get("stat_11_desc", "Stats"), newActiveDamage, firstColor.ToTk2dTextColorCode(), prestigeBuffText);
        }
        else
        {
            dmg = string.Format(Language.Get("stat_11_desc", "Stats"), newActiveDamage, firstColor.ToTk2dTextColorCode(), secondColor.ToTk2dTextColorCode());
        }

        return dmg;
    }

    public void SetData(StaffData data, Transform staffAbilityContainer)
    {
        m_data = data;

        // Creates the ability prefab under the given container and passes this staff to Init so
        // the ability can refer back to it.
        var ability = GameObject.Instantiate(m_data.m_staffAbililty) as GameObject;
        ability.transform.parent = staffAbilityContainer;
        ability.transform.localScale = Vector3.one;
        m_staffAbility = ability.GetComponent<StaffAbility>();
        m_staffAbility.Init(this);

        // Slots are added in the same order as the data's m_orbSlots, and existing entries are not
        // cleared first.
        for (int i = 0; i < m_data.m_orbSlots.Length; i++)
        {
            var orb = ManagerBase<OrbManager>.Instance.GetOrb(m_data.m_orbSlots[i].m_id);
            m_orbSlot.Add(orb);
        }
    }

    public void Init()
    {
        // Used when level and count were already set from elsewhere. It only recomputes the
        // threshold and the multipliers.
        m_nextStaffAmountNeeded = StaffSettings.Instance.GetCountReq((int)m_level + 1);
        RecalculateDamageBonus();
        RecalculatePassiveDamage();
    }

    public void NewStaff()
    {
        // A new staff starts at level 1 with one copy.
        m_level = 1;
        m_staffCount = 1;

        m_nextStaffAmountNeeded = StaffSettings.Instance.GetCountReq((int)m_level + 1);
        RecalculateDamageBonus();
        RecalculatePassiveDamage();
    }

    public void LevelUp()
    {
        // Neither the count nor the cost is checked or deducted here. Callers handle
        // IsReadyToUpgrade and GetUpgradeCost.
        m_level++;
        m_nextStaffAmountNeeded = StaffSettings.Instance.GetCountReq((int)m_level + 1);
        RecalculateDamageBonus();
        RecalculatePassiveDamage();
        UpdateAbility();
    }

    public void AddStaffCount(int count)
    {
        // The level-up threshold is not recomputed, because it depends only on the level.
        m_staffCount += count;
        RecalculateDamageBonus();
        RecalculatePassiveDamage();
    }

    /// <summary>
    /// Pause and resume skip the m_staffEquip flag, so ResumeAbility activates the ability even for
    /// a staff that is not equipped.
    /// </summary>
    public void PauseAbility()
    {
        DeactivateAbility();
    }

    public void ResumeAbility()
    {
        EquipAbility();
    }

    public void Equip()
    {
        // Returning early makes a repeated Equip do nothing, so the ability is not activated
        // twice.
        if (m_staffEquip)
        {
            return;
        }

        m_staffEquip = true;
        RecalculateDamageBonus();
        EquipAbility();
    }

    public void UnEquip()
    {
        if (!m_staffEquip)
        {
            return;
        }

        m_staffEquip = false;
        DeactivateAbility();
    }

    private void EquipAbility()
    {
        m_staffAbility.Activate();
    }

    private void DeactivateAbility()
    {
        m_staffAbility.Deactivate();
    }

    private void UpdateAbility()
    {
        // The ability upgrades only while the staff is equipped.
        if (!m_staffEquip)
        {
            return;
        }

        m_staffAbility.Upgrade();
    }

    public void RecalculatePassiveDamage()
    {
        m_passiveDamageMultiplier = CalculationSystem.CalculateStaffPassiveDamageMutliplier((int)m_level, (int)m_staffCount);
    }

    public void RecalculateDamageBonus()
    {
        // The active multiplier is the base value plus the set bonus. For example, a base of 40
        // and a set bonus of 10 give 50.
        m_activeDamageMultiplier = CalculationSystem.CalculateStaffActiveDamageMultiplier((int)m_level, (int)m_staffCount);
        m_activeDamageMultiplier += CalculationSystem.GetStaffTotalSetBonusMultiplier((int)m_level, SetCount);
    }

    public void Reset()
    {
        // Reset zeroes the numbers and clears the equip flag. It keeps m_data, the ability object
        // and the orb slots, and it does not call Deactivate.
        m_level = 0;
        m_staffCount = 0;
        m_staffEquip = false;
        m_activeDamageMultiplier = 0;
        m_passiveDamageMultiplier = 0;
    }
}

/// <summary>
/// Pairs a slot type with the orb placed in it and a lock flag.
/// </summary>
public class OrbSlot
{
    public SLOT_TYPE m_type;
    public Orb m_orb;
    public bool m_lock;
}
