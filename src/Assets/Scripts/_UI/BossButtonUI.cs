/*
 * The boss button, which switches between fighting the boss and waiting in limbo, with a
 * background that shows which way it will switch.
 */
using UnityEngine;

public class BossButtonUI : ButtonBase
{
    public tk2dBaseSprite m_bgSprite;
    public tk2dSpriteData m_fightSpriteData;
    public tk2dSpriteData m_leaveSpriteData;

    /// <summary>
    /// Only the collider changes; the sprite stays as it is.
    /// </summary>
    public void EnableButton(bool flag)
    {
        m_boxCollider.enabled = flag;
    }

    // Fight while in limbo, leave while fighting the boss
    public void SetSprite()
    {
        m_bgSprite.SetSprite(ManagerBase<PlayerManager>.Instance.IsInLimbo ? m_fightSpriteData : m_leaveSpriteData);
    }

    public void OnClick()
    {
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        StageManager stage = ManagerBase<StageManager>.Instance;
        // Clicks do nothing outside a boss fight, or while an earlier switch is still pending.
        if (!player.m_bossFight || stage.m_readyToSwap)
        {
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);

        // Flips the state: from limbo the player starts fighting, from the fight the player goes
        // back to limbo and the boss timer stops.
        player.m_fightingBoss = player.IsInLimbo;
        stage.SetLimbo(!player.m_fightingBoss);
        if (!player.m_fightingBoss)
        {
            stage.StopBossTimer();
        }

        // Set before SwitchMonster, so clicks are ignored while m_readyToSwap stays true.
        stage.m_readyToSwap = true;
        ManagerBase<MonsterManager>.Instance.SwitchMonster();
        // Called last, so the sprite reads the limbo state that SetLimbo left.
        SetSprite();
    }
}
