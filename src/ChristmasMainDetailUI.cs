/*
 * Detail pop-up for one event dress, offering to claim it or buy it with gems. SetDressViewType
 * must run before Open, because Open's refresh reads the chosen dress for its name, spine preview,
 * description and first stat. The refresh then picks a state: an owned dress shows Purchased, and
 * otherwise the mission's CanClaimEventDress picks Claimable over Purchaseable. SetState then
 * toggles the buttons and progress text to match. Claim and buy both call the mission's
 * BuyEventDress and refresh in its callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class ChristmasMainDetailUI : PopUpBase 
{	
	//===================================================
	public enum STATE
	{
		Purchaseable,
		Claimable,
		Purchased,
	}

	//===================================================
	////============================ Private =============
	private Dress m_dress;
	private EvtChristmasCollectCookie m_eventMission;
	private bool m_buyNowConfirmation;

	//===================================================
	////=========== Public ========================
	[Header("Top Panel")]
	public IconText m_cookieTxt;

	[Header("General")]
	public tk2dTextMesh m_titleNameTxt;
	public SkeletonAnimation m_dressSpineAnim;
	public SkeletonAnimation m_headDressSpineAnim;
	public tk2dTextMesh m_dressDesc;
	public GameObject m_ownedTxt;

	public tk2dSprite m_statIconSprite;
	public tk2dTextMesh m_statNameTxt;
	public IconText m_statIconTxt;

	public IconText m_progressIconTxt;

	public GameObject m_purchasedGO;
	public ButtonBase m_claimButton;
	public ComboButton m_buyNowButton;

	//===================================================
	////=========== Properties ========================
	public bool BuyNowConfirmation
	{
		get { return m_buyNowConfirmation; }
		set
		{
			m_buyNowConfirmation = value;
			m_buyNowButton.EnableButton(m_buyNowConfirmation);
		}
	}

	//===================================================
	////=========== Public Method ========================
	public override void Init()
	{
		if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2019"))
		{
			Destroy(gameObject);
			return;
		}

		m_buyNowButton.Init();
		m_claimButton.Init();

		EventMission eventMission = null;
		// The returned bool is ignored and the null check below gates the cast; a failed lookup
		// leaves m_eventMission null.
		ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out eventMission);

		if(eventMission != null)
			m_eventMission = (EvtChristmasCollectCookie)eventMission;

		gameObject.SetActive(false);
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		gameObject.SetActive(true);
		UpdateMainContent();
	}

	/// <summary>
	/// Focus does no refresh; the content updates only on Open and in the purchase callbacks.
	/// </summary>
	public override void Focus()
	{
	}

	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

		gameObject.SetActive(false);
		return true;
	}

	public void SetDressViewType(DressData dressData)
	{
		m_dress = ManagerBase<AvatarManager>.Instance.GetDress(dressData.m_id, dressData.m_dressType);
	}

	//===================================================
	////=========== Private Method ========================
	private void UpdateMainContent()
	{
		m_cookieTxt.SetText(m_eventMission.m_cookiePoints.ToString());

		m_titleNameTxt.text = m_dress.m_dressData.Name;

		SkeletonAnimation anim = null;
		// Body dresses use the full-body skeleton and head dresses use the head skeleton, and the
		// other one is hidden so only one preview shows.
		switch(m_dress.m_dressData.m_dressType)
		{
			case DressData.DRESS_TYPE.Body:
			{
				anim = m_dressSpineAnim;
				m_dressSpineAnim.gameObject.SetActive(true);
				m_headDressSpineAnim.gameObject.SetActive(false);
			}
			break;

			case DressData.DRESS_TYPE.Head:
			{
				anim = m_headDressSpineAnim;
				m_dressSpineAnim.gameObject.SetActive(false);
				m_headDressSpineAnim.gameObject.SetActive(true);
			}
			break;
		}

		ManagerBase<AvatarManager>.Instance.SetSkin(anim, m_dress.m_dressData);

		m_dressDesc.text = m_dress.m_dressData.Description;

		// Only the first stat in the list is shown, so the dress data needs at least one entry.
		m_statIconSprite.SetSprite(Stat.GetIconType(m_dress.m_dressData.m_statList[0].type));
		string statString = string.Format("{0} {1}", m_dress.GetBaseStat1AmountFormat, Stat.GetShortDescriptionFormat(m_dress.m_dressData.m_statList[0].type));
		m_statIconTxt.SetText(statString);

		// Ownership is checked first, so once the dress is owned the refresh shows Purchased
		// whatever the claim flag says.
		if(m_dress.m_owned)
		{
			SetState(STATE.Purchased);
		}
		else
		{
			if(m_eventMission.CanClaimEventDress)
				SetState(STATE.Claimable);
			else
				SetState(STATE.Purchaseable);
		}
	}

	private void SetState(STATE state)
	{
		switch(state)
		{
			case STATE.Purchaseable:
			{
				BuyNowConfirmation = false;
				m_buyNowButton.gameObject.SetActive(true);

				// The combo button shows the current cookie points and the gem price side by side.
				m_buyNowButton.SetText1(m_eventMission.m_cookiePoints.ToString());
				m_buyNowButton.SetText2(m_eventMission.GetDressDiamondPrice.ToString());

				m_progressIconTxt.gameObject.SetActive(true);
				// Progress reads points over a fixed 150, e.g. 120 points show 120/150.
				m_progressIconTxt.SetText(string.Format("{0}/{1}", m_eventMission.m_cookiePoints, 150));

				m_claimButton.gameObject.SetActive(false);
				m_purchasedGO.SetActive(false);
				m_ownedTxt.SetActive(false);
			}
			break;

			case STATE.Claimable:
			{
				m_buyNowButton.gameObject.SetActive(false);
				m_claimButton.gameObject.SetActive(true);

				m_purchasedGO.SetActive(false);
				m_ownedTxt.SetActive(false);

				m_progressIconTxt.gameObject.SetActive(true);
				m_progressIconTxt.SetText(string.Format("{0}/{1}", m_eventMission.m_cookiePoints, 150));
			}
			break;

			case STATE.Purchased:
			{
				m_buyNowButton.gameObject.SetActive(false);
				m_claimButton.gameObject.SetActive(false);

				m_purchasedGO.SetActive(true);
				m_ownedTxt.SetActive(true);

				m_progressIconTxt.gameObject.SetActive(false);
			}
			break;
		}
	}

	//===================================================
	////=========== Events ========================
	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickClaim()
	{
		m_eventMission.BuyEventDress(m_dress.m_dressData.m_id, m_dress.m_dressData.m_dressType, false, () =>
		{
			UpdateMainContent();
		});
	}

	/// <summary>
	/// The first press only arms the purchase. The second checks gems: if they are short it shows
	/// the not-enough pop-up with the amount from GetGemNeeded, and otherwise it buys with the flag
	/// true, while OnClickClaim passes false.
	/// </summary>
	public void OnClickBuyNow()
	{
		if(!BuyNowConfirmation)
		{
			BuyNowConfirmation = true;
			return;
		}

		if(ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetDressDiamondPrice)
		{
			ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(ManagerBase<PlayerManager>.Instance.GetGemNeeded(m_eventMission.GetDressDiamondPrice), StageManagerUI.POP_STYLE.Stack);
		}
		else
		{
			m_eventMission.BuyEventDress(m_dress.m_dressData.m_id, m_dress.m_dressData.m_dressType, true, () =>
			{
				UpdateMainContent();
			});
		}
	}
}
