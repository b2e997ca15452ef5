/*
 * Lets the player spend gems to raise the packet event's token level. It uses a two-click
 * confirmation. The first click sets waitingConfirmation, whose setter relabels the button. The
 * second click checks the gems and then either upgrades and opens the reveal pop-up or opens the
 * not-enough-gems pop-up. PopulateInfo previews the next level and its reward, and shows either
 * the gem cost or the max marker.
 */
using UnityEngine;
using DG.Tweening;

#pragma warning disable

public class CnyTokenUpgradePopUp : PopUpBase
{
	public UpgradeButton m_upgradeButton;
	public GameObject m_maxButton;
	public tk2dTextMesh m_buttonTxt;
	public IconText m_costIconTxt;


	[Header("After")]
	public tk2dTextMesh m_afterLvlTxt;
	public tk2dTextMesh m_afterReceiveTxt;

	
	private EvtCnyCollectPackets m_eventMission;
	
	private bool m_isGemObtainTxtAnimating;
	private bool m_waitingConfirmation;

	/// <summary>
	/// Setting this flag also relabels the upgrade button. True disables the button and shows the
	/// confirm label; false enables it and shows the next level.
	/// </summary>
	protected bool waitingConfirmation
	{
		get{return m_waitingConfirmation;}
		set
		{
			if(value == true)
			{
				m_upgradeButton.EnableButton(false);
				m_upgradeButton.SetText(Language.Get("ui_buttontext_confirm", LangSection.Game));
			}
			else
			{
				m_upgradeButton.EnableButton(true);
				int afterLvl = m_eventMission.m_tokenLevel + 1;
				m_upgradeButton.SetText(string.Format(Language.Get("event_instadress_upgradebtntxt", LangSection.Events), afterLvl));
			}

			m_waitingConfirmation = value;
		}
	}

	public override void Init ()
	{
		if( MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CNY_2021") == false )
		{
			Destroy(gameObject);
			return;
		}

		EventMission eventMission = null;
		if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtCnyCollectPackets, out eventMission))
		{
			m_eventMission = eventMission as EvtCnyCollectPackets;
		}

		m_upgradeButton.Init();
		gameObject.SetActive(false);
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive(true);
		
		// Resets to the first step each time the pop-up opens.
		waitingConfirmation = false;
		
		PopulateInfo();
	}
	
	/// <summary>
	/// Refreshes the previews without resetting the confirmation state.
	/// </summary>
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
		// The first click only switches the button to confirm mode.
		if(waitingConfirmation == false)
		{
			waitingConfirmation = true;
			return;
		}

		// Example: at level 4, afterLvl is 5, and the cost is GetGemUpgradeTokenCost(5).
		int afterLvl = m_eventMission.m_tokenLevel + 1;
		int costGem = m_eventMission.GetGemUpgradeTokenCost(afterLvl);

		if(ManagerBase<PlayerManager>.Instance.m_gem >= costGem)
		{
			ManagerBase<PlayerManager>.Instance.AddGems(-costGem, true);
			m_eventMission.UpgradeTokenLevel();
			
			// The reveal opens in Switch style at max level and in SwitchKeep style otherwise.
			if(m_eventMission.IsMaxTokenLvl) ManagerBase<StageManagerUI>.Instance.DisplayCnyTokenUpgDiscoverPopUp(StageManagerUI.POP_STYLE.Switch);
			else ManagerBase<StageManagerUI>.Instance.DisplayCnyTokenUpgDiscoverPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
		}
		else
		{
			// Gems still needed. For example, a cost of 80 with 35 gems gives 45.
			int requiredGem = costGem - ManagerBase<PlayerManager>.Instance.m_gem;
			ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(requiredGem, StageManagerUI.POP_STYLE.SwitchKeep);
		}
	}

	private void PopulateInfo()
	{
		int afterLvl = m_eventMission.m_tokenLevel + 1;

		m_afterLvlTxt.text = string.Format( Language.Get("ui_textformat_level", LangSection.Game), afterLvl);
		m_afterReceiveTxt.text = string.Format(Language.Get("event_cny_receive_tokens", LangSection.Events), m_eventMission.GetTokenAmount(afterLvl));
			
		// The max marker replaces the upgrade button once the top level is reached, and the
		// afterLvl previews are still written.
		if(m_eventMission.IsMaxTokenLvl)
		{
			m_maxButton.SetActive(true);
			m_upgradeButton.gameObject.SetActive(false);
		} 
		else
		{
			m_maxButton.SetActive(false);
			m_upgradeButton.gameObject.SetActive(true);
			m_buttonTxt.text = string.Format(Language.Get("event_instadress_upgradebtntxt", LangSection.Events), afterLvl);
			m_costIconTxt.SetText(m_eventMission.GetGemUpgradeTokenCost(afterLvl).ToString());
		}
	}
}
