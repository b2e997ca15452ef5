using UnityEngine;

[CreateAssetMenu(fileName = "OrbSettings", menuName = "OrbSettings")]
public class OrbSettings : ScriptableObject {
	private static OrbSettings instance;

	public OrbData[] m_orbDatas;

	#region properties

	public static OrbSettings Instance {
		get {
			if (instance == null) {
				instance = LoadFromResources();
			}

			return instance;
		}
	}

	#endregion

	#region methods

	// If you have to specify a path because the scriptable object is not in the default folder.
	static OrbSettings LoadFromResources() {
		return Resources.Load("Settings/Orbs/OrbSettings") as OrbSettings;
	}

	// This is used to make sure a static member is set even when no instance was created but other objects expect it to be set.
	public void OnEnable() {
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning("Already has an instance!");
		}
	}

	public OrbData GetOrbData(int id) {
		for (int i = 0; i < m_orbDatas.Length; i++) {
			if (m_orbDatas[i].m_id == id) {
				return m_orbDatas[i];
			}
		}

		Debug.LogWarning("No orbdata with id:" + id + " found!!");
		return null;
	}
	#endregion
}
