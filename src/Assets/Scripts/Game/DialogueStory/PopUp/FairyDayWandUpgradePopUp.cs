/*
 * Runs a two-tap gem purchase that raises the wand level of the Fairy Day collect-wand event
 * mission. Init destroys the pop-up when the event is inactive; otherwise it caches the mission
 * and hides the pop-up. Open and Focus fill the "after" panel from the mission's current level
 * plus one: the new level, its token amount and its gem cost. The first upgrade tap only arms a
 * confirmation state. The second tap either spends the gems and upgrades, or opens the
 * not-enough-gem pop-up with the shortfall.
 */
using UnityEngine;

public class FairyDayWandUpgradePopUp : PopUpBase
{
    public UpgradeButton m_upgradeButton;
    public GameObject m_maxButton;
    public tk2dTextMesh m_buttonTxt;

    public IconText m_costIconTxt;

    [Header("After")]
    public tk2dTextMesh m_afterLvlTxt;

    public tk2dTextMesh m_afterReceiveTxt;

    private EvtFairyDayCollectWand m_eventMission;

    private bool m_isGemObtainTxtAnimating;
    private bool m_waitingConfirmation;

    /// <summary>
    /// The setter also updates the upgrade button. True disables it and shows the confirm label.
    /// False re-enables it and restores the upgrade label for the next level.
    /// </summary>
    protected bool waitingConfirmation
    {
        get
        {
            return this.m_waitingConfirmation;
        }
        set
        {
            if (value)
            {
                this.m_upgradeButton.EnableButton(false);
                this.m_upgradeButton.SetText(Language.Get("ui_buttontext_confirm", "Game"), 0);
            }
            else
            {
                this.m_upgradeButton.EnableButton(true);
                // The next level is the current level plus one, so level 2 shows 3. This reads
                // m_eventMission, so Init must have found the mission.
                int num = (int) this.m_eventMission.m_wandLvl + 1;
                this.m_upgradeButton.SetText(string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), (object) num), 0);
            }
            this.m_waitingConfirmation = value;
        }
    }

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FAIRY_DAY_2020"))
        {
            Object.Destroy((Object) base.gameObject);
        }
        else
        {
            EventMission eventMission = (EventMission) null;
            if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtFairyDayCollectWand, out eventMission))
                this.m_eventMission = (object) eventMission as EvtFairyDayCollectWand;
            this.m_upgradeButton.Init();
            // The pop-up starts hidden and only becomes visible through Open.
            base.gameObject.SetActive(false);
        }
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN, 0.0f);
        this.gameObject.SetActive(true);
        // Resetting on every open means an unconfirmed tap from an earlier opening cannot carry
        // over into a purchase.
        this.waitingConfirmation = false;
        this.PopulateInfo();
    }

    public override void Focus()
    {
        // Focus refreshes the texts but leaves any armed confirmation as it is.
        this.PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE, 0.0f);
        this.gameObject.SetActive(false);
        return true;
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickUpgrade()
    {
        // The first tap only arms confirmation. Gems are checked and spent only on the next tap.
        if (!this.waitingConfirmation)
        {
            this.waitingConfirmation = true;
        }
        else
        {
            int num = (int) this.m_eventMission.m_wandLvl + 1;
            // The cost is looked up for the target level, not the current one, matching the price
            // shown by PopulateInfo.
            int upgradeFairyWandCost = this.m_eventMission.GetGemUpgradeFairyWandCost(num);
            if (ManagerBase<PlayerManager>.Instance.m_gem >= (long) upgradeFairyWandCost)
            {
                ManagerBase<PlayerManager>.Instance.AddGems(-upgradeFairyWandCost, true);
                this.m_eventMission.UpgradeFairyWand();
                // The pop-up style passed to the discover pop-up depends on whether this upgrade
                // reached the maximum level.
                if (this.m_eventMission.IsMaxWandLvl)
                    ManagerBase<StageManagerUI>.Instance.DisplayFairyDayWandUpgDiscoverPopUp(StageManagerUI.POP_STYLE.Switch);
                else
                    ManagerBase<StageManagerUI>.Instance.DisplayFairyDayWandUpgDiscoverPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
            }
            else
            {
                // The shortfall is cost minus current gems. For example, a cost of 50 with 30 gems
                // passes 20.
                int gemShortage = upgradeFairyWandCost - (int) ManagerBase<PlayerManager>.Instance.m_gem;
                ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(gemShortage, StageManagerUI.POP_STYLE.SwitchKeep);
            }
        }
    }

    /// <summary>
    /// Fills the "after" panel from the target level. At maximum level it swaps the upgrade button
    /// for the max marker and leaves the cost text untouched.
    /// </summary>
    private void PopulateInfo()
    {
        int num = (int) this.m_eventMission.m_wandLvl + 1;
        this.m_afterLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), (object) num);
        this.m_afterReceiveTxt.text = string.Format(Language.Get("event_fairy_receive_cookies", "Events"), (object) this.m_eventMission.GetTokenAmount(num, false));
        if (this.m_eventMission.IsMaxWandLvl)
        {
            this.m_maxButton.SetActive(true);
            this.m_upgradeButton.gameObject.SetActive(false);
        }
        else
        {
            this.m_maxButton.SetActive(false);
            this.m_upgradeButton.gameObject.SetActive(true);
            this.m_buttonTxt.text = string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), (object) num);
            this.m_costIconTxt.SetText(this.m_eventMission.GetGemUpgradeFairyWandCost(num).ToString(), true, false);
        }
    }
}
