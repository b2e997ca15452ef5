/*
 * Popup for the limited-time stardust storm offer. Init subscribes to player progress so the shown
 * gold amount is recalculated on each progress event. Open fetches the offer, fills in the price
 * and gold amount, starts an endless punch-scale tween and starts a countdown. Close kills the
 * tween. OnClickPurchase closes the popup before requesting the purchase.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class StardustStormPopUp : PopUpBase
{
    public ButtonBase m_buyButton;
    public tk2dTextMesh m_priceTxt;
    public tk2dTextMesh m_timeLeftTxt;
    public IconText m_stardustIconTxt;
    public Transform m_bestValueIconGO;

    public LimitedTimeIAP m_limitedIAP;

    public override void Init()
    {
        m_buyButton.Init();
        gameObject.SetActive(false);

        ManagerBase<PlayerManager>.Instance.m_isProgress += UpdatePerProgress;
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        m_limitedIAP = ManagerBase<ShopManager>.Instance.GetLimitedTimeIAP("STARDUST_STORM_2019");
        m_priceTxt.text = m_limitedIAP.m_data.m_shopItem.FormattedPrice;
        m_stardustIconTxt.SetText(CalculationSystem.ValueToString(ManagerBase<AbilityManager>.Instance.m_stardustStormPowerUp.CalculateGoldAmount()), true, false);
        // SetLoops(-1) repeats the tween without end, so Close has to DOKill it.
        m_bestValueIconGO.DOPunchScale(new Vector3(0.1f, 0.1f), 0.5f, 2).SetLoops(-1);

        // Unity stops this coroutine when the popup's GameObject is deactivated on Close. Each
        // Open starts a fresh one.
        StartCoroutine(UpdateTimerRoutine());
    }

    public override void Focus()
    {

    }

    public override bool Close()
    {
        m_bestValueIconGO.DOKill();
        gameObject.SetActive(false);
        return true;
    }

    private void UpdatePerProgress()
    {
        m_stardustIconTxt.SetText(CalculationSystem.ValueToString(ManagerBase<AbilityManager>.Instance.m_stardustStormPowerUp.CalculateGoldAmount()), true, false);
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickPurchase()
    {
        OnClickClose();
        // The callback receives receipt validation data. It sends analytics, marks the offer
        // bought, hides the offer button and saves the game.
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_limitedIAP.m_data.m_shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, (receiptValidationData) =>{

            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(m_limitedIAP.m_data.m_shopItem, receiptValidationData, ShopCartType.StardustStorm);
            
            m_limitedIAP.m_bought = true;
            ManagerBase<StageManagerUI>.Instance.DisplayStardustStormButton(false, false);
            SaveSystem.SaveGame(true);
        });

    }

    private IEnumerator UpdateTimerRoutine()
    {
        while (true)
        {
            // Once the timer completes, the last-chance text replaces the countdown and the loop
            // ends. Until then the text updates once a second.
            if (m_limitedIAP.m_timerDuration.IsComplete())
            {
                m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
                break;
            }

            m_timeLeftTxt.text = m_limitedIAP.TimeLeftFormatTxt;
            yield return new WaitForSeconds(1);
        }
    }

}
