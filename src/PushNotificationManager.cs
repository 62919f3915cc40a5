/*
 * Keeps local notifications pending only while the app is paused. On pause, every notification is
 * cancelled and each settings entry is scheduled again, using its list index as id. On resume,
 * they are all cancelled. Each entry gets a random text and a first delay in seconds, either a
 * fixed interval from now or the next occurrence of a clock time. Its repeat period follows from
 * its repeat type.
 */
using System;
using UnityEngine;

public class PushNotificationManager : MonoBehaviour
{
    [SerializeField]
    private PushNotificationSettings m_list;


    private void Awake()
    {
    }

    private void SheduleNotification()
    {
        SheduleNotification_Android();
    }

    private void SheduleNotification_Android()
    {
        // The entry's index i is its notification id, the same id OnApplicationPause cancels.
        for (int i = 0; i < m_list.Length; i++)
        {
            PushNotificationSettings.Notification not = m_list[i];

            string title = "Tom Falls";
            // A new random text is picked each time the app is paused.
            string text = not.texts[UnityEngine.Random.Range(0, not.texts.Length)];
            Color color = Color.grey;

            int repeatInterval = 999999999;
            switch (not.repeatInterval)
            {
                case PushNotificationSettings.Notification.RepeatType.None:
                    // The largest interval an int holds, about 68 years, stands for never.
                    repeatInterval = int.MaxValue;
                    break;
                case PushNotificationSettings.Notification.RepeatType.Day:
                    // One day is 86400 seconds; a week is 604800 and the 30-day month 2592000.
                    repeatInterval = (int)(new TimeSpan(1, 0, 0, 0)).TotalSeconds;
                    break;
                case PushNotificationSettings.Notification.RepeatType.Week:
                    repeatInterval = (int)(new TimeSpan(7, 0, 0, 0)).TotalSeconds;
                    break;
                case PushNotificationSettings.Notification.RepeatType.Month:
                    repeatInterval = (int)(new TimeSpan(30, 0, 0, 0)).TotalSeconds;
                    break;
            }

            long delay = 999999L;
            DateTime now = DateTime.Now;
            DateTime fireDate = new DateTime();

            switch (not.timeType)
            {
                case PushNotificationSettings.Notification.TimeType.Interval:
                    fireDate = now;
                    // Relative delay: for example, hours 2 and minutes 30 give 9000 seconds from
                    // now.
                    delay = (int)(new TimeSpan(not.hours, not.minutes, 0).TotalSeconds);
                    break;
                case PushNotificationSettings.Notification.TimeType.AtTime:
                    // The DateTime constructor throws if hours is outside 0-23 or minutes outside
                    // 0-59.
                    fireDate = new DateTime(now.Year, now.Month, now.Day, not.hours, not.minutes, 0);
                    // A time already passed today moves to tomorrow: at 21:00, a 09:00 entry fires
                    // in 12 hours, a delay of 43200 seconds.
                    if (fireDate < now) 
                        fireDate = fireDate.AddDays(1);
                    delay = (int)(fireDate - now).TotalSeconds;
                    Debug.Log(string.Format("============ FireDate: {0}      Now: {1} ==================", fireDate, now));

                    break;
            }

            Debug.Log(string.Format("============ Delay: {0}      Timeout: {1} ==================", delay, repeatInterval));

            LocalNotification.SendRepeatingNotification(i, delay, repeatInterval, title, text, color, true, true, true, "app_icon");

        }
    }

    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            for (int i = 0; i < m_list.Length; i++)
            {
                LocalNotification.CancelNotification(i);
            }

            // After the per-id cancels, everything pending is cleared as a whole before the
            // entries are scheduled again.
            LocalNotification.CancelAllNotifications();
            SheduleNotification();
        }
        else
        {
            for (int i = 0; i < m_list.Length; i++)
            {
                LocalNotification.CancelNotification(i);
            }

            LocalNotification.CancelAllNotifications();
        }
    }
}
