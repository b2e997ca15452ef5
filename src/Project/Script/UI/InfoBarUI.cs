/*
 * Keeps a stack of InfoBarItemUI rows cloned from a hidden sample into m_container. Spawn and
 * Despawn maintain m_infoBarItemList and then call Arrange. Arrange moves the container to the
 * open or closed anchor, depending on whether the stage menu is open, and spaces the rows 0.4
 * units apart. DisplayInfoBar starts one CheckMenuStatus watcher that rearranges when the menu
 * toggles and stops once the list is empty. ForceClose destroys every row and stops the watcher.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InfoBarUI : MonoBehaviour 
{
	public Transform m_openMenuLocation = null;
	public Transform m_closeMenuLocation = null;
	public Transform m_container = null;
	public InfoBarItemUI m_infoBarItemUISample = null;

	private List<InfoBarItemUI> m_infoBarItemList = new List<InfoBarItemUI>();
	private Coroutine m_checkCoroutine = null;

	public void Init()
	{
		m_infoBarItemUISample.gameObject.SetActive(false);
	}

	private InfoBarItemUI Spawn()
	{
		// The sample is enabled only while it is cloned, so the copy starts active, and then it is
		// hidden again.
		m_infoBarItemUISample.gameObject.SetActive(true);

		GameObject item = GameObject.Instantiate(m_infoBarItemUISample.gameObject) as GameObject;
		item.transform.parent = m_container.transform;

		InfoBarItemUI itemUI = item.GetComponent<InfoBarItemUI>();
		itemUI.Init(this);

		m_infoBarItemList.Add(itemUI);

		m_infoBarItemUISample.gameObject.SetActive(false);

		Arrange();

		return itemUI;
	}

	public void Despawn(InfoBarItemUI itemUI)
	{
		m_infoBarItemList.Remove(itemUI);

		GameObject.Destroy(itemUI.gameObject);

		Arrange();
	}

	private void Arrange()
	{
		if(ManagerBase<StageManagerUI>.Instance.m_menuUI.m_isOpen)
		{
			m_container.transform.position = m_openMenuLocation.transform.position;

			for(int i=0; i<m_infoBarItemList.Count; i++)
			{
				Vector3 originPos = m_infoBarItemUISample.transform.position;
				// With 3 rows and the menu open, rows 0, 1 and 2 sit at the sample's y plus 0.8,
				// 0.4 and 0. The newest row takes the sample position and older rows stack above
				// it.
				originPos.y = m_infoBarItemUISample.transform.position.y + (m_infoBarItemList.Count - (i+1))*0.4f;
				m_infoBarItemList[i].transform.position = originPos;
			}
		}

		else
		{
			m_container.transform.position = m_closeMenuLocation.transform.position;

			for(int i=0; i<m_infoBarItemList.Count; i++)
			{
				Vector3 originPos = m_infoBarItemUISample.transform.position;
				// With the menu closed, the same offsets are subtracted instead, so older rows
				// stack below the newest one.
				originPos.y = m_infoBarItemUISample.transform.position.y - (m_infoBarItemList.Count - (i+1))*0.4f;
				m_infoBarItemList[i].transform.position = originPos;
			}
		}
	}

	public void DisplayInfoBar(string text, tk2dSpriteData iconSpriteData, TimerCooldown timer)
	{
		InfoBarItemUI item = Spawn();
		item.SetDisplay(text, iconSpriteData, timer);

		// This keeps a single watcher running no matter how many rows are shown.
		if(m_checkCoroutine == null)
		{
			m_checkCoroutine = StartCoroutine(CheckMenuStatus());
		}
	}

	public void ForceClose()
	{
		int count = m_infoBarItemList.Count;
		for(int i=0; i<count; i++)
		{
			// Walks the list from newest to oldest. Each item's ForceClose destroys it without
			// touching the list, so the indices stay valid until Clear.
			m_infoBarItemList[count-1-i].ForceClose();
		}
		m_infoBarItemList.Clear();

		if(m_checkCoroutine != null)
		{
			StopCoroutine(m_checkCoroutine);
			m_checkCoroutine = null;
		}
	}

	private IEnumerator CheckMenuStatus()
	{
		// The menu reference is read once, and only its m_isOpen flag is polled each frame.
		MenuUI menuUI = ManagerBase<StageManagerUI>.Instance.m_menuUI;
		bool currStatus = menuUI.m_isOpen;

		while(m_infoBarItemList.Count > 0)
		{
			if(currStatus != menuUI.m_isOpen)
			{
				Arrange();
				currStatus = menuUI.m_isOpen;
			}
			
			yield return null;
		}

		// Clearing the handle lets the next DisplayInfoBar start a new watcher.
		m_checkCoroutine = null;
	}
}
