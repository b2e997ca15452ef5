/*
 * Tracks how many of each configured orb the player holds and applies their stats. InitManager
 * builds one Orb per OrbSettings entry and registers with SaveSystem. LoadSaveGameData sets counts
 * by id on those orbs, so it depends on that list already being built. StartManager then moves
 * every orb with a positive count into the owned list and applies its stats unless a prestige is
 * in progress. Obtaining an orb raises its count, reapplies its stats, refreshes the equipped
 * staff's damage bonus, updates statistics and missions, and fires m_orbObtained.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class OrbManager : ManagerBase<OrbManager>, ISaveGameDataHandler
{
    /// <summary>
    /// One Orb per OrbData in OrbSettings, in the same order; save and load work over this whole
    /// list, owned or not.
    /// </summary>
    public List<Orb> m_allOrbs = new List<Orb>();
    /// <summary>
    /// Orbs the player holds: filled from counts by LoadOrbs and extended by the Get methods, which
    /// check Contains so they append an orb only once.
    /// </summary>
    public List<Orb> m_ownedOrbList = new List<Orb>();

    /// <summary>
    /// Raised by OrbObtained after every GetNewOrb or GetSpecificOrb call, whether the orb is new
    /// or a repeat.
    /// </summary>
    public Callback<Orb> m_orbObtained;
    public Callback<Orb> m_orbEquip;

    public bool m_recalculateOrb;

    protected override void InitManager()
    {
        InitAllOrbsList();

        // Registers this manager, as an ISaveGameDataHandler, with SaveSystem under the ORB_KEY
        // key.
        SaveSystem.RegisterSaveKey("ORB_KEY", ManagerBase<OrbManager>.Instance);
    }

    protected override void StartManager()
    {
        LoadOrbs();
    }

    public void OrbObtained(Orb orb)
    {
        // The null check makes the call do nothing when no one has subscribed.
        if (m_orbObtained != null)
            m_orbObtained(orb);
    }

    public void OrbEquipped(Orb orb)
    {
        if (m_orbEquip != null)
            m_orbEquip(orb);
    }

    private void InitAllOrbsList()
    {
        OrbData[] allOrbDatas = OrbSettings.Instance.m_orbDatas;
        for (int i = 0; i < allOrbDatas.Length; i++)
        {
            Orb orb = new Orb();
            orb.Init(allOrbDatas[i]);

            m_allOrbs.Add(orb);
        }
    }

    private void LoadOrbs()
    {
        for (int i = 0; i < m_allOrbs.Count; i++)
        {
            // Ownership comes from the count alone: an orb restored with count 2 becomes owned,
            // and one with 0 stays out.
            if ((int)m_allOrbs[i].m_orbCount > 0)
            {
                m_ownedOrbList.Add(m_allOrbs[i]);

                // During a prestige the orb is still listed as owned, but its stats are not
                // applied here.
                if (!ManagerBase<PrestigeManager>.Instance.isPrestiging)
                    m_allOrbs[i].ApplyStats(); // only owned orbs apply their stats
            }
        }
    }

    public void ReloadOrb()
    {
        for (int i = 0; i < m_ownedOrbList.Count; i++)
        {
            // Clearing m_orbApplied before ReloadStats makes every owned orb reload as not yet
            // applied; ReloadSpecificOrb below leaves the flag as it is.
            m_ownedOrbList[i].m_orbApplied = false;
            m_ownedOrbList[i].ReloadStats();
        }
    }

    public void ReloadSpecificOrb(int id)  // we call this function when PetManager try to reload specific orb
    {
        for (int i = 0; i < m_ownedOrbList.Count; i++)
        {
            // Stops at the first owned orb with this id; an id that is not owned does nothing.
            if (m_ownedOrbList[i].m_data.m_id == id)
            {
                m_ownedOrbList[i].ReloadStats();
                break;
            }
        }
    }

    public Orb GetOrb(int id) // this is for display only. You don't use this to add a new orb.
    {
        for (int i = 0; i < m_allOrbs.Count; i++)
        {
            if (m_allOrbs[i].m_data.m_id == id)
            {
                return m_allOrbs[i];
            }
        }

        // Falls through to a warning and a null return when no orb in m_allOrbs has the id, so
        // callers must handle null.
        Debug.LogWarning("No orb found of id: " + id);
        return null;
    }

    public Orb GetNewOrb()
    {
        Orb newOrb = null;

        // Random.Range with int bounds excludes the maximum, so with three orbs it picks 0, 1 or
        // 2, each equally likely; m_allOrbs must not be empty.
        int randomIndex = Random.Range(0, m_allOrbs.Count);

        newOrb = m_allOrbs[randomIndex];

        // Both branches call AddOrb; only a first-time orb is also appended to the owned list.
        if (!m_ownedOrbList.Contains(newOrb))
        {
            m_ownedOrbList.Add(newOrb);
            AddOrb(newOrb);
        }
        else
        {
            AddOrb(newOrb);
        }

        // Each call counts as one obtained orb, even for a repeat.
        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedOrbs, 1);
        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.ObtainLightstones, 1);

        OrbObtained(newOrb);

        return newOrb;
    }

    public Orb GetSpecificOrb(OrbData orbData)
    {
        Orb newOrb = null;

        // Takes the first orb whose m_data compares == to orbData.
        for (int i = 0; i < m_allOrbs.Count; i++)
        {
            if (orbData == m_allOrbs[i].m_data)
            {
                newOrb = m_allOrbs[i];
                break;
            }
        }

        if (!m_ownedOrbList.Contains(newOrb))
        {
            m_ownedOrbList.Add(newOrb);
            AddOrb(newOrb);
        }
        else
        {
            AddOrb(newOrb);
        }

        ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedOrbs, 1);
        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.ObtainLightstones, 1);

        OrbObtained(newOrb);

        return newOrb;
    }

    private void AddOrb(Orb orb)
    {
        // The count rises even for an orb already owned, for example from 1 to 2.
        orb.m_orbCount++;

        orb.ApplyStats();

        // Runs after ApplyStats, so the staff's bonus is recalculated with this orb's stats
        // already applied.
        ManagerBase<StaffManager>.Instance.m_currEquipStaff.RecalculateDamageBonus();
    }

    /// <summary>
    /// Empty body: leaves orb counts as they are.
    /// </summary>
    public void LoadDefaultData()
    {

    }

    public string GetSaveGameData()
    {
        OrbManagerSaveData dataToSave = new OrbManagerSaveData();

        // Writes an entry for every orb, including those with count 0; orbs with ids 3 and 5 and
        // counts 0 and 2 give two entries.
        for (int i = 0; i < m_allOrbs.Count; i++)
        {
            OrbSaveData orbSaveData = new OrbSaveData();

            orbSaveData.m_id = m_allOrbs[i].m_data.m_id;
            orbSaveData.m_orbCount = m_allOrbs[i].m_orbCount;
            dataToSave.m_orbList.Add(orbSaveData);
        }

        return JsonConvert.SerializeObject(dataToSave);
    }

    /// <summary>
    /// Matches saved entries by id only; m_ownedOrbList is left unchanged here.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        OrbManagerSaveData loadData = JsonConvert.DeserializeObject<OrbManagerSaveData>(dataString);

        for (int i = 0; i < m_allOrbs.Count; i++)
        {
            bool foundMatchingId = false;

            for (int j = 0; j < loadData.m_orbList.Count; j++)
            {
                // The first saved entry with a matching id wins; saved ids that have no orb in
                // m_allOrbs are ignored.
                if (m_allOrbs[i].m_data.m_id == loadData.m_orbList[j].m_id)
                {
                    m_allOrbs[i].m_orbCount = loadData.m_orbList[j].m_orbCount;
                    foundMatchingId = true;
                    break;
                }
            }

            // Orbs with no saved entry are reset to 0, so they start unowned.
            if (!foundMatchingId)
            {
                m_allOrbs[i].m_orbCount = 0;
            }
        }
    }

}
