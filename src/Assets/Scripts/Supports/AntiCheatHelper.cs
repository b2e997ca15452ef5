/*
 * Turns anti-cheat detections into recorded cheat attempts by passing a category string to
 * PlayerManager.AddCheatAttempt. Save-file tampering is caught by subscribing to ObscuredPrefs
 * alterations during singleton init. The plugin and injection handlers are public entry points.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class AntiCheatHelper : MonoSingleton<AntiCheatHelper>
{
	const string KEY_HASH_DIFF = "KeyHashDiff";
	const string PEARLS_LIMIT = "PearlsLimit";
	const string PLUGIN_DETECTION = "PluginDetection";
	const string SAVE_FILE_EDIT = "SaveFileEdit";
    const string INJECTION_DETECTION = "InjectionDetection";

    #region MonoSingleton
    protected override void init()
	{
		base.init();

		ObscuredPrefs.onAlterationDetected += OnSaveFileEditDetected;
	}
	#endregion

	void OnSaveFileEditDetected()
	{
		PlayerManager.AddCheatAttempt(SAVE_FILE_EDIT);
	}

    public void OnCheatDetected()
    {
        PlayerManager.AddCheatAttempt(PLUGIN_DETECTION);
    }

	public void OnInjectionDetected()
	{
        Debug.Log("<color=red>Injection Detected</color>");
		PlayerManager.AddCheatAttempt(INJECTION_DETECTION);
	}
}
