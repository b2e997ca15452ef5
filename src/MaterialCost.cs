using System;
using UnityEngine;

/// <summary>
/// Describes a required material and its craft / upgrade costs.
/// </summary>
[Serializable]
public class MaterialCost
{
    /// <summary>
    /// Craft and upgrade costs for the same material are kept separately.
    /// </summary>
    public MaterialData m_materialData;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_craftCost;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_upgradeCost;
}
