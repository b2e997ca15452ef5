/*
 * Grows a set of fin transforms step by step from a root point toward a max-growth point with
 * DOTween, and resets them with new sprites. Each growth call picks a fin at random without
 * replacement from `_lotList`, so every fin grows once before any repeats. The list refills when
 * it runs empty. `m_fishTentacles` and `m_finRootList` are read by the same index, so entry i in
 * each must describe the same fin. Any running tween is completed before the next step is
 * computed, so each step starts from the previous target and not from a mid-animation position.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class FishFinScript : MonoBehaviour
{
    public List<Transform> m_fishTentacles;
    public List<FinRoot> m_finRootList = new();

    /// <summary>
    /// Indices of fins not yet grown in the current round; filled by ResetLotList.
    /// </summary>
    private List<int> _lotList = new();

    public void Init()
    {
        ResetLotList();
    }

    public void GrowEitherTentacles()
    {
        if (_lotList.Count <= 0)
        {
            ResetLotList();
        }

        // Random.Range with int arguments excludes the max, so this gives a valid index into the
        // remaining entries.
        var lotIndex = Random.Range(0, _lotList.Count);
        var fishNum = _lotList[lotIndex];
        // Remove fish from lot
        _lotList.RemoveAt(lotIndex);

        // Increment fish growth index
        m_finRootList[fishNum].growthIndex++;

        // Complete animation
        m_fishTentacles[fishNum].DOComplete();

        // Calculate new fish position
        var newPos = m_fishTentacles[fishNum].transform.localPosition +
                     m_finRootList[fishNum].GetVectorMagnitude();

        // Shift forward to prevent overlapping sprite
        newPos.z += 0.1f;

        // Each step adds a quarter of the root-to-max vector plus 0.1 on z, so the z offset builds
        // up over the steps.
        var isFullyGrown = false;

        // If fish growth is maxed, set new position to max tentacle grown position
        if (m_finRootList[fishNum].growthIndex >= FinRoot.MAX_INDEX)
        {
            isFullyGrown = true;
            // Snaps to the exact max point instead of the accumulated sum, which also drops the z
            // offset. growthIndex keeps rising on later picks, and every later pick still lands
            // here.
            newPos = m_finRootList[fishNum].finMaxGrowthPoint.localPosition;
        }

        if (isFullyGrown)
        {
            m_fishTentacles[fishNum]
                .DOLocalMove(newPos, 0.3f).SetEase(Ease.OutBack);
            // The extra punch on the final step marks the fin as fully grown.
            m_fishTentacles[fishNum]
                .DOPunchScale(m_fishTentacles[fishNum].localScale * 0.3f, 0.2f).SetEase(Ease.OutBack, 25, 2);
        }
        else
        {
            m_fishTentacles[fishNum]
                .DOLocalMove(newPos, 0.3f).SetEase(Ease.OutBack);
        }
    }

    public void ResetAllTentacles(PowerUp.TALENT_TYPE talentType, GoldPowerUpSettings goldPowerUpSettings)
    {
        for (var i = 0; i < m_fishTentacles.Count; i++)
        {
            switch (talentType)
            {
                // Each fin gets its own random sprite from the list that matches the talent type.
                case PowerUp.TALENT_TYPE.None:
                    m_fishTentacles[i].GetComponent<tk2dBaseSprite>().SetSprite(
                        goldPowerUpSettings.m_talentlessFinSpriteList[
                            Random.Range(0, goldPowerUpSettings.m_talentlessFinSpriteList.Count)]);
                    break;
                case PowerUp.TALENT_TYPE.Talent1:
                    m_fishTentacles[i].GetComponent<tk2dBaseSprite>().SetSprite(
                        goldPowerUpSettings.m_t1FinSpriteList[Random.Range(0, goldPowerUpSettings.m_t1FinSpriteList.Count)]);
                    break;
                case PowerUp.TALENT_TYPE.Talent2:
                    m_fishTentacles[i].GetComponent<tk2dBaseSprite>().SetSprite(
                        goldPowerUpSettings.m_t2FinSpriteList[Random.Range(0, goldPowerUpSettings.m_t2FinSpriteList.Count)]);
                    break;
                case PowerUp.TALENT_TYPE.Talent3:
                    m_fishTentacles[i].GetComponent<tk2dBaseSprite>().SetSprite(
                        goldPowerUpSettings.m_t3FinSpriteList[Random.Range(0, goldPowerUpSettings.m_t3FinSpriteList.Count)]);
                    break;
            }

            // Puts growth back at zero and places the fin on its root, so the next
            // GrowEitherTentacles starts from the first step.
            m_finRootList[i].growthIndex = 0;
            m_fishTentacles[i].transform.localPosition = m_finRootList[i].finRootPoint.localPosition;
        }
    }

    public void ResetLotList()
    {
        _lotList.Clear();
        for (var i = 0; i < m_fishTentacles.Count; i++)
        {
            _lotList.Add(i);
        }
    }
}

[System.Serializable]
public class FinRoot
{
    [HideInInspector] public int growthIndex;
    public Transform finRootPoint;
    public Transform finMaxGrowthPoint;

    public const int MAX_INDEX = 4;

    /// <summary>
    /// Gives one growth step: with the root at (0,0,0) and the max at (0,2,0), this returns
    /// (0,0.5,0).
    /// </summary>
    public Vector3 GetVectorMagnitude()
    {
        return (finMaxGrowthPoint.localPosition - finRootPoint.localPosition) / (float)MAX_INDEX;
    }
}
