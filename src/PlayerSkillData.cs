/*
 * Serializable player skill with a level requirement, tier, bonus stat and a damage increase
 * stored in tenths.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerSkillData
{
    public int m_id;
    public CREATURE_TYPE type;
    public int m_levelReq;
    public int m_tierLevel;
    public int m_dpsToDamageIncrease;
    public Stat m_bonusStat;

    //Displayed in creature details
    public string GetDPSToDamageText
    {
        // A stored value of 25 becomes 2.5 and is shown as 2.5.
        get { return (m_dpsToDamageIncrease / 10f).ToString("0.0"); }
    }
}
