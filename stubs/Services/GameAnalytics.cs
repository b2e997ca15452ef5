// Stand-in for GameAnalytics (GameAnalyticsSDK): records each event in Calls and sends nothing.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source = 1,
        Sink = 2
    }

    public static class GameAnalytics
    {
        // Each entry: the method name, then its arguments.
        public static readonly List<object[]> Calls = new List<object[]>();

        /// <summary>
        /// Recorded with no Initialize call, unlike GameAnalytics, which drops events sent before
        /// initialization.
        /// </summary>
        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Calls.Add(new object[] { "NewDesignEvent", eventName, eventValue });
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Calls.Add(new object[] { "NewResourceEvent", flowType, currency, amount, itemType, itemId });
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Calls.Add(new object[] { "NewBusinessEventGooglePlay", currency, amount, itemType, itemId, cartType, receipt, signature });
        }
    }
}
