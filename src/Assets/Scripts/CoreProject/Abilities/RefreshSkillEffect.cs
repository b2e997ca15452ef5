/*
 * Activates the effect at its parent's origin and tweens it to the skill button of the power-up's
 * ability type. On arrival it plays the hit effect and sound, hands the power-up back through
 * onComplete, and hides itself.
 */
using DG.Tweening;
using UnityEngine;

// a spark that flies from the refresh perk to a skill button and ends its cooldown there
public class RefreshSkillEffect : MonoBehaviour
{
    public ParticleSystem m_trailParticle;
    public ParticleSystem m_hitParticle;
    public float m_flyDuration = 0.8f;

    public void Play(PowerUp powerUp, Callback<PowerUp> onComplete)
    {
        gameObject.SetActive(true);
        transform.localPosition = Vector3.zero;
        m_trailParticle.Play();

        Vector3 target = ManagerBase<StageManagerUI>.Instance.m_skillTabUI.GetSkillButtonUI(powerUp.AbilityType).transform.position;
        // Keeping its own z means the tween moves only in x and y, so the spark stays at its
        // rendering depth.
        target.z = transform.position.z;

        transform.DOMove(target, m_flyDuration).SetEase(Ease.InQuad).OnComplete(() =>
        {
            m_trailParticle.Stop();
            m_hitParticle.Play();
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);

            if (onComplete != null)
            {
                onComplete(powerUp);
            }

            gameObject.SetActive(false);
        });
    }
}
