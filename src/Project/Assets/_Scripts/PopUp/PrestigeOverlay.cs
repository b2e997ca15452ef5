/*
 * Plays the prestige sequence as a pop-up. The girl and the queen fish move from their in-game
 * spots, the girl rides the fish, a flash overlay covers the screen, and the background and bonus
 * panels fade in and roll; a click on the awaken button then completes the prestige and plays the
 * closing sequence. Init fills the panel list with the template plus three copies and hides every
 * visual. ShowOverlay then picks the full routine for a new prestige or a shorter prepared one.
 * _runningAnimation blocks re-entry and Close until the chosen routine ends and calls
 * PrestigeReadyToRoll. A gem callback animates the currency count, and the tutorial coroutines
 * point at panels by fixed list indexes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class PrestigeOverlay : PopUpBase
{
    /// <summary>
    /// Time scales applied to the Spine track entries for walk, jump, swim and idle; 1 plays each
    /// animation at normal speed.
    /// </summary>
    [SerializeField] private float _girlWalkTimeScale = 1f;
    [SerializeField] private float _girlJumpTimeScale = 1f;
    [SerializeField] private float _fishSwimTimeScale = 1f;
    [SerializeField] private float _fishIdleTimeScale = 1f;

    /// <summary>
    /// Set by ShowOverlay and cleared only at the end of either open routine or by
    /// ResetPrestigeOverlay; while set, ShowOverlay does nothing and Close returns false.
    /// </summary>
    private bool _runningAnimation;

    [Header("Background")]
    public tk2dSprite backgroundSprite;
    public SpriteRenderer backgroundCloudSprite;
    public tk2dSprite backgroundLowerSprite;

    public Transform awakenButton;

    public ParticleSystem prestigeParticle;
    public ParticleSystem girlParticle;
    public tk2dSlicedSprite flashOverlay;
    public tk2dSlicedSprite raycastBlocker;
    public ParticleSystem godRayParticle;

    [Header("Top Panel")]
    public tk2dTextMesh titleText;
    public tk2dTextMesh descriptionText;
    public tk2dSlicedSprite currencyPanelSprite;
    public tk2dTextMesh currencyText;
    public tk2dSprite currencyIcon;
    public IconText currencyIconText;
    public ButtonBase infoButton;
    public tk2dSlicedSprite infoIcon;
    public tk2dSprite infoTextIcon;

    [Header("Prestige Bonus")]
    public Transform prestigeBonusPanelHolder;
    public Transform startSpawnPos;
    public PrestigeBonusPanelUI prestigeBonusPanelTemplate;
    public PrestigeLockedBonusPanelUI prestigeLockedBonusPanel;
    /// <summary>
    /// Vertical spacing of the cloned panels: copy i sits i * _yGap below startSpawnPos, so with a
    /// gap of 1.5 the copy at i = 3 lands 4.5 units down.
    /// </summary>
    [SerializeField] private float _yGap;

    [Header("Transforms")]
    public Transform girlTransform;
    public Transform fishTransform;

    [Header("Queen Container")]
    public QueenContainer queenContainer;

    [Header("Spine")]
    public SkeletonAnimation girlSpine;
    /// <summary>
    /// Re-read from the Spine components at the start of each open routine, so they follow whatever
    /// FishSpine returns at that moment.
    /// </summary>
    private Spine.AnimationState _fishAnimState;
    private Spine.AnimationState _girlAnimState;

    //Hard Coded Values
    [Header("Hard Coded Values")]
    [SerializeField] private Vector3 girlJumpPos;
    [SerializeField] private Vector3 fishEndPos;
    /// <summary>
    /// Z positions for the flash overlay: the back value while opening, the front value while
    /// closing, and the girl goes 0.1 less than the front value.
    /// </summary>
    [SerializeField] private float overlayFrontPos;
    [SerializeField] private float overlayBackPos;
    /// <summary>
    /// Full flash scale; the full routine grows the flash to a sixth of this over 4 s and then to
    /// full in 0.2 s, e.g. 60 becomes 10 and then 60.
    /// </summary>
    [SerializeField] private float flashOverlayMaxScale;

    /// <summary>
    /// The gem number currently on screen; GemObtainRoutine moves it toward the real total, and
    /// ShowOverlay seeds it with the current gems so a count-up starts from there.
    /// </summary>
    private int _internalGemCounter;

    private List<PrestigeBonusPanelUI> _prestigeBonusPanelList = new List<PrestigeBonusPanelUI>();

    /// <summary>
    /// Set once awaken is accepted, so repeated clicks cannot start CloseOverlayRoutine twice;
    /// ShowOverlay clears it.
    /// </summary>
    private bool _finishPrestige;

    /// <summary>
    /// Slot index given to the locked panel, kept apart from the 0–3 indexes of the regular panels.
    /// </summary>
    private const int _specialSlotIndex = 99;

    /// <summary>
    /// Chooses between the full and the prepared open routine; set through SetIsNewPrestige before
    /// ShowOverlay runs.
    /// </summary>
    private bool _isNewPrestige;

    /// <summary>
    /// Resolved through queenContainer on every access, so it tracks the current queen hive rather
    /// than a cached one.
    /// </summary>
    private Transform FishBodyBone
    {
        get { return queenContainer.currentQueenHive.m_bodyBone; }
    }

    private SkeletonAnimation FishSpine
    {
        get { return queenContainer.currentQueenHive.GetComponent<SkeletonAnimation>(); }
    }

    public bool IsRunningAnimation
    {
        get { return _runningAnimation; }
    }

    public override void Init()
    {
        // Runs before the fish animation state is read below, since FishSpine goes through the
        // container's current queen hive.
        queenContainer.Init();

        awakenButton.GetComponent<ButtonBase>().Init();
        infoButton.Init();

        raycastBlocker.SetAlpha(0.5f);

        _fishAnimState = FishSpine.state;
        _girlAnimState = girlSpine.state;

        // Places the girl and fish over the in-game player and queen hive in X and Y, so the
        // sequence starts where they stand; Z is left as is.
        girlTransform.SetPositionX(ManagerBase<PlayerManager>.Instance.m_player.transform.position.x);
        girlTransform.SetPositionY(ManagerBase<PlayerManager>.Instance.m_player.transform.position.y);

        fishTransform.SetPositionX(ManagerBase<PlayerManager>.Instance.m_queenHive.transform.position.x);
        fishTransform.SetPositionY(ManagerBase<PlayerManager>.Instance.m_queenHive.transform.position.y);

        prestigeParticle.Stop();
        godRayParticle.Stop();

        // The template itself becomes slot 0; the loop adds slots 1 to 3 as clones with parent,
        // unit scale and spaced positions.
        _prestigeBonusPanelList.Add(prestigeBonusPanelTemplate);
        prestigeBonusPanelTemplate.InitPanel(0);

        for (int i = 1; i < 4; ++i)
        {
            GameObject obj = Instantiate(prestigeBonusPanelTemplate.gameObject);
            obj.transform.SetParent(prestigeBonusPanelHolder);
            obj.transform.localScale = Vector3.one;
            obj.transform.position = startSpawnPos.position + (Vector3.down * _yGap * i);

            PrestigeBonusPanelUI bonus = obj.GetComponent<PrestigeBonusPanelUI>();
            bonus.panelBgSprite.SetColor(23f, 73f, 153f, 0);
            bonus.InitPanel(i);
            _prestigeBonusPanelList.Add(bonus);
        }

        prestigeLockedBonusPanel.InitPanel(_specialSlotIndex);

        // Stays hidden until ShowOverlay activates it.
        gameObject.SetActive(false);

        //Force reset prestige overlay
        flashOverlay.SetAlpha(0f);
        flashOverlay.transform.localScale = Vector3.zero;
        _runningAnimation = false;

        backgroundSprite.SetAlpha(0f);
        backgroundCloudSprite.SetAlpha(0f);
        backgroundLowerSprite.SetAlpha(0f);

        // Rest height of the button; both open routines tween it to -5.22, and close and reset put
        // it back to -8.
        awakenButton.transform.SetLocalPositionY(-8);

        titleText.SetAlpha(0f);
        titleText.text = Language.Get("blessing_page_title", "Blessings");
        descriptionText.text = Language.Get("blessing_page_desc", "Blessings");
        descriptionText.SetAlpha(0f);
        currencyPanelSprite.SetAlpha(0f);
        currencyText.SetAlpha(0f);
        currencyIcon.SetAlpha(0f);
        infoIcon.SetAlpha(0f);
        infoTextIcon.SetAlpha(0f);

        // Shows the current gems and subscribes so that later gains refresh the text.
        currencyIconText.SetText(ManagerBase<PlayerManager>.Instance.m_gem.ToString());
        ManagerBase<PlayerManager>.Instance.m_gemObtained += HandleGemObtainCallback;

        // The locked panel is shown only while the extra slot is still locked; in that case the
        // open routines also skip regular slot 0.
        if (ManagerBase<PrestigeManager>.Instance.unlockedExtraPrestige)
        {
            prestigeLockedBonusPanel.gameObject.SetActive(false);
        }
        else
        {
            prestigeLockedBonusPanel.gameObject.SetActive(true);
        }

        queenContainer.Init();
    }

    public override void  Open()
    {
        ShowOverlay();
    }

    public override void  Focus()
    {
    }

    /// <summary>
    /// Returns false without closing while an open animation is still running.
    /// </summary>
    public override bool Close()
    {
        if(IsRunningAnimation)
        {
            return false;
        }

        gameObject.SetActive(false);

        return true;
    }

    public void SetIsNewPrestige(bool flag)
    {
        _isNewPrestige = flag;
    }

    /// <summary>
    /// Ignored while an open routine is running. Otherwise it resets the girl, fish and flash
    /// state, seeds the gem counter, activates the overlay, then starts one of the two routines.
    /// </summary>
    public void ShowOverlay()
    {
        if (_runningAnimation)
            return;

        queenContainer.Init();

        raycastBlocker.SetAlpha(0.5f);
        
        _finishPrestige = false;

        flashOverlay.transform.SetLocalPositionZ(overlayBackPos);

        girlTransform.gameObject.SetActive(true);
        ManagerBase<AvatarManager>.Instance.UpdateSkin(girlSpine);
        
        girlTransform.SetPositionX(ManagerBase<PlayerManager>.Instance.m_player.transform.position.x);
        girlTransform.SetPositionY(ManagerBase<PlayerManager>.Instance.m_player.transform.position.y);
        // Same Z that ResetPrestigeOverlay restores when the girl returns under the overlay.
        girlTransform.SetLocalPositionZ(-0.01f);

        fishTransform.gameObject.SetActive(true);
        fishTransform.SetPositionX(ManagerBase<PlayerManager>.Instance.m_queenHive.transform.position.x);
        fishTransform.SetPositionY(ManagerBase<PlayerManager>.Instance.m_queenHive.transform.position.y);

        _internalGemCounter = (int)ManagerBase<PlayerManager>.Instance.m_gem;
        
        gameObject.SetActive(true);

        _runningAnimation = true;

        if (_isNewPrestige)
        {
            StartCoroutine(OverlayOpenRoutine());
        }
        else
        {
            flashOverlay.transform.localScale = Vector3.one * flashOverlayMaxScale;
            flashOverlay.SetAlpha(1f);

            StartCoroutine(OpenPreparedOverlay());
        }
        
    }

    /// <summary>
    /// index addresses the panel list (0–3 after Init); an index outside it throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void RevealNewPrestigeBonus(int index, PrestigeBonusData bonus)
    {
        _prestigeBonusPanelList[index].PlayRevealAnimation(bonus);
    }

    public void RevealLockedPanel(int index)
    {
        _prestigeBonusPanelList[index].PlayOpenRollingAnimationNoBuff();
    }

    public void RevealExtraPrestigeSlot()
    {
        StartCoroutine(RevealExtraPrestigeSlotAnimation());
    }

    /// <summary>
    /// Full sequence: the girl walks for 1.5 s while the fish swims to fishEndPos over 2 s, the
    /// girl jumps and lands on the fish, the flash grows and snaps to full, and an optional comic
    /// plays. Then the background appears under a fading flash and the text and panels fade in at
    /// fixed intervals before the panels roll.
    /// </summary>
    private IEnumerator OverlayOpenRoutine()
    {
        _fishAnimState = FishSpine.state;
        _girlAnimState = girlSpine.state;

        prestigeParticle.Play();

        yield return null;

        _girlAnimState.SetAnimation(0, "walk", true).timeScale = _girlWalkTimeScale;
        _fishAnimState.SetAnimation(0, "swim", true).timeScale = _fishSwimTimeScale;

        fishTransform.DOLocalMove(fishEndPos, 2f);
        girlTransform.DOLocalMoveX(girlJumpPos.x, 1.5f);

        yield return new WaitForSeconds(1.5f);

        _fishAnimState.SetAnimation(0, "idle", true).timeScale = _fishIdleTimeScale;
        _girlAnimState.SetAnimation(0, "jump", false).timeScale = _girlJumpTimeScale;

        yield return new WaitForSeconds(0.5f);

        // After 0.5 s of the jump animation the girl drops linearly to girlJumpPos.y; on
        // completion she is parented to the fish body bone at half scale, so she moves with the
        // fish skeleton.
        girlTransform.DOLocalMoveY(girlJumpPos.y, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
        {
            girlTransform.SetLocalPositionZ(0.1f);
            girlTransform.transform.SetParent(FishBodyBone);
            girlTransform.localScale = Vector3.one * 0.5f;
        });

        yield return new WaitForSeconds(.8f);

        //Rise and breath VFX of the queen 
        girlParticle.Play();
        fishTransform.DOScaleY(.9f, .2f).SetLoops(2, LoopType.Yoyo);

        flashOverlay.SetAlpha(1f);
        // The flash stays opaque and grows to a sixth of its full scale over 4 s, building up
        // before the snap to full scale below.
        flashOverlay.transform.DOScale(flashOverlayMaxScale / 6f, 4f).SetEase(Ease.Linear);

        yield return new WaitForSeconds(4f);


        flashOverlay.transform.DOScale(flashOverlayMaxScale, 0.2f).SetEase(Ease.Linear);
        // On the first buff light-up, comic 9 is spawned and the routine polls each frame until
        // its callback sets comicDone, so the sequence pauses for the whole comic.
        if(ManagerBase<TutorialManager>.Instance.m_firstLightUpBuffs == false)
        {
            yield return new WaitForSeconds(0.1f);
            bool comicDone = false;
            ManagerBase<ComicManager>.Instance.SpawnComic(COMIC_TYPE.Comic9,()=>
            {
                comicDone = true;
            });

            while(comicDone == false)
            {
                yield return null;
            }
        }

        yield return new WaitForSeconds(0.2f);

        ManagerBase<PlayerManager>.Instance.MoveFairiesIntoPrestigePosition();

        yield return new WaitForSeconds(0.25f);

        girlParticle.Stop();

        // The backgrounds become visible with zero duration while the flash fades out over 2.5 s,
        // revealing them.
        backgroundSprite.DoTweenFade(1, 0);
        backgroundCloudSprite.DoTweenFade(1, 0);
        backgroundLowerSprite.DoTweenFade(1, 0);
        flashOverlay.DoTweenFade(0, 2.5f);

        prestigeParticle.Emit(50);
        godRayParticle.Play();

        yield return new WaitForSeconds(1f);

        titleText.DoTweenFade(1, 0.8f);
        currencyPanelSprite.DoTweenFade(.2f, .8f);
        currencyText.DoTweenFade(1, .8f);
        currencyIcon.DoTweenFade(1, .8f);
        infoIcon.DoTweenFade(1, .8f);
        infoTextIcon.DoTweenFade(1, .8f);

        yield return new WaitForSeconds(.3f);

        descriptionText.DoTweenFade(1, .8f);

        yield return new WaitForSeconds(.3f);

        // While the extra slot is locked, the locked panel stands in for slot 0 and regular panels
        // start at 1: locked panel, then panels 1, 2 and 3, each 0.2 s apart.
        int indexToStart = 0;

        if (!ManagerBase<PrestigeManager>.Instance.unlockedExtraPrestige)
        {
            indexToStart = 1;
            prestigeLockedBonusPanel.OpenPanelUI();
            yield return new WaitForSeconds(0.2f);
        }

        for (int i = indexToStart; i < _prestigeBonusPanelList.Count; i++)
        {
            _prestigeBonusPanelList[i].OpenPanelUI();
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.8f);

        awakenButton.DOLocalMoveY(-5.22f, 0.4f);

        // For a super prestige, each slot is rolled unless it has no bonus data and is locked;
        // slots with data are unlocked first and roll without animation, unlocked empty slots roll
        // animated. Otherwise only slots below 2 roll animated, e.g. only panel 1 when
        // indexToStart is 1.
        if (ManagerBase<PrestigeManager>.Instance.CurrentPrestigeType == PRESTIGE_TYPE.SuperPrestige)
        {
            for (int i = indexToStart; i < _prestigeBonusPanelList.Count; i++)
            {
                bool hasData = ManagerBase<PrestigeManager>.Instance.GetPrestigeBonusDataList().ContainsKey(i);

                if (!hasData && !ManagerBase<PrestigeManager>.Instance.IsSlotUnlocked(i))
                    continue;

                bool hasAnimation = true;

                if (hasData)
                {
                    ManagerBase<PrestigeManager>.Instance.UnlockSlot(i);
                    hasAnimation = false;
                }

                _prestigeBonusPanelList[i].RollPanel(hasAnimation);
            }
        }
        else
        {
            for (int i = indexToStart; i < 2; i++)
            {
                _prestigeBonusPanelList[i].RollPanel(true);
            }
        }

        yield return null;

        // Cleared only after the rolls are started, and then the manager is told it may roll;
        // Close succeeds from here on.
        _runningAnimation = false;

        ManagerBase<PrestigeManager>.Instance.PrestigeReadyToRoll();

    }

    /// <summary>
    /// Short path: jumps straight to the end pose with the fish at fishEndPos, the girl on the body
    /// bone and the background opaque, then fades the flash over 1.5 s. The panels open as in the
    /// full routine, and every opened panel rolls without animation, 0.4 s apart.
    /// </summary>
    private IEnumerator OpenPreparedOverlay()
    {
        flashOverlay.transform.localScale = Vector3.one * flashOverlayMaxScale;
        flashOverlay.SetAlpha(1f);

        _fishAnimState = FishSpine.state;
        _girlAnimState = girlSpine.state;

        prestigeParticle.Play();
        godRayParticle.Play();

        yield return null;

        ManagerBase<PlayerManager>.Instance.MoveFairiesIntoPrestigePosition();

        _fishAnimState.SetAnimation(0, "idle", true).timeScale = _fishIdleTimeScale;
        // The girl's idle uses the jump time scale; the girl and fish are placed directly with no
        // tween.
        _girlAnimState.SetAnimation(0, "idle", false).timeScale = _girlJumpTimeScale;

        fishTransform.localPosition = fishEndPos;
        girlTransform.localPosition = girlJumpPos;

        girlTransform.SetLocalPositionZ(0.1f);
        girlTransform.transform.SetParent(FishBodyBone);
        girlTransform.localScale = Vector3.one * 0.5f;

        backgroundSprite.SetAlpha(1f);
        backgroundCloudSprite.SetAlpha(1f);
        backgroundLowerSprite.SetAlpha(1f);
        flashOverlay.DoTweenFade(0, 1.5f);

        yield return new WaitForSeconds(1f);

        titleText.DoTweenFade(1, 0.8f);
        currencyPanelSprite.DoTweenFade(.2f, .8f);
        currencyText.DoTweenFade(1, .8f);
        currencyIcon.DoTweenFade(1, .8f);
        infoIcon.DoTweenFade(1, .8f);
        infoTextIcon.DoTweenFade(1, .8f);

        yield return new WaitForSeconds(.3f);

        descriptionText.DoTweenFade(1, .8f);

        yield return new WaitForSeconds(.3f);

        int indexToStart = 0;

        if (!ManagerBase<PrestigeManager>.Instance.unlockedExtraPrestige)
        {
            indexToStart = 1;
            prestigeLockedBonusPanel.OpenPanelUI();
            yield return new WaitForSeconds(0.2f);
        }

        for (int i = indexToStart; i < _prestigeBonusPanelList.Count; i++)
        {
            _prestigeBonusPanelList[i].OpenPanelUI();
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.8f);

        awakenButton.DOLocalMoveY(-5.22f, 0.4f);

        for (int i = indexToStart; i < _prestigeBonusPanelList.Count; i++)
        {
            _prestigeBonusPanelList[i].RollPanel(false);
            yield return new WaitForSeconds(0.4f);
        }

        yield return null;

        _runningAnimation = false;

        ManagerBase<PrestigeManager>.Instance.PrestigeReadyToRoll();

    }

    /// <summary>
    /// Returns the panels, text, flash, background and Spine tracks to their hidden start state and
    /// parents the girl back under the overlay; fish visibility and the raycast blocker are left as
    /// they are.
    /// </summary>
    public void ResetPrestigeOverlay()
    {
        for (int i = 0; i < _prestigeBonusPanelList.Count; i++)
        {
            _prestigeBonusPanelList[i].ResetPanel();
        }

        prestigeLockedBonusPanel.ResetPanel();

        gameObject.SetActive(false);

        _runningAnimation = false;

        flashOverlay.SetAlpha(0f);
        flashOverlay.transform.localScale = Vector3.zero;
        backgroundSprite.SetAlpha(0f);
        backgroundCloudSprite.SetAlpha(0f);
        backgroundLowerSprite.SetAlpha(0f);

        awakenButton.transform.SetLocalPositionY(-8);

        titleText.SetAlpha(0f);
        descriptionText.SetAlpha(0f);
        currencyPanelSprite.SetAlpha(0f);
        currencyText.SetAlpha(0f);
        currencyIcon.SetAlpha(0f);
        infoIcon.SetAlpha(0f);
        infoTextIcon.SetAlpha(0f);

        // An empty animation with zero mix time clears track 0 at once.
        FishSpine.state.SetEmptyAnimation(0, 0f);
        girlSpine.state.SetEmptyAnimation(0, 0f);

        girlTransform.localScale = Vector3.one * 0.5f;
        girlTransform.SetParent(this.gameObject.transform);
        girlTransform.SetLocalPositionZ(-0.01f);
    }


    /// <summary>
    /// Keeps a single punch-scale tween on the gem text at a time; the tween's OnComplete clears
    /// it.
    /// </summary>
    private bool m_isGemTxtAnimating = false;
    /// <summary>
    /// These flags are set elsewhere; CloseOverlayRoutine polls the comic flag before fading the
    /// flash, the tutorial flag before the blessing UI and the prompt flag before the new-world
    /// prompt.
    /// </summary>
    public bool m_waitForTutorial;
    public bool m_waitForPrompt;
    public bool m_waitForComic;

    /// <summary>
    /// When the overlay is inactive the text is set directly, because Unity cannot start a
    /// coroutine on an inactive object. When active, it punches the text once and restarts the
    /// count-up by name; a string StopCoroutine only stops routines started by string.
    /// </summary>
    private void HandleGemObtainCallback()
    {
        if(isActiveAndEnabled == false)
        {
            currencyIconText.SetText(ManagerBase<PlayerManager>.Instance.m_gem.ToString());
            return;
        }

        if (!m_isGemTxtAnimating)
        {
            currencyIconText.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1f), 0.3f, 0, 1).OnComplete(() => 
            {
                m_isGemTxtAnimating = false;
            });

            m_isGemTxtAnimating = true;
        }

        StopCoroutine("GemObtainRoutine");
        StartCoroutine("GemObtainRoutine");
    }

    /// <summary>
    /// Counts from the shown value to the real total over about one second, as lerp grows by
    /// deltaTime. E.g. 100 to 130 shows 115 after 0.5 s. Mathf.Lerp clamps an overshoot past 1, and
    /// the final text is set from m_gem exactly. A restart mid-count begins from the value then on
    /// screen.
    /// </summary>
    private IEnumerator GemObtainRoutine()
    {
        int curGem = (int)ManagerBase<PlayerManager>.Instance.m_gem;
        int curInternalGem = _internalGemCounter;

        float lerp = 0f;

        while (lerp < 1f)
        {
            lerp += Time.deltaTime;

            _internalGemCounter = (int)Mathf.Lerp(curInternalGem, curGem, lerp);
            currencyIconText.SetText(_internalGemCounter.ToString());

            yield return null;
        }

        currencyIconText.SetText(ManagerBase<PlayerManager>.Instance.m_gem.ToString());

        // Once the count settles, each panel refreshes its reroll button.
        for (int i = 0; i < _prestigeBonusPanelList.Count; i++)
        {
            _prestigeBonusPanelList[i].UpdateRerollButton();
        }
    }

    public void OnClickInfoButton()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayPrestigeHelpPopup(StageManagerUI.POP_STYLE.Stack);
    }

    /// <summary>
    /// Ignored once finishing has started, and while any panel still reports a roll in progress.
    /// </summary>
    public void OnClickAwaken()
    {
        if (_finishPrestige)
        {
            return;
        }

        //Reroll button is active, must either choose reroll or ok
        for (int i = 0; i < _prestigeBonusPanelList.Count; i++)
        {
            if (_prestigeBonusPanelList[i].IsRollingBonus())
            {
                return;
            }
        }

        _finishPrestige = true;

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.AWAKEN_LIGHTUP);

        StartCoroutine(CloseOverlayRoutine());
    }

    /// <summary>
    /// Completes the prestige in the manager first and moves the flash and girl to the front. It
    /// waits for any comic, fades the flash in and, while the screen is covered, resets the panels
    /// and visuals. The girl then jumps back to the player's X and Y with her Z kept while the
    /// flash fades. After the jump, the game state is restored and the relic, blessing and
    /// new-world UIs are chained before the final reset and close.
    /// </summary>
    private IEnumerator CloseOverlayRoutine()
    {
        ManagerBase<PrestigeManager>.Instance.CompletePrestige();

        godRayParticle.Stop();
        prestigeParticle.Stop();

        flashOverlay.transform.SetLocalPositionZ(overlayFrontPos);
        girlTransform.SetLocalPositionZ(overlayFrontPos - .1f);

        while (m_waitForComic)
        {
            yield return null;
        }

        flashOverlay.DoTweenFade(1, 0.5f);

        // 0.6 s lets the 0.5 s fade finish, so the resets below happen behind an opaque flash.
        yield return new WaitForSeconds(0.6f);

        for (int i = 0; i < _prestigeBonusPanelList.Count; i++)
        {
            _prestigeBonusPanelList[i].ResetPanel();
        }
        prestigeLockedBonusPanel.ResetPanel();

        backgroundSprite.SetAlpha(0f);
        backgroundCloudSprite.SetAlpha(0f);
        backgroundLowerSprite.SetAlpha(0f);

        awakenButton.transform.SetLocalPositionY(-8);

        titleText.SetAlpha(0f);
        descriptionText.SetAlpha(0f);
        currencyPanelSprite.SetAlpha(0f);
        currencyText.SetAlpha(0f);
        currencyIcon.SetAlpha(0f);
        infoIcon.SetAlpha(0f);
        infoTextIcon.SetAlpha(0f);

        FishSpine.state.SetEmptyAnimation(0, 0f);
        girlSpine.state.SetEmptyAnimation(0, 0f);

        girlTransform.localScale = Vector3.one * 0.5f;
        girlTransform.SetParent(this.transform);

        fishTransform.gameObject.SetActive(false);

        raycastBlocker.SetAlpha(0f);

        godRayParticle.Clear();
        prestigeParticle.Clear();

        yield return new WaitForSeconds(0.1f);

        Spine.TrackEntry track = _girlAnimState.SetAnimation(0, "jump", false);

        yield return new WaitForSeconds(0.5f);

        flashOverlay.DoTweenFade(0, 1.5f);

        girlTransform.DOMove(new Vector3(ManagerBase<PlayerManager>.Instance.m_player.transform.position.x,
            ManagerBase<PlayerManager>.Instance.m_player.transform.position.y, girlTransform.position.z), 1f);

        // Waits until the jump track ends before the background music, fairies and in-game
        // characters come back.
        yield return new WaitForSpineAnimationComplete(track);

        ManagerBase<AudioManager>.Instance.PlayBGM(AudioDefination.BGM);
        ManagerBase<PlayerManager>.Instance.MoveFairiesIntoNormalPosition();
        ManagerBase<StageManager>.Instance.ShowInGameCharacters();

        girlTransform.gameObject.SetActive(false);

        ManagerBase<StageManagerUI>.Instance.DisplayPrestigeRelicDiscoverUI((int)ManagerBase<PrestigeManager>.Instance.m_totalRelicGain);

        // If the flag is clear, a fixed 1.2 s passes first, and a flag set during that time still
        // holds the loop below.
        if (m_waitForTutorial == false)
        {
            yield return new WaitForSeconds(1.2f);
        }

        while(m_waitForTutorial == true)
        {
            yield return null;
        }

        ManagerBase<StageManagerUI>.Instance.DisplayBlessingDiscoverUI();

        if (m_waitForPrompt == false)
        {
            yield return new WaitForSeconds(1.2f);
        }

        while (m_waitForPrompt == true)
        {
            yield return null;
        }

        ManagerBase<StageManagerUI>.Instance.DisplayNewWorldPrompt();

        girlTransform.gameObject.SetActive(false);
        ResetPrestigeOverlay();
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    /// <summary>
    /// The locked panel squashes to zero width over 0.2 s and is deactivated; 0.25 s later slot 0
    /// opens, and after 1 s more it rolls with animation.
    /// </summary>
    private IEnumerator RevealExtraPrestigeSlotAnimation()
    {
        prestigeLockedBonusPanel.transform.DOScaleX(0f, 0.2f).SetEase(Ease.InBack, 0.2f)
            .OnComplete(() => { prestigeLockedBonusPanel.gameObject.SetActive(false); });

        yield return new WaitForSeconds(0.25f);

        _prestigeBonusPanelList[0].OpenPanelUI();

        yield return new WaitForSeconds(1f);

        _prestigeBonusPanelList[0].RollPanel(true);
    }

    //Tutorial PrestigeOverlay Screen

    public void DisplayStorePopUp(int gemNeeded)
    {
        ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(gemNeeded, StageManagerUI.POP_STYLE.Stack);
    }

    public void UpdateGemDisplay()
    {
        Debug.Log("HERE");
        HandleGemObtainCallback();
    }

    /// <summary>
    /// The tutorial steps below use fixed list indexes (1 to 3) and keep a pointer shown until the
    /// tutorial pop-up item is clicked.
    /// </summary>
    public IEnumerator HintAtBlessing()
    {
        TutorialPointer tutorialPointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        PrestigeBonusPanelUI panelUI = _prestigeBonusPanelList[1];

        tutorialPointer.Point(panelUI.iconSprite.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        tutorialPointer.Deactivate();
    }

    public IEnumerator GiveFreeGems()
    {
        Vector3 startPos = ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.transform.position;
        Transform targetTrans = currencyIcon.transform;
        startPos.z = targetTrans.position.z - 20;

        bool animationDone = false;
        // Adds 15 gems, then waits until the purchase pop-up's callback reports its animation
        // done.
        ManagerBase<PlayerManager>.Instance.AddGems(15);
        ManagerBase<StageManagerUI>.Instance.DisplayGemPurchasePopUp(true, StageManagerUI.POP_STYLE.Stack, () =>
        {
            animationDone = true;
        });

        while (animationDone == false)
        {
            yield return null;
        }
    }

    public IEnumerator HintAtOtherBlessing()
    {
        TutorialPointer tutorialPointer1 = ManagerBase<TutorialManager>.Instance.GetPointer();
        TutorialPointer tutorialPointer2 = ManagerBase<TutorialManager>.Instance.GetPointer();
        PrestigeBonusPanelUI panelUI = _prestigeBonusPanelList[2];
        PrestigeBonusPanelUI panelUI2 = _prestigeBonusPanelList[3];

        tutorialPointer1.Point(panelUI.iconSprite.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);
        tutorialPointer2.Point(panelUI2.iconSprite.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        tutorialPointer1.Deactivate();
        tutorialPointer2.Deactivate();
    }

    public IEnumerator HintAtRefreshButton()
    {
        TutorialPointer tutorialPointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        PrestigeBonusPanelUI panelUI = _prestigeBonusPanelList[1];
        Transform pointArea = panelUI.rerollCostText.transform;

        tutorialPointer.Point(pointArea.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        tutorialPointer.Deactivate();
    }

    public IEnumerator RerollFirstSlot()
    {
        TutorialPointer tutorialPointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        PrestigeBonusPanelUI panelUI = _prestigeBonusPanelList[1];

        tk2dUIItem buttonUIItem = panelUI.rerollButtonObj.GetComponent<tk2dUIItem>();

        Transform pointArea = panelUI.rerollText.transform;

        Vector3 oldPos = panelUI.rerollButtonObj.transform.position;

        // The reroll button is moved to the tutorial highlight position for the click and restored
        // to its old position afterwards.
        panelUI.rerollButtonObj.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);

        tutorialPointer.Point(pointArea.transform.position, false, true);

        yield return new WaitForClick(buttonUIItem);

        panelUI.rerollButtonObj.transform.position = oldPos;

        tutorialPointer.Deactivate();
    }

    public IEnumerator HintAtAwakenButton()
    {
        TutorialPointer tutorialPointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        Transform pointArea = awakenButton;

        tutorialPointer.Point(pointArea.position, true, TutorialPointer.SPRITE_TYPE.Arrow);

        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        tutorialPointer.Deactivate();
    }

    /// <summary>
    /// Finishes when the awaken button's UI item is clicked.
    /// </summary>
    public IEnumerator ClickAwakenButton()
    {
        ButtonBase uiItem = awakenButton.GetComponent<ButtonBase>();

        yield return new WaitForClick(uiItem.m_tk2dUIItem);
    }
}
