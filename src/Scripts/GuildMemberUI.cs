/*
 * Shows the player's guild in a popup: a top panel with emblem, name, greeting, member count and
 * affection points, over a scrolling list drawn from a pool of 20 member rows built once in Init.
 * Open hooks three GuildManager events so the panel redraws while it is shown, and Close unhooks
 * them. Open also starts a per-frame affection timer, which ends when Close deactivates the
 * object. Member rows call back here for their settings menu, which closes itself three seconds
 * after the last click, and for the affection particle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GuildMemberUI : PopUpBase
{
	#region Top Panel

	[Header("Top Panel")]

	public GuildEmblemIcon m_emblemIcon;
	public IconText m_guildNameIconTxt;
	public tk2dTextMesh m_greetingTxt;
	public tk2dTextMesh m_memberCountTxt;
	public ButtonBase m_detailButton;

	public tk2dTextMesh m_affectionTxt; public tk2dTextMesh m_affectionTimerTxt;
	public Transform m_lightSeedIcon;

	public ButtonBase m_requestButton;
	public ButtonBase m_helpButton;
	public ReminderUIScript m_requestReminder;

	#endregion

	#region Scroll Area properties

	[Header("Scroll Area properties")]
	public tk2dUIScrollableArea m_scrollableArea;
	public GameObject m_guildMemberItemUISample;
	public Transform m_container;
	public ParticleSystem m_affectionParticle;

	#endregion

	/// <summary>
	/// Rows are reused and never added after Init, so the pool size caps how many members can be
	/// listed.
	/// </summary>
	private List<GuildMemberItemUI> m_memberItemUIList = new List<GuildMemberItemUI>();
	public float m_yGap = 2f;
	/// <summary>
	/// The row whose settings menu is open, or null; only one menu is open at a time.
	/// </summary>
	private GuildMemberItemUI m_lastClickedUI;
	private float m_closeLeaderOptionsTime;
	private Coroutine m_displayLeaderOption;

	/// <summary>
	/// Non-null while the warning flash runs, so repeated calls don't stack flashes.
	/// </summary>
	private Coroutine m_notEnoughLightSeedRoutine;
	private bool m_isAnimatingLightSeedTxt = false;

	public override void Init() 
	{
		PopulateItemUI();

		m_detailButton.Init();

		m_requestButton.Init();
		m_helpButton.Init();
		m_requestReminder.DeactivateReminder();

		gameObject.SetActive(false);
	}

	public override void Open()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		// Each handler added here must be removed in Close, or a second Open would add it twice.
		ManagerBase<GuildManager>.Instance.m_onUpdateGuildInfoUI += PopulateGuildInfo;
		ManagerBase<GuildManager>.Instance.m_onUpdateMemberInfoUI += PopulateMemberInfo;
		ManagerBase<GuildManager>.Instance.m_onUpdateAffectionUI += UpdateAffectionPoint;

		// Activated before StartCoroutine, since Unity cannot start coroutines on an inactive
		// object.
		gameObject.SetActive(true);

		StartCoroutine(AffectionTimerRoutine());

		UpdateAffectionPoint();
		PopulateGuildInfo();
		PopulateMemberInfo();
	}

	public override void Focus()
	{
	}

	public override bool Close()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		ManagerBase<GuildManager>.Instance.m_onUpdateGuildInfoUI -= PopulateGuildInfo;
		ManagerBase<GuildManager>.Instance.m_onUpdateMemberInfoUI -= PopulateMemberInfo;
		ManagerBase<GuildManager>.Instance.m_onUpdateAffectionUI -= UpdateAffectionPoint;

		for (int i = 0; i < m_memberItemUIList.Count; i++)
		{
			m_memberItemUIList[i].SetActive(false);
		}

		// Deactivating also stops AffectionTimerRoutine and any running settings-menu countdown.
		gameObject.SetActive(false);
		return true;
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickGuildDetail()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayGuildDetailPopUp(ManagerBase<GuildManager>.Instance.MyMember.m_positionType, StageManagerUI.POP_STYLE.Stack);
	}

	public void PlayParticle(GuildMemberItemUI itemUI)
	{
		m_affectionParticle.gameObject.transform.position = itemUI.m_affectionEffectPoint.position;
		m_affectionParticle.Play();
	}

	private void PopulateItemUI()
	{
		// The sample is active while cloning so the copies start active, then it is hidden so only
		// the clones show.
		m_guildMemberItemUISample.SetActive(true);

		for (int i = 0; i < 20; i++)
		{
			GameObject go = Instantiate(m_guildMemberItemUISample);
			go.transform.parent = m_container;
			// With the default gap of 2, row 3 sits 6 units below the sample.
			go.transform.position = m_guildMemberItemUISample.transform.position + Vector3.down * m_yGap * i;

			GuildMemberItemUI itemUI = go.GetComponent<GuildMemberItemUI>();
			itemUI.Init();

			m_memberItemUIList.Add(itemUI);
		}

		m_guildMemberItemUISample.SetActive(false);

		if (m_memberItemUIList.Count > 0)
		{
			m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
		}
	}

	void UpdateAffectionPoint()
	{
		m_affectionTxt.text = ManagerBase<GuildManager>.Instance.CurrAffectionPointFormat;
	}

	public void WarnNotEnoughAffection()
	{
		if (m_notEnoughLightSeedRoutine == null)
		{
			m_notEnoughLightSeedRoutine = StartCoroutine(WarnNotEnoughAffectionRoutine());
		}
	}

	IEnumerator WarnNotEnoughAffectionRoutine()
	{
		// Shakes the label, then flashes it red and white six times at 0.02 seconds per colour,
		// about 0.24 seconds in all.
		m_affectionTxt.transform.DOPunchPosition(new Vector3(0, 0.2f), 0.25f, 5, 0.5f, false);

		for (int i = 0; i < 6; i++)
		{
			m_affectionTxt.color = Color.red;
			yield return new WaitForSeconds(0.02f);

			m_affectionTxt.color = Color.white;
			yield return new WaitForSeconds(0.02f);
		}

		m_affectionTxt.color = Color.white;
		m_notEnoughLightSeedRoutine = null;
	}

	private void PopulateGuildInfo()
	{
		int[] emblemData = ManagerBase<GuildManager>.Instance.EmblemData;

		// Only the leader sees the request button.
		m_requestButton.gameObject.SetActive(ManagerBase<GuildManager>.Instance.MyMember.m_positionType == GuildMember.POSITION_TYPE.Leader);
		if (ManagerBase<GuildManager>.Instance.GuildRequestAvailable)
			m_requestReminder.ActivateReminder();
		else
			m_requestReminder.DeactivateReminder();

		m_emblemIcon.Init(emblemData[0], emblemData[1], emblemData[2], emblemData[3]);
		m_guildNameIconTxt.SetText(ManagerBase<GuildManager>.Instance.GuildName);
		m_greetingTxt.text = ManagerBase<GuildManager>.Instance.GuildGreeting;
		m_memberCountTxt.text = ManagerBase<GuildManager>.Instance.MyGuild.MemberCountTxtFormat;
	}

	private void PopulateMemberInfo()
	{
		// Works on a copy, so the removals below leave GuildManager's list untouched.
		List<GuildMember> memberList = new List<GuildMember>();
		List<GuildMember> temp = ManagerBase<GuildManager>.Instance.MyGuild.m_guildMemberList;

		for (int i = 0; i < temp.Count; i++)
		{
			memberList.Add(temp[i]);
		}

		// Row 0 holds the local player, who is taken out of the copy so they aren't listed twice.
		for (int i = 0; i < memberList.Count; i++)
		{
			if (ManagerBase<GuildManager>.Instance.MyMember == memberList[i])
			{
				m_memberItemUIList[0].SetMember(memberList[i]);
				memberList.RemoveAt(i);
				break;
			}
		}

		// Other members fill rows 1 onward in list order, and leftover rows are hidden. A guild of
		// five fills rows 0 to 4 and hides rows 5 to 19; at most 19 other members appear.
		for (int i = 1; i < m_memberItemUIList.Count; i++)
		{
			if (memberList.Count > 0)
			{
				m_memberItemUIList[i].SetMember(memberList[0]);
				memberList.RemoveAt(0);
			}
			else
			{
				m_memberItemUIList[i].SetActive(false);
			}
		}

		if (m_memberItemUIList.Count > 0)
		{
			m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
		}
	}

	public void OnClickSettingBtn(GuildMemberItemUI itemUI)
	{
		// Clicking the row whose menu is already open closes it and stops the countdown.
		if (m_lastClickedUI == itemUI)
		{
			m_lastClickedUI.m_btnContainer.SetActive(false);
			m_lastClickedUI = null;
			StopCoroutine(m_displayLeaderOption);
			m_displayLeaderOption = null;
			return;
		}

		if (m_lastClickedUI != null)
		{
			m_lastClickedUI.m_btnContainer.SetActive(false);
		}

		itemUI.m_btnContainer.SetActive(true);

		m_lastClickedUI = itemUI;

		// Each click restarts the three-second countdown. A countdown that is already running is
		// reused, since it reads this field every frame.
		m_closeLeaderOptionsTime = 3f;

		if (m_displayLeaderOption == null)
		{
			m_displayLeaderOption = StartCoroutine(CloseSettingBtnRoutine());
		}
	}

	public void OnClickRequest()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayGuildRequestPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	public void OnClickGuildEdit()
	{
		if (ManagerBase<GuildManager>.Instance.MyMember.m_positionType != GuildMember.POSITION_TYPE.Leader)  // only leader can edit
			return;

		ManagerBase<StageManagerUI>.Instance.DisplayGuildEditPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	public void OnClickHelp()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayGuildMemberHelpPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	IEnumerator CloseSettingBtnRoutine()
	{
		while (m_closeLeaderOptionsTime > 0)
		{
			m_closeLeaderOptionsTime -= Time.deltaTime;
			yield return null;
		}

		m_lastClickedUI.m_btnContainer.SetActive(false);
		m_lastClickedUI = null;

		m_displayLeaderOption = null;
	}

	IEnumerator AffectionTimerRoutine()
	{
		// Visibility is set before the loop and then kept in step each frame: the label shows the
		// timer text while affection is below max and is hidden at max. The loop has no exit; it
		// stops when the object is deactivated.
		if (ManagerBase<GuildManager>.Instance.IsAffectionMax == false)
		{
			m_affectionTimerTxt.gameObject.SetActive(true);
		}
		else
		{ 
			m_affectionTimerTxt.gameObject.SetActive(false);
		}

		while (true)
		{
			if (ManagerBase<GuildManager>.Instance.IsAffectionMax == false)
			{
				if (!m_affectionTimerTxt.gameObject.activeSelf)
				{
					m_affectionTimerTxt.gameObject.SetActive(true);
				}

				m_affectionTimerTxt.text = ManagerBase<GuildManager>.Instance.AffectionTimerFormatTxt;
			}
			else
			{
				if (m_affectionTimerTxt.gameObject.activeSelf)
				{
					m_affectionTimerTxt.gameObject.SetActive(false);
				}
			}

			yield return null;
		}
	}
}
