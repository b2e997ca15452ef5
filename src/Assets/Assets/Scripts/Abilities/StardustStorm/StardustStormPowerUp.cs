/*
 * Turns one activation into a gold payout. Init must run first: it caches the Stardust Storm
 * settings. Activate then credits the whole amount to the player at once and starts each jelly
 * with an equal floored share, 0.1 seconds apart, from a coroutine.
 */
using System.Collections;
using UnityEngine;

public class StardustStormPowerUp : MonoBehaviour
{
    [SerializeField]
    public Transform m_groundTrans;

    [SerializeField]
    public StardustStormJelly[] m_stardustStormJellyList;

    StardustStormPowerUpSettings m_stardustStormPowerUpSettings;

    public void Init()
    {
        PowerUpSettings settings = AbilitySettings.Instance.GetAbilitySettings(ABILITY_TYPE.StardustStormPowerUp);
        m_stardustStormPowerUpSettings = (StardustStormPowerUpSettings)settings;
    }

    public void Activate()
    {
        StartCoroutine(ActivateAbilityRoutine());
    }

    IEnumerator ActivateAbilityRoutine()
    {
        BigNumber goldAmount = CalculateGoldAmount();

        // Floor drops the remainder, so the shares can sum to less than what was credited: 100
        // gold over 3 jellies gives 33 each, 99 in all.
        BigNumber amountPerJelly = BigNumber.Floor(goldAmount / (BigNumber) m_stardustStormJellyList.Length);

        // Add gold equal to the sum of gold amounts flowing down
        // So it will be correct when we drop the gold for the first time.
        ManagerBase<PlayerManager>.Instance.AddGold(goldAmount, false);

        for(int i = 0; i < m_stardustStormJellyList.Length; ++i)
        {
            m_stardustStormJellyList[i].Init(amountPerJelly);

            yield return new WaitForSeconds(0.1f);
        }
    }

    public BigNumber CalculateGoldAmount()
    {
        // The setting is a percentage. For example, 250 gives 2.5 times a normal monster's gold at
        // the level derived from the player's progress.
        float goldMultiplier = (float) m_stardustStormPowerUpSettings.m_goldMultiplier / 100f;

        BigNumber calculatedAmount = CalculationSystem.CalculateMonsterGold(CalculationSystem.GetLevelFromProgress((int) ManagerBase<PlayerManager>.Instance.m_progress), MONSTER_TYPE.Normal) * (BigNumber) goldMultiplier;

        return calculatedAmount;
    }
}
