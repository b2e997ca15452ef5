/*
 * Pop-up that shows the fairy cookie's current and next level with the cookies each level yields,
 * and spends gems to upgrade it. Init binds the collect-cookie event mission. Open resets the
 * two-press confirmation and fills the texts, and Focus refills them. The first upgrade press only
 * arms the confirmation. The second pays the next level's gem cost, upgrades through the mission
 * and switches to the discover pop-up, or opens the not-enough-gems pop-up with the shortfall.
 */
using UnityEngine;
using DG.Tweening;

public class ChristmasCookieUpgradePopUp : PopUpBase 
{
	/// <summary>
	/// Two-press upgrade guard: true after the first press, when the button shows the confirm text.
	/// False restores the upgrade label for the next level, e.g. level 4 when m_cookieLvl is 3.
	/// </summary>
	protected bool waitingConfirmation
	{
		get { return m_waitingConfirmation; }
		set
		{
			if(value)
			{
				m_upgradeButton.EnableButton(false);
				m_upgradeButton.SetText(Language.Get("ui_buttontext_confirm", "Game"));
			}
			else
			{
				m_upgradeButton.EnableButton(true);
				int lvl = m_eventMission.m_cookieLvl + 1;
				m_upgradeButton.SetText(string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), lvl));
			}

			m_waitingConfirmation = value;
		}
	}

	public UpgradeButton m_upgradeButton;
	public GameObject m_maxButton;
	public tk2dTextMesh m_buttonTxt;
	public IconText m_costIconTxt;

	[Header("Before")]
	public tk2dTextMesh m_beforeLvlTxt;
	public tk2dTextMesh m_beforeReceiveTxt;

	[Header("After")]
	public tk2dTextMesh m_afterLvlTxt;
	public tk2dTextMesh m_afterReceiveTxt;

	private EvtChristmasCollectCookie m_eventMission;
	private bool m_isGemObtainTxtAnimating;
	private bool m_waitingConfirmation;

	/// <summary>
	/// Returns right after Destroy so no further setup runs while the event is inactive. A failed
	/// lookup leaves m_eventMission null, and the other methods all read it, so they rely on this
	/// lookup succeeding.
	/// </summary>
	public override void Init()
	{
		if(!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2019"))
		{
			Destroy(gameObject);
			return;
		}

		EventMission eventMission = null;
		if(ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out eventMission))
		{
			m_eventMission = eventMission as EvtChristmasCollectCookie;
		}

		m_upgradeButton.Init();
		gameObject.SetActive(false);
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		gameObject.SetActive(true);
		// Each opening starts unarmed, so a confirmation armed on an earlier visit does not carry
		// over into this one.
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

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickUpgrade()
	{
		if(!waitingConfirmation)
		{
			waitingConfirmation = true;
			return;
		}

		int lvl = m_eventMission.m_cookieLvl + 1;
		// The cost is for the target level, one above the current level. For example, a cost of 50
		// with 30 gems takes the else branch and asks for 20 more.
		int gemCost = m_eventMission.GetGemUpgradeFairyCookieCost(lvl);

		if(ManagerBase<PlayerManager>.Instance.m_gem >= gemCost)
		{
			ManagerBase<PlayerManager>.Instance.AddGems(-gemCost, true);
			m_eventMission.UpgradeFairyCookie();

			if(m_eventMission.IsMaxCookieLvl)
				ManagerBase<StageManagerUI>.Instance.DisplayChristmasCookieUpgDiscoverPopUp(StageManagerUI.POP_STYLE.Switch);
			else
				ManagerBase<StageManagerUI>.Instance.DisplayChristmasCookieUpgDiscoverPopUp(StageManagerUI.POP_STYLE.SwitchKeep);
		}
		else
		{
			int gemAmountNeeded = gemCost - ManagerBase<PlayerManager>.Instance.m_gem;
			ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(gemAmountNeeded, StageManagerUI.POP_STYLE.SwitchKeep);
		}
	}

	private void PopulateInfo()
	{
		// With m_cookieLvl 2, the before side shows level 2 and its yield, and the after side and
		// cost use level 3.
		int lvl = m_eventMission.m_cookieLvl + 1;

		m_beforeLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_cookieLvl);
		m_beforeReceiveTxt.text = string.Format(Language.Get("event_christmas_receive_cookies", "Events"), m_eventMission.GetCookiePointAmount((int)m_eventMission.m_cookieLvl, false));

		m_afterLvlTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), lvl);
		m_afterReceiveTxt.text = string.Format(Language.Get("event_christmas_receive_cookies", "Events"), m_eventMission.GetCookiePointAmount(lvl, false));

		// At max level only the max marker shows. Otherwise the upgrade button shows with the next
		// level's label and gem cost.
		if(m_eventMission.IsMaxCookieLvl)
		{
			m_maxButton.SetActive(true);
			m_upgradeButton.gameObject.SetActive(false);
		}
		else
		{
			m_maxButton.SetActive(false);
			m_upgradeButton.gameObject.SetActive(true);

			m_buttonTxt.text = string.Format(Language.Get("event_instadress_upgradebtntxt", "Events"), lvl);
			m_costIconTxt.SetText(m_eventMission.GetGemUpgradeFairyCookieCost(lvl).ToString()); 
		}
	}
}
