/*
 * Runs a purchasable daily gem reward that unlocks one day of gems for each cooldown period that
 * passes, up to m_maxDays periods. PurchaseDailyGem starts a main cooldown that spans all periods,
 * and its per-second callback recomputes m_availableDay. A separate claim cooldown fires when the
 * next day unlocks, so the shop reminder can be toggled. Claim pays out every unclaimed day at
 * once, then either re-arms the claim cooldown or ends the purchase after the last day.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class DailyGemManager : ManagerBase<DailyGemManager>, ISaveGameDataHandler
{
    private ObscuredInt m_claimedDay;
    /// <summary>
    /// A plain int that is never saved, because UpdateAvailableDay rebuilds it from the main
    /// cooldown.
    /// </summary>
    private int m_availableDay;
    private ObscuredBool m_isPurchased;
    public int AvailableDay { get { return m_availableDay; } }
    public int ClaimedDay { get { return m_claimedDay; } }
    public bool IsPurchased { get { return m_isPurchased; } }

    public TimerCooldown m_mainCooldown;
    public TimerCooldown m_claimCooldown;
    public Callback m_updateUI;
    public Callback m_onPurchase;

    /// <summary>
    /// Lets the pre-purchase offer show only once. It is written to the save only while a purchase
    /// is active.
    /// </summary>
    public bool m_shownDailyGemToPlayer = false;

    protected override void InitManager()
    {
        // Both cooldowns must exist before the save key is registered, because LoadSaveGameData
        // writes the restored end time into m_mainCooldown.
        m_mainCooldown = new TimerCooldown(true, true);
        m_claimCooldown = new TimerCooldown(true, true);

        SaveSystem.RegisterSaveKey("DAILY_GEM_KEY", Instance);

        m_mainCooldown.SetUpdateSecondCallback(UpdateAvailableDay);
        m_claimCooldown.SetUpdateCompleteCallback(OnCompleteClaimCooldown);

        // Resumes a restored purchase: it recomputes the available day, restarts the main cooldown
        // if time remains, and arms the claim cooldown if the current day is already claimed.
        if (m_isPurchased)
        {
            UpdateAvailableDay();

            if (!m_mainCooldown.IsComplete())
                m_mainCooldown.Start();

            SetClaimCooldown();
        }        
    }

    protected override void StartManager()
    {
        if (m_isPurchased)
            m_shownDailyGemToPlayer = true;
    }

    public void PopUpOnGameStart()
    {
        if (m_isPurchased)
        {
            if (IsReadyToClaim())
            {
                ManagerBase<StageManagerUI>.Instance.DisplayDailyGemPopUp(StageManagerUI.POP_STYLE.SwitchKeep);

                ManagerBase<StageManagerUI>.Instance.m_shopUI.ToggleReminder(ShopUI.TAB_TYPE.Gem);
            }
        }
        else
        {
            // Before a purchase, the offer button appears only from stage 20 and only while the
            // shown flag is still false.
            if (!m_shownDailyGemToPlayer && ManagerBase<PlayerManager>.Instance.Stage >= 20)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayDiamondAngelOfferButton(true, true);

                m_shownDailyGemToPlayer = true;             
            }
        }
    }

    private void SetClaimCooldown()
    {
        if (!IsReadyToClaim())
        {
            // Time until the next day unlocks, taking GetDuration as the time remaining, minus the
            // periods still locked. With m_maxDays 30, a period of 86400 s, m_availableDay 1 and
            // 2548800 s remaining, this gives 2548800 - 29 * 86400 = 43200 s.
            double completeTime = m_mainCooldown.GetDuration() - (((int)DailyGemSettings.Instance.m_maxDays - m_availableDay) * DailyGemSettings.Instance.m_cooldownDuration);

            m_claimCooldown.SetOutTime(completeTime);
            m_claimCooldown.Start();
        }
    }

    public void PurchaseDailyGem()
    {
        if (!m_isPurchased)
        {
            m_isPurchased = true;

            double outTime = DailyGemSettings.Instance.m_cooldownDuration * DailyGemSettings.Instance.m_maxDays;

            m_mainCooldown.SetOutTime(outTime);
            m_mainCooldown.Start();

            UpdateAvailableDay();

            if (m_onPurchase != null)
                m_onPurchase();

            ManagerBase<StageManagerUI>.Instance.m_shopUI.ToggleReminder(ShopUI.TAB_TYPE.Gem);

            SaveSystem.SaveGame(true);
        }
    }

    private void OnCompleteClaimCooldown()
    {
        ManagerBase<StageManagerUI>.Instance.m_shopUI.ToggleReminder(ShopUI.TAB_TYPE.Gem);
    }

    private void UpdateAvailableDay()
    {
        // Each whole period left in the cooldown is a locked day. With m_maxDays 30, a period of
        // 86400 s and 2591999 s remaining, the cast gives 29, so day 1 is available almost at
        // once.
        m_availableDay = (int)DailyGemSettings.Instance.m_maxDays - (int)(m_mainCooldown.GetDuration() / DailyGemSettings.Instance.m_cooldownDuration);

        if (m_updateUI != null)
            m_updateUI();

        // Once every day is available there is nothing left to count, so the per-second updates
        // stop.
        if (m_availableDay >= (int)DailyGemSettings.Instance.m_maxDays)
            m_mainCooldown.Stop();
    }

    private void ResetPurchase()
    {
        if (m_isPurchased)
        {
            m_isPurchased = false;
            m_claimedDay = 0;
            m_availableDay = 0;

            // The purchase callback is also fired on reset.
            if (m_onPurchase != null)
                m_onPurchase();
        }
    }

    public bool IsReadyToClaim()
    {
        return m_claimedDay < m_availableDay;
    }

    public void Claim()
    {
        // Pays for every unclaimed available day at once. With m_availableDay 4, m_claimedDay 1
        // and m_rewardAmount 50, three days give 150 gems.
        int multiDay = m_availableDay - m_claimedDay;
        int diamondAmount = (int)DailyGemSettings.Instance.m_rewardAmount * multiDay;

        ManagerBase<PlayerManager>.Instance.AddGems(diamondAmount, false);

        #region ANALYTIC
        ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.Diamond, diamondAmount, "DailyGem", "DailyGemReward");
        #endregion

        ManagerBase<AbilityManager>.Instance.SpawnDiamondAngel(diamondAmount);

        m_claimedDay = m_availableDay;

        // After the last day, ResetPurchase clears m_isPurchased so the offer can be bought again.
        // Otherwise the claim cooldown is re-armed for the next day.
        if (m_availableDay == (int)DailyGemSettings.Instance.m_maxDays)
            ResetPurchase();

        else
            SetClaimCooldown();

        ManagerBase<StageManagerUI>.Instance.m_shopUI.ToggleReminder(ShopUI.TAB_TYPE.Gem);

        SaveSystem.SaveGame(false);
    }

    public void OnAppResume()
    { }

    public void LoadDefaultData()
    {
        m_claimedDay = 0;
        m_availableDay = 0;
        m_isPurchased = false;
    }
    public string GetSaveGameData()
    {
        // An empty string is written when nothing is purchased. Newtonsoft turns it back into null
        // on load, which applies the defaults.
        if (m_isPurchased)
        {
            DailyGemManagerSaveData saveData = new DailyGemManagerSaveData();
            saveData.m_claimedDay = m_claimedDay;
            saveData.m_cdOutTime = m_mainCooldown.m_completeDateTime;
            saveData.m_shownDailyGemToPlayer = m_shownDailyGemToPlayer;

            return Newtonsoft.Json.JsonConvert.SerializeObject(saveData);
        }

        return string.Empty;
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        DailyGemManagerSaveData saveData = Newtonsoft.Json.JsonConvert.DeserializeObject<DailyGemManagerSaveData>(dataString);

        if (saveData != null)
        {
            m_claimedDay = saveData.m_claimedDay;
            m_mainCooldown.LoadOutTime(saveData.m_cdOutTime);
            m_shownDailyGemToPlayer = saveData.m_shownDailyGemToPlayer;

            m_isPurchased = true;
        }
        else
        {
            LoadDefaultData();
        }
    }
}
