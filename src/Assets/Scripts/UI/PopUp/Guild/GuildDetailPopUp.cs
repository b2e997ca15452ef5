/*
 * Shows the player's own guild in a pop-up: its emblem, name, greeting, stats and creation date,
 * plus Leave and Edit buttons. Open and Focus both refill every field from GuildManager's current
 * guild data, so the view matches that data each time the pop-up is shown or regains focus.
 * SetPosition should be called before Open, because the refill uses the stored position to decide
 * whether the Edit button shows.
 */
using UnityEngine;

public class GuildDetailPopUp : PopUpBase
{
	// UI component
	public GuildEmblemIcon	m_guildEmblemIcon;
	public IconText			m_guildNameIconTxt;
	public tk2dTextMesh		m_guildDescTxt;

	public tk2dTextMesh		m_avgSpeedTxt;
	public tk2dTextMesh		m_lightSeedTxt;
	public tk2dTextMesh		m_memberCountTxt;
	public tk2dTextMesh		m_lastActiveTxt;
	public tk2dTextMesh		m_dateCreatedTxt;
	public ButtonBase		m_leaveButton;
	public ButtonBase		m_editButton;

	// pop up type
	GuildMember.POSITION_TYPE m_viewType;

	Guild m_guildData;

	public override void Init ()
	{
		m_leaveButton.Init();
		m_editButton.Init();
		
		// Starts hidden; only Open makes it visible.
		gameObject.SetActive(false);
	}

	public override void Open ()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_OPEN );
		gameObject.SetActive(true);

		PopulateInfo();
	}

	public override void Focus ()
	{
		// Refills on refocus so any change to GuildManager's guild data since Open is shown.
		PopulateInfo();
	}

	public override bool Close ()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_CLOSE );
		gameObject.SetActive(false);

		return true;
	}

	public void SetPosition( GuildMember.POSITION_TYPE postionType )
	{
		m_viewType = postionType;
	}
	
	// -------------------------------------
	//				Library
	// -------------------------------------
	void PopulateInfo()
	{
		// emblem
		int[]	emblemArray = ManagerBase<GuildManager>.Instance.EmblemData;
		// EmblemData must hold at least four entries, or this throws IndexOutOfRangeException.
		m_guildEmblemIcon.Init( emblemArray[0], emblemArray[1], emblemArray[2], emblemArray[3] );
		
		// guild data
		m_guildData = ManagerBase<GuildManager>.Instance.MyGuild;
		m_guildNameIconTxt.SetText(m_guildData.m_guildName);
		m_guildDescTxt.text = m_guildData.m_guildGreeting;

		m_avgSpeedTxt.text = m_guildData.AverageLvlTxtFormat;
		m_lightSeedTxt.text = m_guildData.AvgLightSeedGenerationTxtFormat;
		m_memberCountTxt.text = m_guildData.MemberCountTxtFormat;
		m_lastActiveTxt.text = m_guildData.LastActiveTxtFormat;
		m_dateCreatedTxt.text = ManagerBase<GuildManager>.Instance.GetDateFormat( m_guildData.m_dateCreated );

		// Only Leader and NormalMember are handled; any other position leaves the Edit button as
		// it was.
		switch( m_viewType )
		{
			case GuildMember.POSITION_TYPE.Leader:
				m_editButton.gameObject.SetActive(true);
				break;
			case GuildMember.POSITION_TYPE.NormalMember:
				m_editButton.gameObject.SetActive(false);
				break;
		}
	}

	// -------------------------------------
	//				Listener
	// -------------------------------------
	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	public void OnClickLeave()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayGuildLeavePopUp( m_viewType, StageManagerUI.POP_STYLE.SwitchKeep );
	}

	public void OnClickEdit()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayGuildEditPopUp( StageManagerUI.POP_STYLE.SwitchKeep );
	}
}
