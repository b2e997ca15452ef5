/*
 * Keeps the quest mission list in a ScriptableObject reached through a lazily loaded static
 * Instance, with lookup by id. Each QuestMissionData builds its localized title, objective, popup
 * and story text from its enum values. It picks its reward sprite from the two sprites held on
 * that shared Instance.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "QuestSettings", menuName = "QuestSettings")]
public class QuestSettings : ScriptableObject {
	public List<QuestMissionData> m_questList = new List<QuestMissionData>();
	private static QuestSettings instance;

	// Upgrade cost sprites.
	public tk2dSpriteData m_stardustRewardSpriteData;
	public tk2dSpriteData m_diamondRewardSpriteData;

	public static QuestSettings Instance {
		get {
			if (instance == null) {
				instance = LoadFromResources();
			}

			return instance;
		}
	}

	static QuestSettings LoadFromResources() {
		return Resources.Load("Settings/Quest/QuestSettings") as QuestSettings;
	}

	public void OnEnable() {
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning("Already has an instance!");
		}
	}

	/// <summary>
	/// Returns the first mission with a matching id, or logs a warning and returns null.
	/// </summary>
	public QuestMissionData GetQuestMissionById(int id) {
		for (int i = 0; i < m_questList.Count; i++) {
			if (m_questList[i].m_id == id) {
				return m_questList[i];
			}
		}

		Debug.LogWarning("Fail to get quest mission data with id: " + id);
		return null;
	}
}

[System.Serializable]
public class QuestMissionData {
	public enum OBJECTIVE_TYPE {
		ReachStage = 1,
		KillUmbras = 2,
		ReachLevel = 3
	}

	public enum REWARD_TYPE {
		Gold,
		Gem
	}

	public enum QUEST {
		FindLumiLantern = 1,
		FindCottage,
		FindGoldenFey,
		FindAncientTurtle,
		FindErebus,
		LureErebus,
		ChaseAfterShadow,
		LightUp,
		End
	}

	public int m_id;
	public QUEST m_questType;
	public OBJECTIVE_TYPE m_objectiveType;
	public REWARD_TYPE m_rewardType;
	public ObscuredInt m_rewardValue;
	public int m_goalStartValue;
	public int m_goalValue;
	public tk2dSpriteData m_goalSpriteData;

	public string Title {
		get {
			// The key uses the enum's number, not its name, so FindCottage (2) gives
			// quest_title_2. Reordering QUEST therefore changes which text is shown.
			string key = "quest_title_" + (int)m_questType;
			return Language.Get(key, "QuestMission");
		}
	}

	public string ObjectiveDesc {
		get {
			string key = "quest_objective_" + (int)m_objectiveType;
			return Language.Get(key, "QuestMission");
		}
	}

	public string ObjectivePopUp {
		get {
			string key = "quest_objective_popup_" + (int)m_objectiveType;
			// The localized text is used as a format string, with m_goalValue as its first
			// argument.
			return string.Format(Language.Get(key, "QuestMission"), m_goalValue);
		}
	}

	public string Story {
		get {
			string key = "quest_story_" + (int)m_questType;
			return Language.Get(key, "QuestMission");
		}
	}

	public string RewardSprite {
		get {
			// Reads sprites from QuestSettings.Instance rather than from the asset holding this
			// mission. Any other reward type gives an empty name.
			if (m_rewardType == REWARD_TYPE.Gem) {
				return QuestSettings.Instance.m_diamondRewardSpriteData.SpriteName;
			} else if (m_rewardType == REWARD_TYPE.Gold) {
				return QuestSettings.Instance.m_stardustRewardSpriteData.SpriteName;
			}

			return string.Empty;
		}
	}
}
