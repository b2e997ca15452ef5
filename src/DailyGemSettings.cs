using UnityEngine;

[CreateAssetMenu(fileName = "DailyGemSettings", menuName = "DailyGemSettings")]
/// <summary>
/// Holds all DailyGemSettings in the game. Scriptable object so designers can create instance of this to the Assets folder.
/// </summary>
public class DailyGemSettings : ScriptableObject
{
    /// <summary>
    /// The static reference is shared by every access through Instance.
    /// </summary>
    private static DailyGemSettings instance;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_rewardAmount;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_maxDays;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat m_cooldownDuration;

    /// <summary>
    /// Instance of this scriptable object. To ensure there is only one instance at all time.
    /// </summary>
    public static DailyGemSettings Instance
    {
        get
        {

            // Loads on first use. A null result from Resources.Load is retried on the next access.
            if (instance == null)
            {
                instance = LoadFromResources();
            }

            return instance;
        }
    }

    /// <summary>
    /// Accesses this scriptable object thru the resources folder.
    /// </summary>
    /// <returns>This scriptable object instance.</returns>
    private static DailyGemSettings LoadFromResources()
    {
        // Unlike the other settings, this asset sits directly under "Settings", not in a
        // subfolder.
        return Resources.Load("Settings/DailyGemSettings") as DailyGemSettings;
    }

    /// <summary>
    /// The instance check to ensure there is only one instance of this. Called when enabled in the inspector.
    /// </summary>
    public void OnEnable()
    {
        // The first enabled asset becomes the instance. Later ones log a warning and are ignored.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Already has an instance!");
        }
    }
}
