/*
 * Builds and refreshes the pause-menu achievements panel. Init binds the watcher row, fills the
 * scrolling list and shows the gem count. It also subscribes UpdatePlayerCurrency to gem changes
 * so the count updates and the icon pulses. The sample item is reused as the first row and cloned
 * for every other achievement. OpenPanel redraws every row and the watcher row each time the panel
 * is shown.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PauseAchievementUIPanel : PauseMenuPanelUI
{
	public Transform contentTransform;
	public tk2dUIScrollableArea scrollableArea;

	public Transform currencyTargetTransform;
	public tk2dTextMesh currencyText;

	List<PauseAchievementItemUI> _achievementItemList;
	Vector3 m_scalePunch;
	bool m_isAnimating = false;

	public List<PauseAchievementItemUI> achievementItemList
	{
		get { return _achievementItemList; }
		set { _achievementItemList = value; }
	}

	public tk2dSprite nativeAchievementIcon;
	public tk2dSpriteData googleplaySpriteIcon;
	public tk2dSpriteData gameCenterSpriteIcon;

	public PauseWatcherAchievementItemUI watcherAchievementItemUI;
	public PauseAchievementItemUI achievementItemListSample;
	public ReminderUIScript reminder;

	[SerializeField] float _yGap;

	public override void Init(PauseMenuUI _pauseUI)
	{
		base.Init(_pauseUI);
		
		m_titleTxt.text = Language.Get("ui_popup_achievements_title");

        // The punch vector keeps the icon's z scale and sets x and y to 0.5, so the pulse scales
        // only in 2D.
        m_scalePunch = currencyTargetTransform.localScale;
		m_scalePunch.x = 0.5f;
		m_scalePunch.y = 0.5f;
		m_isAnimating = false;

		watcherAchievementItemUI.AssignAchievement(AchievementsManager.Instance.watcherAchievement);
		InitListItem();

		UpdatePlayerCurrency();

		PlayerManager.Instance.m_gemObtained += UpdatePlayerCurrency;
	}

	public void OnClickNativeAchievementButton()
	{
		GameAgent.Instance.showAchievementUI();
	}

	public void UpdatePlayerCurrency()
	{
		int gemCeil = (int)PlayerManager.Instance.m_displayGem;
		string gemStr = gemCeil.ToString ();
		AnimateIcon ();
		currencyText.text = gemStr;
	}

	public void AnimateIcon()
	{
		// While a pulse is running, further calls return early instead of stacking tweens;
		// OnPunchScaleEnd clears the flag when the tween completes.
		if(m_isAnimating == false)
		{
			m_isAnimating = true;
		}
		else
		{
			return;
		}

		currencyTargetTransform.DOPunchScale (m_scalePunch, 0.2f, 3, 1f).OnComplete(OnPunchScaleEnd);
	}

	void OnPunchScaleEnd()
	{
		m_isAnimating = false;
	}

	void InitListItem()
	{
		_achievementItemList = new List<PauseAchievementItemUI>();

		_achievementItemList.Add(achievementItemListSample);
		// Index 0 is read directly, so the achievement list must not be empty.
		achievementItemListSample.AssignAchievement(AchievementsManager.Instance.AchievementList[0]);

		for (int i = 1; i < AchievementsManager.Instance.AchievementList.Count; i++)
		{
			PauseAchievementItemUI clone = Instantiate(achievementItemListSample);
			clone.transform.SetParent(contentTransform);
			clone.transform.localScale = Vector3.one;

			// Each clone is placed _yGap times its index below the sample: with _yGap 0.5, the row
			// for index 3 sits 1.5 units lower.
			clone.transform.position = achievementItemListSample.transform.position + Vector3.down * (_yGap*i);

			clone.AssignAchievement(AchievementsManager.Instance.AchievementList[i]);
			_achievementItemList.Add(clone.GetComponent<PauseAchievementItemUI>());
		}

		// Content length is measured only after all clones exist, so the scroll range covers every
		// row.
		scrollableArea.ContentLength = scrollableArea.MeasureContentLength();
	}

	public override void OpenPanel()
	{
		base.OpenPanel();

		// Rows are redrawn on each open because their progress may have changed while the panel
		// was closed.
		for(int i = 0; i < _achievementItemList.Count; ++i)
		{
			_achievementItemList[i].UpdateDisplayInfo();
			_achievementItemList[i].UpdateProgress();
		}

		watcherAchievementItemUI.UpdateProgress();
	}

	public override void ClosePanel()
	{
		base.ClosePanel();
	}
}
