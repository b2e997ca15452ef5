/*
 * Plays a short relic pickup effect. A rotating light grows and fades in, then relic particles fly
 * from this object's position to the menu panel, and the light fades out before the object
 * destroys itself.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class RelicPrompt : MonoBehaviour
{
    public tk2dBaseSprite m_retroLight;

    public void SpawnRelics(int amount)
    {
        Color c = m_retroLight.color;
        c.a = 0f;
        m_retroLight.color = c;

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.GEM_PICKUP);

        StartCoroutine(RotateRetroLight());
        // Scale starts at (0,0,1), so only x and y grow to 1, with an overshooting ease over 0.5
        // s.
        m_retroLight.transform.localScale = Vector3.forward;
        m_retroLight.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        DOTween.ToAlpha(
            () => m_retroLight.color,
            x => m_retroLight.color = x,
            1,
            0.3f
        ).OnComplete(() =>
        {
            Transform target = ManagerBase<StageManagerUI>.Instance.m_menuUI.m_panelTransform;

            ManagerBase<CurrencyManager>.Instance.CreateRelicParticle(amount, transform.position, target,
                false, 4);

            DOTween.ToAlpha(
                () => m_retroLight.color,
                x => m_retroLight.color = x,
                0f,
                0.3f
            )
            .SetDelay(0.5f)
            .OnComplete(() =>
            {
                // Destroying the object also ends the endless rotation coroutine started above.
                Destroy(this.gameObject);
            });

        });
    }

    IEnumerator RotateRetroLight()
    {
        while (true)
        {
            m_retroLight.transform.eulerAngles += Vector3.forward * 50 * Time.deltaTime;
            yield return null;
        }
    }
}
