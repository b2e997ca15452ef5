/*
 * Card for one Christmas dress set, pairing a body dress in panel 0 with its head dress in panel
 * 1, each with a skin preview, cookie cost and fav count. Init resolves both dresses from
 * AvatarManager and fills the panels. UpdateContent then swaps each panel between its price and
 * owned views and reads fav counts through m_christmasMainPopUp, whose m_eventMission must already
 * be set.
 */
using UnityEngine;
using Spine.Unity;

public class ChristmasMainItemUI : MonoBehaviour 
{
	/// <summary>
	/// One dress panel; the hidden fields keep the bound dress, its cookie cost and its fav count
	/// alongside the texts showing them.
	/// </summary>
	[System.Serializable]
	public class ChildPanelUI
	{
		public SkeletonAnimation m_spineAnim;
		public ButtonBase m_panelButton;
		public IconText m_cookieIconTxt;
		public IconText m_favCountIconTxt;

		public GameObject m_pricePanel;
		public GameObject m_ownedPanel;

		[HideInInspector]
		public Dress m_dress;
		[HideInInspector]
		public int m_cookieNeeded;
		[HideInInspector]
		public int m_favCount;

		public void Init(Dress dressData)
		{
			m_dress = dressData;
			m_panelButton.Init();

			ManagerBase<AvatarManager>.Instance.SetSkin(m_spineAnim, m_dress.m_dressData);
		}

		public void SetCookiePointNeeded(int point)
		{
			m_cookieNeeded = point;
			m_cookieIconTxt.SetText(m_cookieNeeded.ToString());
		}

		public void SetFavCount(int favCount)
		{
			m_favCount = favCount;
			m_favCountIconTxt.SetText(m_favCount.ToString());
		}

		public void UpdateContent()
		{
			m_ownedPanel.SetActive(m_dress.m_owned);
			m_pricePanel.SetActive(!m_dress.m_owned);
		}
	}

	public ChristmasMainPopUp m_christmasMainPopUp;

	public ChildPanelUI[] m_panelList;
	public tk2dTextMesh m_dressSetNameTxt;

	private ChristmasEvtDressData m_data;

	public void Init(ChristmasEvtDressData data)
	{
		m_data = data;

		Dress dressBody = ManagerBase<AvatarManager>.Instance.GetDress(m_data.m_dressData.m_id, m_data.m_dressData.m_dressType);
		Dress dressHead = ManagerBase<AvatarManager>.Instance.GetDress(m_data.m_headDressData.m_id, m_data.m_headDressData.m_dressType);

		m_panelList[0].Init(dressBody);
		m_panelList[0].SetCookiePointNeeded((int)m_data.m_bodyDressCost);

		m_panelList[1].Init(dressHead);
		m_panelList[1].SetCookiePointNeeded((int)m_data.m_headDressCost);

		// The set-name key is built from the body dress id, e.g. id 3 gives
		// event_christmas_dresssetname3.
		m_dressSetNameTxt.text = Language.Get(string.Format("event_christmas_dresssetname{0}", m_data.m_dressData.m_id), "Events");

		UpdateContent();
	}

	public void UpdateContent()
	{
		m_panelList[0].UpdateContent();
		m_panelList[0].SetFavCount(m_christmasMainPopUp.m_eventMission.GetFavCount(m_panelList[0].m_dress));

		m_panelList[1].UpdateContent();
		m_panelList[1].SetFavCount(m_christmasMainPopUp.m_eventMission.GetFavCount(m_panelList[1].m_dress));
	}

	public void OnClickDressPanel()
	{
	}

	public void OnClickHeadDressPanel()
	{
	}
}
