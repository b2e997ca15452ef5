/*
 * One ranking row. It shows a tier's icon, name and requirement description, plus the reward icons
 * with a positive amount. Shown icons are placed left to right from x = 0. Its height is read from
 * the tk2d layout so that the ranking pop-up can stack rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class LiveOpsRankingRowUI : MonoBehaviour
{
    [SerializeField] private tk2dSprite m_icon;
    [SerializeField] private tk2dTextMesh m_tierTxt;
    [SerializeField] private tk2dTextMesh m_tierDescTxt;
    [SerializeField] private GameObject m_beanIcon;

    [SerializeField] private tk2dUILayout m_layout;

    [SerializeField] private LiveOpsRankingRewardUI m_staffReward;
    [SerializeField] private LiveOpsRankingRewardUI m_lightstoneReward;
    [SerializeField] private LiveOpsRankingRewardUI m_commonMatReward;
    [SerializeField] private LiveOpsRankingRewardUI m_rareMatReward;
    [SerializeField] private LiveOpsRankingRewardUI m_lightSeedReward;

    public TokenHuntRewardItem RewardItem { get; private set; }
    /// <summary>
    /// Shown reward icons in fixed order: staff, lightstone, common material, rare material, light
    /// seed.
    /// </summary>
    List<Transform> enableRewards = new List<Transform>();
    /// <summary>
    /// Horizontal step between reward icons. Three shown rewards sit at x = 0, 0.78 and 1.56.
    /// </summary>
    private float m_offset = 0.78f;

    public virtual void Init(TokenHuntRewardItem item, bool isPlayerCurrentRank = false)
    {
        RewardItem = item;
        PopulateDetails();
    }

    /// <summary>
    /// Subclasses can add fields after calling this base version, which every call to Init reaches.
    /// </summary>
    protected virtual void PopulateDetails()
    {
        m_icon.SetSprite(RewardItem.RankSpriteName);
        m_tierTxt.text = RewardItem.RankName;
        m_tierDescTxt.text = RewardItem.RankRequirementDesc;

        m_staffReward.Setup(RewardItem.m_staff);
        m_lightstoneReward.Setup(RewardItem.m_lightstone);
        m_commonMatReward.Setup(RewardItem.m_commonMat);
        m_rareMatReward.Setup(RewardItem.m_rareMat);
        m_lightSeedReward.Setup(RewardItem.m_lightseed);

        enableRewards.Clear();

        DisableGOIfEmptyReward(m_staffReward.gameObject, RewardItem.m_staff);
        DisableGOIfEmptyReward(m_lightstoneReward.gameObject, RewardItem.m_lightstone);
        DisableGOIfEmptyReward(m_commonMatReward.gameObject, RewardItem.m_commonMat);
        DisableGOIfEmptyReward(m_rareMatReward.gameObject, RewardItem.m_rareMat);
        DisableGOIfEmptyReward(m_lightSeedReward.gameObject, RewardItem.m_lightseed);

        for (int i = 0; i < enableRewards.Count; i++)
        {
            var dest = new Vector3(0, enableRewards[i].localPosition.y, enableRewards[i].localPosition.z);
            dest.x += i * m_offset;
            enableRewards[i].localPosition = dest;
        }

        // Rank ID 1 hides both the bean icon and the requirement description. Every other rank
        // shows them.
        var active = RewardItem.m_rankId != 1;
        m_beanIcon.SetActive(active);
        m_tierDescTxt.gameObject.SetActive(active);
    }

    public virtual float GetBoundsHeight()
    {
        return m_layout.GetBoundsHeight();
    }

    /// <summary>
    /// Shows the icon only when its amount is above zero and adds it to enableRewards for layout.
    /// Returns true when the icon was hidden.
    /// </summary>
    bool DisableGOIfEmptyReward(GameObject go, int rewardCount)
    {
        var active = rewardCount > 0;
        go.SetActive(active);

        if (active)
            enableRewards.Add(go.transform);

        return !active;
    }
}
