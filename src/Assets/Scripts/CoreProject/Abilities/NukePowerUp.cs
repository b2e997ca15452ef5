/*
 * Deals a burst of damage to the current monster while playing a summoned avatar sequence.
 * Activation subscribes to the player's idle and walk events, starts SummonAvatar and applies the
 * chosen talent's effect. SummonAvatar plays the jump, explosion and camera shake, calls
 * DamageEnemy, and after landing either fades the avatar out and deactivates, or, for talents 2
 * and 3, leaves the ending to the timed FadeGirlOut started by ActivateTalent. Deactivation
 * reverses the talent effect and the event subscriptions. m_landed is shared between the summon
 * sequence and the idle and walk handlers, so the avatar mirrors the player only once it has
 * landed.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class NukePowerUp : PowerUp
{
    public ParticleSystem m_bigBangParticle;
    public ParticleSystem m_floorExplosionParticle;
    public ParticleSystem m_floorGlowParticle;

    [Header("Girl Skeleton")]
    public Transform m_girlSkeleton;
    public SkeletonAnimation m_girlAnim;
    public MeshRenderer m_girlMeshRend;

    [Header("Talent Particles")]
    public ParticleSystem m_talent2Particle;
    public ParticleSystem m_talent3Particle;

    [Space]
    public float m_strikeTime;

    private NukePowerUpSettings m_nukePowerUpSetting;

    private Coroutine m_talentDurationRoutine;

    private bool m_talentBoostDmg;
    private bool m_landed = true;

    public override void Init()
    {
        m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.NukePowerUp);
        m_nukePowerUpSetting = (NukePowerUpSettings)m_powerUpSettings;
        m_actualDuration = CalculateActivationTime();
        m_actualCooldown = CalculateCooldownTime();

        m_girlSkeleton.gameObject.SetActive(false);
        Vector3 position = ManagerBase<PlayerManager>.Instance.m_player.m_skeletonAnimation.transform.position;
        // The avatar is placed 80 units further along z than the player's skeleton; SummonAvatar
        // repeats this placement on every activation.
        position.z += 80;
        m_girlSkeleton.transform.position = position;

        Vector3 floorPos = ManagerBase<PlayerManager>.Instance.m_player.m_skeletonAnimation.transform.position;
        // Only x and y of the floor glow follow the player; its own depth is kept.
        floorPos.z = m_floorGlowParticle.transform.position.z;
        m_floorGlowParticle.transform.position = floorPos;

        // Start is called on an unfinished cooldown timer so that it runs again after Init.
        if (!m_cooldownTime.IsComplete())
        {
            m_cooldownTime.Start();
        }
    }

    public override bool IsUnlocked()
    {
        return m_level > 0 ? true : false;
    }

    protected override float CalculateActivationTime()
    {
        // Talents 2 and 3 extend the duration by the length of their buff so the activation timer
        // covers it; Talent1 and None use the plain default.
        if (m_activateTalent == TALENT_TYPE.Talent1)
        {
            return m_nukePowerUpSetting.m_defaultDuration;
        }
        else if (m_activateTalent == TALENT_TYPE.Talent2)
        {
            return m_nukePowerUpSetting.m_defaultDuration + m_nukePowerUpSetting.m_talentChargeMultiplierDuration;
        }
        else if (m_activateTalent == TALENT_TYPE.Talent3)
        {
            return m_nukePowerUpSetting.m_defaultDuration + m_nukePowerUpSetting.m_talentMonsterExtraBonusDmgDuration;
        }

        return m_powerUpSettings.m_defaultDuration;
    }

    protected override float CalculateCooldownTime()
    {
        // The cooldown shrinks by the global nuke cooldown reduction, read as a percentage of the
        // default cooldown.
        return m_powerUpSettings.m_defaultCooldown * (1 - ManagerBase<GlobalStatsManager>.Instance.m_skillNukeCooldownReduce / 100);
    }

    protected override void ActivateInternal()
    {
        ManagerBase<PlayerManager>.Instance.m_player.m_onPlayerIdle += OnPlayerIdle;
        ManagerBase<PlayerManager>.Instance.m_player.m_onPlayerWalk += OnPlayerWalk;

        m_floorGlowParticle.Play();
        StartCoroutine(SummonAvatar());

        // Stat changes made here are undone by DeactivateTalent, which branches on the same
        // m_activateTalent, so that field must not change between activation and deactivation.
        ActivateTalent();
        m_girlAnim.Skeleton.SetColor(Color.white);
        gameObject.SetActive(true);
    }

    protected override void DeactivateInternal()
    {
        DeactivateTalent(false);

        // If a talent fade routine was recorded, it is stopped and the undelayed fade, which only
        // hides the avatar and does not call Deactivate, is started in its place.
        if (m_talentDurationRoutine != null)
        {
            StopCoroutine(m_talentDurationRoutine);
            StartCoroutine(FadeGirlOut());
        }

        m_talentDurationRoutine = null;

        ManagerBase<PlayerManager>.Instance.m_player.m_onPlayerIdle -= OnPlayerIdle;
        ManagerBase<PlayerManager>.Instance.m_player.m_onPlayerWalk -= OnPlayerWalk;
    }

    private void ActivateTalent()
    {
        if (m_activateTalent == TALENT_TYPE.Talent1)
        {
            // Talent1 only sets the flag that DamageEnemy reads for its extra damage.
            m_talentBoostDmg = true;
        }
        else if (m_activateTalent == TALENT_TYPE.Talent2)
        {
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.ChargeCountMultiplier,
                                                                m_nukePowerUpSetting.m_talentChargeMultiplier);

            // The stored handle lets DeactivateInternal stop this timed fade when the power-up
            // ends by another path.
            m_talentDurationRoutine = StartCoroutine(FadeGirlOut(m_nukePowerUpSetting.m_talentChargeMultiplierDuration));
        }
        else if (m_activateTalent == TALENT_TYPE.Talent3)
        {
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.MonsterReceiveExtraDmg,
                                                                m_nukePowerUpSetting.m_talentMonsterExtraBonusDmg);

            m_talentDurationRoutine = StartCoroutine(FadeGirlOut(m_nukePowerUpSetting.m_talentMonsterExtraBonusDmgDuration));
        }
    }

    private void DeactivateTalent(bool prestige = false)
    {
        if (m_activateTalent == TALENT_TYPE.Talent1)
        {
            m_talentBoostDmg = false;
        }
        else if (m_activateTalent == TALENT_TYPE.Talent2)
        {
            m_talent2Particle.Stop();
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.ChargeCountMultiplier,
                                                                -m_nukePowerUpSetting.m_talentChargeMultiplier);
        }
        else if (m_activateTalent == TALENT_TYPE.Talent3)
        {
            m_talent3Particle.Stop();
            ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.MonsterReceiveExtraDmg,
                                                                -m_nukePowerUpSetting.m_talentMonsterExtraBonusDmg);
        }
    }

    public override void PrestigeDeactivate()
    {
        // Deactivating first, while m_activateTalent still holds the talent, reverses the talent
        // stats before the base reset sets both talents to None.
        if (IsActivate)
        {
            Deactivate();
        }
        base.PrestigeDeactivate();
    }

    public override void SuperPrestigeDeactivate()
    {
        if (IsActivate)
        {
            Deactivate();
        }
        base.SuperPrestigeDeactivate();
    }

    public void DamageEnemy()
    {
        Enemy enemy = ManagerBase<MonsterManager>.Instance.CurrentMonster;

        if (!enemy.m_isInvulnerable)
        {
            int multiplier = CalculateNukeMultiplier();
            // Damage is the creature manager's average damage times the nuke multiplier, raised by
            // the global extra-damage stat and, with Talent1, by the talent boost, both read as
            // percentages.
            BigNumber totalDmg = ManagerBase<CreatureManager>.Instance.m_averageDamage * multiplier;
            totalDmg *= (1 + ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg / 100);

            if (m_talentBoostDmg)
            {
                totalDmg *= (1 + m_nukePowerUpSetting.m_talentDamageBoost / 100);
            }

            string totalDmgStr = CalculationSystem.ValueToString(totalDmg);

            ManagerBase<TextManager>.Instance.SpawnText(ref totalDmgStr, TEXT_TYPE.Normal, enemy.m_monsterDamageTextPivot.position);
            enemy.DamageEnemy(totalDmg);
        }
    }

    public int CalculateNukeMultiplier()
    {
        // The base multiplier applies at levels 0 and 1 and each level beyond adds the per-level
        // increase, e.g. base 10, increase 2, level 4 gives 10 + 3 * 2 = 16.
        int dmgMultiplier = m_nukePowerUpSetting.m_damageMultiplierBase + Mathf.Max(0, m_level - 1) * m_nukePowerUpSetting.m_damageMultiplierIncreasePerLevel;
        return dmgMultiplier;
    }

    public override string GetDescriptionDynamicValueString()
    {
        return CalculateNukeMultiplier().ToString();
    }

    protected override string GetNextLevelDifferenceValueString(int multiplier = 1)
    {
        // Shows the per-level step times the number of levels, e.g. step 2 over 5 levels gives 10.
        return (m_nukePowerUpSetting.m_damageMultiplierIncreasePerLevel * multiplier).ToString();
    }

    IEnumerator SummonAvatar()
    {
        m_landed = false;
        m_girlSkeleton.transform.localScale = Vector3.one;
        m_girlSkeleton.gameObject.SetActive(true);

        Vector3 girlSkeletonPos = ManagerBase<PlayerManager>.Instance.m_player.m_skeletonAnimation.transform.position;
        girlSkeletonPos.z += 80;
        m_girlSkeleton.transform.position = girlSkeletonPos;

        Spine.AnimationState girlAnimState = m_girlAnim.state;
        // The jump plays on track 1, leaving track 0 to the idle and walk loops set by the player
        // event handlers.
        TrackEntry track = girlAnimState.SetAnimation(1, "jump2", false);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BIGBANG_SUMMON);

        // 0.5 s after the jump starts, the avatar slides to local x 0 and grows to three times its
        // size over 0.3 s; 0.75 s later the floor explosion and camera shake play.
        yield return new WaitForSeconds(0.5f);
        m_girlSkeleton.DOLocalMoveX(0, 0.3f);
        m_girlSkeleton.DOScale(3f, 0.3f);

        yield return new WaitForSeconds(0.75f);
        m_floorExplosionParticle.Play();
        Camera.main.DOShakePosition(0.3f, 1.0f, 100);

        // One frame after the shake, the big bang effect, its sound and the damage follow.
        yield return null;
        m_bigBangParticle.Play();
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BIGBANG_EXPLODE);
        DamageEnemy();

        // The avatar counts as landed only once the jump track completes and track 1 is cleared.
        while (!track.IsComplete) { yield return null; }
        girlAnimState.SetEmptyAnimation(1, 0);

        m_landed = true;
        if (m_activateTalent == TALENT_TYPE.Talent2)
        {
            m_talent2Particle.Play();
        }
        else if (m_activateTalent == TALENT_TYPE.Talent3)
        {
            m_talent3Particle.Play();
        }
        else
        {
            // Without a timed talent buff the avatar fades at once: alpha goes from 0.5 to 0 as
            // lerp accumulates frame time, about one second, then it is hidden and the power-up
            // ends.
            float lerp = 0f;
            Color curColor = Color.white;
            while (lerp < 1f)
            {
                yield return null;
                lerp += Time.deltaTime;
                curColor.a = Mathf.Lerp(0.5f, 0f, lerp);
                m_girlAnim.Skeleton.SetColor(curColor);
            }

            m_girlSkeleton.gameObject.SetActive(false);
            Deactivate();
        }
    }

    private void OnPlayerIdle()
    {
        // Before landing, the jump animation is left alone.
        if (!m_landed)
        {
            return;
        }

        m_girlAnim.state.SetAnimation(0, "idle", true);
    }

    private void OnPlayerWalk()
    {
        if (m_landed)
        {
            m_girlAnim.state.SetAnimation(0, "walk", true);
        }
    }

    /// <summary>
    /// Yields every frame until SummonAvatar sets m_landed.
    /// </summary>
    IEnumerator WaitingForLanding()
    {
        while (!m_landed)
        {
            yield return null;
        }
    }

    IEnumerator FadeGirlOut(float duration)
    {
        // Waits out the talent buff, fades the avatar over about one second, hides it and ends the
        // power-up.
        yield return new WaitForSeconds(duration);

        float lerp = 0f;
        Color curColor = Color.white;
        while (lerp < 1f)
        {
            yield return null;
            lerp += Time.deltaTime;
            curColor.a = Mathf.Lerp(0.5f, 0f, lerp);
            m_girlAnim.Skeleton.SetColor(curColor);
        }

        m_girlSkeleton.gameObject.SetActive(false);
        Deactivate();
    }

    /// <summary>
    /// The same fade with no delay and no Deactivate call, started from DeactivateInternal.
    /// </summary>
    IEnumerator FadeGirlOut()
    {
        float lerp = 0f;
        Color curColor = Color.white;
        while (lerp < 1f)
        {
            yield return null;
            lerp += Time.deltaTime;
            curColor.a = Mathf.Lerp(0.5f, 0f, lerp);
            m_girlAnim.Skeleton.SetColor(curColor);
        }

        m_girlSkeleton.gameObject.SetActive(false);
    }
}
