/*
 * True when Unity reports any network route; no server is contacted.
 */
using UnityEngine;

public static class NetworkUtils
{
    public static bool IsConnectionReachable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
