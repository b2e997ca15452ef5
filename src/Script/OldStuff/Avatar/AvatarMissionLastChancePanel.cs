/*
 * Shows a dress mission's final result and lets the player finish it by paying gems. Init must run
 * first: it clones the sample result item five times, and every later fill works on that list.
 * Open rebuilds the title, reward preview and result slots only when the popup's current mission
 * differs from the one already shown. The buy button works in two clicks: the first only arms it,
 * and the second checks the gem balance and then either shows a shortage popup or spends the gems
 * and grants the reward. Tapping a result icon shows a small popup with the objective name, which
 * hides itself after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class AvatarMissionLastChancePanel : MonoBehaviour
{
    public AvatarMissionPopUp m_avatarMissionPopUp;

    public tk2dSpriteData m_completeIndicatorSprite;
    public tk2dSpriteData m_failIndicatorSprite;
    public SkeletonAnimation m_headGearSpine;
    public SkeletonAnimation m_bodyGearSpine;
    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_categoryTxt;
    public tk2dTextMesh m_rewardNameTxt;
    public tk2dTextMesh m_timeLeftTxt;
    public tk2dSprite m_statIconSprite;
    public IconText m_statTxt;
    public UpgradeButton m_completeNowBtn;
    public GameObject m_resultItemSample;
    public Transform m_resultItemContainer;

    [Header("MissionPopUp")]
    public GameObject m_miniPopUpGo;
    public tk2dTextMesh m_miniPopUpTxt;

    /// <summary>
    /// The setter switches the buy button between its armed label (confirm) and its idle label (buy
    /// now) and calls EnableButton to match. The flag is stored after the button has been updated.
    /// </summary>
    protected bool WaitingConfirmation
    {
        get { return m_waitingConfirmation; }
        set
        {
            if (value == true)
            {
                m_completeNowBtn.EnableButton(true);
                m_completeNowBtn.SetText(Language.Get("ui_buttontext_confirm", "Game"));
            }
            else
            {
                m_completeNowBtn.EnableButton(false);
                m_completeNowBtn.SetText(Language.Get("ui_text_buynow", "Game"));
            }
            m_waitingConfirmation = value;
        }
    }

    #region Mission Item

    private DressMission m_dressMission;
    private List<AvatarMissionResultItemUI> m_resultItemUIList = new List<AvatarMissionResultItemUI>();

    /// <summary>
    /// Number of result slots cloned by PopulateMissionItemUI. A mission with more objectives than
    /// this shows only its first five.
    /// </summary>
    private const int MISSION_SIZE = 5;

    /// <summary>
    /// Handle to the running auto-close routine. It is kept so that a new tap can restart the
    /// three-second timer instead of stacking several closers.
    /// </summary>
    private Coroutine m_miniPopUpRoutine;

    #endregion

    private bool m_waitingConfirmation;

    /// <summary>
    /// True when nothing has been shown yet, or when the popup now points to a different mission
    /// object (a reference comparison). Open reloads the content only in that case.
    /// </summary>
    private bool IsNewResult
    {
        get
        {
            return m_dressMission == null || m_dressMission != m_avatarMissionPopUp.m_currMission;
        }
    }

    public void Init()
    {
        m_completeNowBtn.Init();

        PopulateMissionItemUI();
    }

    /// <summary>
    /// Caches the popup's mission, then shows one slot for each objective index below the objective
    /// count and hides the rest. For example, 3 objectives with 5 slots activates slots 0 to 2 and
    /// hides slots 3 and 4.
    /// </summary>
    private void InitNewResult()
    {
        m_dressMission = m_avatarMissionPopUp.m_currMission;
        m_titleTxt.text = m_dressMission.DressMissionTitle;
        SetRewardContent();
        for (int i = 0; i < m_resultItemUIList.Count; i++)
        {
            if (i > m_dressMission.m_missionList.Count - 1)
            {
                m_resultItemUIList[i].gameObject.SetActive(false);
            }
            else
            {
                m_resultItemUIList[i].gameObject.SetActive(true);
                m_resultItemUIList[i].Init(m_dressMission.m_missionList[i], this);
            }
        }

        UpdateCompleteNowCost();
    }

    private void PopulateMissionItemUI()
    {
        // The sample is enabled while it is cloned so that the copies start active. It is hidden
        // again afterwards, so only the clones are ever visible.
        m_resultItemSample.SetActive(true);
        for (int i = 0; i < MISSION_SIZE; i++)
        {
            GameObject newItem = GameObject.Instantiate(m_resultItemSample);
            newItem.transform.parent = m_resultItemContainer.transform;
            // Each clone is placed one unit further right per index. For example, slot 2 sits 2
            // units to the right of the sample.
            newItem.transform.position = m_resultItemSample.transform.position + Vector3.right * 1.0f * i;
            AvatarMissionResultItemUI resultItemUI = newItem.GetComponent<AvatarMissionResultItemUI>();

            m_resultItemUIList.Add(resultItemUI);
        }

        m_resultItemSample.SetActive(false);
    }

    /// <summary>
    /// Chooses the head or body skeleton by the reward's dress type, hides the other one, and fills
    /// the category label.
    /// </summary>
    private void SetRewardContent()
    {
        DressData dress = m_dressMission.m_missionData.m_dressReward;
        SkeletonAnimation dressSpine = null;

        m_rewardNameTxt.text = dress.Name;

        if (dress.m_dressType == DressData.DRESS_TYPE.Head)
        {
            dressSpine = m_headGearSpine;
            m_headGearSpine.gameObject.SetActive(true);
            m_bodyGearSpine.gameObject.SetActive(false);
            m_categoryTxt.text = Language.Get("ui_text_head", "Game");
        }
        else if (dress.m_dressType == DressData.DRESS_TYPE.Body)
        {
            dressSpine = m_bodyGearSpine;
            m_headGearSpine.gameObject.SetActive(false);
            m_bodyGearSpine.gameObject.SetActive(true);
            m_categoryTxt.text = Language.Get("ui_text_body", "Game");
        }

        dressSpine.Skeleton.SetSkin(dress.SkinName);
        // Resetting the slots after SetSkin makes the new skin's attachments visible on the
        // skeleton.
        dressSpine.Skeleton.SetSlotsToSetupPose();

        DressData dressData = m_dressMission.m_missionData.m_dressReward;
        // Only the first stat of the reward is displayed, so the stat list needs at least one
        // entry.
        m_statIconSprite.SetSprite(Stat.GetIconType(dressData.m_statList[0].type));
        string desc = dressData.m_statList[0].GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
        m_statTxt.SetText(desc);
    }

    private void UpdateCompleteNowCost()
    {
        m_completeNowBtn.SetPriceText(ManagerBase<AvatarMissionManager>.Instance.GetCompleteNowCost().ToString());
    }

    public void Open()
    {
        gameObject.SetActive(true);
        if (IsNewResult)
        {
            InitNewResult();
        }

        m_miniPopUpGo.SetActive(false);

        // Every Open returns the button to its unarmed state, so a confirmation left armed earlier
        // needs a fresh first click.
        WaitingConfirmation = false;
        StartCoroutine(UpdateTime());
    }

    public void OnClickCompleteNow()
    {
        if (WaitingConfirmation)
        {
            int cost = ManagerBase<AvatarMissionManager>.Instance.GetCompleteNowCost();
            // Shortfall in gems. For example, cost 30 with 20 gems gives 10, so a popup asks for
            // 10 more. With 50 gems the result is -20 and the purchase goes ahead.
            int diff = cost - (int)ManagerBase<PlayerManager>.Instance.m_gem;
            if (diff > 0)
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
                ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diff, StageManagerUI.POP_STYLE.Stack);
            }
            else
            {
                ManagerBase<PlayerManager>.Instance.AddGems(-cost, true);
                ManagerBase<AvatarMissionManager>.Instance.GetCompleteDressMissionReward(m_dressMission);
                // Analytics records this paid completion with the Fail state.
                ManagerBase<AnalyticsManager>.Instance.CompleteWithDiamonds(m_dressMission.Id, DressMission.MISSION_STATE.Fail);
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);
            }
        }
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
            WaitingConfirmation = true;
        }
    }

    private IEnumerator UpdateTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void ClickMissionIcon(DressMission.Mission mission, Vector3 position)
    {
        // Only the popup's x position follows the tapped icon; its height stays where it was.
        m_miniPopUpGo.transform.SetPositionX(position.x);
        m_miniPopUpGo.SetActive(true);
        m_miniPopUpTxt.text = mission.ObjectiveName;

        if (m_miniPopUpRoutine != null)
        {
            StopCoroutine(m_miniPopUpRoutine);
        }

        m_miniPopUpRoutine = StartCoroutine(CloseMiniPopUp());
    }

    private IEnumerator CloseMiniPopUp()
    {
        yield return new WaitForSeconds(3.0f);

        m_miniPopUpGo.SetActive(false);
    }
}
