/*
 * Displays one achievement as a pause-menu row and handles claiming its reward. AssignAchievement
 * binds the achievement, subscribes to its target-reached event and fills the row.
 * UpdateDisplayInfo sets the name, stars, description, reward and the completed or incomplete
 * group. UpdateProgress sets the bar, its text, the claim sprite and the reminder. Every entry
 * point calls Init first; Init runs only once, so the button and reminder are set up whichever
 * method is called first.
 */
using UnityEngine;

public class PauseAchievementItemUI: MonoBehaviour
{
	public Transform achievementPanelRewardIconTransform;
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh progressBarText;
	public IconText rewardText;
	public tk2dTextMesh rewardStatusText;
	public ToggleSprite[] starSprites;
	public tk2dUIProgressBar progressBar;
	public ReminderUIScript newAchievementButton;
	public Transform claimButtonTransform;
	public GameObject incompleteGroup;
	public GameObject completedGroup;

	private Achievement _currentAchievement;
	private bool isInit = false;

	public ButtonBase m_claimButton;
	public tk2dSlicedSprite claimButtonSprite;
	public tk2dSpriteData claimableSprite;
	public tk2dSpriteData unclaimableSprite;

	public Achievement currentAchievement
	{
		get { return _currentAchievement; }
	}

	private void Awake()
	{
		Init();
	}

	public void Init()
	{
		// The isInit guard makes repeat calls free, so public methods can call Init before Awake
		// has run.
		if(true == isInit)
		{
			return;
		}

		m_claimButton.Init();
		newAchievementButton.DeactivateReminder();

		isInit = true;
	}

	public void OnClaimButtonClick()
	{
		Init();

		// Claiming needs a bound achievement whose progress has reached 1.0; otherwise the click
		// does nothing.
		if(_currentAchievement != null &&
		   _currentAchievement.ProgressPercentage >= 1.0f)
		{
			newAchievementButton.DeactivateReminder();
			// Gems equal to NextReward are added, then the platform achievement for CurrentLevel +
			// 1 is reported as fully complete (1.0).
			ManagerBase<PlayerManager>.Instance.AddGems(_currentAchievement.NextReward, false);

			// Handle bridging to Native platform achievements (Google Play / Game Center)
			string currentAchievementId = _currentAchievement.GetSocialAchievementId(_currentAchievement.CurrentLevel + 1);
			GameAgent.Instance.reportAchievement(currentAchievementId, 1.0f);

			// Resource analytics outflow since this will be a gem outflow from source.
			ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(
				ResourceFlowType.Source,
				ResourceCurrency.Diamond,
				_currentAchievement.NextReward,
				"Achievement",
				"AchievementRewards");

			Vector3 pearlOriginPosition = claimButtonTransform.position;
			pearlOriginPosition.z = achievementPanelRewardIconTransform.position.z;
			ManagerBase<CurrencyManager>.Instance.CreatePearlParticle(10, _currentAchievement.NextReward, claimButtonTransform.position.OffsetFromCamera(10.0f),
			                                                          achievementPanelRewardIconTransform);
			// NextReward and the CurrentLevel + 1 id are read above, before IncreaseLevel is
			// called.
			_currentAchievement.IncreaseLevel();

			// After the level goes up, the row is redrawn for the new level. The panel-wide
			// reminder is checked again and the game is saved.
			UpdateDisplayInfo();
			UpdateProgress();

			ManagerBase<StageManagerUI>.Instance.m_achievementUI.CheckForReminder();
			SaveSystem.SaveGame(); // Save since we just claimed a prize
		}
	}

	public void AssignAchievement(Achievement achievement)
	{
		Init();

		_currentAchievement = achievement;
		// Once subscribed, progress events refresh the bar and reminder without the panel having
		// to poll.
		_currentAchievement.OnTargetReached += AchievementTargetReachedHandler;

		UpdateDisplayInfo();
		UpdateProgress();
	}

	void AchievementTargetReachedHandler(Achievement achievement)
	{
		Init();
		UpdateProgress();
		ManagerBase<StageManagerUI>.Instance.m_achievementUI.CheckForReminder();
	}

	public void UpdateDisplayInfo()
	{
		if(_currentAchievement != null)
		{
			UpdateNameText(_currentAchievement.Name);
			UpdateStars(_currentAchievement.CurrentLevel);

			// Rows with a next level show the next target and reward. A maxed row shows the
			// previous target, clears the progress text and switches to the completed group.
			if(true == _currentAchievement.HasNextLevel)
			{
				UpdateDescriptionText(string.Format(_currentAchievement.DescriptionFormat, 
				                                    _currentAchievement.NextTarget.ToGameDisplayString()));
				UpdateRewardText(_currentAchievement.NextReward);
				incompleteGroup.SetActive(true);
				completedGroup.SetActive(false);
			}
			else
			{
				UpdateDescriptionText(string.Format(_currentAchievement.DescriptionFormat, 
				                                    _currentAchievement.PreviousTarget.ToGameDisplayString()));
				UpdateProgressBarText(string.Empty);
				incompleteGroup.SetActive(false);
				completedGroup.SetActive(true);
			}
		}
	}

	public void UpdateProgress()
	{
		Init();

		if(_currentAchievement != null)
		{
			float currentProgressPercentage = _currentAchievement.ProgressPercentage;

			if(true == _currentAchievement.HasNextLevel)
			{
				// Below full progress, the bar shows the ratio and the text reads "current /
				// target" with the unclaimable sprite. At or above full, the bar is filled, the
				// text reads "target / target" and the claim sprite and reminder are turned on.
				if(currentProgressPercentage < 1.0f)
				{
					rewardStatusText.SetText("Rewards", true);
					claimButtonSprite.SetSprite(unclaimableSprite);

					UpdateProgressBar(_currentAchievement.ProgressPercentage);
					UpdateProgressBarText(string.Format("{0} / {1}", 
					                      _currentAchievement.CurrentProgress.ToGameDisplayString(), 
					                      _currentAchievement.NextTarget.ToGameDisplayString()));
				}
				else
				{
					UpdateProgressBar(1.0f);
					claimButtonSprite.SetSprite(claimableSprite);
					UpdateProgressBarText(string.Format("{0} / {1}", 
					                      _currentAchievement.NextTarget.ToGameDisplayString(), 
					                      _currentAchievement.NextTarget.ToGameDisplayString()));
					rewardStatusText.SetText(Language.Get("ui_popup_achievements_claim"), true);

					newAchievementButton.ActivateReminder();
				}
			}
			else
			{
				// With no next level, the bar stays full and the text is blank.
				UpdateProgressBar(1.0f);
				UpdateProgressBarText(string.Empty);
			}
		}
	}


	public void UpdateNameText(string name)
	{
		titleText.SetText(name, true);
	}

	public void UpdateDescriptionText(string description)
	{
		descriptionText.SetText(description, true);
	}

	public void UpdateStars(int level)
	{
		for(int i = 0; i < starSprites.Length; ++i)
		{
			// Enables the first level stars in order: level 2 with three stars lights stars 0 and
			// 1 and turns star 2 off.
			if(level > i)
			{
				starSprites[i].IsEnabled = true;
			}
			else
			{
				starSprites[i].IsEnabled = false;
			}
		}
	}

	public void UpdateProgressBar(float value)
	{
		progressBar.Value = value;
	}

	public void UpdateProgressBarText(string progressText)
	{
		progressBarText.SetText(progressText, true);
	}

	public void UpdateRewardText(int reward)
	{
		// Prefixes the reward with "x", so 50 shows as "x50".
		rewardText.SetText("x" + reward, true);
	}
}
