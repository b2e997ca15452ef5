/*
 * Help popup listing the blessing roll chances for each slot, built from PrestigeManager's
 * settings each time it opens. Slot titles are numbered from 1, and the per-slot lines pair a
 * chance percentage with a localized rarity name.
 */
using UnityEngine;

public class PrestigeHelpPopUp : PopUpBase 
{
	public tk2dTextMesh[] m_slots;
	public tk2dTextMesh[] m_slot1Desc;
	public tk2dTextMesh[] m_slot2Desc;
	public tk2dTextMesh[] m_slot3Desc;
	public tk2dTextMesh[] m_slot4Desc;

	public override void Init()
	{
		gameObject.SetActive (false);
	}

	public override void Open()
	{
		gameObject.SetActive (true);
		PrestigeSettings prestigeSettings = ManagerBase<PrestigeManager>.Instance.prestigeSettings;

		for (int i = 0; i < m_slots.Length; i++) {
			// Only the last slot's title gets the localized blessing title appended after its
			// number.
			string slotTxt = (i == m_slots.Length - 1)? string.Format (Language.Get ("help_slot", "Blessings"), (i+1) + " " + Language.Get ("blessing_iap_title", "Blessings")):string.Format (Language.Get ("help_slot", "Blessings"), i+1);
			m_slots [i].SetText (slotTxt);
		}

		for (int i = 0; i < m_slot1Desc.Length; i++) {
			// Slot 1 shows one line per text mesh, so tier1Chances and rarityKey need at least
			// m_slot1Desc.Length entries.
			m_slot1Desc [i].SetText (prestigeSettings.tier1Chances[i] + "% " + Language.Get (prestigeSettings.rarityKey[i], "Blessings"));
		}

		// Slot 2 starts at rarity index 1, skipping the lowest rarity, and slots 3 and 4 show only
		// index 2.
		m_slot2Desc [0].SetText (prestigeSettings.tier2Chances[1] + "% " + Language.Get (prestigeSettings.rarityKey[1], "Blessings"));
		m_slot2Desc [1].SetText (prestigeSettings.tier2Chances[2] + "% " + Language.Get (prestigeSettings.rarityKey[2], "Blessings"));

		m_slot3Desc [0].SetText (prestigeSettings.tier3Chances[2] + "% " + Language.Get (prestigeSettings.rarityKey[2], "Blessings"));

		m_slot4Desc [0].SetText (prestigeSettings.tier3Chances[2] + "% " + Language.Get (prestigeSettings.rarityKey[2], "Blessings"));
	}

	public override void Focus()
	{

	}

	public override bool Close()
	{
		gameObject.SetActive (false);
		return true;
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp ();
	}
}
