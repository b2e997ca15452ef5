/*
 * Declares the upgrade multiplier choices as a nested enum.
 */
using UnityEngine;

public class UpgradeMultiplierButton : MonoBehaviour
{
    public enum MULTIPLIER
    {
        x1,
        Tenth,
        Hundred,
        Thousand
    }
}
