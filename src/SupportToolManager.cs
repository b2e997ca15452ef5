using UnityEngine;

/// <summary>
/// As a MonoBehaviour, create this via AddComponent or the Inspector, never new.
/// </summary>
public class SupportToolManager : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        
    }
}
