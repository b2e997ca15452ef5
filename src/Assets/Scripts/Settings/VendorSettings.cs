using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "VendorSettings", menuName = "VendorSettings")]
public class VendorSettings : ScriptableObject {
	private static VendorSettings instance;

	public ObscuredInt m_orbBaseCost;
	public ObscuredInt m_staffBaseCost;
	public ObscuredFloat m_orbChance;
	public ObscuredInt m_staffChance;
	public ObscuredFloat m_cooldown;

	public ObscuredInt m_staffMaxStock = 0;
	public ObscuredInt m_orbMaxStock = 0;

	#region properties
	public static VendorSettings Instance {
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
	static VendorSettings LoadFromResources() {
		return Resources.Load("Settings/VendorSettings") as VendorSettings;
	}

	// This is used to make sure a static member is set even when no instance was created but other objects expect it to be set.
	public void OnEnable() {
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning("Already has an instance!");
		}
	}
	#endregion
}
