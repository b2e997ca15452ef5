/*
 * Shows one player creature entry with its icon, its name colored by creature type and its
 * formatted final damage, and can play an upgrade particle burst. Init stores the slot, and
 * UpdateInfo, the icon methods and SetLockState all read it afterwards. The icon uses the evolved
 * sprite when the creature manager reports PurchasedKeepersOfTheLight. Clicking the icon opens the
 * detail popup stacked on the current one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class PlayerCreatureItemUI : MonoBehaviour
{
    public tk2dSprite m_creatureIcon;
    public PlayerCreatureUI m_playerCreatureUI;
    public Color[] m_fairyNameColors;
    public tk2dSpriteData m_bgEnableSpriteData;
    public tk2dSpriteData m_bgDisableSpriteData;
    public tk2dBaseSprite m_nameFrameSprite;
    public tk2dBaseSprite m_barFrameSprite;
    public tk2dSlicedSprite m_backgroundSprite;
    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_dmgTxt;

    public PlayerCreatureSlot m_slot;
    public ParticleSystem m_upgradeParticle;

    public void Init(PlayerCreatureSlot slot)
    {
        // Types other than the three cases keep white. The color array needs at least three
        // entries.
        Color nameColor = Color.white;
        switch (slot.BaseSettings.m_type)
        {
            case CREATURE_TYPE.TypeA:
                nameColor = m_fairyNameColors[0];
                break;
            case CREATURE_TYPE.TypeB:
                nameColor = m_fairyNameColors[1];
                break;
            case CREATURE_TYPE.TypeC:
                nameColor = m_fairyNameColors[2];
                break;
        }

        m_slot = slot;
        if (!ManagerBase<CreatureManager>.Instance.PurchasedKeepersOfTheLight)
        {
            m_creatureIcon.SetSprite(m_slot.BaseSettings.m_iconSprite.SpriteName);
        }
        else
        {
            m_creatureIcon.SetSprite(m_slot.BaseSettings.m_evolvedIconSprite.SpriteName);
        }
        m_nameTxt.text = m_slot.BaseSettings.Name;
        m_nameTxt.color = nameColor;
        UpdateInfo();

        // Each item gets its own random particle seed, so items do not emit identical bursts. The
        // signed range wraps into the full uint range when cast.
        m_upgradeParticle.randomSeed = (uint)UnityEngine.Random.Range(int.MinValue, int.MaxValue);
    }

    public void UpdateInfo()
    {
        m_dmgTxt.text = CalculationSystem.ValueToString(m_slot.m_finalDamage);
    }

    public void OnClickIcon()
    {
        StageManagerUI.Instance.DisplayPlayerFairyDetail(this, StageManagerUI.POP_STYLE.Stack);
    }

    public void PlayUpgradeParticle()
    {
        // Emits two particles on each call, whether or not the system is playing.
        m_upgradeParticle.Emit(2);
    }

    public void ShowEvolvedCreatureIcon()
    {
        m_creatureIcon.SetSprite(m_slot.BaseSettings.m_evolvedIconSprite.SpriteName);
    }

    public void SetLockState(bool isLocked)
    {
        // A locked entry is only hidden, and its visuals are left as they were.
        if (isLocked)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        // Unlocking restores the enabled background and takes the frame colors from the parent
        // creature UI.
        m_backgroundSprite.SetSprite(m_bgEnableSpriteData.SpriteName);
        m_nameFrameSprite.color = m_playerCreatureUI.m_nameFrameEnableColor;
        m_barFrameSprite.color = m_playerCreatureUI.m_nameFrameEnableColor;
        if (!ManagerBase<CreatureManager>.Instance.PurchasedKeepersOfTheLight)
        {
            m_creatureIcon.SetSprite(m_slot.BaseSettings.m_iconSprite.SpriteName);
        }
        else
        {
            m_creatureIcon.SetSprite(m_slot.BaseSettings.m_evolvedIconSprite.SpriteName);
        }
    }
}
