using DG.Tweening;
using Spine.Unity;
using UnityEngine;

// The girl's pet (a Turtie) wearing the equipped skin. While the tapper fairy rests, it gathers her a charge
// every m_chargeDuration seconds (PetManager adds the charges gathered while the game was closed) and glows once she is ready.
public class Pet : MonoBehaviour
{
    public SkeletonAnimation m_skeletonAnimation;
    public GameObject m_completeChargeGlow;
    public ParticleSystem m_energyLightParticle;
    public float m_chargeDuration = 60f;

    private float m_chargeTimer;

    public void Init()
    {
        m_completeChargeGlow.SetActive(false);
        m_chargeTimer = 0f;
    }

    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
    }

    public void SetSkin(PetSkinSlot slot)
    {
        m_skeletonAnimation.Skeleton.SetSkin(slot.m_petData.SkinName);
        m_skeletonAnimation.Skeleton.SetSlotsToSetupPose();
    }

    public void PlaySpawnAnimation()
    {
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }

    // the first light energy the pet gathers (tutorial)
    public void ActivateEnergyLight()
    {
        m_energyLightParticle.Play();
    }

    private void Update()
    {
        if (!ManagerBase<PetManager>.Instance.m_introToGetTapperFairy)
        {
            return;
        }

        PerkItemChargeable tapperFairyPerk = ManagerBase<AbilityManager>.Instance.m_tapperFairyPerk;
        if (!tapperFairyPerk.IsReady && !tapperFairyPerk.IsStillActive)
        {
            m_chargeTimer += Time.deltaTime;
            if (m_chargeTimer >= m_chargeDuration)
            {
                m_chargeTimer = 0f;
                ManagerBase<AbilityManager>.Instance.GainTapperFairyCharge(1);
            }
        }

        m_completeChargeGlow.SetActive(tapperFairyPerk.IsReady);
    }
}
