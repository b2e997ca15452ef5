/*
 * Shows one stat row in the avatar reward popup. Each public call resets the completion flag,
 * activates the row and fills its icon and text from the given Stat. It then runs a coroutine: a
 * wait for the unlock particles to die out, or a fade-in. The coroutine sets m_displayComplete to
 * true when it ends.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class AvatarRewardStatItemUI : MonoBehaviour
{
    public IconText m_statIconTxt;
    public tk2dTextMesh     m_statTxt;
    public tk2dSprite       m_statIconSprite;
    public ParticleSystem   m_unlockParticle;

    private bool m_displayComplete;

    /// <summary>
    /// The object is activated before StartCoroutine because Unity cannot start a coroutine on an
    /// inactive GameObject.
    /// </summary>
    public void SetAsUnlock(Stat stat)
    {
        m_displayComplete = false;

        gameObject.SetActive(true);
        
        SetStats(stat);

        StartCoroutine(WaitUnlockParticleFinish());
    }

    public void SetAsNormal(Stat stat)
    {
        m_displayComplete = false;

        gameObject.SetActive(true);

        SetStats(stat);

        StartCoroutine(PlayAnim());
    }

    public void SetAsLock()
    {
        gameObject.SetActive(false);
    }

    private void SetStats(Stat stat)
    {
        m_statIconSprite.SetSprite(Stat.GetIconType(stat.type));
        m_statIconTxt.SetText(stat.GetDescription(), true, false);
    }

    private IEnumerator PlayAnim()
    {
        // Alpha is set to zero first so each fade starts from fully transparent. The 1 second wait
        // below outlasts the 0.5 second tweens.
        m_statTxt.SetAlpha(0);
        m_statIconSprite.SetAlpha(0);

        DOTween.ToAlpha(() => m_statTxt.color, x => m_statTxt.color = x, 1f, 0.5f);
        DOTween.ToAlpha(() => m_statIconSprite.color, x => m_statIconSprite.color = x, 1f, 0.5f);

        yield return new WaitForSeconds(1f);

        m_displayComplete = true;
    }

    private IEnumerator WaitUnlockParticleFinish()
    {
        m_unlockParticle.Play();

        // IsAlive stays true while any particle remains, so this checks once per frame until the
        // effect has fully died.
        while (m_unlockParticle.IsAlive())
        {
            yield return null;
        }

        m_displayComplete = true;
    }
}
