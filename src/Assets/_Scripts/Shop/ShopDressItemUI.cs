/*
 * Shop card for one dress. Init wires the three buttons and fills the card from the dress, and
 * UpdateInfo re-checks ownership and material availability. The click handlers run crafting, the
 * not-enough-material popup or the upgrade detail view. Crafting takes two taps, tracked through
 * WaitingForConfirmation, whose setter also relabels the craft button. OnClickCraftInternal is
 * virtual so a subclass can change what a confirmed craft does.
 */
using Spine.Unity;
using UnityEngine;

public class ShopDressItemUI : MonoBehaviour 
{
	public tk2dTextMesh m_nameTxt;
	public tk2dTextMesh m_levelTxt;
	public IconText m_priceIconTxt;
	public CommonButton m_craftButton;
	public ButtonBase m_buyButton;
	public ButtonBase m_upgradeButton;
	public SkeletonAnimation m_bodySpine;
	public SkeletonAnimation m_headSpine;
	public MaterialCostItemUI[] m_materialCostItemUIList;
	public StatIcon[] m_statIconList;

	protected Dress m_dress;
	bool m_waitingForConfirmation;
	/// <summary>
	/// Setting this passes the negated value to the craft button's EnableButton and switches its
	/// label between the confirm and craft texts.
	/// </summary>
	protected bool WaitingForConfirmation
	{ 
		get { return m_waitingForConfirmation; } 

		set 
		{ 
			m_waitingForConfirmation = value;

			m_craftButton.EnableButton( !m_waitingForConfirmation );

			if( m_waitingForConfirmation == true )
			{
				m_craftButton.SetText( Language.Get( "ui_buttontext_confirm" ), 0 );
			}
			else
			{
				m_craftButton.SetText( Language.Get( "ui_text_craft" ), 0 );
			}
		}
	}

	public void Init( Dress dress )
	{
		m_craftButton.Init();
		m_buyButton.Init();
		m_upgradeButton.Init();

		m_dress = dress;

		PopulateInfo();
	}

	/// <summary>
	/// Reads ownership from the dress's own m_owned flag, whereas UpdateInfo asks AvatarManager.
	/// </summary>
	void PopulateInfo()
	{
		m_nameTxt.text = m_dress.m_dressData.Name;

		DressData dressData = m_dress.m_dressData;

		bool owned = m_dress.m_owned;
		m_upgradeButton.gameObject.SetActive( owned );
		m_craftButton.gameObject.SetActive( !owned );
		m_priceIconTxt.gameObject.SetActive( !owned );
		m_priceIconTxt.SetText( GuildSettings.Instance.m_craftCost.ToString() );

		// Stat icons are paired with stats by index, so m_statList needs at least as many entries
		// as m_statIconList.
		for( int i = 0; i < m_statIconList.Length; i++ )
		{
			m_statIconList[i].Init( dressData.m_statList[i] );
		}

		SkeletonAnimation dressAnim = null;
		// The skin goes on whichever of the head or body skeleton matches the dress type, and the
		// other skeleton is hidden.
		if( dressData.m_dressType == DressData.DRESS_TYPE.Head )
		{
			dressAnim = m_headSpine;
			m_headSpine.gameObject.SetActive( true );
			m_bodySpine.gameObject.SetActive( false );
		}
		else if( dressData.m_dressType == DressData.DRESS_TYPE.Body )
		{
			dressAnim = m_bodySpine;
			m_headSpine.gameObject.SetActive( false );
			m_bodySpine.gameObject.SetActive( true );
		}

		dressAnim.Skeleton.SetSkin( dressData.SkinName );
		dressAnim.Skeleton.SetSlotsToSetupPose();

		MaterialCost[] materialCostList = m_dress.m_dressData.m_materialCostList;
		m_levelTxt.gameObject.SetActive( owned );
		// Owned dresses list upgrade costs and unowned ones list craft costs. Slots beyond the
		// cost list are hidden: with 3 slots and 2 costs, slot 2 is turned off.
		if( owned == true )
		{
			m_levelTxt.text = string.Format( Language.Get( "ui_textformat_level" ), m_dress.m_level );

			for( int i = 0; i < m_materialCostItemUIList.Length; i++ )
			{
				if( i < materialCostList.Length )
				{
					m_materialCostItemUIList[i].Init( materialCostList[i].m_materialData, (int)materialCostList[i].m_upgradeCost );
				}
				else
				{
					m_materialCostItemUIList[i].gameObject.SetActive( false );
				}
			}
		}
		else
		{
			for( int i = 0; i < m_materialCostItemUIList.Length; i++ )
			{
				if( i < materialCostList.Length )
				{
					m_materialCostItemUIList[i].Init( materialCostList[i].m_materialData, (int)materialCostList[i].m_craftCost );
				}
				else
				{
					m_materialCostItemUIList[i].gameObject.SetActive( false );
				}
			}
		}
	}

	public virtual void UpdateInfo()
	{
		// Clears any pending craft confirmation, so a refresh returns the button to its craft
		// label.
		WaitingForConfirmation = false;

		DressData dressData = m_dress.m_dressData;
		bool owned = ManagerBase<AvatarManager>.Instance.IsOwnedDress( dressData.m_id, dressData.m_dressType );

		if( owned == true )
		{
			m_upgradeButton.gameObject.SetActive( owned );
			m_craftButton.gameObject.SetActive( !owned );
			m_buyButton.gameObject.SetActive( !owned );
			m_priceIconTxt.gameObject.SetActive( !owned );
		}
		else
		{
			m_upgradeButton.gameObject.SetActive( owned );

			// When the dress is not owned, the craft button shows if the materials suffice;
			// otherwise the buy button shows, and it only opens the not-enough-material popup.
			bool purchaseable = ManagerBase<GuildManager>.Instance.CheckPurchaseable( m_dress.m_dressData, GuildManager.MATERIAL_CONSUME_TYPE.Craft );
			m_craftButton.gameObject.SetActive( purchaseable );
			m_buyButton.gameObject.SetActive( !purchaseable );
		}

		MaterialCost[] materialCostList = m_dress.m_dressData.m_materialCostList;
		if( owned == true )
		{
			m_levelTxt.text = string.Format( Language.Get( "ui_textformat_level" ), m_dress.m_level );

			for( int i = 0; i < m_materialCostItemUIList.Length; i++ )
			{
				if( i < materialCostList.Length )
				{
					m_materialCostItemUIList[i].Init( materialCostList[i].m_materialData, (int)materialCostList[i].m_upgradeCost );
				}
				else
				{
					m_materialCostItemUIList[i].gameObject.SetActive( false );
				}
			}
		}
		else
		{
			for( int i = 0; i < m_materialCostItemUIList.Length; i++ )
			{
				if( i < materialCostList.Length )
				{
					m_materialCostItemUIList[i].Init( materialCostList[i].m_materialData, (int)materialCostList[i].m_craftCost );
				}
				else
				{
					m_materialCostItemUIList[i].gameObject.SetActive( false );
				}
			}
		}
	}

	protected virtual void OnClickCraftInternal()
	{
		// The first tap only arms the confirmation; the craft happens on the next tap.
		if( WaitingForConfirmation == false )
		{
			ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.BUY_X1 );

			WaitingForConfirmation = true;

			return;
		}

		int cost = (int)GuildSettings.Instance.m_craftCost;
		// If the materials fall short, nothing happens and the confirmation stays armed. If light
		// seeds fall short, a popup opens instead.
		if( ManagerBase<GuildManager>.Instance.CheckPurchaseable( m_dress.m_dressData, GuildManager.MATERIAL_CONSUME_TYPE.Craft ) == true )
		{
			if( (int)ManagerBase<GuildManager>.Instance.m_lightSeed < cost )
			{
				ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughLightSeedPopUp( StageManagerUI.POP_STYLE.Stack );
			}
			else
			{
				ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.PURCHASE_VENDORITEMS );

				m_craftButton.gameObject.SetActive( false );
				m_upgradeButton.gameObject.SetActive( true );

				// Light seeds are deducted here, and CraftDress is then passed the Craft consume
				// type.
				ManagerBase<GuildManager>.Instance.AddLightSeed( -cost, true );
				ManagerBase<GuildManager>.Instance.CraftDress( m_dress.m_dressData, GuildManager.MATERIAL_CONSUME_TYPE.Craft );

				ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI( m_dress.m_dressData.m_id, m_dress.m_dressData.m_dressType, AvatarRewardUI.DISPLAY_TYPE.Obtain, null, StageManagerUI.POP_STYLE.Stack );

                ManagerBase<GuildManager>.Instance.DecreaseUpdateTime( 50f );

                // The analytics item id joins the prefix and the dress id; for example, dress id 7
                // gives "CraftDress7".
                ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic( ResourceFlowType.Sink, ResourceCurrency.LightSeed, cost, "Guild", "CraftDress" + m_dress.m_dressData.m_id );

				// WaitingForConfirmation is not reset here; a later UpdateInfo call clears it.
				m_priceIconTxt.gameObject.SetActive( false );

				SaveSystem.SaveGame( true );		
			}
		}
	}

	public void OnClickCraft()
	{
		OnClickCraftInternal();
	}

	public void OnClickBuy()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.STORE_CANTBUY );

		ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughMaterialPopUp( m_dress.m_dressData, GuildManager.MATERIAL_CONSUME_TYPE.Craft, StageManagerUI.POP_STYLE.Stack );
	}

	/// <summary>
	/// Upgrades go through the avatar detail view shown in its Owned mode.
	/// </summary>
	public void OnClickUpgrade()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayAvatarDetailUI( m_dress, AvatarDetailUI.DISPLAY_TYPE.Owned, StageManagerUI.POP_STYLE.Stack );
	}
}
