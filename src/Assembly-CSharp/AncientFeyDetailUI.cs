/*
 * Detail popup for the Ancient Fey. Init hides it and sets the icon. Open and Focus both recompute
 * damage, burst chance, multiplier and recharge time from CreatureManager and AbilityManager, so
 * the values reflect upgrades bought while the popup was covered. The close button asks
 * StageManagerUI to close the popup.
 */
using UnityEngine;

public class AncientFeyDetailUI : PopUpBase
{
    [Header("Fairy Info")]
    public tk2dSprite m_fairyIcon;

    [Header("Fairy Details")]
    public tk2dTextMesh m_damageText;

    public tk2dTextMesh m_chargeText;
    public tk2dTextMesh m_burstChanceText;
    public tk2dTextMesh m_flickerText;
    public tk2dTextMesh m_multiplierText;

    public override void Init()
    {
        this.gameObject.SetActive(false);

        m_fairyIcon.SetSprite(AbilitySettings.Instance.GetAncientFeySettings().m_iconSprite);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        // Refreshing before activation means the popup never shows old values.
        RefreshFairyDetails();

        this.gameObject.SetActive(true);
    }

    public override void Focus()
    {
        RefreshFairyDetails();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        this.gameObject.SetActive(false);

        return true;
    }

    private void RefreshFairyDetails()
    {
        BigNumber creatureDps = ManagerBase<CreatureManager>.Instance.m_averageDamage;

        // Same damage formula as AncientFeyCreatureItemUI.UpdateInfo: average damage times (1 +
        // extra percent / 100) times 10.
        creatureDps *= (1 + (ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg / 100f));
        creatureDps *= 10;

        int creatureCritChance = ManagerBase<CreatureManager>.Instance.m_averageCriticalChance;
        // Critical damage is held as a percentage. It is divided by 100 and floored at 1, so 250
        // shows x2.5 and 80 shows x1.
        float creatureCritMultiplier = Mathf.Max(ManagerBase<CreatureManager>.Instance.m_averageCriticalDamage / 100f, 1f);

        m_damageText.text = CalculationSystem.ValueToString(creatureDps);
        m_burstChanceText.text = creatureCritChance + "%";
        m_multiplierText.text = "x" + creatureCritMultiplier;
        // Fixed text that is not read from any stat.
        m_flickerText.text = "100%";
        m_chargeText.text = string.Format(Language.Get("stat_ancientfey_rechargetime_shortdesc", "Stats"), ManagerBase<AbilityManager>.Instance.m_ancientFeyPowerUp.GetAttackInterval());
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
