using UnityEngine;

[CreateAssetMenu(fileName = "StaffSettings", menuName = "StaffSettings")]
public class StaffSettings : ScriptableObject {

	private static StaffSettings instance;

	public StaffData[] m_staffDatas;
	public int[] m_staffCountReq;
	public int[] m_staffCostReq;

	public int SetBonusBase
	{
		get
		{
			return 5;
		}
	}

	public int SetBonusIncreasePerLevel
	{
		get
		{
			return 5;
		}
	}

	#region properties
	public static StaffSettings Instance {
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
	static StaffSettings LoadFromResources() {
		return Resources.Load("Settings/Staffs/StaffSettings") as StaffSettings;
	}

	// This is used to make sure a static member is set even when no instance was created but other objects expect it to be set.
	public void OnEnable() {
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning("Already has an instance!");
		}
	}

	public StaffData GetStaffData(int id) {
		for (int i = 0; i < m_staffDatas.Length; i++) {
			if (m_staffDatas[i].m_id == id) {
				return m_staffDatas[i];
			}
		}

		Debug.LogWarning("No staffdata with id:" + id + " found!!");
		return null;
	}

	public int GetCostReq(int level)
	{
		if(level == 1 || level < 1)
			return m_staffCostReq[0];

		if (level > m_staffCostReq.Length)
			return 0;

		return m_staffCostReq[level - 1];
	}

	public int GetCountReq(int level)
	{
		if (level == 1 || level < 1)
			return m_staffCountReq[0];

		if (level > m_staffCountReq.Length)
			return m_staffCountReq[m_staffCountReq.Length-1];

		return m_staffCountReq[level - 1];
	}
	#endregion
}
