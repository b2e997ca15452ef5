/*
 * Shows a material's sprite and an "x"-prefixed amount, and on PlayAnim moves to a given position
 * and pops in. The item scales up from zero with an overshooting ease while the quantity text
 * fades in. Two glow transforms spin in opposite directions and a glow sprite pulses its alpha
 * between 1 and 0. These looping tweens run until OnDisable kills them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GuildMaterialItemUI : MonoBehaviour
{
    #region Variables
    public tk2dSprite m_icon;
    public tk2dTextMesh m_quantityTxt;
    public Transform m_frontGlow;
    public Transform m_backGlow;
    public tk2dSprite m_glowSprite;
    #endregion

    private Tween m_glowFadeTween;

    private void OnDisable()
    {
        // DOKill stops tweens started on these three transforms; the glow fade tween was started
        // on the glow sprite instead, so it is kept in a field and killed on its own here.
        transform.DOKill();
        m_frontGlow.DOKill();
        m_backGlow.DOKill();
        if (m_glowFadeTween != null)
        {
            m_glowFadeTween.Kill();
            m_glowFadeTween = null;
        }
    }

    public void Init(MaterialData data, int amount)
    {
        m_icon.SetSprite(data.m_spriteData.SpriteName);
        m_quantityTxt.text = "x" + amount.ToString();
    }

    public void SetColor(Color color)
    {
        m_glowSprite.color = color;
    }

    public void PlayAnim(Vector3 endPos)
    {
        transform.position = endPos;
        StartCoroutine(PlayAnimRoutine());
    }

    IEnumerator PlayAnimRoutine()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PREMIUM_IAP_GET);
        transform.localScale = Vector3.zero;
        m_quantityTxt.SetAlpha(0);
        // Rotations reset to zero so every play starts from the same angle, since the spin below
        // is relative to the current rotation.
        m_frontGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_backGlow.transform.localRotation = Quaternion.Euler(Vector3.zero);
        // Relative 90-degree steps of 4 s each, looped incrementally with a linear ease, make one
        // continuous spin; int.MaxValue loops keep it running until OnDisable kills it.
        m_frontGlow.DOLocalRotate(Vector3.forward * 90, 4f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative(true);
        m_backGlow.DOLocalRotate(Vector3.back * 90, 4f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Incremental).SetRelative(true);

        m_glowSprite.SetAlpha(1f);
        // The yoyo loop fades alpha from 1 to 0 over 4 s, then back to 1, and repeats.
        m_glowFadeTween = m_glowSprite.DoTweenFade(0, 4f).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(Ease.Linear);
        transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack, 2f);
        m_quantityTxt.DoTweenFade(1f, 0.3f);
        yield return null;
    }
}
