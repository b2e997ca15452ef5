using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// There is no Instance accessor, so callers must hold a direct reference to this asset.
/// </summary>
[CreateAssetMenu(fileName = "DailyMonsterSettings", menuName = "DailyMonsterSettings")]
/// <summary>
/// Holds all DailyMonsterSettings in the game. Scriptable object so designers can create instance of this to the Assets folder.
/// </summary>
public class DailyMonsterSettings : ScriptableObject
{
    /// <summary>
    /// Target defeat monster per day
    /// </summary>
    public int dailyTarget;

    /// <summary>
    /// How many daily monster need to defeat every reset
    /// </summary>
    public int resetCounter;

    /// <summary>
    /// How many seconds to add after defeat a monster for daily monster
    /// </summary>
    public float secondsToAdd;

    /// <summary>
    /// Chest icon, used in UI to display
    /// </summary>
    public tk2dSpriteData chestSpriteIcon;

    /// <summary>
    /// Diamond icon, used in UI to display
    /// </summary>
    public tk2dSpriteData diamondSpriteIcon;

    /// <summary>
    /// Lightstone icon, used in UI to display
    /// </summary>
    public tk2dSpriteData lightstoneSpriteIcon;

    /// <summary>
    /// Rewards type of the day, based on index. 1 reward per day.
    /// </summary>
    public List<DailyMonsterReward> rewardList;

    

}
