/*
 * List item for the Ancient Fey. Init sets the icon and name once and then calls UpdateInfo.
 * UpdateInfo recomputes the displayed damage and recharge time and emits the upgrade particles on
 * every call.
 */
using UnityEngine;

public class AncientFeyCreatureItemUI : MonoBehaviour
{
    public tk2dSprite m_creatureIcon;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_dmgTxt;
    public tk2dTextMesh m_chargeTxt;
    public ParticleSystem m_upgradeParticle;

    public void Init()
    {
        m_creatureIcon.SetSprite(AbilitySettings.Instance.GetAncientFeySettings().m_iconSprite);
        m_nameTxt.text = Language.Get("ancientfey_name", "Shop");

        UpdateInfo();
    }

    public void UpdateInfo()
    {
        BigNumber creatureDps = ManagerBase<CreatureManager>.Instance.m_averageDamage;

        // Displayed damage is the average creature damage, raised by the extra-damage percentage,
        // times 10. For example, 1000 with a modifier of 20 gives 1000 * 1.2 * 10 = 12000.
        // AncientFeyDetailUI uses the same formula, so keep the two in step.
        creatureDps *= (1 + (ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg / 100f));
        creatureDps *= 10;

        // This runs on every refresh, including the first one from Init, so particles also play
        // when the item is first set up.
        PlayUpgradeParticle();

        m_dmgTxt.text = CalculationSystem.ValueToString(creatureDps);
        m_chargeTxt.text = string.Format(Language.Get("stat_ancientfey_rechargetime_shortdesc", "Stats"), ManagerBase<AbilityManager>.Instance.m_ancientFeyPowerUp.GetAttackInterval());
    }

    public void OnClickIcon()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayAncientFeyDetail(StageManagerUI.POP_STYLE.Stack);
    }

    public void PlayUpgradeParticle()
    {
        m_upgradeParticle.Emit(5);
    }
}
