/*
 * Plays a timed reveal of a newly discovered artifact over a fading overlay, and only allows
 * closing once the reveal is over. SetUpArtifactDiscoverUI must supply the artifact and an
 * optional callback before Open, which fills the sprite and name and starts the coroutine. The
 * callback runs partway through the animation. External code can yield on
 * WaitForDiscoverAnimationToFinish to wait for the end plus a click.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ArtifactDiscoverUI : PopUpBase
{
    public tk2dSlicedSprite m_overlay;
    public tk2dUIItem m_overlayUIItem;
    public tk2dSprite m_runeSprite;
    public tk2dTextMesh m_runeName;
    private Artifact _storedArtifact;
    /// <summary>
    /// Gate for closing, false for the whole animation and set true at its last step.
    /// </summary>
    private bool _canClose = false;

    public ParticleSystem m_fireworkParticle;

    private System.Action _extraCallback;

    public override void Init()
    {
        m_runeSprite.transform.localScale = Vector3.zero;
        m_runeName.SetAlpha(0);
        m_overlay.SetAlpha(0);
        _canClose = false;
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        RefreshDiscoverData();
        gameObject.SetActive(true);
        StartCoroutine(DiscoverRuneAnimation());
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);

        return true;
    }

    public void SetUpArtifactDiscoverUI(Artifact rune, System.Action callback)
    {
        _storedArtifact = rune;
        _extraCallback = callback;
    }

    public void OnClickClose()
    {
        // Clicks during the reveal are ignored, so the popup can't be dismissed mid-animation.
        if (!_canClose)
        {
            return;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }


    private void RefreshDiscoverData()
    {
        m_runeSprite.SetSprite(_storedArtifact.m_data.m_icon);
        m_runeName.text = _storedArtifact.m_data.Name;
    }

    /// <summary>
    /// Timeline from start: overlay fades to 0.85 over 0.2 s, jump and scale follow, fireworks at
    /// about 0.6 s, name fade and callback at about 0.75 s, closing allowed at about 1.0 s.
    /// </summary>
    private IEnumerator DiscoverRuneAnimation()
    {
        _canClose = false;

        // Resets scale and alpha on each run so a reopened popup animates from hidden again.
        m_runeSprite.transform.localScale = Vector3.zero;
        m_runeName.SetAlpha(0);
        m_overlay.SetAlpha(0);

        m_overlay.DoTweenFade(0.85f, 0.2f);

        yield return new WaitForSeconds(0.2f);


        m_runeSprite.transform.DOJump(m_runeSprite.transform.position, 2.0f, 1, 0.5f).SetEase(Ease.InOutCubic);
        yield return new WaitForSeconds(0.1f);
        m_runeSprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack, 2.0f);

        yield return new WaitForSeconds(0.3f);

        m_fireworkParticle.Play();

        yield return new WaitForSeconds(0.15f);

        m_runeName.DoTweenFade(1, 0.3f);


        _extraCallback?.Invoke();


        yield return new WaitForSeconds(0.25f);

        _canClose = true;
    }


    /// <summary>
    /// Polls once per frame until the reveal finishes, then waits for a click on the overlay item.
    /// </summary>
    public IEnumerator WaitForDiscoverAnimationToFinish()
    {
        while (!_canClose)
        {
            yield return null;
        }

        yield return new WaitForClick(m_overlayUIItem);
    }

}
