/*
 * Runs the event's main screen: token balance, a dress set and a mini chest bought with tokens or
 * diamonds, a material shop, and a time-left label. Init destroys the popup when the event is
 * inactive; otherwise it caches the event mission and initialises the child panels with it. Open
 * refreshes content, starts the countdown and, before the grace period, shows an intro panel until
 * Continue is pressed. Purchases go through the mission, and its completion callback refreshes the
 * whole screen. Closing once the grace period has begun opens a last-chance popup instead of
 * closing.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class EvmevanDayMainPopUp : PopUpBase
{
	//intro panel
	[Header("Main Panel")]
	public GameObject m_introAnyaPanel;
	public GameObject m_contentPanel;

	[Header("Intro Anya Panel")]
	public AvatarCustomController[] m_customSpineList;
	public SpriteRenderer m_introBgSprite;

	//cache
	private bool m_canClickContinue;
	/// <summary>
	/// Set only by OnClickContinue and never cleared, so the intro appears at most once for this
	/// popup instance.
	/// </summary>
	private bool m_introDress = false;

	//Top Panel
	[Header("Top Panel")]
	public tk2dTextMesh m_timeLeftTxt;
	public tk2dTextMesh m_tokenPointTxt;

	//Dress Panel
	[Header("Dress Panel")]
	public EventDressSetItemUI m_dressSetItemUI;
	public EvtMiniChestItemUI m_miniChestItemUI;
	public EvmevanDayMaterialShopPage m_materialShop;

	//cache
	private EvtEvmevanDayCollectToken m_eventMission = null;
	private bool m_animIsPlaying;

	public override void Init()
	{
		//To make sure that this won't work if the event has passed grace period
		if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EVMEVAN_DAY_2020"))
		{
			//destroy here if event is inactive
			Destroy(gameObject);
			return;
		}

		//fetch the event mission
		EventMission mission = null;
		if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken, out mission))
		{
			m_eventMission = mission as EvtEvmevanDayCollectToken;
		}

		PopulateContent();

		// PopulateContent activates the object to initialise the children, so this line is what
		// leaves the popup hidden until Open.
		gameObject.SetActive(false);
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		gameObject.SetActive(true);

		UpdateMainContent();

		// Close deactivates the object, which stops this coroutine, so reopening starts a single
		// fresh countdown.
		StartCoroutine(TimeUpdate());

		//add introduction panel
		if (!m_introDress && MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod("EVMEVAN_DAY_2020"))
		{
			m_contentPanel.SetActive(false);
			m_introAnyaPanel.SetActive(true);

			// The avatars are re-initialised each time the intro is shown.
			for (int i = 0; i < m_customSpineList.Length; i++)
			{
				m_customSpineList[i].Init();
			}

			Color tempColor = m_introBgSprite.color;
			tempColor.a = 0f;
			m_introBgSprite.color = tempColor;

			// Fades the background from alpha 0 to 1 over two seconds. m_canClickContinue turns
			// true only on completion, so Continue does nothing during the fade.
			DOTween.ToAlpha(() => m_introBgSprite.color, x => m_introBgSprite.color = x, 1f, 2f).SetEase(Ease.OutSine).OnComplete(() =>
			{
				m_canClickContinue = true;
			});
		}
		else
		{
			m_contentPanel.SetActive(true);
			m_introAnyaPanel.SetActive(false);
		}
	}

	public override void Focus()
	{
		UpdateMainContent();
	}

	public override bool Close()
	{
		//close
		gameObject.SetActive(false);

		return true;
	}

	private void PopulateContent()
	{
		gameObject.SetActive(true);
		m_dressSetItemUI.Init(OnClickPurchaseDressSet);
		m_miniChestItemUI.Init(OnClickPurchaseMiniChest);
		m_materialShop.Init(m_eventMission);
	}

	private void UpdateMainContent()
	{
		// Re-reads the balance, prices, chest level and chest data from the mission, so calling
		// this after any purchase updates every panel.
		m_tokenPointTxt.text = m_eventMission.m_tokenPoints.ToString();

		m_miniChestItemUI.UpdateContent((int)m_eventMission.m_tokenPoints, m_eventMission.GetMiniChestDiamondPrice, m_eventMission.GetMiniChestPrice(), (int)m_eventMission.m_miniChestLvl, m_eventMission.GetMiniChestData());

		m_dressSetItemUI.UpdateContent((int)m_eventMission.m_tokenPoints, m_eventMission.GetDressSetDiamondPrice, m_eventMission.DressSetTokenCost);

		m_materialShop.UpdateMaterialItemUI();
	}

	public void OnClickCheat()
	{
	}

	private IEnumerator TimeUpdate()
	{
		GameEventManager.Event missionEvt = MonoSingleton<GameEventManager>.Instance.GetEvent("EVMEVAN_DAY_2020");
		if (missionEvt == null)
		{
			m_timeLeftTxt.color = Color.red;
			m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");
			yield break;
		}

		m_timeLeftTxt.text = Language.Get("ui_text_syncing", "Game");
		// Waits each frame for server time, because the countdown below is measured against
		// ServerUtcTime.
		while (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			yield return null;
		}

		System.TimeSpan dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
		int dayRemain = missionEvt.RemainingDay;

		string labelStr = Language.Get("ui_text_timeleft", "Game");
		string timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), missionEvt.RemainingDay);
		string format = "{0}: {1}";
		m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

		while (true)
		{
			if (missionEvt == null) //data is null, probably an event switch, please refresh
			{
				m_timeLeftTxt.text = string.Format(format, labelStr, Language.Get("ui_text_syncing", "Game"));
				break;
			}
			//last days
			else if (missionEvt.RemainingDay < 1)
			{
				// Under a day left, the label shows the gap to the grace date: 2 h 15 min 4 s
				// reads 02:15:04. Hours drops whole days, so the format holds only below one day.
				dt = missionEvt.m_graceDate - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
				if (dt.TotalSeconds > 0)
				{
					timeStr = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
					m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);
				}
				else
				{
					// After the grace date the text turns red and the loop stops; only reopening
					// restarts it.
					m_timeLeftTxt.color = Color.red;
					m_timeLeftTxt.text = Language.Get("ui_text_lastchance", "Game");

					break;
				}
			}
			//just update days
			else if (missionEvt.RemainingDay != dayRemain)
			{
				// Reformats only when the day count changes, such as from 4 to 3.
				timeStr = string.Format(Language.Get("ui_textformat_days", "Game"), missionEvt.RemainingDay);
				m_timeLeftTxt.text = string.Format(format, labelStr, timeStr);

				dayRemain = missionEvt.RemainingDay;
			}

			yield return new WaitForSeconds(1f);
		}
	}

	public void OnClickContinue()
	{
		// Ignored until the intro background fade completes.
		if (!m_canClickContinue) return;

		if (m_introAnyaPanel == null) return;

		m_introDress = true;

		m_introAnyaPanel.SetActive(false);
		// From here on, Open skips the intro and shows the content panel directly.
		m_contentPanel.SetActive(true);
	}

	private void OnClickPurchaseDressSet(bool withDiamond, int dressId)
	{
		// UpdateMainContent runs only when the mission invokes the callback, so the tokens and
		// prices change once it reports the purchase done.
		m_eventMission.BuyEventDressSet(dressId, withDiamond, () => {
			UpdateMainContent();
		});
	}

	private void OnClickPurchaseMiniChest(bool withDiamond)
	{
		m_eventMission.BuyMiniChest(withDiamond, () => {

			UpdateMainContent();
		});
	}

	public void OnClickClose()
	{
		//close
		if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActiveBeforeGracePeriod(
			"EVMEVAN_DAY_2020"))
		{
			// During the grace period, the close button stacks the last-chance popup over this one
			// instead of closing it.
			ManagerBase<StageManagerUI>.Instance.DisplayEventLastChancePopUp(m_eventMission, StageManagerUI.POP_STYLE.Stack);
			return;
		}

		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
}
