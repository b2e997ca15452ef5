using UnityEngine;



[CreateAssetMenu(fileName = "CovidBirdSettings", menuName = "CovidBirdSettings")]
/// <summary>
/// Holds all CovidBirdSettings in the game. Scriptable object so designers can create instance of this to the Assets folder.
/// </summary>
/// Note ** Do not addrandom settings. Be specific on what you add, rather put it a dedicated setting
public class CovidBirdSettings : ScriptableObject
{
    /// <summary>
    /// This asset has no Instance accessor, so it must be referenced directly wherever it is used.
    /// </summary>
    public ParticleSystem m_onClickParticlePrefab;
    public float m_birdInterval;
}
