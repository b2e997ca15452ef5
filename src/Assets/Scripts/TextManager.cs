/*
 * Keeps one reusable pool of floating text objects for each of four text kinds (normal, critical,
 * dodge, charge), plus a single animated charge-attack text set in the Inspector. InitManager
 * calls PopulatePool, which creates a parent container, loads one prefab per kind from Resources
 * and pre-creates the configured number of inactive instances. SpawnText takes a free instance
 * through GetObject, activates it and hands it the position and optional text. When no instance of
 * that kind is free, GetObject creates a new one and adds it to the pool. ReturnObject marks an
 * instance free again and deactivates it so the next request can reuse it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextManager : ManagerBase<TextManager>
{

    /// <summary>
    /// Parent for every pooled text, created by PopulatePool. The Instantiate helpers reparent
    /// under it, so it must exist before any of them runs.
    /// </summary>
    [HideInInspector] public GameObject m_textPoolContainer;

    /// <summary>
    /// Number of instances pre-created per kind. Zero leaves that pool empty, and GetObject then
    /// creates instances one at a time as they are requested.
    /// </summary>
    public int m_normalTxtPreloadCount = 100;
    public int m_criticalTxtPreloadCount = 100;
    public int m_dodgeTxtPreloadCount = 10;
    public int m_chargeTxtPreloadCount = 2;

    /// <summary>
    /// Only this one instance exists, so each SpawnChargeAtkAnimateTextDamage call re-sets it
    /// rather than adding a second animation.
    /// </summary>
    public AnimateTextDamage m_chargeAtkAnimateTextDamage;

    private GameObject m_normalTextDamagePrefab;
    private GameObject m_criticalTextDamagePrefab;
    private GameObject m_dodgeTextPrefab;
    private GameObject m_chargeTextPrefab;

    /// <summary>
    /// Each list holds every instance created for its kind, whether free or in use; the TextDamage
    /// m_pooled flag marks the free ones. Nothing in this class removes entries, so a list only
    /// grows.
    /// </summary>
    private List<TextDamage> m_normalTextDamagePool = new List<TextDamage>();
    private List<TextDamage> m_criticalTextDamagePool = new List<TextDamage>();
    private List<TextDamage> m_dodgeTextPool = new List<TextDamage>();
    private List<TextDamage> m_chargeTextPool = new List<TextDamage>();

    protected override void InitManager()
    {
        PopulatePool();
    }

    protected override void StartManager()
    {

    }

    /// <summary>
    /// Each call creates another container and appends another full batch to every pool, on top of
    /// whatever the lists already hold.
    /// </summary>
    public void PopulatePool()
    {
        //Set the text container
        m_textPoolContainer = new GameObject("TextPoolContainer");

        //Load prefabs once
        m_normalTextDamagePrefab = (GameObject)Resources.Load("Texts/NormalDamage");
        // Paths are resolved inside a Resources folder. If an asset is not found, its field stays
        // null and the matching Instantiate helper fails on first use.
        m_criticalTextDamagePrefab = (GameObject)Resources.Load("Texts/CriticalDamage");
        m_dodgeTextPrefab = (GameObject)Resources.Load("Texts/Dodge");
        m_chargeTextPrefab = (GameObject)Resources.Load("Texts/ChargeDamage");

        TextDamage textDmg = null;

        //Populate normal text damage pool
        for (int i = 0; i < m_normalTxtPreloadCount; i++)
        {
            textDmg = InstantiateNormalDamageTxt();
            m_normalTextDamagePool.Add(textDmg);
        }

        //Populate critical text damage pool
        for (int i = 0; i < m_criticalTxtPreloadCount; i++)
        {
            textDmg = InstantiateCriticalDamageTxt();
            m_criticalTextDamagePool.Add(textDmg);
        }

        //Populate dodge text pool
        for (int i = 0; i < m_dodgeTxtPreloadCount; i++)
        {
            textDmg = InstantiateDodgeTxt();
            m_dodgeTextPool.Add(textDmg);
        }

        //Populate charge text pool
        for (int i = 0; i < m_chargeTxtPreloadCount; i++)
        {
            textDmg = InstantiateChargeTxt();
            m_chargeTextPool.Add(textDmg);
        }
    }

    /// <summary>
    /// With pool true the object starts inactive, marked free and owned by the pool. With pool
    /// false it starts active, in use and not pool-owned. Every caller in this class uses the
    /// default true.
    /// </summary>
    private TextDamage InstantiateNormalDamageTxt(bool pool = true)
    {

        GameObject textDmgGo = Instantiate(m_normalTextDamagePrefab);
        textDmgGo.SetActive(!pool);
        // Assigning parent this way keeps the object's world position, so the container only
        // groups the objects in the hierarchy.
        textDmgGo.transform.parent = m_textPoolContainer.transform;

        TextDamage textDmg = textDmgGo.GetComponent<TextDamage>();
        textDmg.m_pooled = pool;
        textDmg.m_isBelongToPool = pool;

        return textDmg;

    }

    private TextDamage InstantiateCriticalDamageTxt(bool pool = true)
    {

        GameObject textDmgGo = Instantiate(m_criticalTextDamagePrefab);
        textDmgGo.SetActive(!pool);
        textDmgGo.transform.parent = m_textPoolContainer.transform;

        TextDamage textDmg = textDmgGo.GetComponent<TextDamage>();
        textDmg.m_pooled = pool;
        textDmg.m_isBelongToPool = pool;

        return textDmg;
    }

    private TextDamage InstantiateDodgeTxt(bool pool = true)
    {

        GameObject textDmgGo = Instantiate(m_dodgeTextPrefab);
        textDmgGo.SetActive(!pool);
        textDmgGo.transform.parent = m_textPoolContainer.transform;

        TextDamage textDmg = textDmgGo.GetComponent<TextDamage>();
        textDmg.m_pooled = pool;
        textDmg.m_isBelongToPool = pool;

        return textDmg;
    }

    private TextDamage InstantiateChargeTxt(bool pool = true)
    {

        GameObject textDmgGo = Instantiate(m_chargeTextPrefab);
        textDmgGo.SetActive(!pool);
        textDmgGo.transform.parent = m_textPoolContainer.transform;

        TextDamage textDmg = textDmgGo.GetComponent<TextDamage>();
        textDmg.m_pooled = pool;
        textDmg.m_isBelongToPool = pool;

        return textDmg;
    }

    /// <summary>
    /// Animate Text in the Ui Layer. Maximum 1 can be animated at a time
    /// </summary>
    public void SpawnChargeAtkAnimateTextDamage(Vector3 pos,
        BigNumber totalDamage, float animTime)
    {
        m_chargeAtkAnimateTextDamage.SetText(pos, totalDamage, animTime);
    }

    /// <summary>
    /// The text is passed by reference straight through to TextDamage.SetText, which is handed the
    /// same variable.
    /// </summary>
    public void SpawnText(ref string text, TEXT_TYPE type, Vector3 pos)
    {

        TextDamage textDmg = GetObject(type);
        textDmg.SetText(pos, ref text);

    }

    public void SpawnText(TEXT_TYPE type, Vector3 pos)
    {

        TextDamage textDmg = GetObject(type);
        textDmg.SetText(pos);

    }

    /// <summary>
    /// Scans the pool for the requested kind from index 0 and takes the first free instance, so a
    /// request costs time linear in the pool size. The instance is flagged in use and activated
    /// before it is returned.
    /// </summary>
    private TextDamage GetObject(TEXT_TYPE type)
    {
        switch (type)
        {
            case TEXT_TYPE.Normal:

                //Get Unused objects
                for (int i = 0; i < m_normalTextDamagePool.Count; i++)
                {
                    if (m_normalTextDamagePool[i].m_pooled)
                    {
                        m_normalTextDamagePool[i].m_pooled = false;
                        m_normalTextDamagePool[i].gameObject.SetActive(true);
                        return m_normalTextDamagePool[i];
                    }
                }

                //Give out new objects
                TextDamage textDmg = InstantiateNormalDamageTxt();
                // Reached only when every instance of the kind is in use. Example: with 100 normal
                // texts preloaded and all 100 showing, the 101st request creates one more and the
                // list grows to 101. The new instance keeps m_isBelongToPool true, so it is pooled
                // like the preloaded ones.
                textDmg.m_pooled = false;
                textDmg.gameObject.SetActive(true);
                m_normalTextDamagePool.Add(textDmg);
                return textDmg;

            case TEXT_TYPE.Critical:

                //Get Unused objects
                for (int i = 0; i < m_criticalTextDamagePool.Count; i++)
                {
                    if (m_criticalTextDamagePool[i].m_pooled)
                    {
                        m_criticalTextDamagePool[i].m_pooled = false;
                        m_criticalTextDamagePool[i].gameObject.SetActive(true);
                        return m_criticalTextDamagePool[i];
                    }
                }

                //Give out new objects
                TextDamage criticalTextDmg = InstantiateCriticalDamageTxt();
                criticalTextDmg.m_pooled = false;
                criticalTextDmg.gameObject.SetActive(true);
                m_criticalTextDamagePool.Add(criticalTextDmg);
                return criticalTextDmg;

            case TEXT_TYPE.Dodge:

                //Get Unused objects
                for (int i = 0; i < m_dodgeTextPool.Count; i++)
                {
                    if (m_dodgeTextPool[i].m_pooled)
                    {
                        m_dodgeTextPool[i].m_pooled = false;
                        m_dodgeTextPool[i].gameObject.SetActive(true);
                        return m_dodgeTextPool[i];
                    }
                }

                //Give out new objects
                TextDamage dodgeTextDmg = InstantiateDodgeTxt();
                dodgeTextDmg.m_pooled = false;
                dodgeTextDmg.gameObject.SetActive(true);
                m_dodgeTextPool.Add(dodgeTextDmg);
                return dodgeTextDmg;

            case TEXT_TYPE.Charge:

                //Get Unused objects
                for (int i = 0; i < m_chargeTextPool.Count; i++)
                {
                    if (m_chargeTextPool[i].m_pooled)
                    {
                        m_chargeTextPool[i].m_pooled = false;
                        m_chargeTextPool[i].gameObject.SetActive(true);
                        return m_chargeTextPool[i];
                    }
                }

                //Give out new objects
                TextDamage chargeTextDmg = InstantiateChargeTxt();
                chargeTextDmg.m_pooled = false;
                chargeTextDmg.gameObject.SetActive(true);
                m_chargeTextPool.Add(chargeTextDmg);
                return chargeTextDmg;
        }
        // Only reached for a TEXT_TYPE value that matches none of the four cases.
        return null;
    }

    /// <summary>
    /// The instance stays in its list and under the container. Setting m_pooled makes GetObject's
    /// scan pick it again. The kind is not checked, because each instance already sits in the list
    /// it was created for.
    /// </summary>
    public void ReturnObject(TextDamage textDmg)
    {
        textDmg.m_pooled = true;
        textDmg.gameObject.SetActive(false);
    }


}
