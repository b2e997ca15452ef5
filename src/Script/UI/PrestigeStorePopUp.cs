/*
 * Pop-up offering two gem-shop items sized to a gem shortfall; SetData must store the needed count
 * before Open, because Open asks the shop for offers with it. Clicking either purchase or close
 * hides the pop-up, and a successful purchase refreshes the prestige overlay's gem display.
 */
using UnityEngine;

public class PrestigeStorePopUp : MonoBehaviour
{
	public GemShopItemUI m_firstItemUI;

	public GemShopItemUI m_secondItemUI;

	private int m_neededGem;

	public void Init()
	{
		base.gameObject.SetActive(false);
	}

	public void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		base.gameObject.SetActive(true);
		// Indexes 0 and 1 require the returned offer array to hold at least two items.
		GemShopItem[] gemOffer = ManagerBase<ShopManager>.Instance.GetGemOffer(m_neededGem);
		m_firstItemUI.InitWithSuccessCallback(gemOffer[0], OnClickPurchase, PurchaseSuccessCallback);
		m_secondItemUI.InitWithSuccessCallback(gemOffer[1], OnClickPurchase, PurchaseSuccessCallback);
	}

	public void Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		base.gameObject.SetActive(false);
	}

	public void SetData(int neededGem)
	{
		m_neededGem = neededGem;
	}

	private void PurchaseSuccessCallback(string[] rStrings)
	{
		ManagerBase<StageManagerUI>.Instance.m_prestigeOverlay.UpdateGemDisplay();
	}

	public void OnClickPurchase()
	{
		Close();
	}

	public void OnClickClose()
	{
		Close();
	}
}
