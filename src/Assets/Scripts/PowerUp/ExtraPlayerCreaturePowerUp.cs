/*
 * Runs a timed ability that raises player creature skill damage and, while active, flies the three
 * player fairies into a rotating triangle drawn with line renderers. ActivateInternal applies the
 * damage stat, freezes fairy movement and starts FlyInFormation. The line coroutines wait on
 * flownIntoPosition, which FlyInFormation sets once the fly-in time has passed. Talent variants
 * subscribe to StageManager.m_onTap to count taps or roll for an extra hit that flashes a white
 * line to the current monster. DeactivateInternal removes the stat, unsubscribes taps, stops
 * coroutines and hides lines. Fairies are indexed 0 to 2 directly, so m_playerFairyList must hold
 * at least three entries.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExtraPlayerCreaturePowerUp : PowerUp
{
  /// <summary>
  /// Amount added on activation and subtracted unchanged on deactivation.
  /// </summary>
  private int m_damageBuff;
  private ExtraPlayerCreaturePowerUpSettings m_extraPlayerCreaturePowerUpSettings;
  /// <summary>
  /// Talent1 tap counter; it is reset only when it reaches m_tapNeeded, so a partial count carries
  /// into the next activation.
  /// </summary>
  private int m_tapCount;
  public GameObject m_linePrefab;
  public GameObject m_animatedLinePrefab;
  public GameObject m_chargeLinePrefab;
  /// <summary>
  /// Single line shown by FlashWhiteLight from the fairies' centroid to the monster.
  /// </summary>
  public LineRenderer m_whiteLightLine;
  public Transform m_centerTriangle;
  /// <summary>
  /// Gate shared by the coroutines: false until FlyInFormation has waited out the fly-in, and set
  /// false again by DeactivateInternal.
  /// </summary>
  private bool flownIntoPosition;
  /// <summary>
  /// Percentage duration bonus set only by Talent2 and reset to 0 in DeactivateTalent.
  /// </summary>
  private float m_durationBuff;
  /// <summary>
  /// Each list holds three renderers after Init; entry i belongs to fairy i.
  /// </summary>
  private List<LineRenderer> m_normalLinesList = new List<LineRenderer>();
  private List<LineRenderer> m_animatedLinesList = new List<LineRenderer>();
  private List<LineRenderer> m_chargedLinesList = new List<LineRenderer>();

  public override void Init()
  {
    // Flash visuals start hidden and appear only inside FlashWhiteLight.
    this.m_centerTriangle.gameObject.SetActive(false);
    this.m_whiteLightLine.gameObject.SetActive(false);
    this.m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.ExtraPlayerCreaturePowerUp);
    this.m_extraPlayerCreaturePowerUpSettings = (ExtraPlayerCreaturePowerUpSettings) this.m_powerUpSettings;
    // Timer completion calls Deactivate, which ends the effect.
    this.m_activationTime.SetUpdateCompleteCallback(new Callback(this.Deactivate));
    this.m_actualDuration = this.CalculateActivationTime();
    this.m_actualCooldown = this.CalculateCooldownTime();
    // The cooldown timer is restarted only if it has not completed.
    if (!this.m_cooldownTime.IsComplete())
      this.m_cooldownTime.Start();
    // The prefab's own renderer is entry 0, then clones 1 and 2 are added, all placed at fairy 0's
    // position and parented under this power-up.
    this.m_normalLinesList.Add(this.m_linePrefab.GetComponent<LineRenderer>());
    this.m_linePrefab.name = "LineRenderer_0";
    this.m_linePrefab.transform.position = ManagerBase<PlayerManager>.Instance.m_playerFairyList[0].transform.position;
    for (int index = 1; index < 3; ++index)
    {
      GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_linePrefab);
      gameObject.name = "LineRenderer_" + (object) index;
      gameObject.transform.SetParent(this.transform);
      gameObject.transform.position = ManagerBase<PlayerManager>.Instance.m_playerFairyList[0].transform.position;
      this.m_normalLinesList.Add(gameObject.GetComponent<LineRenderer>());
    }
    // Same three-entry build for the Talent3 animated lines.
    this.m_animatedLinesList.Add(this.m_animatedLinePrefab.GetComponent<LineRenderer>());
    this.m_animatedLinePrefab.name = "AnimatedLineRenderer_0";
    this.m_animatedLinePrefab.transform.position = ManagerBase<PlayerManager>.Instance.m_playerFairyList[0].transform.position;
    for (int index = 1; index < 3; ++index)
    {
      GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_animatedLinePrefab);
      gameObject.name = "AnimatedLineRenderer_" + (object) index;
      gameObject.transform.SetParent(this.transform);
      gameObject.transform.position = ManagerBase<PlayerManager>.Instance.m_playerFairyList[0].transform.position;
      this.m_animatedLinesList.Add(gameObject.GetComponent<LineRenderer>());
    }
    // Same three-entry build for the charged lines that point at the centroid.
    this.m_chargedLinesList.Add(this.m_chargeLinePrefab.GetComponent<LineRenderer>());
    this.m_chargeLinePrefab.name = "ChargedLineRenderer_0";
    this.m_chargeLinePrefab.transform.position = ManagerBase<PlayerManager>.Instance.m_playerFairyList[0].transform.position;
    for (int index = 1; index < 3; ++index)
    {
      GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_chargeLinePrefab);
      gameObject.name = "ChargedLineRenderer_" + (object) index;
      gameObject.transform.SetParent(this.transform);
      gameObject.transform.position = ManagerBase<PlayerManager>.Instance.m_playerFairyList[0].transform.position;
      this.m_chargedLinesList.Add(gameObject.GetComponent<LineRenderer>());
    }
  }

  public override bool IsUnlocked()
  {
    return (int) this.m_level > 0;
  }

  protected override float GetActivationTimeWithoutTalent()
  {
    // Duration with only the global percentage: default 8 and increase 25 give 8 * 1.25 = 10.
    return (float) ((double) this.m_powerUpSettings.m_defaultDuration * ((double) ManagerBase<GlobalStatsManager>.Instance.m_skillExtraPlayerDurationIncrease / 100.0 + 1.0));
  }

  protected override float CalculateActivationTime()
  {
    // Also multiplies by (m_durationBuff / 100 + 1): with buff 40 the example above becomes 10 *
    // 1.4 = 14.
    return (float) ((double) this.m_powerUpSettings.m_defaultDuration * ((double) ManagerBase<GlobalStatsManager>.Instance.m_skillExtraPlayerDurationIncrease / 100.0 + 1.0) * ((double) this.m_durationBuff / 100.0 + 1.0));
  }

  protected override float CalculateCooldownTime()
  {
    // Default 30 with reduce 20 gives 30 * 0.8 = 24; a reduce of 100 or more yields zero or less.
    return (float) ((double) this.m_powerUpSettings.m_defaultCooldown * (1.0 - (double) ManagerBase<GlobalStatsManager>.Instance.m_skillExtraPlayerCooldownReduce / 100.0));
  }

  protected override void ActivateInternal()
  {
    this.ActivateTalent();
    // The stat gets 100 plus the level bonus: per level 15 and m_level 3 give 100 + 2 * 15 = 130.
    this.m_damageBuff = 100 + this.CalculateDamageIncrease();
    ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllPlayerCreatureSkillDamageIncrease, this.m_damageBuff);
    ManagerBase<CreatureManager>.Instance.m_recalculateCreatureStats = true;
    // Fairy movement stays off for the whole activation and is switched back on in
    // DeactivateInternal.
    foreach (PlayerFairy playerFairy in ManagerBase<PlayerManager>.Instance.m_playerFairyList)
      playerFairy.disableMovement = true;
    // Started by name because StopCoroutine(string) only stops coroutines that were started with a
    // string.
    this.StartCoroutine("FlyInFormation");
    ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_BLOSSOM, 0);
  }

  private void ActivateTalent()
  {
    // Every branch starts the normal line drawing. Talent1 and Talent3 also subscribe a tap
    // handler, and Talent2 only sets the duration buff.
    if (this.m_activateTalent == TALENT_TYPE.Talent1)
    {
      ManagerBase<StageManager>.Instance.m_onTap += new Callback(this.TalentTrackTap);
      this.StartCoroutine("DrawLineInbetweenFairies");
    }
    else if (this.m_activateTalent == TALENT_TYPE.Talent2)
    {
      this.m_durationBuff = this.m_extraPlayerCreaturePowerUpSettings.m_skillDurationBoost;
      this.StartCoroutine("DrawLineInbetweenFairies");
    }
    else if (this.m_activateTalent == TALENT_TYPE.Talent3)
    {
      ManagerBase<StageManager>.Instance.m_onTap += new Callback(this.TalentExtraHitChancePerTap);
      this.StartCoroutine("DrawLineInbetweenFairies");
      // Only Talent3 runs the animated lines, which also keep the charged lines pointed at the
      // centroid.
      this.StartCoroutine("DrawAnimatedLineInbetweenFairies");
    }
    else
      this.StartCoroutine("DrawLineInbetweenFairies");
  }

  private void DeactivateTalent()
  {
    // Normal lines are hidden first; the branches below then stop the coroutines that would
    // re-position them.
    for (int index = 0; index < this.m_normalLinesList.Count; ++index)
      this.m_normalLinesList[index].gameObject.SetActive(false);
    // Branches mirror ActivateTalent; m_activateTalent must still hold its activation value, or
    // the tap handler stays subscribed.
    if (this.m_activateTalent == TALENT_TYPE.Talent1)
    {
      // A fresh delegate for the same instance method compares equal to the one added, so this
      // unsubscribes it.
      ManagerBase<StageManager>.Instance.m_onTap -= new Callback(this.TalentTrackTap);
      this.StopCoroutine("DrawLineInbetweenFairies");
    }
    else if (this.m_activateTalent == TALENT_TYPE.Talent2)
    {
      this.m_durationBuff = 0.0f;
      this.StopCoroutine("DrawLineInbetweenFairies");
    }
    else if (this.m_activateTalent == TALENT_TYPE.Talent3)
    {
      ManagerBase<StageManager>.Instance.m_onTap -= new Callback(this.TalentExtraHitChancePerTap);
      this.StopCoroutine("DrawLineInbetweenFairies");
      this.StopCoroutine("DrawAnimatedLineInbetweenFairies");
    }
    else
      this.StopCoroutine("DrawLineInbetweenFairies");
  }

  private void TalentTrackTap()
  {
    ++this.m_tapCount;
    // Exact match: with m_tapNeeded 5 the fifth tap adds m_chargeBoostCountPerTap charges and
    // resets the count, so charges come every 5 taps.
    if (this.m_tapCount != this.m_extraPlayerCreaturePowerUpSettings.m_tapNeeded)
      return;
    ManagerBase<CreatureManager>.Instance.AddChargeCount(this.m_extraPlayerCreaturePowerUpSettings.m_chargeBoostCountPerTap);
    this.m_tapCount = 0;
  }

  private void TalentExtraHitChancePerTap()
  {
    // Random.Range with ints excludes the upper bound, so the roll is 0 to 99; with
    // m_extraDamageChance 20, rolls 0 to 19 hit, a 20% chance.
    if (UnityEngine.Random.Range(0, 100) >= this.m_extraPlayerCreaturePowerUpSettings.m_extraDamageChance)
      return;
    // Stopping before starting restarts the flash, so a hit during a running flash shows the full
    // 0.3 s again.
    this.StopCoroutine("FlashWhiteLight");
    this.StartCoroutine("FlashWhiteLight");
    this.DamageEnemy();
  }

  private void DamageEnemy()
  {
    Enemy currentMonster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
    // Invulnerable monsters get no damage or text, though the flash has already started.
    if (currentMonster.m_isInvulnerable)
      return;
    // Average creature damage times m_extraDamageBoost times (m_monsterReceiveExtraDmg / 100 + 1):
    // boost 3 and receive 50 give 3 * 1.5 = 4.5 times the average.
    BigNumber bigNumber = ManagerBase<CreatureManager>.Instance.m_averageDamage * (BigNumber) this.m_extraPlayerCreaturePowerUpSettings.m_extraDamageBoost;
    BigNumber number = bigNumber * (BigNumber) (float) ((double) ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg / 100.0 + 1.0);
    string text = CalculationSystem.ValueToString(number);
    // The damage text is spawned at the monster's pivot before the damage is applied.
    ManagerBase<TextManager>.Instance.SpawnText(ref text, TEXT_TYPE.Normal, currentMonster.m_monsterDamageTextPivot.position);
    currentMonster.DamageEnemy(number);
  }

  protected override void DeactivateInternal()
  {
    // Cleared first so the line coroutines, if started again, wait for a new fly-in.
    this.flownIntoPosition = false;
    this.DeactivateTalent();
    // Removes the exact value added in ActivateInternal.
    ManagerBase<GlobalStatsManager>.Instance.UpdateStats(Stat.Type.AllPlayerCreatureSkillDamageIncrease, -this.m_damageBuff);
    ManagerBase<CreatureManager>.Instance.m_recalculateCreatureStats = true;
    foreach (PlayerFairy playerFairy in ManagerBase<PlayerManager>.Instance.m_playerFairyList)
      playerFairy.disableMovement = false;
    for (int index = 0; index < this.m_normalLinesList.Count; ++index)
      this.m_normalLinesList[index].gameObject.SetActive(false);
    for (int index = 0; index < this.m_animatedLinesList.Count; ++index)
      this.m_animatedLinesList[index].gameObject.SetActive(false);
    // FlyInFormation loops forever, so it must be stopped by name here; the fairies keep their
    // last positions.
    this.StopCoroutine("FlyInFormation");
  }

  public override void PrestigeDeactivate()
  {
    if (this.IsActivate)
      this.Deactivate();
    base.PrestigeDeactivate();
  }

  public override void SuperPrestigeDeactivate()
  {
    if (this.IsActivate)
      this.Deactivate();
    base.SuperPrestigeDeactivate();
  }

  public int CalculateDamageIncrease()
  {
    // No base here; callers add 100: m_level 1 gives 0, and m_level 4 with per level 15 gives 45.
    return Mathf.Max(0, (int) this.m_level - 1) * this.m_extraPlayerCreaturePowerUpSettings.m_damageIncreasePerLevel;
  }

  public override string GetDescriptionDynamicValueString()
  {
    // Shows the same 100-based total that ActivateInternal applies.
    return (100 + this.CalculateDamageIncrease()).ToString();
  }

  protected override string GetNextLevelDifferenceValueString(int multiplier = 1)
  {
    // Per-level increase times multiplier, e.g. 15 * 2 = 30.
    return (this.m_extraPlayerCreaturePowerUpSettings.m_damageIncreasePerLevel * multiplier).ToString();
  }

  private IEnumerator FlyInFormation()
  {
    ExtraPlayerCreaturePowerUp playerCreaturePowerUp = this;
    playerCreaturePowerUp.flownIntoPosition = false;
    // Fairies tween for 0.5 s to 0, 120 and 240 degrees on a circle around (0, yOffset) in local
    // space, with sin for x and cos for y, so 0 degrees is straight up. With radius 2 and yOffset
    // 1, fairy 0 goes to (0, 3) and fairy 1 to about (1.73, 0).
    float flyAnimDur = 0.5f;
    List<float> degrees = new List<float>();
    degrees.Add(0.0f);
    degrees.Add(120f);
    degrees.Add(240f);
    PlayerFairy[] m_playerFairyList = ManagerBase<PlayerManager>.Instance.m_playerFairyList;
    m_playerFairyList[0].transform.DOLocalMove(new Vector3(Mathf.Sin(degrees[0] * ((float) Math.PI / 180f)) * playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.radius, Mathf.Cos(degrees[0] * ((float) Math.PI / 180f)) * playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.radius + playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.yOffset, m_playerFairyList[0].transform.localPosition.z), flyAnimDur);
    m_playerFairyList[1].transform.DOLocalMove(new Vector3(Mathf.Sin(degrees[1] * ((float) Math.PI / 180f)) * playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.radius, Mathf.Cos(degrees[1] * ((float) Math.PI / 180f)) * playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.radius + playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.yOffset, m_playerFairyList[1].transform.localPosition.z), flyAnimDur);
    m_playerFairyList[2].transform.DOLocalMove(new Vector3(Mathf.Sin(degrees[2] * ((float) Math.PI / 180f)) * playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.radius, Mathf.Cos(degrees[2] * ((float) Math.PI / 180f)) * playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.radius + playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.yOffset, m_playerFairyList[2].transform.localPosition.z), flyAnimDur);
    // The wait equals the tween time; setting the flag afterwards releases the waiting line
    // coroutines.
    yield return (object) new WaitForSeconds(flyAnimDur);
    playerCreaturePowerUp.flownIntoPosition = true;
    while (true)
    {
      yield return (object) null;
      // The center triangle is rotated to fairy 0's current angle about Vector3.back, following
      // the fairies' rotation.
      playerCreaturePowerUp.m_centerTriangle.rotation = Quaternion.AngleAxis(degrees[0], Vector3.back);
      for (int index = 0; index < m_playerFairyList.Length; ++index)
      {
        // Each angle grows by degPerSec * deltaTime per frame, e.g. 90 deg/s at 60 fps adds 1.5
        // degrees; angles are never wrapped, and sin and cos accept values past 360.
        degrees[index] += playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.degPerSec * Time.deltaTime;
        m_playerFairyList[index].transform.SetLocalPositionX(Mathf.Sin(degrees[index] * ((float) Math.PI / 180f)) * playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.radius);
        m_playerFairyList[index].transform.SetLocalPositionY(Mathf.Cos(degrees[index] * ((float) Math.PI / 180f)) * playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.radius + playerCreaturePowerUp.m_extraPlayerCreaturePowerUpSettings.yOffset);
      }
    }
  }

  private IEnumerator DrawLineInbetweenFairies()
  {
    ExtraPlayerCreaturePowerUp playerCreaturePowerUp = this;
    // Polls once per frame until FlyInFormation raises the flag.
    while (!playerCreaturePowerUp.flownIntoPosition)
      yield return (object) null;
    for (int index = 0; index < playerCreaturePowerUp.m_normalLinesList.Count; ++index)
    {
      playerCreaturePowerUp.m_normalLinesList[index].gameObject.SetActive(true);
      playerCreaturePowerUp.m_normalLinesList[index].SetVertexCount(2);
    }
    PlayerFairy[] m_playerFairyList = ManagerBase<PlayerManager>.Instance.m_playerFairyList;
    while (true)
    {
      for (int index = 0; index < playerCreaturePowerUp.m_normalLinesList.Count; ++index)
      {
        // Line i runs from fairy i to fairy i + 1, and the last one wraps to fairy 0, giving edges
        // 0-1, 1-2 and 2-0.
        playerCreaturePowerUp.m_normalLinesList[index].SetPosition(0, ManagerBase<PlayerManager>.Instance.m_playerFairyList[index].transform.position);
        if (index + 1 >= m_playerFairyList.Length)
          playerCreaturePowerUp.m_normalLinesList[index].SetPosition(1, ManagerBase<PlayerManager>.Instance.m_playerFairyList[0].transform.position);
        else
          playerCreaturePowerUp.m_normalLinesList[index].SetPosition(1, ManagerBase<PlayerManager>.Instance.m_playerFairyList[index + 1].transform.position);
      }
      yield return (object) null;
    }
  }

  private IEnumerator DrawAnimatedLineInbetweenFairies()
  {
    ExtraPlayerCreaturePowerUp playerCreaturePowerUp = this;
    while (!playerCreaturePowerUp.flownIntoPosition)
      yield return (object) null;
    for (int index = 0; index < playerCreaturePowerUp.m_animatedLinesList.Count; ++index)
    {
      playerCreaturePowerUp.m_animatedLinesList[index].gameObject.SetActive(true);
      playerCreaturePowerUp.m_animatedLinesList[index].SetVertexCount(2);
    }
    PlayerFairy[] m_playerFairyList = ManagerBase<PlayerManager>.Instance.m_playerFairyList;
    // scaleX rises by deltaTime each frame until above 0.5, then falls until below -0.5, so after
    // the first half second each sweep takes about 1 s.
    float scaleX = 0.0f;
    bool goingDown = false;
    while (true)
    {
      if (goingDown)
        scaleX -= Time.deltaTime;
      else
        scaleX += Time.deltaTime;
      for (int index = 0; index < playerCreaturePowerUp.m_animatedLinesList.Count; ++index)
      {
        // Centroid of the three fairies, recomputed for every line; charged line i runs from fairy
        // i to it.
        float sumX = m_playerFairyList[0].transform.position.x + m_playerFairyList[1].transform.position.x + m_playerFairyList[2].transform.position.x;
        float centerX = sumX / 3f;
        float sumY = m_playerFairyList[0].transform.position.y + m_playerFairyList[1].transform.position.y + m_playerFairyList[2].transform.position.y;
        float centerY = sumY / 3f;
        Vector3 position = new Vector3(centerX, centerY, m_playerFairyList[0].transform.position.z);
        playerCreaturePowerUp.m_animatedLinesList[index].SetPosition(0, ManagerBase<PlayerManager>.Instance.m_playerFairyList[index].transform.position);
        playerCreaturePowerUp.m_chargedLinesList[index].SetPosition(0, m_playerFairyList[index].transform.position);
        playerCreaturePowerUp.m_chargedLinesList[index].SetPosition(1, position);
        if (index + 1 >= m_playerFairyList.Length)
          playerCreaturePowerUp.m_animatedLinesList[index].SetPosition(1, ManagerBase<PlayerManager>.Instance.m_playerFairyList[0].transform.position);
        else
          playerCreaturePowerUp.m_animatedLinesList[index].SetPosition(1, ManagerBase<PlayerManager>.Instance.m_playerFairyList[index + 1].transform.position);
        // sharedMaterial is the material asset shared by every renderer that uses it, so all
        // animated lines scroll together.
        playerCreaturePowerUp.m_animatedLinesList[index].sharedMaterial.mainTextureOffset = new Vector2(scaleX, 1f);
        // The direction check sits in the per-line loop, but scaleX changes only once per frame.
        if ((double) scaleX < -0.5 && goingDown)
          goingDown = false;
        else if ((double) scaleX > 0.5 && !goingDown)
          goingDown = true;
      }
      yield return (object) null;
    }
  }

  private IEnumerator FlashWhiteLight()
  {
    ExtraPlayerCreaturePowerUp playerCreaturePowerUp = this;
    // Charged lines are hidden before the flash and again after it.
    for (int index = 0; index < playerCreaturePowerUp.m_chargedLinesList.Count; ++index)
      playerCreaturePowerUp.m_chargedLinesList[index].gameObject.SetActive(false);
    PlayerFairy[] m_playerFairyList = ManagerBase<PlayerManager>.Instance.m_playerFairyList;
    float sumX = m_playerFairyList[0].transform.position.x + m_playerFairyList[1].transform.position.x + m_playerFairyList[2].transform.position.x;
    float centerX = sumX / 3f;
    float sumY = m_playerFairyList[0].transform.position.y + m_playerFairyList[1].transform.position.y + m_playerFairyList[2].transform.position.y;
    float centerY = sumY / 3f;
    // Centroid of the three fairies, e.g. (0,3), (1.73,0) and (-1.73,0) give (0,1).
    Vector3 vector3 = new Vector3(centerX, centerY, m_playerFairyList[0].transform.position.z);
    playerCreaturePowerUp.m_centerTriangle.transform.position = vector3;
    playerCreaturePowerUp.m_whiteLightLine.SetVertexCount(2);
    playerCreaturePowerUp.m_centerTriangle.gameObject.SetActive(true);
    playerCreaturePowerUp.m_whiteLightLine.SetPosition(0, vector3);
    // The white line ends 0.75 units above the current monster's position.
    playerCreaturePowerUp.m_whiteLightLine.SetPosition(1, ManagerBase<MonsterManager>.Instance.CurrentMonster.transform.position + Vector3.up * 0.75f);
    playerCreaturePowerUp.m_whiteLightLine.gameObject.SetActive(true);
    // The flash lasts 0.3 s before every flash element is hidden again.
    yield return (object) new WaitForSeconds(0.3f);
    for (int index = 0; index < playerCreaturePowerUp.m_chargedLinesList.Count; ++index)
      playerCreaturePowerUp.m_chargedLinesList[index].gameObject.SetActive(false);
    playerCreaturePowerUp.m_whiteLightLine.gameObject.SetActive(false);
    playerCreaturePowerUp.m_centerTriangle.gameObject.SetActive(false);
  }
}
