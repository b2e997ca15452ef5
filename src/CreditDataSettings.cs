using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="CreditSettings", menuName ="CreditSettings")]
/// <summary>
/// Hold all the setting for credits scene
/// </summary>
public class CreditDataSettings : ScriptableObject {

    /// <summary>
    /// Initialised so a newly created asset starts with an empty list instead of null. There is no
    /// Instance accessor here.
    /// </summary>
    public List<CreditData> creditDataList = new List<CreditData>();

}

[Serializable]
/// <summary>
/// Hold a credit data template
/// </summary>
public class CreditData
{
    public int creditIndex;
    public string titleLocalizedId;
    /// <summary>
    /// Also initialised empty, so iterating a new entry never meets null.
    /// </summary>
    public List<string> names = new List<string>();
}
