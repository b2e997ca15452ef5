/*
 * Defines an enemy whose HP drops with each hit; at 0 it turns invulnerable and sets m_isEscape,
 * and it calls no manager on defeat. Activate walks it in to the spawn point. DeathRoutine,
 * RotateBackTurtle and MoveTurtieToTheOtherSide are coroutines that each wait out their own tween
 * time, so running them in sequence plays the release.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

// Erebus holding a turtie captive: beating Erebus sets the turtie free
public class ErebusTurtie : Enemy
{
    public Transform m_erebusTransform;
    public Transform m_turtieTransform;
    public ParticleSystem m_deathParticle;
    public float m_walkDuration = 2f;

    [HideInInspector]
    public bool m_isEscape;

    /// <summary>
    /// Undoes the release animation for reuse: Erebus at full scale and the turtie turned 180
    /// degrees on z, which RotateBackTurtle later returns to 0.
    /// </summary>
    protected override void InitCustomData()
    {
        m_isEscape = false;
        m_erebusTransform.localScale = Vector3.one;
        m_turtieTransform.localEulerAngles = new Vector3(0f, 0f, 180f);
    }

    /// <summary>
    /// Tweens only x, to the spawn-inside point, over m_walkDuration.
    /// </summary>
    public void Activate()
    {
        gameObject.SetActive(true);
        transform.DOMoveX(ManagerBase<MonsterManager>.Instance.m_spawnInsidePoint.position.x, m_walkDuration);
    }

    public override void DamageEnemy(BigNumber damage)
    {
        if (m_isInvulnerable)
        {
            return;
        }

        m_currHp -= damage;
        if (m_currHp < 0)
        {
            m_currHp = 0;
        }

        ManagerBase<MonsterManager>.Instance.EventMonsterDamaged(damage);
        ManagerBase<StageManagerUI>.Instance.UpdateMonsterHealthBar(this);

        // Defeat only sets flags here; the invulnerable flag makes later hits return early.
        if (m_currHp <= 0)
        {
            m_isInvulnerable = true;
            m_isEscape = true;
        }
    }

    public IEnumerator DeathRoutine()
    {
        m_deathParticle.Play();
        // Shrinks only the Erebus part to zero over 1 second, leaving the turtie visible.
        m_erebusTransform.DOScale(Vector3.zero, 1f);
        yield return new WaitForSeconds(1f);
    }

    public IEnumerator RotateBackTurtle()
    {
        m_turtieTransform.DOLocalRotate(Vector3.zero, 0.5f);
        yield return new WaitForSeconds(0.5f);
    }

    public IEnumerator MoveTurtieToTheOtherSide()
    {
        // The target x is 2 units past the right edge of the main camera's view, so the turtie
        // leaves the screen.
        m_turtieTransform.DOMoveX(MainCameraSystem.MainCamMaxPoint.x + 2f, m_walkDuration);
        yield return new WaitForSeconds(m_walkDuration);
    }
}
