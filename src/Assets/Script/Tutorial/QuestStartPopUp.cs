/*
 * Shows a quest popup in one of two layouts: a "quest map found" reveal or a "quest start"
 * objective panel. SetOpenType stores the layout, and Open later reads it. Open also activates the
 * object, dims the overlay to half alpha and switches to the matching layout. The reveal coroutine
 * scales in the light, icon and text, waits for a click on the overlay and fades them out. It then
 * flies the icon to the quest button's slot, closes the popup and opens the quest map. The start
 * layout shows the title of the tutorial manager's current quest.
 */
using UnityEngine;

using System.Collections;
using DG.Tweening;

public class QuestStartPopUp : PopUpBase {

	#region VAR
	public enum OPEN_TYPE
	{
		QuestMapFound,
		QuestStart,
	}

	public GameObject m_questMapFoundGroup;
	public GameObject m_questStartGroup;

	/// <summary>
	/// Read only when Open calls OpenViaType, so SetOpenType must run before Open to take effect.
	/// </summary>
	public OPEN_TYPE m_questOpenType;

	[Header("QuestMap group")]
	public tk2dSprite m_mapIcon;
	public tk2dSprite m_retroLight;
	public tk2dBaseSprite m_overlaySprite;
	public tk2dUIItem m_overlayUIItem;
	public tk2dTextMesh m_questMapFoundTxt;

	[Header("QuestStart group")]
	public ButtonBase m_okBtn;
	public tk2dTextMesh m_objectiveTxt;

	/// <summary>
	/// Set only in OpenMapViaQuestStart, so OnClickOK works with whatever quest id the start layout
	/// last showed.
	/// </summary>
	private int m_questId;

	#endregion

	#region Override Methods

	public override void Init()
	{
		m_okBtn.Init();
		this.gameObject.SetActive(false);
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_OPEN );
		this.gameObject.SetActive(true);
		// Restored to half alpha on every open, because the reveal animation fades this sprite to
		// zero.
		m_overlaySprite.SetAlpha(0.5f);
		OpenViaType();
	}

	public override void Focus()
	{
	}

	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_CLOSE );
		this.gameObject.SetActive(false);

		return true;
	}

	#endregion

	public void SetOpenType(OPEN_TYPE type)
	{
		m_questOpenType = type;
	}

	/// <summary>
	/// Any other value leaves both groups in whatever active state they had before.
	/// </summary>
	private void OpenViaType()
	{
		if (m_questOpenType == OPEN_TYPE.QuestMapFound) 
		{
			OpenMapViaMapFound();
		}
		else if (m_questOpenType == OPEN_TYPE.QuestStart) 
		{
			OpenMapViaQuestStart();
		}
	}

	public void OpenMapViaQuestStart()
	{
		m_questMapFoundGroup.SetActive(false);
		m_questStartGroup.SetActive(true);

		m_questId = ManagerBase<TutorialManager>.Instance.m_currQuestId;
		QuestMissionData data = QuestSettings.Instance.GetQuestMissionById(m_questId);

		m_objectiveTxt.text = data.Title;
	}

	public void OpenMapViaMapFound()
	{
		m_questMapFoundGroup.SetActive(true);
		m_questStartGroup.SetActive(false);
		StartCoroutine(IntroAnimation());
	}

	private void OnClickOK()
	{
		// The tutorial flag is raised while UI is closed and reopened and is lowered again before
		// this call returns.
		ManagerBase<TutorialManager>.Instance.m_disableTutorial = true;

		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
		// Example: with m_questId 3 and m_maxId 5, nextId is 2, which is below 4, so the quest map
		// opens in Complete state. With m_questId 5, nextId 4 is not below 4, so nothing opens.
		int nextId = m_questId - 1;

		if(nextId < ManagerBase<TutorialManager>.Instance.m_maxId - 1)
		{
			ManagerBase<StageManagerUI>.Instance.DisplayQuestMapUI(StageManagerUI.POP_STYLE.Stack, QuestMapUI.DISPLAY_STATE.Complete);
		}

		ManagerBase<TutorialManager>.Instance.m_disableTutorial = false;
	}

	private IEnumerator RotateRetroLight()
	{
		while(true)
		{
			// Spins about the z axis at 10 degrees per second, independent of frame rate. The loop
			// has no exit of its own.
			m_retroLight.transform.eulerAngles += Vector3.back * 10f * Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator IntroAnimation()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PREMIUM_IAP_GET);

		// Starts from zero scale so the tweens below grow each element to full size. The 0.3 and
		// 0.6 second delays stagger the icon after the light and the text after the icon.
		m_retroLight.transform.SetLocalScale(0.0f, 0.0f);
		m_mapIcon.transform.SetLocalScale(0.0f, 0.0f);
		m_questMapFoundTxt.transform.SetLocalScale(0.0f, 0.0f);

		StartCoroutine(RotateRetroLight());

		m_retroLight.transform.DOScale(Vector3.one, 1.0f).SetEase(Ease.OutBack);
		m_mapIcon.transform.DOScale(Vector3.one, 1.0f).SetDelay(0.3f).SetEase(Ease.OutBack);
		m_questMapFoundTxt.transform.DOScale(Vector3.one, 1.0f).SetDelay(0.6f).SetEase(Ease.OutBack);

		// The last scale-in ends at 1.6 seconds, so all growth has finished before the overlay
		// click is accepted.
		yield return new WaitForSeconds(3.0f);


		yield return new WaitForClick(m_overlayUIItem);

		bool fadeComplete = false;
		DOTween.ToAlpha(() => m_retroLight.color, x => m_retroLight.color = x, 0.0f, 0.5f);
		DOTween.ToAlpha(() => m_overlaySprite.color, x => m_overlaySprite.color = x, 0.0f, 0.5f);
		// Only this longest fade, at 0.6 seconds, signals completion, so the shorter fades have
		// already finished when the loop exits.
		DOTween.ToAlpha(() => m_questMapFoundTxt.color, x => m_questMapFoundTxt.color = x, 0.0f, 0.6f).OnComplete(() =>
		{
			fadeComplete = true;
		});



		while(!fadeComplete) yield return null;

		bool animationDone = false;
		m_mapIcon.transform.DOScale(new Vector3(0.5f, 0.5f, 1.0f), 0.5f).OnComplete(()=>
			{
				animationDone = true;
			});

		while(!animationDone) yield return null;

		animationDone = false;

		GameObject buttonGO = ManagerBase<StageManagerUI>.Instance.m_questButtonUI.gameObject;
		Vector3 target = ManagerBase<StageManagerUI>.Instance.m_rightPanel.GetNextEmergePosition(buttonGO);
		// Keeps the icon's own depth so the flight moves only in x and y.
		target.z = m_mapIcon.transform.position.z;

		Vector3[] path = new Vector3[2];
		// The Catmull-Rom curve bends through this fixed point before ending at the slot where the
		// quest button will appear.
		path[0] = new Vector3(2.26f, 3.58f, m_mapIcon.transform.position.z);
		path[1] = new Vector3(target.x, target.y, m_mapIcon.transform.position.z);

		// Looping sound kept for the length of the flight and returned to the audio manager in the
		// completion callback.
		LoopAudioSource faireAudio = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.FAIRY_SPAWN);

		m_mapIcon.transform.DOPath(path, 1.5f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InSine).OnComplete(() =>
			{
				ManagerBase<AudioManager>.Instance.ReturnAudioObject(faireAudio);
				ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);

				animationDone = true;
			});

		while(!animationDone) yield return null;
		// The icon is hidden only after landing, and the quest button is shown in its place.
		m_mapIcon.gameObject.SetActive(false);
		ManagerBase<StageManagerUI>.Instance.DisplayQuestButtonUI(true, true);

		yield return new WaitForSeconds(2.0f);

		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
		ManagerBase<StageManagerUI>.Instance.DisplayQuestMapUI(StageManagerUI.POP_STYLE.Stack, QuestMapUI.DISPLAY_STATE.Beginning);
		ManagerBase<TutorialManager>.Instance.StartQuestProgressBar();
	}
}
