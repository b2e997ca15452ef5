/*
 * Shows a popup that plays a chest-opening animation and then reveals reward items one by one:
 * staffs in one frame, and orbs, materials, light seed and gem in another. SetGift must run before
 * Open, because PrepareChestDiscover reads the stored result and the chest animation object that
 * SetGift picks. PrepareChestDiscover fills pooled item views, lays them out, hides them and then
 * starts OpenChestAnimation. That coroutine waits for the chest animation, sends particles upward
 * and then starts ShowLoots. ShowLoots calls ShowNextLoot on a timer until every item is shown,
 * then allows closing. Item views and particle objects are pooled and reused across openings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class MailDiscoverUI : PopUpBase
{
    /// <summary>
    /// Set to alpha 0 on init and on each opening, then faded to 0.8 when the chest animation
    /// starts.
    /// </summary>
    public tk2dSlicedSprite overlay;
    /// <summary>
    /// Each entry pairs a chest type with a prefab and an instance; GetChestAnimObj creates the
    /// instance the first time it is needed and then keeps it.
    /// </summary>
    public List<ChestAnimRefObj> m_chestAnimReferenceList;

    /// <summary>
    /// Templates that the Spawn methods clone; they stay inactive except for the moment of cloning.
    /// </summary>
    [Header("Samples")] public StaffPurchaseItemUI staffLootItemSample;
    public OrbPurchaseItemUI orbLootItemSample;
    public MaterialPurchaseItemUI materialLootItemSample;
    public CommonItemUI lightSeedLootItemSample;
    public CommonItemUI gemLootItemSample;

    [Space] public tk2dSprite chestSprite;
    public tk2dSprite chestGlowSprite;

    [Header("Other Stuffs")] public tk2dSlicedSprite staffFrame;
    public tk2dSlicedSprite orbFrame;
    public Transform staffLootParent;
    public Transform orbLootParent;
    public ParticleSystem chestParticle;
    public ParticleSystem chestItemParticle;
    public ItemFallParticleEffect itemFallParticle;

    /// <summary>
    /// Gates OnClickClose; set true only one second after ShowLoots has revealed every item.
    /// </summary>
    bool _canClose;
    ChestPurchaseResult _storedResult;
    GuildPurchasedMaterial[] _storedMaterial;
    /// <summary>
    /// Gates OnClickChest; cleared when a click is taken and set back to true by DisableInput once
    /// the cooldown ends.
    /// </summary>
    bool _canInteractWithChest;
    ChestAnimBase m_currChestAnimObj;
    /// <summary>
    /// Sum of all five reward categories; ShowLoots keeps revealing until _shownLoot reaches this.
    /// </summary>
    int _totalLoot;
    /// <summary>
    /// Counts the items revealed so far and indexes _itemFallParticleList, so each revealed item
    /// uses its own fall effect.
    /// </summary>
    int _shownLoot;
    /// <summary>
    /// Countdown to the next automatic reveal; OnClickChest sets it to zero so the next frame
    /// reveals an item early.
    /// </summary>
    float _lootPopTimer;

    /// <summary>
    /// Per-category cursors into the pooled lists; ShowNextLoot uses them to reveal orbs, then
    /// materials, light seed, gem and finally staffs.
    /// </summary>
    int _shownStaffsLoot;
    int _shownOrbsLoot;
    int _shownMaterialLoot;
    int _shownLightSeedLoot;
    int _shownGemLoot;

    private tk2dSpriteCollectionData _chestCollectionSpriteData;

    private string _chestLockSprite;
    private string _chestUnlockSprite;

    /// <summary>
    /// Pools grow on demand and never shrink; entries beyond the current reward count are simply
    /// kept hidden.
    /// </summary>
    List<StaffPurchaseItemUI> _staffLootItemList = new List<StaffPurchaseItemUI>();
    List<OrbPurchaseItemUI> _orbLootItemList = new List<OrbPurchaseItemUI>();
    List<MaterialPurchaseItemUI> _materialLootItemList = new List<MaterialPurchaseItemUI>();
    List<CommonItemUI> _lightSeedLootItemList = new List<CommonItemUI>();
    List<CommonItemUI> _gemLootItemList = new List<CommonItemUI>();
    List<ItemFallParticleEffect> _itemFallParticleList = new List<ItemFallParticleEffect>();
    /// <summary>
    /// Holds chestItemParticle itself plus nine clones made in Init, which caps the rising
    /// particles at ten.
    /// </summary>
    List<GameObject> _itemParticleList = new List<GameObject>();

    /// <summary>
    /// Cooldown in seconds that DisableInput waits before chest clicks are accepted again.
    /// </summary>
    [Tooltip("How long inbetween each click")] [SerializeField]
    private float _clickInterval = 0.2f;
    /// <summary>
    /// Half the horizontal span over which the rising chest particles are spread.
    /// </summary>
    [SerializeField]
    private float _itemSpawnRadius = 1.0f;

    /// <summary>
    /// Seconds between automatic reveals in ShowLoots.
    /// </summary>
    [Header("Animation Timings")] public float _autoClickTime = 0.2f;
    public float _lootFlyTime = 0.5f;

    [Header("Chest Animation")] public float _chestFallDuration = 0.5f;
    public Ease _chestFallEase = Ease.Linear;

    /// <summary>
    /// Used divided by 100 as spacing for item alignment, and used as is when sizing the staff
    /// frame width.
    /// </summary>
    [Header("Sprite Widths")] public float _staffSpriteWidth = 69f;

    public float _orbSpriteWidth = 72f;
    /// <summary>
    /// Orb frame height for one row of items; the double height is used when the frame holds more
    /// than one item.
    /// </summary>
    float _orbFrameHeight = 145;
    float _orbDoubleFrameHeight = 220;
    
    /// <summary>
    /// Each list holds at most one entry, added by SetGift only for a positive amount, so they can
    /// follow the same pooled path as the other categories.
    /// </summary>
    private List<int> _storedLightSeed = new List<int>();
    private List<int> _storedGem = new List<int>();

    /// <summary>
    /// Runs once before any opening: it hides the templates and the popup, then pre-builds the
    /// particle pools.
    /// </summary>
    public override void Init()
    {
        chestSprite.transform.localScale = Vector3.one;
        staffLootItemSample.gameObject.SetActive(false);
        orbLootItemSample.gameObject.SetActive(false);
        materialLootItemSample.gameObject.SetActive(false);
        lightSeedLootItemSample.gameObject.SetActive(false);
        gemLootItemSample.gameObject.SetActive(false);
        overlay.SetAlpha(0);
        _canClose = false;
        gameObject.SetActive(false);
        // Pre-spawns five fall effects; ShowNextLoot adds more when an opening has more than five
        // items.
        for (int i = 0; i < 5; i++)
        {
            SpawnNewFallParticle(false);
        }

        // The scene particle counts as the first pool entry, so the nine clones bring the pool to
        // ten.
        _itemParticleList.Add(chestItemParticle.gameObject);
        chestItemParticle.gameObject.SetActive(false);
        
        for (int i = 0; i < 9; i++)
        {
            // Clones are parented to the popup at z -0.2, so they draw in front of it;
            // PrepareChestDiscover resets their position later.
            GameObject p = Instantiate(chestItemParticle.gameObject);
            p.transform.SetParent(this.transform);
            Vector3 zPos = Vector3.zero;
            zPos.z = -0.2f;
            p.transform.localPosition = zPos;
            p.gameObject.SetActive(false);
            _itemParticleList.Add(p);
        }
    }

    /// <summary>
    /// Activating the popup starts the whole reveal sequence, so SetGift must already have stored a
    /// result.
    /// </summary>
    public override void Open()
    {
        gameObject.SetActive(true);
        PrepareChestDiscover();
    }

    public override void Focus()
    {
    }

    /// <summary>
    /// Hands the chest animation object back by deactivating it. This requires m_currChestAnimObj
    /// to be set, which SetGift does.
    /// </summary>
    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        m_currChestAnimObj.Deactivate();
        m_currChestAnimObj = null;
        gameObject.SetActive(false);
        return true;
    }

    /// <summary>
    /// Clicks are ignored until the reveal sequence finishes. The callback is cleared after it
    /// runs, so it fires at most once for each SetCallback.
    /// </summary>
    public void OnClickClose()
    {
        if (!_canClose)
        {
            return;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        if (m_onClickClose != null)
        {
            m_onClickClose.Invoke();
            m_onClickClose = null;
        }
    }

    /// <summary>
    /// Returns the first entry whose type matches, creating its instance on first use. Returns null
    /// if no entry has that type.
    /// </summary>
    ChestAnimBase GetChestAnimObj(ChestDiscoverUI.CHEST_TYPE chestType)
    {
        ChestAnimBase animBase = null;

        for (int i = 0; i < m_chestAnimReferenceList.Count; i++)
        {
            if (m_chestAnimReferenceList[i].m_type == chestType)
            {
                if (m_chestAnimReferenceList[i].m_chestAnimObj == null)
                {
                    GameObject tObj = GameObject.Instantiate(m_chestAnimReferenceList[i].m_prefab);
                    animBase = tObj.GetComponent<ChestAnimBase>();
                    m_chestAnimReferenceList[i].m_chestAnimObj = animBase;
                }
                else
                {
                    animBase = m_chestAnimReferenceList[i].m_chestAnimObj;
                }

                break;
            }
        }

        return animBase;
    }

    /// <summary>
    /// Stores the rewards for the next Open. A light seed or gem amount of zero or less adds
    /// nothing, so that category is skipped.
    /// </summary>
    public void SetGift(ChestPurchaseResult result, GuildPurchasedMaterial[] material, int lightSeed, int gem)
    {
        _storedResult = result;
        _storedMaterial = material;
        _storedLightSeed.Clear();
        _storedGem.Clear();
        if (lightSeed > 0)
        {
            _storedLightSeed.Add(lightSeed);
        }
        if (gem > 0)
        {
            _storedGem.Add(gem);
        }
        // The Daily chest type is used for every gift. The object is placed under the popup at z
        // -0.1, behind the particles at -0.2.
        m_currChestAnimObj = GetChestAnimObj(ChestDiscoverUI.CHEST_TYPE.Daily);
        m_currChestAnimObj.transform.parent = transform;
        m_currChestAnimObj.transform.localPosition = new Vector3(0f, 0f, -0.1f);
    }

    Callback m_onClickClose = null;

    public void SetCallback(Callback callback)
    {
        m_onClickClose = callback;
    }

    /// <summary>
    /// Gets all pooled views ready for the stored rewards and resets the state of the reveal. It
    /// must finish before OpenChestAnimation starts, because that coroutine uses _totalLoot and the
    /// prepared views.
    /// </summary>
    void PrepareChestDiscover()
    {
        // Everything except staffs shares the orb frame. For example, one orb plus one gem gives
        // 2, so the frame uses the 220 height; a single item uses 145.
        if ((_storedResult.m_orbList.Count + _storedMaterial.Length+_storedLightSeed.Count+_storedGem.Count) <= 1)
        {
            orbFrame.SetDimensionY(_orbFrameHeight);
        }
        else
        {
            orbFrame.SetDimensionY(_orbDoubleFrameHeight);
        }

        overlay.SetAlpha(0);
        _canInteractWithChest = false;
        _canClose = false;
        _shownLoot = 0;
        _shownStaffsLoot = 0;
        _shownOrbsLoot = 0;
        _shownMaterialLoot = 0;
        _shownLightSeedLoot = 0;
        _shownGemLoot = 0;
        _totalLoot = _storedResult.m_staffList.Count + _storedResult.m_orbList.Count + _storedMaterial.Length+_storedLightSeed.Count+_storedGem.Count;
        
        Transform[] orbTransforms = new Transform[_storedResult.m_orbList.Count];
        for (int i = 0; i < _storedResult.m_orbList.Count; i++)
        {
            OrbData orbData = _storedResult.m_orbList[i].m_data;
            int orbAmount = _storedResult.m_orbCountList[i];
            
            // Grows the pool when the index passes its end. For example, three orbs with two
            // pooled views spawn one new view at i = 2.
            if (i > _orbLootItemList.Count-1)
            {
                SpawnNewOrbLoot(false);
            }
            _orbLootItemList[i].SetOrb(orbData, orbAmount);
            // Views are moved from the loot parent into the frame so that the alignment below
            // positions them relative to it.
            _orbLootItemList[i].transform.SetParent(orbFrame.transform);
            _orbLootItemList[i].transform.localScale = Vector3.one; 
            orbTransforms[i] = _orbLootItemList[i].transform;
        }
        
        Transform[] materialTransform = new Transform[_storedMaterial.Length];
        for (int i = 0; i < _storedMaterial.Length; i++)
        {
            int materialId = _storedMaterial[i].m_data.m_id;
            int materialAmount = _storedMaterial[i].m_amount;
            
            if (i > _materialLootItemList.Count-1)
            {
                SpawnNewMaterialLoot(false);
            }
            _materialLootItemList[i].SetMaterial(materialId, materialAmount);
            _materialLootItemList[i].transform.SetParent(orbFrame.transform);
            _materialLootItemList[i].transform.localScale = Vector3.one; 
            materialTransform[i] = _materialLootItemList[i].transform;
        }
        
        Transform[] lightSeedTransform = new Transform[_storedLightSeed.Count];
        for (int i = 0; i < _storedLightSeed.Count; i++)
        {
            if (i > _lightSeedLootItemList.Count-1)
            {
                SpawnNewLightSeedLoot(false);
            }
            _lightSeedLootItemList[i].Setup("x"+_storedLightSeed[i]);
            _lightSeedLootItemList[i].transform.SetParent(orbFrame.transform);
            _lightSeedLootItemList[i].transform.localScale = Vector3.one; 
            lightSeedTransform[i] = _lightSeedLootItemList[i].transform;
        }
        
        Transform[] gemTransform = new Transform[_storedGem.Count];
        for (int i = 0; i < _storedGem.Count; i++)
        {
            if (i > _gemLootItemList.Count-1)
            {
                SpawnNewGemLoot(false);
            }
            _gemLootItemList[i].Setup("x"+_storedGem[i]);
            _gemLootItemList[i].transform.SetParent(orbFrame.transform);
            _gemLootItemList[i].transform.localScale = Vector3.one; 
            gemTransform[i] = _gemLootItemList[i].transform;
        }

        // Align the sprites 
        var allTransform =
            orbTransforms.Concat(materialTransform).Concat(lightSeedTransform).Concat(gemTransform).ToArray();
        // A single item, or none, uses the plain overload; with more items, the frame is sized for
        // ceil(n/2) columns below.
        if (allTransform.Length <= 1)
        {
            UIHelper.AlignSpritesHorizontally(allTransform, allTransform.Length, _orbSpriteWidth / 100);
        }
        else
        {
            UIHelper.AlignSpritesHorizontally(allTransform, allTransform.Length, 2, _orbSpriteWidth / 100,1);
        }


        // Three items give ceil(1.5) = 2 columns, so 2 * 72 + 20 = 164 wide with the default
        // width.
        orbFrame.SetDimensionX((Mathf.CeilToInt(allTransform.Length / 2.0f) * _orbSpriteWidth) + 20);

        Transform[] staffTransforms = new Transform[_storedResult.m_staffList.Count];
        for (int i = 0; i < _storedResult.m_staffList.Count; i++)
        {
            StaffData staffData = _storedResult.m_staffList[i].m_data;
            int staffAmount = _storedResult.m_staffCountList[i];
            
            if (i > _staffLootItemList.Count-1)
            {
                SpawnNewStaffLoot(false);
            }
            _staffLootItemList[i].SetStaff(staffData, staffAmount);
            _staffLootItemList[i].transform.SetParent(staffFrame.transform);
            _staffLootItemList[i].transform.localScale = Vector3.one; 
            staffTransforms[i] = _staffLootItemList[i].transform;
        }

        UIHelper.AlignSpritesHorizontally(staffTransforms, _storedResult.m_staffList.Count,
            _staffSpriteWidth / 100);

        // Three staffs give 3 * 69 + 20 = 227 wide with the default width.
        staffFrame.SetDimensionX((_storedResult.m_staffList.Count * _staffSpriteWidth) + 20);

        // Hides every pooled view, including leftovers from an earlier and larger opening. Views
        // for this opening appear only through the reveal callbacks in ShowNextLoot.
        for (int i = 0; i < _staffLootItemList.Count; i++)
        {
            _staffLootItemList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _orbLootItemList.Count; i++)
        {
            _orbLootItemList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _materialLootItemList.Count; i++)
        {
            _materialLootItemList[i].gameObject.SetActive(false);
        }
        
        for (int i = 0; i < _lightSeedLootItemList.Count; i++)
        {
            _lightSeedLootItemList[i].gameObject.SetActive(false);
        }
        
        for (int i = 0; i < _gemLootItemList.Count; i++)
        {
            _gemLootItemList[i].gameObject.SetActive(false);
        }
        
        // Moves every rising particle back to its start point below the chest (y -3.45) and hides
        // it, whatever the previous opening did.
        for (int i = 0; i < _itemParticleList.Count; i++)
        {
            Vector3 itemStartPosition = Vector3.zero;
            itemStartPosition.z = -0.2f;
            itemStartPosition.y = -3.45f;
            _itemParticleList[i].transform.localPosition = itemStartPosition;
            _itemParticleList[i].SetActive(false);
        }

        // Fall effects go back to their spawn height (y 9, z -2), the same point that
        // SpawnNewFallParticle uses.
        for (int i = 0; i < _itemFallParticleList.Count; i++)
        {
            Vector3 effectStartPosition = Vector3.zero;
            effectStartPosition.y = 9f;
            effectStartPosition.z = -2f;
            _itemFallParticleList[i].transform.localPosition = effectStartPosition;
            _itemFallParticleList[i].gameObject.SetActive(false);
        }

        // The loot parents stay hidden until the particles have flown off; OpenChestAnimation
        // shows only the parents that have content.
        staffLootParent.gameObject.SetActive(false);
        orbLootParent.gameObject.SetActive(false);
        StartCoroutine(OpenChestAnimation());
    }

    IEnumerator OpenChestAnimation()
    {
        // Fades the overlay to 0.8 alpha over 0.25 seconds while the chest plays.
        overlay.DoTweenFade(0.8f, 0.25f);

        // Blocking wait until chest animation complete
        bool chestAnimComplete = false;
        // Polls each frame until the chest animation reports completion through its callback.
        m_currChestAnimObj.Play(delegate() { chestAnimComplete = true; });
        while (!chestAnimComplete)
        {
            yield return null;
        }

        // Clamped between 1 and the pool size (10), so an empty reward still shows one particle
        // and a large one shows ten.
        int particleToShow = Mathf.Clamp(_totalLoot, 1, _itemParticleList.Count);
        float xDistance = _itemSpawnRadius * 2f;
        float xOffset = 0f;

        // Spreads the particles evenly across twice the radius. With radius 1 and 4 particles,
        // spacing is 0.5 and the offset is 0.25, giving x = -0.75, -0.25, 0.25, 0.75. With 3
        // particles, spacing is about 0.667, there is no offset, and x is about -0.667, 0, 0.667.
        // Each x then gets up to 0.1 of random jitter.
        xDistance = xDistance / particleToShow;
        if (particleToShow % 2 == 0)
        {
            xOffset += xDistance / 2;
        }

        for (int i = 0; i < particleToShow; i++)
        {
            Vector3 newPos = Vector3.zero;
            newPos.z = -0.2f;
            newPos.x = ((i - particleToShow / 2) * xDistance) + xOffset + UnityEngine.Random.Range(-0.1f, 0.1f);
            newPos.y = chestSprite.transform.localPosition.y + UnityEngine.Random.Range(0.3f, 0.95f);
            _itemParticleList[i].gameObject.SetActive(true);
            _itemParticleList[i].transform.DOLocalMove(newPos, 0.5f).SetEase(Ease.OutCubic);
        }

        // Waits a little longer than the 0.5 second spread tween so that the rise starts after it.
        yield return new WaitForSeconds(0.55f);
        
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_ITEM_FLY);
        for (int i = 0; i < particleToShow; i++)
        {
            _itemParticleList[i].gameObject.SetActive(true);
            // Particles rise to y 9, the height from which the fall effects later start.
            _itemParticleList[i].transform.DOLocalMoveY(9f, 0.5f).SetEase(Ease.OutCubic);
        }
        
        yield return new WaitForSeconds(0.6f);
        
        orbFrame.gameObject.SetActive(true);
        staffFrame.gameObject.SetActive(true);
        // The orb parent is shown only when there is at least one item that is not a staff.
        if (_storedResult.m_orbList.Count + _storedMaterial.Length+_storedLightSeed.Count+_storedGem.Count > 0)
        {
            orbLootParent.gameObject.SetActive(true);
        }

        if (_storedResult.m_staffList.Count > 0)
        {
            staffLootParent.gameObject.SetActive(true);    
        }
        
        StartCoroutine(ShowLoots());
    }

    /// <summary>
    /// Reveals one item each time the timer runs out. The frame is yielded before the timer is
    /// decremented, so the first reveal comes after a full interval. With zero loot, the loop is
    /// skipped and closing is allowed after one second.
    /// </summary>
    IEnumerator ShowLoots()
    {
        _lootPopTimer = _autoClickTime;
        while (_shownLoot < _totalLoot)
        {
            yield return null;

            _lootPopTimer -= Time.deltaTime;

            if (_lootPopTimer <= 0f)
            {
                _lootPopTimer = _autoClickTime;
                ShowNextLoot();
            }
        }

        yield return new WaitForSeconds(1f);

        _canClose = true;
    }

    void ShowNextLoot()
    {
        // Completes any running tween on the chest sprite at once before the next item is
        // revealed.
        chestSprite.transform.DOComplete();

        // Adds a fall effect when _shownLoot is past the end of the pool, so the index below
        // always exists.
        if (_shownLoot > _itemFallParticleList.Count - 1)
        {
            SpawnNewFallParticle(false);
        }

        if (_shownOrbsLoot < _storedResult.m_orbList.Count)
        {
            // The view is captured in a local variable so that the callback still refers to this
            // item after the cursor moves on.
            OrbPurchaseItemUI orbItem = _orbLootItemList[_shownOrbsLoot];
            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            // The fall effect travels to the item's world position; when it arrives, the item is
            // shown and fades from alpha 0 to 1 over 0.3 seconds.
            _itemFallParticleList[_shownLoot].Play(_orbLootItemList[_shownOrbsLoot].transform.position, delegate()
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                orbItem.gameObject.SetActive(true);
                orbItem.m_orbSprite.SetAlpha(0f);
                orbItem.m_orbSprite.DoTweenFade(1f, 0.3f).SetEase(Ease.Linear);
            });
            _shownOrbsLoot += 1;
        }
        else if (_shownMaterialLoot < _storedMaterial.Length)
        {
            MaterialPurchaseItemUI orbItem = _materialLootItemList[_shownMaterialLoot];
            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            _itemFallParticleList[_shownLoot].Play(_materialLootItemList[_shownMaterialLoot].transform.position,
                delegate()
                {
                    ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                    orbItem.gameObject.SetActive(true);
                    orbItem.m_iconSprite.SetAlpha(0f);
                    orbItem.m_iconSprite.DoTweenFade(1f, 0.3f).SetEase(Ease.Linear);
                });
            _shownMaterialLoot += 1;
        }
        else if (_shownLightSeedLoot < _storedLightSeed.Count)
        {
            CommonItemUI item = _lightSeedLootItemList[_shownLightSeedLoot];
            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            _itemFallParticleList[_shownLoot].Play(_lightSeedLootItemList[_shownLightSeedLoot].transform.position,
                delegate()
                {
                    ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                    item.gameObject.SetActive(true);
                    item.Icon.SetAlpha(0f);
                    item.Icon.DoTweenFade(1f, 0.3f).SetEase(Ease.Linear);
                });
            _shownLightSeedLoot += 1;
        }
        else if (_shownGemLoot < _storedGem.Count)
        {
            CommonItemUI item = _gemLootItemList[_shownGemLoot];
            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            _itemFallParticleList[_shownLoot].Play(_gemLootItemList[_shownGemLoot].transform.position,
                delegate()
                {
                    ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                    item.gameObject.SetActive(true);
                    item.Icon.SetAlpha(0f);
                    item.Icon.DoTweenFade(1f, 0.3f).SetEase(Ease.Linear);
                });
            _shownGemLoot += 1;
        }
        else if (_shownStaffsLoot < _storedResult.m_staffList.Count)
        {
            StaffPurchaseItemUI staffItem = _staffLootItemList[_shownStaffsLoot];
            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            _itemFallParticleList[_shownLoot].Play(_staffLootItemList[_shownStaffsLoot].transform.position,
                delegate()
                {
                    ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                    staffItem.gameObject.SetActive(true);
                    staffItem.m_staffSprite.SetAlpha(0f);
                    staffItem.m_staffSprite.DoTweenFade(1f, 0.3f).SetEase(Ease.Linear);
                });
            _shownStaffsLoot += 1;
        }

        // Advances once per call, matching the single category cursor moved above.
        _shownLoot += 1;
    }

    /// <summary>
    /// Clicks are ignored once every item is shown. Otherwise, zeroing the timer makes ShowLoots
    /// reveal the next item on its next frame, and DisableInput blocks further clicks during the
    /// cooldown.
    /// </summary>
    public void OnClickChest()
    {
        if (!_canInteractWithChest
            || _shownLoot >= _totalLoot)
        {
            return;
        }

        _canInteractWithChest = false;
        _lootPopTimer = 0f;
        StartCoroutine(DisableInput());
    }

    /// <summary>
    /// Counts frame time down from _clickInterval (0.2 seconds by default) and then accepts chest
    /// clicks again.
    /// </summary>
    IEnumerator DisableInput()
    {
        float timer = _clickInterval;
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        _canInteractWithChest = true;
    }

    /// <summary>
    /// The template is activated briefly so the clone is created active and its components start
    /// up. The clone is then set to the requested state, and the template is hidden again.
    /// </summary>
    private StaffPurchaseItemUI SpawnNewStaffLoot(bool isActive)
    {
        staffLootItemSample.gameObject.SetActive(true);
        GameObject itemParticleObj = Instantiate(staffLootItemSample.gameObject);
        
        StaffPurchaseItemUI itemUI = itemParticleObj.GetComponent<StaffPurchaseItemUI>();
        itemUI.transform.parent = staffLootParent.transform;
        itemUI.transform.localPosition = Vector3.zero;
        itemParticleObj.SetActive(isActive);
        staffLootItemSample.gameObject.SetActive(false);
        _staffLootItemList.Add(itemUI);
        return itemUI;
    }
    
    /// <summary>
    /// Same pattern as the staff view, but parented under the orb loot parent.
    /// </summary>
    private OrbPurchaseItemUI SpawnNewOrbLoot(bool isActive)
    {
        orbLootItemSample.gameObject.SetActive(true);
        GameObject itemParticleObj = Instantiate(orbLootItemSample.gameObject);
        
        OrbPurchaseItemUI itemUI = itemParticleObj.GetComponent<OrbPurchaseItemUI>();
        itemUI.transform.parent = orbLootParent.transform;
        itemUI.transform.localPosition = Vector3.zero;
        itemParticleObj.SetActive(isActive);
        orbLootItemSample.gameObject.SetActive(false);
        _orbLootItemList.Add(itemUI);
        return itemUI;
    }
    
    /// <summary>
    /// Instantiates the component directly instead of the GameObject; otherwise the steps match the
    /// other Spawn methods.
    /// </summary>
    private MaterialPurchaseItemUI SpawnNewMaterialLoot(bool isActive)
    {
        materialLootItemSample.gameObject.SetActive(true);
        MaterialPurchaseItemUI itemUI = Instantiate(materialLootItemSample);
        itemUI.transform.parent = orbLootParent.transform;
        itemUI.transform.localPosition = Vector3.zero;
        itemUI.gameObject.SetActive(isActive);
        materialLootItemSample.gameObject.SetActive(false);
        _materialLootItemList.Add(itemUI);
        return itemUI;
    }

    /// <summary>
    /// Light seed views share the orb loot parent with orbs, materials and gems.
    /// </summary>
    private CommonItemUI SpawnNewLightSeedLoot(bool isActive)
    {
        lightSeedLootItemSample.gameObject.SetActive(true);
        CommonItemUI itemUI = Instantiate(lightSeedLootItemSample);
        itemUI.transform.parent = orbLootParent.transform;
        itemUI.transform.localPosition = Vector3.zero;
        itemUI.gameObject.SetActive(isActive);
        lightSeedLootItemSample.gameObject.SetActive(false);
        _lightSeedLootItemList.Add(itemUI);
        return itemUI;
    }
    
    private CommonItemUI SpawnNewGemLoot(bool isActive)
    {
        gemLootItemSample.gameObject.SetActive(true);
        CommonItemUI itemUI = Instantiate(gemLootItemSample);
        itemUI.transform.parent = orbLootParent.transform;
        itemUI.transform.localPosition = Vector3.zero;
        itemUI.gameObject.SetActive(isActive);
        gemLootItemSample.gameObject.SetActive(false);
        _gemLootItemList.Add(itemUI);
        return itemUI;
    }
    
    /// <summary>
    /// New fall effects start at local y 9 and z -2, the same point that PrepareChestDiscover
    /// resets them to.
    /// </summary>
    private ItemFallParticleEffect SpawnNewFallParticle(bool isActive)
    {
        itemFallParticle.gameObject.SetActive(true);
        GameObject lootObj = Instantiate(itemFallParticle.gameObject);
        
        ItemFallParticleEffect particle = lootObj.GetComponent<ItemFallParticleEffect>();
        particle.transform.parent = this.transform;
        particle.transform.localPosition = Vector3.up * 9;
        particle.transform.SetLocalPositionZ(-2f);
        lootObj.SetActive(isActive);
        itemFallParticle.gameObject.SetActive(false);
        _itemFallParticleList.Add(particle);
        return particle;
    }
}
