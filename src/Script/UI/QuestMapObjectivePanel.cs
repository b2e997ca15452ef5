/*
 * Objective panel of the quest map that shows the current quest's title, story, progress and
 * reward, and animates the quest intro, completion and dismissal. InitInformation fills the texts
 * and switches to fixed final-quest text once the id reaches the tutorial manager's m_maxId.
 * HideText zeroes text alpha and the reward scale so IntroInformationWithAnim can fade and pop
 * them back in. CompleteQuestWithAnim stamps the complete icon, credits the reward for display and
 * spawns currency particles, and HideCompleteQuestAnim fades the panel out.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class QuestMapObjectivePanel : MonoBehaviour
{
	public tk2dTextMesh m_titleTxt;

	public tk2dTextMesh m_objectiveTxt;

	public tk2dTextMesh m_storyTxt;

	public tk2dSprite m_completeIcon;

	public tk2dSprite m_rewardIconSprite;

	public IconText m_rewardIconTxt;

	public QuestMapUI m_questMapUI;

	public void InitInformation(int questId)
	{
		// Ids below m_maxId read their quest data; any other id gets the quest 9 texts, with the
		// player's name and the world level minus one.
		if (questId < ManagerBase<TutorialManager>.Instance.m_maxId)
		{
			QuestMissionData questMissionById = QuestSettings.Instance.GetQuestMissionById(questId);
			m_titleTxt.text = questMissionById.Title;
			m_storyTxt.text = questMissionById.Story;
			m_objectiveTxt.gameObject.SetActive(true);
			// Format arguments: {0} is progress over goal, such as "3/10" at stage 3 of a goal of
			// 10, and {1} and {2} switch to the objective blue and back to the default colour.
			m_objectiveTxt.text = string.Format(questMissionById.ObjectiveDesc, GetQuestProgressValue(questMissionById) + "/" + questMissionById.m_goalValue, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.QuestObjBlue), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Default));
			m_rewardIconTxt.gameObject.SetActive(true);
			m_rewardIconSprite.SetSprite(questMissionById.RewardSprite);
			m_rewardIconTxt.SetText(questMissionById.m_rewardValue.ToString());
		}
		else
		{
			m_titleTxt.text = Language.Get("quest_title_9", "QuestMission");
			m_storyTxt.text = string.Format(Language.Get("quest_story_9", "QuestMission"), ManagerBase<PlayerManager>.Instance.m_name);
			m_objectiveTxt.gameObject.SetActive(true);
			m_objectiveTxt.text = string.Format(Language.Get("quest_objective_4", "QuestMission"), ManagerBase<PlayerManager>.Instance.WorldLevel - 1, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.QuestObjBlue), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Default));
			// The final-quest branch shows no reward, and IntroInformationWithAnim skips the
			// reward pop for it.
			m_rewardIconTxt.gameObject.SetActive(false);
		}
		m_completeIcon.gameObject.SetActive(false);
	}

	private int GetQuestProgressValue(QuestMissionData data)
	{
		// Objective types other than the three below report zero progress.
		int result = 0;
		switch (data.m_objectiveType)
		{
		case QuestMissionData.OBJECTIVE_TYPE.ReachStage:
			result = ManagerBase<PlayerManager>.Instance.Stage;
			break;
		case QuestMissionData.OBJECTIVE_TYPE.ReachLevel:
			result = ManagerBase<CreatureManager>.Instance.GetCreatureLevel();
			break;
		case QuestMissionData.OBJECTIVE_TYPE.KillUmbras:
			// While no daily monster is active, progress shows the daily target instead of the
			// current count.
			if (!ManagerBase<DailyMonsterManager>.Instance.isDailyMonsterActive)
			{
				result = (int)ManagerBase<DailyMonsterManager>.Instance.dailyMonsterSettings.dailyTarget;
			}
			else
			{
				result = ManagerBase<DailyMonsterManager>.Instance.curProgress;
			}
			break;
		}
		return result;
	}

	public void HideText()
	{
		m_titleTxt.SetAlpha(0f);
		m_objectiveTxt.SetAlpha(0f);
		m_storyTxt.SetAlpha(0f);
		m_rewardIconTxt.transform.SetLocalScale(0f, 0f);
	}

	public IEnumerator IntroInformationWithAnim(int questId)
	{
		InitInformation(questId);
		bool sequenceComplete = false;
		// All texts fade in together over 0.5 s, but only the story tween signals completion,
		// which ends the coroutine.
		DOTween.ToAlpha(() => m_titleTxt.color, delegate(Color x)
		{
			m_titleTxt.color = x;
		}, 1f, 0.5f);
		DOTween.ToAlpha(() => m_storyTxt.color, delegate(Color x)
		{
			m_storyTxt.color = x;
		}, 1f, 0.5f).OnComplete(delegate
		{
			sequenceComplete = true;
		});
		DOTween.ToAlpha(() => m_objectiveTxt.color, delegate(Color x)
		{
			m_objectiveTxt.color = x;
		}, 1f, 0.5f);
		if (questId < ManagerBase<TutorialManager>.Instance.m_maxId)
		{
			m_rewardIconTxt.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
		}
		while (!sequenceComplete)
		{
			yield return null;
		}
	}

	public IEnumerator CompleteQuestWithAnim(int questId)
	{
		InitInformation(questId);
		QuestMissionData data = QuestSettings.Instance.GetQuestMissionById(questId);
		m_completeIcon.gameObject.SetActive(true);
		// Starts invisible at four times its size, then fades in while shrinking to normal size
		// with an InCubic ease.
		m_completeIcon.SetAlpha(0f);
		m_completeIcon.transform.SetLocalScale(4f, 4f);
		bool animationComplete = false;
		DOTween.ToAlpha(() => m_completeIcon.color, delegate(Color x)
		{
			m_completeIcon.color = x;
		}, 1f, 0.5f);
		m_completeIcon.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InCubic).OnComplete(delegate
		{
			animationComplete = true;
		});
		while (!animationComplete)
		{
			yield return null;
		}
		animationComplete = false;
		yield return new WaitForSeconds(0.5f);
		// Hides the reward label before currency particles fly from its icon toward the player's
		// gem panel.
		m_rewardIconTxt.transform.SetLocalScale(0f, 0f);
		int num = (int)data.m_rewardValue;
		if (data.m_rewardType == QuestMissionData.REWARD_TYPE.Gold)
		{
			ManagerBase<PlayerManager>.Instance.AddDisplayGold(num);
			// Mathf.Clamp(num, num/2, 10) yields num when num is 10 or less and 10 otherwise: a
			// reward of 3 gives 3 particles, and 50 gives 10.
			int num2 = Mathf.Clamp(num, num / 2, 10);
			ManagerBase<CurrencyManager>.Instance.CreateUICoinParticles(num, num2, m_rewardIconTxt.icon.position, m_questMapUI.m_playerGemPanel.icon);
			// The coroutine ends 0.5 s after gold particles spawn, or 0.7 s after gem particles.
			yield return new WaitForSeconds(0.5f);
		}
		else if (data.m_rewardType == QuestMissionData.REWARD_TYPE.Gem)
		{
			ManagerBase<PlayerManager>.Instance.AddDisplayGems(num);
			int num3 = Mathf.Clamp(num, num / 2, 10);
			ManagerBase<CurrencyManager>.Instance.CreatePearlParticle(num, num3, m_rewardIconTxt.icon.position, m_questMapUI.m_playerGemPanel.icon);
			yield return new WaitForSeconds(0.7f);
		}
	}

	public IEnumerator HideCompleteQuestAnim()
	{
		bool animationComplete = false;
		DOTween.ToAlpha(() => m_titleTxt.color, delegate(Color x)
		{
			m_titleTxt.color = x;
		}, 0f, 0.5f);
		DOTween.ToAlpha(() => m_objectiveTxt.color, delegate(Color x)
		{
			m_objectiveTxt.color = x;
		}, 0f, 0.5f);
		DOTween.ToAlpha(() => m_completeIcon.color, delegate(Color x)
		{
			m_completeIcon.color = x;
		}, 0f, 0.5f);
		// All four fades last 0.5 s and only the story fade signals completion; the complete icon
		// is disabled after it.
		DOTween.ToAlpha(() => m_storyTxt.color, delegate(Color x)
		{
			m_storyTxt.color = x;
		}, 0f, 0.5f).OnComplete(delegate
		{
			animationComplete = true;
		});
		while (!animationComplete)
		{
			yield return null;
		}
		m_completeIcon.gameObject.SetActive(false);
	}
}
