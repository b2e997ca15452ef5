/*
 * Plays a live-ops chest-opening popup and reveals its rewards one at a time. SetReward stores the
 * staffs, orbs, materials and light seed and picks the chest animation, so it must run before
 * Open. Open lays out pooled item widgets in rows of five inside the frame and hides them. It then
 * chains coroutines: the chest animation, particles flying out and up, then a timed reveal loop
 * that drops a fall particle onto each item in order. Closing is only allowed once every item is
 * shown. The item widget pools and particle pools are kept and reused across openings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Popup for the live-ops chest; the four samples are templates cloned into the pools below and are
/// kept inactive.
/// </summary>
public class LiveOpsChestDiscoverUI : PopUpBase {
    public tk2dSlicedSprite overlay;
    /// <summary>
    /// Per-chest-type entries; GetChestAnimObj fills each entry's m_chestAnimObj the first time
    /// that type is requested and reuses it afterwards.
    /// </summary>
    public List<ChestAnimRefObj> m_chestAnimReferenceList;
    [Header("Samples")]
    public StaffPurchaseItemUI staffLootItemSample;
    public OrbPurchaseItemUI orbLootItemSample;
    public MaterialPurchaseItemUI materialLootItemSample;
    public LiveOpsRankingRewardUI lightSeedLootItemSample;

    [Space]
    public tk2dSprite chestSprite;
    public tk2dSprite chestGlowSprite;

    [Header("Other Stuffs")]
    public tk2dSlicedSprite orbFrame;
    public Transform orbLootParent;
    public ParticleSystem chestParticle;
    public ParticleSystem chestItemParticle;
    public ItemFallParticleEffect itemFallParticle;
    /// <summary>
    /// Pools grow on demand and never shrink; index i of each pool holds the i-th reward of that
    /// kind for the current opening.
    /// </summary>
    List<StaffPurchaseItemUI> _staffLootItemList = new List<StaffPurchaseItemUI>();
    List<OrbPurchaseItemUI> _orbLootItemList = new List<OrbPurchaseItemUI>();
    List<MaterialPurchaseItemUI> _materialLootItemList = new List<MaterialPurchaseItemUI>();
    List<LiveOpsRankingRewardUI> _lightSeedLootItemList = new List<LiveOpsRankingRewardUI>();
    List<ItemFallParticleEffect> _itemFallParticleList = new List<ItemFallParticleEffect>();
    List<GameObject> _itemParticleList = new List<GameObject>();
    /// <summary>
    /// Set true by ShowLoots one second after the last item appears; OnClickClose ignores clicks
    /// until then.
    /// </summary>
    bool _canClose = false;

    /// <summary>
    /// Written by SetReward and read by PrepareChestDiscover and ShowNextLoot; Open before
    /// SetReward leaves these null.
    /// </summary>
    ChestPurchaseResult _storedChestResult = null;
    GuildPurchasedMaterial[] _storedMaterial = null;
    /// <summary>
    /// Holds at most one entry, added only when the light seed amount is above zero.
    /// </summary>
    List<int> _storedLightSeed = new List<int>();

    [Tooltip("How long inbetween each click")]
    [SerializeField] float _clickInterval = 0.2f;
    /// <summary>
    /// Half the horizontal span over which the flying item particles are spread around the chest.
    /// </summary>
    [SerializeField] float _itemSpawnRadius = 1f;

    [Header("Animation Timings")]
    public float _autoClickTime = 0.2f;

    public float _lootFlyTime = 0.5f;
    [Header("Chest Animation")]
    public float _chestFallDuration = 0.5f;

    public Ease _chestFallEase = Ease.Linear;
    /// <summary>
    /// Gate for OnClickChest; cleared in PrepareChestDiscover and OnClickChest and set again only
    /// at the end of DisableInput.
    /// </summary>
    bool _canInteractWithChest;
    /// <summary>
    /// Chest animation for the current reward; assigned by SetReward, played by OpenChestAnimation,
    /// and deactivated and cleared by Close.
    /// </summary>
    ChestAnimBase m_currChestAnimObj;

    [Header("Sprite Widths")]
    public float _staffSpriteWidth = 69;
    /// <summary>
    /// Divided by 100 to get the world spacing between columns, and multiplied by the column count
    /// to size the frame width.
    /// </summary>
    public float _orbSpriteWidth = 72;
    /// <summary>
    /// Frame height for a single row with no staffs; each extra row adds 100.
    /// </summary>
    float _orbFrameHeight = 145;
    // Orb frame height when there are staff as well
    float _orbDoubleFrameHeight = 220;

    /// <summary>
    /// Sum of staffs, orbs, materials and light seeds; ShowLoots runs until _shownLoot reaches it.
    /// </summary>
    int _totalLoot;
    int _shownLoot = 0;
    /// <summary>
    /// Countdown shared by ShowLoots and OnClickChest; setting it to zero makes the next frame
    /// reveal an item.
    /// </summary>
    float _lootPopTimer = 0;

    /// <summary>
    /// Per-kind reveal counters; ShowNextLoot works through the kinds in order, so each one only
    /// advances after the previous kinds are used up.
    /// </summary>
    int _shownStaffsLoot = 0;
    int _shownOrbsLoot = 0;
    int _shownMaterialLoot = 0;
    int _shownLightSeedLoot = 0;

    tk2dSpriteCollectionData _chestCollectionSpriteData;
    string _chestLockSprite;
    string _chestUnlockSprite;
    /// <summary>
    /// Fired once by OnClickClose and then cleared, so a callback set before one opening does not
    /// fire again on later ones.
    /// </summary>
    private Callback m_onClickClose;

    public override void Init() {
        chestSprite.transform.localScale = Vector3.one;
        staffLootItemSample.gameObject.SetActive(false);
        orbLootItemSample.gameObject.SetActive(false);
        materialLootItemSample.gameObject.SetActive(false);
        lightSeedLootItemSample.gameObject.SetActive(false);
        overlay.SetAlpha(0);
        _canClose = false;
        this.gameObject.SetActive(false);

        // Precreate sample;
        for (int i = 0; i < 5; ++i) {
            SpawnNewFallParticle(false);
        }
        // The original particle object becomes the first pool entry and nine clones follow, giving
        // ten particles; this count caps how many fly out of the chest.
        _itemParticleList.Add(chestItemParticle.gameObject);
        chestItemParticle.gameObject.SetActive(false);
        for (int i = 0; i < 9; ++i) {
            var newPar = GameObject.Instantiate(chestItemParticle.gameObject);
            newPar.transform.SetParent(this.transform);
            Vector3 parPos = Vector3.zero;
            parPos.z = -0.2f;
            newPar.transform.localPosition = parPos;
            newPar.gameObject.SetActive(false);
            _itemParticleList.Add(newPar);
        }
    }

    public override void Open() {
        this.gameObject.SetActive(true);
        PrepareChestDiscover();
    }

    public override void Focus() {
    }

    public override bool Close() {
        AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        // Clearing the reference means SetReward must run again before the next Open.
        m_currChestAnimObj.Deactivate();
        m_currChestAnimObj = null;
        this.gameObject.SetActive(false);
        return true;
    }

    /// <summary>
    /// Closes the popup only after the reveal has finished; the callback runs after ClosePopUp and
    /// is dropped after one use.
    /// </summary>
    public void OnClickClose() {
        if (_canClose == false) {
            return;
        }
        StageManagerUI.Instance.ClosePopUp();
        if (m_onClickClose != null) {
            m_onClickClose();
            m_onClickClose = null;
        }
    }

    /// <summary>
    /// Returns the cached instance for the type, instantiating the prefab on first use; returns
    /// null if no entry has that type.
    /// </summary>
    ChestAnimBase GetChestAnimObj(ChestDiscoverUI.CHEST_TYPE chestType) {
        ChestAnimBase chestAnimObj = null;
        for (int i = 0; i < m_chestAnimReferenceList.Count; ++i) {
            if (m_chestAnimReferenceList[i].m_type == chestType) {
                if (m_chestAnimReferenceList[i].m_chestAnimObj == null) {
                    GameObject clone = GameObject.Instantiate(m_chestAnimReferenceList[i].m_prefab);
                    chestAnimObj = clone.GetComponent<ChestAnimBase>();
                    m_chestAnimReferenceList[i].m_chestAnimObj = chestAnimObj;
                } else {
                    chestAnimObj = m_chestAnimReferenceList[i].m_chestAnimObj;
                }
                break;
            }
        }
        return chestAnimObj;
    }

    /// <summary>
    /// Rare materials are appended after normal ones, which is also the order they are laid out and
    /// revealed in. Concat throws on a null array, so both arrays must be non-null; a light seed of
    /// zero or less adds no reward.
    /// </summary>
    public void SetReward(ChestPurchaseResult result, GuildPurchasedMaterial[] normalMat, GuildPurchasedMaterial[] rareMat, int lightSeed) {
        _storedChestResult = result;
        _storedMaterial = normalMat.Concat(rareMat).ToArray();
        _storedLightSeed.Clear();
        if (lightSeed > 0) {
            _storedLightSeed.Add(lightSeed);
        }
        m_currChestAnimObj = GetChestAnimObj(ChestDiscoverUI.CHEST_TYPE.LiveOpsBox);
        // The chest animation object is reparented under the popup each time, slightly in front at
        // z -0.1.
        m_currChestAnimObj.transform.parent = this.transform;
        m_currChestAnimObj.transform.localPosition = new Vector3(0,0, -0.1f);
    }

    public void SetCallback(Callback callback) {
        m_onClickClose = callback;
    }

    /// <summary>
    /// Resets the reveal state, fills and lays out the widgets, hides everything, then starts the
    /// opening sequence; the stored result and materials must already be set.
    /// </summary>
    void PrepareChestDiscover() {
        overlay.SetAlpha(0);
        _canInteractWithChest = false;
        _canClose = false;
        _shownLoot = 0;
        _shownStaffsLoot = 0;
        _shownOrbsLoot = 0;
        _shownMaterialLoot = 0;
        _shownLightSeedLoot = 0;
        // Example: 3 staffs, 4 orbs, 2 materials and a light seed give a total of 10.
        _totalLoot = _storedChestResult.m_staffList.Count + _storedChestResult.m_orbList.Count + _storedMaterial.Length + _storedLightSeed.Count;

        Transform[] tempOrbTransformList = new Transform[_storedChestResult.m_orbList.Count];
        for (int i = 0; i < _storedChestResult.m_orbList.Count; ++i) {
            var orb = _storedChestResult.m_orbList[i].m_data;
            // m_orbCountList is read at the same index as m_orbList, so it needs at least as many
            // entries; the staff loop relies on m_staffCountList the same way.
            var orbCount = _storedChestResult.m_orbCountList[i];
            // The pool grows by one whenever the index passes its end, so it always covers the
            // current count.
            if (i > _orbLootItemList.Count - 1) {
                SpawnNewOrbLoot(false);
            }
            _orbLootItemList[i].SetOrb(orb, orbCount);
            // Widgets are spawned under orbLootParent but reparented onto the frame here, so all
            // layout positions below are local to the frame.
            _orbLootItemList[i].transform.SetParent(orbFrame.transform);
            _orbLootItemList[i].transform.localScale = Vector3.one;
            tempOrbTransformList[i] = _orbLootItemList[i].transform;
        }

        Transform[] tempStaffTransformList = new Transform[_storedChestResult.m_staffList.Count];
        for (int i = 0; i < _storedChestResult.m_staffList.Count; ++i) {
            var staff = _storedChestResult.m_staffList[i].m_data;
            int amount = _storedChestResult.m_staffCountList[i];
            if (i > _staffLootItemList.Count - 1) {
                SpawnNewStaffLoot(false);
            }
            _staffLootItemList[i].SetStaff(staff, amount);
            _staffLootItemList[i].transform.SetParent(orbFrame.transform);
            _staffLootItemList[i].transform.localScale = Vector3.one;
            tempStaffTransformList[i] = _staffLootItemList[i].transform;
        }

        Transform[] tempMaterialTransformList = new Transform[_storedMaterial.Length];
        for (int i = 0; i < _storedMaterial.Length; ++i) {
            int id = _storedMaterial[i].m_data.m_id;
            int amount = _storedMaterial[i].m_amount;
            if (i > _materialLootItemList.Count - 1) {
                SpawnNewMaterialLoot(false);
            }
            _materialLootItemList[i].SetMaterial(id, amount);
            _materialLootItemList[i].transform.SetParent(orbFrame.transform);
            _materialLootItemList[i].transform.localScale = Vector3.one;
            tempMaterialTransformList[i] = _materialLootItemList[i].transform;
        }

        Transform[] tempLightSeedTransformList = new Transform[_storedLightSeed.Count];
        for (int i = 0; i < _storedLightSeed.Count; ++i) {
            if (i > _lightSeedLootItemList.Count - 1) {
                SpawnNewLightSeedLoot(false);
            }
            _lightSeedLootItemList[i].Setup(_storedLightSeed[i]);
            _lightSeedLootItemList[i].transform.SetParent(orbFrame.transform);
            _lightSeedLootItemList[i].transform.localScale = Vector3.one;
            tempLightSeedTransformList[i] = _lightSeedLootItemList[i].transform;
        }

        // Layout order is staffs, orbs, materials, light seeds, which matches the reveal order in
        // ShowNextLoot.
        Transform[] tempLootArray = tempStaffTransformList.Concat(tempOrbTransformList).Concat(tempMaterialTransformList).Concat(tempLightSeedTransformList).ToArray();
        float rowSpacingAmount = 1f;
        Vector3 positionSetter = Vector3.zero;

        // Accommodate if count == 0
        float initialMultipler = _storedChestResult.m_staffList.Count == 0 ? 0.72f : 1.1f;

        // Items fill rows of five in the combined order, so a row can hold both staffs and the
        // first orbs.
        int staffRowCount = Mathf.CeilToInt(tempStaffTransformList.Length/5f);
        int totalRowCount = Mathf.CeilToInt(tempLootArray.Length / 5f);
        int lootPerRow = Mathf.Min(tempLootArray.Length, 5);
        int i2 = 0;
        // Integer division keeps this at zero until there are at least five rows; each further
        // block of five rows raises the whole grid by one unit.
        float orbFloatTotalHeight = (totalRowCount / 5) * rowSpacingAmount;
        float extraModifierFloat = 0f;
        float orbHorizontalSpacing = _orbSpriteWidth/ 100f;
        for (int k = 0; k < totalRowCount; ++k) {
            // Each row from the second up to the staff row count moves everything below it down by
            // another 0.5. Example: 3 staffs and 4 orbs give one staff row and two rows in total;
            // row 0 sits at y -1.1 and row 1 at -1 - 1.1 - 0.5 = -2.6.
            if (k >= 1 && k <= staffRowCount) {
                extraModifierFloat += 0.5f;
            }

            positionSetter.y = orbFloatTotalHeight - rowSpacingAmount * k - initialMultipler - extraModifierFloat;

            // Centres a full row on zero. Example with 0.72 spacing: five per row gives x -1.44,
            // -0.72, 0, 0.72, 1.44; four per row starts at -1.44 + 0.36, giving -1.08, -0.36,
            // 0.36, 1.08.
            float horizontalStartingPoint = (lootPerRow / 2) * orbHorizontalSpacing * -1;
            if (lootPerRow % 2 == 0) {
                horizontalStartingPoint += orbHorizontalSpacing * 0.5f;
            }
            // Every row uses the same starting x, so a shorter last row lines up under the
            // left-hand columns; once all items are placed the remaining slots are skipped.
            for (int j = 0; j < 5; ++j) {
                if (i2 >= tempLootArray.Length) {
                    continue;
                }

                positionSetter.x = horizontalStartingPoint + orbHorizontalSpacing * j;
                tempLootArray[i2].localPosition = positionSetter;
                ++i2;
            }
        }

        // Modify background
        if (tempLootArray.Length <= 5) { // One row
            if (_storedChestResult.m_staffList.Count == 0) {
                orbFrame.SetDimensionY(_orbFrameHeight);
            } else {
                orbFrame.SetDimensionY(_orbDoubleFrameHeight);
            }
            
        } else {
            if (_storedChestResult.m_staffList.Count == 0) {
                // Example: 7 items with staffs give two rows, so the height is 220 + 100 = 320.
                orbFrame.SetDimensionY(_orbFrameHeight + (totalRowCount - 1) * 100);
            } else {
                orbFrame.SetDimensionY(_orbDoubleFrameHeight + (totalRowCount - 1) * 100);
            }
        }
        // Width follows the column count, for example 5 columns give 360.
        orbFrame.SetDimensionX(Mathf.CeilToInt(_orbSpriteWidth * lootPerRow));

        // Hide all preview
        for (int i = 0; i < _staffLootItemList.Count; ++i) {
            // Every pooled widget is hidden, including ones left over from a larger earlier
            // reward; ShowNextLoot reactivates them one by one.
            _staffLootItemList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _orbLootItemList.Count; ++i) {
            _orbLootItemList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _materialLootItemList.Count; ++i) {
            _materialLootItemList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _lightSeedLootItemList.Count; ++i) {
            _lightSeedLootItemList[i].gameObject.SetActive(false);
        }
        // Returns all ten item particles to their start point below the chest, because the
        // previous opening left them at y 9.
        for (int i = 0; i < _itemParticleList.Count; ++i) {
            Vector3 initialPosition = Vector3.zero;
            initialPosition.z = -0.2f;
            initialPosition.y = -3.45f;
            _itemParticleList[i].transform.localPosition = initialPosition;
            _itemParticleList[i].SetActive(false);
        }
        // Fall particles rest at the same spot SpawnNewFallParticle gives them: y 9, z -2.
        for (int i = 0; i < _itemFallParticleList.Count; ++i) {
            Vector3 newPos = Vector3.zero;
            newPos.y = 9;
            newPos.z = -2f;
            _itemFallParticleList[i].transform.localPosition = newPos;
            _itemFallParticleList[i].gameObject.SetActive(false);
        }
        orbLootParent.gameObject.SetActive(false);

        StartCoroutine(OpenChestAnimation());
    }

    /// <summary>
    /// Runs the chest animation, sprays the item particles out and then up, and finally shows the
    /// frame and starts the reveal loop.
    /// </summary>
    IEnumerator OpenChestAnimation() {
        // Chest Open
        overlay.DoTweenFade(0.8f, 0.25f);

        // Set by the animation's completion callback; the loop below waits a frame at a time until
        // it fires.
        bool chestAnimComplete = false;
        m_currChestAnimObj.Play(() => {
            chestAnimComplete = true;
        });

        while (!chestAnimComplete) {
            yield return null;
        }

        // Fly Items
        int particleToShow = Mathf.Clamp(_totalLoot, 1, _itemParticleList.Count);
        // At least one particle flies even with no loot, and at most the pool size of ten. They
        // are spread evenly over the spawn span. Example: radius 1 and 4 particles give a step of
        // 0.5 and an offset of 0.25, so x is -0.75, -0.25, 0.25, 0.75. Each also gets up to ±0.1
        // of random jitter.
        float xDistance = _itemSpawnRadius * 2;
        float xOffset = 0;
        xDistance /= particleToShow;
        if (particleToShow % 2 == 0) {
            xOffset += xDistance / 2;
        }
        for (int i = 0; i < particleToShow; ++i) {
            Vector3 itemPos = Vector3.zero;
            itemPos.z = -0.2f;
            itemPos.x = (i - particleToShow / 2) * xDistance + xOffset + UnityEngine.Random.Range(-0.1f, 0.1f);
            // The height is random, between 0.3 and 0.95 above the chest sprite.
            itemPos.y = chestSprite.transform.localPosition.y + UnityEngine.Random.Range(0.3f, 0.95f);
            _itemParticleList[i].gameObject.SetActive(true);
            _itemParticleList[i].transform.DOLocalMove(itemPos, 0.5f).SetEase(Ease.OutCubic);
        }

        // The wait is slightly longer than the 0.5 s move, so the upward flight starts after the
        // spread finishes.
        yield return new WaitForSeconds(0.55f);
        AudioManager.Instance.PlaySFX(AudioDefination.CHEST_ITEM_FLY);
        // UI
        for (int i = 0; i < particleToShow; ++i) {
            // Particles are not hidden after flying up; they stay at y 9 until the next
            // PrepareChestDiscover resets them.
            _itemParticleList[i].gameObject.SetActive(true);
            _itemParticleList[i].transform.DOLocalMoveY(9, 0.5f).SetEase(Ease.OutCubic);
        }

        // Again a little over the 0.5 s tween before the frame appears.
        yield return new WaitForSeconds(0.6f);
        orbFrame.gameObject.SetActive(true);
        orbLootParent.gameObject.SetActive(true);

        StartCoroutine(ShowLoots());
    }

    /// <summary>
    /// Reveals one item each time the countdown runs out. With no loot the loop is skipped, and
    /// closing is enabled after the one-second wait.
    /// </summary>
    IEnumerator ShowLoots() {
        _lootPopTimer = _autoClickTime;
        while (_shownLoot < _totalLoot) {
            yield return null;
            _lootPopTimer -= Time.deltaTime;
            if (_lootPopTimer <= 0) {
                _lootPopTimer = _autoClickTime;
                // ShowNextLoot raises _shownLoot by one on each call, which is what ends the loop.
                ShowNextLoot();
            }
        }
        yield return new WaitForSeconds(1);
        _canClose = true;
    }

    /// <summary>
    /// Reveals the next item in staff, orb, material, light seed order. Fall particle i is used for
    /// the i-th reveal overall, and the item appears in the particle's callback.
    /// </summary>
    void ShowNextLoot() {
        // Finishes any tween still running on the chest sprite at once.
        chestSprite.transform.DOComplete();

        // The fall pool starts with five; this adds one whenever the reveal index passes the end.
        if (_shownLoot > _itemFallParticleList.Count - 1) {
            SpawnNewFallParticle(false);
        }

        // Animating _staffs
        if (_shownStaffsLoot < _storedChestResult.m_staffList.Count) {
            // The widget is held in a local so the callback uses this widget, because the counter
            // is incremented before the callback runs.
            StaffPurchaseItemUI staffItem = _staffLootItemList[_shownStaffsLoot];
            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            // The particle is given the widget's world position; when it finishes, the widget is
            // shown with its sprite faded in from zero.
            _itemFallParticleList[_shownLoot].Play(_staffLootItemList[_shownStaffsLoot].transform.position, () => {
                AudioManager.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                staffItem.gameObject.SetActive(true);
                staffItem.m_staffSprite.SetAlpha(0);
                staffItem.m_staffSprite.DoTweenFade(1, 0.3f).SetEase(Ease.Linear);
            });
            ++_shownStaffsLoot;
        } // Animating _orbs
        else if (_shownOrbsLoot < _storedChestResult.m_orbList.Count) {
            OrbPurchaseItemUI orbItem = _orbLootItemList[_shownOrbsLoot];
            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            _itemFallParticleList[_shownLoot].Play(_orbLootItemList[_shownOrbsLoot].transform.position, () => {
                AudioManager.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                orbItem.gameObject.SetActive(true);
                orbItem.m_orbSprite.SetAlpha(0);
                orbItem.m_orbSprite.DoTweenFade(1, 0.3f).SetEase(Ease.Linear);
            });
            ++_shownOrbsLoot;
        } // Animating Material
        else if (_shownMaterialLoot < _storedMaterial.Length) {
            MaterialPurchaseItemUI orbItem = _materialLootItemList[_shownMaterialLoot];
            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            _itemFallParticleList[_shownLoot].Play(_materialLootItemList[_shownMaterialLoot].transform.position, () => {
                AudioManager.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                orbItem.gameObject.SetActive(true);
                orbItem.m_iconSprite.SetAlpha(0);
                orbItem.m_iconSprite.DoTweenFade(1, 0.3f).SetEase(Ease.Linear);
            });
            ++_shownMaterialLoot;
        }else if (_shownLightSeedLoot < _storedLightSeed.Count) {
            LiveOpsRankingRewardUI item = _lightSeedLootItemList[_shownLightSeedLoot];
            _itemFallParticleList[_shownLoot].gameObject.SetActive(true);
            _itemFallParticleList[_shownLoot].Play(_lightSeedLootItemList[_shownLightSeedLoot].transform.position, () => {
                AudioManager.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
                item.gameObject.SetActive(true);
                item.Icon.SetAlpha(0);
                item.Icon.DoTweenFade(1, 0.3f).SetEase(Ease.Linear);
            });
            ++_shownLightSeedLoot;
        }
        // Counts the reveal even when every kind is already used up, so _shownLoot always moves
        // toward _totalLoot.
        _shownLoot++;
    }

    /// <summary>
    /// Skips the remaining wait so the next item shows on the following frame, then locks clicks
    /// for _clickInterval.
    /// </summary>
    public void OnClickChest() {
        if (!_canInteractWithChest || _shownLoot >= _totalLoot) {
            return;
        }
        _canInteractWithChest = false;
        _lootPopTimer = 0;
        StartCoroutine(DisableInput());
    }

    IEnumerator DisableInput() {
        float timer = _clickInterval;
        while (timer > 0) {
            timer -= Time.deltaTime;
            yield return null;
        }
        _canInteractWithChest = true;
    }

    /// <summary>
    /// The sample is briefly activated so the clone copies an active state, then the clone is set
    /// to isActive and the sample is hidden again. The new widget is added to its pool and is
    /// reparented by PrepareChestDiscover.
    /// </summary>
    StaffPurchaseItemUI SpawnNewStaffLoot(bool isActive) {
        staffLootItemSample.gameObject.SetActive(true);
        var newStaff = GameObject.Instantiate(staffLootItemSample.gameObject);
        StaffPurchaseItemUI newItem = newStaff.GetComponent<StaffPurchaseItemUI>();
        newItem.transform.parent = orbLootParent.transform;
        newItem.transform.localPosition = Vector3.zero;
        newStaff.SetActive(isActive);
        staffLootItemSample.gameObject.SetActive(false);

        _staffLootItemList.Add(newItem);
        return newItem;
    }

    OrbPurchaseItemUI SpawnNewOrbLoot(bool isActive) {
        orbLootItemSample.gameObject.SetActive(true);
        var newOrb = GameObject.Instantiate(orbLootItemSample.gameObject);
        OrbPurchaseItemUI newItem = newOrb.GetComponent<OrbPurchaseItemUI>();
        newItem.transform.parent = orbLootParent.transform;
        newItem.transform.localPosition = Vector3.zero;
        newOrb.SetActive(isActive);
        orbLootItemSample.gameObject.SetActive(false);

        _orbLootItemList.Add(newItem);
        return newItem;
    }

    /// <summary>
    /// Clones the component directly instead of its GameObject, with the same activate, clone and
    /// deactivate steps as the staff spawner.
    /// </summary>
    MaterialPurchaseItemUI SpawnNewMaterialLoot(bool isActive) {
        materialLootItemSample.gameObject.SetActive(true);
        var newItem = GameObject.Instantiate(materialLootItemSample);
        newItem.transform.parent = orbLootParent.transform;
        newItem.transform.localPosition = Vector3.zero;
        newItem.gameObject.SetActive(isActive);
        materialLootItemSample.gameObject.SetActive(false);

        _materialLootItemList.Add(newItem);
        return newItem;
    }

    LiveOpsRankingRewardUI SpawnNewLightSeedLoot(bool isActive) {
        lightSeedLootItemSample.gameObject.SetActive(true);
        var newItem = GameObject.Instantiate(lightSeedLootItemSample);
        newItem.transform.parent = orbLootParent.transform;
        newItem.transform.localPosition = Vector3.zero;
        newItem.gameObject.SetActive(isActive);
        lightSeedLootItemSample.gameObject.SetActive(false);
        
        _lightSeedLootItemList.Add(newItem);
        return newItem;
    }

    /// <summary>
    /// New fall particles are parented to the popup at the rest position (0, 9, -2) and appended to
    /// the pool that ShowNextLoot indexes by reveal number.
    /// </summary>
    ItemFallParticleEffect SpawnNewFallParticle(bool isActive) {
        itemFallParticle.gameObject.SetActive(true);
        var newFall = GameObject.Instantiate(itemFallParticle.gameObject);
        ItemFallParticleEffect newPar = newFall.GetComponent<ItemFallParticleEffect>();
        newPar.transform.parent = this.transform;
        newPar.transform.localPosition = Vector3.up * 9;
        newPar.transform.SetLocalPositionZ(-2);
        newFall.SetActive(isActive);
        itemFallParticle.gameObject.SetActive(false);

        _itemFallParticleList.Add(newPar);
        return newPar;
    }

    
}
