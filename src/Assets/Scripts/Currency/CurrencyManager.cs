/*
 * Pools and spawns animated currency drops (coins, pearls, angel pearls, relics, keys) and turns
 * their return into batched display credits. At init it loads one prefab per kind, builds inactive
 * copies under a single container object and starts a repeating CheckPoolAmount timer. Each public
 * Create...Particles method splits a total into several drops. Each drop is taken through
 * GetFromPool, which builds a fresh active object when a list is empty. A drop handed back through
 * PoolObject adds its value to a running total, and CheckPoolAmount later passes those totals to
 * PlayerManager and resets them to zero.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// InitManager must run before any spawn or pool call, because the prefabs, the container and the
/// per-type lists are all created there.
/// </summary>
public class CurrencyManager : ManagerBase<CurrencyManager>
{
    /// <summary>
    /// Number of inactive coins PopulatePool builds up front. It is serialized, so the Inspector
    /// value overrides the 25 set here.
    /// </summary>
    [SerializeField]
    private int m_initialCoinsSpawnCap = 25;
    /// <summary>
    /// Number of pre-built copies for each non-coin kind. It is not serialized, so it stays at 10
    /// unless the code changes it.
    /// </summary>
    private int m_defaultSpawnCap = 10;
    /// <summary>
    /// Relics currently out of the pool: CreateRelicDrop adds each spawned relic and PoolObject
    /// removes it on return.
    /// </summary>
    public List<LootableRelic> m_spawnRelic = new List<LootableRelic>();

    private GameObject m_coinDropPrefab;
    private GameObject m_pearlDropPrefab;
    private GameObject m_relicPrefab;
    private GameObject m_angelPearlPrefab;
    private GameObject m_keyPrefab;
    /// <summary>
    /// Parent for every drop, whether pooled, freshly built or returned; created in InitManager.
    /// </summary>
    private Transform m_myObjectPoolTransform;
    /// <summary>
    /// Per currency type, the inactive drops ready for reuse. GetFromPool removes an object while
    /// it is in use, and only PoolObject puts it back.
    /// </summary>
    private Dictionary<CurrencyType, List<LootableBase>> m_lootablePool = new Dictionary<CurrencyType, List<LootableBase>>();
    /// <summary>
    /// Value of drops returned since the last CheckPoolAmount run. The gem total below collects
    /// both pearls and angel pearls.
    /// </summary>
    private BigNumber m_pooledGoldAmount = (BigNumber)0;
    private int m_pooledGemAmount;
    private int m_pooledRelicAmount;
    private int m_pooledLightSeedAmount;
    public int m_coinPickupSFXCounter;

    #region Currency Manager Methods
    /// <summary>
    /// Order matters here: the prefabs and the container must exist before PopulatePool
    /// instantiates copies and parents them. The timer then runs CheckPoolAmount every 0.25
    /// seconds, starting with no delay.
    /// </summary>
    protected override void InitManager()
    {
        m_coinDropPrefab = Resources.Load("Objects/CoinDropPrefab") as GameObject;
        m_pearlDropPrefab = Resources.Load("Objects/PearlDropPrefab") as GameObject;
        m_relicPrefab = Resources.Load("Objects/RelicDropPrefab") as GameObject;
        m_angelPearlPrefab = Resources.Load("Objects/AngelPearlDropPrefab") as GameObject;
        m_keyPrefab = Resources.Load("Objects/KeyDropPrefab") as GameObject;
        m_myObjectPoolTransform = new GameObject("CurrencyPoolContainer").transform;
        // The method is looked up by its string name, so renaming CheckPoolAmount without updating
        // this string silently stops the flushing.
        InvokeRepeating("CheckPoolAmount", 0, .25f);
        PopulatePool();    
    }
    
    protected override void StartManager()
    {
        
    }

    /// <summary>
    /// Deactivates the drop, re-parents it, makes it available again and records its value for the
    /// next flush. The indexer throws if no list exists for the type. PopulatePool creates lists
    /// for coins, pearls, relics, angel pearls and keys. Keys add no value.
    /// </summary>
    public void PoolObject(LootableBase loot)
    {
        loot.gameObject.SetActive(false);
        loot.transform.SetParent(m_myObjectPoolTransform);
        m_lootablePool[loot.m_myCurrencyType].Add(loot);
        if (loot.m_myCurrencyType == CurrencyType.COIN)
            m_pooledGoldAmount += (loot as LootableCoin).m_amount;
        else if (loot.m_myCurrencyType == CurrencyType.PEARLS)
            m_pooledGemAmount += (loot as LootablePearl).m_amount;
        else if (loot.m_myCurrencyType == CurrencyType.RELIC) {
            m_pooledRelicAmount += (loot as LootableRelic).m_relicValue;
            // Keeps m_spawnRelic limited to relics that have not yet returned.
            m_spawnRelic.Remove(loot as LootableRelic);
        } else if (loot.m_myCurrencyType == CurrencyType.ANGEL_PEARL)
            m_pooledGemAmount += (loot as LootablePearl).m_amount;
        else if (loot.m_myCurrencyType == CurrencyType.LIGHT_SEED)
            m_pooledLightSeedAmount += (loot as LootableLightSeed).m_amount;
    }

    /// <summary>
    /// Hands out the first pooled object, activated and removed from the list so it cannot be
    /// handed out twice. If the list is empty, a new active object is built instead and not listed;
    /// it joins the pool only when PoolObject receives it. Unmatched types log a warning and return
    /// null.
    /// </summary>
    public LootableBase GetFromPool(CurrencyType type)
    {
        if (m_lootablePool.ContainsKey(type))
        {
            if (m_lootablePool[type].Count > 0)
            {
                LootableBase reserve = m_lootablePool[type][0];
                reserve.gameObject.SetActive(true);
                m_lootablePool[type].RemoveAt(0);
                return reserve;
            }
            else
            {
                switch (type)
                {
                    case CurrencyType.COIN:
                        // Passing true makes the new coin active and keeps it out of the list,
                        // since it goes straight to the caller.
                        return InstantiateCoins(true).GetComponent<LootableBase>();
                    case CurrencyType.PEARLS:
                        return InstantiatePearl(true).GetComponent<LootableBase>();
                    case CurrencyType.RELIC:
                        return InstantiateRelic(true).GetComponent<LootableBase>();
                    case CurrencyType.ANGEL_PEARL:
                        return InstantiateAngelPearl(true).GetComponent<LootableBase>();
                    case CurrencyType.KEYS:
                        return InstantiateKey(true).GetComponent<LootableBase>();
                    default:
                        // Reached for a type that has a list but no instantiate case below.
                        Debug.LogWarningFormat("<b>" + this.name + " --> Declare Case to Handle Missing Type From Pool</b> : " + type);
                        return null;
                }
            }

        }
        else
        {
            Debug.LogWarningFormat("<b>" + this.name + " --> Object Missing From Pool</b> : " + type);
            return null;
        }
    }

    /// <summary>
    /// Batches every return within a 0.25 s window into one call per currency. For example, coins
    /// worth 4, 3 and 3 returning in one window produce a single AddDisplayGold(10). Each total is
    /// reset only after it has been sent.
    /// </summary>
    public void CheckPoolAmount()
    {
        if (m_pooledGoldAmount > BigNumber.ZERO)
        {
            PlayerManager.Instance.AddDisplayGold(m_pooledGoldAmount);
            m_pooledGoldAmount = BigNumber.ZERO;
        }
        if(m_pooledGemAmount > 0)
        {
            PlayerManager.Instance.AddDisplayGems(m_pooledGemAmount, false);
            m_pooledGemAmount = 0;
        }
        if(m_pooledRelicAmount > 0)
        {
            PlayerManager.Instance.AddDisplayRelic(m_pooledRelicAmount);
            m_pooledRelicAmount = 0;
        }
    }

    /// <summary>
    /// coins drops
    /// </summary>
    public void CreateCoinParticles(BigNumber totalAmount, int numberOfCoins, Vector3 spawnPosition, Transform targetTransform)
    {
        // Skipped entirely during prestige and for non-positive totals. The sound plays once per
        // call, not once per drop.
        if (PrestigeManager.Instance.isPrestiging) return;
        if (totalAmount <= BigNumber.ZERO)
            return;
        AudioManager.Instance.PlaySFX(AudioDefination.STARDUST_PICKUP, 0);
        BigNumber res = BigNumber.Round(totalAmount);
        // There are never more drops than whole units: a total of 2 with 5 coins requested gives 2
        // drops of 1.
        if ((BigNumber)numberOfCoins > res)
        {
            numberOfCoins = res.ToInt32();
        }
        // Worked split: total 10.4 rounds to res 10. With 3 coins, amount = Floor(10/3) = 3 and
        // the remainder tot = 10 - 9 = 1.
        BigNumber amount = BigNumber.Floor(res / numberOfCoins);
        BigNumber tot = BigNumber.Round(res - (amount * numberOfCoins));
        int roundOffCoin = tot.ToInt32();
        BigNumber singleAmount = new BigNumber();
        for (int i = 0; i < numberOfCoins; i++)
        {
            // The first roundOffCoin drops carry one extra unit, so for 10 over 3 the drops are 4,
            // 3, 3 and always sum to res.
            if (roundOffCoin > i)
                singleAmount = BigNumber.ONE;
            else
                singleAmount = BigNumber.ZERO;
            CreateCoinDrop(amount + singleAmount, spawnPosition, targetTransform);
        }
    }

    /// <summary>
    /// Same split and gates as CreateCoinParticles. Drops keep the caller's z and have
    /// m_stayOnScreen false.
    /// </summary>
    public void CreateUICoinParticles(BigNumber totalAmount, int numberOfCoins, Vector3 spawnPosition, Transform targetTransform)
    {
        if (PrestigeManager.Instance.isPrestiging) return;
        if (totalAmount <= BigNumber.ZERO)
            return;
        AudioManager.Instance.PlaySFX(AudioDefination.STARDUST_PICKUP, 0);
        BigNumber res = BigNumber.Round(totalAmount);
        if ((BigNumber)numberOfCoins > res)
        {
            numberOfCoins = res.ToInt32();
        }
        BigNumber amount = BigNumber.Floor(res / numberOfCoins);
        BigNumber tot = BigNumber.Round(res - (amount * numberOfCoins));
        int roundOffCoin = tot.ToInt32();
        BigNumber singleAmount = new BigNumber();
        for (int i = 0; i < numberOfCoins; i++)
        {
            if (roundOffCoin > i)
                singleAmount = BigNumber.ONE;
            else
                singleAmount = BigNumber.ZERO;
            CreateUICoinDrop(amount + singleAmount, spawnPosition, targetTransform);
        }
    }

    /// <summary>
    /// Same split as CreateCoinParticles. The drops use a 180–240 explosion angle range.
    /// </summary>
    public void CreateFeyCoinParticles(BigNumber totalAmount, int numberOfCoins, Vector3 spawnPosition, Transform targetTransform)
    {
        if (PrestigeManager.Instance.isPrestiging) return;
        if (totalAmount <= BigNumber.ZERO)
            return;
        AudioManager.Instance.PlaySFX(AudioDefination.STARDUST_PICKUP, 0);
        BigNumber res = BigNumber.Round(totalAmount);
        if ((BigNumber)numberOfCoins > res)
        {
            numberOfCoins = res.ToInt32();
        }
        BigNumber amount = BigNumber.Floor(res / numberOfCoins);
        BigNumber tot = BigNumber.Round(res - (amount * numberOfCoins));
        int roundOffCoin = tot.ToInt32();
        BigNumber singleAmount = new BigNumber();
        for (int i = 0; i < numberOfCoins; i++)
        {
            if (roundOffCoin > i)
                singleAmount = BigNumber.ONE;
            else
                singleAmount = BigNumber.ZERO;
            CreateFeyCoinDrop(amount + singleAmount, spawnPosition, targetTransform);
        }
    }

    /// <summary>
    /// Same split as CreateCoinParticles. A non-null callback is attached to every drop, not just
    /// to one.
    /// </summary>
    public void CreateGoldTalent2CoinParticles(BigNumber totalAmount, int numberOfCoins, Vector3 spawnPosition, Transform targetTransform, System.Action<ExplosionParticle> callback = null)
    {
        if (PrestigeManager.Instance.isPrestiging) return;
        if (totalAmount <= BigNumber.ZERO)
            return;
        AudioManager.Instance.PlaySFX(AudioDefination.STARDUST_PICKUP, 0);
        BigNumber res = BigNumber.Round(totalAmount);
        if ((BigNumber)numberOfCoins > res)
        {
            numberOfCoins = res.ToInt32();
        }
        BigNumber amount = BigNumber.Floor(res / numberOfCoins);
        BigNumber tot = BigNumber.Round(res - (amount * numberOfCoins));
        int roundOffCoin = tot.ToInt32();
        BigNumber singleAmount = new BigNumber();
        for (int i = 0; i < numberOfCoins; i++)
        {
            if (roundOffCoin > i)
                singleAmount = BigNumber.ONE;
            else
                singleAmount = BigNumber.ZERO;
            CreateGoldTalent2CoinDrop(amount + singleAmount, spawnPosition, targetTransform, callback);
        }
    }

    /// <summary>
    /// Same split as CreateCoinParticles. The drops use full-circle angles, stay on screen and get
    /// a non-null callback.
    /// </summary>
    public void CreateStardustRainGoldParticles(BigNumber totalAmount, int numberOfCoins, Vector3 spawnPosition, Transform targetTransform, System.Action<ExplosionParticle> callback = null)
    {
        if (PrestigeManager.Instance.isPrestiging) return;
        if (totalAmount <= BigNumber.ZERO)
            return;
        AudioManager.Instance.PlaySFX(AudioDefination.STARDUST_PICKUP, 0);
        BigNumber res = BigNumber.Round(totalAmount);
        if ((BigNumber)numberOfCoins > res)
        {
            numberOfCoins = res.ToInt32();
        }
        BigNumber amount = BigNumber.Floor(res / numberOfCoins);
        BigNumber tot = BigNumber.Round(res - (amount * numberOfCoins));
        int roundOffCoin = tot.ToInt32();
        BigNumber singleAmount = new BigNumber();
        for (int i = 0; i < numberOfCoins; i++)
        {
            if (roundOffCoin > i)
                singleAmount = BigNumber.ONE;
            else
                singleAmount = BigNumber.ZERO;
            CreateStardustRainCoinDrop(amount + singleAmount, spawnPosition, targetTransform, callback);
        }
    }

    /// <summary>
    /// Same split as CreateCoinParticles. Here the callback has no default, so callers must pass
    /// one or null explicitly.
    /// </summary>
    public void CreateStarLanternAbsorbCoinParticles(BigNumber totalAmount, int numberOfCoins, Vector3 spawnPosition, Transform targetTransform, System.Action<ExplosionParticle> callback)
    {
        if (PrestigeManager.Instance.isPrestiging) return;
        if (totalAmount <= BigNumber.ZERO)
            return;
        AudioManager.Instance.PlaySFX(AudioDefination.STARDUST_PICKUP, 0);
        BigNumber res = BigNumber.Round(totalAmount);
        if ((BigNumber)numberOfCoins > res)
        {
            numberOfCoins = res.ToInt32();
        }
        BigNumber amount = BigNumber.Floor(res / numberOfCoins);
        BigNumber tot = BigNumber.Round(res - (amount * numberOfCoins));
        int roundOffCoin = tot.ToInt32();
        BigNumber singleAmount = new BigNumber();
        for (int i = 0; i < numberOfCoins; i++)
        {
            if (roundOffCoin > i)
                singleAmount = BigNumber.ONE;
            else
                singleAmount = BigNumber.ZERO;
            CreateStarLanternAbsorbCoinDrop(amount + singleAmount, spawnPosition, targetTransform, callback);
        }
    }

    /// <summary>
    /// Same split as CreateCoinParticles. The drops use a 90–270 angle range and keep the caller's
    /// z.
    /// </summary>
    public void CreateStarLanternCoinParticles(BigNumber totalAmount, int numberOfCoins, Vector3 spawnPosition, Transform targetTransform, System.Action<ExplosionParticle> callback = null)
    {
        if (PrestigeManager.Instance.isPrestiging) return;
        if (totalAmount <= BigNumber.ZERO)
            return;
        AudioManager.Instance.PlaySFX(AudioDefination.STARDUST_PICKUP, 0);
        BigNumber res = BigNumber.Round(totalAmount);
        if ((BigNumber)numberOfCoins > res)
        {
            numberOfCoins = res.ToInt32();
        }
        BigNumber amount = BigNumber.Floor(res / numberOfCoins);
        BigNumber tot = BigNumber.Round(res - (amount * numberOfCoins));
        int roundOffCoin = tot.ToInt32();
        BigNumber singleAmount = new BigNumber();
        for (int i = 0; i < numberOfCoins; i++)
        {
            if (roundOffCoin > i)
                singleAmount = BigNumber.ONE;
            else
                singleAmount = BigNumber.ZERO;
            CreateStarLanternCoinDrop(amount + singleAmount, spawnPosition, targetTransform, callback);
        }
    }

    /// <summary>
    /// Same split as CreateCoinParticles. The drops use a 110–250 angle range and a forced z.
    /// </summary>
    public void CreateStardustStormCoins(BigNumber totalAmount, int numberOfCoins, Vector3 spawnPosition, Transform targetTransform)
    {
        if (PrestigeManager.Instance.isPrestiging) return;
        if (totalAmount <= BigNumber.ZERO)
            return;
        AudioManager.Instance.PlaySFX(AudioDefination.STARDUST_PICKUP, 0);
        BigNumber res = BigNumber.Round(totalAmount);
        if ((BigNumber)numberOfCoins > res)
        {
            numberOfCoins = res.ToInt32();
        }
        BigNumber amount = BigNumber.Floor(res / numberOfCoins);
        BigNumber tot = BigNumber.Round(res - (amount * numberOfCoins));
        int roundOffCoin = tot.ToInt32();
        BigNumber singleAmount = new BigNumber();
        for (int i = 0; i < numberOfCoins; i++)
        {
            if (roundOffCoin > i)
                singleAmount = BigNumber.ONE;
            else
                singleAmount = BigNumber.ZERO;
            CreateStardustStormCoinDrop(amount + singleAmount, spawnPosition, targetTransform);
        }
    }

    /// <summary>
    /// Create Pearl Drop
    /// </summary>
    public void CreatePearlParticle(int numberOfCoins, int amount, Vector3 spawnPosition, Transform targetTransform, bool checkPrestige = true)
    {
        // Passing checkPrestige false lets pearls spawn during prestige. Unlike coins, the whole
        // remainder goes to the last drop: amount 7 over 3 drops gives 2, 2 and 3.
        if (checkPrestige && PrestigeManager.Instance.isPrestiging) return;
        AudioManager.Instance.PlaySFX(AudioDefination.GEM_PICKUP, 0);
        // Clamps the drop count to the amount: amount 2 with 5 requested gives 2 drops of 1. When
        // the two are equal, each drop carries 1.
        if (amount <= (int)numberOfCoins)
            numberOfCoins = amount;
        int total = amount;
        int res = amount / (int)numberOfCoins;
        int roundOffCoin = total - (res * (int)numberOfCoins);
        for (int i = 0; i < numberOfCoins; i++)
        {
            if (i == numberOfCoins - 1)
                CreatePearlDrop(res + roundOffCoin, spawnPosition, targetTransform);
            else
                CreatePearlDrop(res, spawnPosition, targetTransform);
        }
        // The gem panel is opened after all drops are spawned.
        StageManagerUI.Instance.m_menuUI.OpenPanel(PANEL_TYPE.Gem, true);
    }

    /// <summary>
    /// Create Angel Pearl Drop
    /// </summary>
    public void CreateAngelPearlParticle(int numberOfCoins, int amount, Vector3 spawnPosition, Transform targetTransform, bool checkPrestige = true)
    {
        if (checkPrestige && PrestigeManager.Instance.isPrestiging) return;
        AudioManager.Instance.PlaySFX(AudioDefination.GEM_PICKUP, 0);
        // There is no clamp here, unlike pearls: amount 2 over 5 drops gives res 0, so four drops
        // of 0 and a last drop of 2.
        int total = amount;
        int res = amount / (int)numberOfCoins;
        int roundOffCoin = total - (res * (int)numberOfCoins);
        for (int i = 0; i < numberOfCoins; i++)
        {
            if (i == numberOfCoins - 1)
                CreateAngelPearlDrop(res + roundOffCoin, spawnPosition, targetTransform);
            else
                CreateAngelPearlDrop(res, spawnPosition, targetTransform);
        }
        StageManagerUI.Instance.m_menuUI.OpenPanel(PANEL_TYPE.Gem, true);
    }

    /// <summary>
    /// Creating Keys 
    /// </summary>
    public void CreateKeyParticle(int numberOfKeys, float timeDecrease, Vector3 spawnPosition, Transform targetTransform)
    {
        // Every key drop gets the same timeDecrease. With a count of zero or less, nothing spawns
        // but the sound still plays.
        if (PrestigeManager.Instance.isPrestiging) return;
        AudioManager.Instance.PlaySFX(AudioDefination.GEM_PICKUP, 0);
        for (int i = 0; i < numberOfKeys; i++)
        {
            CreateKeyDrop(timeDecrease, spawnPosition, targetTransform);
        }
    }

    /// <summary>
    /// Create Relic Droplet
    /// </summary>
    public void CreateRelicParticle(int amount, Vector3 spawnPosition, Transform targetTransform, bool checkPrestige = true, float size = 2.0f)
    {
        if (checkPrestige && PrestigeManager.Instance.isPrestiging) return;
        int numberOfCoins = 0;
        int rest = 0;
        // The drop count comes from the amount. Amount 4 gives 4 drops of 1. Amount 50 gives 8
        // drops: rest 6, roundOffCoin 2, last drop 8. Amount 250 gives 10 drops of 25. From 1000
        // up, 15 drops are used.
        if(amount < 6)
            numberOfCoins = amount;
        else if (amount < 100)
            numberOfCoins = 8;
        else if (amount < 1000)
            numberOfCoins = 10;
        else
            numberOfCoins = 15;
        rest = amount / (int)numberOfCoins;
        int roundOffCoin = amount - (rest * (int)numberOfCoins);
        for (int i = 0; i < numberOfCoins; i++)
        {
            // The last relic drop also takes the remainder, so the drop values always sum to
            // amount.
            if (i == numberOfCoins - 1)
                CreateRelicDrop(rest + roundOffCoin, spawnPosition, targetTransform, size);
            else
                CreateRelicDrop(rest, spawnPosition, targetTransform, size);
        }
        // The relic panel opens after spawning.
        StageManagerUI.Instance.m_menuUI.OpenPanel(PANEL_TYPE.Relic, true);
    }

    /// <summary>
    /// With the defaults this builds 25 coins plus 10 each of pearls, relics, angel pearls and
    /// keys, 65 inactive objects in all. It also creates the per-type lists that PoolObject and
    /// GetFromPool index into.
    /// </summary>
    void PopulatePool()
    {
        for (int i = 0; i < m_initialCoinsSpawnCap; i++)
        {
            InstantiateCoins(false);
        }
        for (int i = 0; i < m_defaultSpawnCap; i++)
        {
            InstantiatePearl(false);
            InstantiateRelic(false);
            InstantiateAngelPearl(false);
            InstantiateKey(false);
        }
    }

    /// <summary>
    /// Builds one copy under the container and sets whether it is active. The list for the type is
    /// created on the first call even for active copies, so a later PoolObject call finds it. Only
    /// inactive copies are added to the list.
    /// </summary>
    GameObject InstantiateCoins(bool isActive)
    {
        GameObject coin = GameObject.Instantiate(m_coinDropPrefab);
        coin.transform.SetParent(m_myObjectPoolTransform);
        coin.SetActive(isActive);
        if (m_lootablePool.ContainsKey(CurrencyType.COIN))
        {
            if (!isActive)
                m_lootablePool[CurrencyType.COIN].Add(coin.GetComponent<LootableBase>());
        }
        else
        {
            m_lootablePool.Add(CurrencyType.COIN, new List<LootableBase>());
            if (!isActive)
                m_lootablePool[CurrencyType.COIN].Add(coin.GetComponent<LootableBase>());
        }
        return coin;
    }

    /// <summary>
    /// Same pattern as InstantiateCoins, for pearls.
    /// </summary>
    GameObject InstantiatePearl(bool isActive)
    {
        GameObject pearl = GameObject.Instantiate(m_pearlDropPrefab);
        pearl.transform.SetParent(m_myObjectPoolTransform);
        pearl.SetActive(isActive);
        if (m_lootablePool.ContainsKey(CurrencyType.PEARLS))
        {
            if (!isActive)
                m_lootablePool[CurrencyType.PEARLS].Add(pearl.GetComponent<LootableBase>());
        }
        else
        {
            m_lootablePool.Add(CurrencyType.PEARLS, new List<LootableBase>());
            if (!isActive)
                m_lootablePool[CurrencyType.PEARLS].Add(pearl.GetComponent<LootableBase>());
        }

        return pearl;
    }

    /// <summary>
    /// Same pattern as InstantiateCoins, for angel pearls, kept under their own type.
    /// </summary>
    GameObject InstantiateAngelPearl(bool isActive)
    {
        GameObject pearl = GameObject.Instantiate(m_angelPearlPrefab);
        pearl.transform.SetParent(m_myObjectPoolTransform);
        pearl.SetActive(isActive);
        if (m_lootablePool.ContainsKey(CurrencyType.ANGEL_PEARL))
        {
            if (!isActive)
                m_lootablePool[CurrencyType.ANGEL_PEARL].Add(pearl.GetComponent<LootableBase>());
        }
        else
        {
            m_lootablePool.Add(CurrencyType.ANGEL_PEARL, new List<LootableBase>());
            if (!isActive)
                m_lootablePool[CurrencyType.ANGEL_PEARL].Add(pearl.GetComponent<LootableBase>());
        }

        return pearl;
    }

    /// <summary>
    /// Same pattern as InstantiateCoins, for relics.
    /// </summary>
    GameObject InstantiateRelic(bool isActive)
    {
        GameObject relic = GameObject.Instantiate(m_relicPrefab);
        relic.transform.SetParent(m_myObjectPoolTransform);
        relic.SetActive(isActive);
        if (m_lootablePool.ContainsKey(CurrencyType.RELIC))
        {
            if (!isActive)
                m_lootablePool[CurrencyType.RELIC].Add(relic.GetComponent<LootableBase>());
        }
        else
        {
            m_lootablePool.Add(CurrencyType.RELIC, new List<LootableBase>());
            if (!isActive)
                m_lootablePool[CurrencyType.RELIC].Add(relic.GetComponent<LootableBase>());
        }
        return relic;
    }

    /// <summary>
    /// Same pattern as InstantiateCoins, for keys.
    /// </summary>
    GameObject InstantiateKey(bool isActive)
    {
        GameObject key = GameObject.Instantiate(m_keyPrefab);
        key.transform.SetParent(m_myObjectPoolTransform);
        key.SetActive(isActive);
        if (m_lootablePool.ContainsKey(CurrencyType.KEYS))
        {
            if (!isActive)
                m_lootablePool[CurrencyType.KEYS].Add(key.GetComponent<LootableBase>());
        }
        else
        {
            m_lootablePool.Add(CurrencyType.KEYS, new List<LootableBase>());
            if (!isActive)
                m_lootablePool[CurrencyType.KEYS].Add(key.GetComponent<LootableBase>());
        }
        return key;
    }
    #endregion

    #region Creating Drop Methods
    //InUImode
    void CreateUICoinDrop(BigNumber amount, Vector3 startPosition, Transform targetTransform)
    {
        // The coin keeps the caller's full position, including z. It gets a random scale between
        // 0.75 and 1 and a random z rotation, so every reuse looks different.
        LootableCoin lootableCoin = GetFromPool(CurrencyType.COIN) as LootableCoin;
        lootableCoin.SetTargetTransform(targetTransform);
        lootableCoin.SetExplosionAngle(0,360);
        lootableCoin.m_amount = amount;
        lootableCoin.m_stayOnScreen = false;
        Transform lootableTransform = lootableCoin.transform;
        lootableTransform.position = startPosition;
        lootableTransform.transform.localScale = Vector3.one * Random.Range(.75f, 1);
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }
    /// <summary>
    /// Matches the UI drop, except that z is forced to -370. Because Vector3 is a struct, the
    /// caller's vector is not changed.
    /// </summary>
    void CreateCoinDrop(BigNumber amount, Vector3 startPosition, Transform targetTransform)
    {
        LootableCoin lootableCoin = GetFromPool(CurrencyType.COIN) as LootableCoin;
        lootableCoin.SetTargetTransform(targetTransform);
        lootableCoin.SetExplosionAngle(0, 360);
        lootableCoin.m_amount = amount;
        lootableCoin.m_stayOnScreen = true;
        Transform lootableTransform = lootableCoin.transform;
        startPosition.z = -370;
        lootableTransform.position = startPosition;
        lootableTransform.transform.localScale = Vector3.one * Random.Range(.75f, 1);
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }

    /// <summary>
    /// Same as CreateCoinDrop except for the narrower 180–240 explosion angle range.
    /// </summary>
    void CreateFeyCoinDrop(BigNumber amount, Vector3 startPosition, Transform targetTransform)
    {
        LootableCoin lootableCoin = GetFromPool(CurrencyType.COIN) as LootableCoin;
        lootableCoin.SetTargetTransform(targetTransform);
        lootableCoin.SetExplosionAngle(180, 240);
        lootableCoin.m_amount = amount;
        lootableCoin.m_stayOnScreen = true;
        Transform lootableTransform = lootableCoin.transform;
        startPosition.z = -370;
        lootableTransform.position = startPosition;
        lootableTransform.transform.localScale = Vector3.one * Random.Range(.75f, 1);
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }

    /// <summary>
    /// Scale ranges from 0.5 to 1, and m_stayOnScreen is false. The callback is set only when
    /// non-null, so a reused coin keeps whatever callback it was given before.
    /// </summary>
    void CreateGoldTalent2CoinDrop(BigNumber amount, Vector3 startPosition, Transform targetTransform, System.Action<ExplosionParticle> callback)
    {
        LootableCoin lootableCoin = GetFromPool(CurrencyType.COIN) as LootableCoin;
        lootableCoin.m_amount = amount;
        lootableCoin.SetTargetTransform(targetTransform);
        lootableCoin.SetExplosionAngle(0, 360);
        lootableCoin.m_stayOnScreen = false;
        if(callback != null)
            lootableCoin.m_explosionParticle.SetCallbackOnParticleReached(callback);
        Transform lootableTransform = lootableCoin.transform;
        startPosition.z = -370;
        lootableTransform.position = startPosition;
        lootableTransform.transform.localScale = Vector3.one * Random.Range(.5f, 1);
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }

    /// <summary>
    /// Like the talent drop, but with m_stayOnScreen true.
    /// </summary>
    void CreateStardustRainCoinDrop(BigNumber amount, Vector3 startPosition, Transform targetTransform, System.Action<ExplosionParticle> callback)
    {
        LootableCoin lootableCoin = GetFromPool(CurrencyType.COIN) as LootableCoin;
        lootableCoin.m_amount = amount;
        lootableCoin.SetTargetTransform(targetTransform);
        lootableCoin.SetExplosionAngle(0, 360);
        lootableCoin.m_stayOnScreen = true;
        if (callback != null)
            lootableCoin.m_explosionParticle.SetCallbackOnParticleReached(callback);
        Transform lootableTransform = lootableCoin.transform;
        startPosition.z = -370;
        lootableTransform.position = startPosition;
        lootableTransform.transform.localScale = Vector3.one * Random.Range(.5f, 1);
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }
    /// <summary>
    /// Uses a narrow -45 to 45 angle range and a small 0.25–0.5 scale, and keeps the caller's z.
    /// </summary>
    void CreateStarLanternAbsorbCoinDrop(BigNumber amount, Vector3 startPosition, Transform targetTransform, System.Action<ExplosionParticle> callback)
    {
        LootableCoin lootableCoin = GetFromPool(CurrencyType.COIN) as LootableCoin;
        lootableCoin.m_amount = amount;
        lootableCoin.SetTargetTransform(targetTransform);
        lootableCoin.SetExplosionAngle(-45, 45);
        lootableCoin.m_stayOnScreen = false;
        if(callback!=null)
            lootableCoin.m_explosionParticle.SetCallbackOnParticleReached(callback);
        Transform lootableTransform = lootableCoin.transform;
        lootableTransform.position = startPosition;
        lootableTransform.transform.localScale = Vector3.one * Random.Range(0.25f, .5f);
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }

    /// <summary>
    /// Uses a 90–270 angle range and a 0.7–1 scale, and keeps the caller's z.
    /// </summary>
    void CreateStarLanternCoinDrop(BigNumber amount, Vector3 startPosition, Transform targetTransform, System.Action<ExplosionParticle> callback)
    {
        LootableCoin lootableCoin = GetFromPool(CurrencyType.COIN) as LootableCoin;
        lootableCoin.m_amount = amount;
        lootableCoin.SetTargetTransform(targetTransform);
        lootableCoin.SetExplosionAngle(90, 270);
        lootableCoin.m_stayOnScreen = true;
        if (callback != null)
            lootableCoin.m_explosionParticle.SetCallbackOnParticleReached(callback);
        Transform lootableTransform = lootableCoin.transform;
        lootableTransform.position = startPosition;
        lootableTransform.transform.localScale = Vector3.one * Random.Range(0.7f, 1f);
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }

    /// <summary>
    /// Uses a 110–250 angle range, a 0.7–1 scale and z forced to -370. No callback is attached.
    /// </summary>
    void CreateStardustStormCoinDrop(BigNumber amount, Vector3 startPosition, Transform targetTransform)
    {
        LootableCoin lootableCoin = GetFromPool(CurrencyType.COIN) as LootableCoin;
        lootableCoin.m_amount = amount;
        lootableCoin.SetTargetTransform(targetTransform);
        lootableCoin.SetExplosionAngle(110, 250);
        lootableCoin.m_stayOnScreen = true;
        Transform lootableTransform = lootableCoin.transform;
        startPosition.z = -370;
        lootableTransform.position = startPosition;
        lootableTransform.transform.localScale = Vector3.one * Random.Range(0.7f, 1f);
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }

    /// <summary>
    /// Pearl, angel pearl, key and relic drops set no scale, unlike coins.
    /// </summary>
    void CreatePearlDrop(int amount, Vector3 startPosition, Transform targetTransform)
    {
        LootablePearl lootablePearl = GetFromPool(CurrencyType.PEARLS) as LootablePearl;
        lootablePearl.m_amount = amount;
        lootablePearl.SetTargetTransform(targetTransform);
        Transform lootableTransform = lootablePearl.transform;
        lootableTransform.position = startPosition;
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }

    void CreateAngelPearlDrop(int amount, Vector3 startPosition, Transform targetTransform)
    {
        // Taken from the ANGEL_PEARL list but cast to LootablePearl, the same cast PoolObject uses
        // to read its amount back.
        LootablePearl lootableAngelPearl = GetFromPool(CurrencyType.ANGEL_PEARL) as LootablePearl;
        lootableAngelPearl.m_amount = amount;
        lootableAngelPearl.SetTargetTransform(targetTransform);
        Transform lootableTransform = lootableAngelPearl.transform;
        lootableTransform.position = startPosition;
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }

    void CreateKeyDrop(float timeDecrease, Vector3 startPosition, Transform targetTransform)
    {
        LootableKey lootableKey = GetFromPool(CurrencyType.KEYS) as LootableKey;
        // Keys carry a time value instead of a currency amount, so PoolObject adds nothing for
        // them.
        lootableKey.m_timeDecrease = timeDecrease;
        lootableKey.SetTargetTransform(targetTransform);
        Transform lootableTransform = lootableKey.transform;
        lootableTransform.position = startPosition;
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
    }

    void CreateRelicDrop(int value, Vector3 startPosition, Transform targetTransform, float size = 2.0f)
    {
        LootableRelic lootableRelic = GetFromPool(CurrencyType.RELIC) as LootableRelic;
        // The size is stored on the relic, using 2.0 unless the caller passes another value.
        lootableRelic.m_relicValue = value;
        lootableRelic.m_relicSize = size;
        lootableRelic.SetTargetTransform(targetTransform);
        Transform lootableTransform = lootableRelic.transform;
        lootableTransform.position = startPosition;
        lootableTransform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        // Registering here pairs with the removal in PoolObject.
        m_spawnRelic.Add(lootableRelic);
    }

    #endregion

    /// <summary>
    /// Each value is set explicitly, so reordering members does not change them; 5 and 6 are not
    /// assigned.
    /// </summary>
    public enum CurrencyType
    {
        COIN = 1,
        PEARLS = 2,
        KEYS = 3,
        RELIC = 4,
        ANGEL_PEARL = 7,
        LIGHT_SEED = 8
    }
}
