/*
 * Drives one prestige bonus slot: a panel that starts locked and transparent, fades in, and then
 * goes through unlock or reroll purchases and a two-part peel animation that covers the old bonus
 * and reveals the new one. InitPanel stores the slot index that every cost, frame and bonus query
 * to PrestigeManager uses, and ResetPanel returns the same visuals to the locked state. A purchase
 * in OnClickUnlock or OnClickReroll spends gems and calls RollPanel, whose closing coroutine asks
 * PrestigeManager to assign or fetch the slot's bonus. The panel stays covered until
 * PlayRevealAnimation or PlayOpenRollingAnimationNoBuff finishes the flip. Two flags,
 * _runningAnimation and _rollingBonus, block clicks while these coroutines run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// This class handle the UI in a single panel for prestige bonus
/// </summary>
public class PrestigeBonusPanelUI : MonoBehaviour
{
    /// <summary>
    /// singular Sprite/Text that need to update if panel change
    /// </summary>
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh rarityText;
    public tk2dSlicedSprite panelBgSprite;

    /// <summary>
    /// Bonus button, button will swap if it's on lock mode or rerolling mode
    /// </summary>
    [Header("GameObject")]
    public GameObject rerollButtonObj;
    /// <summary>
    /// The unlock button is active while the slot is locked; UnlockRerollButton and the reveal
    /// coroutine swap it for the reroll button, and InitPanel and ResetPanel swap it back.
    /// </summary>
    public GameObject unlockButtonObj;

    // Animation Names

    [Header("Animation")]
    [SerializeField]
    private string _openPeelAnimation;
    [SerializeField]
    private string _closePeelAnimation;


    // Icon sprite display
    [Header("Icon Stuff")]
    public tk2dSprite iconSprite;
    public tk2dSprite iconFrame;
    public tk2dSlicedSprite tierGlowSprite;
    public tk2dSpriteAnimator peelSpriteAnimator;
    public tk2dSprite glowSprite;
    /// <summary>
    /// Put into iconSprite whenever the panel is initialized or reset, until a revealed bonus
    /// replaces it.
    /// </summary>
    public tk2dSpriteData lockedIconSprite;

    [Header("Reroll Button")]
    public tk2dSlicedSprite rerollButtonSprite;
    public tk2dTextMesh rerollText;
    public tk2dSprite rerollCostIcon;
    public tk2dTextMesh rerollCostText;
    /// <summary>
    /// Reroll background: the unlocked data when the player can afford the reroll, the locked data
    /// otherwise and for the whole of a roll.
    /// </summary>
    public tk2dSpriteData rerollLockedSpriteData;
    public tk2dSpriteData rerollUnlockedSpriteData;

    [Header("Unlock Button")]
    public tk2dSlicedSprite unlockButtonSprite;
    public tk2dTextMesh unlockCostText;
    public tk2dTextMesh unlockText;
    public tk2dSprite unlockCostIcon;

    /// <summary>
    /// Slot index passed to every PrestigeManager cost and bonus call; it is set only in InitPanel,
    /// so until InitPanel runs the other methods use slot 0.
    /// </summary>
    private int _panelIndex; // index position

    // private status
    private bool _runningAnimation;
    /// <summary>
    /// Set by RollPanel and cleared only at the end of either open coroutine, so purchases are
    /// ignored for the whole close-and-reveal sequence.
    /// </summary>
    private bool _rollingBonus; // is rolling bonus right now?

    // constants
    private const float _descTextDefaultYPos = 0.169f;
    private const float _descTextStatDescYPos = 0.02f;

    /// <summary>
    /// Sets up the panel for the given slot as locked and fully transparent, with cost labels
    /// filled in; OpenPanelUI fades it in afterwards. Both ButtonBase components are initialized
    /// here, a step ResetPanel does not repeat.
    /// </summary>
    public void InitPanel(int index)
    {
        _panelIndex = index;

        peelSpriteAnimator.gameObject.SetActive(false);
        rerollButtonObj.SetActive(false);
        unlockButtonObj.SetActive(true);

        rerollButtonObj.GetComponent<ButtonBase>().Init();
        unlockButtonObj.GetComponent<ButtonBase>().Init();

        unlockButtonSprite.SetAlpha(0f);
        unlockCostText.SetAlpha(0f);
        unlockText.SetAlpha(0f);
        unlockCostIcon.SetAlpha(0f);

        tierGlowSprite.gameObject.SetActive(false);

        iconSprite.SetSprite(lockedIconSprite);
        // Until a bonus is revealed, the frame is chosen from the slot index through
        // GetFrameSprite rather than from a bonus tier.
        iconFrame.SetSprite(GetFrameSprite(index));
        UpdateRerollButton();
        UpdateUnlockButton();

        // Everything starts at alpha 0 so OpenPanelAnimation can fade it in; glowSprite is not
        // part of that fade and only appears during a roll.
        panelBgSprite.SetAlpha(0f);
        rarityText.SetAlpha(0f);
        descriptionText.SetAlpha(0f);
        iconSprite.SetAlpha(0f);
        iconFrame.SetAlpha(0f);
        tierGlowSprite.SetAlpha(0f);
        glowSprite.SetAlpha(0f);

        rarityText.text = string.Empty;

        // Just update some stuff
        descriptionText.SwapColorWithoutAlpha(Color.white);

        // some text
        descriptionText.text = Language.Get("blessing_getmore_desc", "Blessings");
        descriptionText.transform.localPosition = new Vector3(descriptionText.transform.localPosition.x, _descTextDefaultYPos, descriptionText.transform.localPosition.z);
        unlockText.text = Language.Get("ui_text_blessing_unlockbutton");
        rerollText.text = Language.Get("ui_text_blessing_rerollbutton");
    }

    /// <summary>
    /// Resets the panel back to its locked state
    /// </summary>
    public void ResetPanel()
    {
        // Same locked state as InitPanel, but it reuses the stored _panelIndex and does not
        // initialize the buttons or set their label texts.
        peelSpriteAnimator.gameObject.SetActive(false);
        rerollButtonObj.SetActive(false);
        unlockButtonObj.SetActive(true);

        unlockButtonSprite.SetAlpha(0f);
        unlockCostText.SetAlpha(0f);
        unlockText.SetAlpha(0f);
        unlockCostIcon.SetAlpha(0f);

        tierGlowSprite.gameObject.SetActive(false);

        iconSprite.SetSprite(lockedIconSprite);
        iconFrame.SetSprite(GetFrameSprite(_panelIndex));
        UpdateRerollButton();
        UpdateUnlockButton();

        panelBgSprite.SetAlpha(0f);
        rarityText.SetAlpha(0f);
        descriptionText.SetAlpha(0f);
        iconSprite.SetAlpha(0f);
        iconFrame.SetAlpha(0f);
        tierGlowSprite.SetAlpha(0f);
        glowSprite.SetAlpha(0f);

        rarityText.text = string.Empty;

        // some text
        descriptionText.transform.localPosition = new Vector3(descriptionText.transform.localPosition.x, _descTextDefaultYPos, descriptionText.transform.localPosition.z);
        descriptionText.SwapColorWithoutAlpha(Color.white);
        descriptionText.text = Language.Get("blessing_getmore_desc", "Blessings");
    }

    /// <summary>
    /// Show the reroll button fully visible and hide the unlock button
    /// </summary>
    private void UnlockRerollButton()
    {
        rerollButtonSprite.SetAlpha(1f);
        rerollCostText.SetAlpha(1f);
        rerollText.SetAlpha(1f);
        rerollCostIcon.SetAlpha(1f);

        rerollButtonObj.SetActive(true);
        unlockButtonObj.SetActive(false);
    }


    public void OpenPanelUI()
    {
        if (_runningAnimation)
            return;
        _runningAnimation = true;
        // The coroutine clears the flag itself about 0.9 seconds later.
        StartCoroutine(OpenPanelAnimation());
    }
    IEnumerator OpenPanelAnimation()
    {
        // Timeline: the background fades to 0.6 over 1.5 s; at 0.5 s the buttons, texts, icon,
        // frame and tier glow begin 0.5 s fades to full alpha; at 0.9 s the flag clears. Clicks
        // are therefore accepted before the last fades end at 1.0 s and the background fade ends
        // at 1.5 s.
        panelBgSprite.DoTweenFade(0.6f, 1.5f);
        yield return new WaitForSeconds(0.5f);

        unlockButtonSprite.DoTweenFade(1f, 0.5f);
        unlockCostText.DoTweenFade(1f, 0.5f);
        unlockText.DoTweenFade(1f, 0.5f);
        unlockCostIcon.DoTweenFade(1f, 0.5f);

        rarityText.DoTweenFade(1f, 0.5f);
        descriptionText.DoTweenFade(1f, 0.5f);
        iconSprite.DoTweenFade(1f, 0.5f);
        iconFrame.DoTweenFade(1f, 0.5f);
        tierGlowSprite.DoTweenFade(1f, 0.5f);

        yield return new WaitForSeconds(0.4f);
        _runningAnimation = false;
    }

    /// <summary>
    /// Refreshes the reroll cost label and picks the background by comparing the player's gems with
    /// the cost; for example, 40 gems against a cost of 50 gives the locked sprite. It does not
    /// show or hide the button.
    /// </summary>
    public void UpdateRerollButton()
    {
        int rerollCost = ManagerBase<PrestigeManager>.Instance.GetRerollCost(_panelIndex);
        rerollCostText.text = rerollCost.ToString();

        if (ManagerBase<PlayerManager>.Instance.m_gem >= rerollCost)
        {
            rerollButtonSprite.SetSprite(rerollUnlockedSpriteData);
        }
        else
        {
            rerollButtonSprite.SetSprite(rerollLockedSpriteData);
        }
    }

    /// <summary>
    /// Only the label is refreshed; the unlock button's sprite does not depend on whether the
    /// player can pay.
    /// </summary>
    void UpdateUnlockButton()
    {
        int unlockCost = ManagerBase<PrestigeManager>.Instance.GetUnlockCost(_panelIndex);
        unlockCostText.text = unlockCost.ToString();
    }

    // Re-roll animation
    public void RollPanel(bool newBonus)
    {
        // Set before the coroutine starts, so clicks are refused from the first frame of the roll.
        _rollingBonus = true;

        StartCoroutine(PlayClosingRollAnimation(newBonus));
    }
    /// <summary>
    /// Second half of a roll, revealing pBonus; _rollingBonus stays true until this coroutine
    /// completes.
    /// </summary>
    public void PlayRevealAnimation(PrestigeBonusData pBonus)
    {
        StartCoroutine(PlayOpenRollingAnimation(pBonus));
    }

    /// <summary>
    /// Alternative second half of a roll when there is no bonus to show; it returns the panel to
    /// the prompt text.
    /// </summary>
    public void PlayOpenRollingAnimationNoBuff()
    {
        StartCoroutine(PlayOpenRollingAnimationNoBonus());
    }

    /// <summary>
    /// Flip close animation
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayClosingRollAnimation(bool rollNewBonus)
    {
        // The tier glow is inactive after init or reset and must be active before the reveal tints
        // and punches it.
        tierGlowSprite.gameObject.SetActive(true);

        // The cost text is refreshed here, but the next line replaces the sprite so the button
        // looks unusable until the reveal calls UpdateRerollButton again.
        UpdateRerollButton();
        // show it as unusable while rolling
        rerollButtonSprite.SetSprite(rerollLockedSpriteData);

        // peel animation play
        glowSprite.DoTweenFade(1f, 0.3f);
        peelSpriteAnimator.gameObject.SetActive(true);
        peelSpriteAnimator.Play(_closePeelAnimation);

        // texts
        rarityText.DoTweenFade(0f, 0.4f);
        descriptionText.DoTweenFade(0f, 0.4f);

        // The texts fade out over 0.4 s, are replaced with the rolling prompt, and fade back in
        // over the next 0.4 s.
        yield return new WaitForSeconds(0.4f);
        // set some text
        descriptionText.SwapColorWithoutAlpha(Color.white);
        descriptionText.transform.localPosition = new Vector3(descriptionText.transform.localPosition.x, _descTextDefaultYPos, descriptionText.transform.localPosition.z);
        descriptionText.text = Language.Get("ui_text_rolling");
        descriptionText.DoTweenFade(1f, 0.4f);

        rarityText.text = string.Empty;
        rarityText.DoTweenFade(1f, 0.4f);

        // After 0.8 s in total, rollNewBonus chooses between assigning a fresh bonus to the slot
        // and retrieving its existing one. The coroutine ends without starting an open animation,
        // so the panel stays covered and _rollingBonus stays true.
        yield return new WaitForSeconds(0.4f);

        // set next bonus
        if (rollNewBonus)
        {
            ManagerBase<PrestigeManager>.Instance.AssigNewPrestigeBonus(_panelIndex);
        }
        else
        {
            ManagerBase<PrestigeManager>.Instance.GetOldPrestigeBonus(_panelIndex);
        }
        // continue in animation open
    }

    /// <summary>
    /// Frame for a slot before a bonus is revealed: index 2 uses the tier 2 frame, 0 and 3 use the
    /// tier 3 frame, and any other index, such as 1, uses the tier 1 frame.
    /// </summary>
    tk2dSpriteData GetFrameSprite(int index)
    {
        tk2dSpriteData spriteData;
        if (index == 2)
        {
            spriteData = ManagerBase<PrestigeManager>.Instance.prestigeSettings.tier2Frame;
        } 
        else if (index == 3 || index == 0)
        {
            spriteData = ManagerBase<PrestigeManager>.Instance.prestigeSettings.tier3Frame;
        }
        else
        {
            spriteData = ManagerBase<PrestigeManager>.Instance.prestigeSettings.tier1Frame;
        }

        return spriteData;
    }

    /// <summary>
    /// Flip open animation
    /// </summary>
    /// <param name="pBonus"></param>
    /// <returns></returns>
    IEnumerator PlayOpenRollingAnimation(PrestigeBonusData pBonus)
    {
        // Completes tweens running on the glow sprite and resets its scale to one before the new
        // punch.
        tierGlowSprite.DOComplete();
        tierGlowSprite.scale = Vector3.one;

        // Punch length and strength depend on tier: tier 1 gives 0.3 s at 0.8, tier 2 gives 0.3 s
        // at 1, and tier 3 gives 0.5 s at 1.4. Any other tier keeps 0.2 s at 1 and leaves the
        // frame unchanged. The coroutine then waits the same duration before swapping the icon.
        float punchDuration = 0.2f;
        float punchModifier = 1f;
        tierGlowSprite.color = ManagerBase<PrestigeManager>.Instance.GetTierColor(pBonus.tierIndex);
        if (pBonus.tierIndex == 1)
        {
            punchDuration = 0.3f;
            punchModifier = 0.8f;
            iconFrame.SetSprite(ManagerBase<PrestigeManager>.Instance.prestigeSettings.tier1Frame);
            
        } 
        else if (pBonus.tierIndex == 2)
        {
            punchDuration = 0.3f;
            punchModifier = 1f;
            iconFrame.SetSprite(ManagerBase<PrestigeManager>.Instance.prestigeSettings.tier2Frame);
        }
        else if (pBonus.tierIndex == 3)
        {
            punchDuration = 0.5f;
            punchModifier = 1.4f;
            iconFrame.SetSprite(ManagerBase<PrestigeManager>.Instance.prestigeSettings.tier3Frame);
        }

        tierGlowSprite.transform.DOPunchScale(Vector3.one * punchModifier, punchDuration, 1);

        yield return new WaitForSeconds(punchDuration);


        // The icon is looked up in the settings entry matched to pBonus, not taken from pBonus
        // itself.
        iconSprite.SetSprite(ManagerBase<PrestigeManager>.Instance.prestigeSettings.GetPrestigeBonus(pBonus).prestigeBonusIcon);

        peelSpriteAnimator.Play(_openPeelAnimation);
        glowSprite.DoTweenFade(0f, 0.4f);
        descriptionText.DoTweenFade(0f, 0.4f);
        rarityText.DoTweenFade(0f, 0.4f);
        yield return new WaitForSeconds(0.4f);

        descriptionText.SwapColorWithoutAlpha(Color.white);
        rarityText.SwapColorWithoutAlpha(ManagerBase<PrestigeManager>.Instance.GetTierColor(pBonus.tierIndex));
        peelSpriteAnimator.gameObject.SetActive(false);

        string textToSet = string.Empty;

        // Percentage bonuses print buffAmount, divided by ten for the start-progress stat (50
        // shows as 5). Other bonuses print 100 plus the amount, so 25 shows as 125. In both cases
        // Description serves as the format string.
        if (pBonus.isPercentageType)
        {
            float buffPercentage = pBonus.buffAmount;

            if (pBonus.prestigeStatType == Stat.Type.PrestigeStartProgress)
            {
                buffPercentage /= 10;
            }

            textToSet = string.Format(pBonus.Description, buffPercentage);
        } else
        {
            textToSet = string.Format(pBonus.Description, 100 + pBonus.buffAmount);
        }


        // The stat text uses the lower stat-description Y; the prompt paths move it back to the
        // default Y.
        descriptionText.transform.localPosition = new Vector3(descriptionText.transform.localPosition.x, _descTextStatDescYPos, descriptionText.transform.localPosition.z);
        descriptionText.text = textToSet;

        descriptionText.DoTweenFade(1f, 0.4f);

        // Tiers 1 to 3 map to rarityKey entries 0 to 2. Any other tier leaves rarityText as it
        // was, which is empty after the closing step.
        if (pBonus.tierIndex == 1)
        {
            rarityText.text = Language.Get(ManagerBase<PrestigeManager>.Instance.prestigeSettings.rarityKey[0], "Blessings");

        } 
        else if (pBonus.tierIndex == 2)
        {
            rarityText.text = Language.Get(ManagerBase<PrestigeManager>.Instance.prestigeSettings.rarityKey[1], "Blessings");
        }
        else if (pBonus.tierIndex ==3)
        {
            rarityText.text = Language.Get(ManagerBase<PrestigeManager>.Instance.prestigeSettings.rarityKey[2], "Blessings");
        }
        rarityText.DoTweenFade(1f, 0.4f);

        // Waits one frame, then shows the reroll button, sets its sprite from the current gem
        // count and ends the roll so clicks work again.
        yield return null;
        rerollButtonObj.SetActive(true);
        unlockButtonObj.SetActive(false);
        UpdateRerollButton();

        _rollingBonus = false;
    }

    /// <summary>
    /// Open peel animation but without buff, used when no bonus is assigned
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayOpenRollingAnimationNoBonus()
    {
        // set new color
        tierGlowSprite.color = Color.white;

        // A fixed 0.2 s pause with a white glow and no punch takes the place of the tier-based
        // punch in the reveal path.
        yield return new WaitForSeconds(0.2f);

        peelSpriteAnimator.Play(_openPeelAnimation);
        glowSprite.DoTweenFade(0f, 0.4f);
        descriptionText.DoTweenFade(0f, 0.4f);
        yield return new WaitForSeconds(0.4f);

        // The description returns to the default Y and prompt text. rarityText keeps the empty
        // text from the closing step, and the active button is not changed here.
        peelSpriteAnimator.gameObject.SetActive(false);

        descriptionText.transform.localPosition = new Vector3(descriptionText.transform.localPosition.x, _descTextDefaultYPos, descriptionText.transform.localPosition.z);
        descriptionText.text = Language.Get("blessing_getmore_desc", "Blessings");

        descriptionText.DoTweenFade(1f, 0.4f);
        yield return null;

        UpdateUnlockButton();

        _rollingBonus = false;
    }

    /// <summary>
    /// Reports whether a close-and-reveal sequence is still in progress.
    /// </summary>
    public bool IsRollingBonus() { return _rollingBonus; }

    /// <summary>
    /// Click unlock button
    /// </summary>
    public void OnClickUnlock()
    {
        // Clicks during a roll, or while PrestigeManager is not readyToRoll, do nothing.
        if (_rollingBonus) return;

        if (!ManagerBase<PrestigeManager>.Instance.readyToRoll) return;

        int unlockCost = ManagerBase<PrestigeManager>.Instance.GetUnlockCost(_panelIndex);

        // Too few gems, or a fade-in still running, opens the store popup with the cost instead of
        // buying.
        if (ManagerBase<PlayerManager>.Instance.m_gem < unlockCost || _runningAnimation)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayPrestigeStorePopUP(unlockCost);
        } 
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BLESSING_UNLOCK, 0);

            // On purchase the slot is unlocked and the gems are spent first; the panel then swaps
            // to the reroll button, refreshes its cost and starts rolling a new bonus.
            ManagerBase<PrestigeManager>.Instance.UnlockSlot(_panelIndex);
            ManagerBase<PlayerManager>.Instance.AddGems(-unlockCost, true);

            UnlockRerollButton();
            UpdateRerollButton();
            RollPanel(true);

            // The spend is reported as a Diamond sink under the Blessing category.
            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(
                    ResourceFlowType.Sink,
                    ResourceCurrency.Diamond,
                    unlockCost,
                    "Blessing",
                    "BlessingUnlock");
        }
    }

    /// <summary>
    /// Click reroll button
    /// </summary>
    public void OnClickReroll()
    {
        if (_rollingBonus) return;

        if (!ManagerBase<PrestigeManager>.Instance.readyToRoll) return;

        int rerollCost = ManagerBase<PrestigeManager>.Instance.GetRerollCost(_panelIndex);

        if (ManagerBase<PlayerManager>.Instance.m_gem < rerollCost || _runningAnimation)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayPrestigeStorePopUP(rerollCost);
        } 
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BLESSING_UNLOCK, 0);

            // The slot's reroll counter is raised before the label refresh, so the displayed cost
            // is read after the increase. A reroll always asks for a new bonus.
            ManagerBase<PlayerManager>.Instance.AddGems(-rerollCost, true);
            ManagerBase<PrestigeManager>.Instance.IncreaseRerollCounter(_panelIndex);

            UpdateRerollButton();
            RollPanel(true);

            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(
                ResourceFlowType.Sink,
                ResourceCurrency.Diamond,
                rerollCost,
                "Blessing",
                "BlessingReroll");
        }
    }
}
