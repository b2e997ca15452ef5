/*
 * Keeps one pool of tap line objects per creature type, all cloned from a single prefab under a
 * shared container GameObject, and hands one out aimed from a start point at a target. InitManager
 * fills the pools with m_initialSpawnNum objects per type, so 5 gives 15 objects in total.
 * GetTapLineObj reuses the first object in that type's list whose Pool flag is set. Only when none
 * is set does it create a new object, which joins the same list with Pool false.
 */
using UnityEngine;
using System.Collections.Generic;

public class TapLineManager : ManagerBase<TapLineManager>
{
    /// <summary>
    /// Indexed 0, 1 and 2 for TypeA, TypeB and TypeC, so it needs at least three entries.
    /// </summary>
    public Color[] m_tapColorList;
    public GameObject m_tapLinePrefab;
    private GameObject m_container;
    public int m_initialSpawnNum = 5;
    private Dictionary<CREATURE_TYPE, List<TapLineObj>> m_poolList 
        = new Dictionary<CREATURE_TYPE, List<TapLineObj>>();

    protected override void InitManager()
    {
        PopulateTapLineObjects();
    }

    protected override void StartManager()
    {
        
    }

    public void PopulateTapLineObjects()
    {
        m_container = new GameObject("TapLineContainer");
        List<TapLineObj> listA = new List<TapLineObj>();
        List<TapLineObj> listB = new List<TapLineObj>();
        List<TapLineObj> listC = new List<TapLineObj>();
        // Dictionary.Add throws ArgumentException on a second call, because the three keys already
        // exist.
        m_poolList.Add(CREATURE_TYPE.TypeA, listA);
        m_poolList.Add(CREATURE_TYPE.TypeB, listB);
        m_poolList.Add(CREATURE_TYPE.TypeC, listC);

        for (int i = 0; i < m_initialSpawnNum; i++)
        {
            InstantiateTapLineObj(CREATURE_TYPE.TypeA, true);
            InstantiateTapLineObj(CREATURE_TYPE.TypeB, true);
            InstantiateTapLineObj(CREATURE_TYPE.TypeC, true);
        }
    }

    public TapLineObj InstantiateTapLineObj(CREATURE_TYPE type, bool pool = false)
    {
        TapLineObj tapLineObj = null;
        // A type with no case keeps white, but m_poolList[type] below then throws
        // KeyNotFoundException unless the type has a list.
        Color color = Color.white;
        switch (type)
        {
            case CREATURE_TYPE.TypeA:
                color = m_tapColorList[0];
                break;

            case CREATURE_TYPE.TypeB:
                color = m_tapColorList[1];
                break;

            case CREATURE_TYPE.TypeC:
                color = m_tapColorList[2];
                break;
        }
        GameObject temp = Instantiate(m_tapLinePrefab, m_container.transform);
        tapLineObj = temp.GetComponent<TapLineObj>();
        tapLineObj.Init();
        tapLineObj.SetColor(color);
        tapLineObj.Pool = pool;
        m_poolList[type].Add(tapLineObj);
        return tapLineObj;
    }

    public TapLineObj GetTapLineObj(CREATURE_TYPE type, 
        Vector3 startPoint, Transform target)
    {
        TapLineObj tapLineObj = null;
        // Linear scan; the first entry with Pool set wins.
        for (int i = 0; i < m_poolList[type].Count; i++)
        {
            if (m_poolList[type][i].Pool)
            {
                tapLineObj = m_poolList[type][i];
                break;
            }
        }
        if (tapLineObj != null)
        {
            tapLineObj.InitPoints(startPoint, target);
            tapLineObj.Play();
        }
        else
        {
            // Created with Pool false and added to the list, so the pool grows by one for each
            // miss.
            tapLineObj = InstantiateTapLineObj(type);
            tapLineObj.InitPoints(startPoint, target);
            tapLineObj.Play();
        }
        return tapLineObj;
    }
}
