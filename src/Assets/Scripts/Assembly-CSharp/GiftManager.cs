/*
 * Fetches, holds and redeems gifts the server offers the player, in two kinds: global gifts and
 * user gifts tied to the logged-in account. On start, one coroutine per kind checks for a
 * connection, waits for server time sync (global) or login (user), calls a cloud function,
 * decrypts the list and appends gifts not already held, then raises OnLoadGlobalGift or
 * OnLoadUserGift. Claiming shows a request blocker and asks the server to accept the claim. Only
 * after that does ClaimGift grant the rewards locally, remove the gift and save. The known global
 * gift ids and the last global check time are persisted through the save system and sent back with
 * the next global request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class GiftManager : ManagerBase<GiftManager>, ISaveGameDataHandler
{
    /// <summary>
    /// The two load events fire after the request finishes, even when it failed, but not when the
    /// coroutine exits early for lack of a connection, time sync or login.
    /// </summary>
    public static System.Action OnLoadUserGift;

    public static System.Action OnLoadGlobalGift;

    public static System.Action<GiftData> OnClaimUserGift;

    public static System.Action<GiftData> OnClaimGlobalGift;

    public GiftSettings m_giftSetting;

    /// <summary>
    /// Restored by LoadSaveGameData, written by GetSaveGameData and reset to false by
    /// LoadDefaultData.
    /// </summary>
    public ObscuredBool m_preRegisterClaim = false; 

    public List<GiftData> m_globalGiftDataList = new List<GiftData>();
    
    public List<GiftData> m_userGiftDataList = new List<GiftData>();

    /// <summary>
    /// Ids of global gifts that have been added and not yet claimed. They are saved with the game,
    /// restored on load and sent as globalGiftArrayId on each global request.
    /// </summary>
    private List<string> m_globalGiftId = new List<string>();

    /// <summary>
    /// Stays MinValue until the first successful global load. It is sent as a culture-formatted
    /// string in lastDateChecked and replaced by server UTC time after each success.
    /// </summary>
    private System.DateTime m_lastGlobalGiftCheckTime = System.DateTime.MinValue;

    /// <summary>
    /// Both flags stay false when a load coroutine exits early (offline, no time sync, not logged
    /// in), because StartManager is the only place that starts a load.
    /// </summary>
    private bool m_loadedGlobalGifts = false;
    
    private bool m_loadedUserGifts = false;

    #region Properties

    public bool LoadedGlobalGift { get { return m_loadedGlobalGifts; } }
    
    public bool LoadedUserGift { get { return m_loadedUserGifts; } }

    public bool IsPreRegisterReady 
    { 
        get 
        {
            // Ready once the player has prestiged at least once or has reached the stage
            // requirement in the formula settings.
            return (PlayerManager.Instance.m_prestigeLevel > 0 || PlayerManager.Instance.Stage >= FormulaSettings.Instance.m_gameVars.m_preRegisterStageRequirement);
        }
    }  

    public bool GiftAvailable
    {
        get
        {
            return m_userGiftDataList.Count > 0 || m_globalGiftDataList.Count > 0;
        }
    }

    public bool IsUserGiftAvailable { get { return m_userGiftDataList.Count > 0; }  }
    public bool IsGlobalGiftAvailable { get {return m_globalGiftDataList.Count > 0; } }

    #endregion
    #region Unity Method

    protected override void InitManager()
    {
        // Registering under GIFT_SAVE is how the save system reaches GetSaveGameData,
        // LoadSaveGameData and LoadDefaultData on this manager.
        SaveSystem.RegisterSaveKey("GIFT_SAVE", this);
    }

    /// <summary>
    /// Both loads run as independent coroutines, so either may finish first.
    /// </summary>
    protected override void StartManager()
    {
        LoadGlobalGifts();
        LoadUserGifts();
    }

    #endregion
    #region Public Method

    /// <summary>
    /// Linear scan that returns the first settings entry with the given type, or null when none
    /// matches; the return type is nullable so that miss can be reported.
    /// </summary>
    public GiftSettings.Data? GetGiftSettingData(GiftData.GIFT_TYPE type)
    {
        for(int i = 0; i < m_giftSetting.m_setting.Length; i++)
        {
            if(m_giftSetting.m_setting[i].m_giftType == type)
            {
                return m_giftSetting.m_setting[i];
            }
        }

        return null;
    }
    
    #endregion
    #region Event Handler

    private void LoadGlobalGifts()
    {
        if(m_loadedGlobalGifts)
        {
            return;
        }

        StartCoroutine(LoadGlobalGiftAsync());
    }

    public void ClaimGlobalGift(GiftData giftData)
    {
        // The blocker is shown before the coroutine starts, and every exit path of
        // ClaimGlobalGiftAsync hides it again.
        StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
        StartCoroutine(ClaimGlobalGiftAsync(giftData));
    }

    private void LoadUserGifts()
    {
        if(m_loadedUserGifts)
        {
            return;
        }

        StartCoroutine(LoadUserGiftAsync());
    }

    public void ClaimUserGift(GiftData giftData)
    {
        StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
        StartCoroutine(ClaimUserGiftAsync(giftData));
    }

    /// <summary>
    /// Deduplicates by id and forces m_isGlobalGift true so that RemoveGift later picks the global
    /// list. The id is also recorded for saving if it is not already present, for example when it
    /// was restored from a save.
    /// </summary>
    private void AddNewGlobalGift(GiftData data)
    {
        for(int i = 0; i < m_globalGiftDataList.Count; i++)
        {
            if(m_globalGiftDataList[i].m_id == data.m_id)
            {
                return;
            }
        }

        data.m_isGlobalGift = true;
        m_globalGiftDataList.Add(data);

        if (!m_globalGiftId.Contains(data.m_id)) 
        {
            Debug.Log("Added new Gift: " + data.m_id);
            m_globalGiftId.Add(data.m_id); 
        }
    }

    /// <summary>
    /// Same id check as for global gifts, but forces m_isGlobalGift false and records no id, so
    /// user gifts are not persisted.
    /// </summary>
    private void AddNewUserGift(GiftData data)
    {
        for(int i = 0; i < m_userGiftDataList.Count; i++)
        {
            if(m_userGiftDataList[i].m_id == data.m_id)
            {
                return;
            }
        }

        data.m_isGlobalGift = false;
        m_userGiftDataList.Add(data);
    }

    /// <summary>
    /// Picks the list by m_isGlobalGift. GiftData does not override Equals, so Contains and Remove
    /// compare references and need the very instance that was added.
    /// </summary>
    private void RemoveGift(GiftData data)
    {
        if (data.m_isGlobalGift)
        {
            if (m_globalGiftDataList.Contains(data))
            {
                m_globalGiftDataList.Remove(data);
            }   

            if (m_globalGiftId.Contains(data.m_id))
            {
                m_globalGiftId.Remove(data.m_id);
            }
        }
        else
        {
            if (m_userGiftDataList.Contains(data))
            {
                m_userGiftDataList.Remove(data);
            }   
        }
    }

    /// <summary>
    /// Prefers the most recently added global gift, otherwise the newest user gift. Last() throws
    /// InvalidOperationException when both lists are empty, so check GiftAvailable first.
    /// </summary>
    public GiftData GetGift()
    {
        if(m_globalGiftDataList.Count > 0)
        {
            return m_globalGiftDataList.Last();
        }

        return m_userGiftDataList.Last();
    }

    /// <summary>
    /// Parses the payload, sorts each item into a chest order, a gem total, a lightseed total or
    /// guild materials, applies them all at once and shows one combined popup. Within one payload a
    /// repeated gem, lightstone, staff or lightseed type keeps only its last amount, because those
    /// cases assign, while each repeated material entry is added again.
    /// </summary>
    public void ClaimGift(GiftData gift)
    {
        GiftItemData[] data = ConvertStringToGiftItemData(gift.m_giftData);
        ChestShopItem chestShopItem = new ChestShopItem();

        //Set to 0 first to prevent chest popping up
        chestShopItem.m_orbQuantity = 0;
        chestShopItem.m_staffQuantity = 0;

        int lightSeedAmount = 0;
        int gemAmount = 0;

        List<GuildPurchasedMaterial> materialList = new List<GuildPurchasedMaterial>();

        for(int i = 0; i < data.Length; i++)
        {
            int amount = data[i].m_amount;
            switch (data[i].m_type) 
            {
                case GiftData.GIFT_TYPE.Gem: gemAmount = amount; break;
                case GiftData.GIFT_TYPE.Lightstone: chestShopItem.m_orbQuantity = amount; break;
                case GiftData.GIFT_TYPE.Staff: chestShopItem.m_staffQuantity = amount; break;
                case GiftData.GIFT_TYPE.Lightseed: lightSeedAmount = amount; break;

                // Materials map to guild material ids 1–12, grouped by material with common, rare
                // and epic in turn. Example: RareCotton gives id 5 and EpicFlower gives id 12.
                case GiftData.GIFT_TYPE.CommonAmanita : AddMaterial(1, amount, ref materialList); break;
                case GiftData.GIFT_TYPE.RareAmanita : AddMaterial(2, amount, ref materialList); break;
                case GiftData.GIFT_TYPE.EpicAmanita : AddMaterial(3, amount, ref materialList); break;

                case GiftData.GIFT_TYPE.CommonCotton : AddMaterial(4, amount, ref materialList); break;
                case GiftData.GIFT_TYPE.RareCotton : AddMaterial(5, amount, ref materialList); break;
                case GiftData.GIFT_TYPE.EpicCotton : AddMaterial(6, amount, ref materialList); break;

                case GiftData.GIFT_TYPE.CommonFeather : AddMaterial(7, amount, ref materialList); break;
                case GiftData.GIFT_TYPE.RareFeather : AddMaterial(8, amount, ref materialList); break;
                case GiftData.GIFT_TYPE.EpicFeather : AddMaterial(9, amount, ref materialList); break;

                case GiftData.GIFT_TYPE.CommonFlower : AddMaterial(10, amount, ref materialList); break;
                case GiftData.GIFT_TYPE.RareFlower : AddMaterial(11, amount, ref materialList); break;
                case GiftData.GIFT_TYPE.EpicFlower : AddMaterial(12, amount, ref materialList); break;
            } 
        }

        // PurchaseChest is called even when both quantities are still 0, and its result goes into
        // the mail popup.
        ChestPurchaseResult result = ChestManager.Instance.PurchaseChest(chestShopItem);
        GuildManager.Instance.AddLightSeed(lightSeedAmount, true);
        PlayerManager.Instance.AddGems(gemAmount, true);

        StageManagerUI.Instance.DisplayMailDiscoverPopUp(result, materialList.ToArray(), lightSeedAmount, gemAmount, StageManagerUI.POP_STYLE.Stack, null);

        // Runs only after every reward has been applied, so the save it triggers holds both the
        // rewards and the removed gift.
        ConfirmClaim(gift);

        // Once both lists are empty the mail reminder in the pause menu is switched off.
        if (!GiftAvailable)
        {
            StageManagerUI.Instance.m_pauseMenuUIPopUp.DeactivateMailReminder();
        }
    }

    /// <summary>
    /// Grants the material to the guild right away and records it, with its looked-up material
    /// data, for the popup.
    /// </summary>
    void AddMaterial(int id, int amount, ref List<GuildPurchasedMaterial> materialList)
    {
        GuildManager.Instance.AddMaterial(id, amount);

        materialList.Add(new GuildPurchasedMaterial()
        {
            m_data = MaterialDataSettings.Instance.GetMaterialById(id),
            m_amount = amount
        });
    }

    /// <summary>
    /// Saves only when global gifts have loaded and at least one is still pending.
    /// </summary>
    public void SaveGiftInformation()
    {
        if(LoadedGlobalGift && m_globalGiftDataList.Count > 0)
        {
            Debug.Log("SaveGiftInformation called!");
            SaveSystem.SaveGame(bBackgroundSave: false);
        }
    }
    #endregion
    #region Event Handler

    private IEnumerator LoadGlobalGiftAsync()
    {
        if (!NetworkUtils.IsConnectionReachable())
        {
            Debug.LogWarning("[GIFT_MANAGER] Internet connection fail. Will not load events");
            yield break;
        }

        // Waits up to 10 seconds for server time sync, because the check time stored after success
        // is taken from ServerUtcTime.
        Timeout serverTimeSyncTimeOut = TimeoutHelper.CreateTimeout(10f);

        while (!serverTimeSyncTimeOut.HasReached)
        {
            if (TimeManager.Instance.IsServerTimeSync)
            {
                break;
            }

            yield return null;
        }

        if (!TimeManager.Instance.IsServerTimeSync)
        {
            Debug.LogWarning("[GIFT_MANAGER] Fail to sync with the server time. Will not load events");
            yield break;
        }

        //Only need to load global gift if connection is reachable
        Dictionary<string, object> requestParams = new Dictionary<string, object>();

        requestParams.Add("gameMinVersion", 87);
        // DateTime.ToString uses the current culture's format, so the text sent depends on the
        // device locale.
        requestParams.Add("lastDateChecked", m_lastGlobalGiftCheckTime.ToString());
        requestParams.Add("globalGiftArrayId", m_globalGiftId);

        // Parameters are encrypted with SecureUtils before the call, and the string reply is
        // decrypted below.
        var requestTask = Parse.ParseCloud.CallFunctionAsync<string>("getGlobalGifts", SecureUtils.EncryptCloudCodeParams(requestParams));

        Timeout timeout = TimeoutHelper.CreateTimeout(10f);

        while (!requestTask.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        if (ParseUtils.CheckTaskSuccess("LoadGlobalGiftAsync", requestTask, timeout))
        {
            List<JsonObject> DEBUG__rawResponse = SecureUtils.DecryptParseObjectList(requestTask.Result);

            for (int i = 0; i < DEBUG__rawResponse.Count; i++)
            {
                AddNewGlobalGift(new GiftData(DEBUG__rawResponse[i], true));
            }   

            // Advanced only on success, so a failed request repeats the same lastDateChecked next
            // time.
            m_lastGlobalGiftCheckTime = TimeManager.Instance.ServerUtcTime;
        }

        // Set even when the request failed or timed out.
        m_loadedGlobalGifts = true;

        if (OnLoadGlobalGift != null)
        {
            OnLoadGlobalGift();
        }
    }

    private IEnumerator ClaimGlobalGiftAsync(GiftData giftData)
    {
        if (!NetworkUtils.IsConnectionReachable())
        { 
            Debug.LogWarning("[GIFT_MANAGER] Internet connection fail. Cannot claim global gift");
            StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
            StageManagerUI.Instance.DisplayNoInternetPopUp(StageManagerUI.POP_STYLE.Stack);
            yield break;
        }

        // Waits up to 10 seconds for a cloud login, since the claim is made for the current user.
        Timeout isUserLogInTimeOut = TimeoutHelper.CreateTimeout(10f);
        while (!isUserLogInTimeOut.HasReached)
        {
            if (CloudSaveManager.Instance.IsUserLoggedIn)
            {
                break;
            }
            yield return null;
        }

        if (!CloudSaveManager.Instance.IsUserLoggedIn)
        {
            Debug.LogWarning("[GIFT_MANAGER] Fail to claim global gift. User is not log in!");
            StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
            yield break;
        }

        Dictionary<string, object> requestParams = new Dictionary<string, object>();

        requestParams.Add("giftId", giftData.m_id);

        var requestTask = Parse.ParseCloud.CallFunctionAsync<bool>("claimGlobalGift", SecureUtils.EncryptCloudCodeParams(requestParams));

        Timeout timeout = TimeoutHelper.CreateTimeout(10f);

        while (!requestTask.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        // Hidden before the result is checked, so the blocker also clears on failure or timeout.
        StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);

        // Rewards are granted only after the server accepts the claim. On failure the gift stays
        // in its list and can be claimed again.
        if (ParseUtils.CheckTaskSuccess("ClaimGlobalGiftAsync", requestTask, timeout))
        {
            ClaimGift(giftData);

            if (OnClaimGlobalGift != null)
            {
                OnClaimGlobalGift(giftData);
            }
        }
    }

    /// <summary>
    /// Same early-exit pattern as the global load, but it waits for login instead of time sync and
    /// sends the user id as userPtr.
    /// </summary>
    private IEnumerator LoadUserGiftAsync()
    {
        if (!NetworkUtils.IsConnectionReachable())
        {
            Debug.LogWarning("[GIFT_MANAGER] Internet connection fail. Will not load events");
            yield break;
        }

        Timeout isUserLogInTimeOut = TimeoutHelper.CreateTimeout(10f);
        while (!isUserLogInTimeOut.HasReached)
        {
            if (CloudSaveManager.Instance.IsUserLoggedIn)
            {
                break;
            }
            yield return null;
        }

        if (!CloudSaveManager.Instance.IsUserLoggedIn)
        {
            Debug.LogWarning("[GIFT_MANAGER] Fail to get user gift. User is not log in!");
            yield break;
        }

        Dictionary<string, object> requestParams = new Dictionary<string, object>();

        requestParams.Add("gameMinVersion", 87);
        requestParams.Add("userPtr", CloudSaveManager.Instance.UserId);

        var requestTask = Parse.ParseCloud.CallFunctionAsync<string>("getUserGifts", SecureUtils.EncryptCloudCodeParams(requestParams));

        Timeout timeout = TimeoutHelper.CreateTimeout(10f);

        while (!requestTask.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        if (ParseUtils.CheckTaskSuccess("LoadUserGiftAsync", requestTask, timeout))
        {
            List<JsonObject> DEBUG__rawResponse = SecureUtils.DecryptParseObjectList(requestTask.Result);

            for (int i = 0; i < DEBUG__rawResponse.Count; i++)
            {
                // The false argument marks these gifts as user gifts, and AddNewUserGift enforces
                // it as well.
                AddNewUserGift(new GiftData(DEBUG__rawResponse[i], false));
            }   
        }

        m_loadedUserGifts = true;

        if (OnLoadUserGift != null)
        {
            OnLoadUserGift();
        }
    }

    /// <summary>
    /// Mirrors ClaimGlobalGiftAsync using the claimUserGift function and raises OnClaimUserGift on
    /// success.
    /// </summary>
    private IEnumerator ClaimUserGiftAsync(GiftData giftData)
    {
        if (!NetworkUtils.IsConnectionReachable())
        {
            Debug.LogWarning("[GIFT_MANAGER] Internet connection fail. Cannot claim user gift");
            StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
            StageManagerUI.Instance.DisplayNoInternetPopUp(StageManagerUI.POP_STYLE.Stack);
            yield break;
        }

        Timeout isUserLogInTimeOut = TimeoutHelper.CreateTimeout(10f);
        while (!isUserLogInTimeOut.HasReached)
        {
            if (CloudSaveManager.Instance.IsUserLoggedIn)
            {
                break;
            }
            yield return null;
        }

        if (!CloudSaveManager.Instance.IsUserLoggedIn)
        {
            Debug.LogWarning("[GIFT_MANAGER] Fail to claim user gift. User is not log in!");
            StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
            yield break;
        }

        Dictionary<string, object> requestParams = new Dictionary<string, object>();

        requestParams.Add("giftId", giftData.m_id);

        var requestTask = Parse.ParseCloud.CallFunctionAsync<bool>("claimUserGift", SecureUtils.EncryptCloudCodeParams(requestParams));

        Timeout timeout = TimeoutHelper.CreateTimeout(10f);

        while (!requestTask.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);

        if (ParseUtils.CheckTaskSuccess("ClaimUserGiftAsync", requestTask, timeout))
        {
            ClaimGift(giftData);
            
            if (OnClaimUserGift != null)
            {
                OnClaimUserGift(giftData);
            }
        }
    }

    #endregion
    #region Private Methods

    public void RetrieveGift()
    {
        if(m_globalGiftDataList.Count == 0)
        {
            return;
        }

        GiftData data = m_globalGiftDataList[0];
    }

    /// <summary>
    /// Json.NET matches the public field names. Example: [{"m_type":1,"m_amount":50}] gives one Gem
    /// item with amount 50. Malformed text makes Json.NET throw.
    /// </summary>
    public GiftItemData[] ConvertStringToGiftItemData(string dataString)
    {
        GiftItemData[] data = JsonConvert.DeserializeObject<GiftItemData[]>(dataString);

        return data;
    }

    /// <summary>
    /// Expects an object with m_title and m_desc fields.
    /// </summary>
    public GiftMessage ConvertStringToGiftMessage(string dataString)
    {
        GiftMessage data = JsonConvert.DeserializeObject<GiftMessage>(dataString);

        return data;
    }

    /// <summary>
    /// The gift is removed before the synchronous save, so the saved global id list no longer
    /// contains it.
    /// </summary>
    public void ConfirmClaim(GiftData giftData)
    {
        RemoveGift(giftData);
        SaveSystem.SaveGame(bBackgroundSave: false);
    }

    /// <summary>
    /// Applies a single item directly, whereas ClaimGift batches a whole payload. Gems added here
    /// also send a resource analytic and spawn currency particles at a point offset from the
    /// origin.
    /// </summary>
    private void RewardGift(GiftItemData data)
    {
        Vector3 baseUIPosition = Vector3.zero + (Vector3.back * 450);
        switch (data.m_type)
        {
            case GiftData.GIFT_TYPE.Gem:
                PlayerManager.Instance.AddGems(data.m_amount, false);
                AnalyticsManager.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.Diamond, data.m_amount, "Gift", "GiftDiamond");
                CurrencyManager.Instance.CreatePearlParticle(5, data.m_amount, baseUIPosition, StageManagerUI.Instance.m_menuUI.m_panelTransform, true);
                break;

            case GiftData.GIFT_TYPE.Dress:
                AvatarManager.Instance.GetNewDress(data.m_amount, DressData.DRESS_TYPE.Body, true);
                break;

            case GiftData.GIFT_TYPE.Pet:
                break;
        }
    }

    /// <summary>
    /// Rewards every payload item one at a time through RewardGift, then yields a single frame.
    /// </summary>
    private IEnumerator PromptGiftClaimed(GiftData data)
    {
        GiftItemData[] dataList = ConvertStringToGiftItemData(data.m_giftData);

        for(int i = 0; i < dataList.Length; i++)
        {
            //Reward Gift to the user
            RewardGift(dataList[i]);
        }

        yield return null;
    }
    #endregion
    
    #region Pre-Register

    /// <summary>
    /// Turns off autosave and tutorials while the pre-register reward popups run. It shows the body
    /// reward and then the head reward, waiting for each popup's callback, and restores both flags
    /// at the end before saving.
    /// </summary>
    private IEnumerator DisplayReward()
    {
        StageManager.Instance.m_autoSaveEnable = false;
        TutorialManager.Instance.m_disableTutorial = true;

        bool next = false;
        StageManagerUI.Instance.DisplayAvatarRewardUI(2, DressData.DRESS_TYPE.Body, AvatarRewardUI.DISPLAY_TYPE.Obtain, 
            () => { next = true; }, StageManagerUI.POP_STYLE.Stack);

        while(!next)
        {
            yield return null;
        }
        // Reset so the second popup's callback is awaited on its own, rather than being passed by
        // the first one's signal.
        next = false;

        StageManagerUI.Instance.DisplayAvatarRewardUI(2, DressData.DRESS_TYPE.Head, AvatarRewardUI.DISPLAY_TYPE.Obtain, 
            () => { next = true; }, StageManagerUI.POP_STYLE.Stack);

        while(!next)
        {
            yield return null;
        }

        next = false;
        Dress newDress = AvatarManager.Instance.GetNewDress(2, DressData.DRESS_TYPE.Body, true);
        AvatarManager.Instance.ChangeDress(newDress);
        
        Dress newHat = AvatarManager.Instance.GetNewDress(2, DressData.DRESS_TYPE.Head, true);
        AvatarManager.Instance.ChangeDress(newHat);

        while(!next)
        {
            yield return null;
        }
        
        PlayerManager.Instance.AddGems(180, false);
        StageManagerUI.Instance.DisplayGemPurchasePopUp(true, StageManagerUI.POP_STYLE.Switch, null);
        AnalyticsManager.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.Diamond, (float)180, "Gift", "PreRegister");

        StageManager.Instance.m_autoSaveEnable = true;
        TutorialManager.Instance.m_disableTutorial = false;
        
        SaveSystem.SaveGame(true);
    }

    #endregion
    #region ISaveGameDataHandler

    /// <summary>
    /// Resets only the check time and the pre-register flag; m_globalGiftId keeps whatever it
    /// holds.
    /// </summary>
    public void LoadDefaultData()
    {
        m_lastGlobalGiftCheckTime = System.DateTime.MinValue;
        m_preRegisterClaim = false;
    }

    /// <summary>
    /// Copies the pending global ids into the save object next to the check time and flag, then
    /// serialises it with Json.NET.
    /// </summary>
    public string GetSaveGameData()
    {
        GiftManagerSaveData saveData = new GiftManagerSaveData();

        saveData.m_lastGlobalGiftCheckTime = m_lastGlobalGiftCheckTime;
        saveData.m_preRegisterClaim = m_preRegisterClaim;

        for (int i = 0; i < m_globalGiftId.Count; i++) 
        {
            saveData.m_globalGiftSaveId.Add(m_globalGiftId[i]);
        }

        return JsonConvert.SerializeObject(saveData);
    }

    /// <summary>
    /// Appends the saved ids to m_globalGiftId rather than clearing it first, and versionNumber
    /// does not affect parsing.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        GiftManagerSaveData saveData = JsonConvert.DeserializeObject<GiftManagerSaveData>(dataString);

        m_lastGlobalGiftCheckTime = saveData.m_lastGlobalGiftCheckTime;
        m_preRegisterClaim = saveData.m_preRegisterClaim;

        for (int i = 0; i < saveData.m_globalGiftSaveId.Count; i++) 
        {
            m_globalGiftId.Add(saveData.m_globalGiftSaveId[i]);
        }
    }

    #endregion

    /// <summary>
    /// Static so the save data can be parsed without a GiftManager instance; nothing on the manager
    /// is changed.
    /// </summary>
    public static GiftManagerSaveData ParseSaveData(int versionNumber, string dataString)
    {
        GiftManagerSaveData saveData = JsonConvert.DeserializeObject<GiftManagerSaveData>(dataString);

        return saveData;
    }
}
