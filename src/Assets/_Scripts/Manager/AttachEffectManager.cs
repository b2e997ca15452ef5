/*
 * Keeps a pool of attach effect instances for each effect type, built from dataList when the
 * manager initializes. PopulateEffects creates m_count inactive copies of each prefab under one
 * container object. GetAttachEffect hands out a flagged pooled instance or grows the pool.
 * ReturnAttachEffect puts an effect back under the container and despawns it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AttachEffectData
{
    public ATTACH_EFFECT m_effectType;
    public GameObject m_prefab;
    public int m_count;
}

public class AttachEffectManager : ManagerBase<AttachEffectManager>
{
    /// <summary>
    /// Lists grow at runtime when GetAttachEffect finds no flagged entry, so a list can become
    /// longer than its configured m_count.
    /// </summary>
    public Dictionary<ATTACH_EFFECT, List<AttachEffect>> m_poolDict = new Dictionary<ATTACH_EFFECT, List<AttachEffect>>();
    public AttachEffectData[] dataList;

    private GameObject m_container;

    #region Manager
    protected override void InitManager()
    {
        PopulateEffects();
    }

    protected override void StartManager()
    {

    }
    #endregion

    void PopulateEffects()
    {
        m_container = new GameObject("AttachEffects");

        for (int i = 0; i < dataList.Length; ++i)
        {
            List<AttachEffect> list = new List<AttachEffect>();

            for(int j = 0; j < dataList[i].m_count; j++)
            {
                var go = GameObject.Instantiate(dataList[i].m_prefab);
                go.transform.parent = m_container.transform;
                go.SetActive(false);

                AttachEffect effect = go.GetComponent<AttachEffect>();
                effect.m_isPool = true;
                effect.m_type = dataList[i].m_effectType;

                list.Add(effect);
            }

            // Dictionary.Add throws if two dataList entries share an effect type, so each type
            // must appear only once.
            m_poolDict.Add(dataList[i].m_effectType, list);
        }
    }

    public AttachEffect GetAttachEffect(ATTACH_EFFECT type)
    {
        //Load the pooled effect
        List<AttachEffect> attachEffectList = m_poolDict[type];

        // The indexer above throws KeyNotFoundException for a type absent from dataList. An entry
        // counts as available while m_isPool is true, and the first such entry is spawned and
        // returned.
        for (int i = 0; i < attachEffectList.Count; ++i)
        {
            if (attachEffectList[i].m_isPool)
            {
                attachEffectList[i].Spawn();

                return attachEffectList[i];
            }
        }

        //No pooled effect available. Create new one then
        for (int i = 0; i < dataList.Length; ++i)
        {
            for (int j = 0; j < dataList[i].m_count; j++)
            {
                // Only the first matching entry with an m_count above zero yields a new instance.
                // That instance joins the pool list so later calls can reuse it.
                if (dataList[i].m_effectType == type)
                {
                    var spawnedGO = GameObject.Instantiate(dataList[i].m_prefab);
                    spawnedGO.transform.parent = m_container.transform;
                    spawnedGO.SetActive(false);

                    AttachEffect effect = spawnedGO.GetComponent<AttachEffect>();
                    effect.m_isPool = true;
                    effect.m_type = dataList[i].m_effectType;

                    attachEffectList.Add(effect);
                    effect.Spawn();

                    return effect;
                }
            }
        }

        Debug.LogWarning("Fail to get the attach effect!!");

        return null;
    }

    public void ReturnAttachEffect(AttachEffect effect)
    {
        // The effect is reparented under the pool container before Despawn runs.
        effect.transform.SetParent(m_container.transform);
        effect.Despawn();
    }
}
