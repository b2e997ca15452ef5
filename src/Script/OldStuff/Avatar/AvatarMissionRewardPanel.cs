/*
 * Shows the current dress mission's objectives and its reward, and lets the player claim the
 * reward or finish the mission early with gems. Init clones four objective rows, stacked downward.
 * Open rebuilds the content only when the popup's mission has changed or ResetMission has cleared
 * the cache. A new mission shows its badge and logs its entry once, and then its new flag is
 * cleared. Which button appears depends on the mission state, and this is checked one second after
 * opening or after progress changes. On disable, the panel hides the badge and asks the mission
 * manager to refresh the side-button notification.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class AvatarMissionRewardPanel : MonoBehaviour
{
    public AvatarMissionPopUp m_avatarMissionPopUp;
    public ReminderUIScript m_newIcon;
    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_descTxt;
    public tk2dTextMesh m_categoryTxt;
    public tk2dTextMesh m_rewardNameTxt;
    public tk2dSprite m_statIconSprite;
    public IconText m_statTxt;
    public UpgradeButton m_completeNowBtn;
    public ButtonBase m_claimBtn;
    public GameObject m_avatarMissionItemSample;
    public Transform m_avatarMissionContainer;
    public SkeletonAnimation m_headGearSpine;
    public SkeletonAnimation m_bodyGearSpine;
    public Color m_timeUpColor;
    public Color m_onGoingColor;

    /// <summary>
    /// Same two-click scheme as the other panel's buy button: armed shows the confirm label, and
    /// idle shows the complete-now label.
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
                m_completeNowBtn.SetText(Language.Get("ui_text_completenow", "Game"));
            }
            m_waitingConfirmation = value;
        }
    }

    #region Mission Item

    private DressMission m_dressMission;
    private List<AvatarMissionItemUI> m_avatarMissionItemUIList = new List<AvatarMissionItemUI>();

    /// <summary>
    /// Number of objective rows cloned by PopulateMissionItemUI. Missions with more objectives show
    /// only the first four.
    /// </summary>
    private const int MISSION_SIZE = 4;
    #endregion

    private bool m_waitingConfirmation;

    /// <summary>
    /// True when no mission is cached, or when the popup now holds a different mission object. Open
    /// reloads the content only in that case.
    /// </summary>
    private bool IsNewMission
    {
        get
        {
            return m_dressMission == null || m_dressMission != m_avatarMissionPopUp.m_currMission;
        }
    }

    /// <summary>
    /// Clears the new badge only if it is still active, then has the manager recount the
    /// notification shown on the side button.
    /// </summary>
    private void OnDisable()
    {
        if (m_newIcon.state == ReminderUIScript.ReminderState.ACTIVE)
        {
            m_newIcon.DeactivateReminder();
        }

        ManagerBase<AvatarMissionManager>.Instance.UpdateSideButtonNotification();
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateButtonState;
    }

    public void Init()
    {
        m_completeNowBtn.Init();
        m_claimBtn.Init();
        m_newIcon.gameObject.SetActive(false);
        PopulateMissionItemUI();
    }

    private void PopulateMissionItemUI()
    {
        m_avatarMissionItemSample.SetActive(true);
        for (int i = 0; i < MISSION_SIZE; i++)
        {
            GameObject newItem = GameObject.Instantiate(m_avatarMissionItemSample);
            newItem.transform.parent = m_avatarMissionContainer.transform;
            // Rows step 0.9 units downward per index. For example, row 3 sits 2.7 units below the
            // sample.
            newItem.transform.position = m_avatarMissionItemSample.transform.position + Vector3.down * .9f * i;
            AvatarMissionItemUI itemUI = newItem.GetComponent<AvatarMissionItemUI>();

            m_avatarMissionItemUIList.Add(itemUI);
        }

        m_avatarMissionItemSample.SetActive(false);
    }

    /// <summary>
    /// Clearing the cache makes IsNewMission true, so the next Open rebuilds the content even if
    /// the popup still holds the same mission.
    /// </summary>
    public void ResetMission()
    {
        m_dressMission = null;
    }

    /// <summary>
    /// Copies the popup's mission, fills the texts and the reward, activates one row per objective,
    /// hides any unused rows, and then sets the buttons straight away.
    /// </summary>
    private void InitNewMission()
    {
        m_dressMission = m_avatarMissionPopUp.m_currMission;
        m_titleTxt.text = m_dressMission.DressMissionTitle;
        m_descTxt.text = m_dressMission.DressMissionDesc;
        SetRewardContent();
        for (int i = 0; i < m_avatarMissionItemUIList.Count; i++)
        {
            if (i > m_dressMission.m_missionList.Count - 1)
            {
                m_avatarMissionItemUIList[i].gameObject.SetActive(false);
            }
            else
            {
                m_avatarMissionItemUIList[i].gameObject.SetActive(true);
                m_avatarMissionItemUIList[i].Init(m_dressMission.m_missionList[i], this);
            }
        }

        UpdateButtonState();
    }

    public void Open()
    {
        gameObject.SetActive(true);
        if (IsNewMission)
        {
            InitNewMission();
            // The flag is cleared after the first display, so the badge and the entry analytics
            // happen only once per mission.
            if (m_dressMission.m_isNew)
            {
                m_newIcon.ActivateReminder();
                ManagerBase<AnalyticsManager>.Instance.EnterDressMission(m_dressMission.Id);
                m_dressMission.m_isNew = false;
            }
        }

        WaitingConfirmation = false;

        // Rows are refreshed on every Open, even when nothing was rebuilt, so that changed
        // progress is shown.
        for (int i = 0; i < m_avatarMissionItemUIList.Count; i++)
        {
            m_avatarMissionItemUIList[i].UpdateUI();
        }

        StartCoroutine(UpdateButtonStateDelay());
    }

    /// <summary>
    /// Button state is re-checked after the same one-second delay that Open uses.
    /// </summary>
    public void UpdateOnProgressChange()
    {
        StartCoroutine(UpdateButtonStateDelay());
    }

    /// <summary>
    /// Progressing shows complete-now with its current price, and Complete shows claim. Any other
    /// state leaves both buttons as they were.
    /// </summary>
    private void UpdateButtonState()
    {
        if (m_dressMission.MissionState == DressMission.MISSION_STATE.Progressing)
        {
            m_completeNowBtn.gameObject.SetActive(true);
            m_claimBtn.gameObject.SetActive(false);
            UpdateCompleteNowCost();
        }
        else if (m_dressMission.MissionState == DressMission.MISSION_STATE.Complete)
        {
            m_completeNowBtn.gameObject.SetActive(false);
            m_claimBtn.gameObject.SetActive(true);
        }
    }

    private IEnumerator UpdateButtonStateDelay()
    {
        yield return new WaitForSeconds(1.0f);
        UpdateButtonState();
    }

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
        dressSpine.Skeleton.SetSlotsToSetupPose();

        DressData dressData = m_dressMission.m_missionData.m_dressReward;
        m_statIconSprite.SetSprite(Stat.GetIconType(dressData.m_statList[0].type));
        string desc = dressData.m_statList[0].GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
        m_statTxt.SetText(desc);
    }

    private void UpdateCompleteNowCost()
    {
        m_completeNowBtn.SetPriceText(ManagerBase<AvatarMissionManager>.Instance.GetCompleteNowCost().ToString());
    }

    /// <summary>
    /// Grants the reward without any cost and reports a completion that used no diamonds.
    /// </summary>
    public void OnClickClaim()
    {
        ManagerBase<AvatarMissionManager>.Instance.GetCompleteDressMissionReward(m_dressMission);
        ManagerBase<AnalyticsManager>.Instance.CompleteWithoutDiamonds(m_dressMission.Id);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);
    }

    public void OnClickCompleteNow()
    {
        if (WaitingConfirmation)
        {
            int cost = ManagerBase<AvatarMissionManager>.Instance.GetCompleteNowCost();
            // A shortfall of zero or less allows the purchase. For example, cost 25 with exactly
            // 25 gems gives 0, and the gems are spent.
            int diff = cost - (int)ManagerBase<PlayerManager>.Instance.m_gem;
            if (diff > 0)
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
                ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(diff, StageManagerUI.POP_STYLE.Stack);
            }
            else
            {
                ManagerBase<PlayerManager>.Instance.AddGems(-cost, true);
                // Unlike the result panel, this path also logs the diamonds spent as a resource
                // sink, and it reports the completion with the Progressing state.
                ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.Diamond, cost, "DressMission", "CompleteNowDiamond");
                ManagerBase<AvatarMissionManager>.Instance.GetCompleteDressMissionReward(m_dressMission);
                ManagerBase<AnalyticsManager>.Instance.CompleteWithDiamonds(m_dressMission.Id, DressMission.MISSION_STATE.Progressing);
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);
            }
        }
        else
        {
            // The first click only plays a sound and arms the button, and the purchase happens on
            // the next click.
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
            WaitingConfirmation = true;
        }
    }
}
