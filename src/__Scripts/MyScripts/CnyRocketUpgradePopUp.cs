/*
 * Lets the player spend gems to raise the event's rocket level, showing the current and next level
 * side by side with the amount each yields. PopulateInfo fills both columns and, at max level,
 * swaps the upgrade button for a max marker; it runs on Open and again on Focus. Upgrading takes
 * two taps. The first puts the button into a confirm state. The second checks gems, deducts the
 * price, upgrades the rockets through the mission and opens the discover popup, or, if gems fall
 * short, opens the not-enough-gems popup with the shortfall.
 */
using UnityEngine;

public class CnyRocketUpgradePopUp : PopUpBase
{
    public UpgradeButton m_upgradeButton = null;
    public GameObject m_maxButton;
    public tk2dTextMesh m_buttonTxt;
    public IconText m_costIconTxt;

    [Header("Before")]
    public tk2dTextMesh m_beforeLvlTxt;
    public tk2dTextMesh m_beforeReceiveTxt;

    [Header("After")]
    public tk2dTextMesh m_afterLvlTxt;
    public tk2dTextMesh m_afterReceiveTxt;

    EvtCnyCollectPackets m_eventMission = null;
    bool m_isGemObtainTxtAnimating = false;
    bool m_waitingConfirmation;

    /// <summary>
    /// True means the next OnClickUpgrade buys. The setter also rewrites the button: confirm text
    /// and EnableButton(false) when true, the next-level label and EnableButton(true) when false.
    /// </summary>
    protected bool waitingConfirmation
    {
        get { return m_waitingConfirmation; }
        set
        {
            if (value)
            {
                m_upgradeButton.EnableButton(false);
                m_upgradeButton.SetText(Language.Get("ui_buttontext_confirm", "Game"), 0);
            } else {
                m_upgradeButton.EnableButton(true);
                // The next level is read from the mission when the value is set, so it reflects
                // any upgrade already made.
                int _nextLvl = (int)m_eventMission.m_fireRocketLvl + 1;
                m_upgradeButton.SetText(string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), _nextLvl), 0);
            }

            m_waitingConfirmation = value;
        }
    }

    public override void Init()
    {
        GameEventManager _gameEventManager = MonoSingleton<GameEventManager>.Instance;

        if (!_gameEventManager.CheckEventIsActive("CNY_2020"))
        {
            Destroy(this.gameObject);
            return;
        }

        EventMission _eventMission = null;

        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtCnyCollectPackets, out _eventMission))
            m_eventMission = _eventMission as EvtCnyCollectPackets;

        m_upgradeButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);
        // Open always starts outside the confirm state.
        waitingConfirmation = false;

        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);

        return true;
    }



    public void OnClickClose()
    {
        StageManagerUI.Instance.ClosePopUp();
    }

    public void OnClickUpgrade()
    {
        if (!waitingConfirmation)
        {
            waitingConfirmation = true;
            return;
        }

        int _nextLvl = (int)m_eventMission.m_fireRocketLvl + 1;
        // The price is looked up for the level being bought, not for the current one.
        int _upgradeGemPrice = m_eventMission.GetGemUpgradePacketLevel(_nextLvl);

        if (ManagerBase<PlayerManager>.Instance.m_gem >= _upgradeGemPrice)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-_upgradeGemPrice, true);

            m_eventMission.UpgradeCnyFireRockets();

            // The popup style depends on whether this upgrade reached the max level.
            if (m_eventMission.IsMaxFireRocketLvl)
                StageManagerUI.Instance.DisplayCnyRocketUpgDiscoverPopUp(StageManagerUI.POP_STYLE.Switch);
            else
                StageManagerUI.Instance.DisplayCnyRocketUpgDiscoverPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
        }
        else
        {
            // For example, a price of 100 with 60 gems passes 40 to the not-enough-gems popup.
            int _needed = _upgradeGemPrice - ManagerBase<PlayerManager>.Instance.m_gem;
            StageManagerUI.Instance.DisplayNotEnoughGemPopUp(_needed, StageManagerUI.POP_STYLE.SwitchKeep);
        }
    }

    /// <summary>
    /// The after column is filled even at max level; only the button area changes.
    /// </summary>
    private void PopulateInfo()
    {
        int _nextLvl = (int)m_eventMission.m_fireRocketLvl + 1;

        m_beforeLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_fireRocketLvl);
        m_beforeReceiveTxt.text = string.Format(Language.Get("event_cny_receive_cookies", "Events"), m_eventMission.GetPointAmount((int)m_eventMission.m_fireRocketLvl, false));

        m_afterLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), _nextLvl);
        m_afterReceiveTxt.text = string.Format(Language.Get("event_cny_receive_cookies", "Events"), m_eventMission.GetPointAmount(_nextLvl, false));

        if (m_eventMission.IsMaxFireRocketLvl)
        {
            m_maxButton.SetActive(true);
            m_upgradeButton.gameObject.SetActive(false);
        }
        else
        {
            m_maxButton.SetActive(false);
            m_upgradeButton.gameObject.SetActive(true);

            m_buttonTxt.text = string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), _nextLvl);

            m_costIconTxt.SetText(m_eventMission.GetGemUpgradePacketLevel(_nextLvl).ToString(), true, false);
        }
    }

}
