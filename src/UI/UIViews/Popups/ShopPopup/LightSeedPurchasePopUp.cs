/*
 * Open starts a coroutine that measures the gap between GuildManager's real and displayed
 * light-seed counts, shows the displayed count, pops the seed sprite in and spawns particles for
 * the gap. It then brings the displayed count up to the real one before fading out. m_isAnimating
 * keeps a second Open from starting a second run, and Close kills the sprite's tweens and clears
 * that flag.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

// Shown after light seeds are bought: the seeds fly into the counter, then the popup fades and closes itself
public class LightSeedPurchasePopUp : PopUpBase
{
    public event System.Action m_onEndAnimationCallback;

    public tk2dSlicedSprite m_overlay;
    public tk2dSprite m_lightSeedSprite;
    public Transform m_lightSeedPivot;
    public tk2dTextMesh m_lightSeedTxt;
    public int m_numLightSeedDrop = 10;

    private float m_maxOverlayAlpha;
    private bool m_isAnimating;

    public override void Init()
    {
        // The overlay's alpha as set in the scene is saved here, and every fade-in goes back up to
        // this level.
        m_maxOverlayAlpha = m_overlay.color.a;
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        if (m_isAnimating == false)
        {
            StartCoroutine(PlayLightSeedObtainAnimation());
        }
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        m_lightSeedSprite.transform.DOKill();
        // In Unity, deactivating the object stops its running coroutine. Without clearing the flag
        // here, a later Open would find it still set and never start the animation again.
        m_isAnimating = false;
        gameObject.SetActive(false);
        return true;
    }

    public void SetOverlay(bool flag)
    {
        m_overlay.gameObject.SetActive(flag);
    }

    public void SetOnEndAnimationCallback(System.Action callback)
    {
        // This replaces any earlier handler rather than adding to it.
        m_onEndAnimationCallback = callback;
    }

    private void UpdateLightSeedText()
    {
        m_lightSeedTxt.text = ManagerBase<GuildManager>.Instance.m_displayLightSeed.ToString();
    }

    IEnumerator PlayLightSeedObtainAnimation()
    {
        m_isAnimating = true;

        GuildManager guildManager = ManagerBase<GuildManager>.Instance;
        // The gap must be read before MatchDisplayLightSeed runs, because that call removes it.
        // For example, a real count of 120 and a shown count of 100 gives 20 for the particles.
        int lightSeedGained = guildManager.m_lightSeed - guildManager.m_displayLightSeed;
        UpdateLightSeedText();

        m_overlay.SetAlpha(0f);
        m_overlay.DoTweenFade(m_maxOverlayAlpha, 0.2f);
        m_lightSeedSprite.SetAlpha(1f);
        m_lightSeedSprite.transform.localScale = Vector3.zero;
        m_lightSeedSprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack, 2f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_ITEM_FLY);

        yield return new WaitForSeconds(0.5f);

        guildManager.SpawnLightSeedParticle(lightSeedGained, m_numLightSeedDrop, m_lightSeedSprite.transform.position, m_lightSeedPivot);

        yield return new WaitForSeconds(1f);

        guildManager.MatchDisplayLightSeed();
        UpdateLightSeedText();
        m_lightSeedTxt.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 1f), 0.3f, 0);

        yield return new WaitForSeconds(0.5f);

        // Only the sprite fade's completion is awaited; the overlay fade has the same 0.5 s
        // length, so it finishes at the same time.
        bool completeAnimation = false;
        m_overlay.DoTweenFade(0f, 0.5f);
        m_lightSeedSprite.DoTweenFade(0f, 0.5f).OnComplete(() =>
        {
            completeAnimation = true;
        });

        while (!completeAnimation)
        {
            yield return null;
        }

        m_isAnimating = false;

        if (m_onEndAnimationCallback != null)
        {
            m_onEndAnimationCallback();
            // Clearing the callback after it runs means a later purchase fires nothing unless a
            // new callback is set.
            m_onEndAnimationCallback = null;
        }

        // The popup closes itself through StageManagerUI rather than calling its own Close.
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
