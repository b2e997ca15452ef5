/*
 * Plays a one-shot rank-up animation built from one DOTween sequence. A background bar opens
 * vertically, the arrow and icon fade in, the arrow hops in place, then everything fades out. At
 * the end the object is hidden and the arrow is moved back to its start position. A separate
 * rotating element spins in an endless loop for as long as the sequence runs.
 */
using DG.Tweening;
using UnityEngine;

public class LiveOpsRankUpUI : MonoBehaviour
{
    [Header("reference")]
    [SerializeField] private tk2dSlicedSprite m_bgSprite;
    [SerializeField] private tk2dSprite m_arrow;
    [SerializeField] private tk2dSprite m_icon;
    [SerializeField] private Transform m_rotateTransform;

    [Header("Animation Setting")]
    [SerializeField] private float m_bgScaleDuration;
    [SerializeField] private float m_fadeInDuration;
    [SerializeField] private float m_arrowJumpPower;
    [SerializeField] private int m_arrowJumpNum;
    [SerializeField] private float m_arrowJumpDuration;
    [SerializeField] private float m_fadeOutDuration;

    Tween m_rotateTween;
    

    public void SetIcon(string sprite)
    {
        m_icon.SetSprite(sprite);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);

        m_rotateTransform.gameObject.SetActive(active);
    }

    public void PlayRankUpEffect()
    {
        m_arrow.SetAlpha(0);
        m_icon.SetAlpha(0);
        m_bgSprite.SetAlpha(1);
        m_bgSprite.transform.localScale = new Vector3(1, 0, 1);
        // Captured before the sequence starts. It is both the jump target, so the arrow lands
        // where it began, and the position restored at the end.
        Vector3 arrowStartPos = m_arrow.transform.localPosition;
        SetActive(true);

        PlayRotateEffect();

        Sequence seq = DOTween.Sequence();
        // Steps run in order: the background scales Y from 0 to 1; the arrow and icon fade in
        // together; the arrow jumps; then the background, icon and arrow fade out together; the
        // callback runs last.
        seq.Append(m_bgSprite.transform.DOScaleY(1, m_bgScaleDuration)).
            Append(m_arrow.DoTweenFade(1, m_fadeInDuration)).
            Join(m_icon.DoTweenFade(1, m_fadeInDuration)).
            Append(m_arrow.transform.DOLocalJump(arrowStartPos, m_arrowJumpPower, m_arrowJumpNum, m_arrowJumpDuration)).
            Append(m_bgSprite.DoTweenFade(0, m_fadeOutDuration)).
            Join(DOTween.ToAlpha(() => m_icon.color, x => m_icon.color = x, 0, m_fadeOutDuration)).
            Join(DOTween.ToAlpha(() => m_arrow.color, x => m_arrow.color = x, 0, m_fadeOutDuration)).
            AppendCallback(() =>
            {
                StopRotateEffect();
                gameObject.SetActive(false);
                m_arrow.transform.localPosition = arrowStartPos;
            });
    }

    void PlayRotateEffect()
    {
        m_rotateTransform.localScale = Vector3.zero;
        // Rotates by -90° around z every 4 seconds. With Incremental loops and SetRelative, each
        // loop carries on from where the last one ended, and -1 makes it loop without end until it
        // is killed.
        m_rotateTween = m_rotateTransform.DOLocalRotate(Vector3.back * 90, 4, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRelative(true);
        m_rotateTransform.DOScale(Vector3.one, 0.2f);
    }

    void StopRotateEffect()
    {
        // Kills the looping tween and clears the handle so that a later PlayRotateEffect starts
        // from a clean state.
        if (m_rotateTween != null)
        {
            m_rotateTween.Kill();
            m_rotateTween = null;
        }
        m_rotateTransform.DOScale(Vector3.zero, 0.2f);
    }
}
