/*
 * Shows a ring-shaped stage indicator: a row of StageNodeUI nodes for stages around the player's
 * current level, plus separator marks that divide a circle by the max progress count. Init clones
 * the separators and nodes from their samples, subscribes to artifact upgrades, then fills the
 * content. ProgressForward tweens every node one location back. After m_nodeAnimTime, Arrange
 * rotates the list so the first node becomes the last, and UpdateContent relabels them all. A
 * node's list index therefore sets its role: 0 is the previous stage, 1 the current one, 2 the
 * next, and 3 is invisible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class StageIndicatorUI : MonoBehaviour
{
    /// <summary>
    /// These four sprite datas are read by StageNodeUI.SetToCurrNode and SetToOuterNode through
    /// each node's m_stageIndicator.
    /// </summary>
    public tk2dSpriteData m_nodeCircle;
    public tk2dSpriteData m_nodeCirclePass;
    public tk2dSpriteData m_horn;
    public tk2dSpriteData m_hornPass;
    public GameObject m_stageNodeSeparatorSample;
    public GameObject m_separatorContainer;

    //Stage UIs
    public GameObject m_stageNodeUISample;
    public Transform m_container;
    /// <summary>
    /// At rest, node i sits at m_nodeLocation[i + 1]. Index 0 is the slot a node moves into when it
    /// leaves during ProgressForward.
    /// </summary>
    public Transform[] m_nodeLocation; //Num of stage shown will rely on the amount of node spawned here
    private Vector3[] m_circleDecoPosList;

    [Header("Node settings")]
    public float m_outerNodeAlpha = 0.5f;
    public float m_nodeAnimTime = 0.5f;

    /// <summary>
    /// List order is the role order used by UpdateContent and ProgressForward. Arrange rotates it.
    /// </summary>
    private List<StageNodeUI> m_stageNodeUIList = new List<StageNodeUI>();
    private List<GameObject> m_stageNodeSeparatorList = new List<GameObject>();

    public void Init()
    {
        // Exactly ten separators are made. ArrangeSeparator shows the first GetMaxProgress of
        // them, so a max progress above ten gets no extra marks.
        for (int i = 0; i < 10; i++)
        {
            GameObject stageSeparatorObj = Instantiate(m_stageNodeSeparatorSample);
            stageSeparatorObj.transform.parent = m_separatorContainer.transform;
            stageSeparatorObj.transform.position = m_stageNodeSeparatorSample.transform.position;
            m_stageNodeSeparatorList.Add(stageSeparatorObj);
        }

        // Must precede UpdateContent, which indexes the spawned nodes.
        PopulateStageNodes();
        m_stageNodeUISample.SetActive(false);
        m_stageNodeSeparatorSample.SetActive(false);

        ManagerBase<ArtifactManager>.Instance.m_updateArtifactSlot += UpdateOnArtifactUpgrade;

        UpdateContent();
        ArrangeSeparator();
    }

    public void Hide(bool flag)
    {
        if (flag)
            gameObject.SetActive(false);
        else
            gameObject.SetActive(true);
    }

    //Always in total 4, last one will be hidden
    private void PopulateStageNodes()
    {
        m_stageNodeUISample.SetActive(true);

        // Spawns one node per location after index 0, so the node count is m_nodeLocation.Length −
        // 1. The template is active while it is cloned, so the clones start active.
        for (int i = 1; i < m_nodeLocation.Length; i++) //Only 1-3
        {
            GameObject obj = Instantiate(m_stageNodeUISample);
            obj.transform.parent = m_container;
            obj.transform.position = m_nodeLocation[i].position; //First element won't be used

            StageNodeUI stageUI = obj.GetComponent<StageNodeUI>();
            m_stageNodeUIList.Add(stageUI);
        }

        m_stageNodeUISample.SetActive(false);
    }

    private void UpdateOnArtifactUpgrade(Artifact artifact)
    {
        // Reacts only when the artifact's second bonus stat type is ProgressDistanceReduced;
        // m_bonusStatType needs at least two entries. The current fill and the separator count
        // both depend on max progress, so both are redone.
        if (artifact.m_data.m_bonusStatType[1] == Stat.Type.ProgressDistanceReduced)
        {
            UpdateCurrStageNode();
            ArrangeSeparator();
        }
    }

    public void UpdateCurrStageNode()
    {
        m_stageNodeUIList[1].UpdateSegment();
    }

    public void UpdateContent()
    {
        // Node i is labelled currLevel − 1 + i. At level 9 the nodes read 8, 9, 10 and 11, and
        // only 10 gets the boss horn because it is a multiple of 5.
        int currLevel = CalculationSystem.GetLevelFromProgress((int)ManagerBase<PlayerManager>.Instance.m_progress);

        int[] stageList = new int[m_stageNodeUIList.Count];
        bool[] isBossList = new bool[m_stageNodeUIList.Count];
        for (int i = 0; i < stageList.Length; i++)
        {
            stageList[i] = currLevel - 1 + i;
            if (stageList[i] % 5 == 0)
                isBossList[i] = true;
            else
                isBossList[i] = false;

            m_stageNodeUIList[i].SetContent(stageList[i].ToString(), isBossList[i]);

            // Puts each node back at its resting location after the ProgressForward tweens.
            if (i + 1 < m_nodeLocation.Length)
                m_stageNodeUIList[i].transform.position = m_nodeLocation[i + 1].position;

            if (i == 1)
            {
                m_stageNodeUIList[i].transform.localScale = Vector3.one;
                m_stageNodeUIList[i].ColorAlpha = 1;
                m_stageNodeUIList[i].SetDotColor(1, 0.3f);
                m_stageNodeUIList[i].UpdateSegment();
            }
            else if (i == 3)
            {
                m_stageNodeUIList[i].ColorAlpha = 0;
                m_stageNodeUIList[i].SetDotColor(0, 0);
            }
            else if (i == 2)
            {
                m_stageNodeUIList[i].ColorAlpha = 0.3f;
                m_stageNodeUIList[i].SetDotColor(0.3f, 1);
            }
            else if (i == 0)
            {
                m_stageNodeUIList[i].ColorAlpha = 0.3f;
                m_stageNodeUIList[i].SetDotColor(0, 0);
            }

            if (i == 1)
                m_stageNodeUIList[i].SetToCurrNode();
            else
                m_stageNodeUIList[i].SetToOuterNode();
        }

        // At level 1 the previous node would read 0, so it is made invisible. The current node's
        // dots are also switched off.
        if (currLevel == 1)
        {
            m_stageNodeUIList[0].ColorAlpha = 0;
            m_stageNodeUIList[0].SetDotColor(0, 0);
            m_stageNodeUIList[1].SetDotColor(0, 0);
        }
    }

    public void ProgressForward()
    {
        // Separators are hidden during the move and shown again by Arrange.
        SetActiveSeparator(false);

        for (int i = 0; i < m_stageNodeUIList.Count; i++)
        {
            m_stageNodeUIList[i].gameObject.SetActive(true);
            // Every node is re-enabled and tweened to m_nodeLocation[i], one slot back. Node 0
            // goes to the unused first slot while fading out.
            m_stageNodeUIList[i].transform.DOMove(m_nodeLocation[i].position, m_nodeAnimTime);

            if (i == 0) //Ring disappear
            {
                m_stageNodeUIList[i].ToColorAlpha(0, m_nodeAnimTime);
            }
            else if (i == 1) //Ring outer alpha, dot alpha 0 & 0
            {
                m_stageNodeUIList[i].ToColorAlpha(m_outerNodeAlpha, m_nodeAnimTime);
                m_stageNodeUIList[i].ToColorDotAlpha(m_nodeAnimTime, 0, 0);
            }
            else if (i == 2) //Ring 1, dot 1 & 0.3f
            {
                // The next node grows to full scale and switches to current-node sprites before
                // its fade-in finishes.
                m_stageNodeUIList[i].transform.DOScale(Vector2.one, m_nodeAnimTime);
                m_stageNodeUIList[i].SetToCurrNode();
                m_stageNodeUIList[i].ToColorAlpha(1, m_nodeAnimTime);
                m_stageNodeUIList[i].ToColorDotAlpha(m_nodeAnimTime, 1, 0.3f);
            }
            else if (i == 3) //Ring outer alpha, dot 0.3f & 1
            {
                m_stageNodeUIList[i].ToColorAlpha(m_outerNodeAlpha, m_nodeAnimTime);
                m_stageNodeUIList[i].ToColorDotAlpha(m_nodeAnimTime, 0.3f, 1);
            }
        }

        // The timer matches the tween length, so Arrange runs after the nodes arrive.
        StartCoroutine(TimerRoutine(m_nodeAnimTime));
    }

    private IEnumerator TimerRoutine(float time)
    {
        yield return new WaitForSeconds(time);
        Arrange();
    }

    public void SetActiveSeparator(bool flag)
    {
        m_separatorContainer.SetActive(flag);
    }

    private void Arrange()
    {
        //Just replace the order of them, no need for tweening and else.
        StageNodeUI tempUI = m_stageNodeUIList[0];
        // Rotates the list one step: [A, B, C, D] becomes [B, C, D, A]. The node that moved out
        // becomes the hidden last node, with its fill cleared before UpdateContent repositions and
        // relabels everything.
        for (int i = 0; i < m_stageNodeUIList.Count - 1; i++)
        {
            m_stageNodeUIList[i] = m_stageNodeUIList[i + 1];
        }
        m_stageNodeUIList[m_stageNodeUIList.Count - 1] = tempUI;
        m_stageNodeUIList[m_stageNodeUIList.Count - 1].ResetSegment();

        SetActiveSeparator(true);
        UpdateContent();
    }

    private void ArrangeSeparator()
    {
        // The first progress separators are shown. With a progress of 0 all of them are hidden, so
        // the placement loop below skips each one.
        int progress = ManagerBase<PlayerManager>.Instance.GetMaxProgress;
        for (int i = 0; i < m_stageNodeSeparatorList.Count; i++)
        {
            if (i > progress - 1) //Inactive separator
                m_stageNodeSeparatorList[i].SetActive(false);
            else
                m_stageNodeSeparatorList[i].SetActive(true);
        }

        // The radius is the template's vertical offset from the indicator centre, plus 0.01.
        float distanceFromCenter = m_stageNodeSeparatorSample.transform.position.y - transform.position.y + 0.01f;
        // With a progress of 4, segmentDegree is 90. Separator i sits at 90 + 90·i degrees from +x
        // (i = 0 at the top, i = 1 at the left) and is rotated 90·i about z.
        float segmentDegree = 360 / (float)progress;

        for (int i = 0; i < m_stageNodeSeparatorList.Count; i++)
        {
            if (!m_stageNodeSeparatorList[i].activeSelf)
                continue;

            //Separator is a square, therefore rotate by some offsets
            Vector3 toPos = transform.position;
            float degree = ((segmentDegree * i + 90) * Mathf.Deg2Rad);
            toPos.x += Mathf.Cos(degree) * distanceFromCenter;
            toPos.y += Mathf.Sin(degree) * distanceFromCenter;
            m_stageNodeSeparatorList[i].transform.eulerAngles = new Vector3(0, 0, segmentDegree * i);
            m_stageNodeSeparatorList[i].transform.SetPositionXY(toPos.x, toPos.y);
        }
    }
}
