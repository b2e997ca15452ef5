/*
 * Event button for the Christmas cookie event. SetActive shows it, optionally revealing the sprite
 * only after a glow particle burst, then checks the reminder badge and starts an endless alpha
 * pulse on the glow sprite. OnReceivePoint gives a scale punch, and a tap opens the main Christmas
 * popup.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ChristmasButtonUI : ButtonBase {

    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;
    public ReminderUIScript m_reminder;

    /// <summary>
    /// Non-null while a punch is playing; used to stop punches from overlapping.
    /// </summary>
    private Tween m_punchShakeTween;

    private bool m_showWithGlow;
    private EvtChristmasCollectCookie m_evtMission;

    public override void Init()
    {
        base.Init();

        gameObject.SetActive(false);
        m_reminder.gameObject.SetActive(false);
    }

    //是否带光效.
    public void ShowWithGlow(bool flag)
    {
        // Takes effect only on the next SetActive(true).
        m_showWithGlow = flag;
    }

    //显示和隐藏 Start.
    public void SetActive(bool flag)
    {
        // Deactivating the object also stops its running coroutines, so each SetActive(true)
        // starts a fresh pulse.
        gameObject.SetActive(flag);

        //处理开关事项.
        if (flag)
        {
            if (m_showWithGlow)
            {
                m_buttonSprite.gameObject.SetActive(false);
                StartCoroutine(PlayGlowParticle());
            }
            else
            {
                m_buttonSprite.gameObject.SetActive(true);
            }

            CheckReminder();
            StartCoroutine(PlayGlowingAnimation());
        }
    }

    //提醒.
    public void CheckReminder()
    {
        // The mission is looked up lazily on the first check and cached afterwards.
        if(m_evtMission == null)
        {
            EventMission eventMission;
            ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out eventMission);
            if(eventMission != null)
            {
                m_evtMission = eventMission as EvtChristmasCollectCookie;
            }
        }

        //活动服装已全部购买.
        if (m_evtMission.AllEventDressPurchased)
        {
            // Once every event dress is bought only a claimable mini chest shows the badge; before
            // that a claimable mini chest or dress set does.
            if (m_evtMission.CanClaimMiniChest)
            {
                m_reminder.ActivateReminder();
                return;
            }
        }
        else
        {
            //可以领取小宝箱.
            if (m_evtMission.CanClaimMiniChest || m_evtMission.CanClaimEventDressSet)
            {
                m_reminder.ActivateReminder();
                return;
            }
        }

        // Reached when no claimable reward was found.
        m_reminder.DeactivateReminder();
    }

    //按钮点击效果.
    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayChristmasMainPopUp();
    }

    //得到圣诞点数的接口.
    public void OnReceivePoint()
    {
        if(m_punchShakeTween == null)
        {
            Vector3 punchPowerVector = new Vector3(1.05f, 1.05f, 1f);

            // Scale punch of 1.05 on x and y for 0.3 seconds with 3 vibrations; OnComplete clears
            // the field, so points received during a punch add no extra shake.
            m_punchShakeTween = this.transform.DOPunchScale(punchPowerVector, 0.3f, 3).OnComplete(()=> {
                m_punchShakeTween = null;
            });
        }
    }

    //光效粒子播放.
    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();

        while (true)
        {
            // The button sprite stays hidden until the particle system stops emitting.
            if (!m_glowParticle.isEmitting)
                break;
            yield return null;
        }

        m_buttonSprite.gameObject.SetActive(true);
    }

    //光效系统.
    private IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1f);
        float currAlpha = 1f;
        bool fadeOut = true;

        //更新循环.
        while (true)
        {
            // Alpha moves 0.5 per second between 0.5 and 1, so each fade takes about one second;
            // at 60 frames per second one step is about 0.0083.
            float value = Time.deltaTime * 0.5f / 1f;
            if (fadeOut)
            {
                currAlpha -= value;
                if(currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false;
                }
            }
            else
            {
                currAlpha += value;
                if (currAlpha > 1f)
                {
                    currAlpha = 1f;
                    fadeOut = true;
                }
            }

            m_glowSprite.SetAlpha(currAlpha);
            yield return null;
        }
    }

}
