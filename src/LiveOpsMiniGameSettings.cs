/*
 * Asset holding the tuning for a live ops mini game: gameplay duration and charge rates, movement
 * distances and wall detection, the lumi prefab and its timings, and the bean prefab. Duration,
 * charge and dash values use obscured types, while the movement and layout values are plain.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "LiveOpsMiniGameSettings", menuName = "LiveOpsMiniGameSettings")]
public class LiveOpsMiniGameSettings : ScriptableObject
{

    [Header("Mini Game Setting")]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble m_gameplayDuration;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_gamePassiveChargeRate;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_gameTapChargeRate;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_gameTotalCharge;

    [Header("Playable Area Setting")]
    public float m_minMoveDistance;
    public float m_maxMoveDistance;
    public float m_wallHitOffset;
    public LayerMask m_wallLayerMask;
    
    [Header("Lumi Setting")]
    public RainbowLumi m_lumiPrefab;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_lumiDashDuration;
    public float m_lumiDisableClickDuration;
    public float m_lumiMoveDuration;
    public float m_lumiAutoMoveDuration;

    public Bean m_beanPrefab;

}
