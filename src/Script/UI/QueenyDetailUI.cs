/*
 * Detail pop-up for the auto-creature lantern that shows total DPS and the spawned buddy count,
 * and sells the premium upgrade. Init fills the fixed name and the IAP name and description once.
 * Open and Focus rerun the stat refresh and the button swap so both match the current purchase
 * state. Buying sends a purchase request whose callback reports business analytics, and the UI is
 * refreshed right after the request is made.
 */
using UnityEngine;

public class QueenyDetailUI : PopUpBase
{
	public GameObject m_purchaseButton;

	public GameObject m_emptyButton;

	public tk2dSprite m_lumiIcon;

	[Header("Queeny Details")]
	public tk2dTextMesh m_lanternNameTxt;

	public tk2dTextMesh m_totalDPSText;

	public tk2dTextMesh m_buddyUnlockText;

	public tk2dTextMesh m_flavorText;

	[Header("Sprite Data")]
	public tk2dSpriteData m_normalLumiIcon;

	public tk2dSpriteData m_evolvedLumiIcon;

	[Header("IAP Stuffs")]
	public tk2dTextMesh m_priceTxt;

	public tk2dTextMesh m_purchasedText;

	public tk2dTextMesh m_iapNameText;

	public tk2dTextMesh m_iapDescText;

	private const string m_iapIdentifier = "com.evmevan.lightaway.lumicrownlantern";

	public override void Init()
	{
		m_lanternNameTxt.text = Language.Get("autocreature_lantern_name", "AutoCreatures");
		m_purchaseButton.GetComponent<ButtonBase>().Init();
		base.gameObject.SetActive(false);
		UpdateIAPContents();
		UpdateIAPButtonUI();
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		base.gameObject.SetActive(true);
		RefreshQueenyDetailUI();
		UpdateIAPButtonUI();
	}

	public override void Focus()
	{
		RefreshQueenyDetailUI();
		UpdateIAPButtonUI();
	}

	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		base.gameObject.SetActive(false);
		return true;
	}

	private void RefreshQueenyDetailUI()
	{
		// Only switches to the evolved icon; nothing here sets the normal icon back, so once
		// purchased the icon stays evolved.
		if (ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern)
		{
			m_lumiIcon.SetSprite(m_evolvedLumiIcon);
		}
		// Recalculated before m_totalAutoCreatureDPS is read so the displayed figure is current.
		ManagerBase<CreatureManager>.Instance.RecalculateTotalDPS();
		m_totalDPSText.text = string.Format(Language.Get("ui_textformat_fps", "Stats"), CalculationSystem.ValueToString(ManagerBase<CreatureManager>.Instance.m_totalAutoCreatureDPS));
		m_buddyUnlockText.text = ManagerBase<CreatureManager>.Instance.GetUnlockedAutoCreatureSpawned().ToString();
		m_flavorText.text = Language.Get("autocreature_lantern_desc", "AutoCreatures");
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickBuyLumiCrownLantern()
	{
		PremiumShopItem premiumShopItem = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.LumiCrownLantern);
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(premiumShopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, delegate(string[] receiptValidationData)
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(premiumShopItem, receiptValidationData, ShopCartType.PremiumItemPurchase);
		});
		// Runs right after the request call rather than inside the callback, so it shows whatever
		// purchase state the creature manager holds at that moment.
		UpdateIAPButtonUI();
		RefreshQueenyDetailUI();
	}

	private void UpdateIAPContents()
	{
		PremiumShopItem premiumShopItem = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.LumiCrownLantern);
		m_iapNameText.text = premiumShopItem.Name;
		m_iapDescText.text = premiumShopItem.Description;
	}

	private void UpdateIAPButtonUI()
	{
		// Once purchased, the empty button replaces the purchase button and no price lookup
		// happens.
		if (ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern)
		{
			m_emptyButton.gameObject.SetActive(true);
			m_purchaseButton.gameObject.SetActive(false);
			return;
		}
		m_emptyButton.gameObject.SetActive(false);
		m_purchaseButton.gameObject.SetActive(true);
		m_priceTxt.text = ManagerBase<ShopManager>.Instance.FindItem("com.evmevan.lightaway.lumicrownlantern").FormattedPrice;
	}
}
