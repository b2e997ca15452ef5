// Stand-in for OneSignal push notifications: records the set-up calls in Calls, registers no device and sends nothing.
using System.Collections.Generic;

public class OneSignal
{
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void InAppMessageClicked(OSInAppMessageAction action);
    public delegate void PermissionObservable(OSPermissionStateChanges stateChanges);
    public delegate void SubscriptionObservable(OSSubscriptionStateChanges stateChanges);
    public delegate void EmailSubscriptionObservable(OSEmailSubscriptionStateChanges stateChanges);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public class UnityBuilder
    {
        public string appID;

        // No notification ever arrives, so the handlers are never called.
        public UnityBuilder HandleNotificationReceived(NotificationReceived handler) { return this; }
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { return this; }
        public UnityBuilder HandleInAppMessageClicked(InAppMessageClicked handler) { return this; }

        public void EndInit()
        {
            Calls.Add(new object[] { "EndInit", appID });
        }
    }

    // Each entry: the method name, then its arguments.
    public static readonly List<object[]> Calls = new List<object[]>();

    private static OSInFocusDisplayOption s_inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    /// <summary>
    /// Nothing here raises these three events, while the OneSignal SDK raises them when permission,
    /// subscription or email subscription state changes.
    /// </summary>
    public static event PermissionObservable permissionObserver;
    public static event SubscriptionObservable subscriptionObserver;
    public static event EmailSubscriptionObservable emailSubscriptionObserver;

    public static OSInFocusDisplayOption inFocusDisplayType
    {
        get { return s_inFocusDisplayType; }
        set
        {
            s_inFocusDisplayType = value;
            Calls.Add(new object[] { "inFocusDisplayType", value });
        }
    }

    public static void SetRequiresUserPrivacyConsent(bool required)
    {
        Calls.Add(new object[] { "SetRequiresUserPrivacyConsent", required });
    }

    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder { appID = appID };
    }

    // No device is ever registered, so the player has no push user id.
    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        return new OSPermissionSubscriptionState { subscriptionStatus = new OSSubscriptionState() };
    }
}

public class OSNotification { }
public class OSNotificationOpenedResult { }
public class OSInAppMessageAction { }
public class OSPermissionStateChanges { }
public class OSSubscriptionStateChanges { }
public class OSEmailSubscriptionStateChanges { }

public class OSSubscriptionState
{
    public string userId;
}

public class OSPermissionSubscriptionState
{
    public OSSubscriptionState subscriptionStatus;
}
