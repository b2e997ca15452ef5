/*
 * Pop-up for the STARTER_PACK1_2019 offer. Open fetches the offer, shows its formatted price, and
 * starts a looping punch-scale on the best-value icon and a once-per-second countdown. Close stops
 * the tween and hides the pop-up. Buying closes the pop-up and then requests the purchase. On
 * success it sends analytics, marks the offer bought, hides the stage button and saves.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class StarterPack1PopUp : PopUpBase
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

        m_limitedIAP = ManagerBase<ShopManager>.Instance.GetLimitedTimeIAP("STARTER_PACK1_2019");
        m_priceTxt.text = m_limitedIAP.m_data.m_shopItem.FormattedPrice;

        // SetLoops(-1) repeats the punch forever, so Close must DOKill this transform to stop it.
        m_bestValueIconGO.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.5f, 2, 1).SetLoops(-1);

        StartCoroutine(UpdateTimerRoutine());
    }

    public override void Focus() { }

    public override bool Close()
    {
        m_bestValueIconGO.transform.DOKill();

        // Deactivating the GameObject also stops the timer coroutine started in Open.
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
        // Uses the m_limitedIAP fetched in Open, so Open must have run before a purchase.
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(m_limitedIAP.m_data.m_shopItem, MonoSingleton<CloudSaveManager>.Instance.UserId, delegate (string[] receiptValidationData)
        {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(
                m_limitedIAP.m_data.m_shopItem,
                receiptValidationData,
                ShopCartType.ShopPacks
            );
            m_limitedIAP.m_bought = true;

            ManagerBase<StageManagerUI>.Instance.DisplayStarterPack1Button(false, false);

            SaveSystem.SaveGame(true);
        });
    }

    IEnumerator UpdateTimerRoutine()
    {
        while (true)
        {
            // Once the timer completes, the text switches to the last-chance string and the loop
            // ends. Until then it refreshes every second.
            if (m_limitedIAP.m_timerDuration.IsComplete())
            {
                m_timeLeftTxt.text = Language.Get("ui_text_lastchance");
                break;
            }
            else
            {
                m_timeLeftTxt.text = m_limitedIAP.TimeLeftFormatTxt;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
}
