/*
 * Grants a one-shot gold payout and shows it as a rain of star dust. Init fills a pool of fifteen
 * StarDust instances under this object and hooks Deactivate to the end of the activation timer.
 * Activation hides the menu UI and runs TryFunction, which credits the whole amount to the player
 * at once and then starts each pooled star dust at a random point carrying an equal share of it.
 * CalculateGoldAmount sets the size of the payout and also feeds the description text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MassiveGoldSpecialPowerUp : PowerUp
{
    public Transform m_minPoint;
    public Transform m_maxPoint;
    public GameObject m_starDustPrefab;

    private MassiveGoldSpecialPowerUpSettings m_massiveGoldSpecialPowerUpSettings;
    private List<StarDust> m_starDustList = new List<StarDust>();
    private const int m_maxStarDust = 15;

    public override void Init()
    {
        m_powerUpSettings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.MassiveGoldSpecialPowerUp);
        m_massiveGoldSpecialPowerUpSettings = (MassiveGoldSpecialPowerUpSettings)m_powerUpSettings;
        m_activationTime.SetUpdateCompleteCallback(Deactivate);
        m_actualDuration = CalculateActivationTime();

        // The pool is built once here and every activation reuses the same fifteen objects, so
        // m_starDustList.Count fixes how many pieces the payout is split into.
        for (int i = 0; i < m_maxStarDust; i++)
        {
            GameObject starDust = Instantiate(m_starDustPrefab);
            starDust.SetActive(false);
            starDust.transform.parent = transform;
            StarDust starDustComponent = starDust.GetComponent<StarDust>();
            m_starDustList.Add(starDustComponent);
        }
        m_starDustPrefab.gameObject.SetActive(false);
    }

    protected override float CalculateActivationTime()
    {
        return m_powerUpSettings.m_defaultDuration;
    }

    protected override void ActivateInternal()
    {
        ManagerBase<StageManagerUI>.Instance.m_menuUI.SetActive(false);
        StartCoroutine(TryFunction());
    }

    IEnumerator TryFunction()
    {
        BigNumber goldAmount = CalculateGoldAmount();
        // Each piece shows the floor of an equal share, e.g. 1000 gold over 15 pieces gives 66 per
        // piece; the rounding does not reduce the credit, since the full goldAmount goes to
        // AddGold.
        BigNumber amountPerCoin = BigNumber.Floor(goldAmount / m_starDustList.Count);

        ManagerBase<PlayerManager>.Instance.AddGold(goldAmount, false);
        for (int i = 0; i < m_starDustList.Count; i++)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STARDUST_RAIN_FALL, 0);
            // Spawn points are random inside the box spanned by m_minPoint and m_maxPoint on x and
            // y, at the depth of m_maxPoint.
            float randX = Random.Range(m_minPoint.position.x, m_maxPoint.position.x);
            float randY = Random.Range(m_minPoint.position.y, m_maxPoint.position.y);
            Vector3 spawnLocation = new Vector3(randX, randY, m_maxPoint.position.z);
            m_starDustList[i].Init(spawnLocation, amountPerCoin, m_actualDuration);
            // A random wait of 0.01 to 0.05 s between pieces spreads the fall over several frames.
            yield return new WaitForSeconds(Random.Range(0.01f, 0.05f));
        }
    }

    protected override void DeactivateInternal() { }

    public override void PrestigeDeactivate()
    {
        // Star dust is torn down only while the power-up is still active, which has to be checked
        // before the base call sets the state to inactive.
        if (IsActivate)
        {
            for (int i = 0; i < m_starDustList.Count; i++)
            {
                m_starDustList[i].Deinit();
            }
        }
        base.PrestigeDeactivate();
    }

    public BigNumber CalculateGoldAmount()
    {
        // The setting is stored as a percentage, so 250 becomes a factor of 2.5.
        float goldMultiplier = (m_massiveGoldSpecialPowerUpSettings.m_goldMultiplier / 100f);
        float stagePercent = m_massiveGoldSpecialPowerUpSettings.m_stagePercent;
        BigNumber goldAmount = CalculationSystem.CalculateMonsterGold(CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress), MONSTER_TYPE.Normal) * (BigNumber)goldMultiplier;

        // A stage percent of zero or below is treated as 1.
        if (stagePercent <= 0f)
        {
            stagePercent = 1;
        }

        // mathValue is that percentage of the highest distance ever reached, e.g. a record of 200
        // at 50 percent gives 100.
        int mathValue = (int)(ManagerBase<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached) * (float)stagePercent / 100);
        // If the current stage is behind that value, gold is priced at the mathValue level (100 in
        // the example) instead of the current progress level, so a player far behind their record
        // gets a payout scaled to the record.
        if (ManagerBase<PlayerManager>.Instance.Stage < mathValue)
        {
            goldAmount = CalculationSystem.CalculateMonsterGold(mathValue, MONSTER_TYPE.Normal) * (BigNumber)goldMultiplier;
        }
        else
        {
            goldAmount = CalculationSystem.CalculateMonsterGold(CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress), MONSTER_TYPE.Normal) * (BigNumber)goldMultiplier;
        }

        return goldAmount;
    }

    public override string GetDescriptionDynamicValueString()
    {
        return CalculationSystem.ValueToString(CalculateGoldAmount());
    }
}
