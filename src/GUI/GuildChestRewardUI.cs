/*
 * Plays a guild chest reward popup. The chest drops and shakes, then opens. Ball particles burst
 * from its glow and fly off screen, and the rewarded materials are laid out in a grid inside a
 * frame. Each material is shown when its falling particle effect finishes. Init fills pools of
 * ball particles, material item views and fall effects, which are reused on each opening and only
 * hidden by ClearAllObjs. SetMaterialRewardObjs must be called before Open, because the coroutine
 * reads the list it stores. m_isChestRewardAnimating blocks closing until every reward has
 * appeared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GuildChestRewardUI : PopUpBase
{
    public tk2dSprite m_chestBoxSprite;
    public GameObject m_glowGO;

    [Header ("Reward Panel Group")]
    public GameObject m_rewardPanel;
    public tk2dSlicedSprite m_frameSprite;
    public GameObject m_itemFallParticleEffectPrefab;
    public GameObject m_materialItemPrefab;
    public GameObject m_ballParticlePrefab;
    public tk2dUIItem m_overlayUIItem;

    // For reward purpose only
    [HideInInspector]
    public List<GameObject> m_ballParticleList = new List<GameObject>();
    [HideInInspector]
    public List<ItemFallParticleEffect> m_itemFallParticleList = new List<ItemFallParticleEffect>();
    [HideInInspector]
    public List<MaterialPurchaseItemUI> m_materialPurchaseItemList = new List<MaterialPurchaseItemUI>();
    private List<MaterialRewardObj> m_materialRewards = new List<MaterialRewardObj>();
    /// <summary>
    /// World-unit size of one grid cell, set in Init from the pixel sizes below divided by 100.
    /// </summary>
    private float m_matSpriteUnitWidth;
    private float m_matSpriteUnitHeight;
    private float m_materialSpriteWidth = 110f;
    private float m_materialSpriteHeight = 120f;
    /// <summary>
    /// Both the column count of the reward grid and the starting size of each pool.
    /// </summary>
    private int m_maxItemInRow = 5;
    /// <summary>
    /// True from Open until the coroutine has revealed every item; Close and OnClickClose refuse to
    /// act while it is set.
    /// </summary>
    public bool m_isChestRewardAnimating = false;
    private bool m_chestOpenSprite = false;
    
    public bool OpenSprite
    {
        get
        {
            return m_chestOpenSprite;
        }
        // Switching the sprite also toggles the glow, so the glow only shows while the chest is
        // open.
        set
        {
            m_chestOpenSprite = value;
            if (!m_chestOpenSprite)
            {
                m_chestBoxSprite.SetSprite ("ui_guild_chest_01");
                m_glowGO.SetActive (false);
            }
            else
            {
                m_chestBoxSprite.SetSprite ("ui_guild_chest_02");
                m_glowGO.SetActive (true);
            }
        }
    }

    public override void Init()
    {        
        // Unity Unit per each item
        m_matSpriteUnitWidth = m_materialSpriteWidth /  100f;
        m_matSpriteUnitHeight = m_materialSpriteHeight / 100f;

        for (int i = 0; i < m_maxItemInRow; i++ )
        {   
            SpawnFallParticle(false);
            SpawnMaterialPurchaseItemUI(false);
            SpawnBallParticle(false);
        }

        // The popup stays hidden until Open.
        gameObject.SetActive (false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        m_isChestRewardAnimating = true;
        gameObject.SetActive (true);
        // Resets to the closed chest in case the last opening left it open.
        OpenSprite = false;

        StartCoroutine (ChestRewardAnimRoutine ());
    }

    public void SetMaterialRewardObjs(List<MaterialRewardObj> rewardObjs)
    {
        // Stores the caller's list itself, so it should not change while the animation runs.
        m_materialRewards = rewardObjs;
    }
    
    public override void Focus()
    {
    }

    public override bool Close()
    {
        // Returning false keeps the popup open while the animation is still running.
        if (m_isChestRewardAnimating)
        {
            return false;
        }
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        // Hides the pooled objects so the next Open starts from an empty panel.
        ClearAllObjs ();
        gameObject.SetActive (false);
        return true;
    }

    public void OnClickClose()
    {
        if (m_isChestRewardAnimating)
        {
            return;
        }
        // Closing goes through the stage UI manager rather than calling Close here.
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    private IEnumerator ChestRewardAnimRoutine()
    {
        m_frameSprite.gameObject.SetActive(false);
        m_rewardPanel.SetActive (true);
        // Puts the chest high in local space, then tweens its world Y down to -3.8 over 0.5s; the
        // 0.75s wait covers the fall plus a short pause.
        m_chestBoxSprite.gameObject.transform.SetLocalPositionY (10f);
        m_chestBoxSprite.gameObject.transform.DOMoveY (-3.8f, 0.5f).SetEase (Ease.Linear);
        yield return new WaitForSeconds (0.75f);

        ManagerBase<AudioManager>.Instance.PlaySFX (AudioDefination.CHEST_SHAKE);
        Vector3 targetRot = new Vector3 (0f, 0f, 25f);
        // One second of shaking, up to 25 degrees around Z, 40 vibrations, full randomness, timed
        // to match the wait after it.
        m_chestBoxSprite.gameObject.transform.DOShakeRotation (1f, targetRot, 40, 180f);
        yield return new WaitForSeconds (1f);

        OpenSprite = true;

        int itemCount = m_materialRewards.Count;

        int particleToShow = itemCount;
        float xPos = 0f;
        float yPos = 0f;
        Vector3 posCache = Vector3.zero;
        float dist = 2f;
        Transform[] ballParticleCache = new Transform[particleToShow];

        for (int i = 0; i < particleToShow; i++ )
        {
            // A new particle is added at index Count, which equals i here, so the indexing below
            // always finds it.
            if (i > m_ballParticleList.Count - 1)   // when particle pool cannot meet demand by item count, spawn new particle (unlikely to happen)
            {   
                SpawnBallParticle(true);
            }
            else
            {
                m_ballParticleList[i].SetActive (true);
            }

            m_ballParticleList[i].transform.position = m_glowGO.transform.position;

            // Picks an angle between 20 and 180 degrees and a distance between 1 and 2 units, so
            // each ball scatters upward or to the left of the glow.
            float angle = UnityEngine.Random.Range (20f, 180f) * Mathf.Deg2Rad;

            xPos = m_ballParticleList[i].transform.position.x + Mathf.Cos (angle) * UnityEngine.Random.Range (dist * 0.5f, dist);
            yPos = m_ballParticleList[i].transform.position.y + Mathf.Sin (angle) * UnityEngine.Random.Range (dist * 0.5f, dist);

            posCache.x = xPos;
            posCache.y = yPos;
            posCache.z = m_ballParticleList[i].transform.position.z;

            ballParticleCache[i] = m_ballParticleList[i].transform;

            m_ballParticleList[i].transform.DOMove (posCache, 0.2f).SetEase (Ease.OutQuad);
        }

        ManagerBase<AudioManager>.Instance.PlaySFX (AudioDefination.CHEST_ITEM_FLY);
        yield return new WaitForSeconds (0.5f);

        for (int i = 0; i < ballParticleCache.Length; i++ )
        {
            // Each ball then rises to Y 15 one after another, 0.05s apart.
            ballParticleCache[i].DOMoveY (15f, 0.5f).SetEase (Ease.InBack);
            yield return new WaitForSeconds (0.05f);
        }

        // Row Calculation
        int row = 0;
        // Rounds the row count up: 7 items give 1.4, so 2 rows; 5 items give exactly 1 row; 0
        // items give 0 rows and a zero-sized frame.
        float floatRow = (float)itemCount / (float)m_maxItemInRow;
        float remainder = floatRow - (int)floatRow;
        row = (int)floatRow;
        if (remainder > 0f)
        {
            row ++;
        }

        m_frameSprite.gameObject.SetActive (true);
        float dimensionX = itemCount * m_materialSpriteWidth;
        float dimensionY = row * m_materialSpriteHeight;
        // With more than five items the width is capped at one full row, e.g. 7 items make a 550
        // by 240 frame.
        if (itemCount > m_maxItemInRow)
        {
            dimensionX = m_materialSpriteWidth * m_maxItemInRow;
        }

        m_frameSprite.SetDimensionX (dimensionX);
        m_frameSprite.SetDimensionY (dimensionY);

        // Starting point
        Vector3 startPoint = m_frameSprite.transform.position;
        // Moves from the frame centre to the centre of the top-left cell. For 550 by 240 that is x
        // minus (2.75 - 0.55) = 2.2 and y plus (1.2 - 0.6) = 0.6. z is one unit nearer than the
        // frame.
        startPoint.x -= dimensionX / 100f * 0.5f - m_matSpriteUnitWidth * 0.5f;
        startPoint.y += dimensionY / 100f * 0.5f - m_matSpriteUnitHeight * 0.5f;
        startPoint.z = m_frameSprite.transform.position.z - 1f;

        int xCount = 0;
        int yCount = 0;
        GameObject[] materialItemCache = new GameObject[m_materialRewards.Count];

        for (int i = 0; i < m_materialRewards.Count; i++)
        {
            if (i > m_materialPurchaseItemList.Count - 1)   // when pool cannot meet demand by item count, spawn new item (unlikely to happen)
            {
                SpawnMaterialPurchaseItemUI (false);
            }
            else
            {
                // Pooled items are hidden here, and new ones are spawned hidden, so each item
                // appears only when its fall effect reports back.
                m_materialPurchaseItemList[i].gameObject.SetActive (false);
            }

            // Wraps to the next row after five columns; rows step down by one cell height.
            if (xCount == m_maxItemInRow)
            {
                xCount = 0;
                yCount++;
            }

            m_materialPurchaseItemList[i].SetMaterial (m_materialRewards[i].m_id, m_materialRewards[i].m_amount);
            m_materialPurchaseItemList[i].transform.position = new Vector3 (startPoint.x + xCount * m_matSpriteUnitWidth, startPoint.y - yCount * m_matSpriteUnitHeight, startPoint.z);
            materialItemCache[i] = m_materialPurchaseItemList[i].gameObject;
            xCount ++;
        }
        int lootIndex = 0;

        for (int i = 0; i < m_materialRewards.Count; i++)
        {
            if (i > m_itemFallParticleList.Count - 1)
            {
                SpawnFallParticle (true);
            }
            else
            {
                m_itemFallParticleList[i].gameObject.SetActive (true); 
            }

            // Each callback reveals the next item in order using the shared lootIndex, whichever
            // effect fired it; effects start 0.15s apart.
            m_itemFallParticleList[i].Play (materialItemCache[i].transform.position, () =>
            {
                ManagerBase<AudioManager>.Instance.PlaySFX (AudioDefination.OBTAIN_VENDORITEMS);
                materialItemCache[lootIndex].SetActive (true);
                lootIndex ++;
            });
            yield return new WaitForSeconds (0.15f);
        }

        // Waits until every callback has fired. With no rewards the loop exits at once, and the
        // flag clears straight away.
        while (lootIndex < itemCount)
        {
            yield return null; // wait as long as necessary
        }

        m_isChestRewardAnimating = false;
    }

    public void ClearAllObjs()
    {
        // Only deactivates objects; nothing is destroyed, so the pools keep growing to the largest
        // reward count seen.
        for (int i = 0; i < m_ballParticleList.Count; i++)
        {
            m_ballParticleList[i].SetActive (false);
        }
        for (int i = 0; i < m_materialPurchaseItemList.Count; i++)
        {
            m_materialPurchaseItemList[i].gameObject.SetActive (false);
        }
        for (int i = 0; i < m_itemFallParticleList.Count; i++)
        {
            m_itemFallParticleList[i].gameObject.SetActive (false);
        }
        m_rewardPanel.SetActive (false);
    }

    private GameObject SpawnBallParticle(bool isActive)
    {
        GameObject obj = null;
        // The prefab is switched on only for the Instantiate, so the copy is created active and
        // runs Awake at once. Its requested active state is applied after, and the prefab itself
        // is switched off again.
        m_ballParticlePrefab.SetActive (true);
        GameObject objGO = Instantiate (m_ballParticlePrefab, transform);
        objGO.SetActive (isActive);
        // Vector3.back sets local z to -1, one unit in front of the parent.
        objGO.transform.localPosition = Vector3.back;

        obj = objGO;
        m_ballParticleList.Add (objGO);
        m_ballParticlePrefab.SetActive (false);

        return obj;
    }

    private MaterialPurchaseItemUI SpawnMaterialPurchaseItemUI(bool isActive)
    {
        MaterialPurchaseItemUI obj = null;
        m_materialItemPrefab.SetActive (true);
        // Material items are parented to the frame, so they draw in front of it and move with it.
        GameObject objGO = Instantiate (m_materialItemPrefab, m_frameSprite.transform);
        objGO.SetActive (isActive);
        objGO.transform.localPosition = Vector3.back;

        obj = objGO.GetComponent<MaterialPurchaseItemUI>();
        m_materialPurchaseItemList.Add (obj);
        m_materialItemPrefab.SetActive (false);

        return obj;
    }

    private ItemFallParticleEffect SpawnFallParticle(bool isActive)
    {
        ItemFallParticleEffect obj = null;
        m_itemFallParticleEffectPrefab.SetActive (true);
        GameObject objGO = Instantiate (m_itemFallParticleEffectPrefab, transform);
        objGO.SetActive (isActive);
        objGO.transform.localPosition = Vector3.back;

        // Assumes the prefab carries an ItemFallParticleEffect, whose Play is used by the
        // coroutine.
        obj = objGO.GetComponent<ItemFallParticleEffect>();
        m_itemFallParticleList.Add (obj);
        m_itemFallParticleEffectPrefab.SetActive (false);

        return obj;
    }
}
