/*
 * Shows a pop-up with the stats, description, icon and skill nodes of one auto creature slot. Init
 * must run first, because it clones one skill node per node point and PopulateInfo indexes that
 * list; the last clone becomes the evolve node. SetData stores the slot, and Open and Focus then
 * copy it into the text meshes, the progress radial and the node lock states. Each node is given
 * this pop-up in its Init call, and OpenStatPopUp shows a stat bonus that hides itself again after
 * three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoCreatureDetailUI : PopUpBase
{
    public tk2dSprite m_spriteIcon;
    public tk2dSprite m_frameSprite;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_levelTxt;
    public IconText m_dpsTxt;
    public tk2dTextMesh m_descriptionTxt;
    public tk2dTextMesh m_critRateTxt;
    public tk2dTextMesh m_critDmgTxt;
    public tk2dTextMesh m_dodgeTxt;
    public tk2dTextMesh m_chargeDmgTxt;
    public float m_yGap;
    public Transform m_darkOverlayOriPoint;

    /// <summary>
    /// Set by SetData. PopulateInfo reads it, so SetData must run before Open or Focus.
    /// </summary>
    private AutoCreatureSlot m_viewSlot;
    public tk2dRadialSprite m_completeRadialSprite;

    #region Auto Creature Skill Nodes

    [Header("Skill Nodes")]
    private List<AutoCreatureSkillItemUI> m_autoCreatureSkillItemUIList = new List<AutoCreatureSkillItemUI>();
    /// <summary>
    /// Top of the radial fill range. PopulateInfo splits it into equal steps of one seventh each.
    /// </summary>
    public float m_maxRadialValue = .9f;
    public Transform[] m_autoCreatureSkillNodePoints;
    public GameObject m_autoCreatureSkillItemPrefab;
    public Transform m_container;
    public GameObject m_evolveBar;

    #endregion Auto Creature Skill Nodes

    [Header("Stat Pop Up")]
    public GameObject m_statPopUp;

    public tk2dSprite m_statIcon;
    public tk2dTextMesh m_statName;
    public tk2dTextMesh m_statValue;

    public override void Init()
    {
        // The template stays inactive so that only its clones are visible.
        m_autoCreatureSkillItemPrefab.SetActive(false);
        PopulateDetailItemUI();
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    public void SetData(AutoCreatureSlot slot)
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        m_viewSlot = slot;
    }

    public void PopulateInfo()
    {
        m_nameTxt.text = m_viewSlot.BaseSettings.Name;
        m_levelTxt.text = "Lv. " + m_viewSlot.m_level;
        m_dpsTxt.SetText(
            string.Format(
                Language.Get("ui_textformat_fps", "Stats"),
                CalculationSystem.ValueToString(m_viewSlot.m_finalDPS)), tApplyUnit: true);
        m_critRateTxt.text = m_viewSlot.m_finalCriticalChance + "%";
        m_critDmgTxt.text = "x" + m_viewSlot.FinalCriticalDamageMultiplier;
        m_dodgeTxt.text = m_viewSlot.m_finalDodgeChance + "%";
        m_chargeDmgTxt.text = "x" + m_viewSlot.m_finalChargeDamage.ToString();

        m_descriptionTxt.text = m_viewSlot.BaseSettings.Description;
        m_spriteIcon.SetSprite(m_viewSlot.BaseSettings.m_creatureSprite.SpriteName);
        m_frameSprite.SetSprite(CreatureSettings.Instance.GetSpriteNameAutoCreatureIcon(m_viewSlot.BaseSettings.m_type, m_viewSlot.m_isEvolve));

        //Update Skill Node
        for (int i = 0; i < m_autoCreatureSkillItemUIList.Count - 1; i++)
        {
            // The loop stops before the last node, which is the evolve node, so m_skills needs at
            // least Count - 1 entries. Nodes below m_skillLevel show as learned: with m_skillLevel
            // 2, nodes 0 and 1 unlock and the rest stay locked.
            m_autoCreatureSkillItemUIList[i].Init(m_viewSlot, m_viewSlot.BaseSettings.m_skills[i], this);
            if (i < m_viewSlot.m_skillLevel)
            {
                m_autoCreatureSkillItemUIList[i].DisplayLocked(false);
            }
            else
            {
                m_autoCreatureSkillItemUIList[i].DisplayLocked(true);
            }
        }

        int lastAutoCreatureSkillItemUIIndex = m_autoCreatureSkillItemUIList.Count - 1;
        float radialValue = m_maxRadialValue / 7f;
        // The fill grows by one step for each learned skill after the first. With m_maxRadialValue
        // 0.9, one step is about 0.129, so m_skillLevel 3 gives about 0.257 and m_skillLevel 1
        // gives 0.
        m_completeRadialSprite.VisibleAmount = radialValue * (m_viewSlot.m_skillLevel - 1);

        // The evolve node unlocks and the evolve bar hides only once the slot has evolved.
        if (m_viewSlot.m_isEvolve)
        {
            m_autoCreatureSkillItemUIList[lastAutoCreatureSkillItemUIIndex].DisplayLocked(false);
            m_evolveBar.SetActive(false);
        }
        else
        {
            m_autoCreatureSkillItemUIList[lastAutoCreatureSkillItemUIIndex].DisplayLocked(true);
            m_evolveBar.SetActive(true);
        }

        // Every refresh hides any stat pop-up left over from an earlier view.
        m_statPopUp.SetActive(false);
    }

    private void PopulateDetailItemUI()
    {
        // Clones copy the template's active state, so the template is switched on while cloning
        // and switched off again afterwards.
        m_autoCreatureSkillItemPrefab.SetActive(true);
        for (int i = 0; i < m_autoCreatureSkillNodePoints.Length; i++)
        {
            GameObject autoCreatureSkillItemUIGO = Instantiate(m_autoCreatureSkillItemPrefab.gameObject);
            autoCreatureSkillItemUIGO.transform.parent = m_container;
            // Each clone is parented to the container and then placed at its node point's world
            // position.
            autoCreatureSkillItemUIGO.transform.position = m_autoCreatureSkillNodePoints[i].position;

            AutoCreatureSkillItemUI autoCreatureSkillItemUI = autoCreatureSkillItemUIGO.GetComponent<AutoCreatureSkillItemUI>();
            m_autoCreatureSkillItemUIList.Add(autoCreatureSkillItemUI);
        }

        int lastAutoCreatureSkillItemUIIndex = m_autoCreatureSkillItemUIList.Count - 1;
        // Marks the last clone as the evolve node. This needs at least one node point, or the
        // index here would be -1.
        m_autoCreatureSkillItemUIList[lastAutoCreatureSkillItemUIIndex].InitAsEvolveNode();
        m_autoCreatureSkillItemPrefab.SetActive(false);
    }

    public void OpenStatPopUp(CreatureSkill skillData, Vector3 position)
    {
        m_statPopUp.SetActive(true);
        // Only x and y follow the given position, so the pop-up keeps its own depth.
        m_statPopUp.transform.SetPositionXY(position.x, position.y);
        m_statIcon.SetSprite(Stat.GetIconType(skillData.m_statBonus.type));
        m_statName.text = Stat.GetShortDescriptionFormat(skillData.m_statBonus.type);
        m_statValue.text = skillData.m_statBonus.GetAmountString();

        // Stopping every coroutine on this component cancels a pending close. A second tap
        // therefore keeps the pop-up open for a full three seconds from that tap.
        StopAllCoroutines();
        StartCoroutine(ClosePopUp());
    }

    private IEnumerator ClosePopUp()
    {
        yield return new WaitForSeconds(3);
        m_statPopUp.SetActive(false);
    }

    public void CloseUI()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
