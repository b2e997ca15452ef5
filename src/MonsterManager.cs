/*
 * Creates and pools every combatant the stage shows and moves each one through spawn, swap, death
 * and splash-kill sequences. PopulateObjects fills pools of monster balls, feys and per-area,
 * special, daily and golden monsters, and LoadAreaMonsters then selects the area and its skins.
 * SpawnNextMonster checks StageManager's flags to decide what enters next, stores it in
 * m_currMonster and starts a spawn coroutine that ends in StageManager.CombatReady. Boss fights
 * and daily summons park the boss in m_limboMonster and bring it back later, using DOTween moves
 * of the dark ball and shadow sprite. A death goes through MonsterDied and OnWaitDeathAnimation,
 * which spends leftover charge damage on the monsters that follow and then calls ProgressForward.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// This is the MonsterManager class
///
/// Monster Manager takes care of:
/// - Monster normal appearance & idle animation
/// - Switching appearance and removal upon snapping by player
public class MonsterManager : ManagerBase<MonsterManager>
{
    /// <summary>
    /// Parent for every pooled normal, special, daily and golden monster instance, created in
    /// LoadEnemyGameObjects.
    /// </summary>
    GameObject m_monsterContainer;                                                                    // Parent container for monsters
    GameObject m_monsterPrefab;                                                                       // Monster Prefab
    GameObject m_feyContainer;
    GameObject m_feyPrefab;
    public Transform m_monsterExplosionPivot;
    
    AREA_TYPE m_currArea;

    // Skins        
    string[] m_skinsName;                                 // For skinning purposes; name of skins available in the game

    // Boss stuffs
    string m_bossSkinName;

    // Golden stuffs
    string m_goldenSkinName;

    // Daily monster
    string m_dailySkinName;

    // Current monster 
    Enemy m_currMonster;
    /// <summary>
    /// Boss or mini boss kept inactive or at zero scale while another monster is fought;
    /// SwitchToBossMonster restores it to m_currMonster and clears this field.
    /// </summary>
    Monster m_limboMonster;

    // Monster spawn information
    public Transform m_spawnOutsidePoint;                                      // Where monster spawn when entering play area
    public Transform m_spawnInsidePoint;                                       // Where monster stop during play area
    public Transform m_hangmanPoint;                                       // Where boss hangs off

    [HideInInspector]
    public LightDoll m_lightDoll;                                                // Construct lightDoll        

    /// <summary>
    /// Most recent DOTween spawn or swap tween; nested OnComplete callbacks overwrite it, so it
    /// only ever holds the latest step for StopAllTweenAndCoroutines.
    /// </summary>
    Tweener m_monsterSpawnTweener = null;
    /// <summary>
    /// Most recent spawn or swap coroutine, kept so StopAllTweenAndCoroutines can stop it during a
    /// prestige reset.
    /// </summary>
    Coroutine m_monsterSpawnCoroutine = null;
    public ParticleSystem m_monsterDeathParticle;

    /// <summary>
    /// Cached gold for a normal monster at the current level; SpawnNextMonster refreshes it and
    /// GetCurrLevelMonsterGold recomputes it while it equals zero.
    /// </summary>
    public BigNumber m_currLevelMonsterGold;
    /// <summary>
    /// Leftover charge-attack damage that OnWaitDeathAnimation spends on the monsters after the one
    /// that died; CalculateSplashKilledProgress subtracts each splash victim's HP from it.
    /// </summary>
    public BigNumber m_accessChargeAtkDamage;

    /// <summary>
    /// Pooled normal monsters keyed by area type; each list begins with five instances and
    /// GetNormalMonsterFromPool grows it when all of them are active.
    /// </summary>
    public Dictionary<AREA_TYPE, List<Monster>> m_normalMonsterList = new Dictionary<AREA_TYPE, List<Monster>>();
    /// <summary>
    /// Boss pool of three instances; it never grows, so GetSpecialMonsterFromPool returns null once
    /// all three are active.
    /// </summary>
    public List<Monster> m_specialMonsterList = new List<Monster>();
    public List<Monster> m_dailyMonsterList = new List<Monster>();
    public List<Monster> m_goldenMonsterList = new List<Monster>();

    /// <summary>
    /// Ten monster balls; an inactive entry counts as free, and FireDarkBall takes the first one it
    /// finds.
    /// </summary>
    public List<MonsterBall> m_monsterBallPool = new List<MonsterBall>();
    /// <summary>
    /// Fey pool; a fey counts as free when isOwned is false, not when it is inactive, and
    /// GetFeyFromPool adds more when none are free.
    /// </summary>
    public List<FeyScript> m_feyPool = new List<FeyScript>();

    /// <summary>
    /// When set, these flags hold OnWaitDeathAnimation in place: the first before the death
    /// animation starts, the second before ProgressForward is called.
    /// </summary>
    [Header("Tutorial stuff")]
    public bool m_delayMonsterDeath = false;
    public bool m_delayProgressForwardAfterDeath = false;

    /// <summary>
    /// The dark ball carries a boss between the field and the retreat point, and the shadow sprite
    /// swings at the show point while the boss is parked.
    /// </summary>
    [Header("Boss Retreat Stuffs")]
    public GameObject m_bossDarkBall;                       // For showing where it is retreating to.
    public Transform m_bossShadowSprite;                    // And also for showing it on the enemy side.
    /// <summary>
    /// Where the swinging shadow sits while a boss is in limbo; the hide point is where it and the
    /// dark ball go when no boss is parked.
    /// </summary>
    public Transform m_bossRetreatShowPoint;
    public Transform m_bossRetreatHidePoint;

    /// <summary>
    /// When true, SpawnNextMonster uses SpawnTutorialBoss instead of SpawnMiniBoss for boss fights
    /// on levels that are not multiples of five.
    /// </summary>
    public bool m_spawnTutorialBoss = false;

    /// <summary>
    /// Seconds that SpawnAnimation waits before calling the transition callback, and it waits only
    /// when such a callback is passed.
    /// </summary>
    public float m_delayTillNextSpawn = 1.0f;

    [HideInInspector]
    public CorruptedLumi m_corruptedLumi;

    [HideInInspector]
    public CottageObject m_cottageObject;

    [HideInInspector]
    public MerchantFey m_merchantFey;

    [HideInInspector]
    public MerchantFey m_tokenHuntFey;

    [HideInInspector]
    public TurtieObject m_turtieObject;

    [HideInInspector]
    public ErebusTurtie m_erebusTurtie;

    [HideInInspector]
    public TowerOfLightObject m_towerOfLight;

    /// <summary>
    /// Invoked by MonsterKill, and so after both a normal death and a Lumi capture.
    /// </summary>
    public Callback m_monsterKill;

    /// <summary>
    /// Raised at the end of OnWaitDeathAnimation, after ProgressForward has been called.
    /// </summary>
    public Callback m_onMonsterDied;
    /// <summary>
    /// Raised by EventMonsterDamaged with the damage amount; only subscribers call it, since
    /// nothing shown here does.
    /// </summary>
    public Callback<BigNumber> m_onMonsterDamaged;

    public bool m_dummyBossActivated = false;

    int m_skipStage;

    #region Monster Manager Initialization
    /// <summary>
    /// PopulateObjects has to run before the dark ball setup, and the shadow starts at the hide
    /// point so no boss appears parked until SetupForLimbo or a swap moves it.
    /// </summary>
    protected override void InitManager()
    {
        // Populate Monster & SFX Object
        PopulateObjects();     
        
        // Initializing dark ball 
        m_accessChargeAtkDamage = BigNumber.ZERO;
        m_bossDarkBall.gameObject.SetActive(false);
        m_bossDarkBall.transform.localScale = Vector3.one;
        m_bossShadowSprite.position = m_bossRetreatHidePoint.position;	
    }

    protected override void StartManager()
    {
    }

    #region Kill Monster
    /// <summary>
    /// Null-checked wrapper around m_monsterKill; MonsterDied and LumiCapture both call it.
    /// </summary>
    public void MonsterKill()
    {
        if(m_monsterKill != null)
        {
            m_monsterKill.Invoke();
        }
    }
    #endregion

    #endregion

    #region Monster Object Loading
    public Enemy CurrentMonster
    {
        get { return m_currMonster; }
    }
    #endregion

    #region Corrupted Lumi API
    public CorruptedLumi CorrupterLumi
    {
        get { return m_corruptedLumi; }
    }
    #endregion

    #region Relic API

    /// <summary>
    /// Upper bounds for the splash-kill loop in CalculateSplashKilledProgress: chainCount stops at
    /// MaxChainCount iterations and killCount at MaxKillCount, including the monster that died
    /// first.
    /// </summary>
    public int MaxChainCount{
        get { return 9999; }
    }
    public int MaxKillCount{
        get { return 100; }
    }
        
    // Instantiate All The Sisters
    public void PopulateObjects()
    {
        // Monster
        GameObject LightDollPrefab = (GameObject)Resources.Load("Monsters/Prefabs/LightDoll");
        GameObject MonsterBallPrefab = (GameObject)Resources.Load("Monsters/Prefabs/MonsterBall");
        m_feyPrefab = (GameObject)Resources.Load("Monsters/Prefabs/FeyPrefab");

        m_feyContainer = new GameObject("Fey Pool");

        // Each of the ten iterations makes one monster ball and one fey. Both start inactive under
        // their own containers, and each ball's Init runs before it is parked.
        GameObject ballContainer = new GameObject("MonsterBall Pool");
        for (int i = 0;i < 10;i++)
        {
            // Monster Ball Pool
            MonsterBall ball = GameObject.Instantiate(MonsterBallPrefab).GetComponent<MonsterBall>();
            ball.Init();
            ball.transform.parent = ballContainer.transform;
            ball.gameObject.SetActive(false);
            m_monsterBallPool.Add(ball);

            // Fey Pool
            FeyScript fey = GameObject.Instantiate(m_feyPrefab).GetComponent<FeyScript>();
            fey.transform.parent = m_feyContainer.transform;
            fey.gameObject.SetActive(false);
            m_feyPool.Add(fey);
        }
        
        // Golden Variation Skin Name
        m_dailySkinName = AreaSettings.Instance.m_dailySkinName;
        m_goldenSkinName = AreaSettings.Instance.m_goldenSkinName;

        //// Instantiate Lightdoll
        m_lightDoll = GameObject.Instantiate(LightDollPrefab).GetComponent<LightDoll>();
        m_lightDoll.gameObject.SetActive(false);
        LoadEnemyGameObjects();
    }

    //Area specific loading
    void LoadEnemyGameObjects()
    {
        // Pre-instantiates every monster pool under one container. Every instance runs Init and is
        // deactivated, and only normal monsters are tagged with their area type.
        m_monsterContainer = new GameObject("MonsterContainer");

        AreaData[] areaData = AreaSettings.Instance.m_areaData;

        for(int i = 0; i < areaData.Length; i++)
        {
            List<Monster> list = new List<Monster>();
            // Five normal monsters per area. Dictionary.Add throws if two entries in the area data
            // share an area type, so each area type must be listed once.
            for(int j = 0; j < 5; j++)
            {
                GameObject go = GameObject.Instantiate(areaData[i].m_monsterPrefab);
                go.transform.parent = m_monsterContainer.transform;
                go.SetActive(false);
                Monster mons = go.GetComponent<Monster>();
                mons.Init();
                mons.m_areaType = areaData[i].m_areaType;
                list.Add(mons);
            }
            m_normalMonsterList.Add(areaData[i].m_areaType, list);
        }

        // Special, daily and golden pools each hold three instances and are never grown later.
        for(int i = 0; i < 3; i++)
        {
            GameObject go = GameObject.Instantiate(AreaSettings.Instance.m_specialMonsterPrefab);
            go.transform.parent = m_monsterContainer.transform;
            go.SetActive(false);
            Monster mons = go.GetComponent<Monster>();
            mons.Init();
            m_specialMonsterList.Add(mons);
        }

        for(int i = 0; i < 3; i++)
        {
            GameObject go = GameObject.Instantiate(AreaSettings.Instance.m_dailyMonsterPrefab);
            go.transform.parent = m_monsterContainer.transform;
            go.SetActive(false);
            Monster mons = go.GetComponent<Monster>();
            mons.Init();
            m_dailyMonsterList.Add(mons);
        }

        for(int i = 0; i < 3; i++)
        {
            GameObject go = GameObject.Instantiate(AreaSettings.Instance.m_goldenMonsterPrefab);
            go.transform.parent = m_monsterContainer.transform;
            go.SetActive(false);
            Monster mons = go.GetComponent<Monster>();
            mons.Init();
            m_goldenMonsterList.Add(mons);
        }
    }

    /// <summary>
    /// Must run before any normal monster spawn: GetNormalMonsterFromPool uses m_currArea as the
    /// dictionary key, and GetNormalRandomSkinName and the boss spawns read the skin names set
    /// here.
    /// </summary>
    public void LoadAreaMonsters(AREA_TYPE areaType)
    {
        m_currArea = areaType;
        m_skinsName = AreaSettings.Instance.GetAreaData(areaType).m_monsterSkins;
        m_bossSkinName = AreaSettings.Instance.GetAreaData(areaType).m_bossSkinsName;
    }

    #endregion	
    
    #region Monster to/From Pool
    /// <summary>
    /// Resets the monster's own state before deactivating it, so the pool lookups, which test
    /// activeSelf, can hand it out again.
    /// </summary>
    public void Despawn(Monster monster)
    {
        monster.ResetProperties();
        monster.gameObject.SetActive(false);
    }

    /// <summary>
    /// Lazy fallback for when SpawnNextMonster has not filled the cache. Zero means unset, so a
    /// level whose gold really is zero would be recalculated on every call.
    /// </summary>
    public BigNumber GetCurrLevelMonsterGold()
    {
        if(m_currLevelMonsterGold == BigNumber.ZERO)
        {
            int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);
            m_currLevelMonsterGold = CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.Normal);
        }
            
        return m_currLevelMonsterGold;
    }

    // Monster Object Pool
    private Monster GetNormalMonsterFromPool()
    {
        // Hands back the first inactive instance, not a random one. Because callers activate the
        // instance straight away, the next call skips it.
        List<Monster> monsterList = m_normalMonsterList[m_currArea];
        for(int i = 0; i < monsterList.Count; i++)
        {
            if(!monsterList[i].gameObject.activeSelf)
            {
                return monsterList[i];
            }
        }

        // When every pooled instance is in use, a new one is built with the same setup as
        // LoadEnemyGameObjects and added to the list so the pool keeps it.
        AreaData data = AreaSettings.Instance.GetAreaData(m_currArea);
        GameObject go = GameObject.Instantiate(data.m_monsterPrefab);
        go.transform.parent = m_monsterContainer.transform;
        go.SetActive(false);
        Monster mons = go.GetComponent<Monster>();
        mons.Init();
        mons.m_areaType = m_currArea;
        monsterList.Add(mons);

        return mons;
    }

    /// <summary>
    /// The special, daily and golden lookups scan their fixed three-entry lists and return null
    /// when every entry is active.
    /// </summary>
    private Monster GetSpecialMonsterFromPool()
    {
        for(int i = 0; i < m_specialMonsterList.Count; i++)
        {
            if(!m_specialMonsterList[i].gameObject.activeSelf)
            {
                return m_specialMonsterList[i];
            }
        }

        return null;
    }

    private Monster GetDailyMonsterFromPool()
    {
        for(int i = 0; i < m_dailyMonsterList.Count; i++)
        {
            if(!m_dailyMonsterList[i].gameObject.activeSelf)
            {
                return m_dailyMonsterList[i];
            }
        }

        return null;
    }
    
    private Monster GetGoldenMonsterFromPool()
    {
        for(int i = 0; i < m_goldenMonsterList.Count; i++)
        {
            if(!m_goldenMonsterList[i].gameObject.activeSelf)
            {
                return m_goldenMonsterList[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Prepares a boss fight that starts parked: the boss is spawned invisible at zero scale on the
    /// spawn point, and SpawnNextMonster then brings in whatever the stage flags choose as the
    /// active monster.
    /// </summary>
    public void SetupForLimbo()
    {
        int progress = (int)ManagerBase<PlayerManager>.Instance.m_progress;
        
        // Progress that is a multiple of 50 gets a full boss, for example 150; anything else, such
        // as 137, gets a mini boss.
        if(progress % 50 == 0)
        {
            m_limboMonster = SpawnBoss();
        }
        else
        {
            m_limboMonster = SpawnMiniBoss();
        }

        // Zero scale hides the parked boss without deactivating it, so the pool lookups still see
        // it as taken.
        m_limboMonster.transform.localScale = Vector3.zero;
        m_limboMonster.transform.position = m_spawnInsidePoint.position;
        
        // The shadow tilts to -10 degrees, then swings to +10 over two seconds and back in an
        // endless linear yoyo; int.MaxValue loops make it effectively unbounded until DOKill.
        m_bossShadowSprite.position = m_bossRetreatShowPoint.position;
        m_bossShadowSprite.localEulerAngles = Vector3.forward * -10;
        m_bossShadowSprite.DORotate(Vector3.forward * 10, 2).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Yoyo);

        SpawnNextMonster();
    }

    /// <summary>
    /// Builds a cosmetic monster for the splash-kill sequence: it has one HP and the gold it is
    /// given, gets its fey and skin, and plays its resurface animation. It is never assigned to
    /// m_currMonster.
    /// </summary>
    public Monster SpawnDummyMob(AREA_TYPE areaType, MONSTER_TYPE type, BigNumber monsterGold)
    {
        Monster mons = null;

        if(type == MONSTER_TYPE.Golden)
        {
            mons = GetGoldenMonsterFromPool();
        }
        else
        {
            mons = GetNormalMonsterFromPool();
        }

        //Activate monster object
        mons.gameObject.SetActive(true);
        // Pooled instances can come back with the 1.3 scale left by a mini boss, so the skeleton
        // scale is reset to one.
        mons.m_skeletonAnimation.transform.localScale = Vector3.one;
        mons.SetStats(BigNumber.ONE, monsterGold, type);
        SetFeyInsideMonster(mons);

        if (type == MONSTER_TYPE.Normal)
        {
            mons.SetTexture(GetNormalRandomSkinName());
        }
        else if (type == MONSTER_TYPE.Golden)
        {
            mons.SetTexture(m_goldenSkinName);
        }

        // A random offset of 0 to 0.75 units to the right keeps dummies that follow each other in
        // quick succession from stacking on exactly the same spot.
        mons.transform.position = m_spawnInsidePoint.position + Vector3.right * UnityEngine.Random.Range(0.0f, 0.75f);
        // Animation for entrance.
        StartCoroutine(mons.ResurfaceAnim());

        return mons;
    }

    /// <summary>
    /// Chooses the next combatant from StageManager flags in a fixed priority order: Lumi, cottage,
    /// merchant fey, turtie, Erebus turtie, tower of light, then regular monsters. The first flag
    /// that is set wins, and each branch starts its own entrance coroutine, which receives
    /// stopTransition.
    /// </summary>
    public void SpawnNextMonster(Callback stopTransition = null)
    {
        if (ManagerBase<StageManager>.Instance.m_capturingLumiTime)
        {
            m_currMonster = SpawnLumiLantern();
            m_monsterSpawnCoroutine = StartCoroutine(SpawnCorruptedLumiAnimation(stopTransition));
        }
        else if (ManagerBase<StageManager>.Instance.m_cottageSpawnTime)
        {
            m_currMonster = SpawnCottage();
            m_monsterSpawnCoroutine = StartCoroutine(SpawnCottageAnimation(stopTransition));
        }
        else if (ManagerBase<StageManager>.Instance.m_merchantFeySpawnTime)
        {
            m_currMonster = SpawnMerchantFey();
            m_monsterSpawnCoroutine = StartCoroutine(SpawnMerchantFeyAnimation(stopTransition));
        }
        else if (ManagerBase<StageManager>.Instance.m_turtieSpawnTime)
        {
            m_currMonster = SpawnTurtieObject();
            m_monsterSpawnCoroutine = StartCoroutine(SpawnTurtieObjectAnimation(stopTransition));
        }
        else if (ManagerBase<StageManager>.Instance.m_erebusTurtieSpawnTime)
        {
            m_currMonster = SpawnErebusTurtie();
            m_monsterSpawnCoroutine = StartCoroutine(SpawnErebusTurtieAnimation(stopTransition));

        }
        else if (ManagerBase<StageManager>.Instance.m_towerOfLightTime)
        {
            m_currMonster = SpawnTowerOfLightObject();
            m_monsterSpawnCoroutine = StartCoroutine(SpawnTowerOfLightAnimation(stopTransition));
        }
        else
        {
            // Regular branch: a boss appears only while both m_bossFight and m_fightingBoss are
            // set; with just m_bossFight set, normal monsters spawn.
            int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);

            if (ManagerBase<PlayerManager>.Instance.m_bossFight)
            {
                if (ManagerBase<PlayerManager>.Instance.m_fightingBoss)
                {
                    // On level multiples of five the full boss comes from the special pool, for
                    // example level 10. Other levels get a mini boss or, in the tutorial, the
                    // tutorial boss.
                    if (level % 5 == 0)
                    {
                        m_currMonster = SpawnBoss();
                    }
                    else
                    {
                        if (m_spawnTutorialBoss)
                        {
                            m_currMonster = SpawnTutorialBoss();
                        }
                        else
                        {
                            m_currMonster = SpawnMiniBoss();
                        }
                    }
                }
                else
                {
                    m_currMonster = SpawnMonster();
                }
            }
            else
            {
                m_currMonster = SpawnMonster();
            }
            // Only the regular branch refreshes the gold cache; the special-object branches leave
            // the earlier value in place.
            m_currLevelMonsterGold = CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.Normal);
            m_monsterSpawnCoroutine = StartCoroutine(SpawnAnimation(stopTransition));
        }
    }

    /// <summary>
    /// Only a normal monster can become golden. It is made invulnerable at once, and
    /// SummonGoldenMonster then swaps it out after its exit animation.
    /// </summary>
    public void SwitchToGoldenMonster()
    {
        if(m_currMonster.m_monsterType == MONSTER_TYPE.Normal)
        {
            m_currMonster.m_isInvulnerable = true;
            m_monsterSpawnCoroutine = StartCoroutine(SummonGoldenMonster((Monster)m_currMonster));
        }
    }

    /// <summary>
    /// Replaces the current monster with the daily monster. A boss is parked in limbo first; any
    /// other monster is dispersed and despawned. The current monster is made invulnerable before
    /// either path starts.
    /// </summary>
    public void SummonDailyMonster()
    {
        m_currMonster.m_isInvulnerable = true;

        // When summoning daily monster during boss fight:
        // Set limbo the boss
        // Animate daily monster summon
        
        if(m_currMonster.m_monsterType == MONSTER_TYPE.Boss || m_currMonster.m_monsterType == MONSTER_TYPE.MiniBoss)
        {
            //Set Limbo for boss
            ManagerBase<StageManager>.Instance.SetLimbo(true);
            // Leaving the boss fight pauses its timer, clears m_fightingBoss and disables the boss
            // button, so the parked boss can be challenged again later.
            ManagerBase<StageManager>.Instance.StopBossTimer();
            ManagerBase<PlayerManager>.Instance.m_fightingBoss = false;
            ManagerBase<StageManagerUI>.Instance.m_winCountUI.m_bossButtonUI.EnableButton(false);
            ManagerBase<StageManagerUI>.Instance.m_winCountUI.m_bossButtonUI.SetSprite();
            m_limboMonster = (Monster)m_currMonster;
            StartCoroutine(HideBossAnimation(m_limboMonster));

            //Continue to process daily monster summon
            m_bossDarkBall.SetActive(true);
            m_bossDarkBall.transform.position = m_currMonster.transform.position;

            // The dark ball travels from the boss to the hide point over one second. Only when the
            // tween completes does HangMonster bring in the daily monster and show the shadow, and
            // readyToSwap is cleared.
            m_monsterSpawnTweener = m_bossDarkBall.transform.DOMove(m_bossRetreatHidePoint.position, 1.0f).SetEase(Ease.InSine).OnComplete(() => {
                
                HangMonster(true);
                ManagerBase<StageManager>.Instance.m_readyToSwap = false;

            });
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.m_winCountUI.SetupForNormal();
            m_monsterSpawnCoroutine = StartCoroutine(SummonDailyMonsterRoutine((Monster)m_currMonster));
        }
    }

    /// <summary>
    /// Toggles between a boss and regular monsters. A boss or mini boss is parked and a normal
    /// monster spawned. A daily boss or normal monster is sent away and the parked boss dropped
    /// back in, which requires m_limboMonster to have been set earlier.
    /// </summary>
    public void SwitchMonster()
    {
        m_currMonster.m_isInvulnerable = true;

        // Start Switch Monster Animation
        if (m_currMonster.m_monsterType == MONSTER_TYPE.Boss || m_currMonster.m_monsterType == MONSTER_TYPE.MiniBoss)
        {
            // The parked boss keeps its HP until SwitchToBossMonster calls ResetHealth when it
            // returns.
            m_limboMonster = (Monster)m_currMonster;

            StartCoroutine(HideBossAnimation(m_limboMonster));

            m_bossDarkBall.SetActive(true);
            m_bossDarkBall.transform.position = m_currMonster.transform.position;

            m_monsterSpawnTweener = m_bossDarkBall.transform.DOMove(m_bossRetreatHidePoint.position, 1.0f).SetEase(Ease.InSine).OnComplete(() =>
            {
                HangMonster(false);
                ManagerBase<StageManager>.Instance.m_readyToSwap = false;
            });
        }
        else if(m_currMonster.m_monsterType == MONSTER_TYPE.DailyBoss)
        {
            // Stops the shadow's endless swing before moving it, so the rotate tween no longer
            // runs on the shadow.
            m_bossShadowSprite.DOKill();
            m_monsterSpawnCoroutine = StartCoroutine(ReturnAnimation((Monster)m_currMonster));
            m_monsterSpawnTweener = m_bossShadowSprite.DOMove(m_bossRetreatHidePoint.position, 0.7f).OnComplete(() => {

                m_bossDarkBall.SetActive(true);
                m_bossDarkBall.transform.position = m_bossRetreatHidePoint.position;

                // The chain is shadow to hide point (0.7 s), then the dark ball from the hide
                // point to where the outgoing monster stood (0.5 s), then DropMonster. For a daily
                // boss the daily summon state is also cleared and rechecked.
                m_monsterSpawnTweener = m_bossDarkBall.transform.DOMove(m_currMonster.transform.position, .5f).OnComplete(() => {
                
                    DropMonster();
                    ManagerBase<DailyMonsterManager>.Instance.summonedDailyMonster = false;
                    ManagerBase<DailyMonsterManager>.Instance.CheckDailyMonsterProgress();
                });
            });
        }
        else
        {
            m_bossShadowSprite.DOKill();
            m_monsterSpawnCoroutine = StartCoroutine(ReturnAnimation((Monster)m_currMonster));

            m_monsterSpawnTweener = m_bossShadowSprite.DOMove(m_bossRetreatHidePoint.position, 0.7f).OnComplete(() => {

                m_bossDarkBall.SetActive(true);
                m_bossDarkBall.transform.position = m_bossRetreatHidePoint.position;

                m_monsterSpawnTweener = m_bossDarkBall.transform.DOMove(m_currMonster.transform.position, .5f).OnComplete(() => {
                
                    DropMonster();
                    ManagerBase<StageManager>.Instance.m_readyToSwap = false;
                });
            });
        }
    }

    /// <summary>
    /// Spawns the replacement for a boss that was just parked, then brings the shadow back to the
    /// show point with the same endless ±10 degree swing that SetupForLimbo uses.
    /// </summary>
    private void HangMonster(bool dailyMonster)
    {
        if (dailyMonster)
        {
            SwitchToDailyMonster();
        }
        else
        {
            SwitchToNormalMonster();
        }

        m_bossShadowSprite.DOMove(m_bossRetreatShowPoint.position, 0.5f);
        m_bossShadowSprite.localEulerAngles = Vector3.forward * -10;
        m_bossShadowSprite.DORotate(Vector3.forward * 10, 2).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Yoyo);
    }

    /// <summary>
    /// Hides the dark ball that carried the boss down and restores the parked boss as the current
    /// monster.
    /// </summary>
    private void DropMonster()
    {
        m_bossDarkBall.gameObject.SetActive(false);
        SwitchToBossMonster();
    }

    private void SwitchToNormalMonster()
    {
        m_currMonster = SpawnMonster();
        m_monsterSpawnCoroutine = StartCoroutine(SpawnAnimation());
    }

    private void SwitchToDailyMonster()
    {
        m_currMonster = SpawnDailyMonster();
        m_monsterSpawnCoroutine = StartCoroutine(SpawnAnimation());
    }

    /// <summary>
    /// Reactivates the parked boss at full scale and clears the limbo slot. HideBossAnimation left
    /// it at zero scale, and Despawn may have deactivated it.
    /// </summary>
    private void SwitchToBossMonster()
    {
        m_limboMonster.gameObject.SetActive(true);
        m_currMonster = m_limboMonster;
        m_currMonster.gameObject.transform.localScale = Vector3.one;
        m_limboMonster = null;

        // HP is refilled, so damage dealt before the boss was parked does not carry over.
        m_currMonster.ResetHealth();
        m_monsterSpawnCoroutine = StartCoroutine(SpawnAnimation());
    }

    // Monster Spawn Animation
    private IEnumerator SpawnCorruptedLumiAnimation(Callback stopTransition = null)
    {
        // The lantern starts hidden during the transition wait and is shown before its
        // DisplayAtOtherSide coroutine runs. CombatReady waits until that coroutine has finished.
        Transform LumiTrans = m_corruptedLumi.transform;

        m_corruptedLumi.gameObject.SetActive(false);

        if(stopTransition != null)
        {
            yield return new WaitForSeconds(1.0f);
            stopTransition();
        }

        m_corruptedLumi.gameObject.SetActive(true);

        yield return StartCoroutine(m_corruptedLumi.DisplayAtOtherSide());
        ManagerBase<StageManager>.Instance.CombatReady();
    }

    /// <summary>
    /// The cottage, Erebus turtie and tower of light skip any display coroutine: they are activated
    /// at the outside spawn point and combat is declared ready after the optional one-second
    /// transition wait.
    /// </summary>
    private IEnumerator SpawnCottageAnimation(Callback stopTransition = null)
    {
        Transform cottageTrans = m_cottageObject.transform;
        cottageTrans.position = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint.position;

        m_cottageObject.Activate();

        if (stopTransition != null)
        {
            yield return new WaitForSeconds(1.0f);
            stopTransition();
        }

        ManagerBase<StageManager>.Instance.CombatReady();
    }

    private IEnumerator SpawnMerchantFeyAnimation(Callback stopTransition = null)
    {
        Transform merchantTrans = m_merchantFey.transform;
        // The merchant fey spawns two units above the outside point and, like the turtie and the
        // Lumi, finishes DisplayAtOtherSide before CombatReady.
        merchantTrans.position = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint.position + Vector3.up * 2;

        m_merchantFey.Activate();

        if (stopTransition != null)
        {
            yield return new WaitForSeconds(1.0f);
            stopTransition();
        }

        yield return StartCoroutine(m_merchantFey.DisplayAtOtherSide());
        ManagerBase<StageManager>.Instance.CombatReady();
    }

    private IEnumerator SpawnTurtieObjectAnimation(Callback stopTransition = null)
    {
        Transform turtieTrans = m_turtieObject.transform;
        turtieTrans.position = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint.position;

        m_turtieObject.Activate();

        if (stopTransition != null)
        {
            yield return new WaitForSeconds(1.0f);
            stopTransition();
        }

        yield return StartCoroutine(m_turtieObject.DisplayAtOtherSide());
        ManagerBase<StageManager>.Instance.CombatReady();
    }

    private IEnumerator SpawnErebusTurtieAnimation(Callback stopTransition = null)
    {
        Transform erebusTurtieTrans = m_erebusTurtie.transform;
        erebusTurtieTrans.position = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint.position;

        m_erebusTurtie.Activate();

        if (stopTransition != null)
        {
            yield return new WaitForSeconds(1.0f);
            stopTransition();
        }

        ManagerBase<StageManager>.Instance.CombatReady();
    }

    private IEnumerator SpawnTowerOfLightAnimation(Callback stopTransition = null)
    {
        Transform towerOfLight = m_towerOfLight.transform;
        towerOfLight.position = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint.position;

        m_towerOfLight.Activate();

        if (stopTransition != null)
        {
            yield return new WaitForSeconds(1.0f);
            stopTransition();
        }

        ManagerBase<StageManager>.Instance.CombatReady();
    }

    /// <summary>
    /// Shared entrance for pooled monsters. It works on m_currMonster and casts it to Monster, so
    /// callers must have assigned a pooled Monster first. The special-object types use the
    /// dedicated animations above.
    /// </summary>
    private IEnumerator SpawnAnimation(Callback stopTransition = null)
    {
        //Reference
        Transform monsTrans = m_currMonster.transform;

        // The monster is kept hidden during the optional delay, so the transition callback runs
        // before the monster becomes visible.
        m_currMonster.gameObject.SetActive(false);

        if (stopTransition != null)
        {
            yield return new WaitForSeconds(m_delayTillNextSpawn);
            stopTransition();
        }

        m_currMonster.gameObject.SetActive(true);
        monsTrans.position = m_spawnInsidePoint.position;
        
        // Bosses and mini bosses play the boss spawn sound; every other type, daily boss included,
        // plays the regular enemy spawn sound.
        if(m_currMonster.m_monsterType == MONSTER_TYPE.Boss || m_currMonster.m_monsterType == MONSTER_TYPE.MiniBoss)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BOSS_SPAWN);
        }
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ENEMY_SPAWN);
        }

        //Animation for entrance.
        Monster monster = (Monster)m_currMonster;
        // Fey are attached after activation and placement, so they ride along with the monster
        // during the resurface animation.
        SetFeyInsideMonster(monster);

        // CombatReady is called only after the resurface coroutine has finished, and the idle
        // animation starts after that.
        yield return StartCoroutine(monster.ResurfaceAnim());
        //Animation for idle.
        
        ManagerBase<StageManager>.Instance.CombatReady();

        monster.IdleAnimation();
    }

    /// <summary>
    /// Despawn waits until the disperse animation has finished, so the pooled instance is not
    /// reused while it is still fading out.
    /// </summary>
    private IEnumerator ReturnAnimation(Monster monster)
    {
        yield return StartCoroutine(monster.DisperseAnim());
        Despawn(monster);
    }

    /// <summary>
    /// Unlike ReturnAnimation, this leaves the boss active and only shrinks it to zero, so the pool
    /// does not treat it as free while it is parked.
    /// </summary>
    private IEnumerator HideBossAnimation(Monster monster)
    {
        yield return StartCoroutine(monster.DisperseAnim());
        monster.gameObject.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Runs after SwitchToGoldenMonster: the normal monster leaves first, then a golden instance
    /// takes its place in m_currMonster and goes through SpawnAnimation.
    /// </summary>
    private IEnumerator SummonGoldenMonster(Monster monster)
    {
        yield return StartCoroutine(ReturnAnimation(monster));
        int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);
        Monster mons = GetGoldenMonsterFromPool();
        mons.gameObject.SetActive(true);
        mons.m_skeletonAnimation.transform.localScale = Vector3.one;
        // The golden monster keeps normal-monster HP for the level and only its gold uses the
        // golden formula.
        mons.SetStats(CalculationSystem.CalculateMonsterHealth(level, MONSTER_TYPE.Normal), CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.Golden), MONSTER_TYPE.Golden);
        mons.SetTexture(m_goldenSkinName);
        m_currMonster = mons;
        yield return StartCoroutine(SpawnAnimation());
    }

    /// <summary>
    /// Waits while the stage is in its Flying state, so the current monster is not despawned during
    /// that phase, then swaps in the daily monster and clears readyToSwap when its entrance ends.
    /// </summary>
    private IEnumerator SummonDailyMonsterRoutine(Monster monster)
    {
        // Polls once per frame until the state changes.
        while(ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Flying)
        {
            yield return null;
        }

        yield return StartCoroutine(ReturnAnimation(monster));
        m_currMonster = SpawnDailyMonster();
        yield return StartCoroutine(SpawnAnimation());
        ManagerBase<StageManager>.Instance.m_readyToSwap = false;
    }

    /// <summary>
    /// Used by PrestigeReset to cancel whatever spawn or swap sequence is running; only the tween
    /// and coroutine most recently stored are affected.
    /// </summary>
    private void StopAllTweenAndCoroutines()
    {
        if(m_monsterSpawnTweener != null)
        {
            // DOTween's Kill(false) stops the tween without completing it, so its OnComplete
            // chain, which would spawn or drop a monster, does not run.
            m_monsterSpawnTweener.Kill(false);
        }

        if(m_monsterSpawnCoroutine != null)
        {
            StopCoroutine(m_monsterSpawnCoroutine);   
        }
    }

    #endregion
    #region Corrupted Lumi 

    /// <summary>
    /// Instantiates a new lantern from Resources on each call instead of pooling it, parents it to
    /// the player pivot, and stores it in m_corruptedLumi for the spawn animation and LumiCapture.
    /// </summary>
    public CorruptedLumi SpawnLumiLantern()
    {
        GameObject lanternObject = GameObject.Instantiate((GameObject)Resources.Load("Monsters/Prefabs/CorruptedLumiLantern"));
        lanternObject.transform.parent = ManagerBase<StageManager>.Instance.m_playerPivot;
        lanternObject.transform.SetLocalPositionZ(0);        
        m_corruptedLumi = lanternObject.GetComponent<CorruptedLumi>();
        m_corruptedLumi.Init();

        int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);
        BigNumber hp = new BigNumber();
        BigNumber monsterGold = new BigNumber();
        hp = CalculationSystem.CalculateMonsterHealth(level, MONSTER_TYPE.CorruptedLumi);
        // The reward is the base cost of the first auto creature slot, not a monster gold formula,
        // and LumiCapture pays it out.
        monsterGold = ManagerBase<CreatureManager>.Instance.m_autoCreatureSlots[0].BaseSettings.m_baseCost;
        m_corruptedLumi.SetStats(hp, monsterGold, MONSTER_TYPE.CorruptedLumi);
        return m_corruptedLumi;
    }

    #endregion

    #region Cottage Object

    /// <summary>
    /// Cottage, merchant fey, turtie and tower of light are each instantiated new from Resources
    /// under the outside spawn point, with health and gold both set to 1.
    /// </summary>
    public CottageObject SpawnCottage()
    {
        GameObject cottageObject = GameObject.Instantiate((GameObject)Resources.Load("Monsters/Prefabs/CottageObject"));
        cottageObject.transform.parent = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint;
        cottageObject.transform.SetLocalPositionZ(0);
        m_cottageObject = cottageObject.GetComponent<CottageObject>();
        m_cottageObject.Init();

        m_cottageObject.SetStats(1, 1, MONSTER_TYPE.CottageObject);

        return m_cottageObject;
    }

    #endregion

    #region Turtie Object

    public MerchantFey SpawnMerchantFey()
    {
        GameObject merchantFey = GameObject.Instantiate((GameObject)Resources.Load("Monsters/Prefabs/MerchantFey"));
        merchantFey.transform.parent = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint;
        merchantFey.transform.SetLocalPositionZ(0);
        m_merchantFey = merchantFey.GetComponent<MerchantFey>();
        m_merchantFey.Init();

        m_merchantFey.SetStats(1, 1, MONSTER_TYPE.MerchantFey);

        return m_merchantFey;
    }

    public TurtieObject SpawnTurtieObject()
    {
        GameObject turtieObject = GameObject.Instantiate((GameObject)Resources.Load("Monsters/Prefabs/TurtieObject"));
        turtieObject.transform.parent = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint;
        turtieObject.transform.SetLocalPositionZ(0);
        m_turtieObject = turtieObject.GetComponent<TurtieObject>();
        m_turtieObject.Init();

        m_turtieObject.SetStats(1, 1, MONSTER_TYPE.TurtieObject);

        return m_turtieObject;
    }

    #endregion

    #region Erebus Turtie

    /// <summary>
    /// The Erebus turtie takes the daily boss HP formula for the current level but has gold fixed
    /// at 1.
    /// </summary>
    public ErebusTurtie SpawnErebusTurtie()
    {
        GameObject erebusTurtieObject = GameObject.Instantiate((GameObject)Resources.Load("Monsters/Prefabs/ErebusTurtie"));
        erebusTurtieObject.transform.parent = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint;
        erebusTurtieObject.transform.SetLocalPositionZ(0);
        m_erebusTurtie = erebusTurtieObject.GetComponent<ErebusTurtie>();
        m_erebusTurtie.Init();

        int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);
        BigNumber hp = CalculationSystem.CalculateMonsterHealth(level, MONSTER_TYPE.DailyBoss);
        m_erebusTurtie.SetStats(hp, 1, MONSTER_TYPE.ErebusTurtie);

        return m_erebusTurtie;
    }

    #endregion

    #region Tower Of Light

    public TowerOfLightObject SpawnTowerOfLightObject()
    {
        GameObject towerOfLightObj = GameObject.Instantiate((GameObject)Resources.Load("Monsters/Prefabs/TowerOfLightObject"));
        towerOfLightObj.transform.parent = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint;
        towerOfLightObj.transform.SetLocalPositionZ(0);
        m_towerOfLight = towerOfLightObj.GetComponent<TowerOfLightObject>();
        m_towerOfLight.Init();

        m_towerOfLight.SetStats(1, 1, MONSTER_TYPE.TowerOfLight);

        return m_towerOfLight;
    }

    #endregion

    /// <summary>
    /// Thin wrappers over CalculationSystem, so other code can query HP and gold for any level and
    /// type without spawning anything.
    /// </summary>
    public BigNumber GetMonsterHPFromLevel(int level, MONSTER_TYPE type)
    {
        BigNumber monsterHP = new BigNumber();

        monsterHP = CalculationSystem.CalculateMonsterHealth(level, type);
        return monsterHP;
    }

    public BigNumber GetMonsterGoldFromLevel(int level, MONSTER_TYPE type)
    {
        BigNumber monsterGold = new BigNumber();

        monsterGold = CalculationSystem.CalculateMonsterGold(level, type);
        return monsterGold;
    }

    /// <summary>
    /// Decides the slot type at a given progress: once the progress count reaches the maximum, the
    /// slot is a boss on level multiples of five, for example level 15, and a mini boss otherwise,
    /// for example level 12.
    /// </summary>
    public MONSTER_TYPE GetMonsterType(int progress, int level)
    {  
        MONSTER_TYPE type = MONSTER_TYPE.Normal;

        if ( ManagerBase<PlayerManager>.Instance.GetProgressCountFromProgress(progress) >= ManagerBase<PlayerManager>.Instance.GetMaxProgress)
        {
            type = (level % 5 == 0) ? MONSTER_TYPE.Boss : MONSTER_TYPE.MiniBoss;
        }

        return type;
    }

    public MONSTER_TYPE GetMonsterType(int progress)
    {
        int level = CalculationSystem.GetLevelFromProgress(progress);

        return GetMonsterType(progress, level);
    }

    /// <summary>
    /// Counts only Boss and MiniBoss; IsCurrentMonsterBossType also treats daily and golden bosses
    /// as bosses.
    /// </summary>
    public bool IsBoss(int progress)
    {
        MONSTER_TYPE type = GetMonsterType(progress);

        return (type == MONSTER_TYPE.Boss || type == MONSTER_TYPE.MiniBoss);
    }

    /// <summary>
    /// Builds the regular monster for the current level. Golden rolls are allowed after any
    /// prestige, or once progress reaches the unlock requirement, and a successful roll changes the
    /// gold formula and pool but not the HP.
    /// </summary>
    public Monster SpawnMonster()
    {
        bool isGoldenMonster = false;
        int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);

        int goldenMonsterUnlockProgressReq = FormulaSettings.Instance.m_gameVars.m_goldenMonsterUnlockProgressRequirement;

        // Either condition is enough; prestige takes precedence, so a prestiged player can roll
        // golden monsters even at low progress.
        if( (int)ManagerBase<PlayerManager>.Instance.m_prestigeLevel > 0)
        {
            isGoldenMonster = true;
        }
        else if ((int)ManagerBase<PlayerManager>.Instance.m_progress >= goldenMonsterUnlockProgressReq) 
        {
            isGoldenMonster = true;
        }

        BigNumber monsterHP = new BigNumber();
        BigNumber monsterGold = new BigNumber();

        MONSTER_TYPE monsterType = MONSTER_TYPE.Normal;        
        
        monsterHP = CalculationSystem.CalculateMonsterHealth(level, MONSTER_TYPE.Normal);

        if(isGoldenMonster)
        {   
            bool isRare = CalculateGoldenMonsterChance();

            if(isRare)
            {
                monsterGold = CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.Golden);
                monsterType = MONSTER_TYPE.Golden;
            }
            else
            {
                monsterGold = CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.Normal);
            }
        }
        else
        {
            monsterGold = CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.Normal);
        }
        
        Monster mons = null;

        // The golden pool holds three instances and returns null when all are active; normal
        // lookups always return an instance because that pool grows.
        if(monsterType == MONSTER_TYPE.Golden)
        {
            mons = GetGoldenMonsterFromPool();
        }
        else
        {
            mons = GetNormalMonsterFromPool();
        }

        //Activate monster object
        mons.gameObject.SetActive(true);
        mons.m_skeletonAnimation.transform.localScale = Vector3.one;
        mons.SetStats(monsterHP, monsterGold, monsterType);

        if (monsterType == MONSTER_TYPE.Normal)
        {
            mons.SetTexture(GetNormalRandomSkinName());
        }
        else if (monsterType == MONSTER_TYPE.Golden)
        {
            mons.SetTexture(m_goldenSkinName);
        }

        return mons;
    }

    /// <summary>
    /// One roll of the golden chance. The base chance is a percentage scaled by the global bonus
    /// and compared per thousand. For example, a base of 2 with a bonus of 50 gives round(2 × 1.5 ×
    /// 10) = 30, so spins 0 to 29 out of 0 to 999 succeed, a 3% chance.
    /// </summary>
    public bool CalculateGoldenMonsterChance()
    {
        FormulaSettings s = FormulaSettings.Instance;        

        int baseChance = Mathf.RoundToInt( s.m_gameVars.m_goldenMonsterBaseChance * (1.0f + ManagerBase<GlobalStatsManager>.Instance.m_goldenMonsterChanceIncrease / 100f)*10);

        // Unity's integer Random.Range excludes the upper bound, so spin runs from 0 to 999 and a
        // baseChance of 1000 or more always succeeds.
        int spin = UnityEngine.Random.Range(0, 1000);
        
        bool isRare = spin < baseChance ? true : false;
        return isRare;
    }

    /// <summary>
    /// Full bosses come from the special pool, use the area's boss skin and are drawn at 1.3 times
    /// scale.
    /// </summary>
    public Monster SpawnBoss()
    {
        Monster mons = GetSpecialMonsterFromPool();

        //Activate monster object
        mons.gameObject.SetActive(true);
        mons.m_skeletonAnimation.transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);

        int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);
        BigNumber monsterHP = CalculationSystem.CalculateMonsterHealth(level, MONSTER_TYPE.Boss);
        BigNumber monsterGold = CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.Boss);

        mons.SetStats(monsterHP, monsterGold, MONSTER_TYPE.Boss);
        mons.SetTexture(m_bossSkinName);

        return mons;
    }

    /// <summary>
    /// The tutorial boss uses the special pool and boss skin but mini boss formulas, with HP
    /// tripled. It does not set the skeleton scale, so it keeps whatever scale the instance had
    /// last.
    /// </summary>
    public Monster SpawnTutorialBoss()
    {
        Monster mons = GetSpecialMonsterFromPool();
        mons.SetTexture(m_bossSkinName);

        //Activate monster object
        mons.gameObject.SetActive(true);

        int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);
        BigNumber monsterHP = CalculationSystem.CalculateMonsterHealth(level, MONSTER_TYPE.MiniBoss);
        BigNumber monsterGold = CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.MiniBoss);

        monsterHP = monsterHP * 3;

        mons.SetStats(monsterHP, monsterGold, MONSTER_TYPE.MiniBoss);

        return mons;
    }

    /// <summary>
    /// A mini boss is a normal pooled monster with a random area skin, enlarged to 1.3 times and
    /// given mini boss HP and gold.
    /// </summary>
    public Monster SpawnMiniBoss()
    {
        Monster mons = GetNormalMonsterFromPool();
        mons.SetTexture(GetNormalRandomSkinName());

        //Activate monster object
        mons.gameObject.SetActive(true);
        mons.m_skeletonAnimation.transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);

        int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);
        BigNumber monsterHP = CalculationSystem.CalculateMonsterHealth(level, MONSTER_TYPE.MiniBoss);
        BigNumber monsterGold = CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.MiniBoss);


        mons.SetStats(monsterHP, monsterGold, MONSTER_TYPE.MiniBoss);
        

        return mons;
    }

    /// <summary>
    /// The daily monster uses mini boss HP and gold for the level but is tagged DailyBoss, which
    /// changes how UpdateKillCountStatistic and the swap logic treat it.
    /// </summary>
    public Monster SpawnDailyMonster()
    {
        Monster mons = GetDailyMonsterFromPool();

        //Activate monster object
        mons.gameObject.SetActive(true);

        int level = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);
        BigNumber monsterHP = CalculationSystem.CalculateMonsterHealth(level, MONSTER_TYPE.MiniBoss);
        BigNumber monsterGold = CalculationSystem.CalculateMonsterGold(level, MONSTER_TYPE.MiniBoss);

        mons.SetStats(monsterHP, monsterGold, MONSTER_TYPE.DailyBoss);

        mons.SetTexture(m_dailySkinName);

        return mons;
    }

    /// <summary>
    /// Capturing the Lumi pays its stored gold with 5 to 9 coin particles (the integer range
    /// excludes 10) and fires m_monsterKill. It does not go through MonsterDied, so no kill
    /// statistics or ProgressForward come from this path.
    /// </summary>
    public void LumiCapture(CorruptedLumi lumi)
    {
        // Disable cap time
        ManagerBase<StageManager>.Instance.m_capturingLumiTime = false;
        // Go to next progress
        ManagerBase<StageManager>.Instance.SetState(StageManager.STATE.MonsterDied);
        // Add resources into the bank
        ManagerBase<PlayerManager>.Instance.AddGold(lumi.m_currGold);
        // Adding money effects
        ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(
            lumi.m_currGold, 
            UnityEngine.Random.Range(5, 10), 
            lumi.transform.position, 
            ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon
        );

        MonsterKill();
    }

    /// <summary>
    /// Records one kill. Boss-type kills count toward boss totals, golden kills count both as
    /// golden and as monster kills, and normal kills count as monster kills. Types not named here,
    /// such as the Lumi or cottage, change no statistic.
    /// </summary>
    void UpdateKillCountStatistic(MONSTER_TYPE monsterType)
    {
        switch (monsterType)
        {
                case MONSTER_TYPE.MiniBoss:
                case MONSTER_TYPE.Boss:
                case MONSTER_TYPE.DailyBoss:
                case MONSTER_TYPE.GoldenBoss:
                    ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills, 1);
                    break;
                case MONSTER_TYPE.Golden:
                    ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenMonstersKilled, 1);
                    ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills, 1);
                    break;
                case MONSTER_TYPE.Normal:
                    ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills, 1);
                    break;
        }

        // Every regular and boss kill advances daily progress, but killing the daily boss itself
        // goes to KilledDailyMonster instead.
        if(monsterType == MONSTER_TYPE.Normal || monsterType == MONSTER_TYPE.Golden || monsterType == MONSTER_TYPE.Boss || monsterType == MONSTER_TYPE.MiniBoss || monsterType == MONSTER_TYPE.GoldenBoss)
        {
            ManagerBase<DailyMonsterManager>.Instance.IncreaseDailyProgress();
        }
        else if(monsterType == MONSTER_TYPE.DailyBoss)
        {
            ManagerBase<DailyMonsterManager>.Instance.KilledDailyMonster();
        }

        
        // Checking office avatar mission 
        if(monsterType == MONSTER_TYPE.Normal || monsterType == MONSTER_TYPE.Golden) {
            ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.ExpelUmbras, 1);
        }
        else if(monsterType == MONSTER_TYPE.Boss || monsterType == MONSTER_TYPE.MiniBoss || monsterType == MONSTER_TYPE.GoldenBoss) {
            ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.ExpelBosses, 1);
        }
        else if(monsterType == MONSTER_TYPE.DailyBoss) {
            ManagerBase<AvatarMissionManager>.Instance.CheckProgress(DRESS_MISSION_TYPE.ExpelErebus, 1);
        }
    }

    /// <summary>
    /// Entry point when a pooled monster's health runs out. It pays the gold at once, updates
    /// statistics, ends any boss fight, fires the monster ball and kill callback, and hands the
    /// rest of the sequence to OnWaitDeathAnimation.
    /// </summary>
    public void MonsterDied(Monster monster)
    {
        // Go to next progress
        ManagerBase<StageManager>.Instance.SetState(StageManager.STATE.MonsterDied);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ENEMY_DIE);

        UpdateKillCountStatistic(monster.m_monsterType);

        //Reward Stuffs	

        if(monster.m_monsterType == MONSTER_TYPE.MiniBoss || monster.m_monsterType == MONSTER_TYPE.Boss)
        {
            // Only a regular boss or mini boss ends the boss fight; a daily boss death leaves the
            // boss flags alone.
            ManagerBase<PlayerManager>.Instance.m_bossFight = false;
            ManagerBase<PlayerManager>.Instance.m_fightingBoss = false;
            ManagerBase<StageManagerUI>.Instance.DisplayBossButton(false);
            ManagerBase<StageManager>.Instance.StopBossTimer();
        }
            
        // m_currGold is also used as the fey price on the next line, so the fey get the same
        // amount that was just paid.
        ManagerBase<PlayerManager>.Instance.AddGold(monster.m_currGold);

        monster.SetFeyPrice(monster.m_currGold);

        MonsterKill();
        // Reads CurrentMonster, which at this point is still the monster that just died, and
        // launches a ball from its pivot.
        FireDarkBall();
        

        StartCoroutine(OnWaitDeathAnimation(monster));
    }

    /// <summary>
    /// Takes the first inactive ball from the ten-entry pool and fires it from the current
    /// monster's ball pivot.
    /// </summary>
    public void FireDarkBall()
    {
        Monster monster = (Monster)ManagerBase<MonsterManager>.Instance.CurrentMonster;

        MonsterBall ball = null;
        for(int i = 0; i < m_monsterBallPool.Count;i++)
        {
            if(!m_monsterBallPool[i].gameObject.activeSelf)
            {
                ball = m_monsterBallPool[i];
                break;
            }
        }

        ball.Fire(monster.m_monsterBallPivot.position);
    }

    // After monster death animation is completed
    // Call this function!
    // This function will determine who is the next progress (when)
    // Then will synchronize killing other monsters / level / progress
    private int CalculateSplashKilledProgress(Monster prevMonster, int nextProgress, out int killCount, out BigNumber goldCollected)
    {
        // Simulates the monsters that follow the dead one and kills each one that the remaining
        // charge damage can cover. It returns the progress reached, the total kill count (starting
        // at 1 for the monster that already died) and the gold earned by the splash kills.
        goldCollected = BigNumber.ZERO;

        int newProgress = nextProgress;
        // Starting at 1 means that a return value above 1 shows at least one splash kill happened.
        killCount = 1;

        MONSTER_TYPE monType = prevMonster.m_monsterType;

        int chainCount = 0;
        do
        {
            int newLevel = 1;
            BigNumber monsterHP = BigNumber.ONE;
            BigNumber monsterGold = BigNumber.ZERO;

         
            // Each iteration works out the monster that would stand at newProgress, using the same
            // boss rule as GetMonsterType and a fresh golden roll for regular slots.
            int progressCount = ManagerBase<PlayerManager>.Instance.GetProgressCountCustom(newProgress);
            newLevel = CalculationSystem.GetLevelFromProgress(newProgress);
            if (progressCount >= ManagerBase<PlayerManager>.Instance.GetMaxProgress)
            {
                if (newLevel % 5 == 0)
                {
                    monsterHP = CalculationSystem.CalculateMonsterHealth(newLevel, MONSTER_TYPE.Boss);
                    monsterGold = CalculationSystem.CalculateMonsterGold(newLevel, MONSTER_TYPE.Boss);
                    monType = MONSTER_TYPE.Boss;
                }
                else
                {
                    monsterHP = CalculationSystem.CalculateMonsterHealth(newLevel, MONSTER_TYPE.MiniBoss);
                    monsterGold = CalculationSystem.CalculateMonsterGold(newLevel, MONSTER_TYPE.MiniBoss);
                    monType = MONSTER_TYPE.MiniBoss;
                }
            }
            else
            {
                if (CalculateGoldenMonsterChance())
                {
                    monsterHP = CalculationSystem.CalculateMonsterHealth(newLevel, MONSTER_TYPE.Golden);
                    monsterGold = CalculationSystem.CalculateMonsterGold(newLevel, MONSTER_TYPE.Golden);
                    monType = MONSTER_TYPE.Golden;
                }
                else
                {
                    monsterHP = CalculationSystem.CalculateMonsterHealth(newLevel, MONSTER_TYPE.Normal);
                    monsterGold = CalculationSystem.CalculateMonsterGold(newLevel, MONSTER_TYPE.Normal);
                    monType = MONSTER_TYPE.Normal;
                }
            }

            // First, check if remaining atk charge can spread to next monster
            if (m_accessChargeAtkDamage >= monsterHP)
            {
                // Damage is consumed per victim. If the charge is short, the loop breaks and the
                // leftover stays in m_accessChargeAtkDamage.
                m_accessChargeAtkDamage -= monsterHP;
                goldCollected += monsterGold;

                if(monType == MONSTER_TYPE.MiniBoss || monType == MONSTER_TYPE.Boss)
                {
                    // A boss kill jumps to the first slot of the next block of ten. For example,
                    // progress 19 with no reduction gives 20, then 20 / 10 × 10 + 1 = 21; with a
                    // reduction of 3 it gives 23, and that also becomes 21.
                    newProgress = newProgress + 1 + ManagerBase<GlobalStatsManager>.Instance.m_progressDistanceReduced;
                    newProgress = (newProgress / 10 * 10) + 1;
                }
                else
                {
                    newProgress = newProgress + 1;
                }
                killCount++;


                UpdateKillCountStatistic(monType);
            }
            else
            {
                break;
            }

            // Once MaxKillCount is reached, the remaining charge is discarded, so it cannot carry
            // over into later deaths.
            if(killCount >= MaxKillCount)
            {
                m_accessChargeAtkDamage = BigNumber.ZERO;
                break;
            }

            chainCount++;
        }
        while (chainCount < MaxChainCount);


        return newProgress;    
    }

    /// <summary>
    /// Runs the rest of a death: it works out the next progress, waits for the tutorial hold, plays
    /// the death effects, resolves splash kills with dummy monsters, and finally calls
    /// ProgressForward and raises the died event.
    /// </summary>
    IEnumerator OnWaitDeathAnimation(Monster monster)
    {
        // The next progress is fixed from the progress at the moment of death, before any wait, so
        // later changes to m_progress during the hold do not affect it.
        int nextProgress = (int)ManagerBase<PlayerManager>.Instance.m_progress;
        if (monster.m_monsterType == MONSTER_TYPE.MiniBoss || monster.m_monsterType == MONSTER_TYPE.Boss)
        {
            // Same block-of-ten jump as the boss branch in CalculateSplashKilledProgress; for
            // example, progress 39 with no reduction ends at 41, and a normal kill at 39 ends at
            // 40.
            nextProgress = (int)ManagerBase<PlayerManager>.Instance.m_progress + 1 + ManagerBase<GlobalStatsManager>.Instance.m_progressDistanceReduced;
            int mod = (nextProgress / 10 * 10) + 1;
            nextProgress = mod;
        }
        else
        {
            nextProgress = (int)ManagerBase<PlayerManager>.Instance.m_progress + 1;
        }

        // Wait for monster to be killed
        while(m_delayMonsterDeath)
        {
            // Yields once per frame while the tutorial holds the death sequence.
            yield return null;
        }

        ManagerBase<StageManager>.Instance.AnimateProgressForwardBg();

        // Monster dying Animation
        m_monsterDeathParticle.Play();
        // The death animation runs as its own coroutine; only 0.2 seconds pass before the splash
        // phase starts.
        StartCoroutine(monster.MonsterDeathAnimation(true));
        yield return new WaitForSeconds(0.2f);

        // Monster Dying Splash Damage
        // Step 1: Calculate accumulative damage
        int killCount = 1;

        // Splash kills are tried only when charge damage is left over; otherwise killCount stays 1
        // and nextProgress stays as computed above.
        if(m_accessChargeAtkDamage > BigNumber.ZERO)
        {
            BigNumber goldCollected = BigNumber.ZERO;
            nextProgress = CalculateSplashKilledProgress(monster, nextProgress, out killCount, out goldCollected);
            
            // Dummy monsters show the splash kills on screen. Their number follows the kill count
            // up to 10, and above that grows by one for every ten kills.
            if(killCount > 1)
            {
                int spawnDummyCount = 1;
                int splashKillCount = killCount - 1;

                // For example, 7 splash kills give 7 dummies; 55 give 10 + 5 = 15; the largest
                // possible count with MaxKillCount of 100 is 99, which gives 19.
                if(splashKillCount <= 10)
                {
                    spawnDummyCount = splashKillCount;
                }
                else
                {
                    spawnDummyCount = 10 + Mathf.FloorToInt((float)splashKillCount / 10f);
                }

                //cap darth kills
                if(spawnDummyCount > 20)
                {
                    // Sets the upper limit of 20 dummies.
                    spawnDummyCount = 20;
                }

                if(spawnDummyCount < 1)
                {
                    spawnDummyCount = 1;
                }


                // The splash gold is split evenly over the dummies and paid one share per dummy,
                // so the total paid is goldCollected, within the precision of BigNumber division.
                BigNumber goldPerMob = goldCollected / spawnDummyCount;

                // Start Spawning Dmg
                LoopAudioSource loopAudio = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.ENEMY_DIE);
                // Each dummy takes 0.2 seconds, so 15 dummies add about three seconds before the
                // stage moves on.
                for(int i = 0; i < spawnDummyCount; i++)
                {
                    Monster dummyMob = null;
                    // Each dummy's look is rolled separately and does not have to match the type
                    // the splash calculation chose for that slot.
                    if(CalculateGoldenMonsterChance())
                        dummyMob = SpawnDummyMob(ManagerBase<StageManager>.Instance.m_currArea, MONSTER_TYPE.Golden, goldPerMob);
                    else
                        dummyMob = SpawnDummyMob(ManagerBase<StageManager>.Instance.m_currArea, MONSTER_TYPE.Normal, goldPerMob);

                    m_monsterDeathParticle.Play();
                    m_monsterDeathParticle.transform.position = dummyMob.transform.position;
                    ManagerBase<PlayerManager>.Instance.AddGold(goldPerMob);

                    dummyMob.SetFeyPrice(goldPerMob);
                    
                    // Monster dying Animation
                    StartCoroutine(dummyMob.MonsterDeathAnimation(true));

                    yield return new WaitForSeconds(0.2f);
                }

                if(loopAudio != null)
                {
                    ManagerBase<AudioManager>.Instance.ReturnAudioObject(loopAudio, false);
                }
            }
        }

        // The background transition stops only after all dummies have played, so it runs for the
        // whole splash sequence.
        ManagerBase<StageManager>.Instance.StopBackgroundTransition();

        // Wait after monster death animation and accessCharge
        while(m_delayProgressForwardAfterDeath)
        {
            yield return null;
        }

        // Moves the stage on, possibly several slots if splash kills happened, and only then tells
        // subscribers the monster died.
        ManagerBase<StageManager>.Instance.ProgressForward(nextProgress, monster.m_monsterType);
        EventMonsterDied();
    }

    // Additional Function
    // Choosing skins
    private string GetNormalRandomSkinName()
    {
        // Picks a skin uniformly from the current area's list; the integer Range excludes the
        // upper bound, so every index is valid as long as the list is not empty.
        int rand = UnityEngine.Random.Range(0, m_skinsName.Length);
        return m_skinsName[rand];
    }

    /// <summary>
    /// Null-checked raise of m_onMonsterDied, fired once per death after ProgressForward.
    /// </summary>
    public void EventMonsterDied()
    {
        if(m_onMonsterDied != null)
        {
            m_onMonsterDied();
        }
    }

    /// <summary>
    /// Null-checked raise of m_onMonsterDamaged with the damage dealt.
    /// </summary>
    public void EventMonsterDamaged(BigNumber damage)
    {
        if(m_onMonsterDamaged != null)
        {
            m_onMonsterDamaged(damage);
        }
    }

    // Miscellaneous
    public void PrestigeReset()
    {
        // Despawn Limbo Monster
        if(m_limboMonster != null)
        {
            // Flip and rotation are reset before despawning, so the boss comes back from the pool
            // in its default pose.
            m_limboMonster.m_skeletonAnimation.Skeleton.FlipX = false;
            m_limboMonster.m_skeletonAnimation.transform.localEulerAngles = new Vector3(0, 0, 0);
            Despawn(m_limboMonster);
        }


        // All balls are deactivated, which makes every one available to FireDarkBall again.
        for(int i = 0;i < m_monsterBallPool.Count;i++)
        {
            m_monsterBallPool[i].gameObject.SetActive(false);
        }
        m_bossShadowSprite.transform.position = m_bossRetreatHidePoint.position;

        // Running sequences are cancelled before the current monster is despawned, so no pending
        // callback spawns or drops a monster afterwards.
        StopAllTweenAndCoroutines();
        Despawn((Monster)m_currMonster);
    }

    /// <summary>
    /// Asks the current combatant, whatever its type, to recompute its own gold; nothing happens
    /// when no monster is present.
    /// </summary>
    public void RecalculateMonsterGold()
    {
        if(m_currMonster != null)
        {
            Enemy mons = m_currMonster;
            mons.RecalculateGold();
        }
    }

    #region Fey API (Refactor)

    /// <summary>
    /// Takes one fey from the pool for each spawn position on the monster and hands it to the
    /// monster's SetFey with that position.
    /// </summary>
    public void SetFeyInsideMonster(Monster mob)
    {   
        Monster monster = mob;
        Transform[] spawnPositions = monster.m_feySpawnPosList;

        for(int i = 0; i < spawnPositions.Length; i++)
        {
            FeyScript fey = GetFeyFromPool();
            monster.SetFey(fey, spawnPositions[i]);
        }
    }

    private FeyScript GetFeyFromPool()
    {
        // Chooses by ownership, not by active state, so a fey a monster holds stays reserved even
        // while it is hidden.
        for(int i = 0;i < m_feyPool.Count;i++)
        {
            if(!m_feyPool[i].isOwned)
            {
                return m_feyPool[i];
            }
        }

        // When all are owned, a new fey is added to the pool unowned and inactive, so the pool
        // grows with demand and does not fail.
        FeyScript fey = GameObject.Instantiate(m_feyPrefab).GetComponent<FeyScript>();
        fey.transform.parent = m_feyContainer.transform;
        fey.gameObject.SetActive(false);
        fey.isOwned = false;
        m_feyPool.Add(fey);

        return fey;
    }

    /// <summary>
    /// Releases a fey back to the pool: it clears ownership, resets rotation, re-parents it to the
    /// fey container and hides it.
    /// </summary>
    public void ReturnFey(FeyScript feyObj)
    {
        feyObj.isOwned = false;
        feyObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
        feyObj.transform.SetParent(m_feyContainer.transform);
        feyObj.gameObject.SetActive(false);
    }

    //Relic Stuff
    public void SetRelicInsideMonster()
    {   
        // Places one relic at the current monster's first fey spawn position; the loop acts only
        // on index 0 and then breaks. A monster with no spawn positions gets no relic.
        Monster monster = (Monster)CurrentMonster;
        Transform[] spawnPositions = monster.m_feySpawnPosList;

        GameObject relicPrefab = (GameObject)Resources.Load("Objects/RelicPrefab");

        for(int i = 0; i < spawnPositions.Length; i++)
        {
            if(i == 0)
            {
                GameObject relicObj = GameObject.Instantiate(relicPrefab);
                monster.SetRelic(relicObj, spawnPositions[i]);
                break;
            }
        }
    }


    /// <summary>
    /// Broader than IsBoss: it treats daily and golden bosses as bosses as well as regular bosses
    /// and mini bosses.
    /// </summary>
    public bool IsCurrentMonsterBossType()
    {
        MONSTER_TYPE cmstType = CurrentMonster.m_monsterType;

        switch(cmstType)
        {
            case MONSTER_TYPE.Boss:
            case MONSTER_TYPE.DailyBoss:
            case MONSTER_TYPE.GoldenBoss:
            case MONSTER_TYPE.MiniBoss:
                return true;

            default:
            return false;
        }
    }

    #endregion


}
