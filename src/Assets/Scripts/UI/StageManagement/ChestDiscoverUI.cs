/*
 * Runs the chest reward pop-up. SetChestType must come before Open: it stores the
 * ChestPurchaseResult and picks the chest animation for the type. Open lays out pooled orb and
 * staff views in their frames, hides them and resets the particles. OpenChestAnimation then plays
 * the chest animation and flies burst particles upward, and ShowLoots reveals one item per timer
 * tick, orbs before staves. Each reveal goes through a falling particle whose callback fades the
 * item in. A second after the last reveal, _canClose lets OnClickClose close the pop-up and run
 * the one-shot callback from SetCallback.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChestDiscoverUI : PopUpBase
{
    public tk2dSlicedSprite overlay;
    public List<ChestAnimRefObj> m_chestAnimReferenceList;

    [Header("Samples")]
    public StaffPurchaseItemUI staffLootItemSample;
    public OrbPurchaseItemUI orbLootItemSample;

    [Space]
    public tk2dSprite chestSprite;
    public tk2dSprite chestGlowSprite;
    
    [Header("Other Stuffs")]
    public tk2dSlicedSprite staffFrame;
    public tk2dSlicedSprite orbFrame;

    // Parent for staff and orbs GO to be parented under
    public Transform staffLootParent;
    public Transform orbLootParent;

    public ParticleSystem chestParticle;
    public ParticleSystem chestItemParticle;

    public ItemFallParticleEffect itemFallParticle;

    /// <summary>
    /// Stays false until every loot item is shown and one more second has passed; it gates
    /// OnClickClose and WaitOrbDisplay.
    /// </summary>
    private bool _canClose = false;
    private ChestPurchaseResult _storedResult;
    private bool _canInteractWithChest = false;

    /// <summary>
    /// Set by SetChestType; Close calls Deactivate on it and clears it, so SetChestType must run
    /// before each Close.
    /// </summary>
    private ChestAnimBase m_currChestAnimObj;

    // Backup Numbers
    private int _totalLoot;
    /// <summary>
    /// _totalLoot is orbs plus staves. _shownLoot counts reveals and indexes _itemFallParticleList,
    /// while the per-type counters index the pooled orb and staff views.
    /// </summary>
    private int _shownLoot;
    private float _lootPopTimer;
    private int _shownStaffsLoot;
    private int _shownOrbsLoot;
    public enum CHEST_TYPE
    {
        Daily,
        Gold,
        Epic,
        Easter,
        HalloweenPumpkin,
        HalloweenChestOfStaves,
        CNYProsperityBag,
        CNYBoxOfFortune,
        ChristmasBag,
        ChristmasBox,
        RioCarnivalBag,
        RioCarnivalBox,
        Easter2019Chest,
        Ramadan2019Chest,
        MidAutumn2019Chest,
        ThankGiving2019Chest,
        ThanksGivingChestOfStaves,
        LiveOpsBox,
        ForestDayBox,
        ForestDayBag,
        EvmevanDayBox,
        EvmevanDayBag,
        MayCovidBox,
        MayCovidBag,
        FairyDayBox,
        FairyDayBag,
        SummerDayBox,
        SummerDayBag,
        InstaBox,
        InstaBag
    }

    /// <summary>
    /// List stored under the parent frame gameobject for loot to be parented under
    /// </summary>
    private List<StaffPurchaseItemUI> _staffLootItemList = new List<StaffPurchaseItemUI>();
    /// <summary>
    /// Pools grow on demand and are only added to, so views from earlier openings are reused and
    /// hidden again in PrepareChestDiscover.
    /// </summary>
    private List<OrbPurchaseItemUI> _orbLootItemList = new List<OrbPurchaseItemUI>();
    private List<ItemFallParticleEffect> _itemFallParticleList = new List<ItemFallParticleEffect>();

    /// <summary>
    /// Holds chestItemParticle plus nine clones, ten in all, which caps the number of burst
    /// particles shown.
    /// </summary>
    private List<GameObject> _itemParticleList = new List<GameObject>();
    
    [Tooltip("How long inbetween each click")]
    [SerializeField]
    private float _clickInterval = 0.2f;
    [SerializeField]
    private float _itemSpawnRadius = 1f;

    [Header("Animation Timings")]
    public float _autoClickTime = 0.2f;
    public float _lootFlyTime = 0.5f;

    [Header("Chest Animation")]
    public float _chestFallDuration = 0.5f;
    public Ease _chestFallEase = Ease.Linear;

    [Header("Sprite Widths")]
    public float _staffSpriteWidth = 69f; //Used to calculate position of StaffsLoot
    public float _orbSpriteWidth = 72f; //Used to calculate position of OrbsLoot

    /// <summary>
    /// A single orb row uses height 145; more than one orb switches the frame to 220 for two rows.
    /// </summary>
    private float _orbFrameHeight = 145f;
    private float _orbDoubleFrameHeight = 220f;

    private tk2dSpriteCollectionData _chestCollectionSpriteData;
    private string _chestLockSprite;
    private string _chestUnlockSprite;

    private Callback m_onClickClose;

    /// <summary>
    /// Creates five falling particles and nine burst clones ahead of time, so a typical opening
    /// needs few new instantiations.
    /// </summary>
    public override void Init()
    {
        chestSprite.transform.localScale = Vector3.one;
        staffLootItemSample.gameObject.SetActive(false);
        orbLootItemSample.gameObject.SetActive(false);

        overlay.SetAlpha(0f);
        _canClose = false;
        gameObject.SetActive(false);

        for(int i = 0; i < 5; i++)
        {
            SpawnNewFallParticle(false);
        }

        // The original particle is also pooled, so the first burst slot is the scene object
        // itself.
        _itemParticleList.Add(chestItemParticle.gameObject);
        chestItemParticle.gameObject.SetActive(false);
        for (int i = 0; i < 9; i++)
        {
            GameObject particle = Instantiate(chestItemParticle.gameObject);
            particle.transform.SetParent(transform);
            Vector3 position = Vector3.zero;
            position.z = -0.2f;
            particle.transform.localPosition = position;
            particle.gameObject.SetActive(false);
            _itemParticleList.Add(particle);
        }
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        PrepareChestDiscover();
    }

    public override void Focus()
    {
        
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        m_currChestAnimObj.Deactivate();
        m_currChestAnimObj = null;
        gameObject.SetActive(false);
        return true;
    }

    /// <summary>
    /// The callback is cleared after it runs, so it fires once per SetCallback.
    /// </summary>
    public void OnClickClose()
    {
        if (!_canClose)
            return;

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        if (m_onClickClose != null)
        {
            m_onClickClose();
            m_onClickClose = null;
        }
    }

    /// <summary>
    /// Linear search for the first entry of the matching type. The prefab is instantiated on first
    /// request and cached on that entry; later requests reuse the cached instance. Returns null
    /// when no entry has the type.
    /// </summary>
    private ChestAnimBase GetChestAnimObj(CHEST_TYPE chestType)
    {
        ChestAnimBase chestObj =  null;
        for (int i = 0; i < m_chestAnimReferenceList.Count; i++)
        {
            if(m_chestAnimReferenceList[i].m_type == chestType)
            {
                if (m_chestAnimReferenceList[i].m_chestAnimObj == null)
                {
                    GameObject chestAnimObj = Instantiate(m_chestAnimReferenceList[i].m_prefab);
                    chestObj = chestAnimObj.GetComponent<ChestAnimBase>();
                    m_chestAnimReferenceList[i].m_chestAnimObj = chestObj;
                }
                else
                    chestObj = m_chestAnimReferenceList[i].m_chestAnimObj;

                break;
            }
        }

        return chestObj;
    }

    public void SetChestType(ChestPurchaseResult result, CHEST_TYPE chestType)
    {
        _storedResult = result;

        // The animation object is moved under this pop-up at its local origin with z -0.1.
        m_currChestAnimObj = GetChestAnimObj(chestType);
        m_currChestAnimObj.transform.parent = transform;
        m_currChestAnimObj.transform.localPosition = new Vector3(0f, 0f, -0.1f);
    }

    public void SetCallback(Callback callback)
    {
        m_onClickClose = callback;
    }

    private void PrepareChestDiscover()
    {
        // Any count above one takes the two-row height, matching the two-row alignment call below.
        if (_storedResult.m_orbList.Count <= 1)
        {
            orbFrame.SetDimensionY(_orbFrameHeight);
        }
        else
        {
            orbFrame.SetDimensionY(_orbDoubleFrameHeight);
        }

        overlay.SetAlpha(0f);
        _canInteractWithChest = false;
        _canClose = false;

        _shownLoot = 0;
        _shownStaffsLoot = 0;
        _shownOrbsLoot = 0;
        _totalLoot = _storedResult.m_staffList.Count + _storedResult.m_orbList.Count;


        Transform[] lootTransforms = new Transform[_storedResult.m_orbList.Count];

        for (int i = 0; i < _storedResult.m_orbList.Count; i++)
        {
            // An index is pooled only if i <= Count - 1; because i rises by one, one spawn per
            // missing slot keeps it valid. With 2 pooled views and 3 orbs, i = 2 spawns the third.
            OrbData data = _storedResult.m_orbList[i].m_data;
            int count = _storedResult.m_orbCountList[i];

            // Spawn stuff if current loot spawned count exceeds current spawned
            if (i > _orbLootItemList.Count - 1)
                SpawnNewOrbLoot(false);

            // Set loot data on the purchased list and make it visible
            _orbLootItemList[i].SetOrb(data, count);
            // This moves the pooled view out from under orbLootParent, where SpawnNewOrbLoot
            // placed it, and into orbFrame.
            _orbLootItemList[i].transform.SetParent(orbFrame.transform);
            _orbLootItemList[i].transform.localScale = Vector3.one;
            lootTransforms[i] = _orbLootItemList[i].transform;
        }

        if (_storedResult.m_orbList.Count <= 1)
        {
            // Zero or one orb uses the single-row overload; more orbs use the overload with 2 and
            // 1.0f, to match the taller frame.
            UIHelper.AlignSpritesHorizontally(lootTransforms, _storedResult.m_orbList.Count, _orbSpriteWidth / 100f);
        }
        else
        {
            UIHelper.AlignSpritesHorizontally(lootTransforms, _storedResult.m_orbList.Count, 2, _orbSpriteWidth / 100f, 1.0f);
        }
        // The width is ceil(orbs / 2) columns times 72 plus 20; 3 orbs give 2 * 72 + 20 = 164.
        orbFrame.SetDimensionX(Mathf.CeilToInt(_storedResult.m_orbList.Count / 2.0f) * _orbSpriteWidth + 20);

        Transform[] staffTransforms = new Transform[_storedResult.m_staffList.Count];

        // Same as above for staffs
        for (int i = 0; i < _storedResult.m_staffList.Count; i++)
        {
            StaffData data = _storedResult.m_staffList[i].m_data;
            int count = _storedResult.m_staffCountList[i];

            // Spawn stuff if current loot spawned count exceeds current spawned
            if (i > _staffLootItemList.Count - 1)
                SpawnNewStaffLoot(false);

            // Set loot data on the purchased list and make it visible
            _staffLootItemList[i].SetStaff(data, count);
            _staffLootItemList[i].transform.SetParent(staffFrame.transform);
            _staffLootItemList[i].transform.localScale = Vector3.one;
            staffTransforms[i] = _staffLootItemList[i].transform;
        }
        UIHelper.AlignSpritesHorizontally(staffTransforms, _storedResult.m_staffList.Count, _staffSpriteWidth / 100f);
        // Each staff takes one column; 4 staves give 4 * 69 + 20 = 296.
        staffFrame.SetDimensionX((_storedResult.m_staffList.Count) * _staffSpriteWidth + 20);

        // Deactivate all spawned loots so they dont show on next loot chest
        for (int i = 0; i < _staffLootItemList.Count; i++)
        {
            // This also hides the views just filled in, because ShowNextLoot makes them visible
            // one at a time.
            _staffLootItemList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _orbLootItemList.Count; i++)
        {
            _orbLootItemList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _itemParticleList.Count; i++)
        {
            Vector3 position = Vector3.zero;
            position.z = -0.2f;
            position.y = -3.45f;
            // Burst particles go back under the chest at y -3.45, and falling particles go back to
            // y 9, z -2, their spawn position.
            _itemParticleList[i].transform.localPosition = position;
            _itemParticleList[i].SetActive(false);
        }
        for (int i = 0; i < _itemFallParticleList.Count; i++)
        {
            Vector3 position = Vector3.zero;
            position.y = 9f;
            position.z = -2f;
            _itemFallParticleList[i].transform.localPosition = position;
            _itemFallParticleList[i].gameObject.SetActive(false);
        }

        staffLootParent.gameObject.SetActive(false);
        orbLootParent.gameObject.SetActive(false);

        // Layout must finish before the animation starts, because ShowNextLoot reads the laid-out
        // view positions as fall targets.
        StartCoroutine(OpenChestAnimation());
    }

    /// <summary>
    /// The animation the is ran after the chest is opened
    /// </summary>
    /// <returns></returns>
    private IEnumerator OpenChestAnimation()
    {
        // The overlay fades to alpha 0.8 over 0.25 s while the chest animates.
        overlay.DoTweenFade(0.8f, 0.25f);

        bool chestAnimComplete = false;
        m_currChestAnimObj.Play(() =>
        {
            chestAnimComplete = true;
        });

        // Polls each frame until the chest animation's completion callback sets the flag.
        while(!chestAnimComplete)
        {
            yield return null;
        }

        // Total loot is clamped to 1..10, so a chest with no loot still shows one particle.
        int particleToShow = Mathf.Clamp(_totalLoot, 1, _itemParticleList.Count);
        float xDistance = _itemSpawnRadius * 2.0f;
        float xOffset = 0f;
        // The width of 2 times the radius is split into equal slots, and even counts are shifted
        // half a slot. With radius 1 and 4 particles: slot 0.5, offset 0.25, and (i - 4 / 2) uses
        // integer division, giving x = -0.75, -0.25, 0.25, 0.75. With 3 particles: -0.67, 0, 0.67.
        xDistance /= particleToShow;
        if(particleToShow % 2 == 0)
        {
            xOffset += xDistance / 2f;
        }

        for (int i = 0; i < particleToShow; i++)
        {
            Vector3 pos = Vector3.zero;
            pos.z = -0.2f;

            pos.x = (i - particleToShow / 2) * xDistance + xOffset + Random.Range(-0.1f, 0.1f);
            // Height is taken relative to chestSprite plus a random 0.3 to 0.95, with a ±0.1 x
            // jitter, so the burst does not look uniform.
            pos.y = chestSprite.transform.localPosition.y + Random.Range(0.3f, 0.95f);
            _itemParticleList[i].gameObject.SetActive(true);
            _itemParticleList[i].transform.DOLocalMove(pos, 0.5f).SetEase(Ease.OutCubic);
        }

        // 0.55 s lets the 0.5 s spread tween finish before every particle flies up to y 9.
        yield return new WaitForSeconds(0.55f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_ITEM_FLY);
        for (int i = 0; i < particleToShow; i++)
        {
            _itemParticleList[i].gameObject.SetActive(true);
            _itemParticleList[i].transform.DOLocalMoveY(9f, 0.5f).SetEase(Ease.OutCubic);
        }

        yield return new WaitForSeconds(0.6f);

        //Activate the loot holder
        orbFrame.gameObject.SetActive(true);
        // Both frames are always shown, but each loot parent only appears when its list has items.
        staffFrame.gameObject.SetActive(true);

        if(_storedResult.m_orbList.Count > 0)
            orbLootParent.gameObject.SetActive(true);
        if(_storedResult.m_staffList.Count > 0)
            staffLootParent.gameObject.SetActive(true);

        //Start spawning the Loots
        StartCoroutine(ShowLoots());
    }

    private IEnumerator ShowLoots()
    {
        // The first reveal comes after one _autoClickTime; the timer is reset after each reveal.
        // With 0.2 s and 5 items, all appear in about 1 s, and closing is enabled 1 s later.
        _lootPopTimer = _autoClickTime;

        while(_shownLoot < _totalLoot)
        {
            yield return null;

            _lootPopTimer -= Time.deltaTime;

            if(_lootPopTimer <= 0f)
            {
                _lootPopTimer = _autoClickTime;
                ShowNextLoot();
            }
        }

        yield return new WaitForSeconds(1f);
        _canClose = true;
    }

    /// <summary>
    /// Showing of the loots is here
    /// </summary>
    private void ShowNextLoot()
    {
        // Finishes at once any tween still running on the chest sprite's transform.
        chestSprite.transform.DOComplete();

        // The falling particle pool grows by one when _shownLoot reaches its size; the counter
        // rises by one per call, so the index stays valid.
        if(_shownLoot > _itemFallParticleList.Count - 1)
        {
            SpawnNewFallParticle(false);
        }

        // Orbs are revealed before any staff. The view is held in a local so the callback fades
        // the right item after the counter moves on.
        if(_shownOrbsLoot < _storedResult.m_orbList.Count)
        {
            OrbPurchaseItemUI orbItem = _orbLootItemList[_shownOrbsLoot];

            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            _itemFallParticleList[_shownLoot].Play(_orbLootItemList[_shownOrbsLoot].transform.position, () =>
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                orbItem.gameObject.SetActive(true);
                orbItem.m_orbSprite.SetAlpha(0f);
                orbItem.m_orbSprite.DoTweenFade(1.0f, 0.3f).SetEase(Ease.Linear);
            });
            _shownOrbsLoot++;
        }
        else if(_shownStaffsLoot < _storedResult.m_staffList.Count)
        {
            StaffPurchaseItemUI staffItem = _staffLootItemList[_shownStaffsLoot];

            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            _itemFallParticleList[_shownLoot].Play(_staffLootItemList[_shownStaffsLoot].transform.position, () =>
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);

                staffItem.gameObject.SetActive(true);

                staffItem.m_staffSprite.SetAlpha(0f);
                staffItem.m_staffSprite.DoTweenFade(1.0f, 0.3f).SetEase(Ease.Linear);
            });
            _shownStaffsLoot++;
        }

        _shownLoot++;
    }

    /// <summary>
    /// Pops the next loot immediately when the chest is clicked
    /// </summary>
    public void OnClickChest()
    {
        // Returns when interaction is off or all loot is shown. Otherwise it zeroes the timer so
        // ShowLoots reveals on its next frame, and locks clicks for _clickInterval.
        if (!_canInteractWithChest || _shownLoot >= _totalLoot)
            return;

        _canInteractWithChest = false;
        // Lower the loot show timer to 0, it will pop the loots immediately
        _lootPopTimer = 0f;

        StartCoroutine(DisableInput());
    }

    /// <summary>
    /// Disable chest input for the click interval
    /// </summary>
    /// <returns></returns>
    private IEnumerator DisableInput()
    {
        // Counts down by frame time, so the lock lasts at least _clickInterval seconds however
        // uneven the frames are.
        float timer = _clickInterval;
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        _canInteractWithChest = true;
    }

    /// <summary>
    /// Spawn new staff loot
    /// </summary>
    /// <param name="isActive"></param>
    /// <returns></returns>
    private StaffPurchaseItemUI SpawnNewStaffLoot(bool isActive)
    {
        // The sample is switched on only while it is cloned, so the clone is created active before
        // being set to isActive; the sample is hidden again afterwards.
        staffLootItemSample.gameObject.SetActive(true);
        GameObject newStaff = GameObject.Instantiate(staffLootItemSample.gameObject);
        StaffPurchaseItemUI component = newStaff.GetComponent<StaffPurchaseItemUI>();
        component.transform.parent = staffLootParent.transform;
        component.transform.localPosition = Vector3.zero; // Fix Position to ZERO
        newStaff.SetActive(isActive);
        staffLootItemSample.gameObject.SetActive(false);
        _staffLootItemList.Add(component);
        return component;
    }

    /// <summary>
    /// Spawn new orb loot
    /// </summary>
    /// <param name="isActive"></param>
    /// <returns></returns>
    private OrbPurchaseItemUI SpawnNewOrbLoot(bool isActive)
    {
        orbLootItemSample.gameObject.SetActive(true);
        GameObject newOrb = GameObject.Instantiate(orbLootItemSample.gameObject);
        OrbPurchaseItemUI component = newOrb.GetComponent<OrbPurchaseItemUI>();
        component.transform.parent = orbLootParent.transform;
        component.transform.localPosition = Vector3.zero; // Fix Position to ZERO
        newOrb.SetActive(isActive);
        orbLootItemSample.gameObject.SetActive(false);
        _orbLootItemList.Add(component);
        return component;
    }

    /// <summary>
    /// Waits frame by frame for _canClose, then shows the tutorial pop-up and points at the first
    /// orb view. It waits for a click on the pop-up item and then hides the pointer, so at least
    /// one orb view must exist.
    /// </summary>
    public IEnumerator WaitOrbDisplay()
    {
        while (true)
        {
            if (_canClose) break;

            yield return null;
        }

        string prompt = Language.Get("tutorial_unlockfirstchest4","Tutorial");
        ManagerBase<TutorialManager>.Instance.DisplayTutorialPopUp(TutorialUIPopUp.TEXT_TYPE.RedFairy, prompt, ManagerBase<TutorialManager>.Instance.GetTutorialDialogPos(TutorialManager.DIALOG_BOX_POS.Mid), true, true);

        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        pointer.Point(_orbLootItemList[0].transform.position, true , TutorialPointer.SPRITE_TYPE.Arrow, true);

        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        pointer.Deactivate();
    }

    /// <summary>
    /// New particles start under the pop-up at y 9, z -2, the same position PrepareChestDiscover
    /// resets them to.
    /// </summary>
    private ItemFallParticleEffect SpawnNewFallParticle(bool isActive)
    {
        itemFallParticle.gameObject.SetActive(true);
        GameObject newParticle = Instantiate(itemFallParticle.gameObject);
        ItemFallParticleEffect component = newParticle.GetComponent<ItemFallParticleEffect>();
        component.transform.parent = this.transform;
        component.transform.localPosition = Vector3.up * 9f;
        component.transform.SetLocalPositionZ(-2.0f);
        newParticle.SetActive(isActive);
        itemFallParticle.gameObject.SetActive(false);
        _itemFallParticleList.Add(component);
        return component;
    }
}

/// <summary>
/// Links a chest type to its animation prefab; m_chestAnimObj caches the instance that
/// GetChestAnimObj creates and is hidden from the inspector.
/// </summary>
[System.Serializable]
public class ChestAnimRefObj
{
    public ChestDiscoverUI.CHEST_TYPE m_type;
    [HideInInspector]
    public ChestAnimBase m_chestAnimObj;
    public GameObject m_prefab;
}
