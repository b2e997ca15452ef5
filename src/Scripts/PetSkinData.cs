/*
 * Holds the data for one pet skin asset and builds its localization key and skin name from its
 * colour type and m_typeId.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[CreateAssetMenu(fileName = "1_PetSkinData", menuName = "PetSkinData")]
public class PetSkinData : ScriptableObject {

	public enum TYPE {
		Red = 1,
		Green = 2,
		Blue = 3,
	}

	public const string LOCALIZATION_SHEET_NAME = "Pets";

	public int m_id;
	public PetSkinData.TYPE m_type;
	public Stat m_stat;
	public ObscuredInt m_cost;
	public OrbData m_orbData;
	public bool m_isIAP;

	public int m_typeId = 1;

	string m_shortName = string.Empty;
	public string ShortName {
		get {
			// The lowercase type name is computed on first use and cached.
			if( m_shortName == string.Empty ) {
				m_shortName = m_type.ToString().ToLower();
			}
			return m_shortName;
		}
	}

	public string Name {
		get {
			// Example: Red with type id 3 gives key "red_3_name".
			string key = string.Format("{0}_{1}_name", ShortName, m_typeId);
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string SkinName {
		get {
			string format = string.Empty;
			// Pads ids below 10 with a leading zero: Red 3 gives "red_03" and Red 12 gives
			// "red_12".
			if( m_typeId < 10 ) {
				format = "{0}_0{1}";
			} else {
				format = "{0}_{1}";
			}
			return string.Format( format, ShortName, m_typeId );
		}
	}
}
