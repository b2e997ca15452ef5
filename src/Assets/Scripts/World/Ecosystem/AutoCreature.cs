using DG.Tweening;
using UnityEngine;

// A Lumi: the queen sends one every spawn interval of its slot (QueenHive.UpdateQueenHive); it leaves the queen and hits the monster.
public class AutoCreature : Creature
{
    public tk2dSprite m_sprite;
    public ParticleSystem m_summonParticle;

    [HideInInspector]
    public int m_id;

    private AutoCreatureSlot m_slot;
    private AttachEffect m_attachEffect;

    public void SetData(AutoCreatureSlot slot)
    {
        m_slot = slot;
        m_id = slot.m_id;
        m_sprite.SetSprite(slot.BaseSettings.m_creatureSprite);
        m_sprite.color = slot.BaseSettings.m_color;
    }

    public void Play()
    {
        Vector3 pos = ManagerBase<PlayerManager>.Instance.m_queenHive.LumiSpawnPoint;
        pos.z = transform.position.z;
        transform.position = pos;

        FlyToMonster(OnReachMonster);
    }

    // the first flight of a newly attracted Lumi
    public void FirstTimeSummon()
    {
        m_summonParticle.Play();
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_SPAWN);
        Play();
    }

    public override bool CheckHitResult()
    {
        if (Dodge(m_slot, transform.position))
        {
            return true;
        }

        transform.DOKill();
        ManagerBase<CreatureManager>.Instance.ReturnAutoCreatureObject(this);
        return false;
    }

    // a buff of the Extra Lumi skill (ExtraAutoCreaturePowerUp) rides on the Lumi until the skill ends
    public void AttachEffect(AttachEffect effect)
    {
        RemoveEffect();

        m_attachEffect = effect;
        effect.transform.SetParent(transform);
        effect.transform.localPosition = Vector3.zero;
    }

    public void RemoveEffect()
    {
        if (m_attachEffect == null)
        {
            return;
        }

        ManagerBase<AttachEffectManager>.Instance.ReturnAttachEffect(m_attachEffect);
        m_attachEffect = null;
    }

    private void OnReachMonster()
    {
        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        if (monster != null && !monster.m_isInvulnerable)
        {
            HitMonster(m_slot, monster);
        }

        ManagerBase<CreatureManager>.Instance.ReturnAutoCreatureObject(this);
    }
}
