/*
 * Ends the cooldown of other power-ups that are still waiting on it. Activation gathers every main
 * power-up that is unlocked, inactive and still cooling down, hides the menu UI and runs
 * PlayRefreshPowerUp, which plays a pooled effect for each target 0.1 s apart and then deactivates
 * this power-up. When an effect finishes its animation, OnCompleteAnimation forces that target's
 * cooldown to complete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RefreshSkillSpecialPowerUp : PowerUp
{
    public GameObject m_refreshEffectPrefab;
    private RefreshSkillSpecialPowerUpSettings m_refreshSkillSpecialPowerUpSettings;

    private const int m_maxRefreshEffect = 6;
    private List<PowerUp> m_powerUpTargets = new List<PowerUp>();
    private List<RefreshSkillEffect> m_refreshSkillEffectPool = new List<RefreshSkillEffect>();

    public override void Init()
    {
        m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.RefreshSkillSpecialPowerUp);
        m_refreshSkillSpecialPowerUpSettings = (RefreshSkillSpecialPowerUpSettings)m_powerUpSettings;
        InstantiateRefreshEffect();
    }

    private void InstantiateRefreshEffect()
    {
        // Six effects are created once and reused; one inactive effect is taken per target.
        for (int i = 0; i < m_maxRefreshEffect; i++)
        {
            RefreshSkillEffect refreshSillEffect = Instantiate(m_refreshEffectPrefab).GetComponent<RefreshSkillEffect>();
            refreshSillEffect.gameObject.SetActive(false);
            refreshSillEffect.transform.parent = transform;
            m_refreshSkillEffectPool.Add(refreshSillEffect);
        }
        m_refreshEffectPrefab.gameObject.SetActive(false);
    }

    protected override float CalculateActivationTime()
    {
        return m_powerUpSettings.m_defaultDuration;
    }

    protected override void ActivateInternal()
    {
        PowerUp[] powerUps = ManagerBase<AbilityManager>.Instance.m_mainPowerUps;
        for(int i = 0; i < powerUps.Length; i++)
        {
            // if owned & not active & still on cooldown => can reduce
            if(powerUps[i].IsUnlocked() && !powerUps[i].IsActivate && !powerUps[i].m_cooldownTime.IsComplete())
            {
                m_powerUpTargets.Add(powerUps[i]);
            }
        }

        StartCoroutine(PlayRefreshPowerUp());
        ManagerBase<StageManagerUI>.Instance.m_menuUI.SetActive(false);
    }

    protected override void DeactivateInternal()
    {

    }

    public override void PrestigeDeactivate()
    {
        base.PrestigeDeactivate();
    }

    private void InstantiateRefreshEffect(PowerUp powerUp)
    {
        RefreshSkillEffect refreshScript = null;
        // The loop keeps overwriting its pick, so the last inactive effect in the pool is the one
        // used.
        for (int i = 0; i < m_refreshSkillEffectPool.Count; i++)
        {
            if (!m_refreshSkillEffectPool[i].gameObject.activeSelf)
            {
                refreshScript = m_refreshSkillEffectPool[i];
            }
        }
        refreshScript.Play(powerUp, OnCompleteAnimation);
    }

    IEnumerator PlayRefreshPowerUp()
    {
        for (int i = 0; i < m_powerUpTargets.Count; i++)
        {
            InstantiateRefreshEffect(m_powerUpTargets[i]);
            yield return new WaitForSeconds(.1f);
        }

        // Clearing here empties the target list before the next activation adds to it.
        m_powerUpTargets.Clear();
        Deactivate();
    }

    void OnCompleteAnimation(PowerUp powerUp)
    {
        // The cooldown ends when the effect animation ends, not when the effect is started.
        powerUp.m_cooldownTime.ForceComplete();
    }
}
