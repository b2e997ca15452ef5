/*
 * Asset for one dress: its stats, unlock levels, material costs and an optional effect tied to a
 * bone. Its name and description are looked up in the Avatar language section by keys built from
 * its type and id.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "DressData", menuName = "DressData")]
public class DressData : ScriptableObject
{
    public enum DRESS_TYPE
    {
        Body,
        Head,
        ACCESSORY,
    }

    [Serializable]
    public class DressEffect
    {
        public GameObject m_effectData;
        public string m_boneName;
        public float m_zPosOffset;
    }

    private const string LOCALIZATION_SHEET_NAME = "Avatar";

    public int m_id;
    public DRESS_TYPE m_dressType;
    public Stat[] m_statList;
    public int[] m_unlockLevel;
    public MaterialCost[] m_materialCostList;
    public DressEffect m_dressEffectList;

    private string ShortName
    {
        // Head uses head as the key prefix; Body and ACCESSORY both use dress.
        get { return m_dressType == DRESS_TYPE.Head ? "head" : "dress"; }
    }

    public string Name
    {
        get
        {
            // Example: a Head dress with id 7 looks up head_7_name, and a missing key shows as
            // head_7_name itself.
            string key = string.Format("{0}_{1}_name", ShortName, m_id);
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get
        {
            string key = string.Format("{0}_{1}_desc", ShortName, m_id);
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string SkinName
    {
        get
        {
            // Ids below 10 get a leading zero: id 7 gives head_07, but id 12 gives head_12.
            string format = m_id < 10 ? "{0}_0{1}" : "{0}_{1}";
            return string.Format(format, ShortName, m_id);
        }
    }

    public bool HaveEffect
    {
        // False when no effect entry or no effect object is set.
        get { return m_dressEffectList != null && m_dressEffectList.m_effectData != null; }
    }
}
