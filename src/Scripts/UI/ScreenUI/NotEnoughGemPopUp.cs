/*
 * Offers two gem packs when the player lacks gems. SetData must run before Open so GetGemOffer
 * receives the needed amount. Open labels the first item "just enough" and the second "best
 * value". Both the purchase callback and the close button ask StageManagerUI to close the pop-up.
 */
using UnityEngine;

public class NotEnoughGemPopUp : PopUpBase {

	public GemShopItemUI m_firstItemUI;
	public GemShopItemUI m_secondItemUI;

	int m_neededGem;

	public override void Init()
	{
		gameObject.SetActive (false);
	}

	public override void Open ()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive (true);

		// Only items[0] and items[1] are read, so an offer with fewer than two entries throws
		// IndexOutOfRangeException.
		GemShopItem[] items = ManagerBase<ShopManager>.Instance.GetGemOffer (m_neededGem);

		m_firstItemUI.Init (items [0], true, OnClickPurchase);
		m_secondItemUI.Init (items [1], true, OnClickPurchase);

		m_firstItemUI.SetCustomProductName (Language.Get ("ui_popup_notenoughgems_justenough", "Game"));
		m_secondItemUI.SetCustomProductName (Language.Get ("ui_popup_notenoughgems_bestvalue", "Game"));
	}

	public override void Focus ()
	{

	}

	public override bool Close ()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		gameObject.SetActive (false);
		return true;
    }

	public void SetData(int neededGem)
	{
		m_neededGem = neededGem;
	}

	public void OnClickPurchase()
	{
		Debug.Log ("CLOSE POP UP NOT ENOUGH!");
		ManagerBase<StageManagerUI>.Instance.ClosePopUp ();
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp ();
	}
}
