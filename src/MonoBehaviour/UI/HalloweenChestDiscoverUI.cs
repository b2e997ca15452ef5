/*
 * Plays the chest-opening popup and then reveals the purchased orbs and staffs one at a time.
 * Callers set the result with SetChestPurchased, and optionally a close callback, before Open.
 * Open runs PrepareChestDiscover, which resets counters, fills and lays out pooled item views, and
 * starts OpenChestAnimation. That coroutine waits on ChestAnimRoutine and then starts ShowLoots.
 * ShowLoots pops one item each m_autoClickTime, and OnClickChest can zero its timer to pop the
 * next item early. m_canClose blocks both closing paths until a second after the last item is
 * popped. Loot views, fall effects, item particles and candies are pooled in lists and reused on
 * later openings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;

public class HalloweenChestDiscoverUI : PopUpBase
{
	public tk2dSlicedSprite overlay;
	[Header("Samples")]
	public StaffPurchaseItemUI m_staffLootItemSample;
	public OrbPurchaseItemUI m_orbLootItemSample;

	[Header("Chest")]
	public GameObject m_chestGO;
	public tk2dSprite m_chestLidSprite;
	public tk2dSprite m_chestBodySprite;
	public tk2dSprite m_chestGlowSprite;
	public tk2dSprite m_chestEyesGlowSprite;
	public ParticleSystem m_sproutParticle;

	[Header("Other Stuffs")]
	public tk2dSlicedSprite m_staffFrame;
	public tk2dSlicedSprite m_orbFrame;
	public Transform m_staffLootParent;
	public Transform m_orbLootParent;
	public Transform m_candyGOParent;
	public ParticleSystem m_chestItemParticle;
	public ItemFallParticleEffect m_itemFallParticle;
	public SpinAndFallObj m_candyObj;

	List<StaffPurchaseItemUI> m_staffLootItemList = new List<StaffPurchaseItemUI>();
	List<OrbPurchaseItemUI> m_orbLootItemList = new List<OrbPurchaseItemUI>();
	List<ItemFallParticleEffect> m_itemFallParticleList = new List<ItemFallParticleEffect>();
	List<GameObject> m_itemParticleList = new List<GameObject>();
	List<SpinAndFallObj> m_candyGOList = new List<SpinAndFallObj>();

	bool m_canClose;
	/// <summary>
	/// Set by SetChestPurchased. Each orb and staff list is indexed alongside its matching count
	/// list.
	/// </summary>
	ChestPurchaseResult m_storedResult;

	bool m_canInteractWithChest;
	[Tooltip("How long inbetween each click")]
	[SerializeField] float m_clickInterval = 0.2f;
	[SerializeField] float m_itemSpawnRadius = 0.75f;

	/// <summary>
	/// m_totalLoot is orbs plus staffs. m_shownLoot counts ShowNextLoot calls, and its two typed
	/// counters split that total with orbs first.
	/// </summary>
	int m_totalLoot;
	int m_shownLoot;

	[Header("Animation Timings")]
	public float m_autoClickTime = 0.2f;
	public float m_lootFlyTime = 0.5f;
	/// <summary>
	/// Counts down in ShowLoots, and OnClickChest sets it to zero to force the next pop.
	/// </summary>
	float m_lootPopTimer;

	int m_shownStaffsLoot;
	int m_shownOrbsLoot;

	Callback m_onClickClose;

	[Header("Chest Animation")]
	public Ease m_chestFallEase = Ease.Linear;

	[Header("Sprite Widths")]
	public float m_staffSpriteWidth = 69f;
	public float m_orbSpriteWidth  = 72f;
	float m_orbFrameHeight = 145f;
	/// <summary>
	/// 145 * 2 - 70 = 220: two orb rows overlapping by 70.
	/// </summary>
	float m_orbDoubleFrameHeight = 145 * 2 - 70;

	/// <summary>
	/// The getter reads only the eyes glow, while the setter writes both glow sprites.
	/// </summary>
	public float GlowAlpha
	{
		get {
			return m_chestEyesGlowSprite.color.a;
		}
		set {
			m_chestEyesGlowSprite.SetAlpha(value);
			m_chestGlowSprite.SetAlpha(value);
		}
	}

	public override void Init()
	{
		if (!GameEventManager.Instance.CheckEventIsActive("HALLOWEEN_2019"))
		{
			// Chest Discovery doesn't belong to Halloween 2019 anymore
			Destroy(gameObject);
			return;
		}

		m_staffLootItemSample.gameObject.SetActive(false);
		m_orbLootItemSample.gameObject.SetActive(false);
		overlay.SetAlpha(0);

		m_canClose = false;

		gameObject.SetActive(false);
		// Five fall effects are pre-spawned inactive. ShowNextLoot adds more if a chest holds over
		// five items.
		for (int i = 0; i < 5; i++)
		{
			SpawnNewFallParticle(false);
		}
		InitCandy();

		// The scene particle plus 9 clones gives a pool of 10. This caps how many item particles
		// ChestAnimRoutine shows.
		m_itemParticleList.Add(m_chestItemParticle.gameObject);
		m_chestItemParticle.gameObject.SetActive(false);
		for (int i = 0; i < 9; i++)
		{
			var go = Instantiate(m_chestItemParticle.gameObject);
			go.transform.SetParent(transform);
			var pos = Vector3.zero;
			pos.z = -0.2f;
			go.transform.localPosition = pos;
			go.gameObject.SetActive(false);
			m_itemParticleList.Add(go);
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
		// Returns false without hiding while loot is still being revealed.
		if (!m_canClose)
			return false;
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE, 0);
		gameObject.SetActive(false);
		return true;
	}

	public void OnClickClose()
	{
		if (!m_canClose)
			return;
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();

		// The callback fires once and is cleared, so a later close without a new SetCallback runs
		// nothing.
		if ( m_onClickClose != null)
		{
			m_onClickClose();
			m_onClickClose = null;
		}
	}

	public void SetChestPurchased(ChestPurchaseResult result)
	{
		m_storedResult = result;
	}

	public void SetCallback(Callback callback)
	{
		m_onClickClose = callback;
	}

	void PrepareChestDiscover()
	{
		// Zero or one orb uses a single-row frame, and two or more use the taller two-row frame.
		if ( m_storedResult.m_orbList.Count <= 1)
		{
			m_orbFrame.SetDimensionY(m_orbFrameHeight);
		}else
		{
			m_orbFrame.SetDimensionY(m_orbDoubleFrameHeight);
		}


		overlay.SetAlpha(0);

		GlowAlpha = 0;

		m_canInteractWithChest = false;

		m_canClose = false;

		m_shownLoot = 0;
		m_shownStaffsLoot = 0;
		m_shownOrbsLoot = 0;

		m_totalLoot = m_storedResult.m_staffList.Count + m_storedResult.m_orbList.Count;

		var orbSprites = new Transform[m_storedResult.m_orbList.Count];
		for(int i = 0; i < m_storedResult.m_orbList.Count; i++)
		{
			var orbData = m_storedResult.m_orbList[i].m_data;
			int count = m_storedResult.m_orbCountList[i];
			// The loop runs i upward, so adding one pooled view whenever i passes the end
			// guarantees index i exists.
			if (i > m_orbLootItemList.Count - 1)
				SpawnNewOrbLoot(false);

			m_orbLootItemList[i].SetOrb(orbData, count);
			m_orbLootItemList[i].transform.SetParent(m_orbFrame.transform);
			m_orbLootItemList[i].transform.localScale = Vector3.one;
			orbSprites[i] = m_orbLootItemList[i].transform;
		}
		// More than one orb is aligned in two rows, matching the frame height chosen above.
		if ( m_storedResult.m_orbList.Count <= 1)
		{
			UIHelper.AlignSpritesHorizontally(orbSprites, m_storedResult.m_orbList.Count, m_orbSpriteWidth / 100f);
		}else
		{
			UIHelper.AlignSpritesHorizontally(orbSprites, m_storedResult.m_orbList.Count, 2, m_orbSpriteWidth / 100f, 1f);
		}
		// The frame is as wide as the number of columns: with 3 orbs, ceil(1.5) = 2, so 2 * 72 +
		// 20 = 164. With zero orbs it is just 20.
		m_orbFrame.SetDimensionX(Mathf.CeilToInt(m_storedResult.m_orbList.Count/2f) * m_orbSpriteWidth + 20);

		var staffSprites = new Transform[m_storedResult.m_staffList.Count];
		for(int i = 0; i < m_storedResult.m_staffList.Count; i++)
		{
			var staffData = m_storedResult.m_staffList[i].m_data;
			int count = m_storedResult.m_staffCountList[i];
			if (i > m_staffLootItemList.Count - 1)
				SpawnNewStaffLoot(false);

			m_staffLootItemList[i].SetStaff(staffData, count);
			m_staffLootItemList[i].transform.SetParent(m_staffFrame.transform);
			m_staffLootItemList[i].transform.localScale = Vector3.one;
			staffSprites[i] = m_staffLootItemList[i].transform;
		}
		UIHelper.AlignSpritesHorizontally(staffSprites, m_storedResult.m_staffList.Count, m_staffSpriteWidth / 100f);
		// For example, 2 staffs give 2 * 69 + 20 = 158. Widths are scaled by 1/100 for alignment
		// but used unscaled for the frame size.
		m_staffFrame.SetDimensionX(m_storedResult.m_staffList.Count * m_staffSpriteWidth + 20);

		foreach(var fallItem in m_staffLootItemList)
		{
			fallItem.gameObject.SetActive(false);
		}
		foreach(var fallItem in m_orbLootItemList)
		{
			fallItem.gameObject.SetActive(false);
		}
		// Item particles go back to the chest's landing height of -3.45 so they rise from inside
		// it.
		foreach(var go in m_itemParticleList)
		{
			var newPos = Vector3.zero;
			newPos.z = -0.2f;
			newPos.y = -3.45f;
			go.transform.localPosition = newPos;
			go.SetActive(false);
		}
		// Fall effects return to their spawn position, y 9 and z -2, which is where the item
		// particles later fly to.
		foreach(var fallItem in m_itemFallParticleList)
		{
			var pos = Vector3.zero;
			pos.y = 9;
			pos.z = -2;
			fallItem.transform.localPosition = pos;
			fallItem.gameObject.SetActive(false);
		}

		m_chestGO.SetActive(true);

		m_chestLidSprite.transform.SetLocalPositionY(0.84f);
		m_chestLidSprite.transform.eulerAngles = Vector3.zero;
		// The lid is reset to closed and the chest starts above view at y 7, ready to drop.
		m_chestGO.transform.SetLocalPositionY(7);

		m_staffLootParent.gameObject.SetActive(false);
		m_orbLootParent.gameObject.SetActive(false);

		StartCoroutine(OpenChestAnimation());
	}

	IEnumerator ChestAnimRoutine()
	{
		float chestFallDuration = 0.5f;
		// The chest drops to its resting y of -3.45, and the wait adds 0.3s after the 0.5s fall.
		m_chestGO.transform.DOLocalMoveY(-3.45f, chestFallDuration).SetEase(m_chestFallEase).OnComplete(() =>
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_FALL, 0);
		});

		yield return new WaitForSeconds(chestFallDuration + 0.3f);
		float lidAnimDuration = 1.75f;

		// For 1.75s both glows fade up while the lid shakes and lifts slightly. The eyes stop at
		// 0.5 alpha and the body glow at 1.
		DOTween.ToAlpha( ()=>{ return m_chestEyesGlowSprite.color; },
			x => { m_chestEyesGlowSprite.color = x; },
			0.5f,
			lidAnimDuration);

		DOTween.ToAlpha( ()=>{ return m_chestGlowSprite.color; },
			x => { m_chestGlowSprite.color = x; },
			1f,
			lidAnimDuration);

		m_chestLidSprite.transform.DOShakeRotation(lidAnimDuration, 20f, 40, 180);
		m_chestLidSprite.transform.DOLocalMoveY( 1f, lidAnimDuration);
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_SHAKE, 0);

		yield return new WaitForSeconds(lidAnimDuration);
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PUMPKIN_CHEST_OPEN, 0);
		var lidOpenAnimComplete = false;
		m_sproutParticle.Play();
		// The lid flies up and sets the flag that ends the spin loop at the end of this routine.
		m_chestLidSprite.transform.DOLocalMoveY(11.3f, 0.5f).SetEase(Ease.OutCubic).OnComplete(() => {  lidOpenAnimComplete = true; } );

		// Each candy launches from within 0.5 of the candy parent toward a random x within 3.5 of
		// the chest. Starts are staggered by 0.01s, so 25 candies take at least 0.25s.
		for (int i = 0; i < m_candyGOList.Count; i++)
		{
			var minX = m_chestBodySprite.transform.position.x - 3.5f;
			var maxX = m_chestBodySprite.transform.position.x + 3.5f;
			var randX = Random.Range(minX, maxX);
			var sproutPos = m_candyGOParent.position;
			sproutPos.x = Random.Range(m_candyGOParent.position.x - 0.5f, m_candyGOParent.position.x + 0.5f);
			m_candyGOList[i].Init(sproutPos, randX);
			yield return new WaitForSeconds(0.01f);
		}

		// At least one particle is shown even with no loot, and no more than the pool holds.
		int particleToShow = Mathf.Clamp(m_totalLoot, 1, m_itemParticleList.Count);
		var xDistance = m_itemSpawnRadius * 2f;
		var xOffset = 0f;
		xDistance /= (float) particleToShow;
		// Particles are spread evenly across twice m_itemSpawnRadius, centred on zero. For 3
		// particles the spacing is 0.5, giving x of -0.5, 0 and 0.5. For 4 the spacing is 0.375,
		// and the half-step offset of 0.1875 gives -0.5625 to 0.5625.
		if ( (particleToShow % 2) == 0)
		{
			xOffset += xDistance/2f;
		}
		for (int i = 0; i < particleToShow; i++)
		{
			m_itemParticleList[i].transform.SetLocalPositionX(0);
			var newPos = Vector3.zero;
			newPos.z = -0.2f;
			newPos.x = (i - particleToShow/2) * xDistance + xOffset + Random.Range(-0.1f, 0.1f);
			newPos.y = m_chestBodySprite.transform.localPosition.y + Random.Range(2f, 2.3f);
			m_itemParticleList[i].gameObject.SetActive(true);
			m_itemParticleList[i].transform.DOLocalMove(newPos, 1.5f).SetEase(Ease.OutCubic);
		}
		// Waits just past the 1.5s rise before sending the particles up to y 9.
		yield return new WaitForSeconds(1.55f);
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_ITEM_FLY, 0);
		for (int i = 0; i < particleToShow; i++)
		{
			m_itemParticleList[i].gameObject.SetActive(true);
			m_itemParticleList[i].transform.DOLocalMoveY(9, 0.5f).SetEase(Ease.OutCubic);
		}
		// The lid spins 3 degrees per frame until its fly-up tween reports completion.
		while(!lidOpenAnimComplete)
		{
			m_chestLidSprite.transform.Rotate( Vector3.forward * 3f);
			yield return null;
		}
	}

	IEnumerator OpenChestAnimation()
	{
		// The overlay fades to 0.8 alpha, and the chest sequence starts 0.1s later.
		overlay.DoTweenFade(0.8f, 0.25f);
		yield return new WaitForSeconds(0.1f);
		// Yielding the nested coroutine makes the reveal below wait until the whole chest sequence
		// ends.
		yield return StartCoroutine(ChestAnimRoutine());

		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS, 0);
		yield return new WaitForSeconds(0.6f);
		m_orbFrame.gameObject.SetActive(true);
		m_staffFrame.gameObject.SetActive(true);

		// A loot group's parent is shown only when that group has items.
		if ( m_storedResult.m_orbList.Count > 0)
			m_orbLootParent.gameObject.SetActive(true);
		if ( m_storedResult.m_staffList.Count > 0)
			m_staffLootParent.gameObject.SetActive(true);
		StartCoroutine(ShowLoots());
	}

	IEnumerator ShowLoots()
	{
		m_lootPopTimer = m_autoClickTime;

		// The frame is yielded before subtracting, so the first pop comes after at least one frame
		// plus m_autoClickTime.
		while (m_shownLoot < m_totalLoot)
		{
			yield return null;
			m_lootPopTimer -= Time.deltaTime;
			if (m_lootPopTimer <= 0)
			{
				m_lootPopTimer = m_autoClickTime;
				ShowNextLoot();
			}
		}
		// Closing is allowed one second after the last pop. The last item's fade-in callback may
		// still be pending then.
		yield return new WaitForSeconds(1f);
		m_canClose = true;
	}

	void ShowNextLoot()
	{
		// One fall effect is added per item beyond the pool, keyed by the overall shown count.
		if (m_shownLoot > m_itemFallParticleList.Count - 1)
			SpawnNewFallParticle(false);

		if ( m_shownOrbsLoot < m_storedResult.m_orbList.Count)
		{
			// The item is captured now because the counter is incremented before the fall effect's
			// callback runs. Reading the list inside the callback would get the next item.
			var orbItem = m_orbLootItemList[m_shownOrbsLoot];

			m_itemFallParticleList[m_shownLoot].gameObject.SetActive(true);
			m_itemFallParticleList[m_shownLoot].Play(m_orbLootItemList[m_shownOrbsLoot].transform.position, () => {
				ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS, 0);
				orbItem.gameObject.SetActive(true);
				orbItem.m_orbSprite.SetAlpha(0);
				orbItem.m_orbSprite.DoTweenFade(1, 0.3f).SetEase(Ease.Linear);
			});
			m_shownOrbsLoot++;
		}else if ( m_shownStaffsLoot < m_storedResult.m_staffList.Count)
		{
			var staffItem = m_staffLootItemList[m_shownStaffsLoot];

			m_itemFallParticleList[m_shownLoot].gameObject.SetActive(true);
			m_itemFallParticleList[m_shownLoot].Play(m_staffLootItemList[m_shownStaffsLoot].transform.position, () => {
				ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS, 0);
				staffItem.gameObject.SetActive(true);
				staffItem.m_staffSprite.SetAlpha(0);
				staffItem.m_staffSprite.DoTweenFade(1, 0.3f).SetEase(Ease.Linear);
			});
			m_shownStaffsLoot++;
		}
		m_shownLoot++;
	}

	public void OnClickChest()
	{
		// Clicks are ignored during the lockout and once every item has been popped.
		if (m_canInteractWithChest == false || (m_shownLoot >= m_totalLoot))
			return;
		m_canInteractWithChest = false;
		// Zeroing the timer makes ShowLoots pop the next item on its next frame instead of
		// waiting.
		m_lootPopTimer = 0;
		StartCoroutine(DisableInput());
	}

	IEnumerator DisableInput()
	{
		// Re-enables chest clicks after m_clickInterval seconds.
		float timer = m_clickInterval;
		while(timer > 0)
		{
			timer -= Time.deltaTime;
			yield return null;
		}
		m_canInteractWithChest = true;
	}

	StaffPurchaseItemUI SpawnNewStaffLoot(bool isActive)
	{
		// Instantiate copies the sample's active state, so the sample is briefly activated to
		// create an active clone. The clone then takes isActive, and the sample is hidden again.
		m_staffLootItemSample.gameObject.SetActive(true);
		var spawnedObj = GameObject.Instantiate(m_staffLootItemSample.gameObject);

		var fallItem = spawnedObj.GetComponent<StaffPurchaseItemUI>();
		fallItem.transform.parent = m_staffLootParent.transform;
		fallItem.transform.localPosition = Vector3.zero;
		spawnedObj.SetActive( isActive);
		m_staffLootItemSample.gameObject.SetActive(false);

		m_staffLootItemList.Add(fallItem);

		return fallItem;
	}
	OrbPurchaseItemUI SpawnNewOrbLoot(bool isActive)
	{
		m_orbLootItemSample.gameObject.SetActive(true);
		var spawnedObj = GameObject.Instantiate(m_orbLootItemSample.gameObject);

		var orbItem = spawnedObj.GetComponent<OrbPurchaseItemUI>();
		orbItem.transform.parent = m_orbLootParent.transform;
		orbItem.transform.localPosition = Vector3.zero;
		spawnedObj.SetActive( isActive);
		m_orbLootItemSample.gameObject.SetActive(false);

		m_orbLootItemList.Add(orbItem);

		return orbItem;
	}

	ItemFallParticleEffect SpawnNewFallParticle(bool isActive)
	{
		// New fall effects are placed at y 9 and z -2, the same spot PrepareChestDiscover resets
		// them to.
		m_itemFallParticle.gameObject.SetActive(true);
		var spawnedObj = GameObject.Instantiate(m_itemFallParticle.gameObject);

		var fallItem = spawnedObj.GetComponent<ItemFallParticleEffect>();
		fallItem.transform.parent = transform;
		fallItem.transform.localPosition = Vector3.up * 9f;
		fallItem.transform.SetLocalPositionZ(-2);
		spawnedObj.SetActive( isActive);
		m_itemFallParticle.gameObject.SetActive(false);

		m_itemFallParticleList.Add(fallItem);

		return fallItem;
	}

	void InitCandy()
	{
		m_candyObj.gameObject.SetActive(true);
		// Pools 25 inactive candies under the candy parent, and ChestAnimRoutine launches every
		// one each opening.
		for(int i = 0; i < 25; i++)
		{
			var candyGO = Instantiate( m_candyObj.gameObject, m_candyGOParent);
			candyGO.transform.localPosition = Vector3.zero;
			candyGO.SetActive(false);
			var sng = candyGO.GetComponent<SpinAndFallObj>();
			m_candyGOList.Add( sng );
		}
		m_candyObj.gameObject.SetActive(false);
	}
}
