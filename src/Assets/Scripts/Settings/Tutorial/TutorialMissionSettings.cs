/*
 * Holds tutorial missions in a ScriptableObject reached through a lazily loaded static Instance.
 * It also holds lookup tables that pair reward and objective types with sprites.
 * TutorialMissionData resolves its own sprites by calling back into that Instance, and builds its
 * objective text from a localization key.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialMissionSettings", menuName = "TutorialMissionSettings")]
public class TutorialMissionSettings : ScriptableObject {
	private static TutorialMissionSettings instance;

	public List<TutorialMissionData> m_tutorialMissionData = new List<TutorialMissionData>();

	// Reward sprite data.
	public List<RewardSprite> m_rewardSpriteDataList;

	// Objective sprite data.
	public List<ObjectiveSprite> m_objectiveSpriteDataList;

	public static TutorialMissionSettings Instance {
		get {
			if (instance == null) {
				instance = LoadFromResources();
			}

			return instance;
		}
	}

	static TutorialMissionSettings LoadFromResources() {
		return Resources.Load("Settings/Tutorial/TutorialMissionSettings") as TutorialMissionSettings;
	}

	public void OnEnable() {
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning("Already has an instance!");
		}
	}

	/// <summary>
	/// Linear search returning the first matching id; a miss logs a warning and returns null.
	/// </summary>
	public TutorialMissionData GetTutorialMissionById(int id) {
		for (int i = 0; i < m_tutorialMissionData.Count; i++) {
			if (m_tutorialMissionData[i].m_id == id) {
				return m_tutorialMissionData[i];
			}
		}

		Debug.LogWarning("Fail to get tutorial mission data with id: " + id);
		return null;
	}

	/// <summary>
	/// Returns the sprite name of the first entry with this reward type, or an empty string when no
	/// entry matches.
	/// </summary>
	public string GetRewardSpriteData (TutorialMissionData.REWARD_TYPE type) {
		for (int i = 0; i < m_rewardSpriteDataList.Count; i++) {
			if (m_rewardSpriteDataList[i].m_type == type) {
				return m_rewardSpriteDataList[i].m_sprite.SpriteName;
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// With no matching entry the result is the default value of tk2dSpriteData, so callers must
	/// handle that case.
	/// </summary>
	public tk2dSpriteData GetObjectiveSpriteData (TutorialMissionData.OBJECTIVE_TYPE type) {
		for (int i = 0; i < m_objectiveSpriteDataList.Count; i++) {
			if (m_objectiveSpriteDataList[i].m_type == type) {
				return m_objectiveSpriteDataList[i].m_sprite;
			}
		}

		return default(tk2dSpriteData);
	}

	[System.Serializable]
	public class RewardSprite {
		public TutorialMissionData.REWARD_TYPE m_type;
		public tk2dSpriteData m_sprite;
	}

	[System.Serializable]
	public class ObjectiveSprite {
		public TutorialMissionData.OBJECTIVE_TYPE m_type;
		public tk2dSpriteData m_sprite;
	}
}

[System.Serializable]
public class TutorialMissionData {
	public enum OBJECTIVE_TYPE {
		LevelUpFairy = 1,
		ReachStage = 2,
		ExpelUmbra = 3,
		CatchPhoenix = 4,
		CastSpell = 5
	}

	public enum REWARD_TYPE {
		Gold = 1,
		Gem = 2,
		StardustRain = 3,
		StardustLantern = 4,
		Lightstone = 5,
		Chest = 6,
		Aura = 7
	}

	public int m_id;
	public REWARD_TYPE m_rewardType;
	public OBJECTIVE_TYPE m_objectiveType;
	/// <summary>
	/// Reward and goal use ObscuredInt from the anti-cheat library, which keeps the value in memory
	/// in a hidden form.
	/// </summary>
	public ObscuredInt m_rewardValue;
	public ObscuredInt m_goalValue;

	public string RewardSprite {
		get {
			// Goes through the static Instance, so a mission held in another asset still reads the
			// table that registered first.
			return TutorialMissionSettings.Instance.GetRewardSpriteData(m_rewardType);
		}
	}

	public tk2dSpriteData ObjectiveSprite {
		get {
			return TutorialMissionSettings.Instance.GetObjectiveSpriteData(m_objectiveType);
		}
	}
	
	public string ObjectiveDesc {
		get {
			// The key uses the objective's number, so ExpelUmbra (3) gives tutMission_3 in the
			// TutorialMission sheet.
			string key = string.Format("tutMission_{0}", (int)m_objectiveType);
			return Language.Get(key, "TutorialMission");
		}
	}
}
