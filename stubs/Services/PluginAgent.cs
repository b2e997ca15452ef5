// Stand-in for the studio's native plug-in bridge (PluginAgent): local notifications and toasts are recorded (a notification's
// set and clear printed to standard output) and shown nowhere; a native dialog box is printed to standard output and answered at once with its confirm button.
using System;
using System.Collections.Generic;

public class PluginAgent
{
    public class Notification
    {
        public string m_title;
        public string m_message;
        public DateTime m_date;
        public string m_key;
        public int m_id;
        public string m_icon;
    }

    private static PluginAgent s_instance;

    // the scheduled local notifications, by id
    public readonly Dictionary<int, Notification> Notifications = new Dictionary<int, Notification>();
    public readonly List<string> Toasts = new List<string>();

    public static PluginAgent Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new PluginAgent();
            }
            return s_instance;
        }
    }

    public void setNotification(string title, string message, DateTime date, string key, int id, string icon)
    {
        Notifications[id] = new Notification { m_title = title, m_message = message, m_date = date, m_key = key, m_id = id, m_icon = icon };
        Console.WriteLine("[Notification] set " + id + " " + key + " for " + date.ToString("u") + ": " + title);
    }

    public void clearNotification(int id)
    {
        Notifications.Remove(id);
        Console.WriteLine("[Notification] cleared " + id);
    }

    public void callToast(string message)
    {
        Toasts.Add(message);
    }

    public void callDialogBox(string title, string message, string confirmText, string cancelText, Action<bool> callback, bool cancelable)
    {
        Console.WriteLine("[Dialog] " + title + ": " + message + " [" + confirmText + "] [" + cancelText + "] -> " + confirmText);
        if (callback != null)
        {
            callback(true);
        }
    }
}
