/*
 * Declares a two-value page enum, Default or New, and nothing else.
 */
using UnityEngine;

public class AvatarFilterUI : MonoBehaviour
{
    public enum FILTER_PAGE
    {
        Default,
        New,
    }
}
