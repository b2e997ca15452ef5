/*
 * Drives an event button. SetActive(true) starts an endless alpha pulse on the glow sprite and, if
 * ShowWithGlow(true) was set first, hides the button sprite until a glow particle stops emitting.
 * The button is masked while LiveOpsTokenHunt reports NeedsLogin, and a polling coroutine removes
 * the mask later. OnClick checks for a connection and a cloud login, then shows a blocker and
 * chains a member-data request into a result request. Their callbacks clear the blocker and open
 * error, leaderboard or reward popups. Gameplay code calls the punch, radial-progress and rotate
 * effects.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class LiveOpsButtonUI : ButtonBase
{
    public tk2dRadialSprite m_radialIcon;
    public tk2dBaseSprite m_buttonSprite;
    public GameObject m_buttonMask;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;
    public ReminderUIScript m_reminder;
    public Transform m_rotateTransform;
    public LiveOpsRankUpUI m_rankUpUI;
    public ParticleSystem m_chargeParticle;
    public float m_radius = 0.25f;

    private Tween m_punchShakeTween;
    private Tween m_rotateTween;
    private bool m_showWithGlow;

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        m_reminder.gameObject.SetActive(false);
        // The button starts hidden with the radial fill at zero. The rotating element starts at
        // zero scale, so PlayRotateEffect grows it from nothing.
        m_rankUpUI.SetActive(false);

        m_radialIcon.VisibleAmount = 0f;
        m_rotateTransform.localScale = Vector3.zero;
    }

    public void ShowWithGlow(bool flag)
    {
        m_showWithGlow = flag;
    }

    public void SetRankUpIcon(string sprite)
    {
        m_rankUpUI.SetIcon(sprite);
    }

    public void PlayRankUpEffect()
    {
        m_rankUpUI.PlayRankUpEffect();
    }

    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);

        // Coroutines are only started when showing. Deactivating the GameObject stops the running
        // ones.
        if (flag == true)
        {
            if (m_showWithGlow == true)
            {
                m_buttonSprite.gameObject.SetActive(false);
                StartCoroutine(PlayGlowParticle());
            }
            else
            {
                m_buttonSprite.gameObject.SetActive(true);
            }

            StartCoroutine(PlayGlowingAnimation());
        }

        // The mask is updated whether the button is being shown or hidden.
        m_buttonMask.SetActive(ManagerBase<LiveOpsTokenHunt>.Instance.NeedsLogin);
        if (ManagerBase<LiveOpsTokenHunt>.Instance.NeedsLogin == true)
        {
            StartCoroutine(CheckForLoginRoutine());
        }
    }

    public void OnClick()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        //Force user to connect to the internet for login
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            //Show noInternet popup
            StageManagerUI.Instance.DisplayNoInternetPopUp(StageManagerUI.POP_STYLE.Stack);
            return;
        }

        if (CloudSaveManager.Instance.IsUserLoggedIn == false)
        {
            StageManagerUI.Instance.DisplayAccSyncNeededPopUp(StageManagerUI.POP_STYLE.Stack);
            return;
        }

        // The blocker stays up until a member-data failure or OnGetTokenHuntResult clears it. The
        // ranking request runs alongside with no callback.
        StageManagerUI.Instance.DisplayRequestBlockerUI(true, "Loading");
        ManagerBase<LiveOpsTokenHunt>.Instance.GetTokenHuntMemberData(OnGetTokenHuntMemberData);
        ManagerBase<LiveOpsTokenHunt>.Instance.GetTokenHuntRanking(null);
    }

    private void OnGetTokenHuntMemberData(bool success)
    {
        if (success == false)
        {

            StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);
            StageManagerUI.Instance.DisplayLiveOpsErrorPopUp(LiveOpsTokenHunt.ERROR_TYPE.GetMemberDataFail, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        // Results are only requested after member data succeeds, so both requests share the one
        // blocker.
        ManagerBase<LiveOpsTokenHunt>.Instance.GetTokenHuntResult(OnGetTokenHuntResult);
    }

    private void OnGetTokenHuntResult(bool success)
    {
        StageManagerUI.Instance.DisplayRequestBlockerUI(false, string.Empty);

        if (success == false)
        {
            StageManagerUI.Instance.DisplayLiveOpsErrorPopUp(LiveOpsTokenHunt.ERROR_TYPE.GetResultFail, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        if (ManagerBase<LiveOpsTokenHunt>.Instance.IsActive == true)
        {
            StageManagerUI.Instance.DisplayLiveOpsLeaderboardPopUp(StageManagerUI.POP_STYLE.Stack);
        }

        // This check is separate from the IsActive check, so the reward popup can stack on top of
        // the leaderboard. A rank id of zero or less shows no reward.
        if (ManagerBase<LiveOpsTokenHunt>.Instance.IsRewardAvailable == true &&
            ManagerBase<LiveOpsTokenHunt>.Instance.ResultRankId > 0)
        {
            StageManagerUI.Instance.DisplayLiveOpsCollectRewardPopUp(ManagerBase<LiveOpsTokenHunt>.Instance.CompleteTokenHuntResultReward, StageManagerUI.POP_STYLE.Stack);
        }
    }

    public void ActivateReminder(bool activate)
    {
        if (activate == true)
        {
            m_reminder.ActivateReminder();
        }
        else
        {
            m_reminder.DeactivateReminder();
        }
    }

    #region Gameplay Effect
    public void OnReceivePoint()
    {
        // Only one punch runs at a time. Points that arrive during its 0.3 seconds add no new
        // punch, and the field is cleared when it completes.
        if (m_punchShakeTween == null)
        {
            var targetScale = new Vector3(0.25f, 0.25f);
            m_punchShakeTween = transform.DOPunchScale(targetScale, 0.3f, 3, 1f).OnComplete(() => { m_punchShakeTween = null; });
        }
    }

    public void UpdateProgress(float progress)
    {
        // Values above 1 are clamped and skip the charge particle. Values of 1 or below move the
        // particle to the edge of the fill.
        if (progress > 1f)
        {
            progress = 1f;
        }
        else
        {
            PlayChargeEffect(progress);
        }

        m_radialIcon.VisibleAmount = progress;
    }
    #endregion

    #region Tweening
    private void PlayChargeEffect(float progress)
    {
        //The amount visible is 0.0 (none) to 1.0 (all) with anything
        //  inbetween acting like a pie chart with a portion chunked off
        float angle = 360f * progress;
        float angle_radian = Mathf.Deg2Rad * angle;

        // The angle is measured clockwise from transform.up. For example, progress 0.25 gives 90
        // degrees, where sin is 1 and cos is 0, so the particle sits m_radius along
        // transform.right.
        var unitCircle_direction = Mathf.Sin(angle_radian) * transform.right + Mathf.Cos(angle_radian) * transform.up;
        var particlePos = transform.position + unitCircle_direction * m_radius;
        // The particle keeps its own z so that its depth does not change.
        particlePos.z = m_chargeParticle.transform.position.z;

        m_chargeParticle.transform.position = particlePos;
        m_chargeParticle.Play();
    }

    public void PlayRotateEffect()
    {
        m_rotateTransform.localScale = Vector3.zero;

        // A loop count of -1 repeats forever, adding 90 degrees every 4 seconds until
        // StopRotateEffect kills the tween.
        m_rotateTween = m_rotateTransform.DOLocalRotate(Vector3.back * 90f, 4f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRelative(true);
        m_rotateTransform.DOScale(Vector3.one, 0.5f);
    }

    public void StopRotateEffect()
    {
        if (m_rotateTween != null)
        {
            m_rotateTween.Kill();
            m_rotateTween = null;
        }

        m_rotateTransform.DOScale(Vector3.zero, 0.5f);
    }
    #endregion

    #region Coroutines
    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();
        // The button sprite reappears only after the particle stops emitting.
        while (m_glowParticle.isEmitting == true)
        {
            yield return null;
        }

        m_buttonSprite.gameObject.SetActive(true);
    }

    private IEnumerator PlayGlowingAnimation()
    {
        //Reset color
        m_glowSprite.SetAlpha(1f);

        float currAlpha = 1f;
        bool fadeOut = true;
        while (true)
        {
            // The alpha changes by 0.5 per second. Going from 1 down to 0.5 takes one second, so a
            // full pulse takes about two.
            float changeValue = Time.deltaTime * 0.5f / 1f;

            //Tween alpha
            if (fadeOut == true)
            {
                currAlpha -= changeValue;
                // Any overshoot past a bound is clamped, and the direction flips.
                if (currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false;
                }
            }
            else
            {
                currAlpha += changeValue;
                if (currAlpha > 1f)
                {
                    currAlpha = 1f;
                    fadeOut = true;
                }
            }

            //Update color
            m_glowSprite.SetAlpha(currAlpha);

            yield return null;
        }
    }

    private IEnumerator CheckForLoginRoutine()
    {
        // The check runs every 3 seconds, so the mask can stay up for up to 3 seconds after
        // NeedsLogin turns false.
        while (ManagerBase<LiveOpsTokenHunt>.Instance.NeedsLogin == true)
        {
            yield return new WaitForSeconds(3f);
        }

        m_buttonMask.SetActive(false);
    }
    #endregion
}
