/*
 * Drives the quest map popup: a Quest tab that shows map nodes, roads and the girl marker for the
 * current quest, and a Comic tab. SetDisplayState has to be called before Open, because Open reads
 * that state and then either lays the map out statically through InitMap or runs one of three
 * animation coroutines. Each coroutine sets m_isAnimating and turns off the back button until it
 * finishes. While the flag is set, Close, OnClickClose and SetTab do nothing. Quest ids come from
 * TutorialManager.m_currQuestId and start at 1, so the node and road for quest N sit at index N-1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class QuestMapUI : PopUpBase
{
	public enum DISPLAY_STATE
	{
		Normal = 0,
		Beginning,
		Complete,
		FinalComplete
	}

	public enum TAB_TYPE
	{
		Quest = 0,
		Comic
	}

	public TAB_TYPE m_currTab;

	/// <summary>
	/// Open never resets this, so the last value passed to SetDisplayState stays in effect for
	/// every later Open.
	/// </summary>
	private DISPLAY_STATE m_displayState;
	/// <summary>
	/// Offset from a node's position to where the girl stands beside it; Init sets it to (0.35,
	/// 0.3).
	/// </summary>
	private Vector3 m_offset;
	private bool m_isAnimating;
	/// <summary>
	/// One flag shared by the gold and gem panels, so while one panel's punch tween runs, a punch
	/// request for either panel is skipped.
	/// </summary>
	private bool m_isGemObtainTxtAnimating;

	public Color m_iconDisableColor;
	public QuestMapNode[] m_questNodeList;
	public QuestLightUpNode m_lightUpQuestNode;
	public GameObject m_startNode;
	public BezierCurveLineRenderer[] m_roadList;
	public BezierCurveLineRenderer m_progressLine;
	public tk2dSprite m_littleGirlSprite;
	public tk2dSpriteData m_floorInProgressSpriteData;
	public tk2dSpriteData m_floorDoneSpriteData;

	public ParticleSystem m_highlightParticle;
	public ParticleSystem m_unlockNodeParticle;

	public QuestMapObjectivePanel m_objectivePanel;
	public QuestMapComicPanel m_comicPanel;

	[Header("Tab properties")]
	public Color[] m_tabSpriteColors;
	public Color[] m_tabTextColors;
	public tk2dBaseSprite[] m_tabSprites;
	public tk2dTextMesh[] m_tabTexts;

	[Header("Top Panel")]
	public IconText m_playerGemPanel;
	public IconText m_playerGoldPanel;

	[Header("Bubble Pop Up")]
	public tk2dTextMesh m_bubbleTxt;
	public GameObject m_bubbleGo;
	private Coroutine m_bubblePopUpRoutine;
	private float m_bubblePopUpTime = 3.0f;

	/// <summary>
	/// Replaced in Init with TutorialManager's max id.
	/// </summary>
	private int m_maxId = 9;

	public override void Init()
	{
		gameObject.SetActive(false);

		m_objectivePanel.InitInformation(ManagerBase<TutorialManager>.Instance.m_currQuestId);
		m_comicPanel.Init();

		m_offset.x = 0.35f;
		m_offset.y = 0.3f;

		m_maxId = ManagerBase<TutorialManager>.Instance.m_maxId;
	}

	#region v Base Methods

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive(true);

		UpdatePlayerGold();
		UpdatePlayerGemAvailable();

		m_playerGemPanel.gameObject.SetActive(false);
		m_playerGoldPanel.gameObject.SetActive(false);
		m_bubbleGo.SetActive(false);
		// Deactivating the GameObject stops its coroutines, so the handle is cleared here to let
		// OnClickBubble start a new bubble routine.
		m_bubblePopUpRoutine = null;

		if (m_displayState == DISPLAY_STATE.Normal)
		{
			SetTab(m_currTab);
			InitMap(ManagerBase<TutorialManager>.Instance.m_currQuestId);
		}
		else if (m_displayState == DISPLAY_STATE.Beginning) 
		{
			SetTab(TAB_TYPE.Quest);
			IntroduceQuestMap();
		}
		else if (m_displayState == DISPLAY_STATE.Complete) 
		{
			SetTab(TAB_TYPE.Quest);
			CompleteQuest();
		}
		else if (m_displayState == DISPLAY_STATE.FinalComplete) 
		{
			SetTab(TAB_TYPE.Quest);
			CompleteFinalQuest();
		}
	}

	public override void Focus()
	{
		
	}

	public override bool Close()
	{
		if (m_isAnimating)
			return false;

		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		gameObject.SetActive(false);
		return true;
	}

	public void OnClickClose()
	{
		if (m_isAnimating)
			return;
			
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	#endregion
	#region v Event Listeners

	public void OnClickQuestTab()
	{
		SetTab(TAB_TYPE.Quest);
	}

	public void OnClickComicTab()
	{
		SetTab(TAB_TYPE.Comic);
	}

	#endregion

	/// <summary>
	/// Sets which branch the next Open takes.
	/// </summary>
	public void SetDisplayState(DISPLAY_STATE state)
	{
		m_displayState = state;
	}

	public void SetTab(TAB_TYPE tabType)
	{
		if (m_isAnimating)
			return;

		// The sound differs depending on whether the tab actually changes.
		if (m_currTab == tabType)
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_SAME);
		else
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);
		
		m_currTab = tabType;

		switch (tabType) 
		{
			case TAB_TYPE.Quest:
				m_objectivePanel.gameObject.SetActive(true);
				m_objectivePanel.InitInformation(ManagerBase<TutorialManager>.Instance.m_currQuestId);
				m_comicPanel.gameObject.SetActive(false);

				// Index 0 of the color arrays is the selected look and index 1 the unselected
				// look; the Comic case swaps them.
				m_tabSprites[0].color = m_tabSpriteColors[0];
				m_tabSprites[1].color = m_tabSpriteColors[1];

				m_tabTexts[0].color = m_tabTextColors[0];
				m_tabTexts[1].color = m_tabTextColors[1];
				break;
			case TAB_TYPE.Comic:
				m_objectivePanel.gameObject.SetActive(false);
				m_comicPanel.gameObject.SetActive(true);

				m_comicPanel.UpdateComicContent();

				m_tabSprites[0].color = m_tabSpriteColors[1];
				m_tabSprites[1].color = m_tabSpriteColors[0];

				m_tabTexts[0].color = m_tabTextColors[1];
				m_tabTexts[1].color = m_tabTextColors[0];
				break;
		}
	}

	/// <summary>
	/// Shows the settled map for questId with no animation. Example with questId 3: the girl stands
	/// beside node[1]; nodes 0 to 2 are active, node 2 is in progress and node 1 is complete with
	/// the highlight on it; roads 0 and 1 are shown; road 2 is hidden and the progress line is
	/// drawn along it instead.
	/// </summary>
	private void InitMap(int questId)
	{
		if (questId == 1)
			SetLittleGirlPos(m_startNode.transform.position + Vector3.up * 0.42f);	// The path start from this start node
		else if (questId < ManagerBase<TutorialManager>.Instance.m_maxId)
			SetLittleGirlPos(m_questNodeList[questId-2].transform.position + m_offset);	// The node with id

		for (int i = 0; i < m_questNodeList.Length; i++) 
		{
			if (i < questId) // node up to current quest
			{
				m_questNodeList[i].SetActive(true);
				if (i == (questId-1))
					m_questNodeList[i].SetInProgress();
				else
				{
					if (i == (questId-2))
						SetHighlight(m_questNodeList[i].transform.position);
					m_questNodeList[i].SetComplete();
				}
			}
			else
				m_questNodeList[i].SetActive(false);
		}

		// Road i is shown once quest i+1 is done; the road just past those, index questId-1, is
		// replaced by the animated progress line.
		for (int i = 0; i < m_roadList.Length; i++) 
		{
			if ((i+1) < questId)
				m_roadList[i].SetActive(true);
			else
			{
				m_roadList[i].SetActive(false);
				if (i == (questId-1))
				{
					m_progressLine.SetActive(true);
					m_progressLine.VisibleAmount = 1.0f;
					m_progressLine.SetAndDrawPoints(m_roadList[i].m_point1.localPosition,m_roadList[i].m_point2.localPosition,m_roadList[i].m_point3.localPosition);
					// Runs on the progress line's own component, so the scroll keeps going while
					// that object is active and stops when it is hidden.
					m_progressLine.StartCoroutine(AnimateLine());
				}
			} 
		}

		// The light-up node only appears on the last two ids. At m_maxId-1 it is in progress and
		// at m_maxId it is complete; in both cases it takes the place of the progress line.
		if (questId == m_maxId)
		{
			m_lightUpQuestNode.SetActive(true);
			m_lightUpQuestNode.SetAsComplete();
			m_progressLine.SetActive(false);
		}
		else if (questId == (m_maxId-1))
		{
			m_lightUpQuestNode.SetActive(true);
			m_lightUpQuestNode.SetInProgress();
			m_progressLine.SetActive(false);
		}
		else if (questId < (m_maxId-1))
			m_lightUpQuestNode.SetActive(false);

		m_playerGemPanel.gameObject.SetActive(false);

		if (questId == ManagerBase<TutorialManager>.Instance.m_maxId)
		{
			m_littleGirlSprite.gameObject.SetActive(false);
			m_progressLine.SetActive(false);
		}
	}

	public void IntroduceQuestMap()
	{
		StartCoroutine(IntroduceQuestMapRoutine());
	}
		
	public void CompleteQuest()
	{
		StartCoroutine(CompleteQuestRoutine());
	}

	public void CompleteFinalQuest()
	{
		StartCoroutine(CompleteFinalQuestRoutine());
	}

	#region v Animation routines

	private void SetHighlight(Vector3 pos)
	{
		m_highlightParticle.Play();
		m_highlightParticle.transform.SetPositionXY(pos.x,pos.y);
	}

	private void SetUnlockParticle(Vector3 pos)
	{
		m_unlockNodeParticle.Play();
		m_unlockNodeParticle.transform.SetLocalPositionXY(pos.x,pos.y);
	}

	private void OnObtainGems()
	{
		UpdatePlayerGemAvailable(true);
	}

	private void OnObtainGold()
	{
		UpdatePlayerGold(true);
	}

	/// <summary>
	/// With animate set, the panel gets a 0.3 s punch of scale (1.2, 1.2, 1), unless a punch is
	/// already running. The text is updated either way.
	/// </summary>
	private void UpdatePlayerGold(bool animate = false)
	{
		if (animate && !m_isGemObtainTxtAnimating)
		{
			// Scale effect when obtaining gold
			m_playerGoldPanel.transform.DOPunchScale(new Vector3(1.2f,1.2f,1.0f),0.3f,0,1.0f)
				.OnComplete(() => m_isGemObtainTxtAnimating = false);

			m_isGemObtainTxtAnimating = true;
		}

		BigNumber bigGold = ManagerBase<PlayerManager>.Instance.m_displayGold;
		m_playerGoldPanel.SetText(CalculationSystem.ValueToString(bigGold));
	}

	private void UpdatePlayerGemAvailable(bool animate = false)
	{
		if (animate && !m_isGemObtainTxtAnimating)
		{
			// Scale effect when obtaining gems
			m_playerGemPanel.transform.DOPunchScale(new Vector3(1.2f,1.2f,1.0f),0.3f,0,1.0f)
				.OnComplete(() => m_isGemObtainTxtAnimating = false);

			m_isGemObtainTxtAnimating = true;
		}

		m_playerGemPanel.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
	}

	private void SetLittleGirlPos(Vector3 pos)
	{
		// Keeps the sprite's own depth and copies only x and y.
		pos.z = m_littleGirlSprite.transform.position.z;
		m_littleGirlSprite.transform.position = pos;
	}

	/// <summary>
	/// First visit: every node and road is hidden, the road to the current quest is drawn in, then
	/// the node sprouts and the objective text is introduced.
	/// </summary>
	private IEnumerator IntroduceQuestMapRoutine()
	{
		m_isAnimating = true;
		ManagerBase<StageManagerUI>.Instance.EnableBackButton(false);

		int questId = ManagerBase<TutorialManager>.Instance.m_currQuestId;

		SetTab(TAB_TYPE.Quest);
		m_objectivePanel.HideText();
		SetHighlight(m_startNode.transform.position);
		m_lightUpQuestNode.SetActive(false);
		m_progressLine.gameObject.SetActive(true);
		m_progressLine.VisibleAmount = 0.0f;
	
		for (int i = 0; i < m_questNodeList.Length; i++)
			m_questNodeList[i].SetActive(false);
		for (int i = 0; i < m_roadList.Length; i++) 
			m_roadList[i].SetActive(false);

		QuestMapNode newTargetNode = m_questNodeList[questId-1];
		newTargetNode.SetInProgress();
		BezierCurveLineRenderer road = m_roadList[questId-1];
		m_progressLine.SetAndDrawPoints(road.m_point1.localPosition,road.m_point2.localPosition,road.m_point3.localPosition);

		float alpha = m_progressLine.VisibleAmount;
		LoopAudioSource loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.QUEST_NEW_PATH);
		while (alpha < 1.0f)
		{
			// VisibleAmount goes from 0 to 1 at 3 per second, so the road takes about a third of a
			// second to draw.
			alpha += Time.deltaTime * 3.0f;
			if (alpha > 1.0f)
				alpha = 1.0f;
			m_progressLine.VisibleAmount = alpha;
			yield return null;
		}
		ManagerBase<AudioManager>.Instance.ReturnAudioObject(loopAudioSource);
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.QUEST_ARRIVE_WALK);

		// The scrolling line starts only after the sprout finishes, and it is not awaited because
		// it never ends.
		yield return StartCoroutine(newTargetNode.DoSproutAnimation());
		StartCoroutine(AnimateLine());

		yield return StartCoroutine(m_objectivePanel.IntroInformationWithAnim(questId));

		m_isAnimating = false;
		ManagerBase<StageManagerUI>.Instance.EnableBackButton(true);
	}

	/// <summary>
	/// Runs after a quest is checked out. m_currQuestId has already moved on, so questId-1 is the
	/// quest just completed, and the map is first rebuilt as it looked before completion.
	/// </summary>
	private IEnumerator CompleteQuestRoutine()
	{
		ManagerBase<StageManagerUI>.Instance.EnableBackButton(false);
		m_isAnimating = true;

		int questId = ManagerBase<TutorialManager>.Instance.m_currQuestId-1;

        InitMap(questId);	// Adjust the map to align to the status before the newbie quest check out

		// Only the panel for this reward's currency is shown. A reward type other than Gold or Gem
		// leaves both panels hidden.
		QuestMissionData data = QuestSettings.Instance.GetQuestMissionById(questId);
		if (data.m_rewardType == QuestMissionData.REWARD_TYPE.Gold)
		{
			m_playerGemPanel.gameObject.SetActive(false);
			m_playerGoldPanel.gameObject.SetActive(true);
			UpdatePlayerGold();
		}
		else if(data.m_rewardType == QuestMissionData.REWARD_TYPE.Gem)
		{
			m_playerGemPanel.gameObject.SetActive(true);
			m_playerGoldPanel.gameObject.SetActive(false);
			UpdatePlayerGemAvailable();
		}

		m_progressLine.gameObject.SetActive(false);

        BezierCurveLineRenderer roadComplete = m_roadList[questId-1];
        QuestMapNode walkToNode = m_questNodeList[questId-1];
        walkToNode.SetInProgress();
        roadComplete.SetActive(true);

        // Not awaited: the objective panel animates while the timeline below runs alongside it.
        StartCoroutine(m_objectivePanel.CompleteQuestWithAnim(questId));

		// Timeline: after 0.25 s the unlock particle plays and the currency update is queued for
		// 1.5 s later, so it lands at about 1.75 s. The node turns complete at 0.75 s, and the
		// girl starts walking after another 1.5 s.
		yield return new WaitForSeconds(0.25f);
		// Update after the quest complete fairy flies
		StartCoroutine(UpdateCurrencyRoutine(data,1.5f));

		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
		SetUnlockParticle(walkToNode.m_mainIcon.transform.position);
		yield return new WaitForSeconds(0.5f);
		walkToNode.SetComplete();

		yield return new WaitForSeconds(1.5f);

        // The walk curves through the completed road's middle control point and ends beside the
        // node.
        yield return StartCoroutine(GirlWalkOnRoad(m_littleGirlSprite.transform.position, roadComplete.m_point2.position ,walkToNode.transform.position + m_offset));
		yield return StartCoroutine(m_objectivePanel.HideCompleteQuestAnim());

		SetHighlight(walkToNode.transform.position);

		m_progressLine.gameObject.SetActive(true);
		m_progressLine.VisibleAmount = 0.0f;
        
        // From here questId is the new current quest again, so the next road and node use index
        // questId-1.
        questId = ManagerBase<TutorialManager>.Instance.m_currQuestId;
        StartCoroutine(m_objectivePanel.IntroInformationWithAnim(questId));
        
        // Below m_maxId-1 a normal road and node follow. Otherwise the light-up node is introduced
        // instead.
        if (questId < m_maxId-1)   // Show next objective
        {
            // Prepare draw new road and node
            QuestMapNode newTargetNode = m_questNodeList[questId-1];
            newTargetNode.SetInProgress();
            BezierCurveLineRenderer road = m_roadList[questId-1];
            m_progressLine.SetAndDrawPoints(road.m_point1.localPosition,road.m_point2.localPosition,road.m_point3.localPosition);
            
            float alpha = m_progressLine.VisibleAmount;
			LoopAudioSource loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.QUEST_NEW_PATH);
            while (alpha < 1.0f)
            {
                alpha += Time.deltaTime * 3.0f;
                if (alpha > 1.0f)
                    alpha = 1.0f;
                m_progressLine.VisibleAmount = alpha;
                yield return null;
            }
			ManagerBase<AudioManager>.Instance.ReturnAudioObject(loopAudioSource);
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.QUEST_ARRIVE_WALK);

            yield return StartCoroutine(newTargetNode.DoSproutAnimation());
            StartCoroutine(AnimateLine());
        }
        else  // light up to next level of quest
        {
            m_lightUpQuestNode.SetActive(true);
			ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.QUEST_ARRIVE_WALK);
            yield return StartCoroutine(m_lightUpQuestNode.SetNewAnimation());
        }

		m_isAnimating = false;
		ManagerBase<StageManagerUI>.Instance.EnableBackButton(true);
	}

	/// <summary>
	/// Ending for the last quest. The girl is placed on the last regular node, rises to the
	/// light-up node while fading out, and a light burst plays when she arrives.
	/// </summary>
	private IEnumerator CompleteFinalQuestRoutine()
	{
		m_littleGirlSprite.gameObject.SetActive(true);
		m_progressLine.SetActive(false);

		ManagerBase<StageManagerUI>.Instance.EnableBackButton(false);
		m_isAnimating = true;
		int questId = ManagerBase<TutorialManager>.Instance.m_currQuestId-1;

		InitMap(questId);	// Adjust the map to align to the status before the newbie quest check out

		QuestMissionData data = QuestSettings.Instance.GetQuestMissionById(questId);
		if (data.m_rewardType == QuestMissionData.REWARD_TYPE.Gold)
		{
			m_playerGemPanel.gameObject.SetActive(false);
			m_playerGoldPanel.gameObject.SetActive(true);
			UpdatePlayerGold();
		}
		else if(data.m_rewardType == QuestMissionData.REWARD_TYPE.Gem)
		{
			m_playerGemPanel.gameObject.SetActive(true);
			m_playerGoldPanel.gameObject.SetActive(false);
			UpdatePlayerGemAvailable();
		}

		m_progressLine.SetActive(false);

		Vector3 pos = m_questNodeList[m_questNodeList.Length-1].transform.position; 
		// Shifts the girl 5 units lower on z than the node.
		pos.z = pos.z - 5.0f;
		m_littleGirlSprite.transform.position = pos;

        // Unlike CompleteQuestRoutine, the currency punch here waits until the panel animation has
        // finished.
        yield return StartCoroutine(m_objectivePanel.CompleteQuestWithAnim(questId));
		if (data.m_rewardType == QuestMissionData.REWARD_TYPE.Gold)
			UpdatePlayerGold(true);
		else if (data.m_rewardType == QuestMissionData.REWARD_TYPE.Gem)
			UpdatePlayerGemAvailable(true);

		m_lightUpQuestNode.SetActive(true);
		m_lightUpQuestNode.SetInProgress();
		yield return StartCoroutine(m_lightUpQuestNode.SetCompleteAnimation());

		m_highlightParticle.Stop();

		// Set only in the tween's OnComplete; the loop below polls it every frame so the coroutine
		// can wait for the 1 s move. The 1.2 s alpha fade is not awaited.
		bool animationDone = false;
		m_littleGirlSprite.transform.DOMoveY(m_lightUpQuestNode.transform.position.y,1.0f)
		.OnComplete(() =>
			{
				animationDone = true;
				m_lightUpQuestNode.PlayLightBurstParticle();
				ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.QUEST_GIRL_LIGHTUP);
			}
		);
		DOTween.ToAlpha(()=>m_littleGirlSprite.color, x=>m_littleGirlSprite.color = x, 0.0f, 1.2f);

		while(!animationDone)
		{
			yield return null;
		}

		yield return StartCoroutine(m_objectivePanel.HideCompleteQuestAnim());
		yield return new WaitForSeconds(0.5f);

		questId = ManagerBase<TutorialManager>.Instance.m_currQuestId;
		yield return StartCoroutine(m_objectivePanel.IntroInformationWithAnim(questId));

		m_isAnimating = false;
		ManagerBase<StageManagerUI>.Instance.EnableBackButton(true);

		// Turns on the quest reminder in the pause menu once the final sequence is over.
		ManagerBase<StageManagerUI>.Instance.m_pauseMenuUIPopUp.ActivateQuestReminder();
	}

	/// <summary>
	/// Moves the girl along a quadratic Bezier curve. t rises by 1.5 per second, so the walk lasts
	/// about 0.67 s. At t = 0.5 the point is 0.25*p0 + 0.5*p1 + 0.25*p2.
	/// </summary>
	private IEnumerator GirlWalkOnRoad(Vector3 startPos, Vector3 midPos, Vector3 endPos)
	{
		LoopAudioSource loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.QUEST_ROAD_WALK);

		Vector3 p0 = startPos;
		Vector3 p1 = midPos;
		Vector3 p2 = endPos;

		float t = 0.0f;
		float speed = 1.5f;

		while (t < 1.0f)
		{
			Vector3 B = (1-t)*(1-t)*p0 + 2*(1-t)*t*p1 + t*t*p2;    
			// Only x and y follow the curve; the sprite keeps its depth.
			B.z = m_littleGirlSprite.transform.position.z;
			m_littleGirlSprite.transform.position = B;

			t += Time.deltaTime * speed;

			yield return null;
		}

		ManagerBase<AudioManager>.Instance.ReturnAudioObject(loopAudioSource);
	}

	/// <summary>
	/// Scrolls the progress line's texture left by one full repeat every 2 s. The offset is wrapped
	/// into the range -1 to 0 so it never grows without bound. The loop has no exit, so it runs
	/// until its host stops it or becomes inactive.
	/// </summary>
	private IEnumerator AnimateLine()
	{
		Vector2 offset = Vector2.zero;
		float time = 2.0f;
		while(true)
		{
			m_progressLine.m_lineRenderer.material.mainTextureOffset = offset;
			offset.x -= Time.deltaTime / time;
			if (offset.x < -1)
				offset.x += 1;
			yield return null;
		}
	}

	private IEnumerator UpdateCurrencyRoutine(QuestMissionData data, float delay)
	{
		yield return new WaitForSeconds(delay);
		UpdateCurrency(data);
	}

	private void UpdateCurrency(QuestMissionData data)
	{
		if (data.m_rewardType == QuestMissionData.REWARD_TYPE.Gold)
			UpdatePlayerGold(true);
		else if (data.m_rewardType == QuestMissionData.REWARD_TYPE.Gem)
			UpdatePlayerGemAvailable(true);
	}

	/// <summary>
	/// Each click moves the bubble, swaps its text and resets the 3 s timer. Only one routine runs
	/// at a time, so repeated clicks extend the same bubble instead of stacking new ones.
	/// </summary>
	public void OnClickBubble(Vector3 pos, string text)
	{
		pos.z = m_bubbleGo.transform.position.z;
		m_bubblePopUpTime = 3.0f;
		m_bubbleGo.transform.position = pos;
		m_bubbleTxt.text = text;

		if (m_bubblePopUpRoutine == null)
		m_bubblePopUpRoutine = StartCoroutine(RunBubbleRoutine());
	}

	private IEnumerator RunBubbleRoutine()
	{
		m_bubbleGo.SetActive(true);
		while (m_bubblePopUpTime > 0)
		{
			m_bubblePopUpTime -= Time.deltaTime;
			yield return null;
		}
		m_bubblePopUpRoutine = null;
		m_bubbleGo.SetActive(false);
	}

	#endregion
}
