/*
 * Shows one event dress in a pop-up: the player's gem and feather totals, a preview, the
 * description and first stat, and buttons to redeem it with feathers or to buy it with gems plus
 * fewer feathers. SetDressViewType must run before Open or Focus, since both read the dress it
 * stores, and Init fetches the event mission that every feather figure is read from. Open
 * subscribes to the player manager's gem-obtained event and Close unsubscribes, so the gem text
 * punches whenever that event fires while the pop-up is open. A dress the player owns gets a
 * shorter background and no buttons.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class RioCarnivalDetailUI : PopUpBase 
{
	#region Properties
	[Header("Top Panel")]
	public IconText			m_featherTxt;
	public IconText			m_playerGemTxt;

	[Header("General")]
	public tk2dTextMesh		m_titleNameTxt;

	public tk2dSlicedSprite m_bgSlicedSprite;
	public tk2dSlicedSprite m_bgGradientSlicedSprite;
	public tk2dSlicedSprite m_borderSlicedSprite;

	[Header("Dress Group")]
	public IconText			m_favCountTxt;
	public SkeletonAnimation 	m_dressSpineAnim;
	public SkeletonAnimation 	m_headDressSpineAnim;

	public GameObject		m_ownedTxt;
	public tk2dTextMesh		m_dressDesc;

	public tk2dSprite		m_statIconSprite;
	public tk2dTextMesh		m_statNameTxt;
	public IconText			m_statIconTxt;

	public GameObject		m_buttonGroup;
	public ShopButton		m_redeemButton;
	public ShopButton		m_bigRedeemButton;
	public ShopButton		m_buyNowButton;
	public IconText			m_buyNowGemIconTxt;
	#endregion

	#region Internal Variables
	private Dress				m_dress 				= null;
	private RioCarnivalDressData	m_rioCarnivalDressData 		= null;
	private EvtRioCarnival		m_eventMission			= null;

	private bool				m_isGemObtainTxtAnimating= false;
	#endregion
	
	#region Init Functions
	/// <summary>
	/// Setting this resizes the background, gradient and border together, so the three sliced
	/// sprites keep the same height.
	/// </summary>
	public float BgSpritesYDimension
	{
		get
		{
			return m_bgSlicedSprite.dimensions.y;
		}
		set
		{
			float dimY = value;
			m_bgSlicedSprite.SetDimensionY(dimY);
			m_bgGradientSlicedSprite.SetDimensionY(dimY);
			m_borderSlicedSprite.SetDimensionY(dimY);
		}
	}

	public override void Init()
	{
		// When the event is not active the pop-up destroys itself, and none of the setup below
		// runs.
		if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RIO_CARNIVAL_2019") == false)
		{
			Destroy(gameObject);
			return;
		}

		m_buyNowButton.Init();
		m_redeemButton.Init();
		m_bigRedeemButton.Init();
		
		EventMission eventMission = null;
		ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers, out eventMission);
		
		if (eventMission != null)
		{
			m_eventMission 	= eventMission as EvtRioCarnival;
		}

		gameObject.SetActive(false);
	}
	#endregion
	
	#region Open & Close
	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive(true);

		UpdatePlayerGemAvailable(false);
		UpdatePointsAvailable();

		UpdateMainContent();
		// 525 fits the layout without the button group; 636 leaves room for it.
		if (m_dress.m_owned)
		{
			BgSpritesYDimension = 525;
			m_buttonGroup.SetActive(false);
		}
		else
		{
			BgSpritesYDimension = 636;
			UpdateButtonContent();
		}

		ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;
	}

	public override void Focus()
	{
		UpdatePlayerGemAvailable(false);
		UpdatePointsAvailable();

		UpdateMainContent();
		if (m_dress.m_owned)
		{
			BgSpritesYDimension = 525;
			m_buttonGroup.SetActive(false);
		}
		else
		{
			BgSpritesYDimension = 636;
			UpdateButtonContent();
		}
	}

	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		gameObject.SetActive(false);

		// Removes the handler added in Open, so a closed pop-up no longer reacts to gem changes.
		ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;
		return true; 
	}
	#endregion

	#region ViewType
	public void SetDressViewType(RioCarnivalDressData rioCarnivalDressData, DressData dressData)
	{
		// The player's own Dress instance is looked up so its m_owned flag reflects current
		// ownership; the event data supplies the feather cost.
		m_dress = ManagerBase<AvatarManager>.Instance.GetDress(dressData.m_id, dressData.m_dressType);
		m_rioCarnivalDressData = rioCarnivalDressData;
	}
	#endregion

	//---------------------------------------- Update Content --------------------------------//
	#region Update Content
	// Gem 
	void UpdateGemUsed()
	{
		UpdatePlayerGemAvailable(true);
	}

	void UpdatePlayerGemAvailable(bool animate=false)
	{
		// The flag blocks a new punch while one is running, but the gem text below is refreshed on
		// every call either way.
		if (animate && m_isGemObtainTxtAnimating == false)
		{
			Vector3 targetShakeSize = new Vector3(1.2f, 1.2f, 1);
            m_playerGemTxt.transform.DOPunchScale(targetShakeSize, 0.3f, 0)
            .OnComplete(()=>
            {
            	m_isGemObtainTxtAnimating = false;
            });

            m_isGemObtainTxtAnimating = true;
		}

		m_playerGemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
	}

	// Points
	void UpdatePointsAvailable()
	{
		m_featherTxt.SetText(m_eventMission.m_featherPoints.ToString());
	}

	void UpdateButtonContent()
	{
		m_buttonGroup.SetActive(true);

		// With enough feathers only the big redeem button shows; otherwise the redeem button shows
		// disabled, since its enable check fails here, next to buy-now, which trades gems for part
		// of the feather cost.
		if (m_eventMission.m_featherPoints >= m_rioCarnivalDressData.GetCost(m_dress.m_dressData.m_dressType))
		{
			m_bigRedeemButton.gameObject.SetActive(true);
			m_redeemButton.gameObject.SetActive(false);
			m_buyNowButton.gameObject.SetActive(false);

			UpdateBigRedeemButton();
		}
		else
		{
			m_bigRedeemButton.gameObject.SetActive(false);
			m_redeemButton.gameObject.SetActive(true);
			m_buyNowButton.gameObject.SetActive(true);
			
			UpdateBuyNowButton();
			UpdateRedeemButton();
		}
	}

	void UpdateBuyNowButton()
	{
		int cost = m_rioCarnivalDressData.GetCost(m_dress.m_dressData.m_dressType);

		int buyNowGemCost = m_eventMission.GetBuyNowDiamondCost(m_rioCarnivalDressData.GetCost(m_dress.m_dressData.m_dressType));
		// Each gem of the buy-now price takes half a feather off the cost (integer division),
		// clamped at zero: a cost of 100 with a 41-gem price leaves 100 - 20 = 80 feathers.
		cost -= buyNowGemCost/2;
		if (cost < 0)
		{
			cost = 0;
		}
		
		m_buyNowButton.SetText(cost.ToString());
		m_buyNowGemIconTxt.SetText(buyNowGemCost.ToString());
	}

	void UpdateBigRedeemButton()
	{
		int cost = m_rioCarnivalDressData.GetCost(m_dress.m_dressData.m_dressType);
		m_bigRedeemButton.SetText(cost.ToString());
		m_bigRedeemButton.EnableButton(true);
	}

	void UpdateRedeemButton()
	{
		int cost = m_rioCarnivalDressData.GetCost(m_dress.m_dressData.m_dressType);
		m_redeemButton.SetText(cost.ToString());
		m_redeemButton.EnableButton(m_eventMission.m_featherPoints >= cost);
	}

	void UpdateMainContent()
	{
		// Name
		m_titleNameTxt.text = m_dress.m_dressData.Name;

		// Counts
		m_favCountTxt.SetText(string.Format(Language.Get("ui_textformat_totalowned"), m_eventMission.GetFavCount(m_dress)));

		// Spine Skin
		SkeletonAnimation skeletonAnimation = null;
		// Only the skeleton that matches the dress type, body or head, is shown, and that one
		// receives the skin.
		if (m_dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Body)
		{
		    skeletonAnimation			= m_dressSpineAnim;
			m_dressSpineAnim.gameObject.SetActive(true);
			m_headDressSpineAnim.gameObject.SetActive(false);
		}
		else if (m_dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Head)
		{
		    skeletonAnimation			= m_headDressSpineAnim;
			m_dressSpineAnim.gameObject.SetActive(false);
			m_headDressSpineAnim.gameObject.SetActive(true);
		}

		ManagerBase<AvatarManager>.Instance.SetSkin(skeletonAnimation, m_dress.m_dressData);

		m_ownedTxt.SetActive(m_dress.m_owned);

		// Desc
		m_dressDesc.text = m_dress.m_dressData.Description;

		// Stat
		m_statIconSprite.SetSprite(Stat.GetIconType(m_dress.m_dressData.m_statList[0].type));
		string statDescripFormat = string.Format("{0} {1}", m_dress.GetBaseStat1AmountFormat, Stat.GetShortDescriptionFormat(m_dress.m_dressData.m_statList[0].type));
		m_statIconTxt.SetText(statDescripFormat);
	}
	#endregion

	#region Button Functions
	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickRedeem()
	{
		int cost = m_rioCarnivalDressData.GetCost(m_dress.m_dressData.m_dressType);
		// Feathers are checked again on click; without enough, only the cannot-buy sound plays and
		// nothing is spent.
		if (m_eventMission.m_featherPoints >= cost)
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);

			m_eventMission.BuyDress(m_dress.m_dressData, cost, false);
			ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(m_dress.m_dressData.m_id,
																		m_dress.m_dressData.m_dressType,
																		AvatarRewardUI.DISPLAY_TYPE.Obtain,
																		null,
																		StageManagerUI.POP_STYLE.Switch);
		}
		else
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
		}
	}

	public void OnClickBuyNow()
	{
		int cost = m_rioCarnivalDressData.GetCost(m_dress.m_dressData.m_dressType);

		int buyNowGemCost = m_eventMission.GetBuyNowDiamondCost(m_rioCarnivalDressData.GetCost(m_dress.m_dressData.m_dressType));
		// This is the same discount as in UpdateBuyNowButton, so the feathers charged match the
		// number on the button.
		cost -= buyNowGemCost/2;
		if (cost < 0)
		{
			cost = 0;
		}

		if (ManagerBase<PlayerManager>.Instance.m_gem >= buyNowGemCost)
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);

			// Gems are deducted here, and the reduced feather cost goes to BuyDress with its flag
			// set to true.
			ManagerBase<PlayerManager>.Instance.AddGems(-buyNowGemCost);
			m_eventMission.BuyDress(m_dress.m_dressData, cost, true);
			ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(m_dress.m_dressData.m_id,
																		m_dress.m_dressData.m_dressType,
																		AvatarRewardUI.DISPLAY_TYPE.Obtain,
																		null,
																		StageManagerUI.POP_STYLE.Switch);
		}
		else
		{
			int gemLeft  = 0;
			// The shortfall is passed on: a 40-gem price with 25 gems in hand shows 15 missing.
			gemLeft = buyNowGemCost - ManagerBase<PlayerManager>.Instance.m_gem;

			ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(gemLeft, StageManagerUI.POP_STYLE.SwitchKeep);
		}
		
	}

	#endregion
}
