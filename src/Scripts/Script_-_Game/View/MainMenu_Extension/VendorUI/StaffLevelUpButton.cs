/*
 * Runs the looping highlight animation on a staff level-up button while it is active. Each enable
 * caches the icon's rest position once, then starts two looping tweens on the fx sprite: a slide
 * from the x of m_points[0] to the x of m_points[1], and a fade from 0.3 alpha to zero. It also
 * starts an optional up-and-down bob on the icon. Disabling kills the tweens, so the next enable
 * starts fresh ones.
 */
using UnityEngine;
using DG.Tweening;

public class StaffLevelUpButton : ButtonBase {

    //=============Properties==============
    public Transform m_levelUpIcon;
    public tk2dSprite m_fx;
    public Transform[] m_points;

    private Tweener m_translateTween;
    private Tweener m_fadeTween;
    private Tweener m_iconTween;

    private Vector3 m_levelUpStartPoint;
    private Vector3 m_levelUpEndPoint;
    /// <summary>
    /// Ensures the start point is read only on the first enable; a later read could capture a
    /// position left shifted by a bob tween killed mid-flight.
    /// </summary>
    private bool m_cachaPos = false;

    //=============Methods=================
    public override void Init() {
        base.Init();
    }

    protected override void OnDisableInternal() {

        DestroyTween();
    }

    protected override void OnEnableInternal() {
        CachePos();
        Display();
    }

    private void CachePos() {

        if (m_cachaPos == true) {
            return;
        }

        if (m_levelUpIcon != null) {
            m_levelUpStartPoint = m_levelUpIcon.transform.localPosition;
            // The bob's top is 0.1 units above the rest position.
            m_levelUpEndPoint = m_levelUpIcon.transform.localPosition + Vector3.up * 0.1f;
        }

        m_cachaPos = true;
    }

    public void SetActive(bool flag) {
        gameObject.SetActive(flag);
    }

    private void Display() {
        //opacity
        m_fx.transform.SetLocalPositionX(m_points[0].transform.localPosition.x);
        m_fx.SetAlpha(0.3f);

        m_translateTween = m_fx.transform.DOLocalMoveX(m_points[1].transform.localPosition.x, 1.1f).SetLoops(-1);
        m_fadeTween = DOTween.ToAlpha(() => m_fx.color, x => m_fx.color = x, 0f, 1.1f).SetEase(Ease.InExpo).SetLoops(-1);

        if (m_levelUpIcon != null) {
            //level up button
            m_levelUpIcon.SetLocalPositionY(m_levelUpStartPoint.y);
            // With 0.55 s per leg in Yoyo mode, one up-and-down cycle takes 1.1 s, the same period
            // as the fx sweep.
            m_iconTween = m_levelUpIcon.transform.DOLocalMoveY(m_levelUpEndPoint.y, 0.55f)
                .SetEase(Ease.InBack).SetLoops(-1, LoopType.Yoyo);
        }


    }


    private void DestroyTween() {
        if (m_fadeTween != null) {
            m_fadeTween.Kill();
        }

        if (m_translateTween != null) {
            m_translateTween.Kill();
        }

        if (m_iconTween != null) {
            m_iconTween.Kill();
        }
    }
}
