/*
 * Starts the OneSignal SDK when the singleton initializes and, in debug mode, shows the device's
 * OneSignal user id on a text mesh. The privacy consent setting is applied before StartInit. After
 * that, the notification, open and in-app message handlers and the permission, subscription and
 * email observers are hooked up. Permission and subscription changes refresh the debug text.
 */
using UnityEngine;

public class OneSignalManager : MonoSingleton<OneSignalManager>
{
    public bool debug;
    public tk2dTextMesh debugTxt;

    /// <summary>
    /// Passed to the SDK before StartInit; false means the SDK does not wait for user consent
    /// before starting.
    /// </summary>
    private static bool requiresUserPrivacyConsent = false;

    public string email = "Email Address";
    public string externalId = "External User ID";

    private static OneSignal.NotificationReceived _OnNotificationReceived;
    private static OneSignal.NotificationOpened _OnNotificationOpened;
    private static OneSignal.InAppMessageClicked _OnMessageClicked;

    protected override void init()
    {
        base.init();

        OneSignal.SetRequiresUserPrivacyConsent(requiresUserPrivacyConsent);
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
            .HandleNotificationReceived(HandleNotificationReceived)
            .HandleNotificationOpened(HandleNotificationOpened)
            .HandleInAppMessageClicked(HandlerInAppMessageClicked)
            .EndInit();
        // Notifications that arrive while the app is in focus are shown as notifications.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
        OneSignal.permissionObserver += OneSignal_permissionObserver;
        OneSignal.subscriptionObserver += OneSignal_subscriptionObserver;
        OneSignal.emailSubscriptionObserver += OneSignal_emailSubscriptionObserver;

        UpdateDebugContent();
    }

    private void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges)
    {
        UpdateDebugContent();
    }

    private void OneSignal_permissionObserver(OSPermissionStateChanges stateChanges)
    {
        UpdateDebugContent();
    }

    private void OneSignal_emailSubscriptionObserver(OSEmailSubscriptionStateChanges stateChanges)
    {
    }

    private void UpdateDebugContent()
    {
        if (debug)
        {
            OSPermissionSubscriptionState status = OneSignal.GetPermissionSubscriptionState();
            string id = status.subscriptionStatus.userId;

            // An empty id leaves the previous text in place.
            if (!string.IsNullOrEmpty(id))
            {
                debugTxt.text = id;
            }
        }

        // debugTxt must be assigned even when debug is off, because this line hides it in that
        // case.
        debugTxt.gameObject.SetActive(debug);
    }

    /// <summary>
    /// Empty handlers: received notifications, opened notifications and in-app message clicks take
    /// no action here.
    /// </summary>
    private static void HandleNotificationReceived(OSNotification notification)
    {
    }

    // Gets called when the player opens the notification.
    public static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

    // Gets called when the player opens IAM.
    public static void HandlerInAppMessageClicked(OSInAppMessageAction action)
    {
    }
}
