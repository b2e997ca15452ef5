/*
 * Lets the player spend gems to raise the Rio Carnival bird's level, using a two-tap confirm on
 * the upgrade button. Open subscribes to the player's gem-obtained event so the gem counter pulses
 * when gems change, and Close unsubscribes. Open and Focus both refresh the gem total and the
 * level, reward and cost text. A confirmed upgrade the player can afford deducts the cost,
 * upgrades the mission and opens the discover popup. When the player is short, it shows the
 * not-enough-gems popup with the shortfall.
 */
using DG.Tweening;
using UnityEngine;

public class RioBirdUpgradePopUp : PopUpBase
{
    public IconText m_playerGemTxt;
    public tk2dTextMesh m_rioBirdLvlTxt;
    public tk2dTextMesh m_receiveFeatherTxt;
    public UpgradeButton m_upgradeButton;
    public GameObject m_maxButton;
    public tk2dTextMesh m_buttonTxt;
    public IconText m_costIconTxt;

    /// <summary>
    /// Guards against stacking punch tweens on the gem counter; cleared when the punch completes.
    /// </summary>
    bool m_isGemObtainTxtAnimating = false;
    bool m_waitingConfirmation = false;

    /// <summary>
    /// The setter drives the upgrade button. True disables it and sets the confirm label; false
    /// re-enables it and labels it with the next level.
    /// </summary>
    protected bool waitingConfirmation
    {
        get { return m_waitingConfirmation; }
        set
        {
            if (value)
            {
                m_upgradeButton.EnableButton(false);
                m_upgradeButton.SetText(Language.Get("ui_buttontext_confirm"));
            }
            else
            {
                m_upgradeButton.EnableButton(true);
                int lvl = (int)m_eventMission.m_rioBirdLvl + 1;
                m_upgradeButton.SetText(string.Format(Language.Get("event_carnival_upgradebtntxt", "Events"), lvl));
            }
            m_waitingConfirmation = value;
        }
    }

    EvtRioCarnival m_eventMission;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RIO_CARNIVAL_2019"))
        {
            Destroy(gameObject);
            return;
        }
        EventMission eventMission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers, out eventMission))
        {
            m_eventMission = eventMission as EvtRioCarnival;
        }

        m_upgradeButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);

        // Paired with the unsubscribe in Close; without that, gem changes would keep calling
        // UpdateGemUsed while the popup is hidden.
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;

        // Resets the confirm step on every open, so an armed confirmation from an earlier visit is
        // dropped.
        waitingConfirmation = false;

        UpdatePlayerGemAvailable();
        PopulateInfo();
    }

    public override void Focus()
    {
        UpdatePlayerGemAvailable();
        PopulateInfo();
    }
    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);

        // Must match the subscription made in Open so the handler is not left attached.
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;

        return true;
    }

    private void UpdateGemUsed()
    {
        UpdatePlayerGemAvailable(true);
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickUpgrade()
    {
        // The first tap only arms the confirm state; the purchase happens on the next tap.
        if (!waitingConfirmation)
        {
            waitingConfirmation = true;
            return;
        }

        // The cost is looked up for the target level, one above the current one; e.g. at level 4
        // the price of level 5 is charged.
        int lvl = (int)m_eventMission.m_rioBirdLvl + 1;
        
        int cost = m_eventMission.GetGemUpgradeRioBirdCost(lvl);

        if (ManagerBase<PlayerManager>.Instance.m_gem >= cost)
        {
            ManagerBase<PlayerManager>.Instance.AddGems( -cost );
            m_eventMission.UpgradeRioCarnivalBird();

            // The popup style depends on whether this upgrade reached the max level: Switch when
            // maxed, SwitchKeep otherwise.
            if(m_eventMission.IsMaxRioBirdLvl)
                ManagerBase<StageManagerUI>.Instance.DisplayRioBirdUpgradeDiscoverPopUp(StageManagerUI.POP_STYLE.Switch);
            else
                ManagerBase<StageManagerUI>.Instance.DisplayRioBirdUpgradeDiscoverPopUp(StageManagerUI.POP_STYLE.SwitchKeep);

        }
        else
        {
            // Passes the shortfall on; e.g. a cost of 50 with 30 gems gives 20.
            int notEnoughGem = cost - ManagerBase<PlayerManager>.Instance.m_gem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(notEnoughGem, StageManagerUI.POP_STYLE.SwitchKeep);
        }
    }

    private void PopulateInfo()
    {
        // The level text shows the current level, while the reward, button label and cost all
        // refer to the next level (current + 1).
        int lvl = (int)m_eventMission.m_rioBirdLvl + 1;
        m_rioBirdLvlTxt.text = string.Format(Language.Get("ui_textformat_level"), m_eventMission.m_rioBirdLvl);
        m_receiveFeatherTxt.text = 
            string.Format(Language.Get("event_carnival_lvl_up_inside", "Events"), m_eventMission.GetFeatherAmount(lvl),lvl);

        // At max level the upgrade button is hidden and the max button is shown in its place.
        if (m_eventMission.IsMaxRioBirdLvl)
        {
            m_maxButton.SetActive(true);
            m_upgradeButton.gameObject.SetActive(false);
        }
        else
        {
            m_maxButton.SetActive(false);
            m_upgradeButton.gameObject.SetActive(true);
            m_buttonTxt.text = 
                string.Format(Language.Get("event_carnival_upgradebtntxt", "Events"), lvl);
            m_costIconTxt.SetText(m_eventMission.GetGemUpgradeRioBirdCost(lvl).ToString());
        }
    }

    private void UpdatePlayerGemAvailable(bool animate = false)
    {
        // Pulses only when called from the gem event and no pulse is already running; the text is
        // updated either way.
        if (animate && !m_isGemObtainTxtAnimating)
        {
            m_playerGemTxt.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1.0f),
                0.3f, 0, 1.0f)
                .OnComplete(()=>
                {
                    m_isGemObtainTxtAnimating = false;
                });

            m_isGemObtainTxtAnimating = true;
        }
        // Shows m_displayGem, while the affordability check in OnClickUpgrade reads m_gem.
        m_playerGemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
    }
}
