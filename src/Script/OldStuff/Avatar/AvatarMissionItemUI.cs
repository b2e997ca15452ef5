/*
 * Shows one mission row in the reward panel, with its icon, name, gem reward and a clipped
 * progress bar, and switches the row between its in-progress group and its completed group. Init
 * binds the row to a mission and to the owning panel. UpdateUI hooks both the row and the panel
 * onto the mission's m_updateUI delegate, so later progress changes refresh both. When a refresh
 * finds the mission completed but not yet rewarded, the reward is claimed through the mission
 * manager and a gem particle flies to the player's gem counter. OnDisable clears the delegate, so
 * a hidden row stops getting updates.
 */
using System.Collections;
using UnityEngine;

public class AvatarMissionItemUI : MonoBehaviour
{
    public enum PANEL_TYPE
    {
        InProgress,
        Completed,
    }

    public Transform m_playerGemTransform;
    public tk2dSprite m_missionIcon;
    public tk2dSprite m_iconOutline;
    public tk2dTextMesh m_missionNameTxt;

    [Header("In progress group")]
    public GameObject m_progressPanel;
    public tk2dClippedSprite m_progressClipSprite;
    public tk2dTextMesh m_progressTxt;

    [Header("Complete group")]
    public IconText m_rewardIconTxt;

    public GameObject m_completePanel;

    /// <summary>
    /// Set by Init and read by every other method, so Init must run first.
    /// </summary>
    private DressMission.Mission m_mission;
    private AvatarMissionRewardPanel m_mainPanel;
    private string m_barSpriteCache;

    private void OnDisable()
    {
        // Sets the whole delegate to null rather than removing one handler, so the panel's handler
        // added by UpdateUI is dropped too; the next UpdateUI call adds both again.
        if (m_mission != null)
        {
            m_mission.m_updateUI = null;
        }
    }

    public void Init(DressMission.Mission mission, AvatarMissionRewardPanel panel)
    {
        m_mainPanel = panel;
        m_mission = mission;
        m_missionNameTxt.text = m_mission.ObjectiveName;
        m_rewardIconTxt.SetText(" x" + m_mission.m_data.m_gemReward, true);
        // Puts the bar back on its normal sprite, undoing any grayscale sprite set by OnTimesUp.
        m_progressClipSprite.SetSprite("ui_btn_30");
        SetIcon();
        // An already rewarded mission goes straight to the completed group, while a completed but
        // unclaimed one starts the claim animation.
        if (m_mission.m_rewarded)
        {
            SetPanel(PANEL_TYPE.Completed);
        }
        else
        {
            SetPanel(PANEL_TYPE.InProgress);
            if (m_mission.IsCompleted)
            {
                StartCoroutine(ObtainRewardAnimation());
            }
        }
        UpdateProgressContent();
    }

    public void UpdateUI()
    {
        // Handlers are added only while the delegate is empty, so repeated calls don't stack
        // duplicate subscriptions.
        if (m_mission.m_updateUI == null)
        {
            m_mission.m_updateUI += UpdateUI;
            m_mission.m_updateUI += m_mainPanel.UpdateOnProgressChange;
        }

        UpdateProgressContent();
    }

    private void SetIcon()
    {
        m_missionIcon.SetSprite(m_mission.ObjectiveIcon);
        DRESS_MISSION_TYPE type = m_mission.m_data.m_type;

        // Nine mission types draw their icon at a reduced scale, and every other type keeps a
        // scale of 1.
        float scale = 1.0f;
        if (type == DRESS_MISSION_TYPE.LightupTimes ||
            type == DRESS_MISSION_TYPE.ReceiveBlessing ||
            type == DRESS_MISSION_TYPE.UseBigBang ||
            type == DRESS_MISSION_TYPE.UseLightShower ||
            type == DRESS_MISSION_TYPE.UseLunarGlow ||
            type == DRESS_MISSION_TYPE.UseLumiSurge ||
            type == DRESS_MISSION_TYPE.UseFairyBlossom ||
            type == DRESS_MISSION_TYPE.UseStardustLantern ||
            type == DRESS_MISSION_TYPE.ActivateBeaconOfLight)
        {
            scale = 0.59130436f;
        }

        // The outline shows for eight of those nine types; ActivateBeaconOfLight is scaled down
        // but gets no outline.
        if (type == DRESS_MISSION_TYPE.LightupTimes ||
            type == DRESS_MISSION_TYPE.ReceiveBlessing ||
            type == DRESS_MISSION_TYPE.UseBigBang ||
            type == DRESS_MISSION_TYPE.UseLightShower ||
            type == DRESS_MISSION_TYPE.UseLunarGlow ||
            type == DRESS_MISSION_TYPE.UseLumiSurge ||
            type == DRESS_MISSION_TYPE.UseFairyBlossom ||
            type == DRESS_MISSION_TYPE.UseStardustLantern)
        {
            m_iconOutline.gameObject.SetActive(true);
        }
        else
        {
            m_iconOutline.gameObject.SetActive(false);
        }

        m_missionIcon.transform.SetLocalScale(scale, scale);
    }

    public void SetPanel(PANEL_TYPE type)
    {
        if (type == PANEL_TYPE.InProgress)
        {
            m_progressPanel.SetActive(true);
            m_completePanel.SetActive(false);
        }
        else if (type == PANEL_TYPE.Completed)
        {
            m_progressPanel.SetActive(false);
            m_completePanel.SetActive(true);
        }
    }

    private void UpdateProgressContent()
    {
        // The cast avoids integer division. For example, 3 of 10 gives 0.3, so the clip rect shows
        // the left 30% of the bar and the text reads 3/10.
        float ratio = (float)m_mission.m_currAmount / m_mission.m_data.m_amount;
        m_progressTxt.text = m_mission.m_currAmount + "/" + m_mission.m_data.m_amount;
        m_progressClipSprite.ClipRect = new Rect(0, 0, ratio, 1);

        if (m_mission.m_rewarded == false)
        {
            if (m_mission.IsCompleted)
            {
                StartCoroutine(ObtainRewardAnimation());
            }
        }
        else
        {
            SetPanel(PANEL_TYPE.Completed);
        }
    }

    public void OnTimesUp()
    {
        // Only a mission that is still incomplete when time runs out gets the grayscale bar.
        if (m_mission.IsCompleted == false)
        {
            m_progressClipSprite.SetSprite("ui_btn_30_grayscale");
        }
    }

    private IEnumerator ObtainRewardAnimation()
    {
        // The claim happens at once, and the half-second wait only delays the panel switch and the
        // particle, which flies from the reward icon to m_playerGemTransform.
        ManagerBase<AvatarMissionManager>.Instance.GetCompleteMissionReward(m_mission);
        yield return new WaitForSeconds(0.5f);
        SetPanel(PANEL_TYPE.Completed);
        ManagerBase<CurrencyManager>.Instance.CreatePearlParticle(5, (int)m_mission.m_data.m_gemReward, m_rewardIconTxt.icon.transform.position, m_playerGemTransform, true);
    }
}
