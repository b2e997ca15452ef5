/*
 * Popup offering one aura choice per creature type, each slot pairing a stat from the next player
 * skill level with a randomly selected skill. Open fills the slots and runs AnimatePresentSkill. A
 * click upgrades the skill, starts AnimateLearnSkill and flies a particle from the slot to the
 * matching fairy. The particle's callback clears m_isAnimating, which lets AnimateLearnSkill go on
 * to CheckNextState; that either presents the next choice or closes the popup. m_isAnimating is
 * the flag shared by these coroutines and the tutorial routine.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class AuraDetailUI : PopUpBase
{
    public AuraItemUI[] m_auraItemList;
    public ExplosionParticleEffect[] m_auraParticleEffects;

    public GameObject m_titleGroup;
    public tk2dBaseSprite m_overlay;
    public GameObject m_closeBtn;

    private PlayerFairy m_fairyObject;
    private bool m_isAnimating = false;

    public override void Init()
    {
        for (int i = 0; i < m_auraItemList.Length; i++)
        {
            m_auraItemList[i].Init();
        }
        // Starts hidden; Open activates it.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        PopulateInfo();
        StartCoroutine(AnimatePresentSkill());
    }

    /// <summary>
    /// Refreshes the slot contents without replaying the entrance animation.
    /// </summary>
    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }

    private void PopulateInfo()
    {
        var randomSkill = ManagerBase<CreatureManager>.Instance.m_randomSkillSelection;
        // The +1 fetches data for the level being learned: with m_playerSkillLevel at 2, level 3's
        // data is used.
        var skillData = CreatureSettings.Instance.GetPlayerSkillData((int)ManagerBase<CreatureManager>.Instance.m_playerSkillLevel + 1);
        for (int i = 0; i < m_auraItemList.Length; i ++)
        {
            // Slot i maps to creature type i + 1, so slot 0 is type 1.
            CREATURE_TYPE type = (CREATURE_TYPE)(i + 1);
            // A selection of -1 shows the slot as maxed and skips both stat rows.
            if (randomSkill[i] == -1)
            {
                m_auraItemList[i].SetAsMax(true);
            }
            else
            {
                m_auraItemList[i].SetAsMax(false);
                m_auraItemList[i].SetStat1(skillData, type);
                m_auraItemList[i].SetStat2(randomSkill[i], skillData.m_tierLevel);
            }
        }
    }

    private void SetContentsActive(bool flag)
    {
        for (int i = 0; i < m_auraItemList.Length; i++)
        {
            m_auraItemList[i].gameObject.SetActive(flag);
        }
    }
    #region Button Functional
    public void OnClickAuraRed()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1, 0);
        int selectedLevel = (int)ManagerBase<CreatureManager>.Instance.m_playerSkillLevel + 1;
        // Index 0 ties together the slot, random selection, fairy and particle effect, as 1 and 2
        // do in the other handlers.
        ManagerBase<CreatureManager>.Instance.UpgradePlayerCreatureSkill(selectedLevel, ManagerBase<CreatureManager>.Instance.m_randomSkillSelection[0], CREATURE_TYPE.TypeA);
        // Started before the particle plays. The coroutine sets m_isAnimating true before its
        // first yield, so EndOfParticleAnimation's reset is what releases it.
        StartCoroutine(AnimateLearnSkill());
        // Must be assigned before Play, because the end callback uses this fairy.
        m_fairyObject = ManagerBase<PlayerManager>.Instance.m_playerFairyList[0];
        m_auraParticleEffects[0].Play(m_auraItemList[0].transform.position, m_fairyObject.transform, EndOfParticleAnimation);
    }

    public void OnClickAuraGreen()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1, 0);
        int selectedLevel = (int)ManagerBase<CreatureManager>.Instance.m_playerSkillLevel + 1;
        ManagerBase<CreatureManager>.Instance.UpgradePlayerCreatureSkill(selectedLevel, ManagerBase<CreatureManager>.Instance.m_randomSkillSelection[1], CREATURE_TYPE.TypeB);
        StartCoroutine(AnimateLearnSkill());
        m_fairyObject = ManagerBase<PlayerManager>.Instance.m_playerFairyList[1];
        m_auraParticleEffects[1].Play(m_auraItemList[1].transform.position, m_fairyObject.transform, EndOfParticleAnimation);
    }

    public void OnClickAuraBlue()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1, 0);
        int selectedLevel = (int)ManagerBase<CreatureManager>.Instance.m_playerSkillLevel + 1;
        ManagerBase<CreatureManager>.Instance.UpgradePlayerCreatureSkill(selectedLevel, ManagerBase<CreatureManager>.Instance.m_randomSkillSelection[2], CREATURE_TYPE.TypeC);
        StartCoroutine(AnimateLearnSkill());
        m_fairyObject = ManagerBase<PlayerManager>.Instance.m_playerFairyList[2];
        m_auraParticleEffects[2].Play(m_auraItemList[2].transform.position, m_fairyObject.transform, EndOfParticleAnimation);
    }

    private void EndOfParticleAnimation()
    {
        m_fairyObject.PlayLearnAuraParticle();
        m_isAnimating = false;
    }

    private void CheckNextState()
    {     
        // More auras available restarts the presentation; otherwise the popup closes.
        int count = ManagerBase<CreatureManager>.Instance.GetAuraAvailableCount();
        if (count > 0)
        {
            PopulateInfo();
            StartCoroutine(AnimatePresentSkill());
        }
        else
        {
            OnClickClose();
        }
    }
    private void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
    #endregion

    private IEnumerator AnimatePresentSkill()
    {
        m_isAnimating = true;
        m_closeBtn.SetActive(true);
        // Overlay starts transparent and fades to half alpha over 0.5 s.
        m_overlay.SetAlpha(0);
        m_titleGroup.SetActive(true);
        SetContentsActive(true);
        for (int i = 0; i < m_auraItemList.Length; i++)
        {
            // Items start at zero scale so that AnimateDisplay can grow them in.
            m_auraItemList[i].transform.SetLocalScale(0f, 0f);
        }
        DOTween.ToAlpha(() => m_overlay.color, x => m_overlay.color = x, 0.5f, 0.5f);
        for (int i = 0; i < m_auraItemList.Length; i++)
        {
            m_auraItemList[i].AnimateDisplay();
            // Staggers the slots by 0.2 s each, so with three slots the flag clears about 0.6 s
            // after start.
            yield return new WaitForSeconds(0.2f);
        }
        m_isAnimating = false;
    }

    private IEnumerator AnimateLearnSkill()
    {
        m_isAnimating = true;
        m_closeBtn.SetActive(false);
        bool tweenComplete = false;
        m_titleGroup.SetActive(false);
        SetContentsActive(false);
        DOTween.ToAlpha(() => m_overlay.color, x => m_overlay.color = x, 0f, 0.5f).OnComplete(() => { tweenComplete = true; });
        // Waits first for the overlay fade-out, then for the particle callback to clear
        // m_isAnimating, in whichever order they finish.
        while (!tweenComplete)
        {
            yield return null;
        }
        while (m_isAnimating)
        {
            yield return null;
        }
        CheckNextState();
    }

    #region Tutorial
    /// <summary>
    /// Tutorial step: waits for the entrance animation, moves each slot to a highlight position
    /// with a finger pointer 1.2 units below it, then waits until a pick hides the title group
    /// before restoring positions and deactivating the pointers.
    /// </summary>
    public IEnumerator ClickLearnAura()
    {
        var oldPos = new Vector3[m_auraItemList.Length];
        var tempPointerList = new System.Collections.Generic.List<TutorialPointer>();
        while (m_isAnimating)
        {
            yield return null;
        }
        for (int i = 0; i < m_auraItemList.Length; i++)
        {
            oldPos[i] = m_auraItemList[i].transform.position;
            m_auraItemList[i].transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos[i]);
            TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
            tempPointerList.Add(pointer);
            pointer.Point(m_auraItemList[i].transform.position + Vector3.down * 1.2f, false, TutorialPointer.SPRITE_TYPE.Finger, false);
        }
        while (m_titleGroup.gameObject.activeSelf)
        {
            yield return null;
        }
        for (int i = 0; i < oldPos.Length; i++)
        {
            m_auraItemList[i].transform.position = oldPos[i];
        }
        for (int i = 0; i < tempPointerList.Count; i++)
        {
            tempPointerList[i].Deactivate();
        }
    }
    #endregion
}
