/*
 * Plays the gem pot reward sequence: the pot drops in, its lid shakes and lifts, and pearls spray
 * out from a pool of PotPearlDrop objects. Init loads the prefab, records the overlay's starting
 * alpha as its ceiling and prewarms the pool. Open restores full alpha and starts the coroutine
 * unless a run is already going. When no pearl is left active, the displayed gem total is synced
 * and the pot fades out. The one-shot end callback then runs and the popup closes itself.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GemPurchasePopUp : PopUpBase
{
    public event System.Action m_onEndAnimationCallback;

    public int m_initPoolList = 10;
    public GameObject m_parent;

    public tk2dBaseSprite m_lid;
    public tk2dBaseSprite m_potBody;
    public tk2dBaseSprite m_overlay;
    public tk2dBaseSprite m_gemAura;

    public ParticleSystem m_openLidParticle;

    public Transform m_dropPoint;
    public Transform m_landPoint;
    public Transform m_gemSproutPoint;

    public int m_numDrop = 25;


    private GameObject m_prefab;
    /// <summary>
    /// Created at the scene root, so the pooled pearls sit outside this popup's hierarchy.
    /// </summary>
    private GameObject m_container;
    private float m_maxOverlayAlpha;
    private bool m_isAnimating;
    private List<PotPearlDrop> m_poolList = new List<PotPearlDrop>();

    public override void Init()
    {
        m_prefab = (GameObject)Resources.Load("Objects/PotPearlDrop");
        m_container = new GameObject("PotPearlDrop");
        m_maxOverlayAlpha = m_overlay.color.a;

        PopulatePearlDrop();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        // A finished run leaves AlphaGroup at 0, so it is reset before each showing.
        AlphaGroup = 1;
        if (m_isAnimating == false) {
            StartCoroutine(PlayGemObtainAnimation());
        }
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        // Deactivating the object also stops the animation coroutine, so clearing the flag lets
        // the next Open start a fresh run.
        m_isAnimating = false;
        gameObject.SetActive(false);
        return true;
    }

    public void SetOnEndAnimationCallback(System.Action callback)
    {
        // Plain assignment replaces any handler already set. The handler is cleared after it runs
        // once.
        m_onEndAnimationCallback = callback;
    }

    private void PopulatePearlDrop()
    {
        for (int i = 0; i < m_initPoolList; i++) {
            SpawnPearDrop();
        }
    }

    private PotPearlDrop SpawnPearDrop()
    {
        GameObject pearlObj = Instantiate(m_prefab);

        pearlObj.transform.parent = m_container.transform;
        pearlObj.SetActive(false);

        var pearl = pearlObj.GetComponent<PotPearlDrop>();
        m_poolList.Add(pearl);
        return pearl;
    }

    public void SetOverlay(bool flag)
    {
        m_overlay.gameObject.SetActive(flag);
    }

    private PotPearlDrop GetPotPearl()
    {
        PotPearlDrop result = null;
        // Takes the last inactive pearl in the list, and grows the pool by one if none is free.
        // Activating the pearl before returning keeps the next call from handing out the same one.
        for (int i = 0; i < m_poolList.Count; i++) {
            if (m_poolList[i].gameObject.activeSelf == false) {
                result = m_poolList[i];
            }
        }

        if (result == null) {
            result = SpawnPearDrop();
        }

        result.gameObject.SetActive(true);
        return result;
    }

    /// <summary>
    /// Reads the pot body alpha, but writes the same alpha to the overlay, body, aura and lid.
    /// </summary>
    public float AlphaGroup
    {
        get { return m_potBody.color.a; }
        set {
            var alpha = value;
            OverlayAlpha = alpha;
            m_potBody.SetAlpha(alpha);
            m_gemAura.SetAlpha(alpha);
            m_lid.SetAlpha(alpha);
        }
    }

    public float OverlayAlpha
    {
        get { return m_overlay.color.a; }
        set
        {
            var alpha = value;
            // The overlay never goes above the alpha it had in Init. With a starting 0.6, setting
            // AlphaGroup to 1 leaves the overlay at 0.6 while the rest become opaque.
            if (alpha > m_maxOverlayAlpha) {
                alpha = m_maxOverlayAlpha;
            }
            m_overlay.SetAlpha(alpha);
        }
    }

    IEnumerator PlayGemObtainAnimation()
    {
        m_isAnimating = true;

        bool animationDone = false;

        // INIT ANIM
        m_parent.transform.SetPositionXY(m_dropPoint.position.x, m_dropPoint.position.y);
        m_lid.transform.SetLocalPositionXY(0, 0);
        m_gemAura.SetAlpha(0);

        // The pot falls from the drop point to the land point in 0.45 s. The coroutine polls the
        // flag each frame, then pauses 0.5 s.
        m_parent.transform.DOMoveY(m_landPoint.position.y, 0.45f, false).SetEase(Ease.InSine).OnComplete(() => {
            animationDone = true;
            AudioManager.Instance.PlaySFX(AudioDefination.CHEST_FALL);
        });

        while (!animationDone) {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // Light
        animationDone = false;
        DOTween.ToAlpha(() => m_gemAura.color, x => m_gemAura.color = x, 1, 1.3f);
        AudioManager.Instance.PlaySFX(AudioDefination.CHEST_SHAKE);

        // Shake
        Vector3 targetRot = new Vector3(0, 0, 20);
        // The 3 s lid shake overlaps the 1 s lift of 0.15 units, and only the lift's completion
        // moves the sequence on.
        m_lid.transform.DOShakeRotation(3, targetRot, 40, 180f);

        m_lid.transform.DOLocalMoveY(m_lid.transform.localPosition.y + 0.15f, 1f, false).SetEase(Ease.OutSine).OnComplete(() => {
            animationDone = true;
        });

        while (!animationDone) {
            yield return null;
        }

        m_lid.transform.DOMoveY(m_dropPoint.position.y, 0.2f, false);

        m_openLidParticle.Play();
        AudioManager.Instance.PlaySFX(AudioDefination.CHEST_ITEM_FLY);

        // Each pearl starts within 0.5 units of the sprout point's x and lands within 2 units of
        // the pot's x. With 25 drops, the pickup sound plays 13 times, on the even indexes.
        for (int i = 0; i < m_numDrop; i++) {
            if (i % 2 == 0) {
                AudioManager.Instance.PlaySFX(AudioDefination.GEM_PICKUP);
            }
            var minX = m_potBody.transform.position.x - 2;
            var maxX = m_potBody.transform.position.x + 2;
            var randX = Random.Range(minX, maxX);

            PotPearlDrop pearlDrop = GetPotPearl();

            Vector3 sproutPos = m_gemSproutPoint.position;
            sproutPos.x = Random.Range(m_gemSproutPoint.position.x - 0.5f, m_gemSproutPoint.position.x + 0.5f);

            pearlDrop.Init(sproutPos, randX);

            yield return new WaitForSeconds(0.01f);
        }

        bool completeAnimation = false;
        // Checks the whole pool every frame and moves on only once no pearl is active.
        while (completeAnimation == false) {
            completeAnimation = true;
            for (int i = 0; i < m_poolList.Count; i++) {
                if (m_poolList[i].gameObject.activeSelf) {
                    completeAnimation = false;
                    break;
                }
            }
            yield return null;
        }

        PlayerManager.Instance.MatchDisplayGem();

        yield return new WaitForSeconds(0.5f);


        completeAnimation = false;
        // Fades the whole group to 0 over 1 s before clearing the flag, running the callback and
        // closing.
        DOTween.To(() => AlphaGroup, x => AlphaGroup = x, 0, 1).OnComplete(() => {
            completeAnimation = true;
        });

        while (!completeAnimation) {
            yield return null;
        }

        m_isAnimating = false;

        if (m_onEndAnimationCallback != null) {
            m_onEndAnimationCallback();
            m_onEndAnimationCallback = null;
        }
        
        StageManagerUI.Instance.ClosePopUp();
    }
}
