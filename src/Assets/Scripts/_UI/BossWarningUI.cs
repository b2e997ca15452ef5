/*
 * Shows a boss warning for m_displayDuration seconds with a punch-scale effect and a sound, then
 * hides it.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BossWarningUI : MonoBehaviour
{
    public enum BossWarning
    {
        EREBUS
    }

    public GameObject m_erebusWarning;
    public float m_displayDuration = 2f;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void PlayAnimation(BossWarning bossType)
    {
        // Restarting cancels the pending hide, so a repeated warning stays up for the full
        // duration.
        StopAllCoroutines();
        gameObject.SetActive(true);
        m_erebusWarning.SetActive(bossType == BossWarning.EREBUS);

        transform.DOKill();
        // The scale is reset after killing the tweens, so a punch cut off midway doesn't leave the
        // warning at the wrong size.
        transform.localScale = Vector3.one;
        transform.DOPunchScale(Vector3.one * 0.2f, 0.5f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BOSS_SPAWN);

        StartCoroutine(HideRoutine());
    }

    private IEnumerator HideRoutine()
    {
        yield return new WaitForSeconds(m_displayDuration);
        gameObject.SetActive(false);
    }
}
