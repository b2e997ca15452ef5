/*
 * Plays the reveal of an obtained orb. SetUpArtifactDiscoverUI stores the orb and an optional
 * callback, and Open fills the icon, name and count from the orb and starts the animation
 * coroutine. The coroutine fades in the overlay, makes the orb jump and scale in, plays the
 * particles, fades in the name, then runs the callback once and clears it. Close clicks are
 * ignored until the coroutine sets _canClose at its end, 1 second after Open (0.2 + 0.1 + 0.3 +
 * 0.15 + 0.25 s).
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class OrbDiscoverUI : PopUpBase
{
    public tk2dSlicedSprite m_overlay;
    public tk2dSprite m_orbSprite;
    public tk2dTextMesh m_orbName;
    public tk2dTextMesh m_orbCountTxt;
    private Orb _storedOrb;
    private bool _canClose = false;

    public ParticleSystem m_fireworkParticle;

    private System.Action _extraCallback;

    public override void Init()
    {
        // Init starts everything hidden: the orb at zero scale and the name and overlay
        // transparent. The coroutine resets the same values, so each opening begins from this
        // state.
        m_orbSprite.transform.localScale = Vector3.zero;
        m_orbName.SetAlpha(0);
        m_overlay.SetAlpha(0);
        _canClose = false;
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        RefreshDiscoverData();
        gameObject.SetActive(true);
        StartCoroutine(DiscoverOrbAnimation());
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

    public void SetUpArtifactDiscoverUI(Orb orb, System.Action callback)
    {
        _storedOrb = orb;
        _extraCallback = callback;
    }

    public void OnClickClose()
    {
        if (!_canClose)
        {
            return;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    private void RefreshDiscoverData()
    {
        m_orbSprite.SetSprite(_storedOrb.m_data.m_icon);
        m_orbName.text = _storedOrb.m_data.Name;
        m_orbCountTxt.text = "x" + _storedOrb.m_orbCount;
    }

    private IEnumerator DiscoverOrbAnimation()
    {
        _canClose = false;

        m_orbSprite.transform.localScale = Vector3.zero;
        m_orbName.SetAlpha(0);
        m_overlay.SetAlpha(0);

        m_overlay.DoTweenFade(0.85f, 0.2f);

        yield return new WaitForSeconds(0.2f);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.OBTAIN_VENDORITEMS);
        // The jump returns to the sprite's current position, so the orb hops in place while it
        // scales up from zero.
        m_orbSprite.transform.DOJump(m_orbSprite.transform.position, 2.0f, 1, 0.5f).SetEase(Ease.InOutCubic);
        yield return new WaitForSeconds(0.1f);
        m_orbSprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack, 2.0f);

        yield return new WaitForSeconds(0.3f);

        m_fireworkParticle.Play();

        yield return new WaitForSeconds(0.15f);

        m_orbName.DoTweenFade(1, 0.3f);

        if (_extraCallback != null)
        {
            _extraCallback();
        }
        // The callback is cleared so a later opening does not run it again unless
        // SetUpArtifactDiscoverUI is called once more.
        _extraCallback = null;

        yield return new WaitForSeconds(0.25f);

        _canClose = true;
    }
}
