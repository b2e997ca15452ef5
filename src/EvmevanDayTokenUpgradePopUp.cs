/*
 * Offers a two-step gem upgrade of the EVMEVAN_DAY_2021 collect-token level. The first upgrade
 * press only switches the button into a confirm state. The second press checks the gem balance,
 * pays, upgrades the mission and switches to the discover pop-up, or it opens the not-enough-gem
 * pop-up with the shortfall. PopulateInfo previews the next level and its cost, or shows the max
 * button. Init must run first, since the confirm setter and PopulateInfo read the cached mission.
 */
using UnityEngine;

public class EvmevanDayTokenUpgradePopUp : PopUpBase
{
    public UpgradeButton m_upgradeButton;
    public GameObject m_maxButton;
    public tk2dTextMesh m_buttonTxt;
    public IconText m_costIconTxt;

    [Header("After")]
    public tk2dTextMesh m_afterLvlTxt;
    public tk2dTextMesh m_afterReceiveTxt;

    private EvtEvmevanDayCollectToken m_eventMission;

    private bool m_isGemObtainTxtAnimating;
    private bool m_waitingConfirmation;
    /// <summary>
    /// Setting it also restyles the button: true disables it and shows the confirm label, while
    /// false re-enables it with the next-level label, which reads m_eventMission.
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
            }
            else
            {
                m_upgradeButton.EnableButton(true);
                int nextLvl = m_eventMission.m_tokenLevel + 1;
                m_upgradeButton.SetText(string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), nextLvl), 0);
            }
            m_waitingConfirmation = value;
        }
    }

    #region ButtonLogic

    public override void Init()
    {
        // If event is not already active.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EVMEVAN_DAY_2021"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission eventMission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken, out eventMission))
        {
            m_eventMission = eventMission as EvtEvmevanDayCollectToken;
        }

        // Prepares the upgrade button before the setter in Open calls EnableButton and SetText on
        // it.
        m_upgradeButton.Init();

        gameObject.SetActive(false);
    }

    #endregion

    #region PopUpDisplay

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        // Clears any confirm state left from an earlier opening; Focus only refreshes the texts
        // and keeps that state.
        waitingConfirmation = false;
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

    #endregion

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickUpgrade()
    {
        // Handle waiting confirmation.
        if (!waitingConfirmation)
        {
            waitingConfirmation = true;
            return;
        }

        // Get next level.
        int nextLvl = m_eventMission.m_tokenLevel + 1;
        // The cost is for the level being bought, one above the current level.
        int nextLvlCost = m_eventMission.GetGemUpgradeTokenCost(nextLvl);

        // Check if player has enough money and do payment.
        if (ManagerBase<PlayerManager>.Instance.m_gem >= nextLvlCost)
        {
            // Do payment.
            ManagerBase<PlayerManager>.Instance.AddGems(-nextLvlCost, true);

            // Actual upgrade to that state.
            m_eventMission.UpgradeTokenLevel();

            // Reaching max level picks the Switch style; any lower level picks SwitchKeep.
            if (m_eventMission.IsMaxTokenLvl)
                ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayTokenUpgDiscoverPopUp(StageManagerUI.POP_STYLE.Switch);
            else
                ManagerBase<StageManagerUI>.Instance.DisplayEvmevanDayTokenUpgDiscoverPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
        }
        else
        {
            // Player don't have enough money.
            // Handle display not enough money screen.
            int neededGemAmt = nextLvlCost - ManagerBase<PlayerManager>.Instance.m_gem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(neededGemAmt, StageManagerUI.POP_STYLE.SwitchKeep);
        }
    }

    void PopulateInfo()
    {
        // The preview is always one level past m_tokenLevel, even at max level, where the upgrade
        // button is hidden.
        int nextLvl = m_eventMission.m_tokenLevel + 1;

        // Update after values.
        m_afterLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), nextLvl);
        m_afterReceiveTxt.text = string.Format(Language.Get("event_evmevan_receive_tokens", "Events"), m_eventMission.GetTokenAmount(nextLvl, false));

        // Update upgrade button.

        // if this is the max.
        if (m_eventMission.IsMaxTokenLvl)
        {
            m_maxButton.SetActive(true);
            m_upgradeButton.gameObject.SetActive(false);
        }
        else
        {
            // We got the cost of the next upgrade.
            m_maxButton.SetActive(false);
            m_upgradeButton.gameObject.SetActive(true);
            m_buttonTxt.text = string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), nextLvl);
            // The price label uses the same next level as the texts above.
            m_costIconTxt.SetText(m_eventMission.GetGemUpgradeTokenCost(nextLvl).ToString(), true, false);
        }
    }
}
