/*
 * Runs a timed guild boss fight. InitBossFight caches the guild and boss data and resets state.
 * StartFight then plays the boss entrance, spawns turtles for the members in combat, fills the
 * free spawn points with AI turtles and waits for the ready prompt before enabling taps. While
 * m_start is true, Update counts the timer down, asks for the combat list every few seconds and
 * turns taps on the tap collider into the player's ray. StrikeEnemy applies each hit to
 * m_bossHealth; zero health or an expired timer ends the fight, which pays a participation reward,
 * sends the total damage and shows the result pop-up.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildBossManager : ManagerBase<GuildBossManager>
{
    /// <summary>
    /// Fixed seats for turtles. A point counts as free while m_taken is false, and free points are
    /// picked at random.
    /// </summary>
    public List<BattleSpawnPoint> m_spawnPoints = new List<BattleSpawnPoint>();
    [HeaderAttribute("Game Play")]
    public Collider m_tapCollider;
    public LayerMask m_checkTapRayLayer;
    public GameObject m_playerHL;
    public bool m_pauseBeforeReadyPrompt = false;

    /// <summary>
    /// Every turtle ever instantiated, active or not. Inactive entries are reused by SpawnTurtie
    /// and are never removed from the list.
    /// </summary>
    [HideInInspector]
    public List<BattleGuildTurtie> m_guildTurtieList = new List<BattleGuildTurtie>();

    /// <summary>
    /// Prefilled with ten rays in InitManager and grown on demand when every ray is busy.
    /// </summary>
    [HideInInspector]
    public List<LightRay> m_lightRayPool = new List<LightRay>();
    private Guild m_guild;
    /// <summary>
    /// Set when the local member's turtle spawns and cleared when the fight ends; CheckTap calls
    /// PlayRay on it.
    /// </summary>
    public BattleGuildTurtie m_myTurtie;
    private GameObject m_battleTurtiePrefab;
    private GameObject m_battleTurtieContainer;
    private GameObject m_turtieLightRayContainer;
    private GameObject m_turtieLightRayPrefab;
    /// <summary>
    /// Gate for Update: true from the ready prompt until ReturnEndGameResult runs.
    /// </summary>
    public bool m_start = false;

    [HeaderAttribute("Boss")]
    public BattleGuildBoss m_battleGuildBoss;
    public ParticleSystem m_deathParticle;
    public int m_totalDamage = 0;
    public int m_totalTaps = 0;
    public int m_displayReward = 0;
    /// <summary>
    /// Seeded from the guild boss data in ResetBossFight; StrikeEnemy clamps it at zero.
    /// </summary>
    public ObscuredInt m_bossHealth;
    /// <summary>
    /// Seconds accumulated since the last combatant poll, compared against
    /// m_updateMemberInCombatInfoDuration.
    /// </summary>
    private float m_updateMemberInCombatTime = 0f;
    public float m_updateMemberInCombatInfoDuration = 10f;
    /// <summary>
    /// Seconds left in the fight. It counts down in Update, and the fight ends once it drops below
    /// zero.
    /// </summary>
    public float m_bossTime = 0f;
    public ObscuredBool m_cheatDamage = false;

    /// <summary>
    /// Spot 5.5 units to the right of where the boss was placed. The boss waits here before
    /// entering and retreats here on timeout.
    /// </summary>
    private Vector3 m_bossStartPos;
    private Vector3 m_bossFightPos;
    /// <summary>
    /// Default only; ResetBossFight replaces it with GuildManager's fight time.
    /// </summary>
    private float m_bossMaxTime = 30f;

    private GuildBoss m_guildBoss;

    /// <summary>
    /// The scene position is stored as the fight spot before the start spot is offset from it, so
    /// the entrance tween brings the boss back to where it was placed.
    /// </summary>
    protected override void InitManager()
    {
        m_bossFightPos = m_battleGuildBoss.transform.position;
        m_bossStartPos = m_battleGuildBoss.transform.position + Vector3.right * 5.5f;

        m_battleTurtiePrefab = (GameObject)Resources.Load("Objects/BattleGuildTurtie");
        m_battleTurtieContainer = new GameObject("BattleTurtieContainer");

        PopulateLightRayPool();
    }

    protected override void StartManager()
    {
    }

    /// <summary>
    /// Fraction of time remaining: 15 seconds left of 30 gives 0.5.
    /// </summary>
    public float BossTimerRatio
    {
        get { return m_bossTime / m_bossMaxTime; }
    }

    public bool IsTimeAvailable
    {
        get { return m_bossTime > 0; }
    }

    public bool IsBossAlive
    {
        get { return m_bossHealth > 0; }
    }

    /// <summary>
    /// Free spawn points: 8 points with 3 taken gives 5.
    /// </summary>
    public int SpawnPointCount
    {
        get
        {
            int count = m_spawnPoints.Count;
            for (int i = 0; i < m_spawnPoints.Count; i++)
            {
                if (m_spawnPoints[i].m_taken)
                {
                    count--;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// True as soon as any pooled turtle has type AI.
    /// </summary>
    public bool IsTurtieAIInBattle
    {
        get
        {
            bool isHaveAI = false;
            for (int i = 0; i < m_guildTurtieList.Count; i++)
            {
                if (m_guildTurtieList[i].m_turtieType == BattleGuildTurtie.TURTIE_TYPE.AI)
                {
                    return true;
                }
            }
            return isHaveAI;
        }
    }

    /// <summary>
    /// Must run before StartFight, because ResetBossFight reads m_guildBoss. The back button stays
    /// disabled for the fight.
    /// </summary>
    public void InitBossFight()
    {
        m_guild = ManagerBase<GuildManager>.Instance.MyGuild;
        m_guildBoss = ManagerBase<GuildManager>.Instance.MyGuildBoss;

        ManagerBase<StageManagerUI>.Instance.EnableBackButton(false);

        ResetBossFight();
    }

    public void StartFight()
    {
        StartCoroutine(InitBossFightRoutine());
    }

    /// <summary>
    /// Seats the combat list first, then fills the remaining points with random guild members who
    /// are not in that list, as AI turtles. Each spawn waits 0.2 seconds so they appear one after
    /// another.
    /// </summary>
    private IEnumerator PrepareTurtiesRoutine()
    {
        string[] memberInCombat = m_guildBoss.m_memberInCombatList;
        for (int i = 0; i < memberInCombat.Length; i++)
        {
            GuildMember member = m_guild.GetMember(memberInCombat[i]);
            // Members in the combat list that are missing from the local guild cache are skipped.
            if (member == null)
                continue;

            if (member == ManagerBase<GuildManager>.Instance.MyMember)
            {
                SpawnTurtie(member, BattleGuildTurtie.TURTIE_TYPE.Player);
            }
            else
            {
                SpawnTurtie(member, BattleGuildTurtie.TURTIE_TYPE.OtherPlayer);
            }

            yield return new WaitForSeconds(0.2f);
        }

        if (SpawnPointCount > 0)
        {
            List<GuildMember> guildMemberList = ManagerBase<GuildManager>.Instance.MyGuild.GetAllMembers();
            // After RemoveAt(i), stepping i back rescans the slot that the next member shifted
            // into.
            for (int i = 0; i < guildMemberList.Count; i++)
            {
                for (int j = 0; j < memberInCombat.Length; j++)
                {
                    if (guildMemberList[i].m_memberId == memberInCombat[j])
                    {
                        guildMemberList.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }

            // The free count is read once here, and the loop also stops when no candidates remain.
            // With 3 free points and 2 candidates, 2 AI turtles spawn.
            int totalSpawn = SpawnPointCount;
            for (int i = 0; i < totalSpawn; i++)
            {
                if (guildMemberList.Count == 0)
                {
                    break;
                }

                // Removing the drawn member means no one gets two AI turtles.
                int rand = UnityEngine.Random.Range(0, guildMemberList.Count);
                SpawnTurtie(guildMemberList[rand], BattleGuildTurtie.TURTIE_TYPE.AI);
                guildMemberList.RemoveAt(rand);
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    public void UpdateTurtieInCombat()
    {
        StartCoroutine(UpdateTurtieInCombatRoutine());
    }

    /// <summary>
    /// Refreshes turtles from the latest combat list and skips the local member. An existing
    /// OtherPlayer turtle is left alone. An existing turtle of another type is re-initialised as
    /// OtherPlayer in its own seat. A newcomer takes a free point or, failing that, replaces a
    /// random AI turtle. Afterwards every pooled turtle updates its damage.
    /// </summary>
    private IEnumerator UpdateTurtieInCombatRoutine()
    {
        string[] memberInCombat = m_guildBoss.m_memberInCombatList;
        for (int i = 0; i < memberInCombat.Length; i++)
        {
            if (ManagerBase<GuildManager>.Instance.MyMember.m_memberId == memberInCombat[i])
            {
                continue;
            }

            GuildMember member = m_guild.GetMember(memberInCombat[i]);
            if (member == null)
            {
                Debug.LogWarning("MEMBER NOT FOUND IN CACHE TO BE UPDATE!");
                continue;
            }

            BattleGuildTurtie turtie = GetExistBattleTurtie(member);
            if (turtie != null)
            {
                if (turtie.m_turtieType == BattleGuildTurtie.TURTIE_TYPE.OtherPlayer)
                {
                    continue;
                }

                turtie.Init(member, turtie.m_spawnPoint, BattleGuildTurtie.TURTIE_TYPE.OtherPlayer);
                turtie.PlayAutoRay();
            }
            else
            {
                if (SpawnPointCount > 0)
                {
                    turtie = SpawnTurtie(member, BattleGuildTurtie.TURTIE_TYPE.OtherPlayer);
                    turtie.PlayAutoRay();
                }
                else if (IsTurtieAIInBattle)
                {
                    ReplaceAITurtieWithOtherPlayer(member);
                }
                else
                {
                    Debug.Log("[GUILD_BOSS_MANAGER] All space is occupied by real players!");
                }

                // Only newcomers cause a wait, staggered by 0.1 seconds each.
                yield return new WaitForSeconds(0.1f);
            }
        }

        for (int i = 0; i < m_guildTurtieList.Count; i++)
        {
            m_guildTurtieList[i].UpdateDamage();
        }
    }

    /// <summary>
    /// Returns the first pooled turtle of type Player, or null.
    /// </summary>
    public BattleGuildTurtie GetMyTurtie()
    {
        for (int i = 0; i < m_guildTurtieList.Count; i++)
        {
            if (m_guildTurtieList[i].m_turtieType == BattleGuildTurtie.TURTIE_TYPE.Player)
            {
                return m_guildTurtieList[i];
            }
        }

        return null;
    }

    public List<BattleGuildTurtie> GetBattleTurties(BattleGuildTurtie.TURTIE_TYPE type)
    {
        List<BattleGuildTurtie> battleTurtieList = new List<BattleGuildTurtie>();

        for (int i = 0; i < m_guildTurtieList.Count; i++)
        {
            if (m_guildTurtieList[i].m_turtieType == type)
            {
                battleTurtieList.Add(m_guildTurtieList[i]);
            }
        }

        return battleTurtieList;
    }

    /// <summary>
    /// Only active turtles are reset and moved back under the container; their list entries stay
    /// for reuse.
    /// </summary>
    public void DespawnTurties()
    {
        for (int i = 0; i < m_guildTurtieList.Count; i++)
        {
            if (m_guildTurtieList[i].gameObject.activeSelf)
            {
                ReturnTurtie(m_guildTurtieList[i]);
            }
        }
    }

    /// <summary>
    /// The AI turtle keeps its seat but becomes the member's OtherPlayer turtle and starts
    /// automatic rays. Callers check IsTurtieAIInBattle first.
    /// </summary>
    public void ReplaceAITurtieWithOtherPlayer(GuildMember member)
    {
        List<BattleGuildTurtie> battleTurtieList = GetBattleTurties(BattleGuildTurtie.TURTIE_TYPE.AI);
        int rand = UnityEngine.Random.Range(0, battleTurtieList.Count);
        BattleGuildTurtie battleTurtie = battleTurtieList[rand];
        battleTurtie.Init(member, battleTurtie.m_spawnPoint, BattleGuildTurtie.TURTIE_TYPE.OtherPlayer);
        battleTurtie.PlayAutoRay();
    }

    /// <summary>
    /// Asks GuildManager for the current combat list, and when it calls back, refreshes the pet
    /// damage UI and the turtles.
    /// </summary>
    public void CheckCombatantStatus()
    {
        ManagerBase<GuildManager>.Instance.GetMemberInCombat(new Callback(() =>
        {
            ManagerBase<StageManagerUI>.Instance.UpdateGuildBossPetDamage();
            UpdateTurtieInCombat();
        }));
    }

    /// <summary>
    /// Returns the boss to its start spot, opaque and idle. Restores HP and time from the guild
    /// data, and hides the HP UI, the tap collider and the player highlight until the fight begins.
    /// </summary>
    public void ResetBossFight()
    {
        m_battleGuildBoss.transform.position = m_bossStartPos;
        m_battleGuildBoss.SetAnimation(BattleGuildBoss.ANIMATION_STATE.Idle, true);
        m_totalDamage = 0;
        m_totalTaps = 0;
        m_bossHealth = m_guildBoss.m_bossHealth;
        ManagerBase<StageManagerUI>.Instance.DisplayGuildBossHpUI(false);
        m_start = false;
        m_bossMaxTime = ManagerBase<GuildManager>.Instance.m_guildBossFightTime;
        m_bossTime = m_bossMaxTime;
        m_updateMemberInCombatTime = 0;
        m_tapCollider.gameObject.SetActive(false);
        m_playerHL.SetActive(false);
        m_battleGuildBoss.Alpha = 1;
    }

    /// <summary>
    /// The poll fires when the accumulated time exceeds the duration, so with the default 10 it
    /// fires roughly every ten seconds of running fight.
    /// </summary>
    private void UpdateMemberInCombatTime()
    {
        m_updateMemberInCombatTime += Time.deltaTime;
        if (m_updateMemberInCombatTime > m_updateMemberInCombatInfoDuration)
        {
            CheckCombatantStatus();
            m_updateMemberInCombatTime = 0;
        }
    }

    public void ReturnTurtie(BattleGuildTurtie turtie)
    {
        turtie.Reset();
        turtie.transform.parent = m_battleTurtieContainer.transform;
    }

    /// <summary>
    /// Returns null when no point is free. Otherwise it reuses an inactive pooled turtle (the last
    /// one found in the scan) or instantiates the prefab, then seats the turtle on a random free
    /// point and initialises it.
    /// </summary>
    public BattleGuildTurtie SpawnTurtie(GuildMember member, BattleGuildTurtie.TURTIE_TYPE type)
    {
        BattleSpawnPoint spawnPoint = GetVacantSpawnPoint();
        if (spawnPoint == null)
        {
            Debug.Log("No spawn position!!");
            return null;
        }

        BattleGuildTurtie turtie = null;

        for (int i = 0; i < m_guildTurtieList.Count; i++)
        {
            if (!m_guildTurtieList[i].gameObject.activeSelf)
            {
                turtie = m_guildTurtieList[i];
            }
        }

        if (turtie == null)
        {
            GameObject guildTurtie = Instantiate(m_battleTurtiePrefab);
            turtie = guildTurtie.GetComponent<BattleGuildTurtie>();
            m_guildTurtieList.Add(turtie);
        }

        turtie.transform.parent = spawnPoint.m_battlePoint;
        turtie.transform.position = spawnPoint.m_battlePoint.position;
        turtie.gameObject.SetActive(true);
        turtie.Init(member, spawnPoint, type);

        // A member id match marks the local player's turtle and places the highlight one unit
        // further along z from its point.
        if (ManagerBase<GuildManager>.Instance.MyMember.m_memberId == member.m_memberId)
        {
            m_myTurtie = turtie;
            m_playerHL.SetActive(true);
            m_playerHL.transform.position = new Vector3(spawnPoint.m_battlePoint.position.x, spawnPoint.m_battlePoint.position.y, spawnPoint.m_battlePoint.position.z + 1);
        }

        return turtie;
    }

    /// <summary>
    /// Gathers the indices of untaken points and picks one uniformly: with free indices 1, 4 and 6,
    /// each has a one-in-three chance.
    /// </summary>
    private BattleSpawnPoint GetVacantSpawnPoint()
    {
        List<int> spawnPointIndexList = new List<int>();
        for (int i = 0; i < m_spawnPoints.Count; i++)
        {
            if (!m_spawnPoints[i].m_taken)
            {
                spawnPointIndexList.Add(i);
            }
        }

        if (spawnPointIndexList.Count > 0)
        {
            int rand = UnityEngine.Random.Range(0, spawnPointIndexList.Count);
            int index = spawnPointIndexList[rand];

            return m_spawnPoints[index];
        }

        Debug.Log("No vacant spot to spawn turtle");
        return null;
    }

    /// <summary>
    /// Finds a pooled turtle, active or not, whose m_data equals the member; otherwise returns
    /// null.
    /// </summary>
    private BattleGuildTurtie GetExistBattleTurtie(GuildMember member)
    {
        for (int i = 0; i < m_guildTurtieList.Count; i++)
        {
            if (m_guildTurtieList[i].m_data == member)
            {
                return m_guildTurtieList[i];
            }
        }

        return null;
    }

    public void ActivatePowerTurtie()
    {
    }

    /// <summary>
    /// Creates the container and ten rays up front, so early shots reuse pooled rays instead of
    /// instantiating.
    /// </summary>
    private void PopulateLightRayPool()
    {
        m_turtieLightRayPrefab = (GameObject)Resources.Load("Objects/TurtieLightRay");
        m_turtieLightRayContainer = new GameObject("TurtieLightRayContainer");
        for (int i = 0; i < 10; i++)
        {
            SpawnLightRay();
        }
    }

    private LightRay SpawnLightRay()
    {
        GameObject lightRayObj = Instantiate(m_turtieLightRayPrefab, m_turtieLightRayContainer.transform);
        LightRay lightRay = lightRayObj.GetComponent<LightRay>();
        lightRay.Init();
        m_lightRayPool.Add(lightRay);
        return lightRay;
    }

    /// <summary>
    /// Plays the first inactive pooled ray; when all are busy, a new ray is added to the pool. The
    /// ray is handed ReturnLightRayToPool, which only deactivates it.
    /// </summary>
    public void GetTurtieLightRay(Transform source, Vector3 target, Color color)
    {
        for (int i = 0; i < m_lightRayPool.Count; i++)
        {
            if (!m_lightRayPool[i].gameObject.activeSelf)
            {
                m_lightRayPool[i].PlayRay(source, target, color, ReturnLightRayToPool);
                return;
            }
        }

        LightRay lightRay = SpawnLightRay();
        lightRay.PlayRay(source, target, color, ReturnLightRayToPool);
    }

    public void ReturnLightRayToPool(LightRay lightRay)
    {
        lightRay.gameObject.SetActive(false);
    }

    /// <summary>
    /// After 0.5 seconds the boss slides in over 2.3 seconds while the camera shakes for the same
    /// time. Then the turtles spawn and the HP bar shows. The routine holds while
    /// m_pauseBeforeReadyPrompt is set and until the ready prompt calls back. Only then are taps
    /// enabled and m_start set, and every active turtle except the player's starts automatic rays.
    /// </summary>
    private IEnumerator InitBossFightRoutine()
    {
        yield return new WaitForSeconds(0.5f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.GUILD_BOSS_ENTER);

        Transform guildCamera = MainCameraSystem.GuildBossCamera.transform;
        guildCamera.DOShakePosition(2.3f, 0.25f, 40, 360, false);
        m_battleGuildBoss.transform.DOMoveX(m_bossFightPos.x, 2.3f).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(2.3f);

        yield return StartCoroutine(PrepareTurtiesRoutine());
        yield return new WaitForSeconds(0.5f);

        ManagerBase<StageManagerUI>.Instance.DisplayGuildBossHpUI(true);
        yield return new WaitForSeconds(1f);

        while (m_pauseBeforeReadyPrompt)
        {
            yield return null;
        }

        bool ready = false;
        ManagerBase<StageManagerUI>.Instance.DisplayPromptReadyFight(new Callback(() => { ready = true; }));

        while (!ready)
        {
            yield return null;
        }

        m_tapCollider.gameObject.SetActive(true);
        m_start = true;

        for (int i = 0; i < m_guildTurtieList.Count; i++)
        {
            if (m_myTurtie == m_guildTurtieList[i])
                continue;

            if (!m_guildTurtieList[i].gameObject.activeSelf)
                continue;

            m_guildTurtieList[i].PlayAutoRay();
        }
    }

    /// <summary>
    /// Player hits also count as taps and show Charge text, while others show Normal text. HP is
    /// worked out in a local: 30 HP hit for 50 stores 0 and ends the fight, while a hit for 10
    /// stores 20.
    /// </summary>
    public void StrikeEnemy(int damage, BattleGuildTurtie.TURTIE_TYPE type, Vector3 hitPos)
    {
        int bossHp = m_bossHealth;

        if (type == BattleGuildTurtie.TURTIE_TYPE.Player)
        {
            m_totalTaps++;
        }

        m_totalDamage += damage;
        bossHp -= damage;

        string damageStr = damage.ToString();

        if (type == BattleGuildTurtie.TURTIE_TYPE.Player)
        {
            ManagerBase<TextManager>.Instance.SpawnText(ref damageStr, TEXT_TYPE.Charge, hitPos);
        }
        else
        {
            ManagerBase<TextManager>.Instance.SpawnText(ref damageStr, TEXT_TYPE.Normal, hitPos);
        }

        m_battleGuildBoss.SetAnimation(BattleGuildBoss.ANIMATION_STATE.Hurt, false);

        if (bossHp <= 0)
        {
            m_bossHealth = 0;
            ManagerBase<StageManagerUI>.Instance.UpdateGuildBossHealth();
            ReturnEndGameResult();
        }
        else
        {
            m_bossHealth = bossHp;
            ManagerBase<StageManagerUI>.Instance.UpdateGuildBossHealth();
        }
    }

    /// <summary>
    /// Casts a ray from the guild boss camera through the screen point against m_checkTapRayLayer.
    /// Only a hit on the tap collider fires the player's ray.
    /// </summary>
    private void CheckTap(Vector3 position)
    {
        Ray cameraRay = MainCameraSystem.GuildBossCamera.ScreenPointToRay(position);
        RaycastHit hitInfo;
        if (Physics.Raycast(cameraRay, out hitInfo, Mathf.Infinity, m_checkTapRayLayer))
        {
            if (hitInfo.collider == m_tapCollider)
            {
                m_myTurtie.PlayRay();
            }
        }
    }

    /// <summary>
    /// Clearing m_start stops Update straight away, so the timer check cannot start the end routine
    /// again on later frames.
    /// </summary>
    private void ReturnEndGameResult()
    {
        m_start = false;

        StartCoroutine(ReturnEndGameResultRoutine());
    }

    /// <summary>
    /// The damage is sent only when TutorialManager reports IsGuildFuncResumable; otherwise it
    /// counts as sent. If the boss is alive, the routine shows times-up, retreats and waits 2 plus
    /// 1 seconds. If it is dead, it waits 1 second, then fades and sinks the boss while the
    /// explosion loops for 5 seconds. Either way, the result pop-up waits for the damage callback.
    /// </summary>
    private IEnumerator ReturnEndGameResultRoutine()
    {
        bool damageSend = false;
        ManagerBase<StageManagerUI>.Instance.EnableBackButton(false);
        // The reward is worked out once and stored, so the displayed amount matches what
        // RewardLightSeeds adds.
        int reward = CalculateParticipationReward();
        m_displayReward = reward;

        if (ManagerBase<TutorialManager>.Instance.IsGuildFuncResumable)
        {
            ManagerBase<GuildManager>.Instance.DamageGuildBoss(m_totalDamage, new Callback(() => { damageSend = true; }));
        }
        else
        {
            damageSend = true;
        }

        bool isDead = false;
        LoopAudioSource loopAudioSource = null;

        if (m_bossHealth > 0)
        {
            bool timesUpAnim = false;
            ManagerBase<StageManagerUI>.Instance.DisplayPromptTimesUp(new Callback(() => { timesUpAnim = true; }));
            while (!timesUpAnim)
            {
                yield return null;
            }

            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.GUILD_BOSS_RETREAT);

            Transform guildCamera = MainCameraSystem.GuildBossCamera.transform;
            guildCamera.DOShakePosition(1.5f, 0.25f, 40, 360, false);
            m_battleGuildBoss.transform.DOMoveX(m_bossStartPos.x, 2.3f).SetEase(Ease.InQuad);

            ManagerBase<StageManagerUI>.Instance.UpdateGuildBossPetDamage(false);
            RewardLightSeeds(reward);

            yield return new WaitForSeconds(2f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
            ManagerBase<StageManagerUI>.Instance.UpdateGuildBossPetDamage(false);
            RewardLightSeeds(reward);

            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.GUILD_BOSS_DEAD);
            loopAudioSource = ManagerBase<AudioManager>.Instance.PlayLoopSFX(AudioDefination.GUILD_BOSS_EXPLODE);

            Transform guildCamera = MainCameraSystem.GuildBossCamera.transform;
            guildCamera.DOShakePosition(5f, 0.25f, 40, 360, false);
            m_deathParticle.Play();
            // The alpha fade over 3 seconds runs alongside the 5-second sink; ResetBossFight sets
            // Alpha back to 1.
            DOTween.To(() => m_battleGuildBoss.Alpha, x => m_battleGuildBoss.Alpha = x, 0, 3f);
            m_battleGuildBoss.transform.DOMoveY(m_bossStartPos.y - 12f, 5f).SetEase(Ease.InQuart);
            isDead = true;
        }
        
        if (isDead)
        {
            yield return new WaitForSeconds(5f);
            m_deathParticle.Stop();
            ManagerBase<AudioManager>.Instance.ReturnAudioObject(loopAudioSource);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }

        // If the animations finish first, the pop-up still waits for the damage send to call back.
        while (!damageSend)
        {
            yield return null;
        }

        // Cleared so the next fight's SpawnTurtie assigns the player's turtle anew.
        m_myTurtie = null;
        ManagerBase<StageManagerUI>.Instance.DisplayGuildBossDamagePopUp(StageManagerUI.POP_STYLE.Stack ,isDead);
    }

    /// <summary>
    /// Adds the reward to the guild's light seeds and sends particles from a random boss hit point
    /// to the light seed panel.
    /// </summary>
    private void RewardLightSeeds(int reward)
    {
        ManagerBase<StageManagerUI>.Instance.m_guildBossHpUI.SetLightSeedPanelActive();
        ManagerBase<GuildManager>.Instance.AddLightSeed(reward, false);
        ManagerBase<GuildManager>.Instance.SpawnLightSeedParticle(reward, 10, m_battleGuildBoss.BossRandomHitPos, ManagerBase<StageManagerUI>.Instance.m_guildBossHpUI.m_lightSeedPanelUI.transform);
    }

    /// <summary>
    /// Random.Range(75, 91) gives 75 to 90 normal rolls and Random.Range(0, 3) gives 0 to 2 rare
    /// rolls, because the int overload excludes its maximum. Each roll adds one unit to
    /// GuildManager and merges by id into the list, so 80 rolls over 5 ids give at most 5 entries
    /// whose amounts sum to 80.
    /// </summary>
    public List<MaterialRewardObj> GetGuildBossRewards()
    {
        List<MaterialRewardObj> returnList = new List<MaterialRewardObj>();

        // Normal materials.
        List<MaterialData> normalMatList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Normal);
        int normalTotal = UnityEngine.Random.Range(75, 91);
        for (int i = 0; i < normalTotal; i++)
        {
            int rand = UnityEngine.Random.Range(0, normalMatList.Count);
            MaterialData normalMat = normalMatList[rand];

            ManagerBase<GuildManager>.Instance.AddMaterial(normalMat.m_id, 1);

            if (returnList.ContainsId(normalMat.m_id))
            {
                returnList.AddAmount(normalMat.m_id, 1);
            }
            else
            {
                MaterialRewardObj mr = new MaterialRewardObj();
                mr.m_id = normalMat.m_id;
                mr.m_amount = 1;
                returnList.Add(mr);
            }
        }

        // Rare materials.
        List<MaterialData> rareMatList = MaterialDataSettings.Instance.GetMaterialByRarity(MaterialData.RARITY.Rare);
        int rareTotal = UnityEngine.Random.Range(0, 3);
        for (int i = 0; i < rareTotal; i++)
        {
            int rand = UnityEngine.Random.Range(0, rareMatList.Count);
            MaterialData rareMat = rareMatList[rand];

            ManagerBase<GuildManager>.Instance.AddMaterial(rareMat.m_id, 1);

            if (returnList.ContainsId(rareMat.m_id))
            {
                returnList.AddAmount(rareMat.m_id, 1);
            }
            else
            {
                MaterialRewardObj mr = new MaterialRewardObj();
                mr.m_id = rareMat.m_id;
                mr.m_amount = 1;
                returnList.Add(mr);
            }
        }

        return returnList;
    }

    /// <summary>
    /// 100 light seeds plus 15 per battle count, capped at 250: 4 battles give 160, 10 give exactly
    /// 250, and 12 would give 280 but are capped to 250.
    /// </summary>
    private int CalculateParticipationReward()
    {
        int battleCount = ManagerBase<GuildManager>.Instance.MyMember.m_battleCount;
        int maxLightSeedReward = 250;
        int minLightSeedReward = 100;

        minLightSeedReward += (battleCount * 15);
        if (minLightSeedReward > maxLightSeedReward) 
        {
            minLightSeedReward = maxLightSeedReward;
        }

        return minLightSeedReward;
    }

    /// <summary>
    /// The timer and polling advance only while IsGuildFuncResumable is true; otherwise the time
    /// left stays where it is.
    /// </summary>
    private void Update()
    {
        if (m_start == false)
        {
            return;
        }

        if (ManagerBase<TutorialManager>.Instance.IsGuildFuncResumable)
        {
            m_bossTime -= Time.deltaTime;
            UpdateMemberInCombatTime();
        }

        // Checked every frame outside the resumable gate. ReturnEndGameResult clears m_start, so
        // this end fires once.
        if (m_bossTime < 0f)
        {
            ReturnEndGameResult();
        }

        // The editor uses the mouse. Devices use the last entry in the touches array, and only its
        // Began phase, so a held finger fires one ray.
        if (Application.isEditor)
        {
            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                CheckTap(Input.mousePosition);
            }
        }
        else
        {
            if (UnityEngine.Input.touchCount > 0)
            {
                Touch touch = UnityEngine.Input.touches[UnityEngine.Input.touchCount - 1];
                if (touch.phase == TouchPhase.Began)
                {
                    CheckTap(touch.position);
                }
            }
        }
    }
}

/// <summary>
/// Helpers that treat a reward list like a map keyed by material id.
/// </summary>
public static class GuildBossManagerExtension
{
    public static bool ContainsId(this List<MaterialRewardObj> list, int id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_id == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds to the first entry with the id and does nothing if there is none, so callers test
    /// ContainsId first.
    /// </summary>
    public static void AddAmount(this List<MaterialRewardObj> list, int id, int addedAmount)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_id == id)
            {
                list[i].m_amount += addedAmount;
                break;
            }
        }
    }
}
