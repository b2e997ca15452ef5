/*
 * Popup that reveals a newly obtained staff with a spin-and-grow animation. SetUpStaffRewardUI
 * must be called before Open, since Open reads the stored staff for its sprite and name. The
 * reveal coroutine blocks closing until it finishes, about 1.9 s after opening (1.5 + 0.15 +
 * 0.25). The optional callback runs once, right after the name starts fading in, and is then
 * cleared.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class StaffRewardUI : PopUpBase {
    //==========Properties=========
    public tk2dSlicedSprite m_overlay;
    public tk2dSprite m_staffSprite;
    public tk2dTextMesh m_staffName;


    private Staff _storedStaff;
    private bool _canClose;

    public ParticleSystem m_fireworkParticle;
    private System.Action _extraCallback;


    //==========Methods============
    public override void Init() {
        // Puts the visuals in their pre-reveal state: icon at zero scale, name and overlay fully
        // transparent.
        m_staffSprite.transform.localScale = Vector3.zero;
        m_staffName.SetAlpha(0f);
        m_overlay.SetAlpha(0f);
        _canClose = false;

        gameObject.SetActive(false);
    }

    public override void Open() {
        RefreshDiscoverData();

        gameObject.SetActive(true);

        StartCoroutine(RevealStaffAnimation());
    }

    public override void Focus() {
    }

    public override bool Close() {
        // Returning false tells the caller the popup stayed open because the reveal is still
        // running.
        if (_canClose == false) {
            return false;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        gameObject.SetActive(false);
        return true;
    }

    public void OnClickClose() {
        if (_canClose == false) {
            return;
        }

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }


    //===============Public methods===============
    public void SetUpStaffRewardUI(Staff staff, System.Action callback) {
        _storedStaff = staff;
        _extraCallback = callback;
    }


    //===============Private methods===============
    private void RefreshDiscoverData() {
        m_staffSprite.SetSprite(_storedStaff.m_data.m_fullIcon);
        m_staffName.text = _storedStaff.m_data.Name;
    }

    private IEnumerator RevealStaffAnimation() {
        _canClose = false;

        // Resets the visuals on every reveal so a reopened popup animates from scratch.
        m_staffSprite.transform.localScale = Vector3.zero;
        m_staffName.SetAlpha(0f);
        m_overlay.SetAlpha(0f);

        // Overlay fades to 0.8 alpha over 0.2 s.
        m_overlay.DoTweenFade(0.8f, 0.2f);

        m_staffSprite.transform.DOScale(1.2f, 1.5f).SetEase(Ease.Linear);
        // Adds 2160° about the z axis, six full turns, while scaling to 1.2 over the same 1.5 s;
        // InQuad makes the spin speed up toward the end.
        m_staffSprite.transform.DORotate(Vector3.forward * 2160f, 1.5f, RotateMode.LocalAxisAdd).SetEase(Ease.InQuad);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.VENDOR_STAFF_GET);

        // Matches the 1.5 s length of the scale and spin tweens, so the fireworks start as they
        // finish.
        yield return new WaitForSeconds(1.5f);

        m_fireworkParticle.Play();

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STAFF_EQUIP);

        yield return new WaitForSeconds(0.15f);

        m_staffName.DoTweenFade(1f, 0.3f);

        if (_extraCallback != null) {
            _extraCallback();
        }
        // Cleared so a later Open without new setup does not run the callback again.
        _extraCallback = null;

        yield return new WaitForSeconds(0.25f);

        // Closing is allowed only 0.25 s after the name fade starts.
        _canClose = true;
    }
}
