/*
 * Shows the reward for a finished tutorial mission and grants it when the player confirms.
 * SetReward must run first: it stores the mission, picks which panel and text to show from the
 * reward type, and resets both flags. OnClickConfirm asks TutorialManager to give the reward. It
 * then either closes the overlay at once or, for Lightstone rewards, plays a scale-in reveal
 * frame. OnClickDisplayReward closes that frame only after the reveal animation has finished.
 */
using System.Collections;
using DG.Tweening;

using UnityEngine;

public class TutorialMissionRewardUI : OverlayBase
{
    public enum REWARD_TYPE
    {
        NormalReward, TutorialReward
    }

    public tk2dSprite m_sprite;
    public ButtonBase m_confirmButton;

    [Header("NormalReward")]
    public GameObject m_normalRewardGroup;
    public tk2dTextMesh m_normalRewardQuantityTxt;

    [Header("TutorialReward")]
    public GameObject m_tutRewardGroup;
    public tk2dTextMesh m_tutRewardTxt;

    public GameObject m_displayRewardGroup;
    public GameObject m_displayRewardFrame;
    public DailyRewardItemUI m_rewardSprite;

    private TutorialMission m_mission;
    /// <summary>
    /// Set only for Lightstone rewards in SetReward. It decides whether confirming closes the
    /// overlay at once or shows the reveal frame first.
    /// </summary>
    private bool m_displayReward;
    /// <summary>
    /// Stays false until the reveal scale tween completes, so taps during the animation are ignored
    /// by OnClickDisplayReward.
    /// </summary>
    private bool m_readyForInput;

    #region Base Functions
    public override void Init()
    {
        m_confirmButton.Init();
        // All groups start hidden so that only the one chosen by SetReward becomes visible.
        gameObject.SetActive(false);

        m_normalRewardGroup.SetActive(false);
        m_tutRewardGroup.SetActive(false);
        m_displayRewardGroup.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void SetReward(TutorialMission mission)
    {
        // Hides the reveal group, which an earlier Lightstone reveal may have left active.
        m_displayRewardGroup.SetActive(false);

        var rewardType = mission.m_data.m_rewardType;

        m_mission = mission;
        m_sprite.gameObject.SetActive(true);
        m_sprite.SetSprite(mission.m_data.RewardSprite);
        // Pre-fills the reveal item with the data's sprite; OnClickConfirm replaces it with the
        // sprite name returned by the manager.
        m_rewardSprite.SetData(mission.m_data.RewardSprite, (int)mission.m_data.m_rewardValue);

        m_displayReward = false;
        m_readyForInput = false;

        // Reward types with no case here leave both groups hidden and m_displayReward false, so
        // confirming closes the overlay directly.
        switch (rewardType)
        {
            case TutorialMissionData.REWARD_TYPE.Gold:
                m_normalRewardGroup.SetActive(true);
                m_normalRewardQuantityTxt.text = "x" + mission.m_data.m_rewardValue;
                break;
            case TutorialMissionData.REWARD_TYPE.Gem:
                m_normalRewardGroup.SetActive(true);
                m_normalRewardQuantityTxt.text = "x" + mission.m_data.m_rewardValue;
                break;
            case TutorialMissionData.REWARD_TYPE.Lightstone:
                m_normalRewardGroup.SetActive(true);
                m_normalRewardQuantityTxt.text = "x" + mission.m_data.m_rewardValue;
                m_displayReward = true;
                break;
            case TutorialMissionData.REWARD_TYPE.Aura:
                m_tutRewardGroup.SetActive(true);
                m_tutRewardTxt.text = Language.Get("ui_text_aurareward", "TutorialMission");
                break;
            case TutorialMissionData.REWARD_TYPE.Chest:
                m_tutRewardGroup.SetActive(true);
                m_tutRewardTxt.text = Language.Get("ui_text_shopreward", "TutorialMission");
                break;
            case TutorialMissionData.REWARD_TYPE.StardustLantern:
                m_tutRewardGroup.SetActive(true);
                m_tutRewardTxt.text = Language.Get("ui_text_lanternreward", "TutorialMission");
                break;
            case TutorialMissionData.REWARD_TYPE.StardustRain:
                m_tutRewardGroup.SetActive(true);
                m_tutRewardTxt.text = Language.Get("ui_text_rainreward", "TutorialMission");
                break;
        }
    }
    #endregion

    #region OnClick Events
    public void OnClickConfirm()
    {
        var rewardSpriteName = string.Empty;
        // The out parameter returns the sprite name used for the reveal item. This relies on
        // m_mission having been set by SetReward.
        ManagerBase<TutorialManager>.Instance.GiveMissionReward(out rewardSpriteName);

        m_rewardSprite.SetData(rewardSpriteName, (int)m_mission.m_data.m_rewardValue);

        m_normalRewardGroup.SetActive(false);
        m_tutRewardGroup.SetActive(false);

        DisplayReward();
    }

    public void OnClickDisplayReward()
    {
        if (!m_readyForInput) return;
        ManagerBase<StageManagerUI>.Instance.CloseOverlay(this);
    }

    #endregion

    private void DisplayReward()
    {
        if (!m_displayReward)
        {
            ManagerBase<StageManagerUI>.Instance.CloseOverlay(this);
        }
        else
        {
            StartCoroutine(ShowRewardFrame());
        }
    }

    private IEnumerator ShowRewardFrame()
    {
        m_normalRewardGroup.SetActive(false);
        m_tutRewardGroup.SetActive(false);
        m_sprite.gameObject.SetActive(false);

        m_displayRewardGroup.SetActive(true);
        // The frame grows from zero to full size over 0.5 seconds with an OutBack overshoot, and
        // input unlocks only when the tween completes.
        m_displayRewardFrame.transform.localScale = Vector3.zero;
        m_displayRewardFrame.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
            m_readyForInput = true;
        });
        // The coroutine yields once and ends; the animation is driven by DOTween rather than by
        // this coroutine.
        yield return null;
    }
}
