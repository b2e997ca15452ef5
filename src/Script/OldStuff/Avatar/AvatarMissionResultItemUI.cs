/*
 * Shows one mission's outcome in the last-chance panel: its icon, a completed or failed marker,
 * and any reward still owed. Init copies the marker's sprite name from the panel's template
 * sprites and then checks the reward. A completed mission that has not been rewarded is claimed
 * through the mission manager right away. A second later its gem label is replaced by a particle
 * flying to the player's gem counter. Clicking the row passes the mission and an anchor position
 * back to the panel.
 */
using System.Collections;
using UnityEngine;

public class AvatarMissionResultItemUI : MonoBehaviour
{
    public Transform m_miniPopUpPoint;
    public Transform m_playerGemTransform;
    public tk2dSprite m_missionIcon;
    public tk2dSprite m_iconOutline;
    public tk2dSprite m_completeIndicator;
    public IconText m_gemIconRewardTxt;

    private DressMission.Mission m_mission;
    /// <summary>
    /// Supplies the marker sprites and receives clicks; Init must set it before anything else uses
    /// it.
    /// </summary>
    private AvatarMissionLastChancePanel m_mainPanel;

    public void Init(DressMission.Mission mission, AvatarMissionLastChancePanel panel)
    {
        m_mission = mission;
        m_mainPanel = panel;

        SetIcon();
        if (m_mission.IsCompleted == true)
        {
            m_completeIndicator.SetSprite(m_mainPanel.m_completeIndicatorSprite.SpriteName);
        }
        else
        {
            m_completeIndicator.SetSprite(m_mainPanel.m_failIndicatorSprite.SpriteName);
        }

        CheckReward();
    }

    private void CheckReward()
    {
        // The gem label is visible only for a completed, unrewarded mission, and only until
        // GiveUnclaimedReward hides it.
        if (m_mission.IsCompleted)
        {
            if (m_mission.m_rewarded == false)
            {
                m_gemIconRewardTxt.gameObject.SetActive(true);
                m_gemIconRewardTxt.SetText(" x" + m_mission.m_data.m_gemReward, true);
                StartCoroutine(GiveUnclaimedReward());
            }
            else
            {
                m_gemIconRewardTxt.gameObject.SetActive(false);
            }
        }
        else
        {
            m_gemIconRewardTxt.gameObject.SetActive(false);
        }
    }

    private IEnumerator GiveUnclaimedReward()
    {
        // The claim is immediate, and the one-second wait only delays the particle and the hiding
        // of the label.
        ManagerBase<AvatarMissionManager>.Instance.GetCompleteMissionReward(m_mission);
        yield return new WaitForSeconds(1f);
        ManagerBase<CurrencyManager>.Instance.CreatePearlParticle(5, (int)m_mission.m_data.m_gemReward, m_gemIconRewardTxt.icon.transform.position, m_playerGemTransform, true);
        m_gemIconRewardTxt.gameObject.SetActive(false);
    }

    private void SetIcon()
    {
        m_missionIcon.SetSprite(m_mission.ObjectiveIcon);
        DRESS_MISSION_TYPE type = m_mission.m_data.m_type;

        // Uses the same icon rules as the in-progress row: nine types shrink, and all of them
        // except ActivateBeaconOfLight also show the outline.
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

    public void OnClick()
    {
        // Hands the mission and the world position of m_miniPopUpPoint to the panel.
        m_mainPanel.ClickMissionIcon(m_mission, m_miniPopUpPoint.position);
    }
}
