/*
 * Spins the target transform endlessly with a DOTween tween. The tween starts on enable when
 * m_playOnEnable is set, or when StartRotate is called, and it is killed on disable.
 */
using UnityEngine;
using DG.Tweening;

public class RotateAnimator : MonoBehaviour
{
    [SerializeField] private bool m_playOnEnable;
    [SerializeField] private Ease m_ease;
    [SerializeField] private Vector3 m_rotateEndValue;
    [SerializeField] private float m_rotateDuration;
    [SerializeField] private Transform m_target;

    private Tweener m_rotateTweener;
    
    void OnEnable()
    {
        if (m_playOnEnable)
            StartRotate();
    }

    void OnDisable()
    {
        StopRotate();
    }

    public void StartRotate()
    {
        // Relative mode with incremental loops makes each cycle turn by another m_rotateEndValue
        // from where the last cycle ended, and -1 loops forever. FastBeyond360 lets turns past 360
        // degrees play out in full.
        m_rotateTweener = m_target.DORotate(m_rotateEndValue, m_rotateDuration, RotateMode.FastBeyond360)
                    .SetEase(m_ease)
                    .SetLoops(-1, LoopType.Incremental)
                    .SetRelative(true);
    }

    public void StopRotate()
    {
        if (m_rotateTweener != null)
        {
            m_rotateTweener.Kill();
            // Clearing the reference makes a second StopRotate call do nothing.
            m_rotateTweener = null;
        }
    }
}
