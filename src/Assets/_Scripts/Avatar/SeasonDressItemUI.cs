/*
 * Season-sale variant of the shop dress card. UpdateAsSaleId records which sale the card belongs
 * to, runs the base UpdateInfo refresh, then adds sale-specific decoration for sale id 1 or 2; any
 * other id gets only the base refresh. The decoration depends on whether AvatarManager reports the
 * dress as owned: owned cards hide the pulsing new icon and show the level text, while unowned
 * ones pulse the icon. The sale id also decides which avatar filter page is passed to CraftDress
 * when a craft is confirmed.
 */
using DG.Tweening;
using UnityEngine;

public class SeasonDressItemUI : ShopDressItemUI
{
	public GameObject m_newIconGO;
	public GameObject m_levelPromoPanelGO;

	/// <summary>
	/// Defaults to 1, so a craft confirmed before any UpdateAsSaleId call is treated as the first
	/// sale.
	/// </summary>
	int m_saleId = 1;

	public void UpdateAsSaleId( int saleId )
	{
		m_saleId = saleId;

		UpdateInfo();

		if( m_saleId == 1 )
		{
			UpdateAsNewArrival();
		}
		else if( m_saleId == 2 ) 
		{
			UpdateAsRotated();
		}
	}

	/// <summary>
	/// Unowned new arrivals also show the level promo panel in place of the level text.
	/// </summary>
	void UpdateAsNewArrival()
	{
		bool owned = ManagerBase<AvatarManager>.Instance.IsOwnedDress( m_dress.m_dressData.m_id, m_dress.m_dressData.m_dressType );
		if( owned == true )
		{
			m_newIconGO.transform.DOKill();
			m_newIconGO.SetActive( false );

			m_levelPromoPanelGO.SetActive( false );
			m_levelTxt.gameObject.SetActive( true );
		}
		else
		{
			m_newIconGO.SetActive( true );
			// Killing earlier tweens first keeps repeated refreshes from stacking punch tweens;
			// SetLoops(-1) repeats the 0.5 s punch until it is killed.
			m_newIconGO.transform.DOKill();
			m_newIconGO.transform.DOPunchScale( new Vector3( 0.1f, 0.1f ), 0.5f, 2, 1f ).SetLoops( -1 );

			m_levelPromoPanelGO.SetActive( true );
			m_levelTxt.gameObject.SetActive( false );
		}
	}

	public void UpdateAsRotated()
	{
		bool owned = ManagerBase<AvatarManager>.Instance.IsOwnedDress( m_dress.m_dressData.m_id, m_dress.m_dressData.m_dressType );
		if( owned == true )
		{
			m_newIconGO.transform.DOKill();
			m_newIconGO.SetActive( false );

			m_levelPromoPanelGO.SetActive( false );
			m_levelTxt.gameObject.SetActive( true );
		}
		else
		{
			m_newIconGO.SetActive( true );
			m_newIconGO.transform.DOKill();
			m_newIconGO.transform.DOPunchScale( new Vector3( 0.1f, 0.1f ), 0.5f, 2, 1f ).SetLoops( -1 );

			// Unlike the new-arrival case, an unowned rotated dress shows neither the promo panel
			// nor the level text.
			m_levelPromoPanelGO.SetActive( false );
			m_levelTxt.gameObject.SetActive( false );
		}

	}

	protected override void OnClickCraftInternal()
	{
		if( WaitingForConfirmation == false )
		{
			ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.BUY_X1 );

			WaitingForConfirmation = true;

			return;
		}

		int cost = (int)GuildSettings.Instance.m_craftCost;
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

				ManagerBase<GuildManager>.Instance.AddLightSeed( -cost, true );

				// Sale 1 crafts into the New filter page and every other sale into Default; the
				// reward popup then uses the Upgrade display type rather than the base class's
				// Obtain.
				if( m_saleId == 1 )
				{
					ManagerBase<GuildManager>.Instance.CraftDress( m_dress.m_dressData, GuildManager.MATERIAL_CONSUME_TYPE.Craft, (int)AvatarFilterUI.FILTER_PAGE.New );
				}
				else
				{
					ManagerBase<GuildManager>.Instance.CraftDress( m_dress.m_dressData, GuildManager.MATERIAL_CONSUME_TYPE.Craft, (int)AvatarFilterUI.FILTER_PAGE.Default );
				}

				ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI( m_dress.m_dressData.m_id, m_dress.m_dressData.m_dressType, AvatarRewardUI.DISPLAY_TYPE.Upgrade, null, StageManagerUI.POP_STYLE.Stack );

                ManagerBase<GuildManager>.Instance.DecreaseUpdateTime( 50f );

                ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic( ResourceFlowType.Sink, ResourceCurrency.LightSeed, cost, "Guild", "CraftDress" + m_dress.m_dressData.m_id );

				m_priceIconTxt.gameObject.SetActive( false );

				SaveSystem.SaveGame( true );		
			}
		}
	}
}
