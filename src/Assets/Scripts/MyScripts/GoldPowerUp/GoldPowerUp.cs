/*
 * Runs a gold-gathering power-up in which a golden fish descends over the current monster and
 * banks gold from taps. While it is active, each tap that clears a cooldown adds a fixed amount of
 * gold, sends a coin particle into the fish and may grow its tentacles and head glow. On
 * deactivation the fish sinks, bursts into coins and the banked gold is paid out. The active
 * talent picks the sprite and splash colour and adds one side effect: a gold amount stat boost, a
 * bonus on monster death, or tap damage thrown at the monster on exit. Init must run before
 * activation, because it loads the settings and works out the fish positions.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GoldPowerUp : PowerUp
{
    /// <summary>
    /// Gold banked by taps during one activation; reset in ActivateInternal and paid to the player
    /// in DeactivateInternal.
    /// </summary>
    BigNumber m_totalGold;
    /// <summary>
    /// Damage built up per tap under Talent3; DamageEnemy deals it and then resets it to zero.
    /// </summary>
    BigNumber m_totalDamage;
    float m_previousTapTime;
    float m_tapCooldown;
    int m_tapCount;

    /// <summary>
    /// Gold per tap is fixed once in ActivateInternal, so stat changes made later in the activation
    /// do not affect it.
    /// </summary>
    BigNumber m_currentGoldPerTap;

    GoldPowerUpSettings m_goldPowerUpSettings;

    bool m_goldenDamageTalent;

    [Header("Outside Fish")]
    public ParticleSystem m_groundSmokeParticle;
    public GameObject m_damageBall;
    public GameObject m_damageballSprite;

    [Header("Anim Curve")]
    public AnimationCurve m_downExitCurve;
    public AnimationCurve m_upExitCurve;

    [Header("Golden Leech")]
    public Transform m_goldenFishTransform;
    public Transform m_goldenFishHolder;
    public tk2dSprite m_goldenFishSprite;
    public ParticleSystem m_splashParticle;
    public ParticleSystem m_thrusterParticle;
    public tk2dSprite m_fishLight;
    public SpriteRenderer m_headGlow;
    public Transform m_entryPoint;

    [Space]
    public Vector3 m_fishOffsetFromMonster;
    private float m_fishEndOffset = 0.1f;

    /// <summary>
    /// Becomes true only when the entry tween ends and false at deactivation; ReachFishCallback
    /// ignores coins that arrive outside that window.
    /// </summary>
    private bool isFishActive;
    private float m_clampFishLightAlpha = 0.8f;
    private float dimTimer;
    private float dimCooldown = 1.5f;

    private Vector3 m_fishStartLocalPosition;
    private Vector3 m_fishEndLocalPosition;

    [Header("Fish Fin Script")]
    public FishFinScript m_fishFinScript;

    private LoopAudioSource m_loopAudioSource;

    /// <summary>
    /// Stays false while a move or squash tween owns the fish, so a second squash cannot start on
    /// top of it.
    /// </summary>
    private bool completedTween = true;

    public override void Init()
    {
        // The start point sits at y = 7 over the spawn point, and the holder's own z keeps the
        // fish on its rendering depth.
        m_fishStartLocalPosition = ManagerBase<MonsterManager>.Instance.m_spawnInsidePoint.position;
        m_fishStartLocalPosition.z = m_goldenFishHolder.position.z;
        m_fishStartLocalPosition.y = 7;

        m_fishEndLocalPosition = ManagerBase<MonsterManager>.Instance.m_spawnInsidePoint.position;
        m_fishEndLocalPosition.z = m_goldenFishHolder.position.z;
        m_fishEndLocalPosition += m_fishOffsetFromMonster;

        m_fishFinScript.Init();

        m_damageBall.SetActive(false);
        m_damageballSprite.SetActive(false);
        m_goldenFishHolder.gameObject.SetActive(false);
        m_goldenFishHolder.position = m_fishStartLocalPosition;
        m_headGlow.transform.localScale = Vector3.zero;
        m_fishLight.SetAlpha(0f);

        m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.GoldPowerUp);
        m_goldPowerUpSettings = (GoldPowerUpSettings)m_powerUpSettings;
        // The activation timer's completion callback ends the power-up through Deactivate.
        m_activationTime.SetUpdateCompleteCallback(delegate { Deactivate(); });

        GoldPowerUpSettings settings = (GoldPowerUpSettings)m_powerUpSettings;
        m_tapCooldown = settings.m_tapCooldown;

        m_actualDuration = CalculateActivationTime();
        m_actualCooldown = CalculateCooldownTime();

        // If a cooldown is still outstanding, it is started again so it keeps counting.
        if (!m_cooldownTime.IsComplete())
        {
            m_cooldownTime.Start();
        }
    }

    public override bool IsUnlocked()
    {
        return m_level > 0;
    }

    protected override float CalculateActivationTime()
    {
        return m_powerUpSettings.m_defaultDuration;
    }

    protected override float CalculateCooldownTime()
    {
        // The cooldown is cut by a percentage stat, e.g. a 60 s default with a 25 reduction gives
        // 60 × 0.75 = 45 s.
        return m_powerUpSettings.m_defaultCooldown * (1f - (ManagerBase<GlobalStatsManager>.Instance.m_skillGoldCooldownReduce / 100f));
    }

    protected override void ActivateInternal()
    {
        m_loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.LANTERN_LOOP);

        m_totalGold = BigNumber.ZERO;
        m_fishFinScript.ResetLotList();
        m_fishFinScript.ResetAllTentacles(m_activateTalent, m_goldPowerUpSettings);

        m_goldenFishHolder.gameObject.SetActive(true);
        m_goldenFishTransform.localScale = Vector3.one;
        m_headGlow.transform.localScale = Vector3.zero;

        // ActivateTalent runs before gold per tap is computed, so any stat change it makes is
        // already in place when the gold amount increase is read below.
        ActivateTalent();

        m_previousTapTime = 0f;
        m_tapCount = 0;
        ManagerBase<StageManager>.Instance.m_onTap += OnTap;

        // Example: monster gold 200, tap multiplier 1.5 and a 20 increase give 200 × 1.5 × 1.2 =
        // 360 per tap; anything below 1 is raised to 1.
        BigNumber goldPerTap = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold() * (BigNumber)CalculateTapGoldMultiplier();
        goldPerTap *= (BigNumber)(1f + ManagerBase<GlobalStatsManager>.Instance.m_skillGoldAmountIncrease / 100f);
        if (goldPerTap < (BigNumber)1)
        {
            goldPerTap = (BigNumber)1;
        }
        m_currentGoldPerTap = goldPerTap; 

        gameObject.SetActive(true);
        completedTween = false;

        Vector3 endPos = m_fishEndLocalPosition;
        // The fish eases to 0.1 below its end point and then bobs between end − 0.1 and end + 0.1,
        // 2 s each way, until DeactivateInternal kills the tween.
        endPos.y -= m_fishEndOffset;

        m_goldenFishHolder.DOLocalMove(endPos, 0.5f).OnComplete(delegate
        {
            completedTween = true;
            isFishActive = true;
            m_fishLight.SetAlpha(1f);

            m_goldenFishHolder.DOLocalMoveY(m_fishEndLocalPosition.y + m_fishEndOffset, 2f).SetEase(Ease.InOutSine)
                .SetLoops(int.MaxValue, LoopType.Yoyo);
        });
    }

    /// <summary>
    /// Editing the splash particle's main module changes the colour of later bursts.
    /// </summary>
    private void ActivateTalent()
    {
        var main = m_splashParticle.main;

        switch (m_activateTalent)
        {
            case PowerUp.TALENT_TYPE.Talent1:
                m_goldenFishSprite.SetSprite(m_goldPowerUpSettings.m_talent1fishSprite);
                main.startColor = m_goldPowerUpSettings.m_talent1FishColor;
                ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.SkillGoldAmountIncrease, m_goldPowerUpSettings.m_goldAmountBoost);
                break;
            case PowerUp.TALENT_TYPE.Talent2:
                m_goldenFishSprite.SetSprite(m_goldPowerUpSettings.m_talent2fishSprite);
                main.startColor = m_goldPowerUpSettings.m_talent2FishColor;
                ManagerBase<MonsterManager>.Instance.m_onMonsterDied += OnDeathMonsterTalent;
                break;
            case PowerUp.TALENT_TYPE.Talent3:
                m_goldenFishSprite.SetSprite(m_goldPowerUpSettings.m_talent3fishSprite);
                main.startColor = m_goldPowerUpSettings.m_talent3FishColor;
                m_goldenDamageTalent = true;
                break;
            default:
                m_goldenFishSprite.SetSprite(m_goldPowerUpSettings.m_talentlessFishSprite);
                main.startColor = m_goldPowerUpSettings.m_talentlessFishColor;
                break;
        }
    }

    /// <summary>
    /// Undoes the side effect ActivateTalent applied for the same talent. Talent3 skips the
    /// fly-away because its exit throws the damage ball instead.
    /// </summary>
    private void DeactivateTalent()
    {
        switch (m_activateTalent)
        {
            case PowerUp.TALENT_TYPE.Talent1:
                ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.SkillGoldAmountIncrease,
                    -m_goldPowerUpSettings.m_goldAmountBoost);
                StartCoroutine(FlyAwayRoutine());
                break;
            case PowerUp.TALENT_TYPE.Talent2:
                ManagerBase<MonsterManager>.Instance.m_onMonsterDied -= OnDeathMonsterTalent;
                StartCoroutine(FlyAwayRoutine());
                break;
            case PowerUp.TALENT_TYPE.Talent3:
                m_goldenDamageTalent = false;
                break;
            default:
                StartCoroutine(FlyAwayRoutine());
                break;
        }
    }

    /// <summary>
    /// Kill bonus for Talent2. Example: monster gold 100 with a boost of 50 gives 150 extra gold; 4
    /// to 6 coin particles are shown, since the integer Random.Range excludes 7.
    /// </summary>
    void OnDeathMonsterTalent()
    {
        BigNumber monsterGold = ManagerBase<MonsterManager>.Instance.GetCurrLevelMonsterGold();
        monsterGold *= (BigNumber)(1f + (m_goldPowerUpSettings.m_monsterKillGoldBoost / 100f));

        ManagerBase<PlayerManager>.Instance.AddGold(monsterGold);

        ManagerBase<CurrencyManager>.Instance.CreateGoldTalent2CoinParticles(monsterGold,
            Random.Range(4, 7), ManagerBase<MonsterManager>.Instance.CurrentMonster.transform.position,
            ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
    }

    /// <summary>
    /// Pays out and tears down in this order: loop audio, light, a squash-then-stretch, a 0.8 sink
    /// followed by a coin burst and a return to the start point, then the talent teardown and tap
    /// unsubscription. The gold is added at once; the particles only show it.
    /// </summary>
    protected override void DeactivateInternal()
    {
        if (m_loopAudioSource != null)
        {
            ManagerBase<AudioManager>.Instance.ReturnAudioObject(m_loopAudioSource);
            m_loopAudioSource = null;
        }

        m_fishLight.SetAlpha(0f);
        isFishActive = false;

        Vector3 scale = Vector3.one;
        scale.x = 1.25f;
        scale.y = 0.75f;
        // Kills the endless bob loop so it cannot fight the sink move, and completes any squash
        // still running before the exit scale starts.
        m_goldenFishHolder.DOKill();
        m_goldenFishTransform.DOComplete();
        m_goldenFishTransform.DOScale(scale, 0.45f).SetEase(m_downExitCurve).OnComplete(delegate
        {
            Vector3 endScale = Vector3.one;
            endScale.y = 1.25f;
            endScale.x = 0.75f;

            m_goldenFishTransform.DOScale(endScale, 0.1f).SetEase(m_upExitCurve);
        });

        m_goldenFishHolder.DOLocalMove(m_fishEndLocalPosition + (Vector3.up * -0.8f), 0.5f)
            .SetEase(m_downExitCurve).OnComplete(
            delegate
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LANTERN_EXPLODE);

                ManagerBase<CurrencyManager>.Instance.CreateStarLanternCoinParticles(m_totalGold,
                Random.Range(20, 30), m_goldenFishTransform.position,
                ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);

                m_goldenFishHolder.DOLocalMove(m_fishStartLocalPosition, 0.3f).SetEase(m_upExitCurve);

                // This tests m_activateTalent and not m_goldenDamageTalent, because
                // DeactivateTalent clears that flag before this callback runs.
                if (m_activateTalent == PowerUp.TALENT_TYPE.Talent3)
                {
                    DamageEnemy();
                }
            });

        DeactivateTalent();

        ManagerBase<StageManager>.Instance.m_onTap -= OnTap;
        ManagerBase<PlayerManager>.Instance.AddGold(m_totalGold);
    }

    /// <summary>
    /// Deactivates first so banked gold is paid and the events are unsubscribed before the base
    /// prestige handling runs.
    /// </summary>
    public override void PrestigeDeactivate()
    {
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

    void OnTap()
    {
        // Taps are counted only when strictly more than the cooldown has passed; with a 0.1
        // cooldown and a previous tap at 5.0, a tap at 5.05 is ignored and one at 5.11 counts.
        if (m_previousTapTime + m_tapCooldown < Time.time)
        {
            // Gold is banked even while the monster is invulnerable; in that case only the absorb
            // particle is skipped.
            m_totalGold += m_currentGoldPerTap;

            if (!ManagerBase<MonsterManager>.Instance.CurrentMonster.m_isInvulnerable)
            {
                Monster monster = (Monster)ManagerBase<MonsterManager>.Instance.CurrentMonster;
                ManagerBase<CurrencyManager>.Instance.CreateStarLanternAbsorbCoinParticles(m_currentGoldPerTap,
                    1, monster.transform.position, m_entryPoint, ReachFishCallback);
            }

            if (m_goldenDamageTalent)
            {
                Enemy monsterRef = ManagerBase<MonsterManager>.Instance.CurrentMonster;
                // Each tap adds a fraction of the monster's max HP, e.g. max HP 1000 at 0.02 adds
                // 20.
                m_totalDamage += monsterRef.m_maxHp * (BigNumber)m_goldPowerUpSettings.m_monsterHpDamagePerTap;
            }

            m_tapCount++;

            // Every clickThreshold-th tap grows a tentacle and widens the head glow by 0.1, capped
            // at 5.
            if (m_tapCount % m_goldPowerUpSettings.m_clickThreshold == 0)
            {
                m_fishFinScript.GrowEitherTentacles();

                float scale = m_headGlow.transform.localScale.x;
                scale += 0.1f;
                scale = Mathf.Clamp(scale, 0f, 5f);

                m_headGlow.transform.localScale = Vector3.one * scale;
            }

            m_previousTapTime = Time.time;
        }
    }

    public float CalculateTapGoldMultiplier()
    {
        // Level 1 and below use the base only. Example: base 1, increase 0.25, level 3 gives 1 + 2
        // × 0.25 = 1.5.
        float multiplier = m_goldPowerUpSettings.m_goldMultiplierBase + (Mathf.Max(0, m_level - 1) * m_goldPowerUpSettings.m_goldMultiplierIncreasePerLevel);

        // In ActiveSpecial, a multiplier of 0.5 or less has its base replaced by 0.5, e.g. base
        // 0.3 at level 1 returns 0.5 instead of 0.3.
        if (m_currentState == PowerUp.STATE.ActiveSpecial)
        {
            if (multiplier > 0.5f)
            {
                return multiplier;
            }
            else
            {
                return 0.5f + (Mathf.Max(0, m_level - 1) * m_goldPowerUpSettings.m_goldMultiplierIncreasePerLevel);
            }
        }
        else
        {
            return multiplier;
        }
    }

    public override string GetDescriptionDynamicValueString()
    {
        // Shows the same multiplier as a truncated percentage, e.g. 1.5 becomes "150".
        return (((int)((m_goldPowerUpSettings.m_goldMultiplierBase + (Mathf.Max(0, m_level - 1) * m_goldPowerUpSettings.m_goldMultiplierIncreasePerLevel)) * 100f)).ToString());
    }

    protected override string GetNextLevelDifferenceValueString(int multiplier = 1)
    {
        // With an increase of 0.25 per level and a multiplier of 2, this returns "50".
        return (m_goldPowerUpSettings.m_goldMultiplierIncreasePerLevel * 100f * multiplier).ToString();
    }

    /// <summary>
    /// Called when an absorb coin reaches the entry point. The flicker coroutine sets alpha to 0.5
    /// at once, so the +0.1 below gives 0.6 until the flicker restores 1 after 0.05 s.
    /// </summary>
    void ReachFishCallback(ExplosionParticle particle)
    {
        if (isFishActive)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LANTERN_COLLECT);

            StartCoroutine(FlickerFishLight());

            m_splashParticle.Emit(1);

            float lightAlpha = m_fishLight.color.a;
            lightAlpha += 0.1f;
            m_fishLight.SetAlpha(lightAlpha);
            // Restarts the delay that DimFishLight counts down before fading the light.
            dimTimer = dimCooldown;

            if (completedTween)
            {
                completedTween = false;

                Vector3 target = Vector3.one;
                target.x += 0.15f;
                target.y -= 0.15f;
                // A 0.1 s squash out and back; completedTween is set again only when both halves
                // finish.
                m_goldenFishTransform.DOScale(target, 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
                {
                    completedTween = true;
                });
            }
        }
    }

    IEnumerator DimFishLight()
    {
        while (true)
        {
            dimTimer -= Time.deltaTime;
            if (dimTimer < 0f)
            {
                float curAlpha = m_fishLight.color.a;
                curAlpha -= Time.deltaTime;
                curAlpha = Mathf.Clamp(curAlpha, 0f, m_clampFishLightAlpha);
                m_fishLight.SetAlpha(curAlpha);

                yield return null;
            }
        }
    }

    /// <summary>
    /// Fires the thruster for 0.4 s, then the ground smoke.
    /// </summary>
    IEnumerator FlyAwayRoutine()
    {
        m_thrusterParticle.Play();

        yield return new WaitForSeconds(0.4f);

        m_thrusterParticle.Stop();

        m_groundSmokeParticle.Play();
    }

    /// <summary>
    /// Toggling the ball off and on restarts it at the fish. The monster is captured at launch, so
    /// the hit lands on that monster even if another spawns in flight.
    /// </summary>
    void DamageEnemy()
    {
        m_damageBall.gameObject.SetActive(false);
        m_damageBall.transform.position = m_goldenFishHolder.position;
        m_damageBall.gameObject.SetActive(true);
        m_damageballSprite.gameObject.SetActive(true);
        m_thrusterParticle.Stop();

        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;

        Vector3 nextPos = monster.transform.position;
        nextPos.z = m_damageBall.transform.position.z;
        m_damageBall.transform.DOMove(nextPos, 0.3f).SetEase(Ease.InQuad).OnComplete(delegate
        {
            if (!monster.m_isInvulnerable)
            {
                // Extra damage taken by the monster scales the total, e.g. 200 with a stat of 10
                // becomes 220.
                m_totalDamage *= (BigNumber) (1f + (ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg / 100f));

                string damageString = CalculationSystem.ValueToString(m_totalDamage);
                ManagerBase<TextManager>.Instance.SpawnText(ref damageString, TEXT_TYPE.Normal,
                        monster.m_monsterDamageTextPivot.position);

                monster.DamageEnemy(m_totalDamage);
            }

            m_groundSmokeParticle.Play();

            m_damageballSprite.gameObject.SetActive(false);

            // Reset even when the hit was skipped for invulnerability, so stored damage never
            // carries into the next activation.
            m_totalDamage = BigNumber.ZERO;
        });
    }

    IEnumerator FlickerFishLight()
    {
        m_fishLight.SetAlpha(0.5f);
        yield return new WaitForSeconds(0.05f);
        m_fishLight.SetAlpha(1);
    }
}
