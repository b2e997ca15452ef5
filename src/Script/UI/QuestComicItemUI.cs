/*
 * One comic thumbnail: Init binds the data and icon, SetUnlock shows the image only when the comic
 * manager reports it unlocked, and a click spawns the comic under that same check.
 */
using UnityEngine;

public class QuestComicItemUI : MonoBehaviour
{
	public tk2dSprite m_comicImage;

	public ComicData m_comicData;

	public void Init(ComicData comicData)
	{
		m_comicData = comicData;
		m_comicImage.SetSprite(comicData.m_iconSprite);
	}

	public void SetUnlock()
	{
		m_comicImage.gameObject.SetActive(ManagerBase<ComicManager>.Instance.IsUnlock(m_comicData.m_comicType));
	}

	public void OnClickComic()
	{
		if (ManagerBase<ComicManager>.Instance.IsUnlock(m_comicData.m_comicType))
		{
			ManagerBase<ComicManager>.Instance.SpawnComic(m_comicData.m_comicType);
		}
	}
}
