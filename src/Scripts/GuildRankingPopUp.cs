/*
 * Guild ranking popup. Init builds 100 reusable rows in the scroll container plus one separate row
 * for the player's guild, and Open fills them from GuildManager's ranking list. Rows past the
 * list's length are hidden, and entries past the hundredth are not shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildRankingPopUp : PopUpBase
{
	public tk2dUIScrollableArea m_scrollableArea;
	public float m_yGap;
	public GameObject m_guildRankingItemUISample;
	public GameObject m_container;
	public GameObject m_playerGuildUIPoint;

	GuildRankingItemUI m_playerGuildRankingItemUI;
	List<GuildRankingItemUI> m_guildRankingItemUIList = new List<GuildRankingItemUI>();

	public override void Init()
	{
		PopulateItemUI();

		gameObject.SetActive(false);
	}

	public override void Open()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		gameObject.SetActive(true);

		UpdateUIItem();
	}

	public override void Focus()
	{
	}

	public override bool Close()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

		gameObject.SetActive(false);

		return true;
	}

	void PopulateItemUI()
	{
		// Activated while building; Init hides it again afterwards.
		gameObject.SetActive(true);

		for (int i = 0; i < 100; i++)
		{
			GameObject go = Instantiate(m_guildRankingItemUISample, m_container.transform) as GameObject;
			GuildRankingItemUI itemUI = go.GetComponent<GuildRankingItemUI>();

			m_guildRankingItemUIList.Add(itemUI);
		}

		GameObject myGuildRankingGo = Instantiate(m_guildRankingItemUISample, m_playerGuildUIPoint.transform) as GameObject;
		GuildRankingItemUI myGuildRankingUI = myGuildRankingGo.GetComponent<GuildRankingItemUI>();
		m_playerGuildRankingItemUI = myGuildRankingUI;
		// The player's row is placed at its own anchor point rather than in the scroll list.
		m_playerGuildRankingItemUI.transform.localPosition = Vector3.zero;

		m_guildRankingItemUISample.SetActive(false);

		ArrangeUIItem();
	}

	void UpdateUIItem()
	{
		List<GuildRanking> ranking = ManagerBase<GuildManager>.Instance.m_guildRanking;

		for (int i = 0; i < m_guildRankingItemUIList.Count; i++)
		{
			if (i < ranking.Count)
			{
				m_guildRankingItemUIList[i].gameObject.SetActive(true);
				m_guildRankingItemUIList[i].Init(ranking[i]);
			}
			else
			{
				m_guildRankingItemUIList[i].gameObject.SetActive(false);
			}
		}

		// Passed false so the player's row gets no top-list tint.
		m_playerGuildRankingItemUI.Init(ManagerBase<GuildManager>.Instance.m_playerGuildRanking, false);
	}

	void ArrangeUIItem()
	{
		for (int i = 0; i < m_guildRankingItemUIList.Count; i++)
			m_guildRankingItemUIList[i].transform.position = m_guildRankingItemUISample.transform.position + Vector3.down * m_yGap * i;

		if (m_guildRankingItemUIList.Count > 0)
		{
			// Scroll length is measured here at build time, not again when rows are filled.
			m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
		}
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
}
