/*
 * Lets the player trade tokens from the cookie event mission for one guild material. Init caches
 * the event mission. SetMaterialData must run before Open, because Open and PopulateInfo read
 * m_matData. The chosen amount lives in m_upgradeQuantity, which the plus, minus and max handlers
 * move around. After each change they call UpdateBuyButton, which shows either the buy button with
 * the total price or the not-enough panel. OnClickBuy checks the balance again, adds the material
 * to GuildManager, records the purchase on the event mission, shows a discover pop-up and saves
 * the game.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

#pragma warning disable

public class ChristmasMaterialDetailPopUp : PopUpBase
{
	public tk2dSprite m_previousIcon;
	public tk2dTextMesh m_previousOwnedTxt;
	
	public tk2dTextMesh m_upgradeAmountTxt;
	public GameObject m_upgradePanel;
	public ButtonBase m_plusBtn;
	public ButtonBase m_minusBtn;
	public ButtonBase m_maxBtn;
	public ShopButton m_buyButton;

	public GameObject m_notEnoughMatGO;
	public tk2dTextMesh m_matLeftTxt;
	public IconText m_ownTokenTxt;
	
	private MaterialData m_matData;
	private EvtChristmasCollectCookie m_eventMission;

	/// <summary>
	/// Price of one unit, chosen by the material's rarity. A rarity outside the three cases, or a
	/// price below 1, gives 1. For example, a Rare price set to 0 becomes 1. Because the result is
	/// never below 1, the division in UpdateMaxUpgradeQuantity never divides by zero.
	/// </summary>
	public int TokenCost
	{
		get
		{
			int cost = 0;

			switch(m_matData.m_rarity)
			{
				case MaterialData.RARITY.Epic:   cost = m_eventMission.EpicMaterialTokenPrice; break;
				case MaterialData.RARITY.Rare:   cost = m_eventMission.RareMaterialTokenPrice; break;
				case MaterialData.RARITY.Normal: cost = m_eventMission.NormalMaterialTokenPrice; break;
			}
				
			if(cost < 1)cost = 1;

			return cost;
		}
	}

	/// <summary>
	/// Amount the player is about to buy. Open sets it back to 1, but Focus keeps it.
	/// </summary>
	private ObscuredInt m_upgradeQuantity;

	public override void Init ()
	{
		m_plusBtn.Init();
		m_minusBtn.Init();
		m_maxBtn.Init();
		m_buyButton.Init();

		EventMission eventMission = null;
		// The methods below read m_eventMission without a null check, so they need this lookup to
		// find the mission.
		if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out eventMission))
		{
			m_eventMission = eventMission as EvtChristmasCollectCookie;
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Must be called before Open, because every display and purchase path reads the material's id,
	/// rarity and sprite.
	/// </summary>
	public void SetMaterialData( MaterialData matData )
	{
		m_matData = matData;
	}

	public void QuantityInputFieldOnEndEdit()
	{
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive(true);
		
		m_upgradeQuantity = 1;
		PopulateInfo();
	}
	
	/// <summary>
	/// Redraws the panel without resetting the quantity, so the owned count and the stock left
	/// update when a stacked pop-up closes.
	/// </summary>
	public override void Focus()
	{
		PopulateInfo();
	}

	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		gameObject.SetActive(false);
		
		return true;
	}

	void UpdateLightSeed()
	{
		UpdateBuyButton();
	}

	private void PopulateInfo()
	{
		m_upgradePanel.SetActive(true);

		m_previousIcon.SetSprite(m_matData.m_spriteData.SpriteName);
		m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
		
		UpdateOwnedTxt();
		UpdatePriceTxt();
		UpdateBuyButton();
		UpdateStockLeft();

		m_ownTokenTxt.SetText(m_eventMission.m_tokenPoints.ToString());
	}

	private void UpdateBuyButton()
	{
		// Example: a unit cost of 5 and a quantity of 3 give 15. With 12 tokens the buy button is
		// hidden and the not-enough panel is shown.
		int totalCost = TokenCost * m_upgradeQuantity;
		bool enough = (int)m_eventMission.m_tokenPoints >= totalCost;

		m_buyButton.gameObject.SetActive(enough);
		m_notEnoughMatGO.SetActive(!enough);

		// The label and enabled state change only when the player can pay. When hidden, the button
		// keeps its last text.
		if(enough)
		{
			m_buyButton.EnableButton(enough);
			m_buyButton.SetText(totalCost.ToString());
		} 
	}

	private void UpdatePriceTxt()
	{
	}
	
	private void UpdateOwnedTxt()
	{
		GuildMaterial guildMaterial = ManagerBase<GuildManager>.Instance.GetMaterial(m_matData.m_id);

		m_previousOwnedTxt.text = string.Format("{0}: {1}", Language.Get("ui_text_owned", LangSection.Game), guildMaterial.m_quantity);
	}

	private void UpdateStockLeft()
	{
		string stockLeftText = string.Format( Language.Get("ui_textformat_left", LangSection.Game), m_eventMission.GetRemainingMaterialCount(m_matData.m_id) );
		m_matLeftTxt.SetText(stockLeftText);
	}
	
	public void OnClickPlus()
	{
	
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
		m_upgradeQuantity++;
	
		// Going past the remaining stock wraps back to 1. With 4 left and a quantity of 4, one
		// click gives 5, which is more than 4, so the quantity becomes 1.
		if(m_upgradeQuantity > m_eventMission.GetRemainingMaterialCount(m_matData.m_id))
		{
			m_upgradeQuantity = 1; 
		}

		m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
		UpdateBuyButton();
	}
	
	public void OnClickMinus()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
		m_upgradeQuantity--;
		
		// Going below 1 wraps up to the remaining stock. If no stock is left, the quantity becomes
		// 0.
		if(m_upgradeQuantity < 1)
		{
			m_upgradeQuantity = m_eventMission.GetRemainingMaterialCount(m_matData.m_id); 
		}

		m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
		UpdateBuyButton();
	}
	
	public void OnClickMax()
	{
	
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
		UpdateMaxUpgradeQuantity();
	}
	
	private void UpdateMaxUpgradeQuantity()
	{
		// The quantity is capped by both what the player can afford and what is in stock. Example:
		// 23 tokens at a cost of 5 give 4; with 3 in stock the result is 3. The Max call keeps it
		// at 1 or more, so with too few tokens the not-enough panel appears.
		m_upgradeQuantity = Mathf.Min((int)m_eventMission.m_tokenPoints / TokenCost, m_eventMission.GetRemainingMaterialCount(m_matData.m_id));
		m_upgradeQuantity = Mathf.Max(1, m_upgradeQuantity);

		m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
		UpdateBuyButton();
	}
	
	public void OnClickBuy()
	{
		// The balance is checked again here and does not rely on the button being visible.
		int totalCost = TokenCost * m_upgradeQuantity;
		bool enough = (int)m_eventMission.m_tokenPoints >= totalCost;

		if(enough)
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);
			ManagerBase<GuildManager>.Instance.AddMaterial( m_matData.m_id, m_upgradeQuantity );
			m_eventMission.PurchaseMaterial(m_matData.m_id, m_upgradeQuantity);

			// The discover pop-up takes an array, so the single purchase is wrapped in a
			// one-element array.
			GuildPurchasedMaterial[] purchaseMaterial = new GuildPurchasedMaterial[1];
			GuildPurchasedMaterial purchased = new GuildPurchasedMaterial();
			
			purchased.m_data   = m_matData;
			purchased.m_amount = m_upgradeQuantity;
			
			purchaseMaterial[0] = purchased;

			// Stock is read after PurchaseMaterial. At zero the pop-up closes. Otherwise the
			// quantity is lowered to what is still available.
			if( m_eventMission.GetRemainingMaterialCount(m_matData.m_id) <= 0 )
			{
				OnClickClose();
			}
			else if( m_upgradeQuantity > m_eventMission.GetRemainingMaterialCount(m_matData.m_id) )
			{
				m_upgradeQuantity = m_eventMission.GetRemainingMaterialCount(m_matData.m_id);
				m_upgradeAmountTxt.text = m_upgradeQuantity.ToString();
				UpdateBuyButton();
			}
			
			// totalCost was computed before the purchase, so the event logs the tokens actually
			// spent.
			ManagerBase<AnalyticsManager>.Instance.EventItemExchange(m_matData.AnalyticName, totalCost, "INSTA_DRESS_2020");

			ManagerBase<StageManagerUI>.Instance.DisplayGuildMaterialDiscoverPopUp(purchaseMaterial, StageManagerUI.POP_STYLE.Stack);
			// Saves after every successful exchange so the material and token changes persist
			// together.
			SaveSystem.SaveGame(true);
		}
	}
	
	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
}
