/*
 * Drives the Easter egg-collection popup: it shows egg progress toward a goal, the event's
 * remaining time, and either an instant-complete purchase or a prize claim. Init hides or destroys
 * the popup depending on whether the event is active, and resolves the event mission that every
 * later method reads. Open subscribes to the mission's collection callback so the progress text
 * refreshes live, and Close removes that subscription. Open also starts a once-per-second
 * coroutine that redraws the countdown.
 */
using System.Collections;
using UnityEngine;

public class EasterCollectEggPopUp : PopUpBase
{
    public tk2dTextMesh m_progressTxt;
    public tk2dTextMesh m_timeLeftTxt;

    public ButtonBase m_claimButton;

    public UpgradeButton m_buyNowButton;

    public GameObject m_inProgressGroup;
    public GameObject m_completeGroup;

    private EvtEasterCollectEgg m_eventMission;
    /// <summary>
    /// Backs a two-click purchase: the first click arms confirmation and the second spends gems.
    /// </summary>
    private bool m_waitingConfirmation;
    protected bool WaitingConfirmation
    {
        get { return m_waitingConfirmation; }
        // Switches the buy button's enabled state and its label between "confirm" and "complete
        // now" together with the flag, so the label always matches the state.
        set
        {
            if (value)
            {
                m_buyNowButton.EnableButton(true);
                m_buyNowButton.SetText(Language.Get("ui_buttontext_confirm", "Game"));
            }
            else
            {
                m_buyNowButton.EnableButton(false);
                m_buyNowButton.SetText(Language.Get("ui_text_completenow", "Game"));
            }
            m_waitingConfirmation = value;
        }
    }

    public override void Init()
    {
        // When the event is over, the popup object is destroyed instead of being set up.
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EASTER_2018") == false)
        {
            Destroy(gameObject);
            return;
        }

        EventMission evtMission = null;
        if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEasterCollectEggs, out evtMission))
        {
            m_eventMission = evtMission as EvtEasterCollectEgg;
        }

        // The visible group is chosen from completion state once here, and UpdateMainContent swaps
        // it again when the mission finishes while the popup is open.
        m_inProgressGroup.SetActive(m_eventMission.m_missionComplete == false);
        m_completeGroup.SetActive(m_eventMission.m_missionComplete == true);

        m_claimButton.Init();
        m_buyNowButton.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        // Each open starts in the unarmed state, so a confirmation armed earlier does not carry
        // over.
        WaitingConfirmation = false;
        // Paired with the unsubscribe in Close so repeated opens do not stack handlers.
        m_eventMission.m_onCollectedEvent += OnCollectEggs;
        m_eventMission.EnterEventAnalytic();
        UpdateMainContent();
        // Unity stops coroutines when the object is deactivated in Close, so each Open starts a
        // new timer.
        StartCoroutine(TimeUpdate());
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        m_eventMission.m_onCollectedEvent -= OnCollectEggs;
        gameObject.SetActive(false);
        return true;
    }
    
    private void OnCollectEggs()
    {
        UpdateMainContent();
    }
    
    private void UpdateMainContent()
    {
        if(m_eventMission.m_missionComplete)
        {
            m_completeGroup.SetActive(true);
            m_inProgressGroup.SetActive(false);
        }
        else
        {
            // Shows progress as collected over goal, for example "3/10".
            m_progressTxt.text = m_eventMission.m_collectedEggs + "/" + m_eventMission.m_eggGoalCount;
            m_buyNowButton.SetPriceText(m_eventMission.GetInstantClaimPrice.ToString());
        }
    }

    public void OnClickCompleteNowButton()
    {
        if(WaitingConfirmation)
        {
            // With a price of 50 and 30 gems, diff is 20, and that shortfall is passed to the
            // not-enough-gems popup.
            if ((int)ManagerBase<PlayerManager>.Instance.m_gem < m_eventMission.GetInstantClaimPrice)
            {
                int diff = m_eventMission.GetInstantClaimPrice - (int)ManagerBase<PlayerManager>.Instance.m_gem;
                ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diff, StageManagerUI.POP_STYLE.SwitchKeep);
            }
            else
            {
                // The popup closes before ForceComplete runs, so the completion happens after this
                // screen is gone.
                OnClickClose();
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);
                m_eventMission.ForceComplete();
            }
        }
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
            WaitingConfirmation = true;
        }
    }

    public void OnClickClaim()
    {
        // Closes even when nothing can be claimed, and claims only if the mission allows it.
        OnClickClose();
        if (m_eventMission.CanClaim)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);
            m_eventMission.ClaimPrize();
        }
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        //Hide the event button once the event has ended
        if (MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EASTER_2018") == false)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayEasterCollectButtonUI(false);
        }
    }

    private IEnumerator TimeUpdate()
    {
        var easterEvent = MonoSingleton<GameEventManager>.Instance.GetEvent("EASTER_2018");
        if (easterEvent == null)
        {
            m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
            yield break;
        }

        var dt = easterEvent.m_endDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        // Caches the day count so the loop redraws only when it changes.
        int dayRemain = easterEvent.RemainingDay;
        var timeleftStr = Language.Get("ui_text_timeleft", "Game");
        m_timeLeftTxt.text = timeleftStr + string.Format(Language.Get("ui_textformat_days", "Game"), easterEvent.RemainingDay);

        while (true)
        {
            if (easterEvent == null)
            {
                m_timeLeftTxt.text = timeleftStr + "Syncing...";
                break;
            }
            else if (easterEvent.RemainingDay < 1)
            {
                dt = easterEvent.m_endDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;

                if (dt.TotalSeconds > 0d)
                {
                    m_timeLeftTxt.text = timeleftStr +
                        string.Format("{0}:{1}:{2}",
                            dt.Hours.ToString("00"),
                            dt.Minutes.ToString("00"),
                            dt.Seconds.ToString("00"));
                }
                else
                {
                    // Once the end time passes, the text shows the last-chance message and the
                    // loop ends.
                    m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
                    break;
                }
            }
            else if(easterEvent.RemainingDay != dayRemain)
            {
                m_timeLeftTxt.text = timeleftStr + string.Format(Language.Get("ui_textformat_days", "Game"), easterEvent.RemainingDay);
                dayRemain = easterEvent.RemainingDay;
            }

            // The countdown refreshes once per second.
            yield return new WaitForSeconds(1f);
        }
    }
}
