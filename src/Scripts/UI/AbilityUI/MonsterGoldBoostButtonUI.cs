/*
 * Drives the side button for the monster gold boost power-up. Init caches the power-up from
 * AbilityManager, subscribes to its activation event and timer callbacks, moves the button
 * off-screen and hides it. A click opens an ads prompt only while the boost is inactive and its
 * timer has no duration left. A successful view activates the boost, shows the active icon and
 * countdown, and saves. The per-second callback refreshes the text until completion restores the
 * inactive icon.
 */
using UnityEngine;
using DG.Tweening;

public class MonsterGoldBoostButtonUI : ButtonBase
{
    public tk2dSpriteData m_activateSprite;
    public tk2dSpriteData m_deactivateSprite;

    [HideInInspector]
    public bool               isShowing;

    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_timerText;

    MonsterGoldBoostPowerUp m_powerUp;

    Vector3 m_oriPosition;
    Vector3 m_offScreenPosition;

    public override void Init()
    {
        base.Init();

        // The cast assumes AbilityManager's field holds a MonsterGoldBoostPowerUp; any other type
        // throws InvalidCastException here.
        m_powerUp = (MonsterGoldBoostPowerUp)ManagerBase<AbilityManager>.Instance.m_monsterGoldBoostPowerUp;

        ManagerBase<AbilityManager>.Instance.m_onPowerUpActivate += OnPowerUpActivated;

        m_oriPosition = transform.position;
        // The hidden spot is 1.274 units right of the position recorded at Init, so Init must run
        // while the button sits where it is shown; x 3.0 gives 4.274.
        m_offScreenPosition = m_oriPosition + (Vector3.right * 1.274f);
        transform.SetPositionX(m_offScreenPosition.x);

        m_powerUp.m_activationTime.SetUpdateSecondCallback(UpdateOnSec);
        m_powerUp.m_activationTime.SetUpdateCompleteCallback(UpdateComplete);

        SetActiveTimer(false);
        gameObject.SetActive(false);
    }

    void OnPowerUpActivated(PowerUp powerUp)
    {
        // The event fires for every power-up, so the reference check limits the reaction to this
        // boost.
        if(m_powerUp == powerUp)
        {
            SetActiveTimer(true);
        }
    }

    public void SetActive(bool flag)
    {
        isShowing = flag;
        gameObject.SetActive(flag);
    }

    void Animate(bool flag)
    {
        if(flag)
        {
            gameObject.SetActive(true);
            // DOComplete finishes any running move first; the collider is enabled only after
            // sliding in and disabled before sliding out, so clicks never land mid-move.
            transform.DOComplete();
            transform.DOMoveX(m_oriPosition.x, 0.5f).OnComplete(delegate()
            {
                EnableCollider(true);
            });
        }
        else
        {
            EnableCollider(false);
            transform.DOComplete();
            transform.DOMoveX(m_offScreenPosition.x, 0.5f).OnComplete(delegate() {
                gameObject.SetActive(false);
            });
        }
    }

    void EnableCollider(bool flag)
    {
        m_boxCollider.enabled = flag;
    }

    void UpdateOnSec()
    {
        m_timerText.text = m_powerUp.m_activationTime.DisplayMinuteType();
    }

    void UpdateComplete()
    {
        SetActiveTimer(false);
    }

    public void OnClick()
    {
        // Blocks a second ad prompt while the boost runs or time remains on its timer.
        if(ManagerBase<AbilityManager>.Instance.m_monsterGoldBoostPowerUp.IsActivate || ManagerBase<AbilityManager>.Instance.m_monsterGoldBoostPowerUp.m_activationTime.GetDuration() > 0.0f)
        {
            return;
        }

        ManagerBase<StageManagerUI>.Instance.DisplayAdsPrompt(ManagerBase<AbilityManager>.Instance.m_monsterGoldBoostPowerUp, SuccesffulyViewAds, StageManagerUI.POP_STYLE.Stack);
    }


    void SetActiveTimer(bool flag)
    {
        if(flag)
        {
            m_iconSprite.SetSprite(m_activateSprite.SpriteName);
        }
        else
        {
            m_iconSprite.SetSprite(m_deactivateSprite.SpriteName);
        }

        m_timerText.gameObject.SetActive(flag);
    }

    void SuccesffulyViewAds(bool success)
    {
        if(success)
        {
            ManagerBase<AbilityManager>.Instance.ActivateMonsterGoldBoost();
            SetActiveTimer(true);
            // Fills the timer text at once instead of waiting for the first per-second callback.
            UpdateOnSec();

            SaveSystem.SaveGame(false);
        }
    }
}
