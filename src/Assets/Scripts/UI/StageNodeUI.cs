/*
 * One node of the stage indicator: a ring with an inner circle, a stage number, an optional boss
 * horn, a radial fill for progress within the stage, and small dots. StageIndicatorUI sets its
 * content, alpha and sprite style. SetContent should run first, because ColorAlpha, SetToCurrNode
 * and SetToOuterNode all read m_isBoss from it.
 */
using DG.Tweening;
using UnityEngine;

public class StageNodeUI : MonoBehaviour
{
    public StageIndicatorUI m_stageIndicator;
    public tk2dSprite m_hornSprite;
    public tk2dSprite m_circleBaseSprite;
    public tk2dSprite m_circleInnerSprite;
    public tk2dRadialSprite m_radialSprite;
    public tk2dSprite[] m_circleDots;
    public tk2dTextMesh m_stageTxt;

    private bool m_isBoss;

    /// <summary>
    /// Reading returns the base ring's alpha. Writing sets the base, inner circle, text and radial
    /// fill together, plus the horn only for boss nodes.
    /// </summary>
    public float ColorAlpha
    {
        get { return m_circleBaseSprite.color.a; }
        set
        {
            float alphaVal = value;

            m_circleBaseSprite.SetAlpha(alphaVal);
            m_circleInnerSprite.SetAlpha(alphaVal);
            m_stageTxt.SetAlpha(alphaVal);
            m_radialSprite.SetAlpha(alphaVal);

            if (m_isBoss)
                m_hornSprite.SetAlpha(alphaVal);
        }
    }

    public void UpdateSegment()
    {
        int currProgress = ManagerBase<PlayerManager>.Instance.GetProgressCount;
        float maxProgress = ManagerBase<PlayerManager>.Instance.GetMaxProgress;

        // The fill is currProgress / maxProgress, so 3 of 10 gives 0.3.
        float progressPerSegment = 1 / maxProgress;

        m_radialSprite.VisibleAmount = progressPerSegment * currProgress;
    }

    public void UpdateAsComplete()
    {
        m_radialSprite.VisibleAmount = 1;
    }

    public void ResetSegment()
    {
        m_radialSprite.VisibleAmount = 0;
    }

    public void SetContent(string stageTxt, bool isBoss)
    {
        m_isBoss = isBoss;
        if (m_isBoss)
            m_hornSprite.gameObject.SetActive(true);
        else
            m_hornSprite.gameObject.SetActive(false);

        m_stageTxt.text = stageTxt;
    }

    public void SetToCurrNode()
    {
        m_circleInnerSprite.SetSprite(m_stageIndicator.m_nodeCirclePass.SpriteName);

        if (m_isBoss)
            m_hornSprite.SetSprite(m_stageIndicator.m_hornPass.SpriteName);
    }

    public void SetToOuterNode()
    {
        m_circleInnerSprite.SetSprite(m_stageIndicator.m_nodeCircle.SpriteName);

        if (m_isBoss)
            m_hornSprite.SetSprite(m_stageIndicator.m_horn.SpriteName);

        // Outer nodes never show a partial fill.
        ResetSegment();
    }

    /// <summary>
    /// Alphas are applied to dots by index. Dots without a value keep their alpha, and extra values
    /// are ignored.
    /// </summary>
    public void SetDotColor(params float[] alphaParameters)
    {
        for (int i = 0; i < m_circleDots.Length; i++)
        {
            if (i > alphaParameters.Length - 1)
                break;

            m_circleDots[i].SetAlpha(alphaParameters[i]);
        }
    }

    public void ToColorAlpha(float alphaVal, float time)
    {
        // Tweens through ColorAlpha so that every part of the node fades together.
        DOTween.To(() => ColorAlpha, (x) => ColorAlpha = x, alphaVal, time);
    }

    public void ToColorDotAlpha(float time, params float[] alphaParameters)
    {
        for (int i = 0; i < m_circleDots.Length; i++)
        {
            if (i > alphaParameters.Length - 1)
                break;
            // A per-iteration copy gives each tween its own sprite to capture.
            tk2dSprite dotSprite = m_circleDots[i];
            DOTween.ToAlpha(() => dotSprite.color, x => dotSprite.color = x, alphaParameters[i], time);
        }
    }
}
