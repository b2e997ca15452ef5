/*
 * Tells the player that a dress set they got from an event purchase is a duplicate. SetData must
 * be called before Open, because PopulateInfo reads m_setId and m_dressData. The title joins the
 * localized set name to a template, and the description uses the set's head dress name.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Newtonsoft.Json;
using Parse;
	
#pragma warning disable

public class EventIAPDuplicateDressPopUp : PopUpBase
{
	private int m_setId;

	public tk2dTextMesh m_titleTxt;
	public tk2dTextMesh m_dressDescTxt;

	private DressData m_dressData;

	public override void Init ()
	{
		gameObject.SetActive(false);
	}

	public override void Open()
	{
		gameObject.SetActive(true);
		PopulateInfo();
	}
	
	public override void Focus()
	{
	}

	public override bool Close()
	{
		gameObject.SetActive(false);
		
		return true;
	}

	public void SetData(int setId)
	{
		m_setId = setId;
		// Only the Head piece of the set is looked up, and its dress data supplies the name used
		// in the description.
		Dress dress = ManagerBase<AvatarManager>.Instance.GetDress(m_setId, DressData.DRESS_TYPE.Head);

		m_dressData = dress.m_dressData;
	}
	
	private void PopulateInfo()
	{
		// The localization key for the set name is the set id appended to a fixed prefix.
		m_titleTxt.text = string.Format(Language.Get("event_iap_duplicateddress_title", LangSection.Events), Language.Get("dressset_name_"+m_setId, LangSection.Avatar) );
		m_dressDescTxt.text = string.Format(Language.Get("event_iap_duplicateddress_desc", LangSection.Events), m_dressData.Name ); 
	}
	
	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}
}
