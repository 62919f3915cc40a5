// Stand-in for the Android local notification plugin: notifications are scheduled and cancelled
// in memory by id.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    /// <summary>One scheduled notification; times are in seconds.</summary>
    public class Scheduled
    {
        public long Delay;
        public long Timeout;
        public string Message;
    }

    /// <summary>The scheduled notifications by id.</summary>
    public static readonly Dictionary<int, Scheduled> Notifications = new Dictionary<int, Scheduled>();

    /// <summary>Schedules (or replaces) notification id, first after delay, then every timeout.</summary>
    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message,
        Color bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        Notifications[id] = new Scheduled { Delay = delay, Timeout = timeout, Message = message };
        Console.WriteLine("[notification] {0} in {1} s, every {2} s: {3}", id, delay, timeout, message);
    }

    public static void CancelNotification(int id)
    {
        if (Notifications.Remove(id))
        {
            Console.WriteLine("[notification] {0} cancelled", id);
        }
    }

    public static void CancelAllNotifications()
    {
        if (Notifications.Count > 0)
        {
            Console.WriteLine("[notification] all {0} cancelled", Notifications.Count);
            Notifications.Clear();
        }
    }
}
