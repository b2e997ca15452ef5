/*
 * Holds the guild material table in a ScriptableObject reached through a lazily loaded static
 * Instance. It answers lookups by id, by rarity, or by type plus rarity, each with a linear scan
 * over m_materialList.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MaterialDataSettings", menuName = "MaterialDataSettings")]
public class MaterialDataSettings : ScriptableObject {
	private static MaterialDataSettings instance;

	public List<MaterialData> m_materialList;

	public static MaterialDataSettings Instance {
		get {
			// OnEnable may already have set instance. Otherwise it loads from Resources, which
			// leaves it null if the asset is missing, so the next access tries again.
			if (instance == null) {
				instance = LoadFromResources();
			}

			return instance;
		}
	}

	static MaterialDataSettings LoadFromResources() {
		return Resources.Load("Settings/Guild/MaterialDataSettings") as MaterialDataSettings;
	}

	public void OnEnable() {
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning("Already has an instance!");
		}
	}

	public MaterialData GetMaterialById(int id) {
		for (int i = 0; i < m_materialList.Count; i++) {
			if (m_materialList[i].m_id == id) {
				return m_materialList[i];
			}
		}

		Debug.LogWarning("[MATERIAL_DATA_SETTINGS] Material id: " + id + " not found!");
		return null;
	}

	/// <summary>
	/// Builds a new list on each call; an empty list means no material has that rarity.
	/// </summary>
	public List<MaterialData> GetMaterialByRarity(MaterialData.RARITY rarity) {
		List<MaterialData> list = new List<MaterialData>();
		for (int i = 0; i < m_materialList.Count; i++) {
			if (m_materialList[i].m_rarity == rarity) {
				list.Add(m_materialList[i]);
			}
		}

		return list;
	}

	/// <summary>
	/// Both fields must match, and the first hit in list order wins.
	/// </summary>
	public MaterialData GetMaterialByType(MaterialData.TYPE_ID typeId, MaterialData.RARITY rarity) {
		for (int i = 0; i < m_materialList.Count; i++) {
			if (m_materialList[i].m_typeId == typeId && m_materialList[i].m_rarity == rarity) {
				return m_materialList[i];
			}
		}

		Debug.LogWarning("[MATERIAL_DATA_SETTINGS] Material type Id: " + typeId + " not found!");
		return null;
	}
}
