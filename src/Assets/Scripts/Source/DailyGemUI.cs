/*
 * Runs the daily gem pop-up. Open subscribes UpdateContent to DailyGemManager's m_updateUI and
 * starts a once-a-second timer coroutine. Close unsubscribes and hides the object, which also
 * stops that coroutine. The reward shown is the per-day amount times the days that are available
 * but not yet claimed. Claiming closes the pop-up before the manager's Claim runs.
 */
using System.Collections;
using UnityEngine;

public class DailyGemUI : PopUpBase
{
    public tk2dTextMesh m_rewardTxt;
    public tk2dTextMesh m_dayTxt;
    public tk2dTextMesh m_timerTxt;
    public ButtonBase m_claimButton;

    public override void Init()
    {
        m_claimButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        ManagerBase<DailyGemManager>.Instance.m_updateUI += UpdateContent;
        UpdateContent();
        StartCoroutine(UpdateTime());
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<DailyGemManager>.Instance.m_updateUI -= UpdateContent;
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    private void UpdateContent()
    {
        DailyGemManager manager = ManagerBase<DailyGemManager>.Instance;
        // For example, AvailableDay 5 and ClaimedDay 3 with a reward amount of 10 shows "x20".
        int multiDay = manager.AvailableDay - manager.ClaimedDay;

        m_rewardTxt.text = "x" + ((int)DailyGemSettings.Instance.m_rewardAmount * multiDay);
        // Shows claimed days against the maximum, e.g. 3 claimed of 7 reads "3/7".
        m_dayTxt.text = string.Format("{0}/{1}", manager.ClaimedDay, (int)DailyGemSettings.Instance.m_maxDays);
        m_claimButton.gameObject.SetActive(manager.IsReadyToClaim());
    }

    private IEnumerator UpdateTime()
    {
        while (true)
        {
            DailyGemManager manager = ManagerBase<DailyGemManager>.Instance;

            // The countdown shows only while the pack is purchased and the next claim is not ready
            // yet; otherwise the text is cleared.
            if (manager.IsPurchased && !manager.IsReadyToClaim())
            {
                m_timerTxt.text = manager.m_claimCooldown.DisplayHourType();
            }
            else
            {
                m_timerTxt.text = string.Empty;
            }

            // The loop never ends on its own; it stops when Close deactivates the object.
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void OnClickClaim()
    {
        // A tap while no claim is ready only plays the cancel sound.
        if (!ManagerBase<DailyGemManager>.Instance.IsReadyToClaim())
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);
            return;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        ManagerBase<DailyGemManager>.Instance.Claim();
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
