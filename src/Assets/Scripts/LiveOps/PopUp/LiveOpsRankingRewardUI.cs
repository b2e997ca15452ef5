/*
 * Reward slot that shows an amount as text and exposes its icon sprite.
 */
using UnityEngine;

public class LiveOpsRankingRewardUI : MonoBehaviour
{
    [SerializeField] private tk2dTextMesh m_rewardAmountTxt;
    [SerializeField] private tk2dSprite m_icon;

    public tk2dSprite Icon { get { return m_icon; } }

    public void Setup(int amount)
    {
        m_rewardAmountTxt.text = amount.ToString();
    }
}
