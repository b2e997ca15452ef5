/*
 * Shows one skill in a creature row's icon strip: its sprite, a level label that adds the evolve
 * level for evolved slots, a locked overlay and a particle burst on unlock. Init binds the slot
 * and skill, and ReinitLevel recomputes the label after the slot's evolve state changes.
 */
using UnityEngine;

public class AutoCreatureSkillIconUI : MonoBehaviour
{
    public ParticleSystem m_particle;
    public tk2dSprite m_iconSprite;
    public GameObject m_deactivateSprite;
    public tk2dTextMesh m_lvlTxt;

    public Color m_lockColor;

    public CreatureSkill m_creatureSkill;
    private AutoCreatureSlot m_slot;

    public void Init(AutoCreatureSlot slot, CreatureSkill skill)
    {
        m_slot = slot;
        m_creatureSkill = skill;

        m_iconSprite.SetSprite(m_creatureSkill.m_activeSprite.m_collection, m_creatureSkill.m_activeSprite.SpriteName);
        int temp = 0;
        if (m_slot.m_isEvolve == true)
        {
            // For example, a requirement of 10 with an evolve level of 50 shows Lv. 60 on an
            // evolved slot.
            temp = m_creatureSkill.m_levelRequirement + CreatureSettings.Instance.m_autoCreatureEvolveLevel;
        }
        else
        {
            temp = m_creatureSkill.m_levelRequirement;
        }

        m_lvlTxt.text = "Lv.\n" + temp.ToString();
    }

    /// <summary>
    /// Needs Init to have run first, since it reads the stored slot and skill.
    /// </summary>
    public void ReinitLevel()
    {
        int temp = 0;
        if (m_slot.m_isEvolve == true)
        {
            temp = m_creatureSkill.m_levelRequirement + CreatureSettings.Instance.m_autoCreatureEvolveLevel;
        }
        else
        {
            temp = m_creatureSkill.m_levelRequirement;
        }

        m_lvlTxt.text = "Lv.\n" + temp.ToString();
    }

    public void SetLockState(bool isLock)
    {
        //True lock it, vice versa
        if (isLock == true)
        {
            m_lvlTxt.gameObject.SetActive(true);
            m_deactivateSprite.SetActive(true);
            m_iconSprite.gameObject.SetActive(false);
        }
        else
        {
            // Every unlock call emits particles, including the calls made while the icon list is
            // first built.
            m_particle.Emit(5);
            m_lvlTxt.gameObject.SetActive(false);
            m_deactivateSprite.SetActive(false);
            m_iconSprite.gameObject.SetActive(true);
        }
    }

    public void Reveal(bool flag)
    {
        // Shows or hides the whole icon, independent of its lock state.
        gameObject.SetActive(flag);
    }
}
