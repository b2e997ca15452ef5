/*
 * Popup offering a limited-time guild pack. Open loads the offer, shows its price, and starts an
 * endless pulse on the best-value icon and a countdown; Close stops the pulse.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildPack1PopUp : PopUpBase
{
	public ButtonBase m_buyButton;
	public tk2dTextMesh m_priceTxt;
	public tk2dTextMesh m_timeLeftTxt;
	public Transform m_bestValueIconGO;
	public LimitedTimeIAP m_limitedIAP;

	public override void Init()
	{
		m_buyButton.Init();

		gameObject.SetActive(false);
	}

	public override void Open()
	{
		gameObject.SetActive(true);
		// Fetched on every Open, so the popup reflects the current offer state.
		m_limitedIAP = ManagerBase<ShopManager>.Instance.GetLimitedTimeIAP("GUILD_PACK1_2019");
		m_priceTxt.text = m_limitedIAP.m_data.m_shopItem.FormattedPrice;

		// A loop count of -1 repeats forever, so Close must kill this tween.
		m_bestValueIconGO.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.5f, 2, 1f).SetLoops(-1, LoopType.Restart);

		StartCoroutine(UpdateTimerRoutine());
	}

	public override void Focus()
	{

	}

	public override bool Close()
	{
		m_bestValueIconGO.transform.DOKill();

		gameObject.SetActive(false);

		return true;
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickPurchase()
	{
		OnClickClose();
		// The popup closes before the request. The callback marks the pack bought, hides the shop
		// button and saves.
		ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_limitedIAP.m_data.m_shopItem, CloudSaveManager.Instance.UserId, (string[] receiptValidationData) =>
		{
			ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_limitedIAP.m_data.m_shopItem, receiptValidationData, ShopCartType.ShopPacks);
			m_limitedIAP.m_bought = true;
			ManagerBase<StageManagerUI>.Instance.DisplayGuildPack1Button(false);
			SaveSystem.SaveGame(true);
		});
	}

	IEnumerator UpdateTimerRoutine()
	{
		while (true)
		{
			// Refreshes once a second; when the timer completes it shows the last-chance text and
			// stops.
			if (m_limitedIAP.m_timerDuration.IsComplete())
			{
				m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
				break;
			}

			m_timeLeftTxt.text = m_limitedIAP.TimeLeftFormatTxt;
			yield return new WaitForSeconds(1f);
		}
	}
}
