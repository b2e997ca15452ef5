/*
 * Keeps one runtime slot per pet skin defined in PetSettings, tracks which slots are owned and
 * which is equipped, and drives the on-screen pet and the refilling of tapper fairy charges.
 * InitManager builds m_allSkinList and registers the manager under the "PET_SAVE" key.
 * LoadSaveGameData or LoadDefaultData then writes owned flags, levels and the equipped skin into
 * those slots. LoadPets, run from StartManager, copies the owned slots into m_ownedSkinList and
 * applies their stats. InitPet and OnAppResume grant charges for elapsed time, and GetNewSkin and
 * UpgradePet change slots and notify listeners through m_newPetSkinObtained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Newtonsoft.Json;

public class PetManager : ManagerBase<PetManager>, ISaveGameDataHandler
{
    /// <summary>
    /// Starting value of TotalPetDamage before any per-skin damage is added.
    /// </summary>
    public const int BASE_TURTIE_DMG = 100;

    /// <summary>
    /// Holds one slot per PetSkinData, in settings order; PopulatePetData fills it once, and the
    /// save and load code matches entries by m_petData.m_id.
    /// </summary>
    public List<PetSkinSlot> m_allSkinList = new List<PetSkinSlot>();
    /// <summary>
    /// Holds the same slot instances as m_allSkinList that have m_owned set; IsOwned and
    /// TotalPetDamage read only this list, so LoadPets and GetNewSkin must add to it whenever they
    /// mark a slot owned.
    /// </summary>
    public List<PetSkinSlot> m_ownedSkinList = new List<PetSkinSlot>();

    public Pet m_playerPet;
    /// <summary>
    /// Is null when nothing is equipped, which LoadDefaultData sets and GetNewSkin checks to
    /// auto-equip the first skin gained.
    /// </summary>
    public PetSkinSlot m_currEquipSkin;

    public bool m_introToGetTapperFairy; // we use this to check the first intro of getting the tapper fairy in quest9. 
    private bool m_checkForQuest; // we use this as a quick check to see if the current save is existing save or new save for quest feature

    /// <summary>
    /// Called with the affected slot both when GetNewSkin gains a skin and when UpgradePet levels
    /// one; every caller checks it for null first.
    /// </summary>
    public Callback<PetSkinSlot> m_newPetSkinObtained;

    /// <summary>
    /// Serves as the starting point for offline charge; GetSaveGameData overwrites it with the
    /// current server time on every save.
    /// </summary>
    public System.DateTime m_lastAutoTapRegenTimeStamp;
    public System.DateTime m_lastPauseTime; // not save

    public int SkinOwned
    {
        get { return m_ownedSkinList.Count; }
    }

    public int SkinAvailable
    {
        get { return m_allSkinList.Count; }
    }

    public int TotalPetDamage
    {
        get
        {
            // For example, owned slots at level 1 (20) and level 3 (30) give 100 + 20 + 30 = 150.
            int totalPetDmg = BASE_TURTIE_DMG;
            for (int i = 0; i < m_ownedSkinList.Count; i++)
            {
                totalPetDmg += m_ownedSkinList[i].GetDamage;
            }

            return totalPetDmg;
        }
    }

    public int EquipPetSkinId
    {
        get
        {
            int lastEquipPetTypeId = 1;

            // Needs m_currEquipSkin to be set; the id is read from its PetSkinData.
            lastEquipPetTypeId = m_currEquipSkin.m_petData.m_id;

            return lastEquipPetTypeId;
        }
    }

    protected override void InitManager()
    {
        // The slots are built before the key is registered, so a later LoadSaveGameData finds them
        // in m_allSkinList to write into.
        m_playerPet.Init();

        PopulatePetData();

        SaveSystem.RegisterSaveKey("PET_SAVE", this);
    }

    protected override void StartManager()
    {
        LoadPets();
    }

    private void OnApplicationPause() // this function will be called when app goes from foreground to background
    {
        // OnAppResume measures the time spent in the background from this stamp.
        m_lastPauseTime = TimeManager.Instance.ServerUtcTime;
    }

    public void OnAppResume() // whenever app resume (from background to foreground), we will calculate how much time already passed to add back charge for tapper fairy. 
    {
        // No charge is granted before the fairy intro, when server time is not synced (the span
        // would be unreliable), or while the tapper fairy perk is still active.
        if (!m_introToGetTapperFairy)
            return;

        if (!TimeManager.Instance.IsServerTimeSync)
            return;

        if (ManagerBase<AbilityManager>.Instance.m_tapperFairyPerk.IsStillActive)
            return;

        TimeSpan timeSpan = TimeManager.Instance.ServerUtcTime - m_lastPauseTime;

        double totalSeconds = timeSpan.TotalSeconds;
        // The result is whole charges, rounded down; for example, 125 seconds with an
        // m_chargeDuration of 30 gives floor(4.17) = 4, and the leftover 5 seconds is dropped.
        int chargeToAdd = Mathf.FloorToInt(((float)totalSeconds) / m_playerPet.m_chargeDuration);

        // A stored time later than the current server time gives a negative span, so the count is
        // clamped to zero.
        if (chargeToAdd < 0)
            chargeToAdd = 0;

        ManagerBase<AbilityManager>.Instance.GainTapperFairyCharge(chargeToAdd);
    }

    public void InitPet() // this function needs to called after offline time jump calculation is done so that we can obtain our m_lastAutoTapRegenTimeStamp in time
    {
        // Before the intro the pet object is only hidden and no offline charge is computed.
        if (m_introToGetTapperFairy)
        {
            SpawnPet();
            InitAutoTapOfflineCharge();
        }
        else
        {
            m_playerPet.gameObject.SetActive(false);
        }
    }

    private void InitAutoTapOfflineCharge()
    {
        if (!m_introToGetTapperFairy)
            return;

        if (!TimeManager.Instance.IsServerTimeSync)
            return;

        if (ManagerBase<AbilityManager>.Instance.m_tapperFairyPerk.IsStillActive)
            return;

        // Measures from the timestamp written at the last GetSaveGameData, which LoadSaveGameData
        // restores; it uses the same floor-and-clamp rule as OnAppResume.
        TimeSpan timeSpan = TimeManager.Instance.ServerUtcTime - m_lastAutoTapRegenTimeStamp;

        double totalSeconds = timeSpan.TotalSeconds;
        int chargeToAdd = Mathf.FloorToInt(((float)totalSeconds) / m_playerPet.m_chargeDuration);

        if (chargeToAdd < 0)
            chargeToAdd = 0;

        ManagerBase<AbilityManager>.Instance.GainTapperFairyCharge(chargeToAdd);
    }

    public void SpawnPet()
    {
        m_playerPet.SetActive(true);
        // The skin is set before the spawn animation plays, so the pet appears already wearing the
        // equipped skin.
        m_playerPet.SetSkin(m_currEquipSkin);
        m_playerPet.PlaySpawnAnimation();
    }

    /// <summary>
    /// Changes only the equipped reference and the displayed skin; ownership is not checked here.
    /// </summary>
    public void EquipSkin(PetSkinSlot slot)
    {
        m_currEquipSkin = slot;
        m_playerPet.SetSkin(slot);
    }

    public void UpgradePet(PetSkinSlot slot)
    {
        // LevelUp raises the level and re-applies the stat for the new level before listeners are
        // told.
        slot.LevelUp();

        if (m_newPetSkinObtained != null)
            m_newPetSkinObtained(slot);
    }

    public void UpdateSpineBasedOnEquipSkin(SkeletonAnimation spine)
    {
        // SetSlotsToSetupPose after SetSkin refreshes the slot attachments so the new skin's parts
        // actually show.
        spine.Skeleton.SetSkin(m_currEquipSkin.m_petData.SkinName);
        spine.Skeleton.SetSlotsToSetupPose();
    }

    /// <summary>
    /// If no slot has the id, the skeleton is left unchanged.
    /// </summary>
    public void UpdateSpineSkinBasedOnId(int id, SkeletonAnimation spine)
    {
        for (int i = 0; i < m_allSkinList.Count; i++)
        {
            if (m_allSkinList[i].m_petData.m_id == id)
            {
                spine.Skeleton.SetSkin(m_allSkinList[i].m_petData.SkinName);
                spine.Skeleton.SetSlotsToSetupPose();
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first slot whose data id matches, or null when none does.
    /// </summary>
    public PetSkinSlot GetPetSkinSlot(int id)
    {
        for (int i = 0; i < m_allSkinList.Count; i++)
        {
            if (m_allSkinList[i].m_petData.m_id == id)
            {
                return m_allSkinList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Compares PetSkinData by reference, not by id.
    /// </summary>
    public bool IsOwned(PetSkinData skinData)
    {
        for (int i = 0; i < m_ownedSkinList.Count; i++)
        {
            if (m_ownedSkinList[i].m_petData == skinData)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each slot keeps its default level of 1 and is unowned until load code or GetNewSkin changes
    /// it.
    /// </summary>
    private void PopulatePetData()
    {
        PetSkinData[] petDatas = PetSettings.Instance.m_petSkinDatas;

        for (int i = 0; i < petDatas.Length; i++)
        {
            PetSkinSlot petSkinSlot = new PetSkinSlot();
            petSkinSlot.Init(petDatas[i]);
            m_allSkinList.Add(petSkinSlot);
        }
    }

    private void LoadPets()
    {
        // Needs a slot with id 1. If that slot is not yet owned, it becomes owned and equipped; if
        // it is already owned, the equipped skin from the save is kept.
        PetSkinSlot defaultEquippedPet = GetPetSkinSlot(1);
        if (!defaultEquippedPet.m_owned)
        {
            defaultEquippedPet.m_owned = true;
            m_currEquipSkin = defaultEquippedPet;
        }

        for (int i = 0; i < m_allSkinList.Count; i++)
        {
            if (m_allSkinList[i].m_owned)
            {
                m_ownedSkinList.Add(m_allSkinList[i]);

                if (!ManagerBase<PrestigeManager>.Instance.isPrestiging)
                    m_allSkinList[i].ApplyStats(); // this line differ from OrbManager
            }
        }
    }

    /// <summary>
    /// Each ReloadStats goes through ApplyStats, which removes the slot's previous stat before
    /// setting the recomputed one, so repeat calls do not stack.
    /// </summary>
    public void ReloadPetStats()
    {
        for (int i = 0; i < m_ownedSkinList.Count; i++)
        {
            m_ownedSkinList[i].ReloadStats();
        }
    }

    public bool IsEquip(PetSkinSlot slot)
    {
        return m_currEquipSkin == slot;
    }

    /// <summary>
    /// Returns null without changes when the data has no slot or the slot is already owned.
    /// Otherwise it marks the slot owned and new, applies its stat, and flags orbs for
    /// recalculation.
    /// </summary>
    public PetSkinSlot GetNewSkin(PetSkinData data)
    {
        PetSkinSlot ownedPet = null;
        for (int i = 0; i < m_allSkinList.Count; i++)
        {
            if (m_allSkinList[i].m_petData == data)
            {
                ownedPet = m_allSkinList[i];
                break;
            }
        }

        if (ownedPet == null)
        {
            Debug.LogWarning("Invalid pet ID: " + data.m_id);
            return null;
        }

        if (m_ownedSkinList.Contains(ownedPet))
        {
            Debug.LogWarning("Already owned pet ID: " + data.m_id);
            return null;
        }

        ownedPet.m_owned = true;
        ownedPet.m_isNew = true;

        ownedPet.ApplyStats();

        ManagerBase<OrbManager>.Instance.m_recalculateOrb = true;

        m_ownedSkinList.Add(ownedPet);

        // The first skin gained with nothing equipped becomes the equipped one, and the pet is
        // spawned at once.
        if (m_currEquipSkin == null)
        {
            m_currEquipSkin = ownedPet;
            SpawnPet();
        }

        if (m_newPetSkinObtained != null)
            m_newPetSkinObtained(ownedPet);

        return ownedPet;
    }

    public Color GetCoreColor(int id)
    {
        // Assumes the id exists; GetPetSkinSlot returns null otherwise.
        PetSkinSlot petSkin = GetPetSkinSlot(id);

        Color coreColor = PetSettings.Instance.GetGlowColorBasedOnType(petSkin.m_petData.m_type);

        return coreColor;
    }

    /// <summary>
    /// This coroutine flies a particle along a three-point Catmull-Rom path for 3 seconds from the
    /// pet's charge glow to the tapper fairy button while a loop sound plays. It ends only after
    /// the particle arrives and is destroyed.
    /// </summary>
    public IEnumerator PetSummonTapperFairyButton()
    {
        GameObject particleGo = Instantiate((GameObject)Resources.Load("Objects/PetSoul"));
        ParticleSystem particle = particleGo.GetComponent<ParticleSystem>();
        particle.Play();

        LoopAudioSource loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.FAIRY_SPAWN, 0, false);

        Transform target = ManagerBase<StageManagerUI>.Instance.m_tapperFairyTabUI.m_tapperFairyButtonUI.transform;
        Vector3[] paths = new Vector3[3];
        Pet pet = ManagerBase<PetManager>.Instance.m_playerPet;

        // Every point takes the button's z so the whole path stays on the button's depth plane.
        Vector3 startPath = new Vector3(pet.m_completeChargeGlow.transform.position.x, pet.m_completeChargeGlow.transform.position.y, target.position.z);
        // The middle point, offset from the glow by +1.1 x and -1.5 y, bends the curve instead of
        // drawing a straight line.
        Vector3 midPath = new Vector3(pet.m_completeChargeGlow.transform.position.x + 1.1f, pet.m_completeChargeGlow.transform.position.y - 1.5f, target.position.z);
        Vector3 endPath = new Vector3(target.position.x, target.position.y, target.position.z);

        paths[0] = startPath;
        paths[1] = midPath;
        paths[2] = endPath;

        bool done = false;

        particleGo.transform.position = startPath;
        particle.transform.DOPath(paths, 3f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InSine)
        .OnComplete(
            () =>
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);

                Destroy(particleGo);

                done = true;
            });

        // Yielding each frame until the tween's OnComplete sets done keeps the coroutine, and the
        // loop sound, alive for the whole flight.
        while (!done)
        {
            yield return null;
        }

        ManagerBase<AudioManager>.Instance.ReturnAudioObject(loopAudioSource, false);
    }

    #region Save & Load
    /// <summary>
    /// A new game starts with nothing equipped and a default timestamp; the fairy intro counts as
    /// reached only when the current quest id is above 5.
    /// </summary>
    public void LoadDefaultData()
    {
        m_currEquipSkin = null;
        m_lastAutoTapRegenTimeStamp = new DateTime();

        if (ManagerBase<TutorialManager>.Instance.m_currQuestId > 5)
        {
            m_introToGetTapperFairy = true;
        }
        else
        {
            m_introToGetTapperFairy = false;
        }
    }

    public string GetSaveGameData()
    {
        PetManagerSaveData dataToSave = new PetManagerSaveData();
        dataToSave.m_introToGetTapperFairy = m_introToGetTapperFairy;

        // Saving also resets the in-memory stamp, so offline charge is counted from the latest
        // save.
        dataToSave.m_lastAutoTapRegenTimeStamp = TimeManager.Instance.ServerUtcTime;
        m_lastAutoTapRegenTimeStamp = TimeManager.Instance.ServerUtcTime;

        for (int i = 0; i < m_allSkinList.Count; i++)
        {
            PetSaveData petSaveData = new PetSaveData();

            petSaveData.m_id = m_allSkinList[i].m_petData.m_id;
            petSaveData.m_owned = m_allSkinList[i].m_owned;
            petSaveData.m_level = m_allSkinList[i].m_level;

            // m_currPet becomes the first entry whose id matches the equipped skin, and stays null
            // when nothing is equipped.
            if(m_currEquipSkin != null && dataToSave.m_currPet == null)
            {
                if (m_currEquipSkin.m_petData.m_id == m_allSkinList[i].m_petData.m_id)
                {
                    dataToSave.m_currPet = petSaveData;
                }
            }

            dataToSave.m_petSaveDataList.Add(petSaveData);
        }

        return JsonConvert.SerializeObject(dataToSave);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        PetManagerSaveData loadData = JsonConvert.DeserializeObject<PetManagerSaveData>(dataString);

        // Saves at version 20 or lower first get ownership of pet id 1 decided by
        // ResolveSaveFileForQuestMission.
        if (versionNumber <= 20)
        {
            ResolveSaveFileForQuestMission(loadData);
        }

        // For version 22 or lower, or any save with no current pet, a quest id above 5 forces the
        // intro flag, and with the flag set, id 1 is made owned and current. For example, a
        // version 21 save with no current pet at quest 7 ends with pet 1 owned and equipped.
        if (versionNumber <= 22 || loadData.m_currPet == null)
        {
            if (ManagerBase<TutorialManager>.Instance.m_currQuestId > 5)
            {
                loadData.m_introToGetTapperFairy = true;
            }

            if (loadData.m_introToGetTapperFairy)
            {
                for (int i = 0; i < loadData.m_petSaveDataList.Count; i++)
                {
                    if (loadData.m_petSaveDataList[i].m_id == 1)
                    {
                        loadData.m_petSaveDataList[i].m_owned = true;
                        loadData.m_currPet = loadData.m_petSaveDataList[i];
                        break;
                    }
                }
            }
        }

        m_introToGetTapperFairy = loadData.m_introToGetTapperFairy;
        m_lastAutoTapRegenTimeStamp = loadData.m_lastAutoTapRegenTimeStamp;

        for (int i = 0; i < m_allSkinList.Count; i++)
        {
            bool foundMatchingId = false;

            for (int j = 0; j < loadData.m_petSaveDataList.Count; j++)
            {
                if (m_allSkinList[i].m_petData.m_id == loadData.m_petSaveDataList[j].m_id)
                {
                    m_allSkinList[i].m_owned = loadData.m_petSaveDataList[j].m_owned;
                    m_allSkinList[i].m_level = loadData.m_petSaveDataList[j].m_level;
                    foundMatchingId = true;
                    break;
                }
            }

            // A slot with no entry in the save is marked unowned, and its level is left as it was.
            if (!foundMatchingId)
            {
                m_allSkinList[i].m_owned = false;
            }
        }

        // With no current pet in the data, m_currEquipSkin keeps whatever value it already had.
        if (loadData.m_currPet != null)
        {
            for (int i = 0; i < m_allSkinList.Count; i++)
            {
                if (loadData.m_currPet.m_id == m_allSkinList[i].m_petData.m_id)
                {
                    m_currEquipSkin = m_allSkinList[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// For saves at version 20 or lower: with a prestige level above 0, or progress above 391, pet
    /// id 1 becomes owned and current; otherwise it is unowned and nothing is current. Needs an id
    /// 1 entry in the list.
    /// </summary>
    private void ResolveSaveFileForQuestMission(PetManagerSaveData loadData)
    {
        Debug.Log("[PET_MANAGER] Handling existing player for quest feature...");
        PlayerManagerSaveData playerSaveData = SaveSystem.GetPlayerSaveData();
        int progress = playerSaveData.m_progress;

        PetSaveData petSaveData = null;

        for (int i = 0; i < loadData.m_petSaveDataList.Count; i++)
        {
            if (loadData.m_petSaveDataList[i].m_id == 1)
            {
                petSaveData = loadData.m_petSaveDataList[i];
                break;
            }
        }

        if (playerSaveData.m_prestigeLevel < 1)
        {
            if (progress > 391)
            {
                petSaveData.m_owned = true;
                loadData.m_currPet = petSaveData;
            }
            else
            {
                petSaveData.m_owned = false;
                loadData.m_currPet = null;
            }
        }
        else
        {
            petSaveData.m_owned = true;
            loadData.m_currPet = petSaveData;
        }
    }
    #endregion
}
