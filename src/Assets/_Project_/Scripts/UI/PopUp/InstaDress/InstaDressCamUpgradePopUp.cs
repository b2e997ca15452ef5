/*
 * Shows what the next token level gives and sells it for gems in two taps. Init removes the popup
 * when the event is inactive, caches the event mission and sets up the upgrade button. Open and
 * Focus fill the next-level texts and cost through PopulateInfo. The first OnClickUpgrade only
 * arms WaitingConfirmation. The second pays the gems, upgrades and switches to the reveal popup,
 * or opens the not-enough-gems popup with the shortfall.
 */
using UnityEngine;

public class InstaDressCamUpgradePopUp : PopUpBase
{
    public UpgradeButton m_upgradeButton;
    public GameObject m_maxButton;
    public tk2dTextMesh m_buttonTxt;
    public IconText m_costIconTxt;

    [Header("After")]
    public tk2dTextMesh m_afterLvlTxt;
    public tk2dTextMesh m_afterReceiveTxt;

    private EvtInstaDress m_eventMission;
    private bool m_waitingConfirmation;

    /// <summary>
    /// Setting it also redraws the upgrade button: true calls EnableButton(false) and shows the
    /// confirm label, and false enables it and shows the next level. In this class only Open clears
    /// it, so after a shortfall popup the button stays armed.
    /// </summary>
    protected bool WaitingConfirmation
    {
        get { return m_waitingConfirmation; }
        set
        {
            if (value)
            {
                m_upgradeButton.EnableButton(false);
                m_upgradeButton.SetText(Language.Get("ui_buttontext_confirm", "Game"));
            }
            else
            {
                m_upgradeButton.EnableButton(true);
                // The label shows the level one above the current one, e.g. level 4 shows 5.
                m_upgradeButton.SetText(string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), m_eventMission.m_tokenLevel + 1));
            }
            m_waitingConfirmation = value;
        }
    }

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("INSTA_DRESS_2020"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission eventMission;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtInstaDress, out eventMission))
        {
            m_eventMission = eventMission as EvtInstaDress;
        }
        m_upgradeButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        WaitingConfirmation = false;
        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickUpgrade()
    {
        if (!WaitingConfirmation)
        {
            WaitingConfirmation = true;
            return;
        }

        // The cost is read for the target level, one above the current one, before UpgradeCamBird
        // raises the level.
        int gemCost = m_eventMission.GetGemUpgradeCamBirdCost(m_eventMission.m_tokenLevel + 1);
        if (ManagerBase<PlayerManager>.Instance.m_gem >= gemCost)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-gemCost, true);
            m_eventMission.UpgradeCamBird();
            // After the upgrade, IsMaxCamBirdLvl picks the style for the reveal popup: Switch at
            // the top level, SwitchKeep otherwise.
            if (m_eventMission.IsMaxCamBirdLvl)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayInstaDressCamUpgradeDiscoverPopUp(StageManagerUI.POP_STYLE.Switch);
            }
            else
            {
                ManagerBase<StageManagerUI>.Instance.DisplayInstaDressCamUpgradeDiscoverPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
            }
        }
        else
        {
            // Passes the shortfall, e.g. a cost of 50 with 30 gems passes 20.
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(gemCost - ManagerBase<PlayerManager>.Instance.m_gem, StageManagerUI.POP_STYLE.SwitchKeep);
        }
    }

    private void PopulateInfo()
    {
        // Every text previews the level after the upgrade, not the current one.
        int upgradeLvl = m_eventMission.m_tokenLevel + 1;
        m_afterLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), upgradeLvl);
        m_afterReceiveTxt.text = string.Format(Language.Get("event_insta_currency_lvl", "Events"), m_eventMission.GetCamPointAmount(upgradeLvl));

        // At max level the upgrade button is hidden and m_maxButton shown, and the button and cost
        // texts are left as they were.
        if (m_eventMission.IsMaxCamBirdLvl)
        {
            m_maxButton.SetActive(true);
            m_upgradeButton.gameObject.SetActive(false);
        }
        else
        {
            m_maxButton.SetActive(false);
            m_upgradeButton.gameObject.SetActive(true);
            m_buttonTxt.text = string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), upgradeLvl);
            m_costIconTxt.SetText(m_eventMission.GetGemUpgradeCamBirdCost(upgradeLvl).ToString(), true, false);
        }
    }
}
