/*
 * Popup where the player spends gems to raise the summer event's token level. Init removes the
 * popup if the event is inactive; otherwise it caches the fruit-collection mission and hides
 * itself. Open and Focus fill the labels for the next level from that mission. Upgrading takes two
 * clicks: the first arms a confirm state, and the second checks gems, then either pays and
 * upgrades or opens a not-enough-gems popup.
 */
using UnityEngine;

public class SummerDayTokenUpgradePopUp : PopUpBase
{
	public UpgradeButton m_upgradeButton;
	public GameObject m_maxButton;
	public tk2dTextMesh m_buttonTxt;
	public IconText m_costIconTxt;
	[Header("After")] 
	public tk2dTextMesh m_afterLvlTxt;
	public tk2dTextMesh m_afterReceiveTxt;
	private EvtSummerCollectFruit m_eventMission;

	private bool m_isGemObtainTxtAnimating;

	private bool m_waitingConfirmation;

	/// <summary>
	/// Setting true disables the button and shows the confirm text; setting false re-enables it and
	/// shows the next-level text, which reads m_eventMission, so Init must have found the mission
	/// first.
	/// </summary>
	protected bool waitingConfirmation
	{
		get
		{
			return m_waitingConfirmation;
		}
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
				int index = m_eventMission.m_tokenLevel + 1;
				m_upgradeButton.SetText(string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), index));
			}
			m_waitingConfirmation = value;
		}
	}

	public override void Init()
	{
		// If the event is not running, the popup object is destroyed and the rest of setup is
		// skipped.
		if (GameEventManager.Instance.CheckEventIsActive("SUMMER_2020") == false)
		{
			Destroy(gameObject);
			return;
		}
		EventMission eventMission;
		if (EventMissionManager.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtSummerCollectFruit, out eventMission))
		{
			m_eventMission = eventMission as EvtSummerCollectFruit;
		}
		m_upgradeButton.Init();
		gameObject.SetActive(false);
	}
	
	public override void Open()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive(true);
		// Resetting here means a confirm left pending when the popup was last closed does not
		// carry over to a new open.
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
		// The first click only arms confirmation; the purchase runs on the next click.
		if (!waitingConfirmation)
		{
			waitingConfirmation = true;
			return;
		}
		
		// The cost is for the level after the current one, e.g. current level 2 prices level 3.
		int index = m_eventMission.m_tokenLevel + 1;
		int gemCost = (int)m_eventMission.GetGemUpgradeTokenCost(index);
		//소모 gem체크.
		bool isEnough = PlayerManager.Instance.m_gem >= gemCost;
		if (isEnough) 
		{
			PlayerManager.Instance.AddGems(-gemCost, true);
			m_eventMission.UpgradeTokenLevel();
			// The discover popup's style depends on whether any further upgrade remains after this
			// one.
			if (m_eventMission.IsMaxTokenLvl)
				StageManagerUI.Instance.DisplaySummerDayTokenUpgDiscoverPopUp(StageManagerUI.POP_STYLE.Switch);
			else
				StageManagerUI.Instance.DisplaySummerDayTokenUpgDiscoverPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
		}
		//부족하당...
		else
		{
			// The shortfall is passed on, e.g. cost 50 with 30 gems gives 20.
			int requiredNum = gemCost - PlayerManager.Instance.m_gem;
			StageManagerUI.Instance.DisplayNotEnoughGemPopUp(requiredNum,StageManagerUI.POP_STYLE.SwitchKeep);
		}
	}

	private void PopulateInfo()
	{
		// Every label describes the level the player would reach, not the current one.
		int upgradeLvl = m_eventMission.m_tokenLevel + 1;
		m_afterLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), upgradeLvl);
		m_afterReceiveTxt.text =
			string.Format(
				Language.Get("event_summer_receive_tokens", "Events"),
				m_eventMission.GetTokenAmount(upgradeLvl));

		//맥스체크.
		if (m_eventMission.IsMaxTokenLvl)
		{
			m_maxButton.SetActive(true);
			m_upgradeButton.gameObject.SetActive(false);
		}
		else
		{
			m_maxButton.SetActive(false);
			m_upgradeButton.gameObject.SetActive(true);
			m_buttonTxt.text = string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), upgradeLvl);
			m_costIconTxt.SetText(((int) m_eventMission.GetGemUpgradeTokenCost(upgradeLvl)).ToString(), true, false);
		}
	}
}
