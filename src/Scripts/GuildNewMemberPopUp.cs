/*
 * Lists the names of newly found guild members in a popup and pays a light seed reward sized by
 * how many there are. Init builds 19 reusable name rows from a hidden sample, and Open fills them
 * and resets m_collected. The reward is paid once per opening, either by the collect button or, if
 * that was not pressed, when the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildNewMemberItemUI : MonoBehaviour
{
	public UnityEngine.UI.Text m_name;

	public void SetName(string text)
	{
		m_name.text = text;
	}
}

public class GuildNewMemberPopUp : PopUpBase
{
	public tk2dUIScrollableArea m_scrollableArea;
	public GameObject m_guildNewMemberItemSample;
	public Transform m_container;
	public ButtonBase m_collectButton;
	public tk2dTextMesh m_bonusRewardTxt;

	private List<GuildNewMemberItemUI> m_itemUIList = new List<GuildNewMemberItemUI>();
	public float m_yGap = 1f;

	/// <summary>
	/// True once this opening's reward has been paid; Close checks it so that collecting and then
	/// closing pays only once.
	/// </summary>
	private bool m_collected = false;

	public override void Init()
	{
		// The sample is hidden first, so CreateItemUI activates each clone itself.
		m_guildNewMemberItemSample.SetActive(false);

		m_collectButton.Init();

		PopulateItemUI();
	}

	void CreateItemUI()
	{
		GameObject go = Instantiate(m_guildNewMemberItemSample, m_container) as GameObject;
		go.SetActive(true);
		GuildNewMemberItemUI itemUI = go.GetComponent<GuildNewMemberItemUI>();

		m_itemUIList.Add(itemUI);
	}

	void Arrange()
	{
		for (int i = 0; i < m_itemUIList.Count; i++)
		{
			// Rows step down from the sample by m_yGap; with the default gap of 1, row 4 sits 4
			// units below.
			m_itemUIList[i].transform.position = m_guildNewMemberItemSample.transform.position + Vector3.down * m_yGap * i;
		}
	}

	private void PopulateItemUI()
	{
		for (int i = 0; i < 19; i++)
			CreateItemUI();

		Arrange();
	}

	public void PopulateInfo()
	{
		List<string> newMemberName = ManagerBase<GuildManager>.Instance.m_newMembersFound;

		for (int i = 0; i < m_itemUIList.Count; i++)
		{
			// Names beyond the 19 rows are not shown, and rows past the name count are hidden.
			if (i < newMemberName.Count)
			{
				m_itemUIList[i].gameObject.SetActive(true);
				m_itemUIList[i].SetName(newMemberName[i]);
			}
			else
			{
				m_itemUIList[i].gameObject.SetActive(false);
			}
		}

		m_bonusRewardTxt.text = CalculationSystem.GetNewMemberLightSeedReward(ManagerBase<GuildManager>.Instance.m_newMembersFound.Count).ToString();

		if (m_itemUIList.Count > 0)
		{
			m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
		}
	}

	public override void Open()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);

		gameObject.SetActive(true);

		PopulateInfo();
		m_collected = false;
	}

	public override void Focus()
	{
	}

	public override bool Close()
	{
		AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

		if (!m_collected)
		{
			// The reward is read from the list count before ClearNewMember empties it.
			int lightSeedReward = CalculationSystem.GetNewMemberLightSeedReward(ManagerBase<GuildManager>.Instance.m_newMembersFound.Count);
			ManagerBase<GuildManager>.Instance.AddLightSeed(lightSeedReward, false);
			ManagerBase<GuildManager>.Instance.SpawnLightSeedParticle(lightSeedReward, 10, transform.position, ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_guildDefaultPage.m_lightSeedTxtPivot);
			ManagerBase<GuildManager>.Instance.ClearNewMember();
			m_collected = true;
		}

		gameObject.SetActive(false);
		return true;
	}

	public void OnClickCollect()
	{
		int lightSeedReward = CalculationSystem.GetNewMemberLightSeedReward(ManagerBase<GuildManager>.Instance.m_newMembersFound.Count);
		ManagerBase<GuildManager>.Instance.AddLightSeed(lightSeedReward, false);
		ManagerBase<GuildManager>.Instance.SpawnLightSeedParticle(lightSeedReward, 10, transform.position, ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_guildDefaultPage.m_lightSeedTxtPivot);
		ManagerBase<GuildManager>.Instance.ClearNewMember();
		// Set before ClosePopUp, so that Close, if ClosePopUp runs it, does not grant the reward
		// again.
		m_collected = true;
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
}
