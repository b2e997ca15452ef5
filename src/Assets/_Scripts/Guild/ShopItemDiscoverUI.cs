/*
 * Popup that reveals a shop item with a timed animation. SetUpShopItem must be called before Open,
 * because Open reads the stored item to set the sprite and name before starting
 * DiscoverAnimRoutine. Closing, through the button or through Close, is refused until the routine
 * sets _canClose at its end.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ShopItemDiscoverUI : PopUpBase 
{
	public tk2dSlicedSprite m_overlay;
	public tk2dSprite m_itemSprite;
	public tk2dTextMesh m_itemName;
	public Transform m_frontGlow;
	public Transform m_backGlow;
	public tk2dSprite m_glowSprite;

	ShopItem _storedItem;
	bool _canClose;
	System.Action _extraCallback;

	public override void Init()
	{
		m_itemSprite.transform.localScale = Vector3.zero;
		m_itemName.SetAlpha( 0f );
		m_overlay.SetAlpha( 0f );

		_canClose = false;

		gameObject.SetActive( false );
	}

	public override void Open()
	{
		RefreshDiscoverData();
		gameObject.SetActive( true );

		StartCoroutine( DiscoverAnimRoutine() );
	}

	public override void Focus()
	{
	}

	/// <summary>
	/// Returns false while the reveal is still playing, so the caller keeps the popup open.
	/// </summary>
	public override bool Close()
	{
		if( _canClose == false )
		{
			return false;
		}

		ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_CLOSE );

		gameObject.SetActive( false );

		return true;
	}

	public void SetUpShopItem( ShopItem item, System.Action callback )
	{
		_storedItem = item;
		_extraCallback = callback;
	}


	//BUTTON
	public void OnClickClose()
	{
		if( _canClose == false )
		{
			return;
		}

		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	void RefreshDiscoverData()
	{
		m_itemSprite.SetSprite( _storedItem.spriteCollectionData, _storedItem.spriteName );
		m_itemName.text = _storedItem.Name;
	}

	/// <summary>
	/// Timeline from the start: the overlay fades to 0.85 alpha over 0.2 s, the item pops in from
	/// 0.2 s to 0.5 s, the name fades in and the callback fires at 0.5 s, and closing unlocks at
	/// 0.75 s.
	/// </summary>
	IEnumerator DiscoverAnimRoutine()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.PREMIUM_IAP_GET );

		_canClose = false;

		m_itemSprite.transform.localScale = Vector3.zero;
		m_itemName.SetAlpha( 0f );
		m_overlay.SetAlpha( 0f );
		m_overlay.DoTweenFade( 0.85f, 0.2f );

		m_frontGlow.DOKill();
		m_backGlow.DOKill();
		m_glowSprite.DOKill();

		m_frontGlow.localRotation = Quaternion.Euler( Vector3.zero );
		m_backGlow.localRotation = Quaternion.Euler( Vector3.zero );

		m_glowSprite.SetAlpha( 1f );
		// The two glows turn in opposite directions at 90 degrees per 4 s. Each loop adds to the
		// last, so the spin is continuous, while the glow sprite fades from 1 to 0 and back every
		// 4 s.
		m_frontGlow.DOLocalRotate( Vector3.forward * 90f, 4f, RotateMode.LocalAxisAdd ).SetEase( Ease.Linear ).SetLoops( int.MaxValue, LoopType.Incremental ).SetRelative( true );
		m_backGlow.DOLocalRotate( Vector3.back * 90f, 4f, RotateMode.LocalAxisAdd ).SetEase( Ease.Linear ).SetLoops( int.MaxValue, LoopType.Incremental ).SetRelative( true );
		m_glowSprite.DoTweenFade( 0f, 4f ).SetLoops( int.MaxValue, LoopType.Yoyo ).SetEase( Ease.Linear );

		yield return new WaitForSeconds( 0.2f );

		m_itemSprite.transform.DOScale( Vector3.one, 0.3f ).SetEase( Ease.OutBack, 2f );

		yield return new WaitForSeconds( 0.3f );

		m_itemName.DoTweenFade( 1f, 0.3f );

		if( _extraCallback != null )
		{
			_extraCallback();
		}

		yield return new WaitForSeconds( 0.25f );

		_canClose = true;
	}
}
