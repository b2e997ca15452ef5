/*
 * Popup for a single event dress, with SetViewType called first because Open and Focus read the
 * dress it stores. Init destroys the popup when the event is inactive and otherwise caches the
 * event mission that holds the cam-point balance. Open and Focus both refresh the gem count, the
 * cam points and the dress details. They shrink the background and hide the buttons when the dress
 * is owned. Open also subscribes to gem-obtained notifications, and Close removes that
 * subscription, so each Open should be paired with a Close. Buying either spends cam points alone
 * or spends gems plus a reduced point cost.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class InstaDressDetailUI : PopUpBase
{
	[Header("Top Panel")]
	public IconText m_camPointTxt;
	public IconText m_playerGemTxt;
	
	[Header("General")]
	public tk2dSlicedSprite m_bgSlicedSprite;

	[Header("Main Panel")]
	public tk2dTextMesh m_dressNameTxt;
	public IconText m_favCountTxt;
	public SkeletonAnimation m_dressSpineAnim;
	public SkeletonAnimation m_headDressSpineAnim;
	public GameObject m_ownedTxt;
	public tk2dTextMesh m_dressDesc;
	public tk2dSprite m_statIconSprite;
	public tk2dTextMesh m_statNameTxt;
	public IconText m_statIconTxt;

	[Header("ButtonPanel")]
	public GameObject m_buttonGroup;
	public ShopButton m_redeemButton;
	public ShopButton m_bigRedeemButton;
	public ShopButton m_buyNowButton;
	public IconText m_buyNowGemIconTxt;

	private Dress m_dress;
	private InstaDressData m_instaDressData;
	private EvtInstaDress m_mission;

	/// <summary>
	/// Guards the gem-text punch so overlapping gem notifications do not restart it mid-animation.
	/// </summary>
	private bool m_isGemObtainTxtAnimating = false;

    public override void Init()
    {
		// An inactive event removes the popup entirely, so later calls would act on a destroyed
		// object.
		if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("INSTA_DRESS_2020"))
		{
			Destroy(gameObject);
			return;
		}

		m_buyNowButton.Init();
		m_redeemButton.Init();
		m_bigRedeemButton.Init();
		EventMission mission = null;
		ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtInstaDress, out mission);
		if (mission != null)
		{
			m_mission = (EvtInstaDress)mission;
		}

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		gameObject.SetActive(true);

		UpdatePlayerGemAvailable(false);
		UpdateCamPointsAvailable();
		UpdateMainContent();

		if (m_dress.m_owned)
		{
			// The owned dress needs no button row, hence the shorter 558 height instead of 670.
			m_bgSlicedSprite.SetDimensionY(558.0f);
			m_buttonGroup.SetActive(false);
		}
		else
		{
			m_bgSlicedSprite.SetDimensionY(670.0f);
			UpdateButtonContent();
		}

		ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;
	}

    /// <summary>
    /// Repeats the Open refresh without the sound or the event subscription, so returning to this
    /// popup does not subscribe twice.
    /// </summary>
    public override void Focus()
    {
		UpdatePlayerGemAvailable(false);
		UpdateCamPointsAvailable();
		UpdateMainContent();

		if (m_dress.m_owned)
		{
			m_bgSlicedSprite.SetDimensionY(558.0f);
			m_buttonGroup.SetActive(false);
		}
		else
		{
			m_bgSlicedSprite.SetDimensionY(670.0f);
			UpdateButtonContent();
		}
	}

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

		gameObject.SetActive(false);

		ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;
		return true;
    }

    public void SetViewType(InstaDressData instaDressData, DressData dressData)
    {
		m_dress = ManagerBase<AvatarManager>.Instance.GetDress(dressData.m_id, dressData.m_dressType);
		m_instaDressData = instaDressData;
	}

	void UpdateGemUsed()
	{
		UpdatePlayerGemAvailable(true);
	}

	/// <summary>
	/// The text always updates, but the punch plays only for gem-obtained calls and only when no
	/// punch is running. It shows m_displayGem, while buying checks m_gem.
	/// </summary>
	void UpdatePlayerGemAvailable(bool animate = false)
    {
		if (animate && !m_isGemObtainTxtAnimating)
		{
			m_playerGemTxt.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1f), 0.3f, 0, 1f).OnComplete(() =>
			{
				m_isGemObtainTxtAnimating = false;
			});
			m_isGemObtainTxtAnimating = true;
		}
		m_playerGemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
	}

	void UpdateCamPointsAvailable()
	{
		m_camPointTxt.SetText(m_mission.m_tokenPoints.ToString());
	}

	void UpdateButtonContent()
    {
		m_buttonGroup.SetActive(true);

		// With enough points only the big redeem button shows, and otherwise redeem and buy-now
		// show side by side.
		if (m_mission.m_tokenPoints >= m_instaDressData.GetCost(m_dress.m_dressData.m_dressType))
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
		int dressCost = m_instaDressData.GetCost(m_dress.m_dressData.m_dressType);

		int diamondCost = m_mission.GetBuyNowDiamondCost(m_instaDressData.GetCost(m_dress.m_dressData.m_dressType));

		// Each two gems replace one point, so for a cost of 100 and 60 gems 100 - 30 = 70 points
		// are shown. An odd gem count rounds down (61 still removes 30), and 250 gems would give
		// -25, clamped to 0.
		dressCost = dressCost - (diamondCost/2);
		if (dressCost < 0)
        {
			dressCost = 0;
        }
		m_buyNowButton.SetText(dressCost.ToString(), true);
		m_buyNowGemIconTxt.SetText(diamondCost.ToString());
	}

	void UpdateBigRedeemButton()
    {
		int cost = m_instaDressData.GetCost(m_dress.m_dressData.m_dressType);

		m_bigRedeemButton.SetText(cost.ToString(), true);
		m_bigRedeemButton.EnableButton(true);
	}

	void UpdateRedeemButton()
    {
		int cost = m_instaDressData.GetCost(m_dress.m_dressData.m_dressType);

		m_redeemButton.SetText(cost.ToString(), true);
		// In the two-button layout the points are below cost, so this leaves redeem disabled.
		m_redeemButton.EnableButton(m_mission.m_tokenPoints >= cost);
	}

	void UpdateMainContent()
    {
		m_dressNameTxt.text = m_dress.m_dressData.Name;

		SkeletonAnimation selectedInstance = null;
		// Only Body and Head choose a spine preview, showing one and hiding the other.
		if (m_dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Body)
		{
			selectedInstance = m_dressSpineAnim;
			m_dressSpineAnim.gameObject.SetActive(true);
			m_headDressSpineAnim.gameObject.SetActive(false);
		}
		else if (m_dress.m_dressData.m_dressType == DressData.DRESS_TYPE.Head)
		{
			selectedInstance = m_headDressSpineAnim;
			m_dressSpineAnim.gameObject.SetActive(false);
			m_headDressSpineAnim.gameObject.SetActive(true);
		}

		ManagerBase<AvatarManager>.Instance.SetSkin(selectedInstance, m_dress.m_dressData, true);

		m_ownedTxt.SetActive(m_dress.m_owned);
		m_dressDesc.text = m_dress.m_dressData.Description;
		// Requires at least one entry in the stat list, and only the first stat is shown.
		m_statIconSprite.SetSprite(Stat.GetIconType(m_dress.m_dressData.m_statList[0].type));
		string iconTxt = string.Format("{0} {1}", m_dress.GetBaseStat1AmountFormat, Stat.GetShortDescriptionFormat(m_dress.m_dressData.m_statList[0].type));
		m_statIconTxt.SetText(iconTxt);
	}

    public void OnClickClose()
    {
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

	public void OnClickRedeem()
    {
		int cost = m_instaDressData.GetCost(m_dress.m_dressData.m_dressType);

		// The cost is rechecked here because the balance can change after the buttons were drawn.
		if (m_mission.m_tokenPoints >= cost)
		{
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
			m_mission.BuyDress(m_dress.m_dressData, cost, false);

			ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(m_dress.m_dressData.m_id, m_dress.m_dressData.m_dressType, AvatarRewardUI.DISPLAY_TYPE.Obtain);
		}
		else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
		}
    }

	public void OnClickBuyNow()
    {
		int costMinusGem = m_instaDressData.GetCost(m_dress.m_dressData.m_dressType);
		int diamondCost = m_mission.GetBuyNowDiamondCost(m_instaDressData.GetCost(m_dress.m_dressData.m_dressType));
		costMinusGem = costMinusGem - (diamondCost / 2);
		if (costMinusGem < 0)
		{
			costMinusGem = 0;
		}

		// Affordability is judged on gems alone, and the mission receives the same reduced point
		// cost the button showed.
		if (ManagerBase<PlayerManager>.Instance.m_gem >= diamondCost)
		{
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
            ManagerBase<PlayerManager>.Instance.AddGems(-diamondCost);
			m_mission.BuyDress(m_dress.m_dressData, costMinusGem, true);

			ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(m_dress.m_dressData.m_id, m_dress.m_dressData.m_dressType, AvatarRewardUI.DISPLAY_TYPE.Obtain);
		}
		else
		{
			int GemToDisplay = 0;
			// Shows the shortfall, so holding 45 gems against a cost of 60 displays 15.
			GemToDisplay = diamondCost - ManagerBase<PlayerManager>.Instance.m_gem;
			ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(GemToDisplay, StageManagerUI.POP_STYLE.SwitchKeep);
		}
	}
}
