/*
 * Draws guild members as turtles on the guild tree, along with the boss backdrop and the
 * light-seed pool glow. Init clones one hidden turtle per position marker and subscribes the
 * pool-glow update. SetGuildMembers must run before DisplayTurtles, which fills turtles in member
 * order, moves the highlight to the player's own turtle and decides whether the boss backdrop
 * shows. SpawnGuildBossRoutine fades the backdrop in during a camera shake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GuildTreePage : MonoBehaviour {
    public Transform[] m_turtlePosList;
    public GuildMainUI m_mainUI;
    public Transform m_container;
    public GameObject m_turtleObjSample;
    public GameObject m_treeHLObj;
    private List<GuildTurtleObj> m_turtleObjList = new List<GuildTurtleObj>();

    [Header("Tree Group")]
    public Transform m_treePoolButton;
    public GameObject m_guildPoolGlow;
    public ParticleSystem m_lightSeedPoolParticle;
    public Transform m_lightSeedTxtPivot;
    public Spine.Unity.SkeletonAnimation m_backdropBossSpine;

    private Coroutine m_revealTimerRoutine;
    private List<GuildMember> m_memberList;
    private bool m_isOwnGuild;

    public void Init() {
        gameObject.SetActive(true);
        m_guildPoolGlow.SetActive(false);
        PopulateTurtleObjs();
        // 0.65 is the backdrop's resting alpha, used again by SetBossBackDrop and the spawn fade.
        m_backdropBossSpine.Skeleton.A = 0.65f;
        // Init is meant to run once; a second call would clone another set of turtles and
        // subscribe the handler again.
        ManagerBase<GuildManager>.Instance.m_onUpdateMemberInfoUI += OnUpdateMemberInfo;
    }

    private void PopulateTurtleObjs() {
        m_turtleObjSample.SetActive(true);
        for (int i = 0; i < m_turtlePosList.Length; i++) {
            GameObject turtleObj = GameObject.Instantiate<GameObject>(m_turtleObjSample);
            turtleObj.transform.parent = m_container;
            turtleObj.transform.position = m_turtlePosList[i].position;
            GuildTurtleObj turtleController = turtleObj.GetComponent<GuildTurtleObj>();
            turtleController.SetActive(false);
            m_turtleObjList.Add(turtleController);
        }
        m_turtleObjSample.SetActive(false);
    }

    public void SetGuildMembers(List<GuildMember> members, bool ownGuild = true) {
        m_memberList = members;
        m_isOwnGuild = ownGuild;
    }

    public void DisplayTurtles() {
        // Nothing is shown until SetGuildMembers has supplied a list.
        if (m_memberList == null) {
            return;
        }

        for (int i = 0; i < m_turtleObjList.Count; i++) {
            // Turtles past the member count are left in whatever state they were in. For example,
            // with 10 positions and 6 members, turtles 6 to 9 are untouched here; HideTurtles
            // hides all of them.
            if (i < m_memberList.Count) {
                // The casts to object force a reference comparison, so only the exact MyMember
                // instance in the list counts as the player's own entry.
                if (ManagerBase<GuildManager>.Instance.IsInGuild && (object)ManagerBase<GuildManager>.Instance.MyMember == (object)m_memberList[i]) {
                    // If the player is not in the list, the highlight keeps its last position.
                    m_treeHLObj.transform.SetLocalPositionXY(m_turtleObjList[i].transform.localPosition.x, m_turtleObjList[i].transform.localPosition.y);
                }
                m_turtleObjList[i].Init(m_memberList[i]);
            }
        }

        m_treeHLObj.SetActive(m_isOwnGuild);
        if (m_isOwnGuild) {
            // The backdrop shows only for the player's own guild when the boss fight is unlocked,
            // the boss is loaded, the guild tutorial is resumable and the boss is alive; every
            // other path hides it.
            if (ManagerBase<GuildManager>.Instance.IsUnlockBossFight && ManagerBase<GuildManager>.Instance.IsGuildBossLoaded) {
                if (ManagerBase<TutorialManager>.Instance.IsGuildFuncResumable) {
                    SetBossBackDrop(ManagerBase<GuildManager>.Instance.IsGuildBossAlive);
                } else {
                    SetBossBackDrop(false);
                }
            } else {
                SetBossBackDrop(false);
            }
        } else {
            SetBossBackDrop(false);
        }
    }

    public void HideTurtles() {
        for (int i = 0; i < m_turtleObjList.Count; i++) {
            m_turtleObjList[i].SetActive(false);
        }
        SetBossBackDrop(false);
    }

    public void SetBossBackDrop(bool active) {
        m_backdropBossSpine.gameObject.SetActive(active);
        if (active) {
            m_backdropBossSpine.Skeleton.A = 0.65f;
            m_backdropBossSpine.AnimationState.SetAnimation(0, "idle", true);
        }
    }

    private void OnUpdateMemberInfo() {
        GuildMember memberInfo = ManagerBase<GuildManager>.Instance.MyMember;
        m_guildPoolGlow.SetActive(memberInfo.IsLightSeedPoolFull);
    }

    public void OnClickTurtie(GuildMember guildmember) {
        if (!ManagerBase<GuildManager>.Instance.IsInGuild) {
            return;
        }
        ManagerBase<StageManagerUI>.Instance.DisplayGuildMemberDetailPopUp(guildmember, StageManagerUI.POP_STYLE.Stack);
    }

    public void PlayParticle(int lightSeedAmount) {
        Vector3 spawnPos = m_treePoolButton.transform.position;
        spawnPos.z -= 5;
        ManagerBase<GuildManager>.Instance.SpawnLightSeedParticle(lightSeedAmount, 10, spawnPos, m_lightSeedTxtPivot);
    }

    public void OnClickTreePoolButton() {
        if (!ManagerBase<GuildManager>.Instance.IsInGuild) {
            return;
        }
        ManagerBase<StageManagerUI>.Instance.DisplayGuildLightSeedPoolPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public IEnumerator SpawnGuildBossRoutine() {
        SetBossBackDrop(true);

        // The backdrop starts fully transparent so the loop below can fade it in.
        m_backdropBossSpine.Skeleton.A = 0.0f;
        var guildCamera = MainCameraSystem.MainCamera.transform;
        guildCamera.DOShakePosition(1.5f, 0.25f, 40, 360, false);
        while (true) {
            // Alpha rises by 1.0 per 1.5 seconds, so it reaches 0.65 after about 0.975 seconds,
            // inside the 1.5-second shake. It is then clamped to 0.65 and the loop ends.
            m_backdropBossSpine.Skeleton.A += (Time.deltaTime / 1.5f);
            if (m_backdropBossSpine.Skeleton.A > 0.65f) {
                m_backdropBossSpine.Skeleton.A = 0.65f;
                break;
            }
            yield return null;
        }
    }
}
