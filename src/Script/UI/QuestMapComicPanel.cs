/*
 * Builds a grid of comic thumbnails from the comic settings list at Init, and UpdateComicContent
 * refreshes their unlock state. The prefab is enabled only while it is being cloned, so the copies
 * start active, and it is hidden again afterward.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestMapComicPanel : MonoBehaviour
{
	public GameObject m_questComicItemPrefab;

	public Transform m_container;

	private List<QuestComicItemUI> m_comicItemUIList = new List<QuestComicItemUI>();

	public void Init()
	{
		PopulateComicItem();
	}

	private void PopulateComicItem()
	{
		m_questComicItemPrefab.gameObject.SetActive(true);
		ComicData[] comicDataList = ComicSettings.Instance.m_comicDataList;
		Vector3 position = m_questComicItemPrefab.transform.position;
		for (int i = 0; i < comicDataList.Length; i++)
		{
			// Five items per row: at i = 5, x resets to the prefab's x and y drops by 1.226, so
			// item 5 sits below item 0; within a row, items step 1.24 apart in x.
			if (i % 5 == 0 && i > 0)
			{
				position.x = m_questComicItemPrefab.transform.position.x;
				position.y -= 1.226f;
			}
			GameObject gameObject = Object.Instantiate(m_questComicItemPrefab);
			gameObject.transform.parent = m_container;
			gameObject.transform.position = position;
			QuestComicItemUI component = gameObject.GetComponent<QuestComicItemUI>();
			component.Init(comicDataList[i]);
			m_comicItemUIList.Add(component);
			position.x += 1.24f;
		}
		m_questComicItemPrefab.gameObject.SetActive(false);
	}

	public void UpdateComicContent()
	{
		for (int i = 0; i < m_comicItemUIList.Count; i++)
		{
			m_comicItemUIList[i].SetUnlock();
		}
	}
}
