/*
 * Keeps the catalogue of head and body dresses built from AvatarSettings and tracks which are
 * owned, their levels and which pair is equipped. It shows the equipped pair on Spine skeletons as
 * one combined skin, plus pooled bone-follower effects, and saves its state as JSON through
 * SaveSystem. InitManager builds the dress lists and effect pools and registers the save key.
 * LoadDresses, run from StartManager, builds the owned lists from the m_owned flags, so any save
 * load that sets those flags must come before it. The two skeleton dictionaries record which
 * pooled effect is attached to which skeleton, so every skin method returns the old effect before
 * attaching a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine.Unity.AttachmentTools;
using System;

public class AvatarManager : ManagerBase<AvatarManager>, ISaveGameDataHandler {

  /// <summary>
  /// Invoked from GetNewDress with the received dress, unless the caller passes
  /// invokeOnReceiveDress as false.
  /// </summary>
  public Callback<Dress> m_onReceiveDress;
  /// <summary>
  /// Raised at the end of every CheckForUpgradeableDress call, whether or not an upgrade was found;
  /// listeners read UpgradeExist or each dress's m_upgradable.
  /// </summary>
  public Callback m_onUpgradeAvailable;
  public Callback m_onClickAvatarButtonUI;

  /// <summary>
  /// One Dress per head entry in settings, in settings order. The owned list holds the same
  /// objects, so a flag or level changed through either list shows in both.
  /// </summary>
  public List<Dress> m_allHeadDress = new List<Dress>();
  public List<Dress> m_ownedHeadDress = new List<Dress>();

  public List<Dress> m_allBodyDress = new List<Dress>();
  public List<Dress> m_ownedBodyDress = new List<Dress>();

  /// <summary>
  /// InitEquipList adds the Head and Body keys with null values; EquipDress and LoadSaveGameData
  /// replace them. UpdateSkin and GetSaveGameData read m_dressData from both values, so both must
  /// be set before those run.
  /// </summary>
  public Dictionary<DressData.DRESS_TYPE, Dress> m_equipDress = new Dictionary<DressData.DRESS_TYPE, Dress>();

  /// <summary>
  /// Maps a skeleton to the head effect now attached to it, at most one per skeleton; the entry is
  /// removed and the effect returned to the pool before a new one is added.
  /// </summary>
  private Dictionary<Spine.Unity.SkeletonAnimation, Spine.Unity.BoneFollower> m_headDressEffectSkeleRefList = new Dictionary<Spine.Unity.SkeletonAnimation, Spine.Unity.BoneFollower>();
  private Dictionary<Spine.Unity.SkeletonAnimation, Spine.Unity.BoneFollower> m_bodyDressEffectSkeleRefList = new Dictionary<Spine.Unity.SkeletonAnimation, Spine.Unity.BoneFollower>();

  /// <summary>
  /// Parent for effects sitting idle in the pool; ReturnEffect moves them back here.
  /// </summary>
  private GameObject m_dressEffectContainer;

  /// <summary>
  /// Keyed by dress id; each list holds every follower ever created for that dress, active or not.
  /// An inactive object is the only marker of a free follower.
  /// </summary>
  private Dictionary<int, List<Spine.Unity.BoneFollower>> m_headDressEffectPool = new Dictionary<int, List<Spine.Unity.BoneFollower>>();
  private Dictionary<int, List<Spine.Unity.BoneFollower>> m_bodyDressEffectPool = new Dictionary<int, List<Spine.Unity.BoneFollower>>();

  /// <summary>
  /// Set by outside code to request a recount; Update runs CheckForUpgradeableDress once and clears
  /// it, so several requests made between Update calls cost one check.
  /// </summary>
  public bool m_checkForUpgradeableDress;
  private bool m_upgradeExist;


  #region public properties
  /// <summary>
  /// True once more than one dress is owned in either slot. For example, owning heads 1 and 2 but
  /// only body 1 gives a head count of 2, which is greater than 1, so the result is true.
  /// </summary>
  public bool UnlockAvatarRoom {
    get {
      return ManagerBase<AvatarManager>.Instance.m_ownedBodyDress.Count > 1 || ManagerBase<AvatarManager>.Instance.m_ownedHeadDress.Count > 1;
    }
  }


  public bool UpgradeExist {
    get {return this.m_upgradeExist;}
  }

  /// <summary>
  /// Builds a JSON array with the body id first and the head id second; equipped body 3 and head 2
  /// give "[3,2]". The fallback id 1 applies only when a key is absent from m_equipDress.
  /// </summary>
  public string DressSkinSerialize {
    get {
      int bodyDressId = 1; //Default
      int headDressId = 1; //Default

      if (m_equipDress.ContainsKey(DressData.DRESS_TYPE.Body)) {bodyDressId = m_equipDress[DressData.DRESS_TYPE.Body].m_dressData.m_id;}
      if (m_equipDress.ContainsKey(DressData.DRESS_TYPE.Head)) {headDressId = m_equipDress[DressData.DRESS_TYPE.Head].m_dressData.m_id;}

      int[] array = new int[2] {bodyDressId, headDressId};
      return JsonConvert.SerializeObject(array);
    }
  }
  #endregion

  #region override methods
  /// <summary>
  /// The container must exist before PopulateDressEffectPool, which instantiates effects under it.
  /// InitEquipList must run before anything equips a dress, because EquipDress only replaces keys
  /// that are already present.
  /// </summary>
  protected override void InitManager() {
    this.m_dressEffectContainer = new GameObject("DressEffectContainer");

    this.PopulateDressData();
    this.PopulateDressEffectPool();
    this.InitEquipList();
    SaveSystem.RegisterSaveKey("AVATAR_SAVE", this);
  }

  /// <summary>
  /// Runs after InitManager, so the dress lists and equip keys already exist when dresses are
  /// granted and the skin is painted.
  /// </summary>
  protected override void StartManager() {
    this.LoadDresses();
  }
  #endregion

  #region prestige methods
  /// <summary>
  /// PrestigeReset clears each dress's applied flag, so ActivateStats adds the amounts for the
  /// current level again without first subtracting what it added before.
  /// </summary>
  public void ReloadAvatarStats() {
    for (int i = 0; i < this.m_ownedHeadDress.Count; i++) {
      this.m_ownedHeadDress[i].PrestigeReset();
    }

    for (int i = 0; i < this.m_ownedBodyDress.Count; i++) {
      this.m_ownedBodyDress[i].PrestigeReset();
    }

    ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
  }
  #endregion

  #region callback methods
  public void OnClickAvatarButtonUI() {
    if (this.m_onClickAvatarButtonUI != null) {
      this.m_onClickAvatarButtonUI();
    }
  }

  private void OnReceiveDress(Dress dress) {
    if (this.m_onReceiveDress != null) {
      this.m_onReceiveDress(dress);
    }
  }
  #endregion

  #region dress data methods
  /// <summary>
  /// Wraps each settings entry in a fresh Dress with no owner and the default level. Entries whose
  /// type is neither Head nor Body are dropped.
  /// </summary>
  private void PopulateDressData() {
    foreach (DressData dressData in AvatarSettings.Instance.m_dressData) {
      Dress data = new Dress();
      data.m_dressData = dressData;

      if (dressData.m_dressType == DressData.DRESS_TYPE.Head) {
        this.m_allHeadDress.Add(data);
      } else if(dressData.m_dressType == DressData.DRESS_TYPE.Body) {
        this.m_allBodyDress.Add(data);
      }
    }
  }
  #endregion

  #region dress effect methods
  /// <summary>
  /// Pre-creates one inactive follower for each dress that has an effect, parented under the
  /// container. Dresses without an effect get no pool entry, so GetEffect later logs a warning and
  /// returns null for them. Dictionary.Add throws if two settings entries of the same type share an
  /// id.
  /// </summary>
  private void PopulateDressEffectPool() {
    foreach (DressData dressData in AvatarSettings.Instance.m_dressData) {
      Dictionary<int, List<Spine.Unity.BoneFollower>> targetDressPool = null;

      if (dressData.m_dressType == DressData.DRESS_TYPE.Head) {
        targetDressPool = m_headDressEffectPool;
      } else if (dressData.m_dressType == DressData.DRESS_TYPE.Body) {
        targetDressPool = m_bodyDressEffectPool;
      }

      //If have effect, then add to the given effect
      if (dressData.HaveEffect) {
        List<Spine.Unity.BoneFollower> boneObjFollowerList = new List<Spine.Unity.BoneFollower>();

        GameObject effectObj = GameObject.Instantiate(dressData.m_dressEffectList.m_effectData, m_dressEffectContainer.transform);
        Spine.Unity.BoneFollower boneObjFollower = effectObj.GetComponent<Spine.Unity.BoneFollower>();
        boneObjFollower.gameObject.SetActive(false);

        boneObjFollowerList.Add(boneObjFollower);

        targetDressPool.Add(dressData.m_id, boneObjFollowerList);
      }
    }
  }

  /// <summary>
  /// Picks the pool by slot type and reuses the first inactive follower. Its SkeletonRenderer is
  /// cleared before activation, so the caller must assign the target skeleton afterward, as the
  /// skin methods do. When every follower is busy, it instantiates another and adds it to the pool
  /// so ReturnEffect can recycle it later. With two skeletons wearing the same effect dress, the
  /// second call finds the single pre-made follower active and grows the list to two.
  /// </summary>
  public Spine.Unity.BoneFollower GetEffect(DressData dressData, Transform parent) {
    Dictionary<int, List<Spine.Unity.BoneFollower>> targetDressPool = null;

    if (dressData.m_dressType == DressData.DRESS_TYPE.Head) {
      targetDressPool = m_headDressEffectPool;
    } else if (dressData.m_dressType == DressData.DRESS_TYPE.Body) {
      targetDressPool = m_bodyDressEffectPool;
    }
      
    if (targetDressPool.ContainsKey(dressData.m_id)) {
      List<Spine.Unity.BoneFollower> targetDressEffectPool = targetDressPool[dressData.m_id];

      for (int i = 0; i < targetDressEffectPool.Count; i++) {
        //search it in the dress effect pool. If it's inactive, use it and return it
        if (!targetDressEffectPool[i].gameObject.activeSelf) {
          targetDressEffectPool[i].SkeletonRenderer = null;
          targetDressEffectPool[i].gameObject.SetActive(true);
          targetDressEffectPool[i].transform.parent = parent;
          return targetDressEffectPool[i];
        }
      }

      //If the code reach here, then it means that all bone follower are active
      //Create a new effect and return it
      GameObject effectObj = GameObject.Instantiate(dressData.m_dressEffectList.m_effectData, m_dressEffectContainer.transform);
      Spine.Unity.BoneFollower boneObjFollower = effectObj.GetComponent<Spine.Unity.BoneFollower>();
      boneObjFollower.gameObject.SetActive(true);
      boneObjFollower.transform.parent = parent;

      targetDressEffectPool.Add(boneObjFollower);

      return boneObjFollower;
    }

    Debug.LogWarning("Missing dress effect " + dressData.m_id + " of type: " + dressData.m_dressType);

    return null;
  }
  #endregion

  /// <summary>
  /// Reverses GetEffect: it detaches the skeleton, deactivates the object so GetEffect sees it as
  /// free, and reparents it under the container, taking it out of the character's hierarchy.
  /// </summary>
  public void ReturnEffect(Spine.Unity.BoneFollower boneObjFollower) {
    boneObjFollower.SkeletonRenderer = null;
    boneObjFollower.gameObject.SetActive(false);
    boneObjFollower.transform.parent = m_dressEffectContainer.transform;
  }

  #region upgrade methods
  /// <summary>
  /// Clears m_upgradeExist first, then marks each owned dress upgradable only when GuildManager
  /// reports its upgrade materials as purchasable and its level is below 10. A single such dress in
  /// either slot sets m_upgradeExist.
  /// </summary>
  private void CheckForUpgradeableDress() {
    this.m_upgradeExist = false;
    for (int i = 0; i < this.m_ownedHeadDress.Count; i++) {
      if (ManagerBase<GuildManager>.Instance.CheckPurchaseable(this.m_ownedHeadDress[i].m_dressData, GuildManager.MATERIAL_CONSUME_TYPE.Upgrade) && !this.m_ownedHeadDress[i].IsMaxLevel) {
        this.m_upgradeExist = true;
        this.m_ownedHeadDress[i].m_upgradable = true;
      } else {
        this.m_ownedHeadDress[i].m_upgradable = false;
      }
    }

    for (int i = 0; i < this.m_ownedBodyDress.Count; i++) {
      if (ManagerBase<GuildManager>.Instance.CheckPurchaseable(this.m_ownedBodyDress[i].m_dressData, GuildManager.MATERIAL_CONSUME_TYPE.Upgrade) && !this.m_ownedBodyDress[i].IsMaxLevel) {
        this.m_upgradeExist = true;
        this.m_ownedBodyDress[i].m_upgradable = true;
      } else {
        this.m_ownedBodyDress[i].m_upgradable = false;
      }
    }

    if (this.m_onUpgradeAvailable != null) {
      this.m_onUpgradeAvailable();
    }
  }

  /// <summary>
  /// Runs the check at most once for each time the flag is set, then clears the flag.
  /// </summary>
  private void Update() {
    if (this.m_checkForUpgradeableDress) {
      CheckForUpgradeableDress();
      this.m_checkForUpgradeableDress = false;
    }
  }
  #endregion

  #region equip dress methods
  /// <summary>
  /// Both keys exist from here on, so ContainsKey on Head or Body is always true and reads of
  /// m_equipDress[type] do not throw for these types.
  /// </summary>
  private void InitEquipList() {
    this.m_equipDress.Add(DressData.DRESS_TYPE.Head, null);
    this.m_equipDress.Add(DressData.DRESS_TYPE.Body, null);
  }

  /// <summary>
  /// Ensures set 1 is owned at level 1 and equipped. If either piece is missing, both levels are
  /// reset; for example, head 1 owned at level 3 with body 1 unowned leaves both at level 1. Past
  /// tutorial quest 2, set 2 is granted the same way, and its equip overrides set 1. Equipping
  /// happens only when pieces are granted; otherwise the equip stays as loaded. Afterward every
  /// owned dress gets its stats applied, the owned lists are filled, and the player skin is
  /// painted.
  /// </summary>
  private void LoadDresses() {
    Dress dressData = GetDress(1, DressData.DRESS_TYPE.Head);
    Dress petData = GetDress(1, DressData.DRESS_TYPE.Body);

    //Not yet owned
    if (!dressData.m_owned || !petData.m_owned) {
      dressData.m_level = 1;
      petData.m_level = 1;

      dressData.m_owned = true;
      petData.m_owned = true;

      EquipDress(dressData);
      EquipDress(petData);
    }

    //When player already compeleted the tutorial stage remain with Hawa Two set instead of Hawa One
    if (ManagerBase<TutorialManager>.Instance.m_currQuestId > 2) {
      Dress dressData2 = GetDress(2, DressData.DRESS_TYPE.Head);
      Dress petData2 = GetDress(2, DressData.DRESS_TYPE.Body);

      //Not yet owned
      if (!dressData2.m_owned || !petData2.m_owned) {
        dressData2.m_level = 1;
        petData2.m_level = 1;

        dressData2.m_owned = true;
        petData2.m_owned = true;

        EquipDress(dressData2);
        EquipDress(petData2);
      }
    }

    for (int i = 0; i < this.m_allHeadDress.Count; i++) {
      if (this.m_allHeadDress[i].m_owned) {
        this.m_allHeadDress[i].ActivateStats();
        this.m_ownedHeadDress.Add(this.m_allHeadDress[i]);
      }
    }

    for (int i = 0; i < this.m_allBodyDress.Count; i++) {
      if (this.m_allBodyDress[i].m_owned) {
        this.m_allBodyDress[i].ActivateStats();
        this.m_ownedBodyDress.Add(this.m_allBodyDress[i]);
      }
    }

    this.InitDress();
  }

  /// <summary>
  /// Each call raises the level by one. Only the first receipt marks the dress owned and new and
  /// appends it to the owned list, so a repeat receipt turns level 1 into 2. ActivateStats then
  /// swaps the old stat amounts for the new level's. An unknown id logs a warning and returns null.
  /// </summary>
  public Dress GetNewDress(int id, DressData.DRESS_TYPE type, bool invokeOnReceiveDress = true) {
    Dress dress = null;
    List<Dress> allDress = null;
    List<Dress> ownedDress = null;

    if (type == DressData.DRESS_TYPE.Head) { allDress = this.m_allHeadDress; ownedDress = this.m_ownedHeadDress;}
    else if (type == DressData.DRESS_TYPE.Body) { allDress = this.m_allBodyDress; ownedDress = this.m_ownedBodyDress;}

    for (int i = 0; i < allDress.Count; i++) {
      if (allDress[i].m_dressData.m_id == id) {
        dress = allDress[i];
        break;
      }
    }

    if (dress == null) {
      Debug.LogWarning("Invalid dress ID: " + id + " for type: " + type);
      return null;
    }

    if (!ownedDress.Contains(dress)) {
      dress.m_owned = true;
      dress.m_isNew = true;
      ownedDress.Add(dress);
    }

    dress.m_level++;
    dress.ActivateStats();

    if (invokeOnReceiveDress) {
      this.OnReceiveDress(dress);
    }

    return dress;
  }

  /// <summary>
  /// Searches only the owned list, so a dress flagged owned but not yet added by LoadDresses is not
  /// found.
  /// </summary>
  public Dress GetOwnedDress(int id, DressData.DRESS_TYPE type) {
    List<Dress> dresses = null;

    if (type == DressData.DRESS_TYPE.Head) { dresses = this.m_ownedHeadDress;}
    else if (type == DressData.DRESS_TYPE.Body) { dresses = this.m_ownedBodyDress;}

    for (int i = 0; i < dresses.Count; i++) {
      if (dresses[i].m_dressData.m_id == id) {
        return dresses[i];
      }
    }

    Debug.LogWarning("Couldn't find owned dress with id: " + id + " for type: " + type);
    return null;
  }

  /// <summary>
  /// Membership is tested by id in the owned list, not by the m_owned flag; the two can differ
  /// until LoadDresses has built the lists.
  /// </summary>
  public bool IsOwnedDress(int id, DressData.DRESS_TYPE type) {
    List<Dress> dresses = null;

    if (type == DressData.DRESS_TYPE.Head) { dresses = this.m_ownedHeadDress;}
    else if (type == DressData.DRESS_TYPE.Body) { dresses = this.m_ownedBodyDress;}

    for (int i = 0; i < dresses.Count; i++) {
      if (dresses[i].m_dressData.m_id == id) {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Searches every dress of the type regardless of ownership; it returns null with a warning for
  /// an unknown id.
  /// </summary>
  public Dress GetDress(int id, DressData.DRESS_TYPE type) {
    List<Dress> dresses = null;

    if (type == DressData.DRESS_TYPE.Head) { dresses = this.m_allHeadDress;}
    else if (type == DressData.DRESS_TYPE.Body) { dresses = this.m_allBodyDress;}

    for (int i = 0; i < dresses.Count; i++) {
      if (dresses[i].m_dressData.m_id == id) {
        return dresses[i];
      }
    }

    Debug.LogWarning("Couldn't find dress with id: " + id);
    return null;
  }

  /// <summary>
  /// Paints the player's skeleton from the current equip pair.
  /// </summary>
  public void InitDress() {
    this.UpdateSkin(ManagerBase<PlayerManager>.Instance.m_player.m_skeletonAnimation);
  }

  /// <summary>
  /// Equipping first matters because UpdateSkin reads m_equipDress to decide what to show.
  /// </summary>
  public void ChangeDress(Dress dress) {
    this.EquipDress(dress);
    this.UpdateSkin(ManagerBase<PlayerManager>.Instance.m_player.m_skeletonAnimation);
  }

  /// <summary>
  /// Builds a new skin named EquipSkin by appending the head skin and then the body skin, each
  /// found by name on the skeleton data. SetSlotsToSetupPose makes the slots take their attachments
  /// from the new skin. For each slot type, any effect already on this skeleton is returned, and a
  /// new one is bound to the configured bone with its z offset when the equipped dress has an
  /// effect.
  /// </summary>
  public void UpdateSkin(Spine.Unity.SkeletonAnimation skeletonAnimation) {
    Spine.Skeleton skeleton = skeletonAnimation.Skeleton;
    Spine.SkeletonData skeletonData = skeleton.Data;

    DressData currHeadDress = this.m_equipDress[DressData.DRESS_TYPE.Head].m_dressData;
    DressData currBodyDress = this.m_equipDress[DressData.DRESS_TYPE.Body].m_dressData;

    Spine.Skin headSkin = skeletonData.FindSkin(currHeadDress.SkinName);
    Spine.Skin bodySkin = skeletonData.FindSkin(currBodyDress.SkinName);

    Spine.Skin completeSkin = new Spine.Skin("EquipSkin");
    completeSkin.Append(headSkin);
    completeSkin.Append(bodySkin);

    skeleton.SetSkin(completeSkin);
    skeleton.SetSlotsToSetupPose();

    #region head dress effect
    if (currHeadDress.HaveEffect) { 
      if (this.m_headDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
        ReturnEffect(this.m_headDressEffectSkeleRefList[skeletonAnimation]);
        this.m_headDressEffectSkeleRefList.Remove(skeletonAnimation);
      }

      Spine.Unity.BoneFollower boneObjFollower = GetEffect(currHeadDress, skeletonAnimation.transform);

      boneObjFollower.SkeletonRenderer = skeletonAnimation;
      boneObjFollower.SetBone(currHeadDress.m_dressEffectList.m_boneName, currHeadDress.m_dressEffectList.m_zPosOffset);
      this.m_headDressEffectSkeleRefList.Add(skeletonAnimation, boneObjFollower);
    
    } else { //clear all existing effect
      if (this.m_headDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
        ReturnEffect(this.m_headDressEffectSkeleRefList[skeletonAnimation]);
        this.m_headDressEffectSkeleRefList.Remove(skeletonAnimation);
      }
    }
    #endregion

    #region body dress effect
    if (currBodyDress.HaveEffect) { 
      if (this.m_bodyDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
        ReturnEffect(this.m_bodyDressEffectSkeleRefList[skeletonAnimation]);
        this.m_bodyDressEffectSkeleRefList.Remove(skeletonAnimation);
      }

      Spine.Unity.BoneFollower boneObjFollower = GetEffect(currBodyDress, skeletonAnimation.transform);

      boneObjFollower.SkeletonRenderer = skeletonAnimation;
      boneObjFollower.SetBone(currBodyDress.m_dressEffectList.m_boneName, currBodyDress.m_dressEffectList.m_zPosOffset);
      this.m_bodyDressEffectSkeleRefList.Add(skeletonAnimation, boneObjFollower);
    
    } else { //clear all existing effect
      if (this.m_bodyDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
        ReturnEffect(this.m_bodyDressEffectSkeleRefList[skeletonAnimation]);
        this.m_bodyDressEffectSkeleRefList.Remove(skeletonAnimation);
      }
    }
    #endregion

    // Set after SetSlotsToSetupPose, which resets slot attachments, so the equipped staff stays
    // shown on the staff slot.
    skeleton.SetAttachment("staff", ManagerBase<StaffManager>.Instance.m_currEquipStaff.m_data.StaffSpineName);
  }

  /// <summary>
  /// Works like UpdateSkin but takes the head and body data from the caller. It leaves m_equipDress
  /// untouched and does not set the staff attachment, so it can dress a skeleton other than the
  /// player's.
  /// </summary>
  public void UpdateCustomSkin(Spine.Unity.SkeletonAnimation skeletonAnimation, DressData headData, DressData bodyData) {
    Spine.Skeleton skeleton = skeletonAnimation.Skeleton;
    Spine.SkeletonData skeletonData = skeleton.Data;

    Spine.Skin headSkin = skeletonData.FindSkin(headData.SkinName);
    Spine.Skin bodySkin = skeletonData.FindSkin(bodyData.SkinName);

    Spine.Skin completeSkin = new Spine.Skin("EquipSkin");
    completeSkin.Append(headSkin);
    completeSkin.Append(bodySkin);

    skeleton.SetSkin(completeSkin);
    skeleton.SetSlotsToSetupPose();

    #region head dress effect 
    if (headData.HaveEffect) { 
      if (this.m_headDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
        ReturnEffect(this.m_headDressEffectSkeleRefList[skeletonAnimation]);
        this.m_headDressEffectSkeleRefList.Remove(skeletonAnimation);
      }

      Spine.Unity.BoneFollower boneObjFollower = GetEffect(headData, skeletonAnimation.transform);

      boneObjFollower.SkeletonRenderer = skeletonAnimation;
      boneObjFollower.SetBone(headData.m_dressEffectList.m_boneName, headData.m_dressEffectList.m_zPosOffset);
      this.m_headDressEffectSkeleRefList.Add(skeletonAnimation, boneObjFollower);
    
    } else { //clear all existing effect
      if (this.m_headDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
        ReturnEffect(this.m_headDressEffectSkeleRefList[skeletonAnimation]);
        this.m_headDressEffectSkeleRefList.Remove(skeletonAnimation);
      }
    }
    #endregion

    #region body dress effect 
    if (bodyData.HaveEffect) { 
      if (this.m_bodyDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
        ReturnEffect(this.m_bodyDressEffectSkeleRefList[skeletonAnimation]);
        this.m_bodyDressEffectSkeleRefList.Remove(skeletonAnimation);
      }

      Spine.Unity.BoneFollower boneObjFollower = GetEffect(bodyData, skeletonAnimation.transform);

      boneObjFollower.SkeletonRenderer = skeletonAnimation;
      boneObjFollower.SetBone(bodyData.m_dressEffectList.m_boneName, bodyData.m_dressEffectList.m_zPosOffset);
      this.m_bodyDressEffectSkeleRefList.Add(skeletonAnimation, boneObjFollower);
    
    } else { //clear all existing effect
      if (this.m_bodyDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
        ReturnEffect(this.m_bodyDressEffectSkeleRefList[skeletonAnimation]);
        this.m_bodyDressEffectSkeleRefList.Remove(skeletonAnimation);
      }
    }
    #endregion
  }

  /// <summary>
  /// Applies one dress's skin by name. Only the effect dictionary for that dress's slot type
  /// changes; with withEffect false, any effect already on the skeleton stays as it is.
  /// </summary>
  public void SetSkin(Spine.Unity.SkeletonAnimation skeletonAnimation, DressData dressData, bool withEffect = true) {
    skeletonAnimation.Skeleton.SetSkin(dressData.SkinName);
    skeletonAnimation.Skeleton.SetSlotsToSetupPose();

    #region dress effect
    if (withEffect) {
      Dictionary<Spine.Unity.SkeletonAnimation, Spine.Unity.BoneFollower> targetDressEffectSkeleRefList = null;

      if (dressData.m_dressType == DressData.DRESS_TYPE.Head) {
        targetDressEffectSkeleRefList = m_headDressEffectSkeleRefList;
      } else if (dressData.m_dressType == DressData.DRESS_TYPE.Body) {
        targetDressEffectSkeleRefList = m_bodyDressEffectSkeleRefList;
      }

      if (dressData.HaveEffect) { 
        if (targetDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
          ReturnEffect(targetDressEffectSkeleRefList[skeletonAnimation]);
          targetDressEffectSkeleRefList.Remove(skeletonAnimation);
        }

        Spine.Unity.BoneFollower boneObjFollower = GetEffect(dressData, skeletonAnimation.transform);

        boneObjFollower.SkeletonRenderer = skeletonAnimation;
        boneObjFollower.SetBone(dressData.m_dressEffectList.m_boneName, dressData.m_dressEffectList.m_zPosOffset);
        targetDressEffectSkeleRefList.Add(skeletonAnimation, boneObjFollower);

      } else {
        if (targetDressEffectSkeleRefList.ContainsKey(skeletonAnimation)) {
          ReturnEffect(targetDressEffectSkeleRefList[skeletonAnimation]);
          targetDressEffectSkeleRefList.Remove(skeletonAnimation);
        }
      }
    }
    #endregion
  }

  /// <summary>
  /// Returns the stored value, which is null for a slot that has not been equipped yet.
  /// </summary>
  public Dress GetEquipDress(DressData.DRESS_TYPE type) {
    return this.m_equipDress[type];
  }

  /// <summary>
  /// Compares by reference, so only the exact Dress object held in m_equipDress counts as equipped.
  /// </summary>
  public bool IsEquip(Dress dress) {
    if (dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Head)
      return m_equipDress[DressData.DRESS_TYPE.Head] == dress;
    else if (dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Body)
      return m_equipDress[DressData.DRESS_TYPE.Body] == dress;
    else
      return false;
  }

  /// <summary>
  /// The warning fires only for types other than Head and Body, since InitEquipList has already
  /// added both keys.
  /// </summary>
  private void EquipDress(Dress dress) {
    if (this.m_equipDress.ContainsKey(dress.m_dressData.m_dressType)) {
      this.m_equipDress[dress.m_dressData.m_dressType] = dress;
    } else {
      Debug.LogWarning("Invalid type dress!");
    }
  }
  #endregion

  /// <summary>
  /// Shows the body reward popup and then the head reward popup, each time polling one frame at a
  /// time until its close callback sets next. Set 2 is granted and equipped only after both popups
  /// have closed, with body before head.
  /// </summary>
  public IEnumerator GiveRedDressAndHeadGear() 
  {
    bool next = false;
    ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(2, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { next = true;}, StageManagerUI.POP_STYLE.Stack);
    while (!next)
      yield return null;
    next = false;
    ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(2, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, () => { next = true;}, StageManagerUI.POP_STYLE.Stack);
    while (!next)
      yield return null;
    next = false;
    Dress newDress = ManagerBase<AvatarManager>.Instance.GetNewDress(2, DressData.DRESS_TYPE.Body);
    ManagerBase<AvatarManager>.Instance.ChangeDress(newDress);
    Dress newHat = ManagerBase<AvatarManager>.Instance.GetNewDress(2, DressData.DRESS_TYPE.Head);
    ManagerBase<AvatarManager>.Instance.ChangeDress(newHat);
  }

  #region quest hooks
  public void GADC() {
    
  }
  #endregion

  #region save load methods
  public void LoadDefaultData() {
  }

  /// <summary>
  /// Writes every dress, owned or not, with its level stored as m_stackCount, followed by the head
  /// and body equip ids.
  /// </summary>
  public string GetSaveGameData() {
    AvatarManagerSaveData saveData = new AvatarManagerSaveData();

    for (int i = 0; i < this.m_allHeadDress.Count; i++) {
      DressSaveData data = new DressSaveData();
      data.m_id = this.m_allHeadDress[i].m_dressData.m_id;
      data.m_owned = this.m_allHeadDress[i].m_owned;
      data.m_stackCount = this.m_allHeadDress[i].m_level;

      saveData.m_allHeadDress.Add(data);
    }

    for (int i = 0; i < this.m_allBodyDress.Count; i++) {
      DressSaveData data = new DressSaveData();
      data.m_id = this.m_allBodyDress[i].m_dressData.m_id;
      data.m_owned = this.m_allBodyDress[i].m_owned;
      data.m_stackCount = this.m_allBodyDress[i].m_level;

      saveData.m_allBodyDress.Add(data);
    }

    DressData equipHeadDressData = this.m_equipDress[DressData.DRESS_TYPE.Head].m_dressData;
    DressData equipBodyDressData = this.m_equipDress[DressData.DRESS_TYPE.Body].m_dressData;

    saveData.m_equipDress.Add(new EquipDressSaveData(equipHeadDressData.m_id, DressData.DRESS_TYPE.Head));
    saveData.m_equipDress.Add(new EquipDressSaveData(equipBodyDressData.m_id, DressData.DRESS_TYPE.Body));

    return JsonConvert.SerializeObject(saveData);
  }

  /// <summary>
  /// Migrates the parsed data first, then copies owned flags and levels by id. A dress missing from
  /// the save is marked unowned but keeps its level. Saves up to version 20 also go through the
  /// quest check. Equips are restored through GetDress, so an id that no longer exists leaves that
  /// slot null and logs a warning.
  /// </summary>
  public void LoadSaveGameData(int versionNumber, string dataString) {
    AvatarManagerSaveData loadData = JsonConvert.DeserializeObject<AvatarManagerSaveData>(dataString);

    this.ResolveSaveFileChange(versionNumber, loadData);

    for (int i = 0; i < this.m_allHeadDress.Count; i++) {
      bool found = false;

      for (int j = 0; j < loadData.m_allHeadDress.Count; j++) {
        if (this.m_allHeadDress[i].m_dressData.m_id == loadData.m_allHeadDress[j].m_id) {
          this.m_allHeadDress[i].m_owned = loadData.m_allHeadDress[j].m_owned;
          this.m_allHeadDress[i].m_level = loadData.m_allHeadDress[j].m_stackCount;

          found = true;

          break;
        }
      }

      if (!found) {
        this.m_allHeadDress[i].m_owned = false;
      }
    }

    for (int i = 0; i < this.m_allBodyDress.Count; i++) {
      bool found = false;

      for (int j = 0; j < loadData.m_allBodyDress.Count; j++) {
        if (this.m_allBodyDress[i].m_dressData.m_id == loadData.m_allBodyDress[j].m_id) {
          this.m_allBodyDress[i].m_owned = loadData.m_allBodyDress[j].m_owned;
          this.m_allBodyDress[i].m_level = loadData.m_allBodyDress[j].m_stackCount;

          found = true;
          break;
        }
      }

      if (!found) {
        this.m_allBodyDress[i].m_owned = false;
      }
    }

    if (versionNumber <= 20) {
      this.CheckQuestMissionEntry(loadData);
    }

    for (int i = 0; i < loadData.m_equipDress.Count; i++) {
      DressData.DRESS_TYPE type = loadData.m_equipDress[i].m_type;
      m_equipDress[type] = GetDress(loadData.m_equipDress[i].m_id, type);
    }
  }

  /// <summary>
  /// Up to version 16, set 1 is added as owned and equipped, and m_currDress is cleared. The
  /// else-if means a version 16 save skips the version 17 rule, in which owning body id 2 also
  /// marks head id 2 as owned. Up to version 18, every owned entry's stack count becomes 1, so a
  /// version 16 save also ends with set 1 at stack count 1.
  /// </summary>
  private void ResolveSaveFileChange(int saveVersion, AvatarManagerSaveData loadData) {
    //If the save is below this version, it means that the player is on old save system and need to migrate to new one
    if (saveVersion <= 16) {
      DressSaveData headData = new DressSaveData(1, true);
      DressSaveData bodyData = new DressSaveData(1, true);

      loadData.m_allHeadDress.Add(headData);
      loadData.m_allBodyDress.Add(bodyData);

      loadData.m_equipDress.Add(new EquipDressSaveData(1, DressData.DRESS_TYPE.Head));
      loadData.m_equipDress.Add(new EquipDressSaveData(1, DressData.DRESS_TYPE.Body));

      loadData.m_currDress = null;
    } else if (saveVersion <= 17) {
      //Version 17
      bool hatHawa2Owned = false;
      for (int i = 0; i < loadData.m_allBodyDress.Count; i++) {
        if (loadData.m_allBodyDress[i].m_id == 2) {
          hatHawa2Owned = loadData.m_allBodyDress[i].m_owned;
          break;
        }
      }

      if (hatHawa2Owned) {
        for (int i = 0; i < loadData.m_allHeadDress.Count; i++) {
          if (loadData.m_allHeadDress[i].m_id == 2) {
            loadData.m_allHeadDress[i].m_owned = true;
            break;
          }
        }
      }
    }

    //For all dress owned, set stack count to 1
    if (saveVersion <= 18) {
      for (int i = 0; i < loadData.m_allHeadDress.Count; i++) {
        if (loadData.m_allHeadDress[i].m_owned) {
          loadData.m_allHeadDress[i].m_stackCount = 1;
        }
      }

      for (int i = 0; i < loadData.m_allBodyDress.Count; i++) {
        if (loadData.m_allBodyDress[i].m_owned) {
          loadData.m_allBodyDress[i].m_stackCount = 1;
        }
      }
    }
  }

  /// <summary>
  /// Reads progress from the player save through SaveSystem. Above 91, it marks head and body id 2
  /// as owned at level 1 on the live lists, leaving them unchanged if they are already owned.
  /// </summary>
  private void CheckQuestMissionEntry(AvatarManagerSaveData loadData) {
    Debug.Log("[AVATAR_MANAGER] Handling existing player for quest feature...");

    //Check the player save data, if they have progress > 91
    //Force set the Hawa Two to be owned
    PlayerManagerSaveData playerSaveData = SaveSystem.GetPlayerSaveData();

    int progress = playerSaveData.m_progress;

    if (progress > 91) {
      for (int i = 0; i < this.m_allHeadDress.Count; i++) {
        if (this.m_allHeadDress[i].m_dressData.m_id == 2 && !this.m_allHeadDress[i].m_owned) {
          this.m_allHeadDress[i].m_owned = true;
          this.m_allHeadDress[i].m_level = 1;
        }
      }

      for (int i = 0; i < this.m_allBodyDress.Count; i++) {
        if (this.m_allBodyDress[i].m_dressData.m_id == 2 && !this.m_allBodyDress[i].m_owned) {
          this.m_allBodyDress[i].m_owned = true;
          this.m_allBodyDress[i].m_level = 1;
        }
      }
    }
  }

  /// <summary>
  /// Deserializes without running ResolveSaveFileChange, so the result is the data exactly as
  /// stored for that version.
  /// </summary>
  public static AvatarManagerSaveData ParseSaveData(int versionNumber, string dataString) {
    AvatarManagerSaveData data = JsonConvert.DeserializeObject<AvatarManagerSaveData>(dataString);
    return data;
  }
  #endregion
}

/// <summary>
/// Runtime state for one dress entry, shared between the all and owned lists of AvatarManager.
/// </summary>
public class Dress {

  public DressData m_dressData;
  public bool m_owned;
  /// <summary>
  /// An anti-cheat obscured integer; it is cast to int for arithmetic in ActivateStats.
  /// </summary>
  public ObscuredInt m_level;

  /// <summary>
  /// Amounts currently applied to global stats, kept in parallel with m_statList so DeactivateStats
  /// can subtract exactly what was added.
  /// </summary>
  public List<Stat> m_currStatList;

  public bool m_upgradable;
  public bool m_isNew;

  /// <summary>
  /// True once stats have been applied; it decides whether ActivateStats first subtracts the old
  /// amounts.
  /// </summary>
  private bool m_isInit;

  public Dress() {}

  /// <summary>
  /// Lazily creates the applied-amount list with zeros. If stats are already applied, it subtracts
  /// them. For each stat whose unlock level has been reached, it applies level times the base
  /// amount; level 3 with base 5 adds 15. m_unlockLevel must have at least as many entries as
  /// m_statList.
  /// </summary>
  public void ActivateStats() {
    if (m_currStatList == null) {
      m_currStatList = new List<Stat>();
      for (int i = 0; i < m_dressData.m_statList.Length; i++) {
        m_currStatList.Add(new Stat(m_dressData.m_statList[i].type, 0));
      }
    }

    //If call this method twice, it means that the stats are given twice
    //Deactivate the stats and reinitialize the stats
    if (m_isInit)
      DeactivateStats();

    for (int i = 0; i < m_currStatList.Count; i++) {
      if (m_level < m_dressData.m_unlockLevel[i]) {
        continue;
      }

      // UpdateStats receives a change, not a total; DeactivateStats undoes it by passing the
      // negated stored amount.
      int amount = ((int) m_level * m_dressData.m_statList[i].amount);

      m_currStatList[i].amount = amount;
      ManagerBase<GlobalStatsManager>.Instance.UpdateStats(m_currStatList[i].type, amount);
    }

    ManagerBase<CreatureManager>.Instance.m_recalculateAutoCreatureStats = true;
    m_isInit = true;
  }

  /// <summary>
  /// Clearing the flag skips the subtraction, so the current level's amounts are added as if for
  /// the first time.
  /// </summary>
  public void PrestigeReset() {
    this.m_isInit = false;
    ActivateStats();
  }

  private void DeactivateStats() {
    for (int i = 0; i < m_currStatList.Count; i++) {
      ManagerBase<GlobalStatsManager>.Instance.UpdateStats(m_currStatList[i].type, -m_currStatList[i].amount);
    }
  }

  /// <summary>
  /// The three icon properties index stats 0, 1 and 2, so a dress with fewer stats throws when the
  /// missing one is read.
  /// </summary>
  public string StatIcon1SpriteName {
    get {return Stat.GetIconType(this.m_dressData.m_statList[0].type);}
  }
  public string StatIcon2SpriteName {
    get {return Stat.GetIconType(this.m_dressData.m_statList[1].type);}
  }
  public string StatIcon3SpriteName {
    get {return Stat.GetIconType(this.m_dressData.m_statList[2].type);}
  }

  /// <summary>
  /// Shows the base amount from settings, not the level-scaled one; an amount of 5 reads "+5%".
  /// </summary>
  public string GetBaseStat1AmountFormat {
    get {return string.Format("+{0}%", m_dressData.m_statList[0].amount);}
  }

  public string GetBaseStat2AmountFormat {
    get {return string.Format("+{0}%", m_dressData.m_statList[1].amount);}
  }

  public string GetBaseStat3AmountFormat {
    get {return string.Format("+{0}%", m_dressData.m_statList[2].amount);}
  }

  /// <summary>
  /// Level 10 or above counts as maxed, which stops CheckForUpgradeableDress from marking the dress
  /// upgradable.
  /// </summary>
  public bool IsMaxLevel {
    get {return m_level >= 10;}
  }
}
