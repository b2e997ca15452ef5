/*
 * Clickable cookie pinned to a player fairy for the cookie event. Init hides it, and Play attaches
 * it to that fairy's transform and shows it. The first click plays a particle, reports to the
 * event mission and despawns once the particle ends.
 */
using System.Collections;
using UnityEngine;

public class FairyCookie : MonoBehaviour, IFlyingBonusHandler
{
    public bool m_isInScreen;

    public GameObject m_spriteObjGO;

    public ParticleSystem m_clickParticle;

    public tk2dSprite m_iconSprite;

    [HideInInspector]
    public CREATURE_TYPE m_fairyType;

    private EvtChristmasCollectCookie m_eventMission;

    /// <summary>
    /// Blocks repeated clicks until the next Play.
    /// </summary>
    private bool m_clicked = false;

    public void Init(EvtChristmasCollectCookie eventMission)
    {
        m_eventMission = eventMission;
        base.gameObject.SetActive(false);
    }

    public void Play(CREATURE_TYPE fairyType)
    {
        m_fairyType = fairyType;
        PlayerFairy fairy = ManagerBase<PlayerManager>.Instance.GetFairy(m_fairyType);
        base.transform.parent = fairy.transform;
        base.transform.localPosition = new Vector3(0.3f, 0.4f, -5f);
        // While prestiging, the cookie stays hidden but is still flagged as on screen.
        if (!ManagerBase<PrestigeManager>.Instance.isPrestiging)
        {
            base.gameObject.SetActive(true);
        }
        m_spriteObjGO.SetActive(true);
        m_isInScreen = true;
        m_clicked = false;
    }

    public void OnClick()
    {
        if (!m_clicked)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP, 0);
            StartCoroutine(OnClickRoutine());
        }
    }

    private void Despawn()
    {
        m_isInScreen = false;
        base.gameObject.SetActive(false);
    }

    private IEnumerator OnClickRoutine()
    {
        m_clicked = true;
        m_clickParticle.Play();
        m_spriteObjGO.SetActive(false);
        m_eventMission.OnClickFairyCookie(this);
        while (m_clickParticle.IsAlive())
        {
            yield return null;
        }
        Despawn();
    }
}
