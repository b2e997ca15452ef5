using DG.Tweening;
using UnityEngine;

// One of the three fairies (red, green, blue) that hover beside the girl and shoot at the monster on a tap.
// The red one comes with the first fairy tutorial, the green and blue ones when they are awakened (PlayerManager.UnlockFairy).
public class PlayerFairy : MonoBehaviour
{
    public CREATURE_TYPE m_type;
    public tk2dSprite m_fairySprite;
    public string m_fairyEvolvedSprite;
    public GameObject m_wings;
    public ParticleSystem m_sparkParticle;
    public ParticleSystem m_learnAuraParticle;

    public float m_hoverHeight = 0.1f;
    public float m_hoverSpeed = 2f;

    [HideInInspector]
    public bool m_fairyUnlock;

    // caught in a monster's dark ball: her next shot needs a dodge (PlayerCreature.CheckHitResult)
    [HideInInspector]
    public bool m_isDisable;

    [HideInInspector]
    public bool disableMovement;

    private Vector3 m_idlePos;
    private bool m_isSpawning;

    private void Awake()
    {
        m_idlePos = transform.localPosition;
    }

    private void Start()
    {
        TutorialManager tutorialManager = ManagerBase<TutorialManager>.Instance;
        if (m_type == CREATURE_TYPE.TypeA ? tutorialManager.m_prefixRedFairyIntro : tutorialManager.m_prefixAwakenFairy)
        {
            m_fairyUnlock = true;
        }

        if (ManagerBase<CreatureManager>.Instance.PurchasedKeepersOfTheLight)
        {
            EvolveFairy();
        }

        gameObject.SetActive(m_fairyUnlock);
    }

    private void Update()
    {
        if (m_isSpawning || disableMovement)
        {
            return;
        }

        Vector3 pos = m_idlePos;
        pos.y += Mathf.Sin(Time.time * m_hoverSpeed + (int)m_type) * m_hoverHeight;
        pos.z = transform.localPosition.z;
        transform.localPosition = Vector3.Lerp(transform.localPosition, pos, Time.deltaTime * 5f);
    }

    // flies out of the girl to her place
    public void Spawn(Vector3 pos)
    {
        gameObject.SetActive(true);
        pos.z = transform.position.z;
        transform.position = pos;

        m_isSpawning = true;
        transform.DOLocalMove(m_idlePos, 1f).OnComplete(() => m_isSpawning = false);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_SPAWN);
    }

    public void ActivateFairyWings(bool flag)
    {
        m_wings.SetActive(flag);
    }

    public void PlaySpark()
    {
        m_sparkParticle.Play();
    }

    public void PlayLearnAuraParticle()
    {
        m_learnAuraParticle.Play();
    }

    // Keepers of the Light
    public void EvolveFairy()
    {
        m_fairySprite.SetSprite(m_fairyEvolvedSprite);
    }
}
