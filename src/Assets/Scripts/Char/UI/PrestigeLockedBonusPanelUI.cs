/*
 * Panel for a purchasable bonus slot, faded in on demand and tied to one shop product. InitPanel
 * makes every element transparent, loads the product's name, description and price, and must run
 * before ResetPanel, which reuses the cached shop item. OpenPanelUI plays a timed fade-in
 * coroutine guarded by a flag, and OnClickUnlock starts the purchase once PrestigeManager reports
 * it is ready to roll.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PrestigeLockedBonusPanelUI : MonoBehaviour
{
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh titleText;
	public tk2dSlicedSprite panelBgSprite;
	public tk2dSlicedSprite titleBgSprite;

	[Header("GameObject")]
	public GameObject unlockButtonObj;

	[Header("Icon Stuff")]
	public tk2dSprite iconSprite;
	public tk2dSprite iconFrame;

	[Header("Unlock Button")]
	public tk2dSlicedSprite unlockButtonSprite;
	public tk2dTextMesh unlockCostText;

	private int _panelIndex;

	/// <summary>
	/// Set while the fade coroutine runs so repeated OpenPanelUI calls do not start overlapping
	/// animations.
	/// </summary>
	private bool _runningAnimation;
	private bool _rollingBonus;

	/// <summary>
	/// Product identifier used for every shop lookup of this panel's price, name and description.
	/// </summary>
	private const string _iapIdentifier = "com.evmevan.lightaway.divinetiara";
	private ShopItem m_shopItem;

	public void InitPanel(int index)
	{
		_panelIndex = index;

		unlockButtonObj.SetActive (true);
		// Every element starts at alpha 0 so that OpenPanelAnimation can fade it in.
		unlockButtonSprite.SetAlpha (0);
		unlockCostText.SetAlpha (0);
		UpdateUnlockButton ();
		unlockButtonObj.GetComponent<ButtonBase> ().Init ();

		panelBgSprite.SetAlpha (0);
		titleBgSprite.SetAlpha (0);

		descriptionText.SetAlpha (0);
		titleText.SetAlpha (0);
		iconSprite.SetAlpha (0);
		iconFrame.SetAlpha (0);

		// Cached here for ResetPanel, which reads its description without looking the item up
		// again.
		m_shopItem = ManagerBase<ShopManager>.Instance.FindItem (_iapIdentifier);

		descriptionText.text = m_shopItem.Description;
		titleText.text = m_shopItem.Name;
		unlockCostText.text = m_shopItem.FormattedPrice;
	}

	public void ResetPanel()
	{
		unlockButtonObj.SetActive (true);
		unlockButtonSprite.SetAlpha (0);
		unlockCostText.SetAlpha (0);
		UpdateUnlockButton ();

		titleBgSprite.SetAlpha (0);
		panelBgSprite.SetAlpha (0);

		descriptionText.SetAlpha (0);
		titleText.SetAlpha (0);
		iconSprite.SetAlpha (0);
		iconFrame.SetAlpha (0);

		// Restores the description's colour while keeping its current alpha.
		descriptionText.SwapColorWithoutAlpha (Color.white);
		descriptionText.text = m_shopItem.Description;
	}

	public void OpenPanelUI()
	{
		if (_runningAnimation)
			return;

		_runningAnimation = true;
		StartCoroutine (OpenPanelAnimation());
	}

	IEnumerator OpenPanelAnimation()
	{
		// The price is re-read on each open so the shown price follows the shop's current data.
		unlockCostText.text = ManagerBase<ShopManager>.Instance.FindItem (_iapIdentifier).FormattedPrice;

		// Timing: backgrounds fade over 1.5 s, the foreground starts at 0.5 s for 0.5 s, and the
		// guard clears at 0.9 s, before the backgrounds finish.
		titleBgSprite.DoTweenFade (0.5f, 1.5f);
		panelBgSprite.DoTweenFade (1f, 1.5f);

		yield return new WaitForSeconds (0.5f);

		unlockButtonSprite.DoTweenFade (1f, 0.5f);
		unlockCostText.DoTweenFade (1f, 0.5f);

		descriptionText.DoTweenFade (1f, 0.5f);
		titleText.DoTweenFade (1f, 0.5f);
		iconSprite.DoTweenFade (1f, 0.5f);
		iconFrame.DoTweenFade (1f, 0.5f);

		yield return new WaitForSeconds (0.4f);

		_runningAnimation = false;
	}
		
	private void UpdateUnlockButton()
	{
		unlockCostText.text = ManagerBase<ShopManager>.Instance.FindItem (_iapIdentifier).FormattedPrice;
	}

	public bool IsRollingBonus()
	{
		return _rollingBonus;
	}

	public void OnClickUnlock()
	{
		// Clicks are ignored until PrestigeManager's readyToRoll is set.
		if (!ManagerBase<PrestigeManager>.Instance.readyToRoll)
			return;

		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BLESSING_UNLOCK);

		PremiumShopItem item = ManagerBase<ShopManager>.Instance.GetPremiumShopItem (PremiumShopItem.PREMIUM_TYPE.DivineTiara);

		// The callback sends business analytics only when the purchased item is an in-app
		// purchase, passing along the receipt data.
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, (string[] receiptValidationData) =>
		{
			if(item.isIAP)
				ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item,receiptValidationData,ShopCartType.PremiumItemPurchase);
		});
	}
}
