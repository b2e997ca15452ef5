/*
 * Popup offering the Spirit of the Staff premium item. Init fetches the item from ShopManager,
 * fills in its name and description and hides the popup. Open, Focus and the purchase callback all
 * call RefreshButtonState, so the view follows StaffManager's purchase flag.
 */
using UnityEngine;

public class SpiritOfStaffUIPopUp : PopUpBase
{
	public CommonButton m_commonButton;

	public GameObject m_emptyButton;

	public tk2dTextMesh m_priceTxt;

	public tk2dTextMesh m_nameTxt;

	public tk2dTextMesh m_descriptionTxt;

	private PremiumShopItem m_item;

	public override void Init()
	{
		m_item = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.SpiritOfTheStaff);
		m_nameTxt.text = m_item.Name;
		m_descriptionTxt.text = m_item.Description;
		m_commonButton.Init();
		base.gameObject.SetActive(false);
		RefreshButtonState();
	}

	public override void Open()
	{
		base.gameObject.SetActive(true);
		RefreshButtonState();
	}

	public override void Focus()
	{
		RefreshButtonState();
	}

	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		base.gameObject.SetActive(false);
		return true;
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	/// <summary>
	/// The callback given to RequestItemPurchase sends business analytics only for in-app purchase
	/// items, then refreshes the buttons.
	/// </summary>
	public void OnClickPurchase()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_item, MonoSingleton<CloudSaveManager>.Instance.UserId, delegate(string[] receiptValidationData)
		{
			if (m_item.isIAP)
			{
				ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_item, receiptValidationData, ShopCartType.PremiumItemPurchase);
			}
			RefreshButtonState();
		});
	}

	/// <summary>
	/// Once the premium orb slot is owned, the purchase button is swapped for the empty one. The
	/// price text is refreshed in either case from the store's entry for the item identifier.
	/// </summary>
	private void RefreshButtonState()
	{
		bool flag = ManagerBase<StaffManager>.Instance.m_premiumOrbSlotPurchased;
		if (flag)
		{
			m_commonButton.gameObject.SetActive(false);
			m_emptyButton.SetActive(true);
		}
		else
		{
			m_commonButton.gameObject.SetActive(true);
			m_emptyButton.SetActive(false);
		}
		m_priceTxt.text = ManagerBase<ShopManager>.Instance.FindItem(m_item.identifier).FormattedPrice;
	}
}
