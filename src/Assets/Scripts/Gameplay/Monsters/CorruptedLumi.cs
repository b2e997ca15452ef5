/*
 * Defines an enemy that takes damage until its HP reaches 0, then turns invulnerable and passes
 * itself to MonsterManager.LumiCapture. Three coroutines drive its capture sequence, each waiting
 * for its tween or delay to finish before returning.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class CorruptedLumi : Enemy
{
    public tk2dSprite m_corruptedSprite;
    public ParticleSystem m_purifyParticle;
    public float m_moveDuration = 2f;

    /// <summary>
    /// Purification fades the corrupted sprite to 0, so this restores full opacity when the enemy
    /// is set up again.
    /// </summary>
    protected override void InitCustomData()
    {
        m_corruptedSprite.SetAlpha(1f);
    }

    public override void DamageEnemy(BigNumber damage)
    {
        if (m_isInvulnerable)
        {
            return;
        }

        // HP is clamped at 0, so the health bar never shows a negative value.
        m_currHp -= damage;
        if (m_currHp < 0)
        {
            m_currHp = 0;
        }

        ManagerBase<MonsterManager>.Instance.EventMonsterDamaged(damage);
        ManagerBase<StageManagerUI>.Instance.UpdateLumiHealthBar(this);

        if (m_currHp <= 0)
        {
            // Invulnerability is set before the capture call, so further hits return early and
            // LumiCapture runs once per defeat.
            m_isInvulnerable = true;
            ManagerBase<MonsterManager>.Instance.LumiCapture(this);
        }
    }

    // from the fairy's side over to where the monsters stand
    public IEnumerator DisplayAtOtherSide()
    {
        yield return MoveTo(ManagerBase<MonsterManager>.Instance.m_spawnInsidePoint.position);
    }

    // the captured lantern loses its corruption
    public IEnumerator AnimationToNormalState()
    {
        m_purifyParticle.Play();
        m_corruptedSprite.DoTweenFade(0f, 1f);
        yield return new WaitForSeconds(1f);
    }

    // and flies back to the fairy's side
    public IEnumerator MoveToTheOtherSide()
    {
        yield return MoveTo(ManagerBase<StageManager>.Instance.m_playerPivot.position);
    }

    /// <summary>
    /// Only the x position is tweened. The coroutine polls each frame until the tween's OnComplete
    /// sets the flag, so callers resume exactly when movement ends.
    /// </summary>
    private IEnumerator MoveTo(Vector3 targetPos)
    {
        bool movementAnimationDone = false;
        transform.DOMoveX(targetPos.x, m_moveDuration).OnComplete(() => { movementAnimationDone = true; });

        while (!movementAnimationDone)
        {
            yield return null;
        }
    }
}
