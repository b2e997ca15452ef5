/*
 * Shows the tapper fairy perk's charge progress and lets the player buy its activation with gems.
 * Init caches the perk and fills the name and description once. Open subscribes to the ability
 * manager's charge-gain event and the player manager's gem event, and Close unsubscribes, so the
 * two must be called in pairs to avoid duplicate or stale handlers. A purchase either opens a
 * not-enough-gems popup or spends the price, activates the fairy and closes this popup.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class TapperFairyUIPopUp : PopUpBase
{
	public tk2dClippedSprite m_dimClippedSprite;
	public tk2dClippedSprite m_highlightClippedSprite;
	
	public ShopButton m_purchaseButton;

	public tk2dTextMesh m_abilityNameTxt;
	public tk2dTextMesh m_abilityDescTxt;

	public tk2dTextMesh m_chargeCollectedTxt;

	public IconText m_playerGemTxt;

	/// <summary>
	/// Cached in Init; every later method reads charge, price and text from it, so Init must run
	/// before Open.
	/// </summary>
	private PerkItemChargeable m_perkItem;
	/// <summary>
	/// Set while the gem punch tween runs, so repeated gem events don't stack punches.
	/// </summary>
	private bool m_isGemObtainTxtAnimating;

	public override void Init()
	{
		m_perkItem = ManagerBase<AbilityManager>.Instance.m_tapperFairyPerk;
		m_purchaseButton.Init();
		m_abilityNameTxt.text = m_perkItem.m_powerUp.m_powerUpSettings.Name;
		m_abilityDescTxt.text = m_perkItem.m_powerUp.GetFormattedShortDescription();

		gameObject.SetActive(false);
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		ManagerBase<AbilityManager>.Instance.m_onPerkChargeGain += OnUpdateChargeGain;
		ManagerBase<PlayerManager>.Instance.m_gemObtained += OnUpdateGemUsed;
		
		gameObject.SetActive(true);
		UpdateProgress();
		UpdatePlayerGemAvailable(false);
	}

	public override void Focus()
	{   
		UpdateProgress();
		UpdatePlayerGemAvailable(false);
	}

	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		
		ManagerBase<AbilityManager>.Instance.m_onPerkChargeGain -= OnUpdateChargeGain;
		ManagerBase<PlayerManager>.Instance.m_gemObtained -= OnUpdateGemUsed;

		gameObject.SetActive(false);
		
		return true;
	}


	public void OnCloseClick()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickPurchase()
	{
		// Gems are cast to int before comparing, and a price equal to the balance is allowed
		// through.
		if(m_perkItem.Price > (int)ManagerBase<PlayerManager>.Instance.m_gem)
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
			SpawnNotEnoughPopUps();
		}
		else
		{
			ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.Diamond, m_perkItem.Price, "TapperFairy", "TapperFairyActivate");
			ManagerBase<AnalyticsManager>.Instance.AcivateTapperFairy(m_perkItem.Price);

			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
			// Gems are deducted by adding the negated price.
			ManagerBase<PlayerManager>.Instance.AddGems(-m_perkItem.Price);
			ManagerBase<AbilityManager>.Instance.ActivateTapperFairy();
			OnCloseClick();
		}
	}

	private void SpawnNotEnoughPopUps()
	{
		// Only reached when the price exceeds the gems, so diff is the positive shortfall, e.g.
		// price 50 with 30 gems gives 20.
		int diff = m_perkItem.Price - (int)ManagerBase<PlayerManager>.Instance.m_gem;

		ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diff, StageManagerUI.POP_STYLE.Stack);
	}	
	
	public void UpdateProgress()
	{
		//100/100 is not actually this bar
		//like cant see progress when reached max
		//cuz the bar finishes it's ass

		//So to stop the difference in milliseconds
		//we will get one more... phew

		float max = m_perkItem.m_maxCharge * 1.2f;

		//all hidden is 0 all reveal is 1
		float clipAmount = 1 - ((float)m_perkItem.m_currCharge / max);

		// With max charge 10 the bar scale is 12. At charge 6, clip is 1 - 6/12 = 0.5, minus 0.1
		// gives 0.4, so the dim sprite shows 0.4 and the highlight 0.6. At zero charge the
		// subtraction is skipped, leaving the dim sprite full. At full charge the highlight
		// reaches about 0.93, not 1.
		if(m_perkItem.m_currCharge > 0)
		{
			clipAmount -= 0.1f;
			// Clamped so the rect height never goes negative.
			if(clipAmount < 0) clipAmount = 0;
		}

		m_dimClippedSprite.ClipRect = new Rect(0, 0, 1, clipAmount);
		m_highlightClippedSprite.ClipRect = new Rect(0, 0, 1, 1 - clipAmount);
		
		string leftPart = m_perkItem.m_currCharge + "/" + m_perkItem.m_maxCharge;

		m_chargeCollectedTxt.text = leftPart;


		m_purchaseButton.SetText(m_perkItem.Price.ToString());
	}

	private void OnUpdateGemUsed()
	{
		UpdatePlayerGemAvailable(true);
	}

	private void OnUpdateChargeGain(PerkItemChargeable perkItem)
	{
		// The event fires for any chargeable perk, so only this popup's perk triggers a refresh.
		if(m_perkItem == perkItem)
		{
			UpdateProgress();
		}
	}

	
	private void UpdatePlayerGemAvailable(bool animate = false)
	{
		
		// A punch starts only when asked and none is running, and the flag is cleared in
		// OnComplete.
		if(animate && !m_isGemObtainTxtAnimating)
		{
			m_playerGemTxt.transform.DOPunchScale(new Vector3(1.2f,1.2f,1f), 0.3f, 0, 1).OnComplete(
				() => m_isGemObtainTxtAnimating = false);
			m_isGemObtainTxtAnimating = true;
		}

		// The label is set from m_displayGem, not m_gem, whether or not it animates.
		m_playerGemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
	}
}
