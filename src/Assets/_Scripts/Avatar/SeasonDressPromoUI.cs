/*
 * Promo screen for the current season dress. Open shows it, points the avatar preview at
 * GuildManager's current season dress id, and fades the background from transparent to opaque over
 * 2 s with an OutSine ease. Both buttons ignore clicks until that fade completes; the shop button
 * then hides the promo and stacks the guild shop's dress page.
 */
using DG.Tweening;
using UnityEngine;

public class SeasonDressPromoUI : MonoBehaviour 
{
	public SpriteRenderer m_introBgSprite;
	public ButtonBase m_goToShopButton;
	public AvatarCustomController m_controller;

	SeasonDress m_seasonDress;
	bool m_canClickContinue = false;

	public void Init()
	{
		m_goToShopButton.Init();
	}

	public void Open()
	{
		gameObject.SetActive( true );

		m_controller.m_dressId = ManagerBase<GuildManager>.Instance.m_currentSeasonDress.m_dressId;
		m_controller.Init();

		Color c = m_introBgSprite.color;
		c.a = 0f;
		m_introBgSprite.color = c;

		DOTween.ToAlpha( () => m_introBgSprite.color, x => m_introBgSprite.color = x, 1f, 2f ).SetEase( Ease.OutSine )
			.OnComplete( delegate()
				{
					m_canClickContinue = true;
				}
			);
	}

	public void OnClickToShop()
	{
		if( !m_canClickContinue )
		{
			return;
		}

		gameObject.SetActive( false );

		ManagerBase<StageManagerUI>.Instance.DisplayGuildShopPopUp( GuildShopPopUp.PAGE.Dress, StageManagerUI.POP_STYLE.Stack );
	}

	public void OnClickClose()
	{
		if( !m_canClickContinue )
		{
			return;
		}

		gameObject.SetActive( false );
	}
}
