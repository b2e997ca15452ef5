/*
 * Pools and spawns the clickable birds (golden, Easter and Covid types) and turns a click into a
 * reward. Timed coroutines pick an interval, wait out pauses and prestige, then pull a free bird
 * from the shared pool, growing the pool when none is free. A golden-bird click draws a weighted
 * random bonus from the basic, normal or premium tier. The tier depends on player progress,
 * tutorial state, the ad block flag and a run counter. The bonus is then granted at once or after
 * an ad prompt succeeds. A Covid click flies a particle to a UI button and ends its own spawn
 * loop. The manager registers a save key but writes and reads no data.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdManager : ManagerBase<BirdManager>, ISaveGameDataHandler
{
    public static bool m_rateMeEnable = false;

    /// <summary>
    /// Kinds of bird kept in the pool; each BirdScript carries one in m_type, which the pool lookup
    /// and the click handler match against.
    /// </summary>
    public enum BIRD_TYPE
    {
        Golden = 0,
        Easter,
        Covid
    }

    /// <summary>
    /// Rewards a golden bird can give; TOTAL sits after the real entries, so its value equals their
    /// count.
    /// </summary>
    public enum GoldenBirdBonus
    {
        GoldSmall = 0,
        GoldBig,
        GemSmall,
        GemBig,
        SkillAutoSpawn,
        SkillCritical,
        SkillExtraAutoCreature,
        SkillExtraPlayerCreature,
        SkillGold,
        SkillGoldenMonsterBoost,
        TOTAL
    }

    /// <summary>
    /// Selects which weighted array in m_settings GetRandomBirdEffect draws from; any other value
    /// falls back to the basic array.
    /// </summary>
    public enum GoldenBirdTiers
    {
        Basic = 0,
        Premium,
        Normal,
        TOTAL
    }

    /// <summary>
    /// Counts consecutive normal-tier rewards at the advanced level; once it exceeds 5 the next
    /// click is forced to a premium ad bonus, and a premium pick resets it to 0.
    /// </summary>
    int m_normalFairyCount = 0;
    /// <summary>
    /// Whether the current reward waits on an ad prompt; ActivateBird recomputes it on every golden
    /// click.
    /// </summary>
    private bool m_isAdsBonus = false;

    /// <summary>
    /// Reward granted last time; IsBonusValid compares against it to stop a bonus that forbids
    /// consecutive appearances from repeating.
    /// </summary>
    [HideInInspector]
    public GoldenBirdBonusData m_prevEffect;
    /// <summary>
    /// Reward picked for the latest golden click, set before granting or before the ad prompt, so
    /// GetBonusDataInfo, GetBonusDataTitle and SuccessfullyViewedAds all read the same pick.
    /// </summary>
    [HideInInspector]
    public GoldenBirdBonusData m_curEffect;

    public GoldenBirdSettings m_settings;

    /// <summary>
    /// Parent of every pooled bird, created in InitManager.
    /// </summary>
    [HideInInspector]
    public GameObject m_birdContainer;

    /// <summary>
    /// Last bird clicked; reward particles start from its position, so it must be set before any
    /// reward is granted.
    /// </summary>
    BirdScript m_clickedBird = null;

    /// <summary>
    /// Incremented directly in OnClickBird for golden birds, which bypasses the clamp in
    /// GoldenBirdClickCount.
    /// </summary>
    public int m_goldBirdClickCount = 0;

    /// <summary>
    /// Optional listener, told of every bird click before any reward runs.
    /// </summary>
    public Callback<BirdScript> m_onClickBird;

    /// <summary>
    /// Single pool holding birds of all types; a free bird is found by matching its type and
    /// checking IsAlive.
    /// </summary>
    List<BirdScript> m_birdList = new List<BirdScript>();

    [HideInInspector] public bool m_allowToSpawnRateMePhoenix = false;

    [Header("CovidBird Setting")]
    public CovidBirdSettings m_covidBirdSetting;
    private GameObject m_goldenBirdPrefab;
    private GameObject m_easterBirdPrefab;
    private GameObject m_covidBirdPrefab;
    /// <summary>
    /// Set by the first Covid bird click; the Covid spawn loop ends once it is true, and nothing in
    /// this class clears it.
    /// </summary>
    private bool m_isCovidBirdClicked = false;
    /// <summary>
    /// Holds the spawn loops after their timers run out, until SetPause(false) is called.
    /// </summary>
    private bool m_pauseSpawn = false;

    /// <summary>
    /// When true, advanced-level golden clicks draw from the normal tier and never prompt for an
    /// ad.
    /// </summary>
    private ObscuredBool m_blockAdsPhoenix = false;

    /// <summary>
    /// Loads the prefab from Resources on first access and caches it; a failed load leaves null, so
    /// the load is attempted again on the next access.
    /// </summary>
    public GameObject GoldenBirdPrefab
    {
        get
        {
            if (m_goldenBirdPrefab == null)
            {
                m_goldenBirdPrefab = Resources.Load("Creatures/Characters/GoldenBird") as GameObject;
            }
            return m_goldenBirdPrefab;
        }
    }

    /// <summary>
    /// Same lazy load and cache as GoldenBirdPrefab, for the Easter bird.
    /// </summary>
    public GameObject EasterBirdPrefab
    {
        get
        {
            if (m_easterBirdPrefab == null)
            {
                m_easterBirdPrefab = Resources.Load("Creatures/Characters/EasterBird") as GameObject;
            }
            return m_easterBirdPrefab;
        }
    }

    /// <summary>
    /// Same lazy load and cache as GoldenBirdPrefab, for the Covid bird.
    /// </summary>
    public GameObject CovidBirdPrefab
    {
        get
        {
            if (m_covidBirdPrefab == null)
            {
                m_covidBirdPrefab = Resources.Load("Creatures/Characters/CovidBird") as GameObject;
            }
            return m_covidBirdPrefab;
        }
    }

    /// <summary>
    /// Registers this manager under its save key, then builds the bird container at z -360. It
    /// pre-fills the pool with two golden birds so the first spawns need not instantiate.
    /// </summary>
    protected override void InitManager()
    {
        SaveSystem.RegisterSaveKey("BIRD_KEY", BirdManager.Instance);
        m_birdContainer = new GameObject("BirdContainer");
        m_birdContainer.transform.SetPositionZ(-360f);
        PopulateBirdObj();
    }

    protected override void StartManager()
    {
    }

    /// <summary>
    /// The setter clamps negative values to 0; for example, setting -3 stores 0.
    /// </summary>
    public int GoldenBirdClickCount
    {
        get
        {
            return m_goldBirdClickCount;
        }
        set
        {
            m_goldBirdClickCount = value;
            if (m_goldBirdClickCount < 0)
            {
                m_goldBirdClickCount = 0;
            }
        }
    }

    /// <summary>
    /// Starts the endless golden spawn loop; calling it twice runs two loops that spawn
    /// independently.
    /// </summary>
    public void BeginBirdRoutine()
    {
        StartCoroutine(SpawnGoldenBirdIntervalRoutine());
    }

    /// <summary>
    /// Spawns one Covid bird at once, then starts the loop that spawns more every m_birdInterval
    /// seconds until one is clicked.
    /// </summary>
    public void BeginCovidBirdRoutine()
    {
        SpawnCovidBird();
        StartCoroutine(SpawnCovidBirdIntervalRoutine());
    }

    /// <summary>
    /// Two golden birds are made up front; GetBirdObj adds more on demand.
    /// </summary>
    private void PopulateBirdObj()
    {
        for (int i = 0; i < 2; i++)
        {
            AddGoldenBird();
        }
    }

    /// <summary>
    /// Adds two more Easter birds on each call, without checking how many already exist.
    /// </summary>
    public void PopulateEasterBird()
    {
        for (int i = 0; i < 2; i++)
        {
            AddEasterBird();
        }
    }

    /// <summary>
    /// Hides the Easter birds rather than destroying them, so they stay in m_birdList and later
    /// Easter spawns can reuse them.
    /// </summary>
    public void DestroyAllEasterBird()
    {
        for (int i = 0; i < m_birdList.Count; i++)
        {
            if (m_birdList[i].m_type == BIRD_TYPE.Easter)
            {
                m_birdList[i].HideBird();
            }
        }
    }

    /// <summary>
    /// Instantiates a golden bird under the container at its local origin, initialises it and adds
    /// it to the pool; the prefab must carry a BirdScript.
    /// </summary>
    private BirdScript AddGoldenBird()
    {
        GameObject birdObj = Instantiate(GoldenBirdPrefab);
        birdObj.transform.parent = m_birdContainer.transform;
        birdObj.transform.localPosition = Vector3.zero;
        BirdScript script = birdObj.GetComponent<BirdScript>();
        script.Init();
        m_birdList.Add(script);
        return script;
    }

    /// <summary>
    /// Same steps as AddGoldenBird, using the Easter prefab.
    /// </summary>
    private BirdScript AddEasterBird()
    {
        GameObject birdObj = Instantiate(EasterBirdPrefab);
        birdObj.transform.parent = m_birdContainer.transform;
        birdObj.transform.localPosition = Vector3.zero;
        BirdScript script = birdObj.GetComponent<BirdScript>();
        script.Init();
        m_birdList.Add(script);
        return script;
    }

    /// <summary>
    /// Same steps as AddGoldenBird, using the Covid prefab.
    /// </summary>
    private BirdScript AddCovidBird()
    {
        GameObject birdObj = Instantiate(CovidBirdPrefab);
        birdObj.transform.parent = m_birdContainer.transform;
        birdObj.transform.localPosition = Vector3.zero;
        BirdScript script = birdObj.GetComponent<BirdScript>();
        script.Init();
        m_birdList.Add(script);
        return script;
    }

    /// <summary>
    /// Returns the first pooled bird of the given type that is not alive. When all are busy it logs
    /// and grows the pool by one bird of that type. Each of the three listed types therefore gets a
    /// usable bird rather than null.
    /// </summary>
    BirdScript GetBirdObj(BIRD_TYPE type)
    {
        for (int i = 0; i < m_birdList.Count; i++)
        {
            if (!m_birdList[i].IsAlive)
            {
                if (m_birdList[i].m_type == type)
                {
                    return m_birdList[i];
                }
            }
        }
        Debug.Log("No enough bird " + type + " pool!!");
        BirdScript result = null;
        if (type == BIRD_TYPE.Golden)
        {
            result = AddGoldenBird();
        }
        else if (type == BIRD_TYPE.Easter)
        {
            result = AddEasterBird();
        }
        else if (type == BIRD_TYPE.Covid)
        {
            result = AddCovidBird();
        }

        return result;
    }

    /// <summary>
    /// Follow-up spawn for the double-bird roll; it waits a random 1 to 2 seconds so the second
    /// bird does not appear together with the first.
    /// </summary>
    IEnumerator SpawnAdditionalBird()
    {
        float rand = Random.Range(1f, 2f);
        yield return new WaitForSeconds(rand);

        SpawnGoldenBird();
    }

    /// <summary>
    /// Takes a free golden bird from the pool, or a newly added one, and starts it.
    /// </summary>
    public void SpawnGoldenBird()
    {
        BirdScript script = GetBirdObj(BIRD_TYPE.Golden);
        script.SpawnBird();
    }

    /// <summary>
    /// Takes a free Easter bird from the pool, or a newly added one, and starts it.
    /// </summary>
    public void SpawnEasterBird()
    {
        BirdScript script = GetBirdObj(BIRD_TYPE.Easter);
        script.SpawnBird();
    }

    /// <summary>
    /// Takes a free Covid bird from the pool, or a newly added one, and starts it.
    /// </summary>
    public void SpawnCovidBird()
    {
        BirdScript script = GetBirdObj(BIRD_TYPE.Covid);
        script.SpawnBird();
    }

    /// <summary>
    /// Returns the origin when no bird has been clicked yet.
    /// </summary>
    public Vector3 GetClickedBirdPos()
    {
        if (m_clickedBird == null)
        {
            return Vector3.zero;
        }
        return m_clickedBird.transform.position;
    }

    /// <summary>
    /// Records the bird first so reward code can use its position, notifies the listener, then
    /// branches by type. Easter birds get no reward here, but every type counts toward the tap
    /// mission.
    /// </summary>
    public void OnClickBird(BirdScript birdScript)
    {
        m_clickedBird = birdScript;
        EventBirdClick(birdScript);
        if (birdScript.m_type == BIRD_TYPE.Golden)
        {
            m_goldBirdClickCount++;
            // Only golden clicks feed the all-time activation statistic.
            ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPheonixActivated, 1f);
            ActivateBird();
        }
        else if (birdScript.m_type == BIRD_TYPE.Covid)
        {
            ActivateCovidBird(birdScript);
        }

        ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.TapOnPhoenix, 1);
    }

    /// <summary>
    /// Spawns the click particle at the bird and flies it to where the mask button will appear. The
    /// button is shown when the flight ends.
    /// </summary>
    void ActivateCovidBird(BirdScript bird)
    {
        var particle = Instantiate(m_covidBirdSetting.m_onClickParticlePrefab, bird.transform.position, Quaternion.identity);
        particle.Play();

        Vector3[] path = new Vector3[2];
        Vector3 startPos = particle.transform.position;

        GameObject button = ManagerBase<StageManagerUI>.Instance.m_covidMaskButtonUI.gameObject;
        Vector3 buttonPos = ManagerBase<StageManagerUI>.Instance.m_rightPanel.GetNextEmergePosition(button);
        // Copying the particle's z keeps the whole path in the particle's own depth plane.
        buttonPos.z = particle.transform.position.z;

        // The control point lies halfway along x and one unit below the start, which bends the
        // path downward; for example, start (0,0) and button (4,3) give a control point of (2,-1).
        Vector3 controlPoint = startPos;
        controlPoint.x += (buttonPos.x - startPos.x) / 2f;
        controlPoint.y -= 1f;

        path[0] = controlPoint;
        path[1] = buttonPos;

        // The particle follows a CatmullRom curve from its position through the control point to
        // the button. The flight takes 2 seconds after a 1.2 second delay, with ease-in. The
        // particle is destroyed and the button shown only when the tween completes.
        particle.transform.DOPath(path, 2f, PathType.CatmullRom, PathMode.Full3D, 10).SetDelay(1.2f).SetEase(Ease.InSine).OnComplete(delegate ()
        {
            Destroy(particle.gameObject);

            ManagerBase<StageManagerUI>.Instance.DisplayCovidMaskButtonUI(true, true);
        });

        // Set right away rather than on completion, so the spawn loop stops even while the
        // particle is still flying.
        m_isCovidBirdClicked = true;

        // The event mission is optional; only when it exists is it cast and told about the click.
        EventMission eventMission;
        ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtFightCovid, out eventMission);
        if (eventMission != null)
        {
            EvtFightCovid evtFightCovid = eventMission as EvtFightCovid;
            evtFightCovid.OnClickBird();
        }
    }

    /// <summary>
    /// Compares progress, cast to int, strictly against the requirement: with a requirement of 10,
    /// progress 10 is still basic and 11 is advanced.
    /// </summary>
    public bool HaveAdvancedFairyBonus()
    {
        return (int)ManagerBase<PlayerManager>.Instance.m_progress > FormulaSettings.Instance.m_gameVars.m_fairyAdvancedUnlockProgressRequirement;
    }

    public GoldenBirdBonusData GetCurrentBonusData()
    {
        return m_curEffect;
    }

    /// <summary>
    /// Builds the description of m_curEffect without granting it, using the same amounts as
    /// GiveBirdBonusAndDisplayInfo. Cases not listed here, such as SkillGoldenMonsterBoost, format
    /// with an empty value.
    /// </summary>
    public string GetBonusDataInfo()
    {
        string value = string.Empty;
        switch (m_curEffect.bonus)
        {
            case GoldenBirdBonus.GoldSmall:
                // The multiplier is a percentage cast to int: 250 means the current level's
                // monster gold times 2.5.
                float smallGoldMulti = (int)m_settings.smallGoldMultiplier;
                BigNumber smallGold = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold() * (smallGoldMulti / 100f);
                value = CalculationSystem.ValueToString(smallGold);
                break;
            case GoldenBirdBonus.GoldBig:
                float largeGoldMulti = (int)m_settings.largeGoldMultiplier;
                BigNumber largeGold = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold() * (largeGoldMulti / 100f);
                value = CalculationSystem.ValueToString(largeGold);
                break;
            case GoldenBirdBonus.GemSmall:
                value = m_settings.smallGemAmount.ToString();
                break;
            case GoldenBirdBonus.GemBig:
                value = m_settings.largeGemAmount.ToString();
                break;
            case GoldenBirdBonus.SkillAutoSpawn:
                value = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.AutoSpawnPowerUp).GetDescriptionDynamicValueString();
                break;
            case GoldenBirdBonus.SkillCritical:
                value = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.CriticalPowerUp).GetDescriptionDynamicValueString();
                break;
            case GoldenBirdBonus.SkillExtraAutoCreature:
                value = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraAutoCreaturePowerUp).GetDescriptionDynamicValueString();
                break;
            case GoldenBirdBonus.SkillExtraPlayerCreature:
                value = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraPlayerCreaturePowerUp).GetDescriptionDynamicValueString();
                break;
            case GoldenBirdBonus.SkillGold:
                value = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.GoldPowerUp).GetDescriptionDynamicValueString();
                break;
        }
        
        string result = string.Format(m_curEffect.InfoTextFormat, value);
        return result;
    }

    public string GetBonusDataTitle()
    {
        return m_curEffect.AdTitle;
    }

    /// <summary>
    /// Ad callback: the pending reward in m_curEffect is granted only when the ad succeeded;
    /// otherwise nothing is given.
    /// </summary>
    public void SuccessfullyViewedAds(bool success)
    {
        if (success)
        {
            GiveBirdBonusAndDisplayInfo();
        }
    }

    void ActivateBird()
    {
        m_isAdsBonus = false;
        // Until the player has learned about the phoenix, a click grants the SkillAutoSpawn entry
        // of the normal tier directly. It grants nothing if that tier has no such entry.
        if(!ManagerBase<TutorialManager>.Instance.m_learnAboutPhoenix)
        {
            foreach (var bonus in m_settings.normalBonuses)
            {
                if (bonus.bonus == GoldenBirdBonus.SkillAutoSpawn)
                {
                    m_curEffect = bonus;
                    GiveBirdBonusAndDisplayInfo();
                    break;
                }
            }
            return;
        }

        // At the advanced level a premium bonus is forced after more than five normal rewards in a
        // row; otherwise a premiumChance roll decides.
        bool isAdvanced = HaveAdvancedFairyBonus();
        if (isAdvanced)
        {
            if(m_normalFairyCount > 5)
            {
                m_isAdsBonus = true;
            }
            else
            {
                m_isAdsBonus = IsAdBonus();
            }
            // Blocking overrides the roll: the normal tier is used, the ad flag is cleared and the
            // run counter is left unchanged.
            if(!m_blockAdsPhoenix)
            {
                if (m_isAdsBonus)
                {
                    m_curEffect = GetRandomBirdEffect(GoldenBirdTiers.Premium);
                    m_normalFairyCount = 0;
                }
                else
                {
                    m_curEffect = GetRandomBirdEffect(GoldenBirdTiers.Normal);
                    m_normalFairyCount++;
                }
            }
            else
            {
                m_curEffect = GetRandomBirdEffect(GoldenBirdTiers.Normal);
                m_isAdsBonus = false;
            }

        }
        else
        {
            // Below the advanced level only the basic tier is used, and m_isAdsBonus keeps the
            // false set at the top.
            m_curEffect = GetRandomBirdEffect(GoldenBirdTiers.Basic);
        }

        // An ad bonus is granted only through the prompt's callback; any other bonus is granted
        // immediately.
        if (m_isAdsBonus)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayAdsPrompt(this, SuccessfullyViewedAds, StageManagerUI.POP_STYLE.Stack);
        }
        else
        {
            GiveBirdBonusAndDisplayInfo();
        }
    }

    /// <summary>
    /// Weighted random pick from the tier's array, rerolled until IsBonusValid accepts it.
    /// </summary>
    GoldenBirdBonusData GetRandomBirdEffect(GoldenBirdTiers tier)
    {
        GoldenBirdBonusData result;
        GoldenBirdBonusData[] arr;

        int count = 0;
        int chosen = 0;
        int picked;
        bool valid = false;
        switch (tier)
        {
            case GoldenBirdTiers.Basic:
                arr = m_settings.basicBonuses;
                break;
            case GoldenBirdTiers.Premium:
                arr = m_settings.premiumBonuses;
                break;
            case GoldenBirdTiers.Normal:
                arr = m_settings.normalBonuses;
                break;
            default:
                arr = m_settings.basicBonuses;
                break;
        }

        // The sum of all weights sets the range of the roll.
        for (int i = 0; i < arr.Length; i++)
        {
            count += arr[i].weight;
        }

        while (!valid)
        {
            // The walk subtracts each weight until the roll falls inside one. For example, weights
            // 3, 5, 2 give a count of 10. A roll of 6 skips the first entry (6-3=3) and lands on
            // the second, since 3 < 5.
            picked = Random.Range(0, count);
            for(int i = 0; i < arr.Length; i++)
            {
                if (picked < arr[i].weight)
                {
                    chosen = i;
                    break;
                }
                picked -= arr[i].weight;
            }
            // A rejected pick rerolls from scratch; the loop ends only when some entry passes, so
            // each tier needs at least one entry that can be valid.
            valid = IsBonusValid(arr[chosen]);
                
        }
        result = arr[chosen];
        Debug.Log("[BIRD] -> Chosen Effect: " + result);

        return result;
    }

    /// <summary>
    /// Random.Range with ints excludes the maximum, so rand runs from 0 to 100. With premiumChance
    /// 20, the values 0 to 19 succeed, which is 20 of 101 outcomes.
    /// </summary>
    bool IsAdBonus()
    {
        int rand = Random.Range(0, 101);
        if (m_settings.premiumChance > rand)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies m_curEffect, then shows an info prompt with its formatted text, its icon and, where
    /// set, the activation timer. It needs m_clickedBird, because currency particles start at that
    /// bird's position.
    /// </summary>
    void GiveBirdBonusAndDisplayInfo()
    {
        string bonusText = string.Empty;
        TimerCooldown cooldown = null;
        tk2dSpriteData iconSprite = m_curEffect.icon;
        bool hasIconSprite = false;
        // This default matters only when hasIconSprite is set, and every case that sets it also
        // sets abilityType.
        ABILITY_TYPE abilityType = ABILITY_TYPE.AutoSpawnPowerUp;
        switch (m_curEffect.bonus)
        {
            case GoldenBirdBonus.GoldSmall:
                float multiplierSmallGold = (int)m_settings.smallGoldMultiplier;
                BigNumber smallGold = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold() * (multiplierSmallGold / 100f);
                ManagerBase<PlayerManager>.Instance.AddGold(smallGold);
                ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(smallGold, 5, m_clickedBird.transform.position.OffsetFromCamera(10f), ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
                bonusText = CalculationSystem.ValueToString(smallGold);
                break;
            case GoldenBirdBonus.GoldBig:
                float multiplierLargeGold = (int)m_settings.largeGoldMultiplier;
                BigNumber largeGold = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold() * (multiplierLargeGold / 100f);
                ManagerBase<PlayerManager>.Instance.AddGold(largeGold);
                ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(largeGold, 10, m_clickedBird.transform.position.OffsetFromCamera(10f), ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
                bonusText = CalculationSystem.ValueToString(largeGold);
                break;
            case GoldenBirdBonus.GemSmall:
                // Gem rewards also report an analytics resource source and open the menu UI after
                // launching pearl particles.
                ManagerBase<PlayerManager>.Instance.AddGems((int)m_settings.smallGemAmount);
                ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.Diamond, (int)m_settings.smallGemAmount, AnalyticsManager.Parameter.Sink.Phoenix.ToString(), AnalyticsManager.ChapterId.PhoenixDiamondReward.ToString());
                bonusText = m_settings.smallGemAmount.ToString();
                ManagerBase<CurrencyManager>.Instance.CreatePearlParticle(5, (int)m_settings.smallGemAmount, m_clickedBird.transform.position.OffsetFromCamera(10f), ManagerBase<StageManagerUI>.Instance.m_menuUI.m_panelTransform);

                ManagerBase<StageManagerUI>.Instance.DisplayMenuUI();
                break;
            case GoldenBirdBonus.GemBig:
                ManagerBase<PlayerManager>.Instance.AddGems((int)m_settings.largeGemAmount);
                ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Source, ResourceCurrency.Diamond, (int)m_settings.largeGemAmount, AnalyticsManager.Parameter.Sink.Phoenix.ToString(), AnalyticsManager.ChapterId.PhoenixDiamondReward.ToString());
                ManagerBase<CurrencyManager>.Instance.CreatePearlParticle(10, (int)m_settings.largeGemAmount, m_clickedBird.transform.position.OffsetFromCamera(10f), ManagerBase<StageManagerUI>.Instance.m_menuUI.m_panelTransform);
                bonusText = m_settings.largeGemAmount.ToString();
                ManagerBase<StageManagerUI>.Instance.DisplayMenuUI();
                break;
            case GoldenBirdBonus.SkillAutoSpawn:
                ManagerBase<AbilityManager>.Instance.ActivateMainAbility(ABILITY_TYPE.AutoSpawnPowerUp);
                bonusText = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.AutoSpawnPowerUp).GetDescriptionDynamicValueString();
                cooldown = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.AutoSpawnPowerUp).m_activationTime;
                abilityType = ABILITY_TYPE.AutoSpawnPowerUp;
                hasIconSprite = true;
                break;
            case GoldenBirdBonus.SkillCritical:
                ManagerBase<AbilityManager>.Instance.ActivateMainAbility(ABILITY_TYPE.CriticalPowerUp);
                bonusText = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.CriticalPowerUp).GetDescriptionDynamicValueString();
                cooldown = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.CriticalPowerUp).m_activationTime;
                abilityType = ABILITY_TYPE.CriticalPowerUp;
                hasIconSprite = true;
                break;
            case GoldenBirdBonus.SkillExtraAutoCreature:
                ManagerBase<AbilityManager>.Instance.ActivateMainAbility(ABILITY_TYPE.ExtraAutoCreaturePowerUp);
                bonusText = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraAutoCreaturePowerUp).GetDescriptionDynamicValueString();
                cooldown = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraAutoCreaturePowerUp).m_activationTime;
                abilityType = ABILITY_TYPE.ExtraAutoCreaturePowerUp;
                hasIconSprite = true;
                break;
            case GoldenBirdBonus.SkillExtraPlayerCreature:
                ManagerBase<AbilityManager>.Instance.ActivateMainAbility(ABILITY_TYPE.ExtraPlayerCreaturePowerUp);
                bonusText = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraPlayerCreaturePowerUp).GetDescriptionDynamicValueString();
                cooldown = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraPlayerCreaturePowerUp).m_activationTime;
                abilityType = ABILITY_TYPE.ExtraPlayerCreaturePowerUp;
                hasIconSprite = true;
                break;
            case GoldenBirdBonus.SkillGold:
                ManagerBase<AbilityManager>.Instance.ActivateMainAbility(ABILITY_TYPE.GoldPowerUp);
                bonusText = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.GoldPowerUp).GetDescriptionDynamicValueString();
                cooldown = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.GoldPowerUp).m_activationTime;
                abilityType = ABILITY_TYPE.GoldPowerUp;
                hasIconSprite = true;
                break;
            // The golden monster boost uses its own power-up, leaves bonusText empty and keeps the
            // icon from the bonus data.
            case GoldenBirdBonus.SkillGoldenMonsterBoost:
                ManagerBase<AbilityManager>.Instance.m_goldenMonsterBoostPowerUp.ActivateSpecial();
                cooldown = ManagerBase<AbilityManager>.Instance.m_goldenMonsterBoostPowerUp.m_activationTime;
                break;
        }

        // Main abilities replace the bonus icon with the power-up's icon, or with its talent's
        // icon when a talent is set.
        if(hasIconSprite)
        {
            PowerUp powerUp = ManagerBase<AbilityManager>.Instance.GetMainPowerUp(abilityType);
            if (powerUp.GetTalentId() == PowerUp.TALENT_TYPE.None)
            {
                iconSprite = powerUp.m_powerUpSettings.m_iconSprite;
            }
            else
            {
                iconSprite = powerUp.m_powerUpSettings.GetTalentData((int)powerUp.GetTalentId()).m_iconSprite;
            }
        }

        // Recorded only when a reward is actually given, so a failed ad does not count toward the
        // no-repeat rule.
        m_prevEffect = m_curEffect;
        ManagerBase<StageManagerUI>.Instance.DisplayInfoPrompt(string.Format(m_curEffect.InfoTextFormat, bonusText), iconSprite, cooldown);
    }

    /// <summary>
    /// Apart from the repeat rule, an ability bonus is rejected while that ability is already
    /// active; gold and gem bonuses pass unless they repeat.
    /// </summary>
    bool IsBonusValid(GoldenBirdBonusData bonusData)
    {
        // if the pervious data is the same as current data and it cannot appear consecutively, it must be invalid -- reroll
        if(m_prevEffect == bonusData && !bonusData.canAppearConsecutively)
        {
            return false;
        }

        switch (bonusData.bonus)
        {
            case GoldenBirdBonus.SkillAutoSpawn:
                if (ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.AutoSpawnPowerUp).IsActivate)
                {
                    return false;
                }
                break;
            case GoldenBirdBonus.SkillCritical:
                if (ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.CriticalPowerUp).IsActivate)
                {
                    return false;
                }
                break;
            case GoldenBirdBonus.SkillExtraAutoCreature:
                if (ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraAutoCreaturePowerUp).IsActivate)
                {
                    return false;
                }
                break;
            case GoldenBirdBonus.SkillExtraPlayerCreature:
                if (ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.ExtraPlayerCreaturePowerUp).IsActivate)
                {
                    return false;
                }
                break;
            case GoldenBirdBonus.SkillGold:
                if (ManagerBase<AbilityManager>.Instance.GetMainPowerUp(ABILITY_TYPE.GoldPowerUp).IsActivate)
                {
                    return false;
                }
                break;
            case GoldenBirdBonus.SkillGoldenMonsterBoost:
                if (ManagerBase<AbilityManager>.Instance.m_goldenMonsterBoostPowerUp.IsActivate)
                {
                    return false;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Pausing does not stop the timers: a loop whose timer has run out waits until spawning is
    /// unpaused, then spawns.
    /// </summary>
    public void SetPause(bool pause)
    {
        m_pauseSpawn = pause;
    }

    public void SetBlockAds(bool block)
    {
        m_blockAdsPhoenix = block;
    }

    /// <summary>
    /// Each cycle waits a random interval counted in frame time, then waits out any pause. A
    /// prestige in progress skips the spawn and restarts the timer. The loop exits only when
    /// enabled is false at the top of a cycle.
    /// </summary>
    IEnumerator SpawnGoldenBirdIntervalRoutine()
    {
        while (enabled)
        {
            float interval = Random.Range(m_settings.minInterval, m_settings.maxInterval);
            float timeElapsed = 0f;
            while (timeElapsed < interval)
            {
                timeElapsed += Time.deltaTime;
                yield return null;
            }

            while (m_pauseSpawn)
            {
                yield return null;
            }

            if (ManagerBase<PrestigeManager>.Instance.isPrestiging)
            {
                continue;
            }

            // A bird spawns only when progress is above the basic unlock requirement; below it,
            // cycles pass without a bird.
            if ((int)ManagerBase<PlayerManager>.Instance.m_progress > FormulaSettings.Instance.m_gameVars.m_fairyBasicUnlockProgressRequirement)
            {
                SpawnGoldenBird();
                // The roll runs from 1 to 100 and is compared with the double chance; a chance of
                // 15 gives a second bird 15 percent of the time.
                int rand = Random.Range(1, 101);
                bool isAdditional = false;
                if (rand <= ManagerBase<GlobalStatsManager>.Instance.m_doubleFairyChanceIncrease)
                {
                    isAdditional = true;
                }
                if (isAdditional)
                {
                    StartCoroutine(SpawnAdditionalBird());
                }
            }
        }
    }

    /// <summary>
    /// Uses the fixed interval from the Covid settings. The flag is checked again before spawning
    /// because a click during the wait may have set it.
    /// </summary>
    IEnumerator SpawnCovidBirdIntervalRoutine()
    {
        while (enabled && !m_isCovidBirdClicked)
        {
            float timeElapsed = 0f;
            while (timeElapsed < m_covidBirdSetting.m_birdInterval)
            {
                timeElapsed += Time.deltaTime;
                yield return null;
            }

            while (m_pauseSpawn)
            {
                yield return null;
            }

            if (ManagerBase<PrestigeManager>.Instance.isPrestiging)
            {
                continue;
            }

            if (m_isCovidBirdClicked == false)
            {
                SpawnCovidBird();
            }
        }
    }

    /// <summary>
    /// Does nothing when no listener is attached.
    /// </summary>
    private void EventBirdClick(BirdScript birdScript)
    {
        if (m_onClickBird != null)
        {
            m_onClickBird(birdScript);
        }
    }

    /// <summary>
    /// Sends one key particle from the last clicked bird toward the shop button.
    /// </summary>
    void ActivateBlueBird()
    {
        ManagerBase<CurrencyManager>.Instance.CreateKeyParticle(1, 3000f, m_clickedBird.transform.position, ManagerBase<StageManagerUI>.Instance.m_shopBtnUI.transform);
    }
    #region ISaveGameDataHandler Implementation

    /// <summary>
    /// On prestige every pooled bird of every type is hidden, while the pool itself is kept.
    /// </summary>
    public void PrestigeReset()
    {
        for (int i = 0; i < m_birdList.Count; i++)
        {
            m_birdList[i].HideBird();
        }
    }

    public void OnAppResume()
    {
    }

    public void LoadDefaultData()
    {
    }

    /// <summary>
    /// Returns an empty string, and LoadSaveGameData ignores its input, so none of this manager's
    /// fields are written to or read from the save.
    /// </summary>
    public string GetSaveGameData()
    {
        return string.Empty;
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
    }
    #endregion
}
