/*
 * Represents one turtie in a guild boss fight. Init takes a member and a spawn point, marks the
 * point taken, skins the Spine model and computes damage. PlayRay draws a coloured ray to a random
 * boss point and strikes the boss through GuildBossManager. PlayAutoRay repeats that at random
 * intervals until the manager's m_start goes false, and Reset stops it, frees the spawn point and
 * hides the object.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class BattleGuildTurtie : MonoBehaviour
{
    public enum TURTIE_TYPE
    {
        OtherPlayer,
        Player,
        AI,
    }

    public TURTIE_TYPE m_turtieType;
    public GuildMember m_data;
    public BattleSpawnPoint m_spawnPoint;

    public SkeletonAnimation m_skeleton;
    public Transform m_rayPoint;
    public Color m_playerRayColor = Color.white;
    public Color m_otherPlayerRayColor = Color.white;
    public Color m_aiRayColor = Color.white;
    public float m_minAutoRayDelay = 0.6f;
    public float m_maxAutoRayDelay = 1.2f;

    private int m_damage;
    /// <summary>
    /// One auto routine at a time; PlayAutoRay stops the old one first.
    /// </summary>
    private Coroutine m_autoRayRoutine;

    public void Init(GuildMember member, BattleSpawnPoint spawnPoint, TURTIE_TYPE type)
    {
        m_data = member;
        m_spawnPoint = spawnPoint;
        m_spawnPoint.m_taken = true;
        m_turtieType = type;

        ManagerBase<PetManager>.Instance.UpdateSpineSkinBasedOnId(member.PetSkinId, m_skeleton);
        m_skeleton.AnimationState.SetAnimation(0, "idle", true);

        UpdateDamage();
    }

    // pet damage plus the guild buff; the player's own turtie hits with the pets owned now
    public void UpdateDamage()
    {
        // Other turties use their saved m_petDamage; the boost is computed from that base, e.g.
        // 100 base plus a boost of 20 hits for 120.
        int petDamage = m_turtieType == TURTIE_TYPE.Player ? ManagerBase<PetManager>.Instance.TotalPetDamage : (int)m_data.m_petDamage;
        m_damage = petDamage + ManagerBase<GuildManager>.Instance.GetPetDamageBoost(petDamage, ManagerBase<GuildManager>.Instance.GuildBuffLevel);
    }

    public void PlayRay()
    {
        GuildBossManager bossManager = ManagerBase<GuildBossManager>.Instance;
        // The same point feeds the drawn ray and the strike, so the hit lands where the ray ends.
        Vector3 hitPos = bossManager.m_battleGuildBoss.BossRandomHitPos;
        bossManager.GetTurtieLightRay(m_rayPoint, hitPos, RayColor);
        bossManager.StrikeEnemy(m_damage, m_turtieType, hitPos);
    }

    public void PlayAutoRay()
    {
        if (m_autoRayRoutine != null)
        {
            StopCoroutine(m_autoRayRoutine);
        }
        m_autoRayRoutine = StartCoroutine(AutoRayRoutine());
    }

    public void Reset()
    {
        if (m_autoRayRoutine != null)
        {
            StopCoroutine(m_autoRayRoutine);
            m_autoRayRoutine = null;
        }

        // Frees the spawn point so another turtie can take it.
        if (m_spawnPoint != null)
        {
            m_spawnPoint.m_taken = false;
            m_spawnPoint = null;
        }

        m_data = null;
        gameObject.SetActive(false);
    }

    private Color RayColor
    {
        get
        {
            if (m_turtieType == TURTIE_TYPE.Player)
            {
                return m_playerRayColor;
            }
            if (m_turtieType == TURTIE_TYPE.OtherPlayer)
            {
                return m_otherPlayerRayColor;
            }
            return m_aiRayColor;
        }
    }

    // the other turties fire on their own while the fight goes on
    private IEnumerator AutoRayRoutine()
    {
        while (true)
        {
            // Waits first, so with the default delays the first auto shot comes 0.6 to 1.2 s after
            // start.
            yield return new WaitForSeconds(Random.Range(m_minAutoRayDelay, m_maxAutoRayDelay));

            // Checked after the wait, so the routine fires no shot once m_start has gone false.
            if (!ManagerBase<GuildBossManager>.Instance.m_start)
            {
                break;
            }
            PlayRay();
        }
        // Clears the handle when the loop ends by itself, so Reset and PlayAutoRay see no running
        // routine.
        m_autoRayRoutine = null;
    }
}
