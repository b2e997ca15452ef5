/*
 * Drives a boss countdown display: the text shows the time with one decimal, and the bar is
 * clipped horizontally to the time left. Init must run before SetRatio because it builds the clip
 * rect.
 */
using DG.Tweening;
using UnityEngine;

public class BossTimerUI : MonoBehaviour
{
    public tk2dClippedSprite m_timerBar;
    public tk2dTextMesh m_timerTxt;

    //Cached vars
    private Rect m_fillRect;

    //Alert vars
    private bool m_isAnimating;

    public void Init()
    {
        m_fillRect = new Rect(0f, 0f, 1f, 1f);
    }

    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
    }

    public void Reset()
    {
        m_isAnimating = false;
    }

    public void SetText(float time)
    {
        m_timerTxt.text = time.ToString("0.0");
    }

    public void SetRatio(float time, float maxTime)
    {
        if (maxTime <= 0f)
        {
            Debug.LogWarning("MaxTime is zero. Can't divide by zero");
            maxTime = 1f;
        }

        float ratio = time / maxTime;

        // For example, 3 of 10 seconds gives width 0.3, showing the left 30% of the bar.
        m_fillRect.width = ratio;
        m_timerBar.ClipRect = m_fillRect;
    }

    public void AlertTimer()
    {
        if (m_isAnimating == false)
        {
            Vector3 targetScale = new Vector3(1.3f, 1.3f, 1f);
            // The text grows to 1.3 and back over 0.4 s, and m_isAnimating drops further alerts
            // until the pulse completes.
            m_timerTxt.transform.DOScale(targetScale, 0.2f).SetLoops(2, LoopType.Yoyo).OnComplete(() => m_isAnimating = false);

            m_isAnimating = true;
        }
    }
} //class end
