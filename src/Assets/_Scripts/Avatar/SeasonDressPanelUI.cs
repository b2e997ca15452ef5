/*
 * Season-dress panel that shows the head and body pieces of one season dress id in the first two
 * item slots and refreshes a countdown label every second. Init must run first, because
 * PopulateInfo, UpdateInfo and the timer all read m_seasonDress; UpdateInfo then pushes the
 * season's sale id to every slot, not just the first two.
 */
using System.Collections;
using UnityEngine;

public class SeasonDressPanelUI : MonoBehaviour 
{
	public SeasonDressItemUI[] m_dressItemUIList;
	public tk2dTextMesh m_timeLeftTxt;

	SeasonDress m_seasonDress;

	public void Init( SeasonDress seasonDress )
	{
		m_seasonDress = seasonDress;

		StartCoroutine( TimeUpdateRoutine() );

		PopulateInfo();
	}

	void PopulateInfo()
	{
		Dress headDress = ManagerBase<AvatarManager>.Instance.GetDress( m_seasonDress.m_dressId, DressData.DRESS_TYPE.Head );
		m_dressItemUIList[0].Init( headDress );

		Dress bodyDress = ManagerBase<AvatarManager>.Instance.GetDress( m_seasonDress.m_dressId, DressData.DRESS_TYPE.Body );
		m_dressItemUIList[1].Init( bodyDress );
	}

	public void UpdateInfo()
	{
		for( int i = 0; i < m_dressItemUIList.Length; i++ )
		{
			m_dressItemUIList[i].UpdateAsSaleId( m_seasonDress.m_saleId );
		}
	}

	IEnumerator TimeUpdateRoutine()
	{
		while( true )
		{
			m_timeLeftTxt.text = m_seasonDress.TimeLeftTxtFormat;

			yield return new WaitForSeconds( 1f );
		}
	}
}
